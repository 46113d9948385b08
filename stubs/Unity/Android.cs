// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy, AndroidJavaException, AndroidJavaRunnable) that the code uses under UNITY_ANDROID. There is no Java
// side here, so these stand in for the device's Java classes as plain no-ops: calls do nothing, a call for a value
// returns its default (null, 0, false), and a call for a Java object returns a blank AndroidJavaObject that again does
// nothing, so code that holds on to one (the current activity) runs on. Three calls do their plain work: the activity's
// runOnUiThread runs its runnable, and the social sign-in SDK's "authorize" (QQ, WeChat), whose service is not here,
// refuses the authorisation through its listener's onError, and its "share" (QQ, WeChat) is cancelled through the
// listener's onCancel. The activity's music methods go to the audio output's
// stand-in, AndroidMusic.cs. Text copied to the clipboard (CopyTextToClipboard <text>) is logged as "clipboard: <text>".
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message, string javaStackTrace) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        static T Result<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            if (AndroidMusic.Handles(methodName)) AndroidMusic.Call(methodName, args);
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable run) run();
            if (methodName == "CopyTextToClipboard" && args.Length == 1) Debug.Log("clipboard: " + args[0]);
        }
        public T Call<T>(string methodName, params object[] args)
        {
            return AndroidMusic.Handles(methodName) ? (T)AndroidMusic.Call(methodName, args) : Result<T>();
        }
        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName != "authorize" && methodName != "share") return;
            foreach (object arg in args)
                if (arg is AndroidJavaProxy listener)
                    if (methodName == "share") listener.Invoke("onCancel", new object[0]);
                    else listener.Invoke("onError", new object[] { -1, "no sign-in service on this device" });
        }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(); }
        public T GetStatic<T>(string fieldName) { return Result<T>(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
        /// <summary>As in Unity, a call from the Java side goes to the proxy's C# method of that name.</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            GetType().GetMethod(methodName)?.Invoke(this, args);
            return null;
        }
    }
}

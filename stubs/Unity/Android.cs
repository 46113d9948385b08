// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy, AndroidJavaException, AndroidJavaRunnable) that the code uses under UNITY_ANDROID. There is no Java
// side here, so these stand in for the device's Java classes as plain no-ops: calls do nothing, a call for a value
// returns its default (null, 0, false), and a call for a Java object returns a blank AndroidJavaObject that again does
// nothing, so code that holds on to one (the current activity) runs on. No proxy is ever called back.
// The one Java call answered is the activity's music player loading a track (LoadMuisc <path>): as the device's player
// does, it answers LoadedComplete <path> to the "mobilemusic" object on the next frame when the file is there, and
// nothing when it is not. Text copied to the clipboard (CopyTextToClipboard <text>) is logged as "clipboard: <text>".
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
            if (methodName == "LoadMuisc" && args.Length == 1 && args[0] is string path && System.IO.File.Exists(path))
                PlayerLoop.Post(() => GameObject.Find("mobilemusic")?.SendMessage("LoadedComplete", path, SendMessageOptions.DontRequireReceiver));
            if (methodName == "CopyTextToClipboard" && args.Length == 1) Debug.Log("clipboard: " + args[0]);
        }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(); }
        public void CallStatic(string methodName, params object[] args) { }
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
    }
}

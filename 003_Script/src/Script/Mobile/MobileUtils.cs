/*
 * Static bridge to native Android code. It fetches the current Unity activity once through
 * UnityPlayer and caches it. It then forwards device queries (brand, model, Android ID, country
 * code) and clipboard copies to Java methods on that activity, named as string literals. Every
 * call goes through the Android Java bridge, so these methods depend on the Android player
 * runtime.
 */
using Script.Manager.Game;
using UnityEngine;

namespace Script.Mobile
{
    public static class MobileUtils
    {
        private static AndroidJavaObject androidJavaObject;
        public static AndroidJavaObject AndroidJavaObject
        {
            get
            {
                if (androidJavaObject == null)
                {
                    // Created on first access and kept in the static field, so every later call
                    // reuses the same activity object.
                    androidJavaObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                }
                return androidJavaObject;
            }
        }
        
        public static int VibrateTime = 1;
        public static int Amplitude = 1;
        public static void Vibrate(float time,int amplitude = 1)
        {
        }

        public static string GetBrand()
        {
            // Invokes the Java method GetBrand on the activity by name and returns its string
            // result. The other getters below follow the same pattern.
            return AndroidJavaObject.Call<string>("GetBrand");
        }

        public static string GetModel()
        {
            return AndroidJavaObject.Call<string>("GetModel");
        }
        
        public static string GetAndroidID()
        {
            return AndroidJavaObject.Call<string>("GetAndroidID");
        }

        public static string GetCountryCode()
        {
            return AndroidJavaObject.Call<string>("GetCountryCode");
        }

        public static void CopyTextToClipboard(string text)
        {
            // Passes the text as the only argument of the Java CopyTextToClipboard method and
            // expects no return value.
            AndroidJavaObject.Call("CopyTextToClipboard",text);
        }
    }
}

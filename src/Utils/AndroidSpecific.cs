/*
 * Asks Android's PackageManager through JNI whether a launch intent exists for a package name,
 * treating a null result or an exception as not installed.
 */
using UnityEngine;

namespace Utils {
    public class AndroidSpecific {
        public static bool IsAndroidPackageInstalled(string packageName) {
            AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

            AndroidJavaObject launchIntent = null;
            // A failing call is logged and then treated as not installed rather than rethrown.
            try {
                launchIntent = packageManager.Call<AndroidJavaObject> ("getLaunchIntentForPackage", packageName);
            } catch (System.Exception e) {
                Debug.Log("getLaunchIntentForPackage Exception: " + e.Message);
            }

            if (launchIntent == null) {
                return false;
            }

            return true;
        }
    }
}

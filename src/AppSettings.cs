/*
 * Reads the running Android app's version name and version code through Unity's Java bridge. Each
 * property access repeats the full lookup: current activity, application context, package manager,
 * then the package info for the app's own package name.
 */
using UnityEngine;

public class AppSettings
{
    public static string version
    {
        get
        {
            return GetPackageInfo().Get<string>("versionName");
        }
    }

    public static int buildNumber
    {
        get
        {
            return GetPackageInfo().Get<int>("versionCode");
        }
    }

    static AndroidJavaObject GetPackageInfo()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        var packageManager = context.Call<AndroidJavaObject>("getPackageManager", new object[0]);
        var packageName = context.Call<string>("getPackageName", new object[0]);
        // Flags 0 asks for the basic package info only.
        return packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
    }
}

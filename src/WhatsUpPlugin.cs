/*
 * Uses Android JNI calls on the current Unity activity to check whether a package is installed and
 * to launch it.
 */
using UnityEngine;

public class WhatsUpPlugin : MonoBehaviour {
  public bool IsAppInstalled(string identifier) {
    var retVal = false;
    var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
    // getApplicationInfo is called through raw JNI with flags 0. Its return value is ignored: only
    // whether it throws a Java exception matters, and no exception means the package exists.
    System.IntPtr getApplicationInfo = AndroidJNI.GetMethodID(packageManager.GetRawClass(), "getApplicationInfo", "(Ljava/lang/String;I)Landroid/content/pm/ApplicationInfo;");
    jvalue[] jParams = new jvalue[2];
    jParams[0].l = AndroidJNI.NewStringUTF(identifier);
    jParams[1].i = 0;
    AndroidJNI.CallObjectMethod(packageManager.GetRawObject(), getApplicationInfo, jParams);

    // A pending Java exception must be cleared before further JNI calls; here it means the lookup
    // failed, so false is returned.
    if (AndroidJNI.ExceptionOccurred() != System.IntPtr.Zero)
    {
      AndroidJNI.ExceptionClear();
    }
    else
    {
      retVal = true;
    }

    return retVal;
  }
  public void LaunchApp(string identifier) {
    var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
    // Fetches the package's launcher intent and starts it from the current activity.
    AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", identifier);
    activity.Call("startActivity", launchIntent);
  }
}

using UnityEngine;

namespace Alvario.Helper
{
    /// <summary>
    /// Names the operating system and the store of the running game for the Alvario servers,
    /// e.g. "android" and "google".
    /// </summary>
    public static class OsAndStoreHelper
    {
        public static string OS
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return "android";
                    case RuntimePlatform.IPhonePlayer:
                        return "ios";
                    case RuntimePlatform.WebGLPlayer:
                        return "webgl";
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.OSXPlayer:
                        return "osx";
                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.WindowsPlayer:
                        return "windows";
                    default:
                        return "linux";
                }
            }
        }

        /// <summary>
        /// Apple's store on iOS; everywhere else the game reports the Google store, as the user
        /// service does.
        /// </summary>
        public static AppStoreObject AppStore
        {
            get
            {
                return new AppStoreObject(Application.platform == RuntimePlatform.IPhonePlayer ? "apple" : "google");
            }
        }
    }
}

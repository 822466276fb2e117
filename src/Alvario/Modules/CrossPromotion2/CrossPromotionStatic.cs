/*
 * Shared constants and environment lookups for cross-promotion: the server endpoint parts, hash
 * secret and PlayerPrefs key, the current language, OS and store, and the SHA-1 helper that builds
 * install hashes. The language, OS and store are read fresh on every access, so a new
 * CrossPromotionGameData picks up their current values.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Alvario.Helper;
using Alvario.Languages;

namespace Alvario.Modules.Crosspromotion2
{
    /// <summary>
    /// Static class containing cross promotion server information
    /// </summary>
    public class CrossPromotionStatic
    {
        /// <summary>
        /// Base API URL
        /// </summary>
        public const string APIUrl = "https://crosspromo.example/";

        /// <summary>
        /// API request controller
        /// </summary>
        public const string APIController = "crosspromo/";

        /// <summary>
        /// API request action
        /// </summary>
        public const string APIAction = "crosspromo2/dist/";

        /// <summary>
        /// Hash encryption secret
        /// </summary>
        public const string Secret = "YOUR_CROSSPROMO_SECRET";

        /// <summary>
        /// The user agent
        /// </summary>
        public const string UserAgent = "alvario-crosspromo";

        /// <summary>
        /// The player prefs key
        /// </summary>
        public const string PlayerPrefsKey = "CrosspromoInstalls";

        /// <summary>
        /// The current language ISO 639-1 code. Thanks unity, https://docs.unity3d.com/ScriptReference/SystemLanguage.html
        /// </summary>
        /// <value>The language.</value>
        public static string Language
        {
            get
            {
                // Lowercases the code that AlvarioLanguageHelper returns for the system language,
                // so the server always gets lowercase text; a returned "DE" would become "de".
                return AlvarioLanguageHelper.GetLanguageCode(UnityEngine.Application.systemLanguage).ToLower();
            }
        }

        /// <summary>
        /// The operating System, eg. android
        /// </summary>
        /// <value>The operating System.</value>
        public static string OS
        {
            get
            {
                return OsAndStoreHelper.OS;
            }
        }

        /// <summary>
        /// Gets the app store name
        /// </summary>
        /// <value>The app store name.</value>
        public static AppStoreObject AppStore
        {
            get
            {
                // Both OS and AppStore forward to OsAndStoreHelper; the module sends AppStore.Name
                // as its store value.
                return OsAndStoreHelper.AppStore;
            }
        }

        /// <summary>
        /// Calculates a SHA1 hash of the given input string
        /// </summary>
        /// <returns>The hash.</returns>
        /// <param name="input">Input string to encrypt.</param>
        public static string CalculateHash(string input)
        {
            // Encodes the input as ASCII, hashes it with SHA-1 and returns the 20 bytes as 40
            // lowercase hex characters with no dashes, so BitConverter's "0A-1B-..." becomes
            // "0a1b...". ASCIIEncoding turns non-ASCII characters into '?' before hashing.
            var sha1 = new SHA1Managed();
            byte[] hash = sha1.ComputeHash(new ASCIIEncoding().GetBytes(input));
            return BitConverter.ToString(hash).Replace("-", String.Empty).ToLower();
        }
    }
}

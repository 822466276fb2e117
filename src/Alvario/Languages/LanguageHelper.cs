using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvario.Languages
{
    /// <summary>
    /// Maps the device language to its ISO 639-1 code in lower case, e.g. German to "de". A
    /// language the game has no code for counts as English.
    /// </summary>
    public static class LanguageHelper
    {
        private const string DefaultLanguageCode = "en";

        private static readonly Dictionary<SystemLanguage, string> _codes = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.Arabic, "ar" },
            { SystemLanguage.Bulgarian, "bg" },
            { SystemLanguage.Czech, "cs" },
            { SystemLanguage.Danish, "da" },
            { SystemLanguage.Dutch, "nl" },
            { SystemLanguage.English, "en" },
            { SystemLanguage.French, "fr" },
            { SystemLanguage.German, "de" },
            { SystemLanguage.Greek, "el" },
            { SystemLanguage.Hungarian, "hu" },
            { SystemLanguage.Italian, "it" },
            { SystemLanguage.Polish, "pl" },
            { SystemLanguage.Romanian, "ro" },
            { SystemLanguage.Russian, "ru" },
            { SystemLanguage.SerboCroatian, "sr" },
            { SystemLanguage.Spanish, "es" },
            { SystemLanguage.Swedish, "sv" }
        };

        public static string GetLanguageCode(SystemLanguage language)
        {
            string code;
            return _codes.TryGetValue(language, out code) ? code : DefaultLanguageCode;
        }

        /// <summary>
        /// Every code GetLanguageCode can give, in a fixed order, for choosing a language by hand.
        /// </summary>
        public static IEnumerable<string> GetAvailableLanguageCodes()
        {
            return _codes.Values.Distinct().ToList();
        }
    }
}

using Alvario.Languages;
using UnityEngine;

namespace Alvario.Helper
{
    /// <summary>
    /// The language code the Alvario modules send to their servers: the ISO 639-1 code of the
    /// device language.
    /// </summary>
    public static class AlvarioLanguageHelper
    {
        public static string GetLanguageCode(SystemLanguage language)
        {
            return LanguageHelper.GetLanguageCode(language);
        }
    }
}

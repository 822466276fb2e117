/*
 * Shows a one-off panel with a localized notification and Activate and Close buttons, and
 * remembers in PlayerPrefs when the user has activated. Awake keeps only the first instance and
 * destroys any duplicate GameObject. It then runs Initialize, which destroys the panel if the
 * saved flag is "true". Setup loads a JSON language resource, picks the entry for the system
 * language and fills three named Text children. SetInteractables wires two named buttons to click
 * handlers, which play the "Out" animation and raise Activated or Closed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace Alvario
{
    public class AlvarioVideoAdHandler : MonoBehaviour
    {
        public delegate void AlvarioVideoAdEvent();
        /// <summary>
        /// Raised after the activation flag has been saved and the Out animation started; Closed is
        /// raised the same way from the Close button without saving anything.
        /// </summary>
        public event AlvarioVideoAdEvent Activated;
        public event AlvarioVideoAdEvent Closed;

        /// <summary>
        /// Holds the first instance to run Awake; later instances see it set and destroy their own
        /// GameObject.
        /// </summary>
        static AlvarioVideoAdHandler instance;
        /// <summary>
        /// Holds "true" once the user has pressed Activate; a missing key reads as "false", so the
        /// panel shows.
        /// </summary>
        const string playerPrefsKey = "Alvario.VideoAdsActivated";

        #region Language repository and language setup
        /// <summary>
        /// Maps the system language to the Langcode looked up in the JSON repository;
        /// GetLanguageCode returns "EN" for languages not in this map.
        /// </summary>
        static readonly Dictionary<SystemLanguage, string> supportedLanguages = new Dictionary<SystemLanguage, string>{
        { SystemLanguage.Bulgarian,   "BG"},
        { SystemLanguage.Czech,       "CS"},
        { SystemLanguage.Danish,      "DK"},
        { SystemLanguage.German,      "DE"},
        { SystemLanguage.Greek,       "GR" },
        { SystemLanguage.English,     "EN" },
        { SystemLanguage.Spanish,     "ES"},
        { SystemLanguage.French,      "FR"},
        { SystemLanguage.SerboCroatian, "HR" },
        { SystemLanguage.Hungarian,   "HU" },
        { SystemLanguage.Italian,     "IT"},
        { SystemLanguage.Dutch,       "NL" },
        { SystemLanguage.Polish,      "PL" },
        { SystemLanguage.Romanian,    "RO" },
        { SystemLanguage.Russian,     "RU" },
        { SystemLanguage.Swedish,     "SE" },
        { SystemLanguage.Arabic,      "IR" },
        { SystemLanguage.Unknown,     "EN" }
        };

        /// <summary>
        /// Filled from one JSON object, whose properties Newtonsoft matches to these field names.
        /// </summary>
        class LanguageEntry
        {
            public string Langcode;
            public string Notification;
            public string Activate;
            public string Hint;
        }
        /// <summary>
        /// Static, so every instance shares it; GetSystemLanguage appends the parsed entries to it.
        /// </summary>
        static List<LanguageEntry> languageRepository = new List<LanguageEntry>();
        /// <summary>
        /// The entry for the system language, or null when no JSON entry has that code.
        /// </summary>
        LanguageEntry current;
        #endregion

        public static AlvarioVideoAdHandler Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                // Returns at once so the duplicate never loads text or wires buttons.
                Destroy(gameObject);
                return;
            }
            Initialize();
            Setup();
            SetInteractables();
        }

        void Initialize()
        {
            if (PlayerPrefs.GetString(playerPrefsKey, "false") == "true")
            {
                Destroy();
            }
        }

        void SetInteractables()
        {
            // Buttons are found by GameObject name, so children named btn_Close and btn_Activate
            // must exist; otherwise FirstOrDefault yields null and the AddListener call throws.
            GetComponentsInChildren<Button>().Where(b => b.name == "btn_Close").FirstOrDefault().onClick.AddListener(OnClickedClose);
            GetComponentsInChildren<Button>().Where(b => b.name == "btn_Activate").FirstOrDefault().onClick.AddListener(OnClickedActivate);
        }

        void Setup()
        {
            GetSystemLanguage();
            // Each Text child is found by name and given the matching field of the selected
            // language entry.
            GetComponentsInChildren<Text>().Where(o => o.name == "txt_Notification").FirstOrDefault().text = current.Notification;
            GetComponentsInChildren<Text>().Where(o => o.name == "txt_Activate").FirstOrDefault().text = current.Activate;
            GetComponentsInChildren<Text>().Where(o => o.name == "txt_Hint").FirstOrDefault().text = current.Hint;
        }

        /// <summary>
        /// Gets the language code by system language.
        /// Takes SystemLanguage enum as input and returns the internally used
        /// language code. If language is not supported, defaults to English.
        /// </summary>
        /// <returns>The language code.</returns>
        /// <param name="language">Language (SystemLanguage enum).</param>
        public static string GetLanguageCode(SystemLanguage language)
        {
            return supportedLanguages.ContainsKey(language) ? supportedLanguages[language] : "EN";
        }

        void GetSystemLanguage()
        {
            // The TextAsset must hold a JSON array of objects with Langcode, Notification,
            // Activate and Hint fields.
            string jsonRessource = Resources.Load<TextAsset>("AlvarioVideoAdNotification/Language").text;
            JArray jsonLanguages = JArray.Parse(jsonRessource);
            foreach (JObject languageEntry in jsonLanguages)
            {
                languageRepository.Add(languageEntry.ToObject<LanguageEntry>());
            }
            string lang = GetLanguageCode(Application.systemLanguage);
            // For example, a German system maps to "DE", and the first repository entry whose
            // Langcode is "DE" is chosen.
            current = languageRepository.Where(le => le.Langcode == lang).FirstOrDefault();
        }


        void OnClickedActivate()
        {
            // Saved before closing so that on a later Awake, Initialize finds "true" and destroys
            // the panel.
            PlayerPrefs.SetString(playerPrefsKey, "true");
            PlayerPrefs.Save();
            Close();
            if (Activated != null)
            {
                Activated();
            }
        }

        void OnClickedClose()
        {
            Close();
            if (Closed != null)
            {
                Closed();
            }
        }

        void Close()
        {
            // Only starts the Animator state "Out"; the GameObject stays in the scene.
            GetComponent<Animator>().Play("Out");
        }

        /// <summary>
        /// Public so callers can remove the panel; Initialize also calls it when activation was
        /// saved earlier.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}

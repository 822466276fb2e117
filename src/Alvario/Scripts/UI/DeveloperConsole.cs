/*
 * Shows a startup panel for choosing the login mode, the server address and the debug console flag
 * before the "default" scene is loaded. Awake and Start decide whether the panel appears at all.
 * When it does, Refresh loads the configDev XML and fills the inputs, and the Change handlers
 * write edits back either to PlayerPrefs (identifier, username, password) or to the XML file under
 * the persistent data path. The login mode and portal flag are static, so they outlive the scene
 * switch. The XML handlers need Refresh to have run first, since it sets the node fields they
 * write to.
 */
using System.Xml;
using UnityEngine;
using System.IO;
using System.Linq;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Alvario.Scripts.UI
{
    public class DeveloperConsole : MonoBehaviour
    {
        [SerializeField] private InputField inputPassword;
        [SerializeField] private InputField inputServer;
        [SerializeField] private InputField inputUniqueIdentifier;
        [SerializeField] private InputField inputUsername;
        [SerializeField] private Toggle toggleConsole;
        [SerializeField] private Dropdown _dropDownLanguage;
        [SerializeField] private Toggle toggleToolTip;
        [SerializeField] private Toggle _togglePortalLogin;
        /// <summary>
        /// Cached by Refresh; ChangeServer and ChangeConsole write through these nodes and then
        /// save the whole document.
        /// </summary>
        private XmlNode nodeConfig;
        private XmlNode nodeConsole;
        private XmlNode nodeEndpoint;
        private XmlNode nodeRemote;
        private XmlNode nodeUrl;
        private string persistentPath;
        private XmlDocument xmlDocument;

        /// <summary>
        /// Static, so the chosen mode survives the scene change; true means device login, false
        /// means username and password.
        /// </summary>
        private static bool _useDeviceLogin = true;
        private static bool _usePortalLogin = false;

        public static bool UseDeviceLogin
        {
            get => _useDeviceLogin;
            set => _useDeviceLogin = value;
        }
        
        /// <summary>
        /// Each Custom property is stored in PlayerPrefs under its own key, and an unset key reads
        /// as an empty string.
        /// </summary>
        public static string CustomUniqueIdentifier
        {
            get => PlayerPrefs.GetString("CustomUniqueIdentifier", string.Empty);
            set => PlayerPrefs.SetString("CustomUniqueIdentifier", value);
        }

        public static string CustomUsername
        {
            get => PlayerPrefs.GetString("CustomUsername", string.Empty);
            set => PlayerPrefs.SetString("CustomUsername", value);
        }

        public static string CustomPassword
        {
            get => PlayerPrefs.GetString("CustomPassword", string.Empty);
            set => PlayerPrefs.SetString("CustomPassword", value);
        }

        public static bool UsePortalLogin
        {
            get => _usePortalLogin;
            set => _usePortalLogin = value;
        }

        private void Awake()
        {
            // The console stays hidden and the game scene loads right away, unless earlier login
            // data exists: then the console stays for Start, which shows it with that login.
            if (Bootstrap.HasOldLoginData(out _))
            {
                return;
            }
            gameObject.SetActive(false);
            SceneManager.LoadScene("default", LoadSceneMode.Single);
        }

        /// <summary>
        /// A user copy under the persistent data path wins over the bundled configDev TextAsset, so
        /// once a handler has saved, later runs load the edited file. The root must contain
        /// remote/endpoint, remote/baseurl and debug/console, or the node lookups yield null and
        /// the later accesses throw.
        /// </summary>
        private void Refresh()
        {
            gameObject.SetActive(true);
            xmlDocument = new XmlDocument();
            persistentPath = Application.persistentDataPath + "/configDev.xml";
            // Every refresh starts in device-login mode; Start switches to username and password
            // right after.
            UseDeviceLogin = true;
            // User XML exits -> load from there
            if (File.Exists(persistentPath))
            {
                xmlDocument.Load(persistentPath);
            }
            // NO -> load from resources
            else
            {
                var textAsset = (TextAsset)Resources.Load("configDev", typeof(TextAsset));
                xmlDocument.LoadXml(textAsset.text);
            }

            nodeConfig = xmlDocument.DocumentElement;
            nodeRemote = nodeConfig.SelectSingleNode("remote");
            nodeEndpoint = nodeRemote.SelectSingleNode("endpoint");
            nodeUrl = nodeRemote.SelectSingleNode("baseurl");
            nodeConsole = nodeConfig.SelectSingleNode("debug").SelectSingleNode("console");
            inputUniqueIdentifier.text = CustomUniqueIdentifier;
            inputUsername.text = CustomUsername;
            inputPassword.text = CustomPassword;
            inputServer.text = nodeUrl.InnerText;
            // Only the exact text "true" turns the toggle on; any other content, "True" included,
            // reads as off.
            toggleConsole.isOn = nodeConsole.InnerText == "true";
        }

        /// <summary>
        /// Runs its body only when earlier login data exists, which is the only case where Awake
        /// kept the panel alive. The stored name and password go into PlayerPrefs before Refresh,
        /// so the inputs show them.
        /// </summary>
        private void Start()
        {
            if (Bootstrap.HasOldLoginData(out Bootstrap.LoginData login))
            {
                CustomUsername = login.Name;
                CustomPassword = login.Password;
                Refresh();
                ClickUseUsernamePassword();
            }
        }

        public void ChangeUniqueIdentifier()
        {
            CustomUniqueIdentifier = inputUniqueIdentifier.text;
            Debug.Log("unique identifier changed to " + inputUniqueIdentifier.text);
        }

        public void ChangeUsername()
        {
            CustomUsername = inputUsername.text;
            Debug.Log("Username changed to " + inputUsername.text);
        }

        public void ChangePassword()
        {
            CustomPassword = inputPassword.text;
            Debug.Log("Password changed");
        }

        /// <summary>
        /// One input sets both nodes: a server text "abc/" yields the endpoint "abc/jsonrpc.php",
        /// so the input must carry its own trailing separator.
        /// </summary>
        public void ChangeServer()
        {
            nodeUrl.InnerText = inputServer.text;
            nodeEndpoint.InnerText = $"{inputServer.text}jsonrpc.php";
            xmlDocument.Save(persistentPath);
            Debug.Log("server changed to " + inputServer.text);
        }

        public void ChangeConsole()
        {
            nodeConsole.InnerText = toggleConsole.isOn ? "true" : "false";
            xmlDocument.Save(persistentPath);
        }

        public void ChangeToggleTooltip()
        {
            BaseToolTipTrigger.TRIGGER_ON_TAP = toggleToolTip.isOn;
        }

        public void ChangeTogglePortalLogin()
        {
            UsePortalLogin = _togglePortalLogin.isOn;
        }

        /// <summary>
        /// The dropdown index picks the language code at the same position in the available-codes
        /// list, so the options must follow that order. Login data is saved only in username and
        /// password mode with a non-empty password.
        /// </summary>
        public void StartGame()
        {
            Bootstrap.Language = Alvario.Languages.LanguageHelper.GetAvailableLanguageCodes().ToList()[_dropDownLanguage.value];
            if (!UseDeviceLogin && CustomPassword != string.Empty)
            {
                var loginData = new Bootstrap.LoginData(CustomUsername, CustomPassword, false);
                loginData.SaveToPlayerPrefs();
            }
            SceneManager.LoadScene("default", LoadSceneMode.Single);
        }

        /// <summary>
        /// Both click handlers set the mode flag and show only the inputs that mode uses; the
        /// portal toggle belongs to username and password mode.
        /// </summary>
        public void ClickUseUsernamePassword()
        {
            UseDeviceLogin = false;
            inputUniqueIdentifier.gameObject.SetActive(false);
            inputPassword.gameObject.SetActive(true);
            inputUsername.gameObject.SetActive(true);
            _togglePortalLogin.gameObject.SetActive(true);
        }

        public void ClickUseUniqueId()
        {
            UseDeviceLogin = true;
            inputUniqueIdentifier.gameObject.SetActive(true);
            inputPassword.gameObject.SetActive(false);
            inputUsername.gameObject.SetActive(false);
            _togglePortalLogin.gameObject.SetActive(false);
        }
    }
}

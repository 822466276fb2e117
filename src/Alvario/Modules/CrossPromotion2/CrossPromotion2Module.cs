/*
 * Runs a cross-promotion web page inside a WebView and tracks installs of promoted games that were
 * started from it. OnRegister must run first, because it creates the WhatsUpPlugin component and a
 * hidden WebView whose JS messages all go to OnMessageFromJS. SetGameData must run next, since URL
 * building, hashing and both server calls read _gameData. The page sends JSON messages asking to
 * close, report installed packages, launch, install or open links, and InstallApp saves a hashed
 * install record in PlayerPrefs before opening the given URL. CheckForNewInstalls runs on open,
 * close, resume and SetGameData; it posts stored records whose app is now installed, and a
 * positive reply removes the record and notifies the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvario.Helper;
using Alvario.Languages;
using Alvario.Modules.Core;
using Alvario.Modules.Crosspromotion2;
using UnityEngine;

namespace Alvario.Modules.CrossPromotion2
{
    public class CrossPromotion2Module : MonoBehaviour, ICrossPromotion2Module
    {
        /// <summary>
        /// Shape of the JSON the page sends. JsonUtility fills only fields whose names match the
        /// keys, so absent keys stay null or zero, and each action reads only its own fields, such
        /// as promotedPackageNames for GetInstalledApps.
        /// </summary>
        [Serializable]
        private struct MessageFromJS
        {
            public string action;
            public string message;
            public string url;
            public string log;
            public int targetGameId;
            public string page;
            public string packageName;
            public string[] promotedPackageNames;
        }

        /// <summary>
        /// Field names match the keys of the server's JSON because JsonUtility maps by name.
        /// GetCrosspromoData compares is_installed with 0.
        /// </summary>
        [Serializable]
        public struct PromotedGame
        {
            public bool crosspromotion_active;
            public string identifier;
            public int is_installed;
        }

        /// <summary>
        /// Wrapper needed because JsonUtility cannot parse a top-level JSON array;
        /// GetCrosspromoData wraps the raw response under this key.
        /// </summary>
        [Serializable]
        public struct PromotedGames
        {
            public PromotedGame[] promotedGames;
        }

        /// <summary>
        /// Stored install records. LoadPlayerPrefsData replaces the whole object from PlayerPrefs,
        /// and SavePlayerPrefsData writes it back after every change to the array.
        /// </summary>
        private CrossPromotionInstalls _installs = new CrossPromotionInstalls();

        /// <summary>
        /// Hashes that have a RegisterInstall request in flight. CheckForNewInstalls can run
        /// several times before a reply arrives, for example Open followed by a resume, and
        /// HashSet.Add returning false stops a second request for the same hash.
        /// </summary>
        private readonly HashSet<string> _pendingRegistrations = new HashSet<string>();

        private WebViewObject _webViewObject;

        private WhatsUpPlugin _whatsUpPlugin;

        private Alvario.Modules.Crosspromotion2.CrossPromotionGameData _gameData;

        /// <summary>
        /// Makes a second Open while the view is open do nothing; Close resets it.
        /// </summary>
        private bool _isOpen;

        public event Action EventClose;

        public event Action EventOpen;

        /// <summary>
        /// Raised at most once per GetCrosspromoData run.
        /// </summary>
        public event Action EventInstallAvailable;

        /// <summary>
        /// Carries the target game id of the install that the server accepted.
        /// </summary>
        public event Action<int> EventInstallRegistered;

        public event Action<CrossPromotionPage> EventPageChanged;

        /// <summary>
        /// Opens the Crosspromo WebView
        /// </summary>
        public void Open()
        {
            // A repeated Open while the view is already open returns here, so EventOpen is not
            // raised twice.
            if (_isOpen)
            {
                return;
            }

            _isOpen = true;

            OpenWebview();

            if (EventOpen != null)
            {
                EventOpen();
            }

            CheckForNewInstalls();
        }

        /// <summary>
        /// Closes the Crosspromo WebView
        /// </summary>
        public void Close()
        {
            // Close does not check _isOpen, so calling it while closed still reruns the install
            // check, the data refetch and EventClose.
            CheckForNewInstalls();

            DestroyWebView();

            // Refetches the promoted games, which can raise EventInstallAvailable again after the
            // view closes.
            StartCoroutine (GetCrosspromoData ());

            if (EventClose != null)
            {
                EventClose();
            }

            _isOpen = false;
        }

        /// <summary>
        /// Opens the WebView
        /// </summary>
        private void OpenWebview()
        {
            // The game data JSON is URL-escaped so that the whole string travels as one query
            // value.
            string urlParams = WWW.EscapeURL(_gameData.ToJsonString(), Encoding.UTF8);
            // The tick count differs on every call, so each page URL is unique and a cached copy
            // is not reused.
            var noCache = DateTime.Now.Ticks;
            string url = "https://crosspromo.example/crosspromo2/dist/";

            // Building the request url
            url += "?crossPromoData=" + urlParams;
            url += "&no-cache=" + noCache;

            Debug.Log("Start with urlParams: " + urlParams);

            // Zero margins on every side make the view fill the screen.
            _webViewObject.SetMargins(0, 0, 0, 0);

            _webViewObject.SetVisibility(true);
            _webViewObject.LoadURL(url);
        }

        /// <summary>
        /// Hides the WebView
        /// </summary>
        private void DestroyWebView()
        {
            // Only hides the view. The WebViewObject stays alive for the next Open, because
            // OnRegister creates it only once.
            _webViewObject.SetVisibility(false);
        }

        #region IDisposable implementation

        public void Dispose()
        {
        }

        #endregion

        #region IModule implementation

        public void OnGameInitialized()
        {
        }

        /// <summary>
        /// Each component is created only if it is missing, so calling this a second time reuses
        /// the existing ones.
        /// </summary>
        public void OnRegister()
        {
            // Setup the WhatsUP plugin
            if (_whatsUpPlugin == null)
            {
                _whatsUpPlugin = this.gameObject.AddComponent<WhatsUpPlugin>();
            }

            // Setup the webview
            if (_webViewObject == null)
            {
                // The WebView lives on its own GameObject, kept across scene loads and hidden
                // until Open. The first callback forwards every JS message to OnMessageFromJS; the
                // error and loaded callbacks only log.
                _webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
                _webViewObject.Init(
                    (msg) =>
                    {
                        Debug.Log(string.Format("CallFromJS[{0}]", msg));
                        OnMessageFromJS(msg);
                    },
                    false,
                    string.Empty,
                    (msg) =>
                    {
                        Debug.Log(string.Format("CallOnError[{0}]", msg));
                    },
                    (msg) =>
                    {
                        Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                    },
                    false);
                _webViewObject.SetVisibility(false);
                DontDestroyOnLoad(_webViewObject);
            }
        }

        #endregion

        /// <summary>
        /// On resume (pauseStatus false), for example after returning from a store page, checks
        /// again whether a promoted app has been installed.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                CheckForNewInstalls();
            }
        }

        /// <summary>
        /// Messages from the webpage will be caught here
        /// </summary>
        /// <param name="rawMessage">The message sent from the js code</param>
        private void OnMessageFromJS(string rawMessage)
        {

            // Empty messages and the literal text undefined are dropped after this log line and
            // never reach JsonUtility.
            Debug.Log("OnMessageFromJS rawMessage:" + rawMessage);

            // Check if there is actually a message
            if (string.IsNullOrEmpty(rawMessage) || rawMessage == "undefined")
            {
                return;
            }
            Debug.Log("OnMessageFromJS rawMessage:" + rawMessage);

            // Absent keys keep their default values. The action text then goes to Enum.Parse,
            // which is case-sensitive and throws for any name that is not a CrossPromotionAction
            // member, so the page must send exact member names.
            MessageFromJS message = JsonUtility.FromJson<MessageFromJS>(rawMessage);

            // Checking the action of the message
            var action = (CrossPromotionAction)Enum.Parse(typeof(CrossPromotionAction), message.action);

            switch (action)
            {
            case CrossPromotionAction.Close:
                Close();
                break;
            case CrossPromotionAction.GetInstalledApps:
                GetInstalledApps(message.promotedPackageNames);
                break;
            case CrossPromotionAction.LaunchApp:
                // URLs arrive URL-escaped from the page and are unescaped before use.
                LaunchApp(message.packageName, WWW.UnEscapeURL(message.url));
                break;
            case CrossPromotionAction.InstallApp:
                InstallApp(message.targetGameId, message.packageName, WWW.UnEscapeURL(message.url));
                break;
            case CrossPromotionAction.InstallRegistered:
                break;
            case CrossPromotionAction.NavigateToURL:
                NavigateToURL(WWW.UnEscapeURL(message.url));
                break;
            case CrossPromotionAction.Log:
                Debug.Log("CrossPromotionAction.Log : " + message.log);
                break;
            case CrossPromotionAction.PageChanged:
                // The page name is parsed only when a listener exists and the field is not empty,
                // so an empty page value raises nothing.
                if (EventPageChanged != null && !string.IsNullOrEmpty(message.page))
                {
                    var page = (CrossPromotionPage)Enum.Parse(typeof(CrossPromotionPage), message.page);
                    EventPageChanged(page);
                }
                break;
            }
        }

        /// <summary>
        /// Sets the game data.
        /// </summary>
        /// <param name="userId">The userId to set.</param>
        /// <param name="gameId"> Game id</param>
        /// <param name="customReward">Optional: The customReward value to set.</param>
        public void SetGameData(string userId, int gameId, int customReward = 0)
        {
            // Setting new game data at once refetches the promoted games and rechecks installs,
            // because both depend on the user and game ids.
            this._gameData = new Alvario.Modules.Crosspromotion2.CrossPromotionGameData(userId: userId,
                                                                                      gameId: gameId,
                                                                                      customReward: customReward,
                                                                                      lang: CrossPromotionStatic.Language,
                                                                                      os: CrossPromotionStatic.OS,
                                                                                      store: CrossPromotionStatic.AppStore.Name);
           
            StartCoroutine (GetCrosspromoData ());
            CheckForNewInstalls();
        }

        /// <summary>
        /// Integer overload: it turns the user id into decimal text, so 42 becomes "42", and
        /// otherwise behaves like the string overload.
        /// </summary>
        public void SetGameData(int userId, int gameId, int customReward = 0)
        {
            this._gameData = new Alvario.Modules.Crosspromotion2.CrossPromotionGameData(userId: "" + userId,
                gameId: gameId,
                customReward: customReward,
                lang: CrossPromotionStatic.Language,
                os: CrossPromotionStatic.OS,
                store: CrossPromotionStatic.AppStore.Name);

            StartCoroutine (GetCrosspromoData ());
            CheckForNewInstalls();
        }

        /// <summary>
        /// Removes the install from the stored installs after the "registerinstall" server request and calls "onInstallRegistered" in the webview.
        /// </summary>
        /// <param name="installData">Install data.</param>
        private void InstallRegistered(CrossPromotionInstallData installData)
        {
            // Drops every record with this hash and saves the shorter array, so the same install
            // is not registered again.
            _installs.CrossPromotionInstallData = _installs.CrossPromotionInstallData.Where(id => id.Hash != installData.Hash).ToArray();
            SavePlayerPrefsData();

            // The game id is passed to the page as a quoted string argument, so target 13 gives
            // onInstallRegistered('13').
            var js =
                "onInstallRegistered('" + installData.GameId + "')";

            _webViewObject.EvaluateJS(js);

            if (this.EventInstallRegistered != null)
            {
                EventInstallRegistered(installData.GameId);
            }
        }

        private void LaunchApp(string packageName, string url)
        {
            // An installed app is launched directly; otherwise the URL supplied by the page is
            // opened.
            Debug.Log("LaunchApp " + packageName);

            // Check if the app is installed
            if (_whatsUpPlugin.IsAppInstalled(packageName))
            {
                _whatsUpPlugin.LaunchApp(packageName);
            }
            else
            {
                NavigateToURL(url);
            }
        }

        private void InstallApp(int targetGameId, string packageName, string url)
        {
            // The hash input joins the user id, game id, target id and the secret with no
            // separator, so user "42", game 7 and target 13 give "42713" followed by the secret.
            // CheckForNewInstalls builds the same string to match records.
            var userIdString = _gameData.UserId + "";
            var gameIdString = _gameData.GameId + "";
            var targetGameIdString = targetGameId + "";

            var hashToBe =
                userIdString +
                gameIdString +
                targetGameIdString +
                CrossPromotionStatic.Secret;

            var hash = CrossPromotionStatic.CalculateHash(hashToBe);

            var installData = new CrossPromotionInstallData {
                GameId = targetGameId,
                Hash = hash,
                PackageName = packageName
            };
    
            // Records are keyed by hash, so installing the same target twice keeps one record. The
            // array is saved in either case before the URL opens.
            var list = _installs.CrossPromotionInstallData.ToList();
            var found = false;
            foreach (var data in list)
            {
                if (data.Hash == installData.Hash)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                list.Add(installData);
            }

            _installs.CrossPromotionInstallData = list.ToArray();

            SavePlayerPrefsData();
            NavigateToURL(url);
        }

        private void SavePlayerPrefsData()
        {
            // JsonUtility serializes the public array field of CrossPromotionInstalls into one
            // JSON string under a fixed key.
            var data = JsonUtility.ToJson(_installs);
            Debug.LogWarning("SavePlayerPrefsData " + data);

            PlayerPrefs.SetString(CrossPromotionStatic.PlayerPrefsKey, data);
            PlayerPrefs.Save();
        }

        private void LoadPlayerPrefsData()
        {
            // Replaces _installs entirely with the stored JSON; its only caller checks HasKey
            // before calling.
            var data = PlayerPrefs.GetString(CrossPromotionStatic.PlayerPrefsKey);
            Debug.Log("LoadPlayerPrefsData " + data);
            _installs = JsonUtility.FromJson<CrossPromotionInstalls>(data);
        }

        private void NavigateToURL(string url)
        {
            Application.OpenURL(url);
        }

        private void GetInstalledApps(string[] data)
        {
            string[] packageNames = data;
            // Builds a comma-separated list of installed names and then cuts off the trailing
            // comma. With a and c installed it sends setInstalledApps('a,c'); with none installed
            // it sends an empty string.
            string installedApps = string.Empty;
            foreach (var packageName in packageNames)
            {
                var isInstalled = _whatsUpPlugin.IsAppInstalled(packageName);
                if(isInstalled)
                {
                    installedApps += packageName + ",";
                }
            }

            if(!string.IsNullOrEmpty(installedApps))
            {
                installedApps = installedApps.Substring(0, installedApps.LastIndexOf(","));
            }

            var js =
                "setInstalledApps('" + installedApps + "')";

            Debug.Log("GetInstalledApps " + js);
            _webViewObject.EvaluateJS(js);
        }

        // Client fetching only atm
        private void CheckForNewInstalls()
        {
            // Returns early until OnRegister has created the plugin and SetGameData has set the
            // ids that the hash needs.
            if(_whatsUpPlugin == null || _gameData == null)
            {
                return;
            }

            // Load the installs
            if(PlayerPrefs.HasKey(CrossPromotionStatic.PlayerPrefsKey))
            {
                // Reloads on every check so that records saved by InstallApp are included; when no
                // key is stored, the in-memory array is used.
                LoadPlayerPrefsData();
            }

        

            foreach (var installData in _installs.CrossPromotionInstallData)
            {
                var isInstalled = _whatsUpPlugin.IsAppInstalled(installData.PackageName);

                if (isInstalled)
                {

                    // Create a fake target hash
                    var userIdString = _gameData.UserId + "";
                    var gameIdString = _gameData.GameId + "";
                    var targetGameIdString = installData.GameId + "";

                    // Rebuilds the hash from the current user and game and the record's target, so
                    // a record saved under another user or game id no longer matches and is
                    // skipped.
                    var theoreticalHash =
                        userIdString +
                        gameIdString +
                        targetGameIdString +
                        CrossPromotionStatic.Secret;

                    var calcHash = CrossPromotionStatic.CalculateHash(theoreticalHash);

                    // Check if the hash exists (has been installed over crosspromo)
                    if (installData.Hash == calcHash && _pendingRegistrations.Add(installData.Hash))
                    {
                        // Reached only when the stored hash matches and HashSet.Add accepted it,
                        // because Add both tests for the hash and marks it pending in one step.
                        StartCoroutine(RegisterInstall(installData));
                    }
                }
            }
        }

        private IEnumerator GetCrosspromoData ()
        {
            // GET request that carries game, language, OS, store and user as query values, plus
            // the tick-based no-cache value.
            var url = CrossPromotionStatic.APIUrl + CrossPromotionStatic.APIController;
            var urlParams = "?";
            urlParams += "pure_game=" + _gameData.GameId + "&";
            urlParams += "lang=" + _gameData.Lang + "&";
            urlParams += "os=" + _gameData.OS + "&";
            urlParams += "store=" + _gameData.Store + "&";
            urlParams += "userId=" + _gameData.UserId;
            var noCache = DateTime.Now.Ticks;
            url += urlParams + "&no-cache=" + noCache;

            var headers = new Hashtable();
            headers.Add("User-Agent", "Unity");

            WWW request = new WWW(url, null, headers);
            yield return request;
            // The response body is expected to be a JSON array of PromotedGame objects; wrapping
            // it as {"promotedGames":[...]} lets JsonUtility parse it into PromotedGames.
            string requestJson = "{\"promotedGames\":"+request.text+ "}";

            PromotedGames promotedGames = JsonUtility.FromJson<PromotedGames> (requestJson);


            // Raises the event once for the first active game whose is_installed is 0 and then
            // stops. For entries (active, 1), (inactive, 0), (active, 0), it fires on the third.
            foreach (PromotedGame g in promotedGames.promotedGames)
            {
                
                if (g.crosspromotion_active) {
                    
                    if (g.is_installed == 0) {

                        if (EventInstallAvailable != null) {
                            EventInstallAvailable ();
                        }

                        break;
                    }
                }
            }

        }

        /// <summary>
        /// 
        ///INSTALL REGISTERED
        /// 
        /// </summary>

        private IEnumerator RegisterInstall(CrossPromotionInstallData installData)
        {
            // POST form in registerinstall mode that carries both ids, the language and the stored
            // hash, sent to the same endpoint GetCrosspromoData queries.
            WWWForm form = new WWWForm();
            form.AddField("mode", "registerinstall");
            form.AddField("userId", _gameData.UserId);
            form.AddField("gameId", _gameData.GameId);
            form.AddField("targetId", installData.GameId);
            form.AddField("lang", _gameData.Lang);
            form.AddField("hash", installData.Hash);

            WWW request = new WWW(CrossPromotionStatic.APIUrl + CrossPromotionStatic.APIController, form);

            yield return request;

            // The pending mark is cleared before the reply is checked, so a failed request is
            // tried again on the next CheckForNewInstalls.
            _pendingRegistrations.Remove(installData.Hash);

            // Only these two exact response bodies count as success; any other text leaves the
            // record stored.
            var success = request.text == "{\"status\":\"OK\"}" ||
                          request.text == "{\"status\":\"ALREADY_INSTALLED\"}";

            if (success)
            {
                InstallRegistered(installData);
            }
        }
    }
}

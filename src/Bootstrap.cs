/*
 * Unity entry point that builds the service layer and drives startup from version check to a
 * logged-in, initialized game. Awake calls Create, which loads the config text asset, sets up the
 * service locator and caches core services; Start subscribes to the message bus and requests
 * version validation. SetContentLocations starts DownloadMainManifest, which registers resource
 * loaders, loads the manifest, waits for preloading and logs in; OnLoggedIn then initializes all
 * services. The class also starts coroutines for services, drives the updater each frame and
 * handles the Escape quit prompt.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.TypeHandlers;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.Helper;
using Quatatia.Modules.CavePaintings;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using AnimationsSystem;
using Alvario.Extensions;
using Alvario.Languages;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter;
using Alvario.PortalConnectionHandler;
using Alvario.Stonies.Modules.LocalNotifications;
using Alvario.Stonies.Tracking;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Logger = GalsaNia.Core.Utils.Logger;


#endregion

public partial class Bootstrap : MonoBehaviour, ICoroutineStarter
{
    #region Static and Readonly Fields

    public const string AppleId = "APPLE_APP_ID_PLACEHOLDER";
    public const string AndroidId = "ANDROID_APP_ID_PLACEHOLDER";

    public const string SupportUrl = "https://support.example/";

    /// <summary>
    /// Built-in login choices; GetDefaultLoginData only uses the entry named
    /// DefaultLoginDataNameUid, a vendor login with an empty password, so Login sends it through
    /// IUserManager.Login without credentials.
    /// </summary>
    private readonly LoginData[] _logins = new LoginData[]
    {
        new LoginData("TestUserA", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserB", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserC", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserD", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserE", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserF", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserG", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserH", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserI", "PASSWORD_PLACEHOLDER"),
        new LoginData("Tester1", "PASSWORD_PLACEHOLDER"),
        new LoginData("Tester2", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserJ", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserK_LOW", "PASSWORD_PLACEHOLDER"),
        new LoginData("TestUserK_HIGH", "PASSWORD_PLACEHOLDER"),
        new LoginData("Tutorial User", "PASSWORD_PLACEHOLDER", true),
        new LoginData(DefaultLoginDataNameUid, string.Empty, true)
    };

    /// <summary>
    /// Server error codes that OnTerminateGame compares against WebError.code; all four end in a
    /// popup that quits the app rather than reloading.
    /// </summary>
    private const int WipMode = 1;
    private const int AdminMode = -3;
    private const int ClientWrong = -2;
    private const int ForceReload = -4;
    // Seconds away (focus lost or paused) after which the game reloads.
    private const float MaxAbsentSeconds = 30 * 60;

    #endregion

    #region Fields

    /// <summary>
    /// Message of the last exception HandleLog reported; it starts empty so the first comparison
    /// never sees null.
    /// </summary>
    private string _lastLog = string.Empty;

    private bool _chooseLogin = true;
    /// <summary>
    /// Cleared once the server accepts the game version.
    /// </summary>
    private bool _validatingGameVersion = true;
    private bool _allInitialized;
    private bool _paused = false;
    /// <summary>
    /// Read from the config key debug/showlogin in Create; when true, OnGameVersionValidated does
    /// not request the content location.
    /// </summary>
    private bool _showLoginSelection = false;

    private ServiceManager _serviceLocator;
    private ServiceConfig _config;
    private IMessageBus _eventBus;
    private ILocalization _loca;
    private IManifestLoader _manifestLoader;
    private IUpdater _updater;
    /// <summary>
    /// Taken from a component on this GameObject; RegisterResourceLoaders configures it and
    /// registers it as the cdn loader.
    /// </summary>
    private WWWResourceLoader _wwwLoader;

    /// <summary>
    /// Real time since startup at the moment the app last paused; PauseGame compares against it on
    /// resume.
    /// </summary>
    private float _absentTime;


    [SerializeField]
    public AudioSource AmbientLoopAudioSource;

    [SerializeField]
    public AudioSource DefaultAudioSource;

    [SerializeField]
    public Text VersionTextPrefab;

    [SerializeField]
    private Text _versionText;

    private string _webGlUid;
    private string _webGlEndPoint;

    #endregion

    #region Politics

    public string FeedbackUrl
    {
        // The system language's code is lower-cased and placed in the path here and in the host
        // name of the links below.
        get { return SupportUrl + LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower() + "/app_feedback/" + AppId; }
    }

    public string TermsUrl
    {
        get { return "https://" + LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower() + ".portal.example/terms"; }
    }

    public string DataPrivacyUrl
    {
        get { return "https://" + LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower() + ".portal.example/mprivacy"; }
    }

    public string ImprintUrl
    {
        get { return "https://" + LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower() + ".portal.example/imprint"; }
    }

    #endregion

    #region Serveradress

    public const int AppId = 92;

    public const string StageServerUrl = "http://stage1.example/";
    public const string LiveServerUrl = "https://live.example/";
    public const string DevServerUrl = "http://dev1.example/";

    #endregion

    #region Constants

    private IRemoteServices _remoteServices;

    /// <summary>
    /// Resolution of the screen captured in Awake, before any fullscreen change.
    /// </summary>
    public static int StartWidth;
    public static int StartHeight;

    #endregion

    #region Properties

    /// <summary>
    /// Set in Awake before Create, so services created during startup can already reach it.
    /// </summary>
    public static Bootstrap Instance { get; private set; }
    public static string Language { get; set; }
    public string AnimationVersion { get; set; }
    public int AssetBundlesVersion { get; set; }
    public System.Random Random { get; private set; }

    #endregion

    #region ICoroutineStarter

    /// <summary>
    /// Hides MonoBehaviour.StartCoroutine with a void version for ICoroutineStarter; use
    /// GetNewCoroutine when the Coroutine handle is needed.
    /// </summary>
    public void StartCoroutine(IEnumerator coroutine)
    {
        base.StartCoroutine(coroutine);
    }

    void ICoroutineStarter.StopCoroutine(IEnumerator coroutine)
    {
        base.StopCoroutine(coroutine);
    }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        StartWidth = Screen.currentResolution.width;
        StartHeight = Screen.currentResolution.height;

        // Restores the saved fullscreen choice: a stored 1 means fullscreen at the resolution
        // captured above, any other value means windowed.
        if (PlayerPrefs.HasKey("fullscreen_enabled"))
        {
            int width = Screen.currentResolution.width;
            int height = Screen.currentResolution.height;

            Screen.fullScreen = PlayerPrefs.GetInt("fullscreen_enabled") == 1;

            if (PlayerPrefs.GetInt("fullscreen_enabled") == 1)
            {
                Screen.SetResolution(StartWidth, StartHeight, true);
            }
        }

        // Set before Create so it is already in place when services start.
        System.Environment.SetEnvironmentVariable("MONO_XMLSERIALIZER_THS", "no");

        Random = new System.Random();
        Instance = this;

        Create();
    }

    private void Start()
    {
        Application.targetFrameRate = 30;

        // Handlers are subscribed before ValidateVersion so its reply reaches
        // OnGameVersionValidated.
        _eventBus = _serviceLocator.GetService<IMessageBus>(); 
        _eventBus.Subscribe<UserLoggedInMessage>(OnLoggedIn);
        _eventBus.Subscribe<TerminateGameMessage>(OnTerminateGame);
        _eventBus.Subscribe<AllInitializedMessage>(OnAllInitialized);
        _eventBus.Subscribe<GameVersionValidatedMessage>(OnGameVersionValidated);
        _serviceLocator.GetService<IUserManager>().ValidateVersion();

        RegisterModules();
    }

    private void RegisterModules()
    {
        // The NewsLetterModule must be a component on the same GameObject as Bootstrap.
        INewsLetterModule newsLetterModule = gameObject.GetComponent<NewsLetterModule>();
        ModuleManager.RegisterModule(newsLetterModule);
    }

    private void OnGameVersionValidated(GameVersionValidatedMessage msg)
    {
        // A valid version continues to the content location unless the debug login selection is
        // on; an invalid one shows a popup whose only button quits, so startup never proceeds.
        if (msg.VersionValid)
        {
            _validatingGameVersion = false;

            if (!_showLoginSelection)
            {
                _serviceLocator.GetService<IUserManager>().GetContentLocation();
            }
        }
        else
        {
            _eventBus.Publish(
                new ShowPopupMessage(
                    this,
                    new GalsaNia.Quatatia.Modules.Notifications.
                        NotificationConfig(typeof(InvalidGameVersionNotification),
                            new GalsaNia.Quatatia.Modules.Notifications.NotificationButton("OK", notE =>
                            {
                                Application.Quit();
                            }), new ErrorNotificationData()
                            {
                                Content =
                                    "Update available.\nThe installed version is no longer supported. Please make sure, that you are using the latest version of the game.\nIt can take several hours until your appstore provides the update.",
                                Title = "Error"
                            })));
        }
    }

    /// <summary>
    /// Any link containing http opens externally; this check comes first, so it wins over an
    /// action. Otherwise the text after the first seven characters, the length of action:, names
    /// the action and is matched case-insensitively: action:Shop gives Shop and opens the shop
    /// window, while unknown actions do nothing.
    /// </summary>
    public void OpenLink(string link)
    {
        if (link.Contains("http"))
        {
            Application.OpenURL(link);
        }
        else if (link.Contains("action:"))
        {
            var action = link.Substring(7, link.Length-7);
            
            if (string.Equals(action, "Payment", StringComparison.OrdinalIgnoreCase))
            {
                _eventBus.Publish(new Navigate(this,
                    typeof (GalsaNia.Quatatia.Modules.Windows.BankWindow), NavigateAction.Show,
                    WindowMode.FullyModal, null));
            }
            else if(string.Equals(action, "Shop", StringComparison.OrdinalIgnoreCase))
            {
                _eventBus.Publish(new Navigate(this,
                    typeof (GalsaNia.Quatatia.Modules.Shop.Scripts.ShopWindow), NavigateAction.Show,
                    WindowMode.FullyModal, null));
            }
        }
        else
        {
            Debug.LogWarning("Invalid link!");
        }
    }

    /// <summary>
    /// Delays the call until the end of the current frame, after rendering.
    /// </summary>
    public void WaitTillNextFrame(Action del)
    {
        StartCoroutine(WaitUntilNextFrameCoroutine(del));
    }

    public void WaitTillNextFrame<T>(Action<T> del, T param)
    {
        StartCoroutine(WaitUntilNextFrameCoroutine(del, param));
    }

    /// <summary>
    /// Unity's WaitUntil polls the condition once per frame, and the call happens in the first
    /// frame it returns true.
    /// </summary>
    public void WaitUntil<T>(Action<T> del, T param, Func<bool> func)
    {
        StartCoroutine(WaitUntilCoroutine(del, param, func));
    }

    public void WaitUntil(Action del, Func<bool> func)
    {
        StartCoroutine(WaitUntilCoroutine(del, func));
    }

    /// <summary>
    /// Uses scaled time, so the delay stops counting while PauseGame holds Time.timeScale at 0.
    /// </summary>
    public void WaitForSeconds(Action action, float seconds)
    {
        StartCoroutine(WaitForSecondsCoroutine(action, seconds));
    }


    IEnumerator WaitUntilCoroutine<TDelegate>(Action<TDelegate> del, TDelegate param, Func<bool> func)
    {
        yield return new WaitUntil(func);
        del(param);
    }

    IEnumerator WaitUntilCoroutine(Action del, Func<bool> func)
    {
        yield return new WaitUntil(func);
        del();
    }

    IEnumerator WaitUntilNextFrameCoroutine<T>(Action<T> del, T param)
    {
        yield return new WaitForEndOfFrame();
        del(param);
    }

    IEnumerator WaitUntilNextFrameCoroutine(Action del)
    {
        yield return new WaitForEndOfFrame();
        del();
    }
    IEnumerator WaitForSecondsCoroutine(Action del, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        del();
    }

    void Update()
    {
        var deltaTime = Time.deltaTime;

        if (_updater != null)
        {
            // Scaled delta time, which is 0 while the game is paused.
            _updater.Update(deltaTime);
        }

        // Runs once per error: clearing the flag keeps DeInitializeApplicationMessage from being
        // published every frame.
        if (_error)
        {
            Logger.Log("Deinitialize");
            ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.InputModeInput);
            _eventBus.Publish(new DeInitializeApplicationMessage(this));

            _error = false;
        }

        // Only after initialization: pauses the game through GamePausedMessage and asks whether to
        // quit; the No button has no callback.
        if(Input.GetKeyUp(KeyCode.Escape) && _allInitialized == true)
        {
            var popUpContent = Loca.Get("popup_quit_application_content");
            var popUpTitle = Loca.Get("popup_quit_application_title");

            _eventBus.Publish(new GamePausedMessage(this));

            _eventBus.Publish(new ShowTextMessage(
                this, popUpContent,
                popUpTitle, string.Empty,
                new GalsaNia.Quatatia.Modules.Notifications.NotificationButton[]
                {
                    new GalsaNia.Quatatia.Modules.Notifications.NotificationButton(Loca.Get("alert_button_yes"), QuitApplication),
                    new GalsaNia.Quatatia.Modules.Notifications.NotificationButton(Loca.Get("alert_button_no"), null),
                }));
        }
    }

    private void OnAllInitialized(AllInitializedMessage msg)
    {
        // From here on PauseGame reacts to pause and focus changes.
        _allInitialized = true;

        _serviceLocator.GetService<ISoundManager>().PlaySound("atmo_loop_neu", AmbientLoopAudioSource, false);

        // Startup loading is finished, so unused assets and leftover garbage are released once.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public Coroutine GetNewCoroutine(IEnumerator coroutine)
    {
        return base.StartCoroutine(coroutine);
    }

    #endregion

    #region Functions

    public static void SetNewLoginData(string username, string password)
    {
        new LoginData(username, password).SaveToPlayerPrefs();
    }

    /// <summary>
    /// Deletes what SetNewLoginData or LoginData.SaveToPlayerPrefs stored.
    /// </summary>
    public static void RemoveoldLoginData()
    {
        PlayerPrefs.DeleteKey(LoginDataKey);
    }

    /// <summary>
    /// Returns false, with data null, when nothing is stored.
    /// </summary>
    public static bool HasOldLoginData(out LoginData data)
    {
        data = LoginData.LoadFromPlayerPrefs();
        return data != null;
    }

    /// <summary>
    /// A stored login with a non-empty password wins; otherwise the built-in device login from
    /// _logins is used.
    /// </summary>
    private LoginData GetDefaultLoginData()
    {
        var stored = LoginData.LoadFromPlayerPrefs();

        if (stored == null || string.IsNullOrEmpty(stored.Password))
        {
            return _logins.FirstOrDefault(login => login.Name == DefaultLoginDataNameUid);
        }

        return stored;
    }

    /// <summary>
    /// Overridable so a subclass can supply a different ServiceConfig before Create loads it.
    /// </summary>
    protected virtual ServiceConfig CreateServiceConfig()
    {
        return new ServiceConfig();
    }

    /// <summary>
    /// Order matters: the config is loaded first because ServiceLocator_Activated passes it to
    /// every configurable service. The Activated handler is attached before any registration or
    /// LoadServices, so no service is activated without it. ServiceLocator.Instance is set before
    /// loading so services can look each other up.
    /// </summary>
    protected virtual void Create()
    {
        RegisterForErrors();

        _config = CreateServiceConfig();
        // Requires a text asset named config in a Resources folder; without it the .text access
        // throws.
        var configText = Resources.Load<TextAsset>("config");
        _config.LoadConfig(configText.text);
        _showLoginSelection = _config.GetValue("debug/showlogin") == "true";

        _serviceLocator = new ServiceManager();

        ServiceLocator.Instance = _serviceLocator;

        _serviceLocator.Activated += ServiceLocator_Activated;

        _serviceLocator.RegisterInstance<IWebMessageQueue>("WebMessageQueue", GetComponent<UniWebMessageQueue>());
        _serviceLocator.RegisterInstance<ICoroutineStarter>(this);
        _serviceLocator.RegisterInstance<ILevelLoader>("LevelLoader", GetComponent<LevelLoader>());

        _config.ConfigureServiceLocator(_serviceLocator);
        _config.RegisterManifestLoaders(_serviceLocator);
        _serviceLocator.LoadServices();

        _updater = _serviceLocator.GetService<IUpdater>();
        _loca = _serviceLocator.GetService<ILocalization>();
        _manifestLoader = _serviceLocator.GetService<IManifestLoader>();
        _remoteServices = _serviceLocator.GetService<IRemoteServices>();
        _serviceLocator.GetService<ISoundManager>().SetDefaultAudioSource(DefaultAudioSource);
    }

    /// <summary>
    /// Called from DownloadMainManifest after the download and before LoadManifest, so loaders and
    /// handlers are in place when the manifest is read. Sources are keyed resources, allresources
    /// and cdn; types are keyed sound, manifest, prefab, animations and textures.
    /// </summary>
    private void RegisterResourceLoaders(IServiceLocator locator)
    {
        _resourceManager = _serviceLocator.GetService<IResourceManager>();
        _wwwLoader = GetComponent<WWWResourceLoader>();
        _wwwLoader.Configure(_config);


        _resourceManager.AddResourceLoader("resources", GetComponent<ResourcesResourceLoader>());
        _resourceManager.AddResourceLoader("allresources", GetComponent<AllResourcesResourceLoader>());
        _resourceManager.AddResourceLoader("cdn", _wwwLoader);

        _resourceManager.AddResourceTypeHandler("sound",
            new SoundResourceTypeHandler(ServiceLocator.Instance.GetService<SoundRepository>()));

        _resourceManager.AddResourceTypeHandler("manifest", _manifestLoader);

        _resourceManager.AddResourceTypeHandler("prefab",
            new PrefabTypeHandler(ServiceLocator.Instance.GetService<PrefabRepository>()));
        _resourceManager.AddResourceTypeHandler("animations", locator.GetService<AnimationRepository>());
        _resourceManager.AddResourceTypeHandler("textures",
            new TexturesTypeHandler(ServiceLocator.Instance.GetService<CavePartsRepository>()));
    }

    public void SetContentLocations(string cdn, string pathToManifest)
    {
        // The static WWWResourceLoader.CdnUrl set here is the base DownloadMainManifest prefixes
        // to the manifest path; the same value also goes to the config with cdn/baseurl.
        _wwwLoader = GetComponent<WWWResourceLoader>();
        WWWResourceLoader.CdnUrl = cdn;
        _config.SetValue(cdn, "cdn/baseurl");

        LoadInitManifest(pathToManifest);
    }

    public void LoadInitManifest(string pathToManifest = null)
    {
        StartCoroutine(DownloadMainManifest(pathToManifest));
    }

    private IEnumerator DownloadMainManifest(string pathToManifest)
    {
        // A null or empty path falls back to the full manifest; the path is appended to CdnUrl as
        // is, with no separator added.
        string manifest = string.IsNullOrEmpty(pathToManifest)
            ? "/assets/Manifests/manifest_all.xml"
            : pathToManifest;

        UnityWebRequest request =
            UnityWebRequest.Get(WWWResourceLoader.CdnUrl + manifest);
        yield return request.Send();

        if (request.isNetworkError)
        {
            // The exception ends the coroutine; Unity logs it as an exception, which HandleLog
            // turns into an UncaughtException termination.
            throw new Exception(request.error);
        }

        RegisterResourceLoaders(_serviceLocator);

        _manifestLoader.LoadManifest(request.downloadHandler.text);

        // Polls once per frame until the resource manager reports preloading done; login starts
        // only after that.
        while (!_resourceManager.IsPreloadDone)
        {
            yield return null;
        }

        // Portal credentials take precedence over stored or default login data.
        if (PortalLoginData.Exists())
        {
            var userdata = PortalLoginData.LoadFromPlayerPrefs();
            Debug.Log("logging in with portal data");
            Debug.Log(userdata.Name);
            _serviceLocator.GetService<IUserManager>().LoginWithPortalData(userdata.Name, userdata.Password); 
        }
        else
        {
            Debug.Log("logging in with default data");
            Login(GetDefaultLoginData());
        }
    }

    /// <summary>
    /// Called for each service as it is activated; the three interface checks are independent, so
    /// one service may be configured, attached to the updater and queued for initialization.
    /// </summary>
    private void ServiceLocator_Activated(object obj)
    {
        var configurable = obj as IConfigurable;
        var updatable = obj as IUpdatable;
        var initializable = obj as IInitializable;

        if (configurable != null)
        {
            configurable.Configure(_config);
        }
        if (updatable != null)
        {
            updatable.SetUpdater(_serviceLocator.GetService<IUpdater>());
        }
        if (initializable != null)
        {
            _serviceLocator.GetService<IInitializer>().RegisterInitializable(initializable);
        }
    }

    /// <summary>
    /// Vendor logins go through IUserManager.Login without name or password; the others are checked
    /// with ValidateLogin.
    /// </summary>
    private void Login(LoginData login)
    {
        _chooseLogin = false;
        _lastLogin = login;
        if (login.VendorLogin)
        {
            _serviceLocator.GetService<IUserManager>().Login();
        }
        else
        {
            _serviceLocator.GetService<IUserManager>().ValidateLogin(login.Name, login.Password);
        }
    }

    private void OnLoggedIn(UserLoggedInMessage message)
    {
        // Lets OnTerminateGame accept terminations again.
        _attemptingRestart = false;
        Logger.Log("user logged in");

        // Runs the initializables collected in ServiceLocator_Activated.
        _serviceLocator.GetService<IInitializer>().InitializeAll();
    }

    #endregion
}

/*
 * Manages the player's account session and energy for the game, acting on server replies to login,
 * version, user data, username and portal-account requests. Public methods only start requests on
 * `UserService`; the constructor wires each request's completion and error events to private
 * handlers, which update local state and publish messages on the bus. `InitializeSelf` requests
 * the user record; the service counts as initialized once `getUser_OnComplete` first stores it,
 * and the reward handlers and `EvoLevel` depend on that `_user`. Energy is kept in one
 * `EnergyInfo` and changed through `SetEnergy`, which clamps it and announces changes; login
 * success registers this object with the park simulator, so simulation ticks feed energy back in.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Commands;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.WebServices.Batches;
using UnityEngine;
using Alvario;
using Alvario.PortalConnectionHandler;
using Alvario.Stonies.Modules.PendingRewards;
using Alvario.Stonies.Modules.User.Messages;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.User
{
    public class UserManager : InitializableService, IUserManager, IEnergyProvider, ISimulationListener, IEvoLevelProvider, IUserFriendsInfo
    {
        /// <summary>
        /// Result codes returned by the service's login, account and username calls; the handlers
        /// compare integer responses against these.
        /// </summary>
        private const int FAILURE = 0;
        private const int FAILURE_IDENTITY_NOT_FOUND = -1;
        private const int FAILURE_IDENTITY_AMBIGUOUS = -2;
        private const int FAILURE_CREDENTIAL_INVALID = -3;
        private const int FAILURE_UNCATEGORIZED = -4;
        private const int FAILURE_LINK_PORTAL = -5;
        private const int FAILURE_ACCOUNT_DELETED = -6;
        private const int FAILURE_ACCOUNT_BANNED = -7;
        private const int SUCCESS = 1;
        public const string GAME_VERSION_SALT = "<GAME_VERSION_SALT>";
        private const string ACCOUNT_SALT = "<ACCOUNT_SALT>";

        private UserService _userService;
        /// <summary>
        /// Client UTC time minus server time, set from the user response; stays zero until a
        /// response carries a server time.
        /// </summary>
        private TimeSpan _clientServerTimeDiff;
        private IUser _user;
        private ISettingsManager _settingsManager;
        private EnergyInfo _energyInfo;
        private ParkSimulator _parkSimulator;
        private IEvoLevelManager _evoLevels;
        private int _maxFriendSlots;
        private IPaymentManager _paymentManager;
        /// <summary>
        /// Credentials of a pending portal link, held between `ConnectPortalAccount` or
        /// `RegisterPortalAccount` and the server's answer so the success or relink branches can
        /// use them.
        /// </summary>
        private PortalLoginData _portalLoginData;

        private bool _isDeviceUser;

        public UserManager(UserService userService, IEvoLevelManager evoLevels, IMessageBus messageBus, ISettingsManager settingsManager)
            : base(messageBus)
        {
            this._evoLevels = evoLevels;
            this._userService = userService;

            // Login, Steam login, credential validation, session-id login and portal login all end
            // in `validateLogin_OnComplete`, so every login path shares one success or failure
            // handling.
            this._userService.loginAction.OnComplete += validateLogin_OnComplete;
            this._userService.loginAction.OnError += onError;
            this._userService.loginActionSteam.OnComplete += validateLogin_OnComplete;
            this._userService.loginActionSteam.OnError += onError;

            this._userService.validateVersion.OnComplete += validateVersion_OnComplete;
            this._userService.validateVersion.OnError += onError;

            this._userService.validateLogin.OnComplete += validateLogin_OnComplete;
            this._userService.validateLogin.OnError += onError;

            this._userService.getUser.OnComplete += getUser_OnComplete;
            this._userService.getUser.OnError += onError;

            this._userService.changeUserName.OnComplete += changeUserName_OnComplete;
            // Name changes get their own error handler, which also resets settings flags; the
            // other errors are only logged.
            this._userService.changeUserName.OnError += changeUserName_OnError;

            this._userService.loginWithSessionId.OnComplete += validateLogin_OnComplete;
            this._userService.loginWithSessionId.OnError += onError;

            this._userService.connectPortal.OnComplete += connectPortal_OnComplete;
            this._userService.connectPortal.OnError += onError;

            this._userService.loginPortal.OnComplete += validateLogin_OnComplete;
            this._userService.loginPortal.OnError += onError;

            this._userService.EventPortalConnectionError += onPortalConnectionError;
            this._userService.EventPortalLoginError += onPortalLoginError;

            this._userService.setAccount.OnComplete += setAccount_OnComplete;
            this._userService.setAccount.OnError += onError;

            this._userService.validateUsername.OnComplete += this.ValidateUsernameOnComplete;
            this._userService.validateUsername.OnError += onError;

            this._userService.getContentLocation.OnComplete += this.GetContentLocationOnComplete;
            this._userService.getContentLocation.OnError += this.onError;

            this._settingsManager = settingsManager;
            this._energyInfo = new EnergyInfo();
        }

        public TimeSpan ClientServerTimeDiff { get { return _clientServerTimeDiff; } }

        public void SetAccount(string username, string password = "")
        {
            // The login data is stored in Bootstrap immediately, before the server has confirmed
            // the account.
            this._userService.SetAccount(username, password);
            Bootstrap.SetNewLoginData(username, password);
        }

        public void ValidateUsername(string username)
        {
            this._userService.ValidateUsername(username);
        }

        public int MaxFriendSlots { get { return _maxFriendSlots; } set { _maxFriendSlots = value; } }

        public override int PriorityNum { get { return (int)GalsaNia.Core.Application.InitPriority.High; } }

        private void GetContentLocationOnComplete(GetContentLocationResponse response)
        {
            Bootstrap.Instance.SetContentLocations(response.Host, response.Path);
            Bootstrap.Instance.AnimationVersion = response.AnimationVersion;

            int version;
            // The first character of the animation version is dropped and the rest parsed, so a
            // value such as "x12" gives asset bundle version 12; anything unparsable falls back to
            // 47.
            if (int.TryParse(Bootstrap.Instance.AnimationVersion.Substring(1), out version))
            {
                Bootstrap.Instance.AssetBundlesVersion = version;
            }
            else
            {
                Bootstrap.Instance.AssetBundlesVersion = 47;
            }
        }

        private void ValidateUsernameOnComplete(int i)
        {
            // Only the ambiguous-identity and success codes publish a message; any other code
            // leaves the caller without an answer.
            switch (i)
            {
                case FAILURE_IDENTITY_AMBIGUOUS:
                    this._bus.Publish(new ValidatedCredentialsMessage(this, ValidatedCredentialsMessage.Reason.UsernameAllreadyGiven));
                    break;
                case SUCCESS:
                    this._bus.Publish(new ValidatedCredentialsMessage(this, ValidatedCredentialsMessage.Reason.CredentialsAreValid));
                    break;
            }
        }

        private void setAccount_OnComplete(int obj)
        {
            switch (obj)
            {
                case FAILURE_IDENTITY_AMBIGUOUS:
                    this._bus.Publish(new ValidatedCredentialsMessage(this, ValidatedCredentialsMessage.Reason.UsernameAllreadyGiven));
                    break;

                case SUCCESS:
                    // On success the user's own settings are marked as having a validated username
                    // before the result is announced.
                    _user.Settings.UsernameValidated = true;
                    this._bus.Publish(new ValidatedCredentialsMessage(this, ValidatedCredentialsMessage.Reason.AccountSet));
                    break;
            }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.High; }
        }

        protected override void DeInitializeSelf()
        {
        }

        protected override void InitializeSelf()
        {
            // Only starts the request; `_user` stays null until `getUser_OnComplete` runs, and the
            // reward handlers below read it.
            _userService.GetUser();

            IRewardManager rewardsManager = ServiceLocator.Instance.GetService<IRewardManager>();
            rewardsManager.AddRewardHandler(RewardType.EvoLevel, delegate(Dictionary<string, string> rewardParams)
            {
                // Raises the level stored on the user record; needs `_user` to have been received
                // first.
                _user.EvoLevel++;
            });
            rewardsManager.AddRewardHandler(RewardType.Energy, delegate(Dictionary<string, string> rewardParams)
            {
                // Adds the reward amount but caps it at `MaxEnergy`: with 40 of 50 energy and
                // amount 20, 60 exceeds 50 so energy becomes 50. `int.Parse` throws if the
                // "amount" key is missing or not a number, and the message is published even when
                // the value did not change.
                EnergyInfo.Energy = EnergyInfo.Energy + int.Parse(rewardParams["amount"]) > EnergyInfo.MaxEnergy
                    ? EnergyInfo.MaxEnergy
                    : EnergyInfo.Energy + int.Parse(rewardParams["amount"]);
                _bus.Publish(new EnergyChangedMessage(this, EnergyInfo));
            });
            rewardsManager.AddRewardHandler(RewardType.RefillEnergy, delegate(Dictionary<string, string> rewardParams)
            {
                SetEnergy(EnergyInfo.MaxEnergy);
                _bus.Publish(new RefillEnergyMessage(this, EnergyInfo));
            });

            // Cached here because `RefillEnergy` uses it to price and execute the refill.
            _paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
        }

        public void AdvanceSimulation(ParkState state)
        {
            // Called by the park simulator after login registration; the gain passes through
            // `SetEnergy`, so it cannot push energy above the maximum.
            GrantedEnergy(state.EnergyGain);
        }

        public void UpdateSimulation()
        {
        }

        public void Login(string customUniqueIdentifier = null)
        {
            // Device and Steam logins set `_isDeviceUser`; the credential, session and portal
            // methods below clear it.
            _isDeviceUser = true;
            if (string.IsNullOrEmpty(customUniqueIdentifier))
            {
                // With no custom identifier, an identifier derived from the device together with
                // `ACCOUNT_SALT` is sent instead.
                _userService.LoginAction(EncodingUtils.GetUniqueDeviceIdentifier(true, ACCOUNT_SALT));
            }
            else
            {
                _userService.LoginAction(customUniqueIdentifier);
            }
        }

        public void LoginSteam(string sessionTicket, string steamUserName)
        {
            _isDeviceUser = true;
            _userService.LoginActionSteam(sessionTicket, steamUserName);
        }

        public void GetContentLocation()
        {
            this._userService.GetContentLocation();
        }

        public void ValidateLogin(string username, string password, string uniqueId)
        {
            _isDeviceUser = false;
            _userService.ValidateLogin(username, password, uniqueId);
        }

        public void LoginWithSessionId(string sessionId)
        {
            _isDeviceUser = false;
            _userService.LoginWithSessionId(sessionId);
        }

        public void ConnectPortalAccount(string username, string password)
        {
            _isDeviceUser = false;
            // Kept so `connectPortal_OnComplete` can save or reuse these credentials once the
            // server answers.
            _portalLoginData = new PortalLoginData(username, password);
            _userService.ConnectPortalAccount(username, password);
        }

        public void RegisterPortalAccount(string username, string password, string email)
        {
            _isDeviceUser = false;
            _portalLoginData = new PortalLoginData(username, password);
            _userService.RegisterPortalAccount(username, password, email);
        }

        public void LoginWithPortalData(string username, string password)
        {
            _isDeviceUser = false;
            _userService.LoginWithPortalData(username, password);
        }

        public void ValidateVersion()
        {
            // The platform is sent as the enum member's name, for example "Android".
            string platform = Enum.GetName(typeof(RuntimePlatform), Application.platform);
            // Sends an MD5 of version, platform name and salt together with the plain version and
            // platform, so the server can recompute the hash and compare; the boolean answer
            // reaches `validateVersion_OnComplete`.
            _userService.ValidateVersion(
                EncodingUtils.GetMd5Sum(
                    Application.version + platform + GAME_VERSION_SALT
                ), Application.version, platform
            );
        }

        public IUser User { get { return _user; } }

        public IEnergyInfo EnergyInfo { get { return _energyInfo; } }

        public void GrantedEnergy(float amount)
        {
            SetEnergy(_energyInfo.Energy + amount);
        }

        public void UpdateEnergy(IEnergyInfo energyInfo)
        {
            SetEnergy(energyInfo.Energy, energyInfo.MaxEnergy);
        }

        public void SetUserFriendInfos(IUserFriendsInfo userFriendInfos)
        {
            _maxFriendSlots = userFriendInfos.MaxFriendSlots;
        }

        public bool UseEnergy(float amount)
        {
            // Spending exactly the remaining energy is allowed; a shortfall returns false and
            // leaves energy unchanged.
            if (_energyInfo.Energy < amount)
                return false;

            SetEnergy(_energyInfo.Energy - amount);
            return true;
        }

        public void RefillEnergy()
        {
            // The refill cost scales with the missing energy: base price times the missing amount
            // divided by the factor, rounded up.
            IPrice energyRefillPrice = _paymentManager.GetBuyOption("refill_energy_base");
            float refillFactor = Const.Get("refill_energy_factor");

            var energyRefillCost = new VOPrice()
            {
                Amount = energyRefillPrice.Amount * (uint)Math.Ceiling((EnergyInfo.MaxEnergy - EnergyInfo.Energy)/refillFactor),
                Currency = Currency.Premium
            };

            var refillRequest = new RefillEnergyRequest(energyRefillCost, this);
            // Payment runs only when the player confirms the popup.
            refillRequest.ShowConfirmationPopup(Loca.Get("refill_energy_popup_title"), Loca.Get("refill_energy_popup_content"),
                not => _paymentManager.ExecuteRequest(refillRequest), "berateradon");
            
        }

        private void SetEnergy(float energy, float maxEnergy)
        {
            // The maximum is set before clamping, so raising it from 50 to 80 with energy 70 keeps
            // 70 instead of clamping to 50.
            _energyInfo.MaxEnergy = maxEnergy;
            SetEnergy(energy);
        }

        private void SetEnergy(float energy)
        {
            var oldEnergy = _energyInfo.Energy;
            // Energy is always held within 0 to `MaxEnergy`, and the change message is published
            // only when the clamped value actually differs from the old one.
            _energyInfo.Energy = Mathf.Clamp(energy, 0, _energyInfo.MaxEnergy);
            if (oldEnergy != _energyInfo.Energy)
            {
                _bus.Publish(new EnergyChangedMessage(this, _energyInfo));
            }
        }

        public void ChangeUserName(string newName)
        {
            var cmd = new ChangeUserNameCommand(this, _settingsManager, newName);
            cmd.Execute();

            // Runs the lazy batch right away so the name-change request is sent now rather than
            // waiting for a later flush.
            ServiceLocator.Instance.GetService<IBatchManager>().LazyBatch.Execute();
        }

        private void getUser_OnComplete(GetUserResponse response)
        {
            // The response object itself becomes the user; it also serves as the energy and
            // friend-slot source for the calls below.
            _user = response;
            if (response.PendingRewards != null && response.PendingRewards.Count > 0)
            {
                foreach (var reward in _user.PendingRewards)
                {
                    // Each pending reward is announced with a callback that grants it when its
                    // button is clicked.
                    this._bus.Publish(new AddPendingRewardMessage(this, reward, this.ClickedPendingRewardButton));
                }
            }
            else
            {
                // A missing or empty list is replaced with an empty list so later code can iterate
                // it without a null check.
                _user.PendingRewards = new List<VOReward>();
            }
            // `DateTime.MinValue` marks a response without server time; the previous difference is
            // then kept. A positive difference means the client clock is ahead.
            if (DateTime.MinValue != response.ServerTime)
            {
                _clientServerTimeDiff = DateTime.UtcNow.Subtract(response.ServerTime);
            }
            _settingsManager.Settings = response.Settings;

            if (response.Settings.HighGraphicsEnabled)
            {
                // Only raises quality when high graphics are enabled; otherwise the current level
                // is left as it is.
                QualitySettings.SetQualityLevel(1);
            }

            UpdateEnergy(response);
            SetUserFriendInfos(response);
            _bus.Publish(new UserDataReceivedMessage(this, response));
            _bus.Publish(new SettingsChangedMessage(this, response.Settings));

            // Set initialized flag after fist user data was received
            // to prevent re-validation
            if (!IsInitialized)
            {
                IsInitializedSelf = true;
            }
        }

        private void ClickedPendingRewardButton(VOReward reward)
        {
            ServiceLocator.Instance.GetService<IRewardManager>().GrantPendingReward(reward);
        }

        private void onError(WebError error)
        {
            Logger.Log(error);
        }

        private void validateVersion_OnComplete(bool response)
        {
            _bus.Publish(new GameVersionValidatedMessage(this, response));
        }

        /// <summary>
        /// Success requires a non-null response equal to SUCCESS; registering with the simulator
        /// here means energy from the park only flows after login.
        /// </summary>
        private void validateLogin_OnComplete(int? response)
        {
            if (response == SUCCESS && response != null)
            {
                Logger.Log("Du bist jetzt eingeloggt!");

                _parkSimulator = ServiceLocator.Instance.GetService<ParkSimulator>();
                _parkSimulator.RegisterSimulationListener(this);
                _bus.Publish(new UserLoggedInMessage(this));

                Logger.Log("Login time: " + Time.realtimeSinceStartup);
            }
            else if (response == FAILURE_ACCOUNT_BANNED)
            {
                Logger.Log(Loca.Get("popup_account_banned_title"), LogLevel.Error);
                _bus.Publish(new TerminateGameMessage(this,
                    TerminateError.AccountBanned));
            }
            else
            {
                // Any other result, including null, wipes saved login data, saved portal data and
                // the device identifier, so the next attempt does not reuse the rejected
                // credentials.
                Bootstrap.RemoveoldLoginData();
                PortalLoginData.Remove();
                UniqueIdentifier.DeleteIdentifier();

                Logger.Log(Loca.Get("wrong_credentials"), LogLevel.Error);
                _bus.Publish(new TerminateGameMessage(this,
                    TerminateError.WrongCredentials));
            }
        }

        private void connectPortal_OnComplete(int? response)
        {
            // Without pending portal credentials even a success falls into the error branch below.
            if (response == SUCCESS && response != null && _portalLoginData != null)
            {
                // If the player never had a validated name, the portal name is adopted as username
                // and announced as a successful rename.
                if (!_user.Settings.UsernameValidated)
                {
                    _user.Settings.UsernameValidated = true;
                    _user.Username = _portalLoginData.Name;
                    _bus.Publish(new UserNameChangedMessage(this, new ChangeUserNameResponse() { Success = true, Username = _user.Username }));
                }

                // Persisting the portal credentials lets later sessions reuse them.
                _portalLoginData.SaveToPlayerPrefs();
                Debug.Log("account erfolgreich mit portalaccount verknüpft");
                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[] { },
                new
                StandardNotificationData()
                {
                    Content = Loca.Get("popup_portal_connection_successful_content"),
                    Title = Loca.Get("popup_portal_connection_successful_title"),
                    ShowInForeignPark = true,
                })));
            }
            else if (response == FAILURE_LINK_PORTAL && response != null)
            {
                // The link-portal failure keeps `_portalLoginData` so that choosing yes can log in
                // with it through `OnSubmitPortalLogin`; choosing no does nothing.
                _isDeviceUser = false;

                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[] {
                new NotificationButton(Loca.Get("alert_button_yes"), OnSubmitPortalLogin),
                new NotificationButton(Loca.Get("alert_button_no"), null)
                },
                new
                StandardNotificationData()
                {
                    Content = Loca.Get("popup_portal_login_info_content"),
                    Title = Loca.Get("popup_portal_login_info_title"),
                    ShowInForeignPark = true,
                    Icon = "error"
                })));

                Debug.Log("portal Account already connected, try logging in...");
            }
            else
            {
                // The pending credentials are dropped and the session reverts to a device user.
                _portalLoginData = null;
                _isDeviceUser = true;
                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[] { },
                new
                StandardNotificationData()
                {
                    Content = Loca.Get("popup_portal_connection_error_content"),
                    Title = Loca.Get("popup_portal_connection_error_title"),
                    ShowInForeignPark = true,
                    Icon= "error"
                })));
            }
        }

        private void OnSubmitPortalLogin(INotification not)
        {
            // Relies on `_portalLoginData` kept by the link-portal branch of
            // `connectPortal_OnComplete`.
            _settingsManager.LoginWithNewPortalData(_portalLoginData.Name, _portalLoginData.Password);
            Debug.Log("started portal login");
        }

        private void getEnergyInfo_OnError(WebError error)
        {
            Logger.Log("[User]Error during getEnergyInfo: " + error.message, LogLevel.Error);
        }

        private void changeUserName_OnComplete(ChangeUserNameResponse response)
        {
            if (response.Success)
            {
                _user.Username = response.Username;
            }
            else
            {
                // A rejected name turns off friend requests and marks the username as unvalidated;
                // the response is still published either way.
                _settingsManager.Settings.AllowFriendRequests = false;
                _settingsManager.Settings.UsernameValidated = false;
            }
            _bus.Publish(new UserNameChangedMessage(this, response));
        }

        private void changeUserName_OnError(WebError error)
        {
            // A failed request resets the same two flags as a rejected name, then is logged.
            _settingsManager.Settings.AllowFriendRequests = false;
            _settingsManager.Settings.UsernameValidated = false;
            onError(error);
        }

        private void deleteUser_OnComplete(bool success)
        {
            // Forces a restart regardless of the success value.
            _bus.Publish(new TerminateGameMessage(this, TerminateError.ForceRestart));
        }

        public IEvoLevel EvoLevel
        {
            // Looks up the data for the user's current level, so it needs `_user` to be loaded.
            get { return _evoLevels.GetEvoLevelData(_user.EvoLevel); }
        }

        private void onPortalConnectionError(PortalErrorCode errorCode)
        {
            Debug.Log("portal connection error");
            // A blocked account ends the game as banned; any other code shows a popup whose text
            // key is built from the code's name, as in "popup_portal_connection_" + name +
            // "_content".
            if (errorCode == PortalErrorCode.LoginBlockedAccount)
                _bus.Publish(new TerminateGameMessage(this, TerminateError.AccountBanned));
            else
                _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[] { },
                new
                StandardNotificationData()
                {
                    Content = Loca.Get("popup_portal_connection_" + errorCode.ToString() + "_content"),
                    Title = Loca.Get("popup_portal_connection_error_title"),
                    ShowInForeignPark = true,
                    Icon = "error"
                })));
        }

        private void onPortalLoginError(PortalErrorCode errorCode)
        {
            Debug.Log("portal login error");
            if (errorCode == PortalErrorCode.LoginBlockedAccount)
                _bus.Publish(new TerminateGameMessage(this, TerminateError.AccountBanned));
            else
            {
                // Clears both the saved and in-memory portal credentials before ending the game,
                // so they are not retried.
                PortalLoginData.Remove();
                _portalLoginData = null;
               
                _bus.Publish(new TerminateGameMessage(this,
                    TerminateError.WrongCredentials));
            }
        }
    }
}

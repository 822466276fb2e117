/*
 * Sends the client's account requests to the remote "user" service: logins, version and login
 * checks, user data, name and account changes, content location and portal account linking. Most
 * public methods follow the same three steps: create a WebMessage from RemoteServices, fill it
 * through the matching UpJsonCall's PrepareMessage, then queue it with that same call object.
 * Login requests add a PlayerInfos built from Unity application and system data. The portal
 * methods first authenticate through a new PortalConnectionHandler and queue a server message only
 * from its completion callback, forwarding the access token and secret. Handler errors are passed
 * on through two public Action fields.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using PortalConnectionHandler = Alvario.PortalConnectionHandler;

namespace GalsaNia.Quatatia.User {
		public class UserService : BaseService {
		/// <summary>
		/// Each call object is created in the constructor with this service and a remote method
		/// name. Its type argument is the result type declared for that call.
		/// </summary>
		public UpJsonCall<int?> loginAction;
		public UpJsonCall<int?> loginActionSteam;
		public UpJsonCall<int?> validateLogin;
		public UpJsonCall<bool> validateVersion;
		public UpJsonCall<int?> loginWithSessionId;
		public UpJsonCall<int?> connectPortal;
		public UpJsonCall<int?> loginPortal;
		public UpJsonCall <DataTransfer.GetUserResponse> getUser;
		public UpJsonCall <GetNotificationsResponse> getNotifications;
		public UpJsonCall<MongoId> setNotificationFetched;
		public UpJsonCall<ChangeUserNameResponse> changeUserName;
		public UpJsonCall<int> setAccount;
		public UpJsonCall<int> validateUsername;
		public UpJsonCall<GetContentLocationResponse> getContentLocation;
		public Action<GetNotificationsResponse> OnGetNotificationsComplete;

		/// <summary>
		/// Invoked directly from OnPortalConnectError, which serves both ConnectPortalAccount and
		/// RegisterPortalAccount, so a subscriber must be attached before either starts;
		/// EventPortalLoginError does the same for LoginWithPortalData.
		/// </summary>
		public Action<PortalConnectionHandler.PortalErrorCode> EventPortalConnectionError;
		public Action<PortalConnectionHandler.PortalErrorCode> EventPortalLoginError;

		public	UserService (GalsaNia.Core.WebServices.IRemoteServices remoting):base(remoting, "user") {
			loginAction = new UpJsonCall<int?> (this, "loginAction");
			loginActionSteam = new UpJsonCall<int?> (this, "loginActionSteam");
			getUser = new UpJsonCall<DataTransfer.GetUserResponse> (this, "getUser");
			validateLogin = new UpJsonCall<int?> (this, "validateLogin");
			validateVersion= new UpJsonCall<bool> (this, "validateVersion");
			getNotifications = new UpJsonCall<GetNotificationsResponse> (this, "getNotifications");
			setNotificationFetched = new UpJsonCall<MongoId> (this, "setNotificationFetched");
			changeUserName = new UpJsonCall<ChangeUserNameResponse> (this, "changeUserName");
			// Four calls use remote names that differ from their fields: setAccount sends
			// "setLoginPassword", validateUsername sends "checkLoginExists", connectPortal sends
			// "linkPortalAccount" and loginPortal sends "portalLogin".
			setAccount = new UpJsonCall<int> (this, "setLoginPassword");
			validateUsername = new UpJsonCall<int> (this, "checkLoginExists");
			getContentLocation = new UpJsonCall<GetContentLocationResponse>(this, "getContentLocation");
			loginWithSessionId = new UpJsonCall<int?> (this, "loginWithSessionId");
			connectPortal = new UpJsonCall<int?> (this, "linkPortalAccount");
			loginPortal = new UpJsonCall<int?> (this, "portalLogin");
		}

		/// <summary>
		/// PrepareMessage takes its arguments by position, so reordering them changes the request:
		/// here the identifier comes first, then PlayerInfos.
		/// </summary>
		public void LoginAction(string uniqueIdentifier) {
			WebMessage message = RemoteServices.CreateMessage ();
			loginAction.PrepareMessage (message, uniqueIdentifier, GetPlayerInfos ());
			RemoteServices.QueueMessage (loginAction, message);
		}

		/// <summary>
		/// Unlike the other logins, the extra value comes after PlayerInfos: session ticket,
		/// PlayerInfos, then user name.
		/// </summary>
		public void LoginActionSteam(string sessionTicket, string steamUsername) {
			WebMessage message = RemoteServices.CreateMessage ();
			loginActionSteam.PrepareMessage (message, sessionTicket, GetPlayerInfos (), steamUsername);
			RemoteServices.QueueMessage (loginActionSteam, message);
		}

		public void LoginWithSessionId(string sessionId) {
			WebMessage message = RemoteServices.CreateMessage ();
			loginWithSessionId.PrepareMessage (message, sessionId, GetPlayerInfos());
			RemoteServices.QueueMessage (loginWithSessionId, message);
		}

		/// <summary>
		/// Built anew for each request. Language uses Bootstrap.Language and converts
		/// Application.systemLanguage through LanguageHelper only when that is null. Platform is
		/// the RuntimePlatform member name, so RuntimePlatform.Android becomes "Android".
		/// </summary>
		private PlayerInfos GetPlayerInfos() {
			return new PlayerInfos () {
				client_version = UnityEngine.Application.version,
				language = Bootstrap.Language ?? 
							Alvario.Languages.LanguageHelper.GetLanguageCode(UnityEngine.Application.systemLanguage), 
				platform = System.Enum.GetName(typeof(UnityEngine.RuntimePlatform), UnityEngine.Application.platform),
				hardware = UnityEngine.SystemInfo.deviceModel,
				client_os = UnityEngine.SystemInfo.operatingSystem,
				client_store = GetClientStore()
			};
		}

		private string GetClientStore() {
			return "google";
		}

		/// <summary>
		/// Sends only the major and minor version plus the platform name: "2.7.13" splits into "2",
		/// "7" and "13", and "2.7" is sent. The version needs at least one dot, otherwise
		/// versionTokens[1] throws IndexOutOfRangeException.
		/// </summary>
		public void GetContentLocation() {
			string[] versionTokens = UnityEngine.Application.version.Split (new char[] { '.' });
			WebMessage message = RemoteServices.CreateMessage ();
			getContentLocation.PrepareMessage(message, 
				versionTokens[0]+'.'+versionTokens[1],
				System.Enum.GetName(typeof(UnityEngine.RuntimePlatform), UnityEngine.Application.platform));
			RemoteServices.QueueMessage (getContentLocation, message);
		}

		public void ValidateLogin(string username, string password, string uniqueId = "") {
			WebMessage message = RemoteServices.CreateMessage ();
			validateLogin.PrepareMessage (message, username, password, uniqueId, GetPlayerInfos());
			RemoteServices.QueueMessage (validateLogin, message);
		}


		/// <summary>
		/// Takes platform from the caller, unlike GetContentLocation, which derives it from
		/// Application.platform.
		/// </summary>
		public void ValidateVersion(string versionHash, string versionPlain, string platform) {
			WebMessage message = RemoteServices.CreateMessage();
			validateVersion.PrepareMessage (message, versionHash, versionPlain, platform);
			RemoteServices.QueueMessage (validateVersion, message);
		}

		public void GetUser() {
			WebMessage message = RemoteServices.CreateMessage();
			getUser.PrepareMessage (message);
			RemoteServices.QueueMessage (getUser, message);
		}

		/// <summary>
		/// Does not use the getNotifications call object here; GetNotificationCommand builds and
		/// runs the request.
		/// </summary>
		public void GetNotifications() {
			GetNotificationCommand command = new GetNotificationCommand();
			command.Execute ();

		}

		public void SetNotificationFetched(MongoId id, Dictionary<string, object> param) {
			SetNotificationFetchedCommand command = new SetNotificationFetchedCommand (id, param);
			command.Execute ();
		}

		public void ChangeUserName(string newName) {
			WebMessage message = RemoteServices.CreateMessage();
			changeUserName.PrepareMessage (message, newName);
			RemoteServices.QueueMessage (changeUserName, message);
		}

		public void SetAccount(string username, string password) {
			WebMessage message = RemoteServices.CreateMessage();
			setAccount.PrepareMessage (message, username, password);
			RemoteServices.QueueMessage (setAccount, message);
		}

		public void ValidateUsername(string username) {
			WebMessage message = RemoteServices.CreateMessage();
			validateUsername.PrepareMessage (message, username);
			RemoteServices.QueueMessage (validateUsername, message);
		}

		/// <summary>
		/// Each call makes a new handler with default connection data and subscribes before Login.
		/// Completion goes to OnConnectPortalAccessToken, which links the portal account on the
		/// server.
		/// </summary>
		public void ConnectPortalAccount(string username, string password) {
			PortalConnectionHandler.PortalConnectionHandler handler = new PortalConnectionHandler.PortalConnectionHandler();
			handler.SetConnectionData(PortalConnectionHandler.PortalConnectionData.GetDefault());
			handler.OnLoginComplete += OnConnectPortalAccessToken;
			handler.OnError += OnPortalConnectError;
			handler.Login(username,password);
		}
		
		/// <summary>
		/// Second step of linking: forwards AccessToken and Secret to linkPortalAccount, without
		/// PlayerInfos.
		/// </summary>
		void OnConnectPortalAccessToken(PortalConnectionHandler.PortalLoginResponse response)
		{
			WebMessage message = RemoteServices.CreateMessage ();
			connectPortal.PrepareMessage (message, response.AccessToken, response.Secret);
			RemoteServices.QueueMessage (connectPortal, message);
		}

		/// <summary>
		/// Reuses the linking callbacks, so a successful registration is followed by the same
		/// linkPortalAccount request, and failures raise EventPortalConnectionError.
		/// </summary>
		public void RegisterPortalAccount(string username, string password, string email) {
			PortalConnectionHandler.PortalConnectionHandler handler = new PortalConnectionHandler.PortalConnectionHandler();
			handler.SetConnectionData(PortalConnectionHandler.PortalConnectionData.GetDefault());

			handler.OnLoginComplete += OnConnectPortalAccessToken;
			handler.OnError += OnPortalConnectError;

			handler.Register(username,password, email);
		}

		/// <summary>
		/// Same handler setup as linking, but completion goes to OnLoginPortalAccessToken, which
		/// sends portalLogin with PlayerInfos, and errors go to EventPortalLoginError.
		/// </summary>
		public void LoginWithPortalData(string username, string password) {
			var handler = new PortalConnectionHandler.PortalConnectionHandler();
			handler.SetConnectionData(PortalConnectionHandler.PortalConnectionData.GetDefault());
			handler.OnLoginComplete += OnLoginPortalAccessToken;
			handler.OnError += OnPortalLoginError;
			handler.Login(username,password);
		}

		void OnLoginPortalAccessToken(PortalConnectionHandler.PortalLoginResponse response)
		{
			var message = RemoteServices.CreateMessage ();
			loginPortal.PrepareMessage (message, response.AccessToken, response.Secret, GetPlayerInfos());
			RemoteServices.QueueMessage (loginPortal, message);
		}

		void OnPortalConnectError (PortalConnectionHandler.PortalErrorCode errorCode)
		{
			EventPortalConnectionError (errorCode);
		}

		void OnPortalLoginError (PortalConnectionHandler.PortalErrorCode errorCode)
		{
			EventPortalLoginError (errorCode);
		}
			
	}
}

namespace GalsaNia.Quatatia.User {

  using System;

  using Core.Application;
  using WebServices.DataTransfer;
  
  /// <summary>
  /// Lowercase field names, likely kept to match the serialized keys sent to the server.
  /// </summary>
  public struct PlayerInfos {
    public string client_version;
    public string language;
    public string platform;
    public string hardware;
    public string client_os;
    public string client_store;
  }

  public interface IUserManager : IInitializable {
    /// <summary>
    /// Login with your unique _identifier_. If you don't specify one, we'll try
    /// to guess!
    /// </summary>
    void Login( string customUniqueIdentifier = null );

    /// <summary>
    /// The new way to login, with nice user-passwords instead of this secret id GUID bullshit. 
    /// </summary>
    void ValidateLogin(string username, string password, string uniqueId="");
    
    /// <summary>
    /// Logs in again from an existing session id without credentials.
    /// </summary>
    void LoginWithSessionId(string sessionId);

    IUser User { get; }

    void ValidateVersion();

    /// <summary>
    /// The offset between client and server clock, used to turn server times into local ones.
    /// </summary>
    TimeSpan ClientServerTimeDiff { get; }
    /// <summary>
    /// The password defaults to an empty string, so a call may set only the username.
    /// </summary>
    void SetAccount( string username, string password="" );
    void ValidateUsername(string username);
    void GetContentLocation();
    void ConnectPortalAccount(string username, string password);
    void LoginWithPortalData(string username, string password);
    void RegisterPortalAccount(string username, string password, string email);
    /// <summary>
    /// Logs in with a Steam session ticket together with the player's Steam name.
    /// </summary>
    void LoginSteam(string sessionTicket, string steamUserName);
  }
  
}

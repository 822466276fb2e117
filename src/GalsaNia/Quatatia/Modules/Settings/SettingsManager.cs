using System.Collections.Generic;
using Alvario.PortalConnectionHandler;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Settings
{
  /// <summary>
  /// Holds the player's settings (set from the user data), saves changes to the server, makes the
  /// account changes of the settings window and knows the avatars from the manifest.
  /// </summary>
  public class SettingsManager : InitializableService, ISettingsManager
  {
    private readonly SettingsService _service;
    private readonly List<string> _avatars = new List<string>();
    private string _pendingPassword;

    public SettingsManager(IMessageBus bus, SettingsService service) : base(bus)
    {
      _service = service;
    }

    public ISettings Settings { get; set; }

    protected override void InitializeSelf()
    {
      _service.saveSettings.OnError += OnServiceError;
      _service.changeEmail.OnComplete += changeEmail_OnComplete;
      _service.changeEmail.OnError += OnServiceError;
      _service.changePassword.OnComplete += changePassword_OnComplete;
      _service.changePassword.OnError += OnServiceError;
      _service.deleteAccount.OnComplete += deleteAccount_OnComplete;
      _service.deleteAccount.OnError += OnServiceError;

      // The settings themselves arrive with the user data, so there is nothing to wait for.
      IsInitializedSelf = true;
    }

    protected override void DeInitializeSelf()
    {
      _service.saveSettings.OnError -= OnServiceError;
      _service.changeEmail.OnComplete -= changeEmail_OnComplete;
      _service.changeEmail.OnError -= OnServiceError;
      _service.changePassword.OnComplete -= changePassword_OnComplete;
      _service.changePassword.OnError -= OnServiceError;
      _service.deleteAccount.OnComplete -= deleteAccount_OnComplete;
      _service.deleteAccount.OnError -= OnServiceError;
    }

    /// <summary>
    /// Takes the given settings as the current ones, sends them to the server and tells the
    /// listeners (sound, graphics ...).
    /// </summary>
    public void SaveSettings(ISettings settings)
    {
      Settings = settings;
      _service.SaveSettings(settings);
      _bus.Publish(new SettingsChangedMessage(this, settings));
    }

    public void ChangeFriendFeatureEnabled(bool value)
    {
      if (Settings == null)
      {
        return;
      }
      Settings.AllowFriendRequests = value;
      SaveSettings(Settings);
    }

    public void ChangeEmail(string newMail, string password)
    {
      _service.ChangeEmail(newMail, password);
    }

    public void ChangePassword(string oldPassword, string newPassword)
    {
      // Kept until the server answers, so the stored login can follow the new password.
      _pendingPassword = newPassword;
      _service.ChangePassword(oldPassword, newPassword);
    }

    public void DeleteAccount(string password)
    {
      _service.DeleteAccount(password);
    }

    public IEnumerable<string> GetAvatars()
    {
      return _avatars;
    }

    /// <summary>
    /// Stores the new user name and password as the login of this device and restarts the game
    /// with it.
    /// </summary>
    public void LoginWithNewCredentials(string username, string password)
    {
      PortalLoginData.Remove();
      Bootstrap.SetNewLoginData(username, password);
      Bootstrap.Instance.ReloadGame(true);
    }

    /// <summary>
    /// Stores the portal account as the login of this device and restarts the game with it.
    /// </summary>
    public void LoginWithNewPortalData(string username, string password)
    {
      new PortalLoginData(username, password).SaveToPlayerPrefs();
      Bootstrap.Instance.ReloadGame(true);
    }

    /// <summary>
    /// Reads the manifest's "avatars" element: one "avatar" child with an "id" per avatar.
    /// </summary>
    public void Load(IGraphSerializer element)
    {
      foreach (IGraphSerializer avatar in element.GetChildNodes("avatar"))
      {
        string id = avatar.GetAttribute("id", string.Empty);
        if (!string.IsNullOrEmpty(id) && !_avatars.Contains(id))
        {
          _avatars.Add(id);
        }
      }
    }

    private void changeEmail_OnComplete(ChangeEmailResponse response)
    {
      if (response != null && response.Result)
      {
        _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_change_email_success_content", "email", response.Email), Loca.Get("popup_change_email_title"), string.Empty));
      }
      else
      {
        _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_change_email_failed_content"), Loca.Get("popup_change_email_title"), "error"));
      }
    }

    private void changePassword_OnComplete(bool success)
    {
      if (success)
      {
        Bootstrap.LoginData login;
        if (_pendingPassword != null && Bootstrap.HasOldLoginData(out login) && !login.VendorLogin)
        {
          Bootstrap.SetNewLoginData(login.Name, _pendingPassword);
        }
        _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_change_password_success_content"), Loca.Get("popup_change_password_title"), string.Empty));
      }
      else
      {
        _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_change_password_failed_content"), Loca.Get("popup_change_password_title"), "error"));
      }
      _pendingPassword = null;
    }

    /// <summary>
    /// A deleted account leaves no login on the device, and the game starts over.
    /// </summary>
    private void deleteAccount_OnComplete(bool success)
    {
      if (success)
      {
        Bootstrap.RemoveoldLoginData();
        PortalLoginData.Remove();
        _bus.Publish(new TerminateGameMessage(this, TerminateError.ForceRestart));
      }
      else
      {
        _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_delete_account_failed_content"), Loca.Get("popup_delete_account_title"), "error"));
      }
    }

    private void OnServiceError(WebError error)
    {
      Logger.Log("[Settings]Error: " + error.message, LogLevel.Error);
    }
  }
}

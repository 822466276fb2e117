/*
 * Each public method builds a web message for its UpJsonCall, fills in the service name, method
 * name and arguments through PrepareMessage, and queues it. No callbacks are registered under the
 * message's id, so the answer reaches whoever subscribed to that call's OnComplete or OnError
 * events. A call's answer type is its generic argument: bool for most, ChangeEmailResponse for
 * changeEmail.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Settings.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Settings
{
  /// <summary>
  /// Client side of the "settings" service: saving the preferences and the account changes made
  /// in the settings window. Results arrive through the UpJsonCall fields.
  /// </summary>
  public class SettingsService : BaseService
  {
    public UpJsonCall<bool> saveSettings;
    public UpJsonCall<ChangeEmailResponse> changeEmail;
    public UpJsonCall<bool> changePassword;
    public UpJsonCall<bool> deleteAccount;

    public SettingsService(IRemoteServices remoting) : base(remoting, "settings")
    {
      saveSettings = new UpJsonCall<bool>(this, "saveSettings");
      changeEmail = new UpJsonCall<ChangeEmailResponse>(this, "changeEmail");
      changePassword = new UpJsonCall<bool>(this, "changePassword");
      deleteAccount = new UpJsonCall<bool>(this, "deleteAccount");
    }

    public void SaveSettings(ISettings settings)
    {
      WebMessage message = RemoteServices.CreateMessage();
      // The whole settings object is sent as the single parameter.
      saveSettings.PrepareMessage(message, settings);
      RemoteServices.QueueMessage(saveSettings, message);
    }

    public void ChangeEmail(string newMail, string password)
    {
      WebMessage message = RemoteServices.CreateMessage();
      // The parameters keep this order on the wire: the new address first, then the password.
      changeEmail.PrepareMessage(message, newMail, password);
      RemoteServices.QueueMessage(changeEmail, message);
    }

    public void ChangePassword(string oldPassword, string newPassword)
    {
      WebMessage message = RemoteServices.CreateMessage();
      // The old password travels first and the new one second.
      changePassword.PrepareMessage(message, oldPassword, newPassword);
      RemoteServices.QueueMessage(changePassword, message);
    }

    public void DeleteAccount(string password)
    {
      WebMessage message = RemoteServices.CreateMessage();
      deleteAccount.PrepareMessage(message, password);
      RemoteServices.QueueMessage(deleteAccount, message);
    }
  }
}

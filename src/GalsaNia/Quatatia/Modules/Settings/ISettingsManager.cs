/*
 * Holds and saves the user's settings and handles account actions. These cover changing email or
 * password, deleting the account, logging in with new credentials or portal data, and listing
 * avatars.
 */
using System.Collections.Generic;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Settings
{
  public interface ISettingsManager : IGraphLoader
  {
    ISettings Settings { get; set; }

    void ChangeEmail(string newMail, string password);

    void ChangePassword(string oldPassword, string newPassword);

    void DeleteAccount(string password);

    void SaveSettings(ISettings settings);

    IEnumerable<string> GetAvatars();
    void ChangeFriendFeatureEnabled(bool value);
    void LoginWithNewCredentials(string username, string password);
    void LoginWithNewPortalData(string username, string password);
  }
}

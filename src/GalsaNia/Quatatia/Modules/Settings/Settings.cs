namespace GalsaNia.Quatatia.Modules.Settings
{
  /// <summary>
  /// The player's preferences as stored with the user (getUser "settings") and sent back by
  /// SettingsService.saveSettings.
  /// </summary>
  public class Settings : ISettings
  {
    public string AvatarId { get; set; }
    public bool SoundEnabled { get; set; }
    public bool AnimationsDisabled { get; set; }
    public bool AllowFriendRequests { get; set; }
    public NotificationFilter PopupNotificationFilterLevel { get; set; }
    public bool UsernameValidated { get; set; }
    public bool ShowIngameInfos { get; set; }
    public bool BuildingNotificationsEnabled { get; set; }

    public bool PlayReminder24Enabled { get; set; }
    public bool PlayReminder7Enabled { get; set; }
    public bool HighGraphicsEnabled { get; set; }
  }
}

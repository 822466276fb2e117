/*
 * User settings as settable properties: avatar, sound, animation and graphics toggles, friend
 * requests, popup filter, username validation, in-game infos, building notifications and play
 * reminders.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
  public interface ISettings
  {
    string AvatarId { get; set; }
    bool SoundEnabled { get; set; }
    bool AnimationsDisabled { get; set; }
    bool AllowFriendRequests { get; set; }
    NotificationFilter PopupNotificationFilterLevel { get; set; }
    bool UsernameValidated { get; set; }
    bool ShowIngameInfos { get; set; }
    bool BuildingNotificationsEnabled { get; set; }

    bool PlayReminder24Enabled { get; set; }
    bool PlayReminder7Enabled { get; set; }
    bool HighGraphicsEnabled { get; set; }
  }
}

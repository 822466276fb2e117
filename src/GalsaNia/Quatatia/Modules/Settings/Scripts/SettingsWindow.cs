/*
 * OnAwake wires each control once. A toggle change goes through Change, which edits the settings
 * object the manager holds and saves it whole. Each account button publishes a ShowPopupMessage on
 * the bus, and that popup's OK button calls the settings or user manager with texts read from the
 * popup's fields. Init copies the stored settings onto the toggles and the avatar image, with
 * _showingSettings set so those copies are not saved back. Both depend on the managers that
 * registerServices fetches.
 */
using System;
using System.Linq;
using Alvario.Stonies.Modules.Notifications;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    // The settings window the menu opens: the switches for sound, graphics and the popup notifications and the
    // avatar (one of the manifest's), each saved through the settings manager as it changes, and the buttons
    // that open the popups of the account: e-mail, password, deleting it, the user name, the portal's login and
    // register.
    public class SettingsWindow : BaseWindow
    {
        public Toggle SoundToggle;
        public Toggle GraphicsToggle;
        public Toggle PopupNotificationsToggle;
        public Image Avatar;
        public Button NextAvatarButton;
        public Button ChangeEmailButton;
        public Button ChangePasswordButton;
        public Button DeleteAccountButton;
        public Button ChangeUserNameButton;
        public Button PortalLoginButton;
        public Button RegisterButton;

        private ISettingsManager _settingsManager;
        private UserManager _userManager;
        // Set while Init puts the settings on the toggles, whose callbacks then save nothing.
        private bool _showingSettings;

        protected override void registerServices()
        {
            base.registerServices();

            _settingsManager = _serviceLocator.GetService<ISettingsManager>();
            // The as-cast needs the concrete UserManager, because the buttons call its
            // ChangeUserName, ConnectPortalAccount and RegisterPortalAccount.
            _userManager = _serviceLocator.GetService<IUserManager>() as UserManager;
        }

        public override void OnAwake()
        {
            base.OnAwake();

            SoundToggle.onValueChanged.AddListener(on => Change(settings => settings.SoundEnabled = on));
            GraphicsToggle.onValueChanged.AddListener(on => Change(settings =>
            {
                settings.HighGraphicsEnabled = on;
                // This runs inside Change, so it is skipped while Init shows the settings: opening
                // the window leaves the quality level as it is, and only a click switches it.
                QualitySettings.SetQualityLevel(on ? 1 : 0);
            }));
            // Switched on, nothing is filtered (None). Switched off, the Miniquests popups are
            // filtered.
            PopupNotificationsToggle.onValueChanged.AddListener(on => Change(settings => settings.PopupNotificationFilterLevel = on ? NotificationFilter.None : NotificationFilter.Miniquests));
            NextAvatarButton.onClick.AddListener(NextAvatar);
            // The popup passed to the OK delegate is the one shown for the given type, so casting
            // it back to that type gives access to its input fields.
            ChangeEmailButton.onClick.AddListener(() => ShowPopup(typeof(ChangeEmailNotification), "popup_change_email_title",
                popup => _settingsManager.ChangeEmail(((ChangeEmailNotification)popup).Email.text, ((ChangeEmailNotification)popup).Password.text)));
            ChangePasswordButton.onClick.AddListener(() => ShowPopup(typeof(ChangePasswordNotification), "popup_change_password_title",
                popup => _settingsManager.ChangePassword(((ChangePasswordNotification)popup).OldPassword.text, ((ChangePasswordNotification)popup).NewPassword.text)));
            DeleteAccountButton.onClick.AddListener(() => ShowPopup(typeof(DeleteAccountNotification), "popup_delete_account_title",
                popup => _settingsManager.DeleteAccount(((DeleteAccountNotification)popup).Password.text)));
            ChangeUserNameButton.onClick.AddListener(() => ShowPopup(typeof(ChangeUserNameNotification), "popup_set_username_title",
                popup => _userManager.ChangeUserName(((ChangeUserNameNotification)popup).Input.text)));
            // ShowPortalPopup already hands over a LoginNotification. The register button casts it
            // further to RegisterNotification to reach the e-mail field.
            PortalLoginButton.onClick.AddListener(() => ShowPortalPopup(typeof(LoginNotification), "popup_portal_login_title",
                popup => _userManager.ConnectPortalAccount(popup.InUsername.text, popup.InPassword.text)));
            RegisterButton.onClick.AddListener(() => ShowPortalPopup(typeof(RegisterNotification), "popup_portal_register_title",
                popup => _userManager.RegisterPortalAccount(popup.InUsername.text, popup.InPassword.text, ((RegisterNotification)popup).InEmail.text)));
        }

        protected override void Init()
        {
            base.Init();

            var settings = _settingsManager.Settings;
            _showingSettings = true;
            SoundToggle.isOn = settings.SoundEnabled;
            GraphicsToggle.isOn = settings.HighGraphicsEnabled;
            // This is a bit test, so the toggle is on only while the Miniquests bit is clear: None
            // gives on, and Miniquests gives off.
            PopupNotificationsToggle.isOn = (settings.PopupNotificationFilterLevel & NotificationFilter.Miniquests) == 0;
            _showingSettings = false;
            Avatar.sprite = IconUtils.GetIcon("avatars/" + settings.AvatarId);
        }

        private void Change(Action<ISettings> change)
        {
            if (_showingSettings)
            {
                return;
            }
            // The settings object is changed in place, and that same object is then saved. Each
            // change therefore sends all settings, not only the changed one.
            change(_settingsManager.Settings);
            _settingsManager.SaveSettings(_settingsManager.Settings);
        }

        // The next of the manifest's avatars becomes the player's.
        private void NextAvatar()
        {
            var avatars = _settingsManager.GetAvatars().ToList();
            // Given avatars [a, b, c] with current c, the index is (2 + 1) % 3 = 0, so a. An id
            // not in the list gives IndexOf -1 and also picks a. The list must not be empty,
            // because the count is a divisor.
            var avatar = avatars[(avatars.IndexOf(_settingsManager.Settings.AvatarId) + 1) % avatars.Count];
            Change(settings => settings.AvatarId = avatar);
            // Init sets the image only when the window opens, so a click updates it here.
            Avatar.sprite = IconUtils.GetIcon("avatars/" + avatar);
        }

        private void ShowPopup(Type type, string title, NotificationButton.NotificationDelegate onOk)
        {
            // Only the OK button carries the delegate, and Cancel just closes. The title and both
            // labels are localization keys resolved through Loca.Get.
            _bus.Publish(new ShowPopupMessage(this, type, new[] { new NotificationButton(Loca.Get("alert_button_ok"), onOk), new NotificationButton(Loca.Get("alert_button_cancel")) },
                new StandardNotificationData { Title = Loca.Get(title) }));
        }

        private void ShowPortalPopup(Type type, string title, Action<LoginNotification> onOk)
        {
            // The OK delegate casts the popup to LoginNotification, so any type passed here must
            // be a LoginNotification. The popup data is LoginNotificationData instead of
            // StandardNotificationData.
            _bus.Publish(new ShowPopupMessage(this, type, new[] { new NotificationButton(Loca.Get("alert_button_ok"), popup => onOk((LoginNotification)popup)), new NotificationButton(Loca.Get("alert_button_cancel")) },
                new LoginNotificationData { Title = Loca.Get(title) }));
        }
    }
}

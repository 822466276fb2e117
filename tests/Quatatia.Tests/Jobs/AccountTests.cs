using System;
using System.Linq;
using Alvario.Languages;
using Alvario.Scripts.UI;
using Alvario.Stonies.Modules.Notifications;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class AccountTests
    {
        private readonly StartedGame _game;

        public AccountTests(StartedGame game)
        {
            _game = game;
        }

        private TMessage Await<TMessage>(Action act, Func<TMessage, bool> match = null) where TMessage : class, IMessage
        {
            TMessage seen = null;
            var bus = _game.Get<IMessageBus>();
            var token = bus.Subscribe<TMessage>(m => seen = match == null || match(m) ? m : seen);
            act();
            _game.RunUntil(() => seen != null);
            bus.Unsubscribe(token);
            return seen;
        }

        // With an earlier login by name and password stored, the developer console's scene (the player's
        // --console start) keeps the console and shows it; the player picks English and presses start, and the game,
        // started again, logs in with it as the server's user.
        [Fact]
        public void TheDeveloperConsoleShowsTheStoredLoginAndTheGameLogsInWithIt()
        {
            var server = _game.Server.State;
            Bootstrap.SetNewLoginData((string)server.User["login"], (string)server.Data["account"]["password"]);
            var console = Host.CreateConsoleScene();
            _game.RunUntil(() => !DeveloperConsole.UseDeviceLogin);

            Assert.True(console.gameObject.activeSelf);
            Assert.Equal((string)server.User["login"], console.transform.Find("inputUsername").GetComponent<InputField>().text);
            console.GetComponentInChildren<Dropdown>(true).value = LanguageHelper.GetAvailableLanguageCodes().ToList().IndexOf("en");
            console.StartGame();
            Await<UserLoggedInMessage>(() => Bootstrap.Instance.ReloadGame(true));
            Bootstrap.LoginData login;
            Assert.True(Bootstrap.HasOldLoginData(out login));
            Assert.Equal((string)server.User["login"], login.Name);
            Assert.Equal("en", Bootstrap.Language);
            Assert.Equal((string)server.User["login"], _game.Get<IUserManager>().User.Username);
            UnityEngine.Object.Destroy(console.transform.parent.gameObject);
        }

        // A tap on a toggle of a window, as the player's.
        private static void Tap(Toggle toggle)
        {
            toggle.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        // The popup of type T that the action opens, once it is in front with its data; its OK is Acts.Press(shown).
        private T Opened<T>(Action action, out ShowPopupMessage shown) where T : Component
        {
            var message = Acts.Popups(_game, action, p => p.PopupType == typeof(T)).Single();
            _game.RunUntil(() => message.Buttons.First().Notification != null);
            shown = message;
            return (T)(Component)message.Buttons.First().Notification;
        }

        // The friends window asks a user without a validated name for one; a taken name is refused by the
        // server's check, a free one is set as the account's login on submit.
        [Fact]
        public void TheFriendsWindowsFormChecksTheNameAndSetsTheAccount()
        {
            var users = _game.Get<IUserManager>();
            users.User.Settings.UsernameValidated = false;
            var taken = (string)_game.Server.State.User["login"];
            SetAccountNotification form = null;
            Acts.Popups(_game, () => UnityEngine.Object.FindObjectOfType<MenuButtons>().ShowFriends(), p => p.PopupType == typeof(SetAccountNotification));
            _game.RunUntil(() => (form = UnityEngine.Object.FindObjectOfType<SetAccountNotification>()) != null);

            form.InUsername.text = taken;
            form.SubmitName();
            _game.RunUntil(() => form.TxtNameInvalid.gameObject.activeSelf);
            Assert.Equal(string.Empty, form.InUsername.text);
            form.InUsername.text = "Grok";
            form.Submit();

            _game.RunUntil(() => users.User.Settings.UsernameValidated);
            Assert.Equal("Grok", (string)_game.Server.State.User["login"]);
            Assert.True((bool)_game.Server.State.User["settings"]["UsernameValidated"]);
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Close));
        }

        // The settings window's user-name button opens the rename popup; its OK renames the user on the
        // server and in the game, and the stored login follows, so the next start logs in with the new name.
        [Fact]
        public void TheSettingsWindowRenamesTheUserAndTheStoredLogin()
        {
            var server = _game.Server.State;
            Bootstrap.SetNewLoginData((string)server.User["login"], (string)server.Data["account"]["password"]);
            UnityEngine.Object.FindObjectOfType<MenuButtons>().ShowSettings();
            var window = UnityEngine.Object.FindObjectOfType<SettingsWindow>();
            var name = "Ugg" + Environment.TickCount % 1000;

            ShowPopupMessage shown;
            var popup = Opened<ChangeUserNameNotification>(() => Host.Click(window.ChangeUserNameButton), out shown);
            popup.Input.text = name;
            Acts.Press(_game, shown);
            _game.RunUntil(() => _game.Get<IUserManager>().User.Username == name);

            Assert.Equal(name, (string)server.User["login"]);
            Bootstrap.LoginData login;
            Assert.True(Bootstrap.HasOldLoginData(out login));
            Assert.Equal(name, login.Name);
            Assert.Equal((string)server.Data["account"]["password"], login.Password);
            window.OnCloseClicked();
        }

        // The settings window's portal login and register buttons open their forms; with the portal refusing,
        // each ends in the game's connection-error popup, and no portal login is stored.
        [Fact]
        public void ThePortalLoginAndRegisterFormsEndInTheConnectionError()
        {
            UnityEngine.Object.FindObjectOfType<MenuButtons>().ShowSettings();
            var window = UnityEngine.Object.FindObjectOfType<SettingsWindow>();
            foreach (var button in new[] { window.PortalLoginButton, window.RegisterButton })
            {
                ShowPopupMessage shown;
                var form = button == window.PortalLoginButton ? Opened<LoginNotification>(() => Host.Click(button), out shown) : Opened<RegisterNotification>(() => Host.Click(button), out shown);
                form.InUsername.text = "caveman";
                form.InPassword.text = "flint";

                var error = Acts.Popups(_game, () => Acts.Press(_game, shown), p => p.Data.Title == "popup_portal_connection_error_title").Single();

                Assert.Equal("popup_portal_connection_FailedUnknown_content", error.Data.Content);
                Assert.False(global::Alvario.PortalConnectionHandler.PortalLoginData.Exists());
                Acts.CloseAllPopups(_game);
            }
            window.OnCloseClicked();
        }

        // The settings window: sound off mutes the game, the popup notifications switch lets mini quests
        // through, the avatar button takes the manifest's next avatar, all saved on the server; its e-mail button's
        // popup changes the account's e-mail there.
        [Fact]
        public void TheSettingsWindowSavesItsSwitchesAvatarAndEmail()
        {
            var server = _game.Server.State;
            UnityEngine.Object.FindObjectOfType<MenuButtons>().ShowSettings();
            var window = UnityEngine.Object.FindObjectOfType<SettingsWindow>();
            var avatars = _game.Get<ISettingsManager>().GetAvatars().ToList();
            var next = avatars[(avatars.IndexOf((string)server.User["settings"]["AvatarId"]) + 1) % avatars.Count];

            Tap(window.SoundToggle);
            Tap(window.PopupNotificationsToggle);
            Host.Click(window.NextAvatarButton);
            _game.RunUntil(() => (string)server.User["settings"]["AvatarId"] == next);

            Assert.False((bool)server.User["settings"]["SoundEnabled"]);
            Assert.Equal(1, (int)server.User["settings"]["PopupNotificationFilterLevel"]);
            Assert.Equal(0f, AudioListener.volume);
            ShowPopupMessage shown;
            var popup = Opened<ChangeEmailNotification>(() => Host.Click(window.ChangeEmailButton), out shown);
            popup.Email.text = "grok@cave.example";
            popup.Password.text = (string)server.Data["account"]["password"];
            Acts.Press(_game, shown);
            _game.RunUntil(() => (string)server.Data["account"]["email"] == "grok@cave.example");

            Tap(window.SoundToggle);
            Tap(window.PopupNotificationsToggle);
            _game.RunUntil(() => (bool)server.User["settings"]["SoundEnabled"]);
            Assert.Equal(1f, AudioListener.volume);
            Acts.CloseAllPopups(_game);
            window.OnCloseClicked();
        }
    }
}

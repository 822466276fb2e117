using System;
using System.Linq;
using System.Reflection;
using Alvario.Languages;
using Alvario.Scripts.UI;
using Alvario.Stonies.Modules.User.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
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

        // The popup of type T under the popup manager, as its prefab's copy would stand there: the notification
        // with its serialized parts as blank objects (the host's wiring) and a button prefab that holds a Button.
        internal static T Popup<T>() where T : Component
        {
            var manager = UnityEngine.Object.FindObjectOfType<PopupManager>();
            var popup = manager.GetComponentInChildren<T>(true);
            if (popup != null)
            {
                return popup;
            }
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(manager.transform, false);
            popup = go.AddComponent<T>();
            Host.Wire(popup);
            var buttonPrefab = (GameObject)typeof(T).GetField("ButtonPrefab").GetValue(popup);
            buttonPrefab.AddComponent<Button>();
            return popup;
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

        // Job 1: with an earlier login by name and password stored, the developer console stays at the start and
        // shows it; the player picks English and presses start, and the game, started again, logs in with it.
        [Fact]
        public void TheDeveloperConsoleShowsTheStoredLoginAndTheGameLogsInWithIt()
        {
            var server = _game.Server.State;
            Bootstrap.SetNewLoginData((string)server.User["login"], (string)server.Data["account"]["password"]);
            var go = new GameObject("DeveloperConsole");
            go.SetActive(false);
            var console = go.AddComponent<DeveloperConsole>();
            Host.Wire(console);
            go.SetActive(true);
            _game.RunUntil(() => !DeveloperConsole.UseDeviceLogin);

            Assert.True(go.activeSelf);
            Assert.Equal((string)server.User["login"], go.transform.Find("inputUsername").GetComponent<InputField>().text);
            go.GetComponentInChildren<Dropdown>(true).value = LanguageHelper.GetAvailableLanguageCodes().ToList().IndexOf("en");
            console.StartGame();
            Await<UserLoggedInMessage>(() => Bootstrap.Instance.ReloadGame(true));
            Bootstrap.LoginData login;
            Assert.True(Bootstrap.HasOldLoginData(out login));
            Assert.Equal((string)server.User["login"], login.Name);
            UnityEngine.Object.Destroy(go);
        }

        // Job 2: the account form's submit sets login and password on the server; its answer validates the name.
        [Fact]
        public void CreatingAnAccountSetsLoginAndPasswordAndValidatesTheName()
        {
            var users = _game.Get<IUserManager>();
            users.User.Settings.UsernameValidated = false;

            var answer = Await<ValidatedCredentialsMessage>(() => users.SetAccount("Grok", "flint"));

            Assert.Equal(ValidatedCredentialsMessage.Reason.AccountSet, answer.MessageReason);
            Assert.True(users.User.Settings.UsernameValidated);
            Assert.Equal("Grok", (string)_game.Server.State.User["login"]);
            Assert.Equal("flint", (string)_game.Server.State.Data["account"]["password"]);
        }

        // Job 3: a new user name goes to the server in the batch at once and becomes the user's name on its answer,
        // and the stored login's from then on.
        [Fact]
        public void ChangingTheUserNameRenamesTheUserOnTheServerAndInTheGame()
        {
            var users = _game.Get<IUserManager>();
            var name = "Ugg" + Environment.TickCount % 1000;
            Bootstrap.SetNewLoginData((string)_game.Server.State.User["login"], (string)_game.Server.State.Data["account"]["password"]);

            var changed = Await<UserNameChangedMessage>(() => ((UserManager)users).ChangeUserName(name));

            Assert.True(changed.Response.Success);
            Assert.Equal(name, users.User.Username);
            Assert.Equal(name, (string)_game.Server.State.User["login"]);
            Bootstrap.LoginData login;
            Assert.True(Bootstrap.HasOldLoginData(out login));
            Assert.Equal(name, login.Name);
        }

        // Job 4: the portal sign-in service is not reached: linking a portal account ends in the connection error
        // popup, and neither the portal login nor a link to the server is kept.
        [Fact]
        public void LinkingAPortalAccountIsRefusedWithAConnectionError()
        {
            Popup<StandardNotification>();

            var popup = Await<ShowPopupMessage>(() => _game.Get<IUserManager>().ConnectPortalAccount("caveman", "flint"));

            Assert.Equal("popup_portal_connection_error_title", popup.Data.Title);
            Assert.Equal("popup_portal_connection_FailedUnknown_content", popup.Data.Content);
            Assert.False(global::Alvario.PortalConnectionHandler.PortalLoginData.Exists());
            _game.Get<IMessageBus>().Publish(new CloseCurrentPopupMessage(this));
        }

        // Job 5: saved settings reach the server and the game's listeners: sound off mutes the game.
        [Fact]
        public void SavingSettingsStoresThemOnTheServerAndTurnsTheSoundOff()
        {
            var settings = _game.Get<ISettingsManager>();
            settings.Settings.SoundEnabled = false;

            settings.SaveSettings(settings.Settings);
            _game.RunUntil(() => !(bool)_game.Server.State.User["settings"]["SoundEnabled"]);

            Assert.Equal(0f, AudioListener.volume);
            settings.Settings.SoundEnabled = true;
            settings.SaveSettings(settings.Settings);
            _game.RunUntil(() => (bool)_game.Server.State.User["settings"]["SoundEnabled"]);
            Assert.Equal(1f, AudioListener.volume);
        }

        // Job 6: a sound of the manifest is loaded from the content server and played on the source it is asked for;
        // the ambient loop already plays on its own source since the start.
        [Fact]
        public void ASoundOfTheManifestIsLoadedAndPlayedOnItsSource()
        {
            var source = new GameObject("Source").AddComponent<AudioSource>();

            _game.Get<ISoundManager>().PlaySound("Introtheme_p2", 5f, source, false);
            _game.RunUntil(() => source.isPlaying);

            var sounds = _game.Get<SoundRepository>();
            Assert.Same(sounds.GetEntry("Introtheme_p2"), source.clip);
            Assert.Same(sounds.GetEntry("atmo_loop_neu"), UnityEngine.Object.FindObjectOfType<Bootstrap>().AmbientLoopAudioSource.clip);
            UnityEngine.Object.Destroy(source.gameObject);
        }
    }
}

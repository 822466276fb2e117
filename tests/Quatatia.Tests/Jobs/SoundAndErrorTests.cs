using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class SoundAndErrorTests
    {
        private readonly StartedGame _game;

        public SoundAndErrorTests(StartedGame game)
        {
            _game = game;
        }

        // A HUD button's click sound is not loaded at the start: its first click loads it from the content
        // server and plays it on the game's default source, until the clip ends.
        [Fact]
        public void AHudClickLoadsItsSoundAndPlaysItToItsEnd()
        {
            var source = Object.FindObjectOfType<Bootstrap>().DefaultAudioSource;
            Assert.False(_game.Get<SoundRepository>().Contains("menu_open"));

            Host.Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowSettings"));
            _game.RunUntil(() => source.isPlaying && source.clip == _game.Get<SoundRepository>().GetEntry("menu_open"));

            _game.RunUntil(() => !source.isPlaying);
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(SettingsWindow), NavigateAction.Close));
        }

        // The player presses Esc; the game asks whether to quit, and its "no" button closes the question
        // (its close animation ends) while the game runs on. "Yes" quits the player (Application.Quit), which
        // the shared game must not.
        [Fact]
        public void EscAsksWhetherToQuitAndNoKeepsTheGameRunning()
        {
            Acts.CloseAllPopups(_game);

            var quit = Acts.Popups(_game, () => Engine.PressKey(KeyCode.Escape), p => p.Sender is Bootstrap).Single();
            var popup = (StandardNotification)quit.Buttons.First().Notification;
            Host.Click(popup.ButtonGroup.transform.GetChild(1).GetComponent<Button>());

            _game.RunUntil(() => !popup.gameObject.activeSelf);
            Assert.Equal(GalsaNia.Quatatia.Services.Loca.Get("popup_quit_application_title"), quit.Data.Title);
            Assert.False(PopupManager.Instance.HasOpenPopup());
            Assert.False(Engine.QuitRequested);
        }
    }
}

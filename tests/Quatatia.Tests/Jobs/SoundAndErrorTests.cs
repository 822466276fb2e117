using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications;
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

        // Job 7: the player presses Esc; the game asks whether to quit, and its "no" button closes the question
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

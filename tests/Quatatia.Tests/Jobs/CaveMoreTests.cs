using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using Quatatia.Modules.Container.highscores.ui;
using Quatatia.Modules.Container.ui;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class CaveMoreTests
    {
        private readonly StartedGame _game;

        public CaveMoreTests(StartedGame game)
        {
            _game = game;
        }

        // The player taps the cave and, in its window, the chamber's tile (the tile's button hands itself to the
        // window); the chamber's window opens.
        internal static T OpenChamber<T>(StartedGame game, string chamberId) where T : Component
        {
            var cave = game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Single(e => e.HasModule<ParkObjectDataProvider>() && e.GetModule<ParkObjectDataProvider>().Data.id.Value == "container_1");
            game.Get<IInputManager>().InjectEntitySelected(cave);
            game.RunUntil(() => Object.FindObjectOfType<ContainerWindow>() != null);
            var tile = Object.FindObjectsOfType<ContainerChamberViewModel>().Single(t => t.Data != null && t.Data.ChamberId == chamberId);
            Object.FindObjectOfType<ContainerWindow>().OnRoomSelected(tile.gameObject);
            game.RunUntil(() => Object.FindObjectOfType<T>() != null);
            return Object.FindObjectOfType<T>();
        }

        // The highscores chamber (which the start created on the server) shows the server's ranking: the
        // user with the server's name and evolevel, first; its back button returns to the cave's window.
        [Fact]
        public void TheHighscoresChamberShowsTheServersRanking()
        {
            var window = OpenChamber<HighscoresChamberWindow>(_game, "chamber_highscores");
            window.SwitchHighscoresFilter(1);
            _game.RunUntil(() => Object.FindObjectsOfType<HighscoreEntryViewModel>().Any(r => r.Data != null));

            var entry = Object.FindObjectsOfType<HighscoreEntryViewModel>().Select(r => r.Data).Single(e => e != null && e.Name == (string)_game.Server.State.User["login"]);
            Assert.Equal((int)_game.Server.State.User["evolevel"], entry.EvoLevel);
            Assert.Equal(1, entry.Rank);
            window.OnBackButtonClicked();
            _game.RunUntil(() => Object.FindObjectOfType<HighscoresChamberWindow>() == null && Object.FindObjectOfType<ContainerWindow>() != null);
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(ContainerWindow), NavigateAction.Close));
        }
    }
}

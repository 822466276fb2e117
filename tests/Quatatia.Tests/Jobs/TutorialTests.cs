using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tutorial;
using Quatatia.Player;
using Quatatia.Tests.Game;
using Quatatia.Tests.Support;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    // At the start, a new user with the intro tutorial to do plays its step from the HUD button it names; the
    // tutorial is finished and its reward granted, in the game and on the server.
    [Collection(StaticState.Name)]
    public class TutorialTests
    {
        [Fact]
        public void ANewUsersTutorialStepIsPlayedFromItsButtonAndFinishedOnTheServer()
        {
            Play.ForgetEarlierGames();
            using (var game = new StartedGame(server => Play.Add(server.User["tutorials_todo"], "\"tutorial_intro\"")))
            {
                Assert.True(game.Started);
                var tutorials = game.Get<ITutorialManager>();
                int wood = game.Get<IProductManager>().GetProductCount("product_wood"), serverWood = game.Server.State.ProductCount("product_wood");
                Assert.False(tutorials.IsTutorialFinished("tutorial_intro"));

                Host.Click(UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowStoryTasks"));

                game.RunUntil(() => game.Server.State.User["tutorials_todo"].AsArray().Count == 0);
                Assert.True(tutorials.IsTutorialFinished("tutorial_intro"));
                Assert.Equal(wood + 2, game.Get<IProductManager>().GetProductCount("product_wood"));
                Assert.Equal(serverWood + 2, game.Server.State.ProductCount("product_wood"));
            }
        }
    }
}

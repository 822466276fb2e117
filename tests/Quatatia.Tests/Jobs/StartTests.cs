/*
 * Checks that a game started once by the StartedGame fixture holds the server's user, park,
 * employees and warehouse in its managers. Every expected number is read from the server's state,
 * so the asserts follow whatever data the server serves.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// The collection fixture passes the same started game to every test of the class through the
    /// constructor.
    /// </summary>
    [Collection(StartedGameCollection.Name)]
    public class StartTests
    {
        private readonly StartedGame _game;

        public StartTests(StartedGame game)
        {
            _game = game;
        }

        // A new user starts the game; the account and the park of the server's data arrive in the managers.
        [Fact]
        public void ANewUserStartsWithTheAccountAndParkOfTheServer()
        {
            // The whole log becomes the failure message, so a start that never finished shows how
            // far it got.
            Assert.True(_game.Started, string.Join("\n", _game.Log));
            Assert.DoesNotContain(_game.Log, line => line.StartsWith("[Exception]") || line.StartsWith("[Error]"));

            var user = (GetUserResponse)_game.Get<IUserManager>().User;
            Assert.Equal((string)_game.Server.State.User["_id"], user.Id);
            var own = _game.Get<IInstanceManager>().Own;
            Assert.Equal(_game.Server.State.Park["buildings"].AsArray().Count, own.ParkManager.ParkData.Buildings.Count);
            Assert.Equal(_game.Server.State.Park["employees"].AsArray().Count, _game.Get<IEmployeeManager>().GetEmployees().Count());
            var warehouse = _game.Get<IProductManager>().GetWarehouse();
            Assert.Equal(_game.Server.State.ProductCount("product_wood"), warehouse.Products.Single(p => p.ProductId == "product_wood").Count);
        }
    }
}

using System.Linq;
using System.Text.Json.Nodes;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using Quatatia.Player;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class BuildTests
    {
        private readonly StartedGame _game;

        public BuildTests(StartedGame game)
        {
            _game = game;
        }

        private PlacementButtonProvider Controls
        {
            get { return UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>(); }
        }

        private GameEntity Entity(string id)
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Single(e => e.HasModule<ParkObjectDataProvider>() && e.GetModule<ParkObjectDataProvider>().Data.id.Value == id);
        }

        private JsonObject ServerObject(string list, string id)
        {
            return _game.Server.State.Park[list].AsArray().Select(o => o.AsObject()).FirstOrDefault(o => (string)o["_id"] == id);
        }

        // Job 9: a long press on a building starts moving it; dragged, flipped with the placement controls and
        // confirmed, it stands flipped on the new cells in the park and on the server.
        [Fact]
        public void ABuildingHeldDraggedFlippedAndConfirmedStandsThereOnTheServer()
        {
            var hut = Entity("b_hut_1");
            var from = hut.Spatial.Cell;
            var input = _game.Get<IInputManager>();

            input.InjectEntityHeldDown(hut);
            input.InjectDown(Cell.GetCell(from.X + 1, from.Y + 1));
            input.InjectCurrentCell(Cell.GetCell(from.X + 1, from.Y + 9));
            input.InjectUp(Cell.GetCell(from.X + 1, from.Y + 9));
            Host.Click(Controls.Flip);
            Host.Click(Controls.Confirm);
            _game.RunUntil(() => (int)ServerObject("buildings", "b_hut_1")["cell_y"] == from.Y + 8);

            Assert.Equal(Cell.GetCell(from.X, from.Y + 8), hut.Spatial.Cell);
            Assert.True(hut.Spatial.Flipped);
            Assert.True((bool)ServerObject("buildings", "b_hut_1")["flipped"]);
        }

        // Job 13: the warehouse's capacity at the start holds the standing storage building; removed with the
        // placement controls' remove, it takes its space away in the game and on the server.
        [Fact]
        public void AStandingStorageBuildingRemovedTakesItsSpaceAway()
        {
            var warehouse = _game.Get<IProductManager>().GetWarehouse();
            var serverWarehouse = _game.Server.State.User["warehouse"];
            int before = warehouse.MaxSpace;
            Assert.Equal((int)serverWarehouse["max_space"], before);

            _game.Get<IInputManager>().InjectEntityHeldDown(Entity("b_storage_1"));
            Host.Click(Controls.Remove);
            _game.RunUntil(() => ServerObject("buildings", "b_storage_1") == null);
            Assert.Equal(before - 100, warehouse.MaxSpace);
            Assert.Equal(before - 100, (int)serverWarehouse["max_space"]);
        }
    }
}

using System.Linq;
using System.Text.Json.Nodes;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.ValueObjects;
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

        private Instance Own
        {
            get { return _game.Get<IInstanceManager>().Own; }
        }

        private GameEntity Entity(string id)
        {
            return Own.EntityManager.GetEntities().Single(e => e.HasModule<ParkObjectDataProvider>() && e.GetModule<ParkObjectDataProvider>().Data.id.Value == id);
        }

        private JsonObject ServerObject(string list, string id)
        {
            return _game.Server.State.Park[list].AsArray().Select(o => o.AsObject()).FirstOrDefault(o => (string)o["_id"] == id);
        }

        // Job 9: a long press on a building starts moving it; dragged and committed, it stands on the new cells
        // in the park and on the server.
        [Fact]
        public void ABuildingMovedByHoldingAndDraggingItStandsThereOnTheServer()
        {
            var storage = Entity("b_storage_1");
            var from = storage.Spatial.Cell;
            var input = _game.Get<IInputManager>();

            Assert.True(storage.GetModule<EntityPlacementModule>().EntityHeldDown());
            input.InjectDown(Cell.GetCell(from.X + 1, from.Y + 1));
            input.InjectCurrentCell(Cell.GetCell(from.X + 1, from.Y + 9));
            input.StopInputMode(InputModeStop.Commit);
            _game.RunUntil(() => (int)ServerObject("buildings", "b_storage_1")["cell_y"] == from.Y + 8);

            Assert.Equal(Cell.GetCell(from.X, from.Y + 8), storage.Spatial.Cell);
            Assert.Equal(from.X, (int)ServerObject("buildings", "b_storage_1")["cell_x"]);
        }

        // Job 13: a storage building raises the warehouse's capacity by its space, in the game and on the server's
        // list of buildings and account, and gives it back when removed.
        [Fact]
        public void AStorageBuildingRaisesTheWarehouseCapacityUntilItIsRemoved()
        {
            var warehouse = _game.Get<IProductManager>().GetWarehouse();
            var before = warehouse.MaxSpace;
            var serverWarehouse = _game.Server.State.User["warehouse"];
            int serverBefore = (int)serverWarehouse["max_space"];
            var storage = _game.Get<IFactoryManager>().CreateEntityAndAdd(new VOBuilding { building_id = "building_storage", cell_x = 50, cell_y = 110 });
            var provider = storage.GetModule<BuildingDataProvider>();

            provider.CreateEntityCommand().Execute();
            var id = provider.Data.id;
            _game.RunUntil(() => ServerObject("buildings", id.Value) != null);
            Assert.Equal(before + 100, warehouse.MaxSpace);
            Assert.Equal(serverBefore + 100, (int)serverWarehouse["max_space"]);

            provider.CommitEntityRemoval();
            _game.RunUntil(() => ServerObject("buildings", id.Value) == null);
            Assert.Equal(before, warehouse.MaxSpace);
            Assert.Equal(serverBefore, (int)serverWarehouse["max_space"]);
        }
    }
}

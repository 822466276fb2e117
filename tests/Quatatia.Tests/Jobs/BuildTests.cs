using System.Linq;
using System.Text.Json.Nodes;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Upgrade;
using GalsaNia.Quatatia.Modules.Upgrades.Commands;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using Quatatia.Player;
using Quatatia.Tests.Support;
using Xunit;
using Object = UnityEngine.Object;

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

        // A long press on a building starts moving it; dragged, flipped with the placement controls and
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

        // The warehouse's capacity at the start holds the standing storage building; removed with the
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

        // The house's context menu opens the upgrade window; the upgrade picked there is planned, started
        // and sped up for premium from the house's in-game info, and its finish pin raises the house's stage, in
        // the game and on the server.
        [Fact]
        public void AnUpgradePickedInTheUpgradeWindowRaisesTheBuildingsStage()
        {
            var hut = Entity("b_hut_2");
            var input = _game.Get<IInputManager>();
            input.InjectEntitySelected(hut);
            _game.RunUntil(() => Object.FindObjectOfType<LivingPlaceContextMenu>() != null);
            Object.FindObjectOfType<LivingPlaceContextMenu>().OnShowUpgradeWindow();
            _game.RunUntil(() => Object.FindObjectOfType<UpgradeWindow>() != null);
            var tile = Object.FindObjectsOfType<UpgradeViewModel>().Single(t => t.UpgradeInfo != null);
            Object.FindObjectOfType<UpgradeWindow>().UpgradeView.OnUpgradeClicked(tile.UpgradeButton.gameObject);
            _game.RunUntil(() => ServerObject("buildings", "b_hut_2")["upgrades"].AsArray().Count == 1);

            BuildMoreTests.GivePremium(_game, 10);
            UpgradeInfo(hut).StartUpgrade();
            _game.RunUntil(() => (bool)ServerObject("buildings", "b_hut_2")["upgrades"][0]["Started"]);
            Acts.Press(_game, Acts.Popups(_game, UpgradeInfo(hut).FinishUpgrade, p => p.Sender is AccelerateUpgradeRequest).Single());
            BuildMoreTests.ShownPin(_game, "icon_finish_upgrade").OnClick();

            _game.RunUntil(() => (int)ServerObject("buildings", "b_hut_2")["upgrade_stage"] == 1);
            Assert.Equal(1, hut.GetModule<BuildingDataProvider>().UpgradeStage);
        }

        // The upgrade's in-game info, which a tap on the upgrading building opens.
        private UpgradeIngameInfo UpgradeInfo(GameEntity building)
        {
            _game.Get<IInputManager>().InjectEntitySelected(building);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(UpgradeIngameInfo), building));
            return Object.FindObjectOfType<UpgradeIngameInfo>();
        }
    }
}

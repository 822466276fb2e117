/*
 * Plays a building reward end to end against a local server. GrantRewards keeps the building as a
 * pending reward and announces it with AddPendingRewardMessage, whose button asks the player
 * through a popup. A refusal leaves no input mode. Acceptance opens
 * ConstructionPlacementInputMode, and committing it places the building at the chosen cell, adds
 * its storage space to the warehouse and sends OnSubmitPendingRewardMessage; after the batch, the
 * server records the building. The game keeps static state, hence the shared collection.
 */
using System.Collections.Generic;
using System.Linq;
using Alvario.Stonies.Modules.PendingRewards;
using Alvario.Stonies.UI;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Game
{
    // A building won as a reward waits as a pending reward until the player places it.
    [Collection(StaticState.Name)]
    public class PendingRewardTests
    {
        [Fact]
        public void ABuildingRewardIsPlacedWhereThePlayerPutsItAndBringsItsStorageSpace()
        {
            using (var game = new GameServices(withServer: true))
            {
                // Clears what earlier tests left in static state before this game loads.
                Play.ForgetEarlierGames();
                // One 3 by 3 building, plus one extension at (40, 60) sized 60 by 60, which
                // contains the cell (60, 80) used below.
                game.LoadManifest("<manifest><gameobjects>" +
                    "<gameobject id=\"building_storage\" type=\"building\"><occupation><rect x=\"0\" y=\"0\" width=\"3\" height=\"3\"/></occupation></gameobject>" +
                    "</gameobjects><extensions><extension id=\"Level01\"><rect x=\"40\" y=\"60\" width=\"60\" height=\"60\"/></extension></extensions></manifest>");
                // Prototypes in the server's JSON shape; the building's storage_space of 100 is
                // what the warehouse must gain.
                game.Get<IInitializableFactoryManager>().HandlePrototypes(game.Get<IJsonConverter>().DeserializeObject<GetGamePrototypesResponse>(
                    "{\"animals\":[],\"decorations\":[],\"pets\":[],\"enclosures\":[],\"materialSuppliers\":[],\"fields\":[],\"containers\":[]," +
                    "\"constructions\":[{\"_id\":\"construction_storage\",\"construction_time\":60,\"evolevel\":1}]," +
                    "\"buildings\":[{\"_id\":\"building_storage\",\"construction_plan_id\":\"construction_storage\",\"building_type\":\"storage\",\"storage_space\":100}]}"));
                // Unlocks Level01 so that its area is part of the park.
                game.Get<IExtensionManager>().SetPark(new VOPark { UnlockedExtensions = new List<string> { "Level01" } });
                var own = game.Get<IInstanceManager>().Own;
                own.PathNetwork.Init();
                Play.Scene();
                Play.Initialize(game, game.Get<IUserManager>(), game.Get<IProductManager>(), game.Get<IConstructionManager>());
                var bus = game.Get<IMessageBus>();
                var popups = Play.Popups(game);
                var pending = new List<AddPendingRewardMessage>();
                bus.Subscribe<AddPendingRewardMessage>(pending.Add);
                var granted = new List<OnSubmitPendingRewardMessage>();
                bus.Subscribe<OnSubmitPendingRewardMessage>(granted.Add);
                var input = game.Get<IInputManager>();
                var warehouse = game.Get<IProductManager>().GetWarehouse();
                // Capacity before the reward, compared once the building stands.
                var space = warehouse.MaxSpace;

                // Granted, the building is kept as pending: nothing stands in the park yet.
                var reward = new VOReward { Type = RewardType.Building, Params = new Dictionary<string, string> { { "building_id", "building_storage" } } };
                game.Get<IRewardManager>().GrantRewards(new List<VOReward> { reward });
                Assert.Contains(reward, game.Get<IUserManager>().User.PendingRewards);
                var button = Assert.Single(pending);

                // The player's no keeps it pending.
                button.OnClick(reward);
                // Button 0 of the confirmation popup refuses: no input mode opens and the reward
                // stays pending.
                Play.Press(popups.Last(), 0);
                Assert.Null(input.GetCurrentInputMode());

                // Yes: the building is placed where the view is centred, and granted there.
                button.OnClick(reward);
                // Button 1 accepts and switches input to placing the building.
                Play.Press(popups.Last(), 1);
                var placing = Assert.IsType<ConstructionPlacementInputMode>(input.GetCurrentInputMode());
                // The target cell is set on the input mode directly instead of by dragging.
                placing.StartPosition = Cell.GetCell(60, 80);
                input.StopInputMode(InputModeStop.Commit);

                // Exactly one non-ground entity must stand on that cell, and it must be the
                // rewarded building.
                var building = own.EntityManager.GetNonGroundEntitiesAt(Cell.GetCell(60, 80)).Single().GetModule<BuildingDataProvider>();
                Assert.Equal("building_storage", building.Template.id.Value);
                Assert.Equal(space + 100, warehouse.MaxSpace);
                // The submit message carries the same reward object that was granted.
                Assert.Same(reward, Assert.Single(granted).Reward);

                // Changes reach the server only once the batch is sent, so the server check comes
                // after this.
                Play.SendBatch(game);
                // The server's record is matched by the building's instance id.
                var onServer = game.Server.State.Park["buildings"].AsArray().Single(b => (string)b["_id"] == building.Data.id.Value);
                Assert.Equal("building_storage", (string)onServer["building_id"]);
                Assert.Equal(60, (int)onServer["cell_x"]);
            }
        }
    }
}

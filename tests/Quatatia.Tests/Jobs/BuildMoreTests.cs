/*
 * Drives a running game through the player's own controls, as taps, clicks and injected input, and
 * checks each outcome both in the game and in the server's state. The tests share one StartedGame,
 * so they read counts before acting and compare differences rather than fixed totals. RunUntil
 * advances the game until its condition holds. Entity finds the first matching module in the own
 * park and ServerObject finds the server's record by id. GivePremium and ShownPin are also used by
 * other job tests.
 */
using System.Linq;
using System.Text.Json.Nodes;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.GameCore.UI.TimeSkip;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Construction.Payment;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.Payment;
using GalsaNia.Quatatia.Modules.Decoration.Scripts;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Extension.Scripts;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using Quatatia.Player;
using Quatatia.Server;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class BuildMoreTests
    {
        /// <summary>
        /// The game shared by the whole collection; whatever one test leaves behind is seen by the
        /// next.
        /// </summary>
        private readonly StartedGame _game;

        public BuildMoreTests(StartedGame game)
        {
            _game = game;
        }

        private IInputManager Input
        {
            get { return _game.Get<IInputManager>(); }
        }

        // A plan picked in the construction window is placed with the placement controls, its materials
        // delivered and its work finished for premium from the site's in-game info; its finish pin then puts up
        // the building, in the park and on the server.
        [Fact]
        public void APlanPlacedFromTheConstructionWindowBecomesABuilding()
        {
            // The server state is read live, so the RunUntil conditions below watch it change.
            var server = _game.Server.State;
            GivePremium(_game, 10);
            // Counts taken before the job, since earlier tests may have changed them.
            int wood = server.ProductCount("product_wood"), premium = server.ProductCount(GameState.PremiumProduct);
            int ownWood = _game.Get<IProductManager>().GetProductCount("product_wood");
            Host.Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowConstructionWindow"));
            // The window appears on a later frame, so the game runs until it exists.
            _game.RunUntil(() => Object.FindObjectOfType<ConstructionWindow>() != null);
            var tile = Object.FindObjectsOfType<ConstructionPlanViewModel>().Single(t => t.Plan != null && t.Plan.Id == "plan_storage");
            Object.FindObjectOfType<ConstructionWindow>().OnPlanClicked(tile.SelectButton.gameObject);
            // The placement target is injected as the current cell instead of being reached with
            // the pointer.
            Input.InjectCurrentCell(Cell.GetCell(60, 100));
            Host.Click(Object.FindObjectOfType<PlacementButtonProvider>().Confirm);
            // Confirming sends the plan to the server; one construction there means it was
            // accepted.
            _game.RunUntil(() => server.Park["constructions"].AsArray().Count == 1);

            var site = Entity<ConstructionDataProvider>(c => true);
            Input.InjectEntitySelected(site.Owner);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(ConstructionIngameInfo), site.Owner));
            var info = Object.FindObjectOfType<ConstructionIngameInfo>();
            info.StartConstruction();
            // Starting the work has the server take 5 wood for the materials.
            _game.RunUntil(() => server.ProductCount("product_wood") == wood - 5);
            // Finishing asks for premium through a popup sent by a FinishConstructionRequest;
            // pressing the popup pays, and the finish pin then appears.
            Acts.Press(_game, Acts.Popups(_game, info.FinishConstruction, p => p.Sender is FinishConstructionRequest).Single());
            // The pin is looked for only after any popups in front of the park are closed, which
            // ShownPin takes care of.
            ShownPin(_game, "finish_construction").OnClick();

            _game.RunUntil(() => server.Park["constructions"].AsArray().Count == 0);
            // The server now holds a building of the plan's type at the placed cell (60, 100).
            Assert.Contains(server.Park["buildings"].AsArray(), b => (string)b["building_id"] == "building_storage" && (int)b["cell_x"] == 60 && (int)b["cell_y"] == 100);
            Assert.NotNull(Entity<BuildingDataProvider>(b => b.Data.cell_x == 60 && b.Data.cell_y == 100));
            // Finishing cost 5 premium on the server, and the game's wood fell by the same 5 the
            // server took.
            Assert.Equal(premium - 5, server.ProductCount(GameState.PremiumProduct));
            Assert.Equal(ownWood - 5, _game.Get<IProductManager>().GetProductCount("product_wood"));
        }

        // A due decoration shows its sparkle and is collected with a tap; tapped again, its in-game info
        // speeds the next reward up for premium, in the game and on the server.
        [Fact]
        public void ADueDecorationIsCollectedAndItsNextRewardSpedUp()
        {
            var server = _game.Server.State;
            var deco = Entity<DecorationDataProvider>(d => d.Id == "deco_1");
            var products = _game.Get<IProductManager>();
            GivePremium(_game, 10);
            int wood = server.ProductCount("product_wood"), premium = server.ProductCount(GameState.PremiumProduct);
            int ownWood = products.GetProductCount("product_wood"), ownPremium = products.GetProductCount(GameState.PremiumProduct);
            // Waits for the decoration to become collectable and for its sparkle particle system
            // to show.
            _game.RunUntil(() => deco.Collectable && Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name.Contains("Sparkle")));
            Input.InjectEntitySelected(deco.Owner);
            // The tap collects the reward: the server's wood rises by 2.
            _game.RunUntil(() => server.ProductCount("product_wood") == wood + 2);
            Assert.False(deco.Collectable);

            Input.InjectEntitySelected(deco.Owner);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(DecorationIngameInfo), deco.Owner));
            // The second tap opens the in-game info instead; its reward speed-up asks through a
            // popup whose sender is a FinishDecoRewardRequest.
            Acts.Press(_game, Acts.Popups(_game, Object.FindObjectOfType<DecorationIngameInfo>().FinishReward, p => p.Sender is FinishDecoRewardRequest).Single());
            // Once sped up, the server's next charge time is no later than now and the decoration
            // is collectable again.
            _game.RunUntil(() => (long)ServerObject("decoration", "deco_1")["next_charge_time"] <= GameState.Now && deco.Collectable);
            Assert.True(server.ProductCount(GameState.PremiumProduct) < premium);
            // The premium the game lost equals what the server took, whatever the exact price.
            Assert.Equal(premium - server.ProductCount(GameState.PremiumProduct), ownPremium - products.GetProductCount(GameState.PremiumProduct));
            Assert.Equal(ownWood + 2, products.GetProductCount("product_wood"));
        }

        // The time-skip decoration's in-game info uses it; the player taps the house whose baby is on the
        // way, the wait is cut by the reward's factor and collectDecorationTimeSkipReward reaches the server.
        [Fact]
        public void ATimeSkipDecorationShortensABabyBirth()
        {
            var deco = Entity<TimeSkipDecoDataProvider>(d => d.Id == "deco_2");
            // The first house in the park where a time skip can be used; its remaining time is
            // read before the skip.
            var home = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<LivingPlaceModule>()).First(l => l != null && l.TimeSkipUsable());
            long before = home.CompletionTime.GetRemainingSeconds();
            int used = deco.Data.times_used;

            Input.InjectEntitySelected(deco.Owner);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(TimeSkipDecoIngameInfo), deco.Owner));
            // UseTimeSkip arms the skip; the next tap picks the house it applies to.
            Object.FindObjectOfType<TimeSkipDecoIngameInfo>().UseTimeSkip();
            Input.InjectEntitySelected(home.Owner);
            // Waits for the server's times_used to rise and for the clock tween to end, so the
            // remaining time read next is final.
            _game.RunUntil(() => (int)ServerObject("decoration", "deco_2")["times_used"] == used + 1 && !GalsaNia.Quatatia.Helper.EpochTime.EpochTimeTweening);
            // For example, 1000 seconds left must drop below 600 after the skip.
            Assert.True(home.CompletionTime.GetRemainingSeconds() < before * 0.6);
            Assert.Equal(used + 1, deco.Data.times_used);
        }

        // The extension building, charged by a tap with the energy widget's lightning, opens its area from
        // its in-game info: extendPark reaches the server, the area and its objects arrive in the game.
        [Fact]
        public void AChargedExtensionBuildingOpensItsArea()
        {
            var building = Entity<ExtensionBuildingDataProvider>(e => true);
            var widget = Object.FindObjectOfType<EnergyWidget>();
            var server = _game.Server.State;
            // Energy is set to 50 on both sides so that the cost can be checked as exact numbers.
            server.User["energy"] = 50;
            _game.Get<IEnergyProvider>().EnergyInfo.Energy = 50;
            widget.ChangeToLightning();
            Input.InjectEntitySelected(building.Owner);
            widget.ToggleInputMode();
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(ExtensionIngameInfo), building.Owner));
            Object.FindObjectOfType<ExtensionIngameInfo>().FinishConstruction();

            // (110, 80) lies in the newly opened area, so its unlock shows that the extension
            // arrived in the game.
            _game.RunUntil(() => _game.Get<IExtensionManager>().IsPositionUnlocked(110, 80));
            Assert.Contains(server.Park["unlocked_extensions"].AsArray(), e => (string)e == "Level02");
            Assert.True((bool)ServerObject("buildings", "b_extension_1")["charged"]);
            // Charging cost 10 energy: 50 down to 40, on the server and in the game.
            Assert.Equal(40, (int)server.User["energy"]);
            Assert.Equal(40, _game.Get<IEnergyProvider>().EnergyInfo.Energy);
            // ms_inst_3, an object of the new area, is now an entity in the park.
            Assert.NotNull(Entity<ParkObjectDataProvider>(o => o.Data.id.Value == "ms_inst_3"));
        }

        // Premium for the speed-ups, on the server and in the game, whatever earlier jobs spent.
        internal static void GivePremium(StartedGame game, int amount)
        {
            // Added directly on both sides, without a server call, so the two counts stay in step.
            var products = game.Get<IProductManager>();
            game.Server.State.AddProduct(GameState.PremiumProduct, amount);
            products.AddProduct(products.GetTemplate(GameState.PremiumProduct), amount);
        }

        // The pin of that type once it shows, with the popups that came in front of the park (a daily gift ...)
        // closed.
        internal static Pin ShownPin(StartedGame game, string type)
        {
            Pin pin = null;
            game.RunUntil(() =>
            {
                // Each pass closes one open popup by message, until none is left in front of the
                // pin.
                if (PopupManager.Instance.HasOpenPopup())
                {
                    game.Get<GalsaNia.Core.Messages.IMessageBus>().Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.CloseCurrentPopupMessage(game));
                }
                // The assignment inside the condition keeps the found pin for the return.
                return (pin = Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.PinType == type)) != null;
            });
            return pin;
        }

        /// <summary>
        /// The first module of type T in the own park that passes the filter, or null if none does.
        /// </summary>
        private T Entity<T>(System.Func<T, bool> which) where T : class
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<T>()).FirstOrDefault(m => m != null && which(m));
        }

        /// <summary>
        /// The server's object with that _id in the named park list, or null if there is none.
        /// </summary>
        private JsonObject ServerObject(string list, string id)
        {
            return _game.Server.State.Park[list].AsArray().Select(o => o.AsObject()).FirstOrDefault(o => (string)o["_id"] == id);
        }
    }
}

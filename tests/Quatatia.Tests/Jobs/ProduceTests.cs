using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Payment;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Quatatia.Park;
using System.Reflection;
using Quatatia.Player;
using UnityEngine;
using UnityEngine.UI;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class ProduceTests
    {
        private const string Premium = "product_currency_premium";
        private readonly StartedGame _game;

        public ProduceTests(StartedGame game)
        {
            _game = game;
        }

        // Job 14: from the window the workshop's tap opens, a production is planned, started, sped up for premium
        // and collected; planned again, it is cancelled. The server takes the sources and the premium, gives the
        // goods and keeps the slot's plan until the collect and the cancel.
        [Fact]
        public void AProductionIsPlannedStartedSpedUpCollectedAndCancelledFromTheWorkshopsWindow()
        {
            var workshop = Entity<ProductionEntityModule>();
            var slot = workshop.GetModule<ProductionEntityModule>().ProductionSlot;
            var server = _game.Server.State;
            int wood = server.ProductCount("product_wood"), tools = server.ProductCount("product_tools"), premium = server.ProductCount(Premium);

            var window = OpenWindow(workshop);
            window.OnProductionChosen(Tile(window));
            _game.RunUntil(() => (string)ServerSlot(workshop)["product_conversion_id"] == "conversion_tools");
            OpenWindow(workshop).OnStartProduction(Tile(window = OpenWindow(workshop)));
            _game.RunUntil(() => server.ProductCount("product_wood") == wood - 2);
            Assert.True(slot.Started);

            Acts.Press(_game, Acts.Popups(_game, () => (window = OpenWindow(workshop)).OnAccelerateProduction(Tile(window)), p => p.Sender is FinishProductionRequest).Single());
            _game.RunUntil(() => server.ProductCount(Premium) < premium && slot.CompletionTime.GetRemainingSeconds() <= 0);
            window.OnCollectProduction(Tile(window));
            _game.RunUntil(() => server.ProductCount("product_tools") == tools + 1);
            Assert.Null(ServerSlot(workshop)["product_conversion_id"]);
            Assert.Equal(tools + 1, _game.Get<IProductManager>().GetProductCount("product_tools"));
            Assert.Equal(server.ProductCount(Premium), _game.Get<IProductManager>().GetProductCount(Premium));

            (window = OpenWindow(workshop)).OnProductionChosen(Tile(window));
            _game.RunUntil(() => ServerSlot(workshop)["product_conversion_id"] != null);
            (window = OpenWindow(workshop)).OnCancelProduction(Tile(window));
            _game.RunUntil(() => ServerSlot(workshop)["product_conversion_id"] == null);
            Assert.Null(slot.ProductConversion);
            window.OnCloseClicked();
        }

        // Job 17: the research window a tap on the idle lab opens plans and starts a research from its tile (the
        // wood is spent); the lab's in-game info, which a tap then shows, cancels it after the player's yes.
        [Fact]
        public void AResearchIsStartedFromTheLabsWindowAndCancelledFromItsInfo()
        {
            var lab = Entity<ResearchEntityModule>();
            var slot = lab.GetModule<BuildingDataProvider>().Data.research_slots[0];
            var server = _game.Server.State;
            int wood = server.ProductCount("product_wood");
            var input = _game.Get<IInputManager>();

            input.InjectEntitySelected(lab);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ResearchWindow>() != null);
            var window = UnityEngine.Object.FindObjectOfType<ResearchWindow>();
            window.OnSlotClicked(window.GetComponentsInChildren<ResearchSlotViewModel>().Single(t => t.Research != null).gameObject);
            _game.RunUntil(() => server.ProductCount("product_wood") == wood - 2);
            Assert.Equal("research_fields", (string)ServerSlot(lab, "research_slots")["research_id"]);
            Assert.True(slot.Started);

            input.InjectEntitySelected(lab);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ResearchIngameInfo>() != null);
            Acts.Press(_game, Acts.Popups(_game, UnityEngine.Object.FindObjectOfType<ResearchIngameInfo>().OnCancelResearch, p => p.Sender is IResearchManager).Single());
            _game.RunUntil(() => ServerSlot(lab, "research_slots")["research_id"] == null);
            Assert.False(slot.Started);
            Assert.False(_game.Get<IResearchManager>().IsResearchFinished("research_fields"));
        }

        // The production window as a tap on the workshop opens it (a tap while its in-game info shows).
        private ProductionWindow OpenWindow(GameEntity workshop)
        {
            _game.RunUntil(() =>
            {
                if (UnityEngine.Object.FindObjectOfType<ProductionWindow>() != null)
                {
                    return true;
                }
                _game.Get<IInputManager>().InjectEntitySelected(workshop);
                return false;
            });
            return UnityEngine.Object.FindObjectOfType<ProductionWindow>();
        }

        // The window's tile of the workshop's one conversion, whose buttons name it.
        private static GameObject Tile(Component window)
        {
            return window.GetComponentsInChildren<ProductionViewModel>().Single(t => t.Production != null).gameObject;
        }

        private GameEntity Entity<T>()
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().First(e => e.HasModule<T>());
        }

        private System.Text.Json.Nodes.JsonNode ServerSlot(GameEntity building, string slots = "production_slots")
        {
            var buildings = _game.Server.State.Park["buildings"].AsArray();
            return buildings.First(b => (string)b["_id"] == building.GetModule<BuildingDataProvider>().Data.id)[slots][0];
        }
    }
}

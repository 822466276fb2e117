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
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Praying;
using GalsaNia.Quatatia.Modules.Agriculture.Commands;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Agriculture.Scripts;
using GalsaNia.Assets.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Pins;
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
        private const string Seed = "product_seed_grass";
        private readonly StartedGame _game;

        public ProduceTests(StartedGame game)
        {
            _game = game;
        }

        // From the window the workshop's tap opens, a production is planned, started, sped up for premium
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

        // The research window a tap on the idle lab opens starts a research from its tile (the wood is
        // spent); the in-game info a tap then shows cancels it after the player's yes. Started again and worked by
        // an employee, it is sped up from the window that the construction plan it unlocks opens (its price is
        // zero by design, buyFinishResearch still goes), and the lab's finish pin finishes it.
        [Fact]
        public void AResearchIsStartedCancelledSpedUpAndFinishedFromTheLab()
        {
            var lab = Entity<ResearchEntityModule>();
            var slot = lab.GetModule<BuildingDataProvider>().Data.research_slots[0];
            var server = _game.Server.State;
            int wood = server.ProductCount("product_wood"), premium = server.ProductCount(Premium);
            var input = _game.Get<IInputManager>();

            input.InjectEntitySelected(lab);
            ResearchTile(Find<ResearchWindow>());
            _game.RunUntil(() => server.ProductCount("product_wood") == wood - 2);
            Assert.Equal("research_fields", (string)ServerSlot(lab, "research_slots")["research_id"]);
            input.InjectEntitySelected(lab);
            Acts.Press(_game, Acts.Popups(_game, Find<ResearchIngameInfo>().OnCancelResearch, p => p.Sender is IResearchManager).Single());
            _game.RunUntil(() => ServerSlot(lab, "research_slots")["research_id"] == null);
            Assert.False(slot.Started);

            input.InjectEntitySelected(lab);
            ResearchTile(Find<ResearchWindow>());
            var employee = Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => !e.IsAssigned);
            lab.GetModules<WorkingPlaceAssignmentModule>().First(m => m.CouldAccept(employee) == HasJobResultType.Accept).Assign(employee);
            Host.Click(UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowConstructionWindow"));
            Find<ConstructionWindow>().FilterByCategory(ConstructionCategory.Field);
            _game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ConstructionPlanViewModel>().Any(p => p.Plan != null && p.Plan.Id.Value == "plan_field"));
            UnityEngine.Object.FindObjectsOfType<ConstructionPlanViewModel>().First(p => p.Plan != null && p.Plan.Id.Value == "plan_field").LockedResearchClicked();
            var window = ResearchTile(Find<ResearchWindow>());
            _game.RunUntil(() => ServerSlot(lab, "research_slots")["completion_time"] != null);
            window.OnCloseClicked();
            Find<ConstructionWindow>().OnCloseClicked();

            _game.RunUntil(() => FinishPin(lab) != null);
            FinishPin(lab).OnClick();
            _game.RunUntil(() => ServerSlot(lab, "research_slots")["research_id"] == null);
            Assert.True(_game.Get<IResearchManager>().IsResearchFinished("research_fields"));
            Assert.Equal(premium, server.ProductCount(Premium));
            Assert.Equal(wood - 4, server.ProductCount("product_wood"));
            if (employee.IsAssigned)
            {
                new UnassignEmployeeCommand(employee.CurrentAssignment, employee).Execute();
            }
            Acts.CloseAllPopups(_game);
        }

        // The window's (or in-game info's) object once it shows.
        private T Find<T>() where T : Component
        {
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // The player taps the research window's tile of the lab's one research.
        private static ResearchWindow ResearchTile(ResearchWindow window)
        {
            window.OnSlotClicked(window.GetComponentsInChildren<ResearchSlotViewModel>().Single(t => t.Research != null).gameObject);
            return window;
        }

        // The finish pin shown over the park object.
        private static Pin FinishPin(GameEntity entity)
        {
            return UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.PinType == PinTemplate.PIN_FINISH.PinType && p.GetComponentInParent<EntityInfoComponent>(true).Entity == entity);
        }

        // Grass seed dragged from the field's menu onto the field is planted; its in-game info (a tap) speeds
        // the growth up for premium and the finish pin harvests the hay; planted again, the info cancels it after the
        // player's yes. The server takes the seeds and the premium, gives the hay and keeps the field's seed until the
        // harvest and the cancel.
        [Fact]
        public void AFieldIsPlantedSpedUpHarvestedAndCancelled()
        {
            var field = Entity<FieldDataProvider>();
            var provider = field.GetModule<FieldDataProvider>();
            var server = _game.Server.State;
            var products = _game.Get<IProductManager>();
            int seeds = server.ProductCount(Seed), hay = server.ProductCount("product_hay"), premium = server.ProductCount(Premium);

            Plant(field);
            _game.RunUntil(() => (string)ServerObject("fields", field)["current_seed"] == Seed);
            _game.Get<IInputManager>().InjectEntitySelected(field);
            Acts.Press(_game, Acts.Popups(_game, Find<FieldIngameInfo>().FinishSeed, p => p.Sender is AccelerateSeedRequest).Single());
            _game.RunUntil(() => ServerObject("fields", field)["completion_time"] != null);
            Assert.True(server.ProductCount(Premium) < premium);
            Assert.Equal(server.ProductCount(Premium), products.GetProductCount(Premium));

            _game.RunUntil(() => FinishPin(field) != null);
            FinishPin(field).OnClick();
            _game.RunUntil(() => server.ProductCount("product_hay") > hay);
            Assert.Equal(server.ProductCount("product_hay"), products.GetProductCount("product_hay"));
            Assert.Null(provider.Data.CurrentSeed);
            Assert.Null(ServerObject("fields", field)["current_seed"]);
            Assert.Null(ServerObject("fields", field)["completion_time"]);

            Plant(field);
            _game.Get<IInputManager>().InjectEntitySelected(field);
            Acts.Press(_game, Acts.Popups(_game, Find<FieldIngameInfo>().Cancel, p => p.Sender == provider).Single());
            _game.RunUntil(() => server.ProductCount(Seed) == seeds - 4 && ServerObject("fields", field)["current_seed"] == null);
            Assert.Null(provider.Data.CurrentSeed);
            Assert.Equal(seeds - 4, products.GetProductCount(Seed));
        }

        // The player taps the empty field and drags the seed's tile from the field's menu onto the field.
        private void Plant(GameEntity field)
        {
            _game.Get<IInputManager>().InjectEntitySelected(field);
            var tile = Find<FieldContextMenu>().GetComponentsInChildren<SeedViewModel>().Single(t => t.SeedInfo.ProductTemplate.Id.Value == Seed);
            GoodsTests.Drag(tile, ParkInputComponent.Instance, UnityEngine.Object.FindObjectsOfType<GameEntityComponent>().Single(c => c.GameEntity == field).gameObject);
        }

        // An employee sent to the lab prays, on the server too with the game's completion time; once the
        // prayer's hour has passed, the finish pin grants the pray_reward premium shards (finishPraying); sent again,
        // the in-game info a tap shows cancels the prayer after the player's yes (cancelPraying) and the employee
        // is free, in the game and on the server.
        [Fact]
        public void PrayingAtTheLabIsFinishedForShardsAndCancelled()
        {
            var lab = Entity<PrayingEntityModule>();
            var slot = lab.GetModule<BuildingDataProvider>().Data.PrayingSlot;
            var server = _game.Server.State;
            int shards = server.ProductCount("product_premium_shard");
            var place = lab.GetModules<WorkingPlaceAssignmentModule>().Single(m => m.WorkingPlaceId == slot.Id);
            var serverSlot = server.Park["buildings"].AsArray().First(b => (string)b["_id"] == "b_research_1")["praying_slot"];

            place.Assign(FreeEmployee());
            _game.RunUntil(() => slot.CompletionTime != null && serverSlot["completion_time"] != null);
            // The server started the prayer when the assignment reached it (its batch waits a few seconds at most).
            Assert.True((bool)serverSlot["Started"]);
            Assert.InRange((long)serverSlot["completion_time"], slot.CompletionTime.ToLong(), slot.CompletionTime.ToLong() + 6);
            slot.CompletionTime = EpochTime.NOW();
            _game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Pin>().Any(p => p.PinType == "finish_praying"));
            UnityEngine.Object.FindObjectsOfType<Pin>().First(p => p.PinType == "finish_praying").OnClick();
            _game.RunUntil(() => server.ProductCount("product_premium_shard") == shards + (int)server.Data["constants"]["pray_reward"]);
            Assert.Equal(server.ProductCount("product_premium_shard"), _game.Get<IProductManager>().GetProductCount("product_premium_shard"));

            if (!place.CurrentAssignedEmployees.Any())
            {
                place.Assign(FreeEmployee());
            }
            _game.RunUntil(() => slot.CompletionTime != null);
            _game.Get<IInputManager>().InjectEntitySelected(lab);
            Acts.Press(_game, Acts.Popups(_game, Find<PrayingIngameInfo>().CancelPraying, p => p.Sender is PrayingIngameInfo).Single());
            _game.RunUntil(() => slot.CompletionTime == null && serverSlot["completion_time"] == null);
            Assert.DoesNotContain(server.Park["employees"].AsArray(), e => (string)e["working_place_id"] == slot.Id.Value);
            foreach (var employee in place.CurrentAssignedEmployees.ToList())
            {
                new UnassignEmployeeCommand(place, employee).Execute();
            }
            Acts.CloseAllPopups(_game);
        }

        private EmployeeDataProvider FreeEmployee()
        {
            return Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => !e.IsAssigned);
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

        private Instance Own
        {
            get { return _game.Get<IInstanceManager>().Own; }
        }

        private GameEntity Entity<T>()
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().First(e => e.HasModule<T>());
        }

        private System.Text.Json.Nodes.JsonNode ServerObject(string list, GameEntity entity)
        {
            return _game.Server.State.Park[list].AsArray().First(o => (string)o["_id"] == entity.GetModule<ParkObjectDataProvider>().Data.id);
        }

        private System.Text.Json.Nodes.JsonNode ServerSlot(GameEntity building, string slots = "production_slots")
        {
            var buildings = _game.Server.State.Park["buildings"].AsArray();
            return buildings.First(b => (string)b["_id"] == building.GetModule<BuildingDataProvider>().Data.id)[slots][0];
        }
    }
}

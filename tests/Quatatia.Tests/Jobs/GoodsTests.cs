using System.Linq;
using System.Reflection;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Assets.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.MaterialSupplier.Commands;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Items.Food.Commands;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Potions;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Needs.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Payment;
using Quatatia.Player;
using Quatatia.Tests.Support;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class GoodsTests
    {
        private const string Premium = "product_currency_premium";
        private readonly StartedGame _game;

        public GoodsTests(StartedGame game)
        {
            _game = game;
        }


        private IProductManager Products
        {
            get { return _game.Get<IProductManager>(); }
        }

        private IUserProduct Stack(string productId)
        {
            return Products.GetWarehouse().Products.Single(p => p.ProductId == productId);
        }

        // In the energy mode the player taps a rock; its every quarry is harvested at once for energy, the
        // stone goes to the warehouse and the rock is empty. A decoration moved onto the other, full rock hides it
        // and swaps its quarries onto the empty one. An employee tapped and then that rock walks there; the rock's
        // in-game info speeds the work up for premium and its finish pin takes every quarry left. All in the game
        // and on the server.
        [Fact]
        public void ARockIsHarvestedWithEnergySwappedAndHarvestedByAnEmployee()
        {
            var rock = Rock(m => m.QuarriesLeft > 0);
            var server = _game.Server.State;
            int stone = server.ProductCount("product_stone"), quarries = rock.QuarriesLeft;
            var input = _game.Get<IInputManager>();
            // A simulation step just played, the next one's energy gain comes a minute later, after the harvest.
            _game.PlayOneSimulationStep();
            server.User["energy"] = 50;
            _game.Get<IEnergyProvider>().EnergyInfo.Energy = 50;

            input.StartInputMode(new UseEnergyInputMode(_game.Get<IMessageBus>()));
            input.InjectEntitySelected(rock.Owner);
            input.StopInputMode(InputModeStop.User);

            _game.RunUntil(() => server.ProductCount("product_stone") == stone + 2 * quarries && rock.QuarriesLeft == 0);
            Assert.Equal(stone + 2 * quarries, Products.GetProductCount("product_stone"));
            Assert.Equal(50 - quarries, (int)server.User["energy"]);
            Assert.Equal(50 - quarries, _game.Get<IEnergyProvider>().EnergyInfo.Energy);
            Assert.Equal(0, Quarries(rock));

            var full = Rock(m => m.QuarriesLeft > 0);
            var deco = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Single(e => e.HasModule<DecorationDataProvider>() && e.GetModule<DecorationDataProvider>().Id == "deco_1");
            var from = deco.Spatial.Cell;
            quarries = full.QuarriesLeft;
            Drag(deco, full.Owner.Spatial.Cell);
            _game.RunUntil(() => Quarries(rock) == quarries && Quarries(full) == 0);
            Assert.Equal(quarries, rock.QuarriesLeft);
            Assert.True(full.IsHidden);
            Drag(deco, from);
            Assert.False(full.IsHidden);

            // An idle employee with a home, standing where a path leads to the rock.
            var own = _game.Get<IInstanceManager>().Own;
            var place = rock.Owner.GetModule<WorkingPlaceAssignmentModule>();
            var employee = own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => !e.IsAssigned
                && e.Owner.GetModules<IEmployeeAssignmentValidator>().All(v => v.MayAssignTo(place) == HasJobResultType.Accept)
                && own.PathNetwork.FindPath(e.Owner.Spatial.Cell, place.GetWorkingCell(e.Owner.Spatial.Cell), place.AllowedPathGroups).Count > 0);
            BuildMoreTests.GivePremium(_game, 10);
            stone = server.ProductCount("product_stone");
            int premium = server.ProductCount(Premium), ownPremium = Products.GetProductCount(Premium);
            input.InjectEntitySelected(employee.Owner);
            input.InjectEntitySelected(rock.Owner);
            Acts.TakeTheFreeWorkingOption();
            _game.RunUntil(() => rock.CompletionTime != null);
            input.InjectEntitySelected(rock.Owner);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AccelerateIngameInfo>() != null);
            Acts.Press(_game, Acts.Popups(_game, UnityEngine.Object.FindObjectOfType<AccelerateIngameInfo>().Accelerate, p => p.Sender is AccelerateHarvestRequest).Single());
            _game.RunUntil(() => server.ProductCount(Premium) < premium);
            Pin pin = null;
            _game.RunUntil(() => (pin = UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.PinType == "finish_material_supplier" && p.GetComponentInParent<EntityInfoComponent>(true).Entity == rock.Owner)) != null);
            pin.OnClick();
            _game.RunUntil(() => server.ProductCount("product_stone") == stone + 2 * quarries);
            Assert.Equal(stone + 2 * quarries, Products.GetProductCount("product_stone"));
            Assert.Equal(ownPremium - (premium - server.ProductCount(Premium)), Products.GetProductCount(Premium));
            Assert.Equal(0, Quarries(rock));
            Assert.False(employee.IsAssigned);
        }

        private MaterialSupplierDataProvider Rock(System.Func<MaterialSupplierDataProvider, bool> which)
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<MaterialSupplierDataProvider>())
                .First(m => m != null && m.Data.material_supplier_id == "ms_rock" && which(m));
        }

        private int Quarries(MaterialSupplierDataProvider supplier)
        {
            return (int)_game.Server.State.Park["material_suppliers"].AsArray().Single(m => (string)m["_id"] == supplier.Id)["quarries_left"];
        }

        // The player holds the park object down, drags it onto the cell and confirms with the placement controls.
        private void Drag(GameEntity entity, Cell to)
        {
            var input = _game.Get<IInputManager>();
            input.InjectEntityHeldDown(entity);
            input.InjectDown(entity.Spatial.Cell);
            input.InjectCurrentCell(to);
            input.InjectUp(to);
            Host.Click(UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>().Confirm);
            _game.RunUntil(() => (int)_game.Server.State.Park["decoration"].AsArray().Single(d => (string)d["_id"] == "deco_1")["cell_x"] == to.X);
        }

        // From the warehouse widget the player throws away part of a stack (the count popup's ok) and buys
        // more space for premium; the server drops the products and raises its max_space, as the game does.
        [Fact]
        public void ProductsAreThrownAwayAndSpaceIsBoughtFromTheWarehouse()
        {
            var widget = WarehouseWidget.Instance;
            var warehouse = Products.GetWarehouse();
            var server = _game.Server.State;
            int stone = server.ProductCount("product_stone"), premium = server.ProductCount(Premium), ownPremium = Products.GetProductCount(Premium);
            int space = warehouse.MaxSpace;
            int serverSpace = (int)server.User["warehouse"]["max_space"];

            Acts.Press(_game, Acts.Popups(_game, () => widget.OnRemoveProduct(Stack("product_stone")), p => p.Sender == widget).Single());
            _game.RunUntil(() => server.ProductCount("product_stone") == stone - stone / 2);
            Assert.Equal(stone - stone / 2, Products.GetProductCount("product_stone"));

            Acts.Press(_game, Acts.Popups(_game, widget.BuyWarehouseSpace, p => p.Sender is BuyWarehouseSpacePaymentRequest).Single());
            _game.RunUntil(() => (int)server.User["warehouse"]["max_space"] == serverSpace + 50);
            Assert.Equal(space + 50, warehouse.MaxSpace);
            Assert.True(server.ProductCount(Premium) < premium);
            Assert.Equal(ownPremium - (premium - server.ProductCount(Premium)), Products.GetProductCount(Premium));
        }

        // Fruit dragged from the warehouse onto the food bar feeds the population up to full (two fruits of
        // food value 5 for a gap of 10), and a refill bought for premium from the bar's buy button fills the bar, a bigger bar
        // bought there raises the maximum and fills the bar to it, in the game and on the server.
        [Fact]
        public void FoodIsEatenAndRefilledForPremium()
        {
            var food = _game.Get<IFoodManager>();
            var server = _game.Server.State;
            int fruit = server.ProductCount("product_fruit"), premium = server.ProductCount(Premium);
            server.Park["max_food"] = (double)food.MaxFood;
            void Hungry()
            {
                server.Park["current_food"] = (double)food.MaxFood - 10;
                food.UpdateFood(new ProductsChanged { CurrentFood = food.MaxFood - 10 });
            }
            Hungry();

            Drag(Tile(_game, "product_fruit", WarehouseWidget.Instance.ToggleFood), UnityEngine.Object.FindObjectOfType<NeedsWidget>());
            // The server changes before its answer reaches the game: wait for both.
            _game.RunUntil(() => server.ProductCount("product_fruit") == fruit - 2 && food.CurrentFood == food.MaxFood);
            Assert.Equal(food.MaxFood, (double)server.Park["current_food"]);

            Hungry();
            Buy(0, p => p.Sender is BuyFoodRequest);
            _game.RunUntil(() => server.ProductCount(Premium) == premium - 10);
            Assert.Equal(food.MaxFood, food.CurrentFood);
            Assert.Equal(food.MaxFood, (double)server.Park["current_food"]);

            // The bigger bar: the maximum rises by 20 and the bar is filled to it, on both sides.
            Hungry();
            float max = food.MaxFood;
            Buy(1, p => p.Sender is IncreaseMaxFoodRequest);
            _game.RunUntil(() => (double)server.Park["max_food"] == max + 20);
            Assert.Equal(max + 20, food.CurrentFood);
            Assert.Equal(max + 20, (double)server.Park["current_food"]);
        }

        // The food bar's buy button offers to refill the bar (0) or raise its maximum (1); the player takes one and
        // confirms its price.
        private void Buy(int choice, System.Func<ShowPopupMessage, bool> confirmation)
        {
            var widget = UnityEngine.Object.FindObjectOfType<NeedsWidget>();
            var offer = Acts.Popups(_game, () => Host.Click(widget.transform.Find("BuyFoodButton").GetComponent<UnityEngine.UI.Button>()), p => p.Sender == widget).Single();
            Acts.Press(_game, Acts.Popups(_game, () => Acts.Press(_game, offer, choice), confirmation).Single());
        }

        // The warehouse's tile of the product, once the player has opened the warehouse and the product's category
        // and turned its pages to the product.
        internal static UserProductViewModel Tile(StartedGame game, string productId, System.Action<bool> category)
        {
            WarehouseWidget.Instance.OpenWarehouse();
            category(true);
            UserProductViewModel tile = null;
            game.RunUntil(() =>
            {
                tile = WarehouseWidget.Instance.GetComponentsInChildren<UserProductViewModel>().FirstOrDefault(t => t.ProductId == productId);
                if (tile == null)
                {
                    WarehouseWidget.Instance.PagedListConfig.Pager.OnNextPage();
                }
                return tile != null;
            });
            return tile;
        }

        // The player drags the tile and lets go over the target, as the event system sends it: the drag's begin and
        // move to the tile's DragObject, the drop to the target (over the object under the pointer), the end to the tile.
        internal static void Drag(Component tile, IDropHandler target, GameObject over = null)
        {
            var pointer = new PointerEventData(EventSystem.current) { pointerDrag = tile.gameObject, pointerEnter = over };
            var drag = tile.GetComponent<DragObject>();
            drag.OnBeginDrag(pointer);
            drag.OnDrag(pointer);
            target.OnDrop(pointer);
            drag.OnEndDrag(pointer);
        }

        // A refill bought for premium fills the energy bar; an energy potion dragged from the warehouse onto
        // the energy bar then adds its energy and is used up, in the game and on the server.
        [Fact]
        public void EnergyIsRefilledForPremiumAndRaisedByAPotion()
        {
            var energy = _game.Get<IEnergyProvider>();
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium), potions = server.ProductCount("product_potion_energy");
            server.User["energy"] = 95;
            energy.EnergyInfo.Energy = 95;

            Acts.Press(_game, Acts.Popups(_game, energy.RefillEnergy, p => p.Sender is RefillEnergyRequest).Single());
            _game.RunUntil(() => (int)server.User["energy"] == 100);
            Assert.Equal(premium - 5, server.ProductCount(Premium));
            Assert.Equal(100, energy.EnergyInfo.Energy);

            server.User["energy"] = 50;
            energy.EnergyInfo.Energy = 50;
            Drag(Tile(_game, "product_potion_energy", WarehouseWidget.Instance.ToggleSpecials), UnityEngine.Object.FindObjectOfType<EnergyWidget>());
            _game.RunUntil(() => server.ProductCount("product_potion_energy") == potions - 1);
            Assert.Equal(60, (int)server.User["energy"]);
            Assert.Equal(60, energy.EnergyInfo.Energy);
            Assert.Equal(potions - 1, Products.GetProductCount("product_potion_energy"));
        }

        // A time-skip potion, chosen in the warehouse (its potion mode) and put on a workshop whose
        // production an employee works, shortens the production by its seconds and is used up: convertPotion
        // reaches the server.
        [Fact]
        public void ATimeSkipPotionShortensAWorkedProduction()
        {
            var own = _game.Get<IInstanceManager>().Own;
            var workshop = own.EntityManager.GetEntities().First(e => e.HasModule<ProductionEntityModule>());
            var slot = workshop.GetModule<ProductionEntityModule>().ProductionSlot;
            var production = _game.Get<IProductionManager>();
            var server = _game.Server.State;
            int potions = server.ProductCount("product_potion_timeskip");
            new PlanProductionCommand(slot, production.GetProductConversionsForBuilding("building_workshop").Single(), workshop.GetModule<BuildingDataProvider>(), 1).Execute();
            production.StartProduction(slot, workshop);
            var employee = own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => !e.IsAssigned);
            workshop.GetModules<WorkingPlaceAssignmentModule>().First(m => m.CouldAccept(employee) == HasJobResultType.Accept).Assign(employee);
            _game.RunUntil(() => slot.CompletionTime != null);
            long before = slot.CompletionTime.GetRemainingSeconds();

            var input = _game.Get<IInputManager>();
            input.StartInputMode(new PotionEffectInputMode(input, _game.Get<IMessageBus>(), Stack("product_potion_timeskip")));
            input.InjectEntitySelected(workshop);
            _game.RunUntil(() => server.ProductCount("product_potion_timeskip") == potions - 1);
            Assert.True(slot.CompletionTime.GetRemainingSeconds() <= before - 30);
            Assert.Equal(potions - 1, Products.GetProductCount("product_potion_timeskip"));

            new UnassignEmployeeCommand(employee.CurrentAssignment, employee).Execute();
            production.CancelProduction(slot, workshop, false);
            _game.RunUntil(() => server.Park["buildings"].AsArray().First(b => (string)b["_id"] == "b_workshop_1")["production_slots"][0]["product_conversion_id"] == null);
        }
    }
}

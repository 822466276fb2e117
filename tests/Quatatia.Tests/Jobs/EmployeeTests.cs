using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Assets.Quatatia.Modules.Family.Scripts;
using GalsaNia.Assets.Quatatia.Modules.Family.Payment;
using GalsaNia.Quatatia.Modules.Family.Scripts;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Assets.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Lifespan;
using GalsaNia.Quatatia.Modules.Employees.Skills.Scripts;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Employees.Living;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using Quatatia.Player;
using Quatatia.Server;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class EmployeeTests
    {
        private readonly StartedGame _game;

        public EmployeeTests(StartedGame game)
        {
            _game = game;
        }

        // When the park may take in an outsider, the next sim tick spawns one; the server stores it.
        [Fact]
        public void ANewEmployeeArrivesWhenTheParkMaySpawnOne()
        {
            var manager = _game.Get<IEmployeeManager>();
            var park = _game.Get<IInstanceManager>().Own.ParkManager.ParkData;
            int before = manager.GetEmployees().Count(), onServer = Employees().Count, population = park.CurrentPopulation;

            park.MaySpawnExternalStoniesCounter++;
            float frameTime = UnityEngine.Engine.FrameTime;
            UnityEngine.Engine.FrameTime = 1f; // a second a frame, for the park's minute step
            System.Collections.Generic.List<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage> popups;
            try
            {
                popups = Acts.Popups(_game, () => _game.RunUntil(() => Employees().Count == onServer + 1), p => p.PopupType == typeof(NewEmployeeNotification));
            }
            finally
            {
                UnityEngine.Engine.FrameTime = frameTime;
            }
            Acts.CloseAllPopups(_game);
            Assert.Same(manager.GetEmployees().Last(), ((NewEmployeeNotifcationData)popups.Single().Data).Employee);
            Assert.Equal(before + 1, manager.GetEmployees().Count());
            Assert.Equal(population + 1, park.CurrentPopulation);
            Assert.Equal(0, park.MaySpawnExternalStoniesCounter);
            var added = manager.GetEmployees().Last();
            Assert.Equal(added.Id.ToString(), (string)Employees().Last()["_id"]);
            Assert.NotNull(manager.GetEmployeeEntity(added));
        }

        // At the evo level's population limit no outsider comes, though the park may take one in.
        [Fact]
        public void NoNewEmployeeArrivesAtThePopulationLimit()
        {
            var park = _game.Get<IInstanceManager>().Own.ParkManager.ParkData;
            int population = park.CurrentPopulation, onServer = Employees().Count, ticks = 0;
            var bus = _game.Get<IMessageBus>();
            var token = bus.Subscribe<SimTickMessage>(m => ticks++);
            park.CurrentPopulation = _game.Get<IEvoLevelProvider>().EvoLevel.PopulationLimit;
            park.MaySpawnExternalStoniesCounter = 1;
            float frameTime = UnityEngine.Engine.FrameTime;
            UnityEngine.Engine.FrameTime = 1f;
            try
            {
                _game.RunUntil(() => ticks >= 2);
                Assert.Equal(1, park.MaySpawnExternalStoniesCounter);
            }
            finally
            {
                UnityEngine.Engine.FrameTime = frameTime;
                bus.Unsubscribe(token);
                park.CurrentPopulation = population;
                park.MaySpawnExternalStoniesCounter = 0;
            }
            Assert.Equal(onServer, Employees().Count);
        }

        // The player taps an idle employee (its context menu starts the assignment mode) and then the tree,
        // chooses the premium working option in the options menu and buys it; the employee walks to the tree and works
        // there, on the server too. A tap on the working employee opens the tree's info, whose cancel calls it back.
        // The HUD's employee window then lists the park's employees.
        [Fact]
        public void AnEmployeeIsAssignedToATreeWithAPremiumOptionAndCalledBack()
        {
            var own = _game.Get<IInstanceManager>().Own;
            var input = _game.Get<IInputManager>();
            var tree = own.EntityManager.GetEntities().First(e => e.HasModule<MaterialSupplierDataProvider>()).GetModule<WorkingPlaceAssignmentModule>();
            var employee = own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>())
                .First(e => !e.IsAssigned && !e.Owner.GetModule<EmployeeLivingPlaceModule>().HasNeed());
            int premium = _game.Server.State.ProductCount(GameState.PremiumProduct);

            _game.RunUntil(() => ((MeshRenderModule)employee.Owner.Renderer).PrefabInstance != null); // tapped where it shows
            input.InjectEntitySelected(employee.Owner);
            Assert.IsType<EmployeeAssignmentInputMode>(input.GetCurrentInputMode());
            input.InjectEntitySelected(tree.Owner);
            var option = UnityEngine.Object.FindObjectOfType<ChooseWorkingOptionMenu>().GetComponentsInChildren<ContextMenuButton>().Where(b => b.Config != null).ElementAt(1);
            var buy = Acts.Popups(_game, () => Host.Click(option.Button), p => p.Sender is EmployeeAssignmentInputMode).Single();
            Acts.Press(_game, buy);
            Assert.True(employee.WalkingToAssignment);
            _game.RunUntil(() => (string)ServerEmployee(employee)["working_place_id"] == tree.WorkingPlaceId);
            Assert.Same(tree, employee.CurrentAssignment);
            Assert.Equal(1, tree.WorkingPlace.WorkingPlaceData.WorkingOption);
            Assert.Equal(premium - 2, _game.Server.State.ProductCount(GameState.PremiumProduct));

            input.InjectEntitySelected(employee.Owner);
            UnityEngine.Object.FindObjectOfType<AccelerateIngameInfo>().Cancel();
            _game.RunUntil(() => ServerEmployee(employee)["working_place_id"] == null);
            Assert.False(employee.IsAssigned);
            Assert.Empty(tree.CurrentAssignedEmployees);

            // The HUD's employee window lists the park's employees, as the server holds them.
            Host.Click(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == "ShowEmployees"));
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<EmployeeWindow>() != null);
            var window = UnityEngine.Object.FindObjectOfType<EmployeeWindow>();
            Assert.Equal(Employees().Select(e => (string)e["_id"]), window.GetComponentsInChildren<EmployeeViewModel>().Where(v => v.Employee != null).Select(v => v.Employee.Id));
            window.OnCloseClicked();
        }

        // The player taps an employee with skill points and opens its skill popup from the context menu; one
        // improvement more than its points is refused; the confirm button sends the skill to the server.
        [Fact]
        public void ASkillPointIsSpentInTheSkillPopupOfATappedEmployee()
        {
            var employee = Employee("emp_4");
            ulong points = employee.Data.Experience.Points;
            _game.Get<IInputManager>().InjectEntitySelected(employee.Owner);
            var menu = UnityEngine.Object.FindObjectOfType<EmployeeContextMenu>();
            try
            {
                var popup = Acts.Popups(_game, menu.ShowSkillPopup, p => p.PopupType == typeof(ChooseSkillNotification)).Single();
                var notification = UnityEngine.Object.FindObjectOfType<ChooseSkillNotification>();
                _game.RunUntil(() => notification.GetComponentsInChildren<SkillViewModel>().Any(s => s.Skill != null));
                var skill = notification.GetComponentsInChildren<SkillViewModel>().First(s => s.Skill != null);

                for (ulong point = 0; point <= points; point++)
                {
                    notification.ImproveSkill(skill.gameObject);
                }
                Assert.Equal(points, notification.UsedPointsAmount);
                Acts.Press(_game, popup);
                _game.RunUntil(() => (int?)ServerEmployee(employee)["skills"]?.AsArray().FirstOrDefault()?["level"] == (int)points);
                Assert.Equal("skill_construct", (string)ServerEmployee(employee)["skills"][0]["skill_id"]);
                Assert.Equal(0, (int)ServerEmployee(employee)["experience"]["points"]);
                Assert.Equal(points, (ulong)employee.Data.Skills.Single().Level);
                Assert.Equal(0ul, employee.Data.Experience.Points);
            }
            finally
            {
                menu.CloseContextMenu();
            }
        }

        // The player taps an employee; in its context menu's inventory the axe dragged from the warehouse
        // onto the free slot goes into it, the spear dragged onto it takes its place and the slot dragged onto the
        // warehouse puts it back; the locked slot tapped is bought; in the game and on the server.
        [Fact]
        public void AnAxeGoesIntoTheInventoryOfATappedEmployeeAndBack()
        {
            var employee = Employee("emp_4");
            var server = _game.Server.State;
            int axes = server.ProductCount("product_axe");
            _game.Get<IInputManager>().InjectEntitySelected(employee.Owner);
            var menu = UnityEngine.Object.FindObjectOfType<EmployeeContextMenu>();
            try
            {
                Assert.Same(employee.Data, menu.Inventory.Employee);
                var slot = menu.Inventory.InventorySlots.LayoutGroup.GetComponentsInChildren<InventorySlotViewModel>().First(s => s.Slot != null && !s.Slot.Locked);
                GoodsTests.Drag(GoodsTests.Tile(_game, "product_axe", WarehouseWidget.Instance.ToggleTools), slot.GetComponent<DropEquipmentOnSlotHandler>());
                // The server fills the slot before it takes the axe from its warehouse: wait for both.
                _game.RunUntil(() => (string)ServerSlot(employee, "emp_4_slot_1")["Equipment"]?["equipment_id"] == "product_axe" && server.ProductCount("product_axe") == axes - 1);
                Assert.Equal("product_axe", (string)slot.Slot.Equipment.EquipmentId);

                // The spear dragged onto the axe's slot takes its place, the axe goes back to the warehouse.
                GoodsTests.Drag(GoodsTests.Tile(_game, "product_spear", WarehouseWidget.Instance.ToggleAll), slot.GetComponent<DropEquipmentOnSlotHandler>());
                _game.RunUntil(() => (string)ServerSlot(employee, "emp_4_slot_1")["Equipment"]?["equipment_id"] == "product_spear" && server.ProductCount("product_axe") == axes);

                GoodsTests.Drag(slot, WarehouseWidget.Instance.GetComponent<DropInventorySlotHandler>());
                _game.RunUntil(() => ServerSlot(employee, "emp_4_slot_1")["Equipment"] == null);
                Assert.Equal(1, server.ProductCount("product_spear"));
                Assert.Null(slot.Slot.Equipment);

                // A tap on the locked slot offers it for premium; the purchase unlocks it on both sides.
                int premium = server.ProductCount(GameState.PremiumProduct);
                var locked = menu.Inventory.InventorySlots.LayoutGroup.GetComponentsInChildren<InventorySlotViewModel>().First(s => s.Slot != null && s.Slot.Locked);
                var buy = Acts.Popups(_game, () => menu.Inventory.OnInventorySlotClicked(locked.gameObject), p => p.Sender is BuyInventorySlotRequest).Single();
                Acts.Press(_game, buy);
                _game.RunUntil(() => ServerSlot(employee, "emp_4_slot_2")["Locked"].GetValue<bool>() == false);
                Assert.False(locked.Slot.Locked);
                Assert.Equal(premium - 8, server.ProductCount(GameState.PremiumProduct));
            }
            finally
            {
                menu.CloseContextMenu();
            }
        }

        // Jobs 25 and 27: the fur cloth dragged from the warehouse onto an employee in the park goes into its clothing
        // slot and selects it, which opens its context menu; the red dye dragged onto that slot there colours it; the
        // employee keeps its (rebuilt) look; the server holds the cloth and the slot's colour. The slot's remove
        // button puts the cloth back into the warehouse.
        [Fact]
        public void AClothDroppedOnAnEmployeeIsDyedAndPutBack()
        {
            var employee = Employee("emp_4");
            var slot = employee.Data.Inventory.Slots.Single(s => s.Categories.Contains(ProductCategory.Clothing));
            GoodsTests.Drag(GoodsTests.Tile(_game, "product_cloth_fur", WarehouseWidget.Instance.ToggleClothing), ParkInputComponent.Instance,
                UnityEngine.Object.FindObjectsOfType<GameEntityComponent>().Single(c => c.GameEntity == employee.Owner).gameObject);
            _game.RunUntil(() => (string)ServerSlot(employee, "emp_4_slot_5")["Equipment"]?["equipment_id"] == "product_cloth_fur");
            var menu = UnityEngine.Object.FindObjectOfType<EmployeeContextMenu>();
            try
            {
                Assert.Same(employee.Data, menu.Inventory.Employee);
                var view = menu.Inventory.ClothingSlots.LayoutGroup.GetComponentsInChildren<InventorySlotViewModel>().First(s => s.Slot == slot);
                GoodsTests.Drag(GoodsTests.Tile(_game, "product_dye_red", WarehouseWidget.Instance.ToggleAll), view.GetComponent<DropClothingOnSlotHandler>());
                _game.RunUntil(() => (string)ServerSlot(employee, "emp_4_slot_5")["dye_color"] == "Red");
                Assert.Equal(DyeColor.Red, slot.DyeColor);
                Assert.Equal(0, _game.Server.State.ProductCount("product_dye_red"));
                Assert.NotNull(((MeshRenderModule)employee.Owner.Renderer).PrefabInstance);

                menu.Inventory.OnRemoveEquipment(view.gameObject);
                _game.RunUntil(() => ServerSlot(employee, "emp_4_slot_5")["Equipment"] == null);
                Assert.Equal(1, _game.Server.State.ProductCount("product_cloth_fur"));
            }
            finally
            {
                menu.CloseContextMenu();
            }
        }

        private System.Text.Json.Nodes.JsonNode ServerSlot(EmployeeDataProvider employee, string id)
        {
            return ServerEmployee(employee)["inventory"]["Slots"].AsArray().First(s => (string)s["_id"] == id);
        }

        // A tap on the empty hut (through the input manager) says it is empty and its OK closes the popup;
        // then the energy widget's love spell joins the two singles tapped into a couple living in the hut, in the
        // game and on the server; the couple's baby follows: named, shuffled, born for premium.
        [Fact]
        public void TheLoveSpellMakesTheTwoSinglesACoupleInTheEmptyHut()
        {
            var input = _game.Get<IInputManager>();
            var hut = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities()
                .First(e => e.HasModule<BuildingDataProvider>() && e.GetModule<BuildingDataProvider>().Data.id == "b_hut_1");
            var empty = Acts.Popups(_game, () => input.InjectEntitySelected(hut), p => p.PopupType == typeof(StandardNotification)).Single();
            Assert.Equal(Loca.Get("hut_empty_title"), ((StandardNotificationData)empty.Data).Title);
            Acts.Press(_game, empty);
            _game.RunUntil(() => !PopupManager.Instance.HasOpenPopup());

            var widget = UnityEngine.Object.FindObjectOfType<EnergyWidget>();
            widget.ChangeToLove();
            input.InjectEntitySelected(Employee("emp_1").Owner);
            input.InjectEntitySelected(Employee("emp_2").Owner);
            var partners = Acts.Popups(_game, () => input.InjectEntitySelected(hut), p => p.PopupType == typeof(EmployeePartnerNotification)).Single();
            _game.RunUntil(() => ServerCouple()?.Count == 2);
            Assert.Equal(new[] { "emp_1", "emp_2" }, ServerCouple().Select(id => (string)id));
            Assert.Equal(new[] { "emp_1", "emp_2" }, hut.GetModule<BuildingDataProvider>().Data.FamilyInfo.Couple.Select(id => (string)id));
            Assert.Equal("b_hut_1", (string)Employee("emp_2").Data.LivingPlaceId);
            Acts.Press(_game, partners);
            widget.ChangeSpell(SpellType.Default);

            // The next simulation step brings the couple's baby (the server's baby_info) and the hut's naming popup:
            // its shuffle, bought, draws another name, its OK names the baby on the server; the speed-up bought in
            // the hut's in-game info has the baby born, in the game and on the server.
            var family = hut.GetModule<BuildingDataProvider>().Data.FamilyInfo;
            BuildMoreTests.GivePremium(_game, 4);
            int premium = _game.Server.State.ProductCount(GameState.PremiumProduct);
            var naming = Acts.Popups(_game, _game.PlayOneSimulationStep, p => p.PopupType == typeof(BirthBabyNotification)).Single();
            Assert.True(family.BabyCompletionTime.GetRemainingSeconds() > 0);
            string name = family.BabyNameId;
            var shuffle = Acts.Popups(_game, () => Acts.Press(_game, naming), p => p.Sender is ShuffleNameRequest).Single();
            naming = Acts.Popups(_game, () => Acts.Press(_game, shuffle), p => p.PopupType == typeof(BirthBabyNotification)).Single();
            Assert.NotEqual(name, family.BabyNameId);
            name = family.BabyNameId;
            Acts.Press(_game, naming, 1);
            _game.RunUntil(() => (string)ServerFamily()["baby_name_id"] == name);

            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(LivingPlaceIngameInfo), hut));
            var grow = Acts.Popups(_game, UnityEngine.Object.FindObjectsOfType<LivingPlaceIngameInfo>().First(i => i.Building.Owner == hut).OnGrowWonder, p => p.Sender is FinishBabyBirthRequest).Single();
            Acts.Press(_game, grow);
            _game.RunUntil(() => ServerFamily()["Employees"].AsArray().Count == 3);
            var baby = Employee((string)ServerFamily()["Employees"][2]);
            Assert.Equal(name, baby.Data.EmployeeNameId);
            Assert.Equal(name, (string)ServerEmployee(baby)["name"]);
            Assert.Equal(new[] { "emp_1", "emp_2" }, ServerEmployee(baby)["parents"].AsArray().Select(id => (string)id));
            Assert.Null(family.BabyCompletionTime);
            Assert.Null(ServerFamily()["baby_completion_time"]);
            Assert.Equal(premium - 4, _game.Server.State.ProductCount(GameState.PremiumProduct));
            Acts.CloseAllPopups(_game);
        }

        // Jobs 29 and 24: an employee (a newcomer, so the park's others stay) grown into the last life phase gets
        // its new looks with the next simulation step, in the popup and on the server. Its life span over, it is
        // mourned with the next step; the death popup's OK removes it in the game and the server drops it.
        [Fact]
        public void AnEmployeeAgesAndWhoseLifeEndedIsMournedAndRemovedOnBothSides()
        {
            var manager = _game.Get<IEmployeeManager>();
            var employee = NewEmployee();
            employee.Data.Age = LifePhase.GetStartAge(LifePhase.ELDER);
            ServerEmployee(employee)["age"] = (long)employee.Data.Age;
            var aged = Acts.Popups(_game, _game.PlayOneSimulationStep, p => p.PopupType == typeof(LifePhaseChangedNotification)).Single();
            Acts.Press(_game, aged);
            _game.RunUntil(() => (string)ServerEmployee(employee)["parts"][0] == "head_02");
            Assert.Equal(ServerEmployee(employee)["parts"].AsArray().Select(p => (string)p), employee.Data.Parts);

            employee.Data.Age = employee.Data.LifeSpan;
            ServerEmployee(employee)["age"] = (long)ServerEmployee(employee)["life_span"];

            var popup = Acts.Popups(_game, _game.PlayOneSimulationStep, p => p.PopupType == typeof(EmployeeDeathNotification)).First();
            Acts.Press(_game, popup);

            Assert.DoesNotContain(manager.GetEmployees(), e => e.Id == employee.Id);
            _game.RunUntil(() => Employees().All(e => (string)e["_id"] != employee.Id));
            Acts.CloseAllPopups(_game);
        }

        // An outsider (one that came in job 22, else one that comes now) for a test that must not touch the park's own
        // employees.
        private EmployeeDataProvider NewEmployee()
        {
            int onServer = Employees().Count;
            var outsider = Employees().Skip(4).LastOrDefault(e => e["parents"] == null); // not a baby born in the park
            if (outsider != null)
            {
                return Employee((string)outsider["_id"]);
            }
            _game.Get<IInstanceManager>().Own.ParkManager.ParkData.MaySpawnExternalStoniesCounter++;
            Acts.Popups(_game, () => _game.RunUntil(() => Employees().Count == onServer + 1), p => p.PopupType == typeof(NewEmployeeNotification));
            Acts.CloseAllPopups(_game);
            return Employee((string)Employees().Last()["_id"]);
        }

        private System.Text.Json.Nodes.JsonArray ServerCouple()
        {
            return ServerFamily()?["Couple"]?.AsArray();
        }

        private System.Text.Json.Nodes.JsonNode ServerFamily()
        {
            return _game.Server.State.Park["buildings"].AsArray().First(b => (string)b["_id"] == "b_hut_1")["family_info"];
        }

        private EmployeeDataProvider Employee(string id)
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => e.Id == id);
        }

        private System.Text.Json.Nodes.JsonNode ServerEmployee(EmployeeDataProvider employee)
        {
            return Employees().First(e => (string)e["_id"] == employee.Id);
        }

        private System.Text.Json.Nodes.JsonArray Employees()
        {
            return _game.Server.State.Park["employees"].AsArray();
        }

    }
}

/*
 * Plays a repair workshop's whole cycle through its window and its in-game info on the shared
 * running game. The axe is dragged into a free slot, planned, started, given an idle employee,
 * cancelled and dragged back out. After each step the test runs the game until the server's repair
 * slot shows the change, then checks the game's side. The axe count must end where it began, on
 * both sides.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Repair;
using GalsaNia.Quatatia.Modules.Repair.UI;
using GalsaNia.Quatatia.Park;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class EmployeeMoreTests
    {
        private readonly StartedGame _game;

        public EmployeeMoreTests(StartedGame game)
        {
            _game = game;
        }

        // A tap on the idle repair workshop opens its window; the axe dragged onto its slot is planned with the
        // window's start button, started from the workshop's in-game info, an idle employee sent there, and cancelled
        // from the info; the server keeps the slot's axe and plan, starts it, and drops the plan and frees the worker on the cancel.
        [Fact]
        public void AnAxeIsPlannedStartedAndCancelledAtTheRepairWorkshop()
        {
            // The workshop is found by its building instance id, b_repair_1, which ServerSlot
            // reads as well.
            var workshop = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities()
                .First(e => e.HasModule<BuildingDataProvider>() && e.GetModule<BuildingDataProvider>().Data.id == "b_repair_1");
            _game.Get<IInputManager>().InjectEntitySelected(workshop);
            // The window may not exist yet, hence the null-conditional; the test waits until it is
            // active.
            _game.RunUntil(() => Object.FindObjectOfType<RepairWindow>()?.gameObject.activeInHierarchy == true);
            var window = Object.FindObjectOfType<RepairWindow>();
            // Axes before the job; the drag out at the end must restore this count.
            int axes = _game.Server.State.ProductCount("product_axe");

            // The first slot that exists and is not locked.
            var free = window.EquipmentSlotsListConfig.LayoutGroup.GetComponentsInChildren<EquipmentSlotViewModel>().First(s => s.Slot != null && !s.Slot.Locked);
            GoodsTests.Drag(GoodsTests.Tile(_game, "product_axe", WarehouseWidget.Instance.ToggleTools), free.GetComponent<DropOnRepairSlotHandler>());
            // The slot's Equipment is null while empty, so the null-conditional keeps the check
            // false until the axe lands.
            _game.RunUntil(() => (string)ServerSlot()["equipment_slots"][0]["Equipment"]?["equipment_id"] == "product_axe");
            window.PlanRepairing();
            _game.RunUntil(() => (bool)ServerSlot()["Planned"]);

            var info = Object.FindObjectOfType<RepairIngameInfo>();
            info.StartRepairing();
            _game.RunUntil(() => (bool)ServerSlot()["Started"]);
            Assert.True(workshop.GetModule<RepairEntityModule>().RepairSlot.Started);
            // An unassigned employee that every assignment validator on it accepts for the
            // workshop's working place.
            var employee = _game.Module<EmployeeDataProvider>(e => !e.IsAssigned
                && e.Owner.GetModules<IEmployeeAssignmentValidator>().All(v => v.MayAssignTo(workshop.GetModule<WorkingPlaceAssignmentModule>()) == HasJobResultType.Accept));
            var onServer = _game.Server.State.Park["employees"].AsArray().Single(e => (string)e["_id"] == employee.Id);
            _game.Get<IInputManager>().InjectEntitySelected(employee.Owner);
            _game.Get<IInputManager>().InjectEntitySelected(workshop);
            // Tapping the employee and then the workshop assigns it; the server links the employee
            // to the repair slot's id.
            _game.RunUntil(() => (string)onServer["working_place_id"] == (string)ServerSlot()["_id"]);
            var popup = Acts.Popups(_game, info.CancelRepairing).Single();
            Acts.Press(_game, popup);
            // Once the cancel popup is pressed, the server clears Started, Planned and the
            // employee's working place.
            _game.RunUntil(() => !(bool)ServerSlot()["Started"] && !(bool)ServerSlot()["Planned"]);
            Assert.Null(onServer["working_place_id"]);
            Assert.False(employee.IsAssigned);

            // The player taps the idle workshop again and drags the axe from its slot back to the warehouse.
            _game.Get<IInputManager>().InjectEntitySelected(workshop);
            _game.RunUntil(() => window.gameObject.activeInHierarchy);
            // The slot that now holds equipment, dragged onto the warehouse widget's drop handler.
            var slot = window.EquipmentSlotsListConfig.LayoutGroup.GetComponentsInChildren<EquipmentSlotViewModel>().First(s => s.Slot?.Equipment != null);
            GoodsTests.Drag(slot, WarehouseWidget.Instance.GetComponent<DropEquipmentSlotHandler>());
            _game.RunUntil(() => ServerSlot()["equipment_slots"][0]["Equipment"] == null);
            Assert.Equal(axes, _game.Server.State.ProductCount("product_axe"));
            Assert.Equal(axes, _game.Get<IProductManager>().GetProductCount("product_axe"));
            window.OnCloseClicked();
        }

        /// <summary>
        /// The first repair slot of b_repair_1 in the server's park, read fresh on every call.
        /// </summary>
        private System.Text.Json.Nodes.JsonNode ServerSlot()
        {
            return _game.Server.State.Park["buildings"].AsArray().First(b => (string)b["_id"] == "b_repair_1")["repair_slots"][0];
        }
    }
}

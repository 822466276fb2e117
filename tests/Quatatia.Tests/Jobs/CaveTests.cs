using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.Scripts;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using Quatatia.Modules.Boost;
using Assets.Quatatia.Modules.Container.ui;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using Quatatia.Modules.Container;
using Quatatia.Modules.Container.commands;
using Quatatia.Modules.Container.ui;
using Quatatia.Modules.CavePaintings.Commands;
using Quatatia.Modules.CavePaintings.UI;
using UnityEngine;
using Quatatia.Player;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class CaveTests
    {
        private readonly StartedGame _game;

        public CaveTests(StartedGame game)
        {
            _game = game;
        }

        // A boost reward (as paintings and events grant them) shortens the work at its kind
        // of working place: a boost of 0.2 leaves 0.8 of the time to an employee sent to a supplier.
        [Fact]
        public void ABoostRewardSpeedsUpItsKindOfWorkingPlace()
        {
            var boosts = _game.Get<IBoostManager>();
            float before = boosts.GetBoostForWorkingPlace(WorkingPlaceType.MATERIAL_SUPPLIER);
            var boost = new VOReward { Type = RewardType.Boost, Params = new Dictionary<string, string> { { "boost_type", "material_supplier" }, { "factor", "0.2" } } };
            _game.Get<IRewardManager>().GrantRewards(new List<VOReward> { boost });
            Assert.Equal(before * 0.8f, boosts.GetBoostForWorkingPlace(WorkingPlaceType.MATERIAL_SUPPLIER), 4);
            Assert.Equal(1f, boosts.GetBoostForWorkingPlace(WorkingPlaceType.FIELD));

            var own = _game.Get<IInstanceManager>().Own;
            var employee = own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => !e.IsAssigned);
            var supplier = own.EntityManager.GetEntities().Select(e => e.GetModule<MaterialSupplierDataProvider>())
                .First(m => m != null && m.Data.quarries_left > 0 && m.Owner.GetModule<WorkingPlaceAssignmentModule>().CouldAccept(employee) == HasJobResultType.Accept);
            var place = supplier.Owner.GetModule<WorkingPlaceAssignmentModule>();
            place.Assign(employee);
            float boosted = supplier.Template.QuarryDuration * supplier.Data.quarries_left * before * 0.8f / supplier.WorkingPlaceData.WorkBonus;
            Assert.InRange(supplier.WorkingPlaceData.CompletionTime.GetRemainingSeconds(), boosted - 1, boosted + 1);

            _game.RunUntil(() => Employee(employee)["working_place_id"] != null);
            new UnassignEmployeeCommand(place, employee).Execute();
            _game.RunUntil(() => Employee(employee)["working_place_id"] == null);
        }

        // The cave's window lists the chamber the start created on the server; in the deco storage the
        // player buys a slot for premium: the chamber has one more slot in the game and on the server.
        [Fact]
        public void TheCaveShowsItsChambersAndADecoSlotIsBought()
        {
            var server = _game.Server.State;
            _game.RunUntil(() => Chambers().Any(c => (string)c["chamber_id"] == "chamber_highscores"));
            int premium = server.ProductCount("product_currency_premium"), slots = (int)Chamber("chamber_deco")["deco_slots_max"];

            var window = CaveMoreTests.OpenChamber<DecoStorageChamberWindow>(_game, "chamber_deco");
            Acts.Press(_game, Acts.Popups(_game, window.BuyDecoSlot, p => p.Sender is BuyContainerChamberSlotRequest).Single());
            _game.RunUntil(() => (int)Chamber("chamber_deco")["deco_slots_max"] == slots + 1);
            Assert.Equal(slots + 1, ((VODecoStorageChamber)Cave().Owner.GetModule<DecoStorageChamberModule>().Data).MaxSlots);
            Assert.Equal(premium - 5, server.ProductCount("product_currency_premium"));
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(DecoStorageChamberWindow), NavigateAction.Close));
        }

        // The stored decoration's tile collects its due reward: the wood reaches the warehouse and the
        // decoration's use counts, in the game and on the server; then the player deletes it from its popup. The
        // park's decoration of its kind goes into the cave from its in-game info and back from its tile's popup,
        // placed where it stood, in the game and on the server.
        [Fact]
        public void AStoredDecorationsRewardIsCollectedFromItsTileAndADecorationMovesThroughTheCave()
        {
            var server = _game.Server.State;
            int wood = server.ProductCount("product_wood");
            int ownWood = _game.Get<IProductManager>().GetProductCount("product_wood");
            var window = CaveMoreTests.OpenChamber<DecoStorageChamberWindow>(_game, "chamber_deco");

            window.OnDecoClicked(Object.FindObjectsOfType<ChamberDecoViewModel>().Single(t => t.Data != null && t.Data.Count > 0));
            _game.RunUntil(() => server.ProductCount("product_wood") == wood + 2);
            Assert.Equal(ownWood + 2, _game.Get<IProductManager>().GetProductCount("product_wood"));
            Assert.Equal(1, (int)Chamber("chamber_deco")["decorations"][0]["times_used"]);
            Assert.Equal(1, ((VODecoStorageChamber)Cave().Owner.GetModule<DecoStorageChamberModule>().Data).Decorations.Single().times_used);

            // Not due any more, its tile opens its popup, whose remove button asks before the decoration goes.
            Acts.Popups(_game, () => window.OnDecoClicked(Object.FindObjectsOfType<ChamberDecoViewModel>().Single(t => t.Data != null && t.Data.Count > 0)), p => p.PopupType == typeof(ChamberDecoNotification));
            _game.RunUntil(() => Object.FindObjectOfType<ChamberDecoNotification>() != null);
            Acts.Press(_game, Acts.Popups(_game, Object.FindObjectOfType<ChamberDecoNotification>().OnRemoveClicked, p => p.Sender is DecoStorageChamberModule).Single());
            _game.RunUntil(() => Chamber("chamber_deco")["decorations"].AsArray().Count == 0);
            Assert.Empty(((VODecoStorageChamber)Cave().Owner.GetModule<DecoStorageChamberModule>().Data).Decorations);
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(DecoStorageChamberWindow), NavigateAction.Close));

            // The park's charging totem (a tap on a due one would collect it) shows its in-game info on a tap.
            const string id = "deco_4";
            var deco = _game.Module<DecorationDataProvider>(d => d.Id == id);
            var cell = deco.Owner.Spatial.Cell;
            _game.Get<IInputManager>().InjectEntitySelected(deco.Owner);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(DecorationIngameInfo), deco.Owner));
            var info = Object.FindObjectsOfType<DecorationIngameInfo>().Single(i => i.Entity == deco.Owner);
            Acts.Press(_game, Acts.Popups(_game, info.MoveDecoToCave, p => p.Sender == info).Single());
            _game.RunUntil(() => Chamber("chamber_deco")["decorations"].AsArray().Any(d => (string)d["_id"] == id));
            Assert.DoesNotContain(server.Park["decoration"].AsArray(), d => (string)d["_id"] == id);
            Assert.Null(_game.Module<DecorationDataProvider>(d => d.Id == id));
            Assert.False(IngameInfoManager.Instance.IsIngameInfoVisible(typeof(DecorationIngameInfo), deco.Owner));

            window = CaveMoreTests.OpenChamber<DecoStorageChamberWindow>(_game, "chamber_deco");
            Acts.Popups(_game, () => window.OnDecoClicked(Object.FindObjectsOfType<ChamberDecoViewModel>().Single(t => t.Data != null && t.Data.Count > 0)), p => p.PopupType == typeof(ChamberDecoNotification));
            _game.RunUntil(() => Object.FindObjectOfType<ChamberDecoNotification>() != null);
            Object.FindObjectOfType<ChamberDecoNotification>().OnMoveToParkClicked();
            _game.Get<IInputManager>().InjectCurrentCell(cell);
            Host.Click(Object.FindObjectOfType<PlacementButtonProvider>().Confirm);
            _game.RunUntil(() => server.Park["decoration"].AsArray().Any(d => (string)d["_id"] == id && (int)d["cell_x"] == cell.X && (int)d["cell_y"] == cell.Y));
            Assert.Empty(Chamber("chamber_deco")["decorations"].AsArray());
            Assert.Equal(cell, _game.Module<DecorationDataProvider>(d => d.Id == id).Owner.Spatial.Cell);
        }

        // In the paintings chamber the player buys a missing part of the painting for premium: the part is
        // added in the window and on the server; a received box's part is recycled from its popup.
        [Fact]
        public void APaintingPartIsBoughtInThePaintingsChamber()
        {
            var server = _game.Server.State;
            int premium = server.ProductCount("product_currency_premium");
            // A painting box received as a reward waits in the chamber.
            _game.Get<IRewardManager>().GrantRewards(new List<VOReward> { new VOReward { Type = RewardType.PaintingBox, Params = new Dictionary<string, string> { { "painting_box_id", "product_box_hunt" }, { "amount", "1" } } } });
            _game.RunUntil(() => Chamber("chamber_paintings")["boxes"].AsArray().Count == 1);
            var window = CaveMoreTests.OpenChamber<PaintingsChamberWindow>(_game, "chamber_paintings");
            System.Func<PaintingPartViewModel> part = () => Object.FindObjectsOfType<PaintingPartViewModel>().First(p => p.Data != null && p.Data.PartId == "part_hunt_2");

            Acts.Press(_game, Acts.Popups(_game, part().OnBuyPart, p => p.Sender is BuyPaintingPartRequest).Single());
            _game.RunUntil(() => Chamber("chamber_paintings")["paintings"][0]["parts_collected"].AsArray().Any(p => (string)p == "part_hunt_2"));
            Assert.Equal(premium - 5, server.ProductCount("product_currency_premium"));
            Assert.True(part().Data.AlreadyAdded);

            // The box received shows in the warehouse; its tile's popup recycles its part.
            _game.RunUntil(() => Object.FindObjectsOfType<PaintingBoxViewModel>().Any(b => b.Data != null));
            var box = Object.FindObjectsOfType<PaintingBoxViewModel>().First(b => b.Data != null);
            Acts.Popups(_game, () => Object.FindObjectOfType<BoxesWarehouseViewModel>().OnPaintingBoxClicked(box.gameObject), p => p.PopupType == typeof(PaintingPartNotification));
            _game.RunUntil(() => Object.FindObjectOfType<PaintingPartNotification>() != null);
            Object.FindObjectOfType<PaintingPartNotification>().OnRecyclePaintingPart();
            _game.RunUntil(() => Chamber("chamber_paintings")["boxes"].AsArray().Count == 0);
            window.OnBackButtonClicked();
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(ContainerWindow), NavigateAction.Close));
        }

        private ContainerModule Cave()
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<ContainerModule>()).First(c => c != null);
        }

        private System.Text.Json.Nodes.JsonArray Chambers()
        {
            return _game.Server.State.Park["containers"][0]["chambers"].AsArray();
        }

        private System.Text.Json.Nodes.JsonNode Chamber(string id)
        {
            return Chambers().First(c => (string)c["chamber_id"] == id);
        }

        private System.Text.Json.Nodes.JsonNode Employee(EmployeeDataProvider employee)
        {
            return _game.Server.State.Park["employees"].AsArray().First(e => (string)e["_id"] == employee.Id);
        }
    }
}

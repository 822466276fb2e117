using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.EventBuildings;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using Alvario.Stonies.Modules.Equipment;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class AnimalTests
    {
        private readonly StartedGame _game;

        public AnimalTests(StartedGame game)
        {
            _game = game;
        }

        private GameEntity Entity<T>()
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().First(e => e.HasModule<T>());
        }

        // Once the event building's sparkle shows its reward is due, the player taps the building: the
        // berries reach the warehouse in the game and on the server, which draws the next reward and charge time.
        [Fact]
        public void ADueEventBuildingRewardIsCollectedByATap()
        {
            var server = _game.Server.State;
            var building = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Single(e => e.HasModule<BuildingDataProvider>() && e.GetModule<BuildingDataProvider>().Id == "b_event_1");
            int berries = server.ProductCount("product_berries"), ownBerries = _game.Get<IProductManager>().GetProductCount("product_berries");
            _game.RunUntil(() => ((MeshRenderModule)building.Renderer).PrefabInstance.GetComponentInChildren<UnityEngine.ParticleSystem>() != null);

            _game.Get<IInputManager>().InjectEntitySelected(building);
            _game.RunUntil(() => server.ProductCount("product_berries") == berries + 3);
            Assert.Equal(ownBerries + 3, _game.Get<IProductManager>().GetProductCount("product_berries"));
            var slot = server.Park["buildings"].AsArray().Single(b => (string)b["_id"] == "b_event_1")["event_building_data"];
            Assert.Equal("product_fruit", (string)slot["next_rewards"][0]["params"]["product_id"]);
            Assert.False(building.GetModule<EventBuildingModule>().Collectable);

            // Once the next reward's charge time has passed, its sparkle shows again and the next tap collects it.
            var data = building.GetModule<BuildingDataProvider>().Data.EventBuildingSlot;
            int fruit = server.ProductCount("product_fruit"), ownFruit = _game.Get<IProductManager>().GetProductCount("product_fruit");
            _game.RunUntil(() => data.next_rewards[0].Params["product_id"] == "product_fruit");
            data.next_charge_time = EpochTime.FromDelta(-1);
            _game.RunUntil(() => ((MeshRenderModule)building.Renderer).PrefabInstance.GetComponentInChildren<UnityEngine.ParticleSystem>(true).gameObject.activeSelf);
            _game.Get<IInputManager>().InjectEntitySelected(building);
            _game.RunUntil(() => server.ProductCount("product_fruit") == fruit + 2);
            Assert.Equal(ownFruit + 2, _game.Get<IProductManager>().GetProductCount("product_fruit"));
        }

        // Once the pet's sparkle shows its reward is due, the player taps it: the berries reach the warehouse
        // in the game and on the server; the next tap shows the pet's info.
        [Fact]
        public void APetsRewardIsCollectedThroughItsSparkleAndTheNextTapShowsItsInfo()
        {
            var server = _game.Server.State;
            var pet = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Single(e => e.HasModule<PetsDataProvider>() && e.GetModule<PetsDataProvider>().Data.id.Value == "pets_1");
            int berries = server.ProductCount("product_berries"), ownBerries = _game.Get<IProductManager>().GetProductCount("product_berries");
            _game.RunUntil(() => ((MeshRenderModule)pet.Renderer).PrefabInstance.GetComponentInChildren<UnityEngine.ParticleSystem>() != null);

            _game.Get<IInputManager>().InjectEntitySelected(pet);
            _game.RunUntil(() => server.ProductCount("product_berries") == berries + 2);
            Assert.Equal(ownBerries + 2, _game.Get<IProductManager>().GetProductCount("product_berries"));
            _game.Get<IInputManager>().InjectEntitySelected(pet);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PetsIngameInfo>() != null);
        }

        // Once the hungry animal's collect time has passed, its finish pin shows; the player taps it and the
        // animal's products reach the warehouse in the game and on the server.
        [Fact]
        public void AnAnimalsProductsAreCollectedFromItsFinishPin()
        {
            var server = _game.Server.State;
            var animal = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<AnimalDataProvider>()).First(a => a != null && a.Id == "animal_2");
            int fur = server.ProductCount("product_fur"), ownFur = _game.Get<IProductManager>().GetProductCount("product_fur");
            animal.Data.CurrentJob = AnimalJob.Collect;
            animal.Data.HungerValue = 0;
            animal.Data.CompletionTime = EpochTime.FromDelta(-1);
            System.Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == animal.Owner.GetModule<PinModule>() && p.PinType.StartsWith("icon_finish"));
            _game.RunUntil(() => pin() != null);

            pin().OnClick();
            _game.RunUntil(() => server.ProductCount("product_fur") == fur + 2);
            Assert.Equal(ownFur + 2, _game.Get<IProductManager>().GetProductCount("product_fur"));
            Assert.Null(animal.Data.CompletionTime);
        }

        // Once the wild animal's tame time has passed, the player taps its finish pin: it is tamed and the
        // enclosure assignment starts; the tap on the enclosure puts it in, in the game and on the server.
        [Fact]
        public void AWildAnimalIsTamedFromItsFinishPinAndPutInTheEnclosure()
        {
            var server = _game.Server.State;
            var animal = _game.Module<AnimalDataProvider>(a => a.Id == "animal_1");
            var enclosure = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().First(e => e.HasModule<EnclosureDataProvider>());
            animal.Data.CurrentJob = AnimalJob.Tame;
            animal.Data.CompletionTime = EpochTime.FromDelta(-1);
            System.Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == animal.Owner.GetModule<PinModule>() && p.PinType.StartsWith("icon_finish"));
            _game.RunUntil(() => pin() != null);

            pin().OnClick();
            _game.Get<IInputManager>().InjectEntitySelected(enclosure);
            _game.RunUntil(() => (server.Park["enclosures"][0]["animals"] as System.Text.Json.Nodes.JsonArray ?? new System.Text.Json.Nodes.JsonArray()).Any(a => (string)a["_id"] == "animal_1" && (bool)a["in_enclosure"]));
            Assert.True(animal.Data.InEnclosure);
        }

        // The player taps the hunter (who carries a spear), then the wild deer: the hunter walks there and
        // kills it, in the game and on the server. Tapped again, then the dead deer, the hunter loots it; the loot is
        // sped up for premium from the deer's in-game info and its finish pin brings the meat to the warehouse.
        [Fact]
        public void AHunterSentToADeerKillsAndLootsIt()
        {
            var server = _game.Server.State;
            var input = _game.Get<IInputManager>();
            var deer = _game.Module<AnimalDataProvider>(a => a.Id == "animal_3");
            var hunter = _game.Module<EmployeeDataProvider>(e => e.Id == "emp_3");
            var onServer = server.Park["animals"].AsArray().Single(a => (string)a["_id"] == "animal_3");
            input.InjectEntitySelected(hunter.Owner);
            input.InjectEntitySelected(deer.Owner);
            _game.RunUntil(() => !(bool)onServer["Alive"], 1f); // with blank art the kill comes from the hunt's 120 s fallback
            Assert.False(deer.Alive);
            Assert.Equal(new[] { "product_meat", "product_fur" }, deer.Data.Loot);

            int meat = server.ProductCount("product_meat"), ownMeat = _game.Get<IProductManager>().GetProductCount("product_meat");
            input.InjectEntitySelected(hunter.Owner);
            input.InjectEntitySelected(deer.Owner);
            Acts.TakeTheFreeWorkingOption();
            _game.RunUntil(() => hunter.IsAssigned);
            BuildMoreTests.GivePremium(_game, 10);
            int premium = server.ProductCount(Quatatia.Server.GameState.PremiumProduct);
            input.InjectEntitySelected(deer.Owner);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(AccelerateIngameInfo), deer.Owner));
            Acts.Press(_game, Acts.Popups(_game, UnityEngine.Object.FindObjectOfType<AccelerateIngameInfo>().Accelerate, p => p.Sender is AccelerateLootRequest).Single());
            System.Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == deer.Owner.GetModule<PinModule>() && p.PinType == "icon_finish");
            _game.RunUntil(() => pin() != null);

            pin().OnClick();
            _game.RunUntil(() => server.ProductCount("product_meat") == meat + 2);
            Assert.Equal(ownMeat + 2, _game.Get<IProductManager>().GetProductCount("product_meat"));
            Assert.True(server.ProductCount(Quatatia.Server.GameState.PremiumProduct) < premium);
            Assert.Null(onServer["Loot"]);
            Assert.Null(deer.Data.Loot);
            Assert.False(hunter.IsAssigned);
        }

        // The player taps the employee who carries hay (animal food), then the hungry mammoth in the
        // enclosure: the employee feeds it; sped up for premium, its finish pin brings the fur to the warehouse in the
        // game and on the server, and the hay wears by the feeding's units (not by the time worked). The hay,
        // worn out by this feeding, is offered for repair; the player's yes and confirm make it whole for premium.
        [Fact]
        public void AHungryAnimalIsFedWithTheAnimalFoodAnEmployeeCarries()
        {
            var server = _game.Server.State;
            var input = _game.Get<IInputManager>();
            var animal = _game.Module<AnimalDataProvider>(a => a.Id == "animal_2");
            var feeder = _game.Module<EmployeeDataProvider>(e => e.Id == "emp_3");
            var hay = feeder.Data.Inventory.Slots.Single(s => s.Equipment != null && s.Equipment.EquipmentId == "product_hay").Equipment;
            var onServer = server.Park["employees"].AsArray().Single(e => (string)e["_id"] == "emp_3")["inventory"]["Slots"].AsArray().Single(s => (string)s["_id"] == "emp_3_slot_3")["Equipment"];
            hay.Durability = 1; // worn by earlier feedings, on both sides
            onServer["Durability"] = 1;
            int fur = server.ProductCount("product_fur"), ownFur = _game.Get<IProductManager>().GetProductCount("product_fur");
            animal.Data.HungerValue = 0;
            input.InjectEntitySelected(feeder.Owner);
            input.InjectEntitySelected(animal.Owner);
            Acts.TakeTheFreeWorkingOption();
            _game.RunUntil(() => feeder.IsAssigned);
            BuildMoreTests.GivePremium(_game, 10);
            input.InjectEntitySelected(animal.Owner);
            _game.RunUntil(() => IngameInfoManager.Instance.IsIngameInfoVisible(typeof(AccelerateIngameInfo), animal.Owner));
            Acts.Press(_game, Acts.Popups(_game, UnityEngine.Object.FindObjectOfType<AccelerateIngameInfo>().Accelerate, p => p.Sender is AccelerateCollectRequest).Single());
            System.Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == animal.Owner.GetModule<PinModule>() && p.PinType == "icon_finish_3");
            _game.RunUntil(() => pin() != null);

            var repair = Acts.Popups(_game, pin().OnClick, p => p.PopupType == typeof(RepairEquipmentNotification)).Single();
            _game.RunUntil(() => server.ProductCount("product_fur") == fur + 2);
            Assert.Equal(ownFur + 2, _game.Get<IProductManager>().GetProductCount("product_fur"));
            Assert.False(feeder.IsAssigned);
            Assert.Equal(0, hay.Durability);
            Assert.Equal(0, (double)onServer["Durability"]);

            int premium = server.ProductCount(Quatatia.Server.GameState.PremiumProduct);
            Acts.Press(_game, Acts.Popups(_game, () => Acts.Press(_game, repair, 1), p => p.Sender is RepairEquipmentCommand).Single());
            _game.RunUntil(() => (double)onServer["Durability"] == 10);
            Assert.Equal(10, hay.Durability);
            Assert.Equal(premium - 1, server.ProductCount(Quatatia.Server.GameState.PremiumProduct));
        }
    }
}

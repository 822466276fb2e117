using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Info;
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
        private readonly StartedGame _game;

        public ProduceTests(StartedGame game)
        {
            _game = game;
            ProductionInfoPrefab();
        }

        // Job 14: the workshop's slot is planned (as the production window does on a choice), started and
        // cancelled; the server takes the sources and keeps the slot's plan until the cancel.
        [Fact]
        public void AProductionIsPlannedStartedAndCancelled()
        {
            var workshop = Entity<ProductionEntityModule>();
            var data = workshop.GetModule<BuildingDataProvider>();
            var slot = workshop.GetModule<ProductionEntityModule>().ProductionSlot;
            var manager = _game.Get<IProductionManager>();
            var conversion = manager.GetProductConversionsForBuilding(data.Data.building_id).Single();
            var server = _game.Server.State;
            int wood = server.ProductCount("product_wood"), stone = server.ProductCount("product_stone");

            new PlanProductionCommand(slot, conversion, data, 2).Execute();
            _game.RunUntil(() => (string)ServerSlot(data)["product_conversion_id"] == conversion.Id);
            // The player closes the slot's in-game info and starts from the production window.
            _game.Get<IMessageBus>().Publish(new HideIngameInfoMessage(this, typeof(ProductionIngameInfo), workshop, true));
            manager.StartProduction(slot, workshop);
            _game.RunUntil(() => server.ProductCount("product_wood") == wood - 4);
            Assert.Equal(stone - 2, server.ProductCount("product_stone"));
            Assert.Equal(wood - 4, _game.Get<IProductManager>().GetProductCount("product_wood"));

            manager.CancelProduction(slot, workshop, false);
            _game.RunUntil(() => ServerSlot(data)["product_conversion_id"] == null);
            Assert.False(slot.Started);
            Assert.Null(slot.ProductConversion);
        }

        // The production in-game info's prefab as the scene's asset holds it: its references set and its list of
        // goods laid out in a row of product tiles.
        private static void ProductionInfoPrefab()
        {
            var info = (ProductionIngameInfo)Resources.Load("Prefabs/UI/IngameInfos/" + nameof(ProductionIngameInfo), typeof(ProductionIngameInfo));
            if (info.ToProductsList == null)
            {
                Wire(info);
                info.ToProductsList.LayoutGroup = info.ToProductsList.gameObject.AddComponent<HorizontalLayoutGroup>();
                info.ToProductsList.Prefab = Wire(Resources.Load<ProductQuantity>("Prefabs/UI/" + nameof(ProductQuantity))).gameObject;
            }
        }

        // The host's wiring of a scene object's unset references with blank objects.
        private static T Wire<T>(T component) where T : Component
        {
            Host.Wire(component);
            return component;
        }


        private GameEntity Entity<T>()
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().First(e => e.HasModule<T>());
        }

        private System.Text.Json.Nodes.JsonNode ServerSlot(BuildingDataProvider building)
        {
            var buildings = _game.Server.State.Park["buildings"].AsArray();
            return buildings.First(b => (string)b["_id"] == building.Data.id)["production_slots"][0];
        }
    }
}

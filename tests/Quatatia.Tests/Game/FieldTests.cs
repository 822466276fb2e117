using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agriculture;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Game
{
    // A field of the own park as the field factory builds it, with the berry seed of the server's products, whose
    // seed data the agriculture manager reads: 2 seeds a planting, 600 s growth, 2 berries a seed, 10 experience.
    [Collection(StaticState.Name)]
    public class FieldTests
    {
        private const string Seed = "product_seed_berry";
        private const string Berries = "product_berries";

        private static GameServices Start(Action<JsonObject> moreData = null)
        {
            var game = new GameServices(withServer: true);
            Play.ForgetEarlierGames();
            var data = game.Server.State.Data;
            if (moreData != null)
            {
                moreData(data);
            }
            // The seed's own values sit in its "seed" block, which names neither the product nor the skin.
            Play.Add(data["products"]["products"],
                "{\"_id\":\"" + Seed + "\",\"categories\":[\"Seed\"],\"skin\":\"seed_berry\",\"product_value\":1,\"evolevel\":1," +
                "\"seed\":{\"growth_duration\":600,\"harvest_results\":[{\"product_id\":\"" + Berries + "\",\"Quantity\":2}]," +
                "\"activity_types\":[\"none\"],\"life_phases\":[2,3,4],\"skill_types\":[\"farming_crops\"]," +
                "\"durability_loss\":4,\"experience_gain\":10,\"needed_food\":0,\"completion_price\":6}}");
            Play.Add(data["user"]["warehouse"]["products"], "{\"product_id\":\"" + Seed + "\",\"count\":5}");

            game.LoadManifest("<manifest><gameobjects>" +
                "<gameobject id=\"field_small\" type=\"field\"><occupation><rect x=\"0\" y=\"0\" width=\"2\" height=\"2\"/></occupation></gameobject>" +
                "<gameobject id=\"male\" type=\"worker\"><occupation><rect x=\"0\" y=\"0\" width=\"1\" height=\"1\"/></occupation></gameobject>" +
                "</gameobjects><extensions><extension id=\"Level01\"><rect x=\"40\" y=\"60\" width=\"60\" height=\"60\"/></extension></extensions></manifest>");
            game.Get<IInitializableFactoryManager>().HandlePrototypes(game.Get<IJsonConverter>().DeserializeObject<GetGamePrototypesResponse>(
                "{\"animals\":[],\"decorations\":[],\"pets\":[],\"enclosures\":[],\"materialSuppliers\":[],\"constructions\":[],\"containers\":[],\"buildings\":[]," +
                "\"fields\":[{\"_id\":\"field_small\",\"needed_seed_amount\":2,\"max_workers\":2}]}"));
            game.Get<IExtensionManager>().SetPark(new VOPark { UnlockedExtensions = new List<string> { "Level01" } });
            game.Get<IInstanceManager>().Own.PathNetwork.Init();

            Play.Scene();
            game.Get<IAgricultureManager>();
            // As at the game's start, the boosts' manager is there before the user data it reads.
            game.Get<global::Quatatia.Modules.Boost.IBoostManager>();
            Play.Initialize(game, game.Get<IUserManager>(), game.Get<IProductManager>());
            return game;
        }

        private static FieldDataProvider PlaceField(GameServices game, VOField data)
        {
            data.id = "field_1";
            data.field_id = "field_small";
            data.cell_x = 50;
            data.cell_y = 70;
            return game.Get<IFactoryManager>().CreateEntityAndAdd(data).GetModule<FieldDataProvider>();
        }

        private static IUserProduct InWarehouse(GameServices game, string product)
        {
            return game.Get<IProductManager>().GetWarehouse().Products.Single(p => p.ProductId == product);
        }

        private static long Remaining(FieldDataProvider field)
        {
            return field.CompletionTime.GetRemainingSeconds();
        }

        [Fact]
        public void WorkersAndTheWorkingOptionSetTheGrowthTimeKeepingWorkAlreadyDone()
        {
            using (var game = Start())
            {
                // Option 1: twice the growth time for one and a half times the yield.
                var field = PlaceField(game, new VOField { CurrentSeed = Seed, WorkingOption = 1 });

                // One worker at normal speed starts the growth.
                field.UpdateWorkTime(1f);
                Assert.InRange(Remaining(field), 1198, 1200);
                // A second worker joins: what is left takes half the time; when it leaves again, twice.
                field.UpdateWorkTime(2f);
                Assert.InRange(Remaining(field), 598, 600);
                field.UpdateWorkTime(1f);
                Assert.InRange(Remaining(field), 1196, 1200);
                // Nobody works: the growth stops.
                field.UpdateWorkTime(0f);
                Assert.Null(field.CompletionTime);
                Assert.Equal(0f, field.WorkingPlaceData.WorkBonus);

                // Experience and tool wear follow the share of the work and the option's factor.
                Assert.Equal(15f, field.GetExperienceGain(1200f), 3);
                Assert.Equal(7.5f, field.GetExperienceGain(600f), 3);
                Assert.Equal(6f, field.GetDurabilityLoss(1200f), 3);
            }
        }

        [Fact]
        public void AGrownFieldIsHarvestedWithTheOptionsYieldWhenTheWarehouseHasRoom()
        {
            using (var game = Start())
            {
                var products = game.Get<IProductManager>();
                var popups = Play.Popups(game);
                var field = PlaceField(game, new VOField { CurrentSeed = Seed, WorkingOption = 1, CompletionTime = EpochTime.NOW() });
                field.UpdateSimulation();
                Assert.True(field.HasVisualState("level3"));
                var berriesBefore = products.GetProductCount(Berries);
                var serverBerriesBefore = game.Server.State.ProductCount(Berries);

                // A full warehouse (room for 5 of the 6 berries) keeps the crop on the field.
                var warehouse = products.GetWarehouse();
                var used = warehouse.Products.Where(p => !p.ProductTemplate.Categories.Contains(ProductCategory.IgnoreWarehouseSpace)).Sum(p => p.Count);
                products.DecreaseWarehouseSpace(warehouse.MaxSpace - used - 5);
                field.CommitPinAction(PinTemplate.PIN_FINISH);
                Assert.Equal(Seed, field.Data.CurrentSeed);
                Assert.Equal(berriesBefore, products.GetProductCount(Berries));
                Assert.Single(popups);

                // With room for them, 2 seeds x 2 berries x 1.5 come in, and the field is empty again.
                products.IncreaseWarehouseSpace(1);
                field.CommitPinAction(PinTemplate.PIN_FINISH);
                Assert.Equal(berriesBefore + 6, products.GetProductCount(Berries));
                Assert.Null(field.Data.CurrentSeed);
                Assert.Null(field.CompletionTime);
                Assert.True(field.Removable());

                Play.SendBatch(game);
                Assert.Equal(serverBerriesBefore + 6, game.Server.State.ProductCount(Berries));
            }
        }

        [Fact]
        public void AFarmerOfTheParkComesWithHisColoursAndSkillAndWorksTheFieldFasterByIt()
        {
            // The server's employees get the crops skill (a quarter a level), the first one at level 2.
            using (var game = Start(data =>
            {
                Play.Add(data["employee_prototypes"]["SkillInfos"], "{\"_id\":\"skill_crops\",\"skill_type\":\"farming_crops\",\"bonus_per_level\":0.25,\"max_level\":3}");
                data["park"]["employees"][0]["skills"] = JsonNode.Parse("[{\"skill_id\":\"skill_crops\",\"level\":2}]");
            }))
            {
                var employees = game.Get<IEmployeeManager>();
                Play.Initialize(game, employees);
                VOPark park = null;
                game.Get<ParkService>().getCompleteParkOfUser.Call(response => park = response.park, error => { }, "user_1");
                Play.RunUntil(game, () => park != null);

                // The employee as the server holds it: its colours, and its skill on the manager's template.
                var farmer = park.Employees.Single(e => e.Id == "emp_1");
                Assert.Equal(new[] { 0.4f, 0.25f, 0.1f }, farmer.Colors.HairRGB);
                Assert.Equal(new[] { 0.8f, 0.8f, 0.2f }, farmer.Colors.AccessoryRGB);
                var skill = Assert.Single(farmer.Skills);
                Assert.Same(employees.GetSkillTemplate("skill_crops"), skill.Template);
                Assert.Equal(2, skill.Level);
                Assert.Empty(park.Employees.Single(e => e.Id == "emp_2").Skills);

                // As the park spawns it: the figure wears the server's colours.
                var own = game.Get<IInstanceManager>().Own;
                var worker = ((StoniesFactoryManager)game.Get<IFactoryManager>()).GetWorkerFactory().CreateEntity("male", own.PathNetwork, farmer);
                own.EntityManager.AddEntity(worker);
                Assert.Equal(new Color(0.9f, 0.75f, 0.6f), worker.GetModule<ColorSchemeModule>().SkinColor);

                // At the field his skill counts: he works half again as fast.
                var field = PlaceField(game, new VOField { CurrentSeed = Seed });
                worker.GetModule<EmployeeDataProvider>().Assign(field.Owner.GetModule<WorkingPlaceAssignmentModule>());
                Assert.True(farmer.IsWorking);
                Assert.Equal(1.5f, farmer.GetWorkBonus(), 3);
                Assert.InRange(Remaining(field), 398, 400);

                // Harvested, the field lets him go.
                field.Data.CompletionTime = EpochTime.NOW();
                field.CommitPinAction(PinTemplate.PIN_FINISH);
                Assert.Null(field.Data.CurrentSeed);
                Assert.False(farmer.IsWorking);
                Assert.Equal(1f, farmer.GetWorkBonus(), 3);
            }
        }

        [Fact]
        public void ASeedIsPlantedFromTheWarehouseAndACancelledOneGivesNothingBack()
        {
            using (var game = Start())
            {
                var products = game.Get<IProductManager>();
                var bus = game.Get<IMessageBus>();
                var popups = Play.Popups(game);
                var refusals = new List<ShowScrollingMessageMessage>();
                bus.Subscribe<ShowScrollingMessageMessage>(refusals.Add);
                var field = PlaceField(game, new VOField());

                // Wood is no seed: dropping it does nothing.
                field.HandleDrop(InWarehouse(game, "product_wood"));
                Assert.Null(field.Data.CurrentSeed);

                // Dropped seeds: the planting's two leave the warehouse; the growth waits for a worker.
                field.HandleDrop(InWarehouse(game, Seed));
                Assert.Equal(3, products.GetProductCount(Seed));
                Assert.Equal(Seed, field.Data.CurrentSeed);
                // The seed's product lends it its skin.
                Assert.Equal("Products/seed_berry", field.CurrentSeed.Skin);
                Assert.Null(field.CompletionTime);
                field.UpdateSimulation();
                Assert.True(field.HasVisualState("level1"));
                var added = game.Get<IBatchManager>().LazyBatch.Entries.Last().Data;
                Assert.Equal(new object[] { "addSeed", "field_1", Seed, 2 },
                    new[] { added["command_name"], added["instance_id"].ToString(), ((MongoId)added["product_id"]).Value, added["amount"] });

                // One seed a field: a second one is refused.
                field.HandleDrop(InWarehouse(game, Seed));
                Assert.Equal(3, products.GetProductCount(Seed));
                Assert.Single(refusals);

                // Cancelled after the player's yes: the field is empty, the seeds stay spent.
                field.Cancel();
                Play.Press(popups.Single());
                Assert.Null(field.Data.CurrentSeed);
                field.UpdateSimulation();
                Assert.True(field.HasVisualState("empty"));
                Assert.Equal(3, products.GetProductCount(Seed));
                Assert.Equal("cancelSeed", game.Get<IBatchManager>().LazyBatch.Entries.Last().Data["command_name"]);

                // Too few seeds for a planting: the player is offered to buy them, nothing is planted.
                products.RemoveProduct(products.GetTemplate(Seed), 2);
                field.HandleDrop(InWarehouse(game, Seed));
                Assert.Equal(2, popups.Count);
                Assert.Null(field.Data.CurrentSeed);
                Assert.Equal(1, products.GetProductCount(Seed));
            }
        }
    }
}

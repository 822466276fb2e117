using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.Payment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier.Commands;
using GalsaNia.Quatatia.Payment;
using Quatatia.Player;
using Quatatia.Server;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class BuildMoreTests
    {
        private readonly StartedGame _game;

        public BuildMoreTests(StartedGame game)
        {
            _game = game;
        }

        // Job 12: a placed decoration is sped up for premium (as its in-game info's finish button does) and its
        // reward collected: the reward the server drew at placement lands in the warehouse here and on the server.
        [Fact]
        public void ADecorationSpedUpForPremiumGivesItsReward()
        {
            var server = _game.Server.State;
            var deco = _game.Get<IFactoryManager>().CreateEntityAndAdd(new VODecoration { decoration_id = "deco_totem", cell_x = 60, cell_y = 100 });
            var provider = deco.GetModule<DecorationDataProvider>();
            provider.CreateEntityCommand().Execute();
            _game.RunUntil(() => provider.Data.next_rewards != null && provider.Data.next_rewards.Count == 1);
            int premium = server.ProductCount(GameState.PremiumProduct), wood = server.ProductCount("product_wood");
            int ownWood = _game.Get<IProductManager>().GetProductCount("product_wood");

            var payment = _game.Get<IPaymentManager>();
            payment.ExecuteRequest(new FinishDecoRewardRequest(provider.Data.GetAcceleratePrice(payment.GetBuyOption(FinishDecoRewardRequest.BUY_OPTION)), provider));
            _game.RunUntil(() => (long)ServerObject("decoration", provider.Id)["next_charge_time"] <= GameState.Now);
            Assert.Equal(premium - 1, server.ProductCount(GameState.PremiumProduct));
            // The tap collects only once the park's prefab shows the sparkle, and no park prefab exists here: the
            // command the tap runs is run instead.
            Assert.True(provider.Collectable);
            new CollectDecorationRewardCommand(provider).Execute();

            _game.RunUntil(() => server.ProductCount("product_wood") == wood + 2);
            Assert.Equal(ownWood + 2, _game.Get<IProductManager>().GetProductCount("product_wood"));
            Assert.False(provider.Collectable);
        }

        private JsonObject ServerObject(string list, string id)
        {
            return _game.Server.State.Park[list].AsArray().Select(o => o.AsObject()).FirstOrDefault(o => (string)o["_id"] == id);
        }

    }
}

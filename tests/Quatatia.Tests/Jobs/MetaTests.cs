using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Alvario.Stonies.UI;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Gifts;
using GalsaNia.Quatatia.Modules.Gifts.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Commands;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.User;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class MetaTests
    {
        private readonly StartedGame _game;

        public MetaTests(StartedGame game)
        {
            _game = game;
        }

        private int Count(string productId)
        {
            return _game.Get<IProductManager>().GetProductCount(productId);
        }

        // Once the day's gift is due, the next simulation step brings it: the server grants it and
        // names it, the game shows the daily gifts popup and grants the same rewards in the warehouse.
        [Fact]
        public void TheDailyGiftArrivesWithTheSimulationStepAndIsGrantedOnBothSides()
        {
            var state = _game.Server.State;
            state.User["next_daily_gift"] = Quatatia.Server.GameState.Now - 1;
            int berries = Count("product_berries"), serverBerries = state.ProductCount("product_berries");

            var popups = Acts.Popups(_game, _game.PlayOneSimulationStep, p => p.PopupType == typeof(DailyGiftsNotification));
            Acts.CloseAllPopups(_game);

            var granted = ((DailyGiftsNotificationData)popups.Single().Data).Granted.Single();
            int amount = int.Parse(((VOGift)granted).Rewards.Single().Params["amount"]);
            Assert.Equal(berries + amount, Count("product_berries"));
            Assert.Equal(serverBerries + amount, state.ProductCount("product_berries"));
            Assert.True((long)state.User["next_daily_gift"] > Quatatia.Server.GameState.Now);
        }

        // Two equal reward pets wait as one pending-reward button; pressing it and confirming the popup, twice,
        // places both pets in the game and on the server, and the rewards leave the pending rewards on both sides.
        [Fact]
        public void PendingRewardPetsArePlacedFromTheirButton()
        {
            var state = _game.Server.State;
            var rewards = Enumerable.Range(0, 2).Select(_ => new VOReward { Type = RewardType.Pets, Params = new Dictionary<string, string> { { "pets_id", "pets_dog" } } }).ToList();
            rewards.ForEach(_ => state.User["pending_rewards"].AsArray().Add(JsonNode.Parse("{\"type\":\"Pets\",\"params\":{\"pets_id\":\"pets_dog\"}}")));
            int pets = state.Park["pets"].AsArray().Count;

            _game.Get<IRewardManager>().GrantRewards(rewards);
            var button = Object.FindObjectsOfType<PendingRewardButton>().Single(b => b.GetData() == rewards[0]);
            foreach (int placed in new[] { 1, 2 })
            {
                Acts.Press(_game, Acts.Popups(_game, button.Click, p => p.Sender is RewardManager).Single(), 1);
                _game.RunUntil(() => state.Park["pets"].AsArray().Count == pets + placed);
            }

            Assert.Equal("pets_dog", (string)state.Park["pets"].AsArray().Last()["pets_id"]);
            Assert.DoesNotContain(_game.Get<IUserManager>().User.PendingRewards, r => r.Type == RewardType.Pets);
            Assert.DoesNotContain(state.User["pending_rewards"].AsArray(), r => (string)r["type"] == "Pets");
            Assert.DoesNotContain(Object.FindObjectsOfType<PendingRewardButton>(), b => b.GetData() == rewards[0]);
            Acts.CloseAllPopups(_game);
        }

        // A gift's reward under a running reward multiplier offers to multiply it; the player pays its
        // price in premium and the reward is granted once more (factor 2), in the game and on the server.
        [Fact]
        public void AMultipliedGiftRewardIsGrantedAgainForItsPrice()
        {
            var state = _game.Server.State;
            state.User["next_daily_gift"] = Quatatia.Server.GameState.Now - 1;
            state.User["daily_gifts_received"] = 1;
            int premium = state.ProductCount("product_currency_premium");

            var offer = Acts.Popups(_game, _game.PlayOneSimulationStep, p => p.Sender is MultiplyRewardRequest).Single();
            int berries = Count("product_berries"), serverBerries = state.ProductCount("product_berries");
            Acts.Press(_game, offer);

            _game.RunUntil(() => state.ProductCount("product_currency_premium") == premium - 5);
            Assert.Equal(serverBerries + 6, state.ProductCount("product_berries"));
            Assert.Equal(berries + 6, Count("product_berries"));
            Acts.CloseAllPopups(_game);
        }

        // When the device pauses the game, the play reminders the player's settings allow are handed
        // to the device's notification module (the stand-in logs them): tomorrow at 20:00 for the 24h reminder.
        [Fact]
        public void PausingTheGameSchedulesTheEnabledPlayReminder()
        {
            var settings = _game.Get<ISettingsManager>().Settings;
            settings.PlayReminder24Enabled = true;
            int logged = _game.Log.Count;
            try
            {
                Engine.SendApplicationPause(true);
            }
            finally
            {
                Engine.SendApplicationPause(false);
                settings.PlayReminder24Enabled = false;
            }

            var tomorrow = System.DateTime.Today.AddDays(1).AddHours(20);
            Assert.Contains(_game.Log.Skip(logged), line => line.StartsWith("[Log] Local notification 1 at " + tomorrow));
            Assert.DoesNotContain(_game.Log.Skip(logged), line => line.StartsWith("[Log] Local notification 2 "));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

using Alvario.GameCore.UI.PrimeDayOffers;
using Alvario.Stonies.UI.Starterpack;
using GameCore.UI.Various;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Energy;
using Quatatia.Alvario.Ads;
using Quatatia.Alvario.PrimeDay;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class MoneyTests
    {
        private const string Premium = "product_currency_premium";
        private readonly StartedGame _game;

        public MoneyTests(StartedGame game)
        {
            _game = game;
        }

        // The player opens the shop from the HUD, presses a shop item's (an energy refill's) buy button and
        // confirms; its price is taken from the premium balance and the energy is refilled, in the game and on the server.
        [Fact]
        public void AShopItemCostsItsPriceAndGrantsItsReward()
        {
            var energy = _game.Get<IEnergyProvider>().EnergyInfo;
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium), ownPremium = _game.Get<IProductManager>().GetProductCount(Premium);
            server.User["energy"] = 10;
            energy.Energy = 10;
            Acts.CloseAllPopups(_game);
            Host.Click(UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowShop"));
            ShopItemViewModel item = null;
            _game.RunUntil(() => (item = UnityEngine.Object.FindObjectsOfType<ShopItemViewModel>().SingleOrDefault(i => i.Item != null && i.Item.Id == "shop_item_energy")) != null);
            var window = UnityEngine.Object.FindObjectOfType<ShopWindow>();

            Acts.Press(_game, Acts.Popups(_game, () => window.OnBuyItemClicked(item.ButtonBuy.gameObject), p => p.Sender is BuyItemCommand).Single());
            window.OnCloseClicked();

            _game.RunUntil(() => (int)server.User["energy"] == (int)server.User["max_energy"]);
            Assert.Equal(premium - 5, server.ProductCount(Premium));
            Assert.Equal(ownPremium - 5, _game.Get<IProductManager>().GetProductCount(Premium));
            Assert.Equal(energy.MaxEnergy, energy.Energy);
        }

        // The player opens the bank from the HUD and presses a coin package's buy button; the store has set
        // up with the packages of the payment config, billing declines the purchase, the game says so and nothing is
        // granted in the game or on the server.
        [Fact]
        public void ABankPackageIsNotPaidAndGrantsNothing()
        {
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium), ownPremium = _game.Get<IProductManager>().GetProductCount(Premium);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<global::Alvario.Modules.Payment.PaymentModule>().IsInitialized);

            Acts.CloseAllPopups(_game);
            Host.Click(UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowBank"));
            global::Alvario.Stonies.Payment.PaymentStoreItemViewModel package = null;
            _game.RunUntil(() => (package = UnityEngine.Object.FindObjectsOfType<global::Alvario.Stonies.Payment.PaymentStoreItemViewModel>().FirstOrDefault()) != null);

            var popups = Acts.Popups(_game, package.OnClickBuy, p => p.Sender is global::Alvario.Stonies.Payment.PaymentManager);
            Acts.CloseAllPopups(_game);
            UnityEngine.Object.FindObjectOfType<BankWindow>().OnCloseClicked();
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BankWindow>() == null);

            Assert.Equal(Loca("popup_payment_error_description"), ((GalsaNia.Quatatia.Modules.Error.ErrorNotificationData)popups.Single().Data).Content);
            Assert.Equal(premium, server.ProductCount(Premium));
            Assert.Equal(ownPremium, _game.Get<IProductManager>().GetProductCount(Premium));
        }

        // The new user is offered the starter pack; its button shows the offer, whose buy button is a
        // real-money purchase that billing declines, so the offer stays and nothing is granted.
        [Fact]
        public void TheStarterPackIsOfferedAndItsPurchaseIsNotPaid()
        {
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium);

            Acts.Popups(_game, Shown<StarterpackButton>().Click, p => p.PopupType == typeof(StarterpackNotification));
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<StarterpackNotification>() != null);
            var declined = Acts.Popups(_game, UnityEngine.Object.FindObjectOfType<StarterpackNotification>().OnButtonClicked, p => p.PopupType == typeof(GalsaNia.Quatatia.Modules.Error.ErrorNotification));
            Acts.CloseAllPopups(_game);

            Assert.Single(declined);
            Assert.NotNull(Shown<StarterpackButton>());
            Assert.NotEqual(1, PlayerPrefs.GetInt("payment_has_starterpack", 0));
            Assert.Equal(premium, server.ProductCount(Premium));
        }

        // The server's prime day offer shows its button; the player opens the offer and buys it: its price
        // is taken from the premium balance and its products are granted, in the game and on the server.
        [Fact]
        public void APrimeDayOfferIsBoughtWithPremiumAndGrantsItsProducts()
        {
            var server = _game.Server.State;
            var products = _game.Get<IProductManager>();
            int premium = server.ProductCount(Premium), wood = server.ProductCount("product_wood"), ownWood = products.GetProductCount("product_wood");

            Acts.Popups(_game, Shown<PrimeDayOfferButton>().Click, p => p.PopupType == typeof(PrimeDayOfferNotification));
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PrimeDayOfferNotification>() != null);
            UnityEngine.Object.FindObjectOfType<PrimeDayOfferNotification>().Buy();

            _game.RunUntil(() => server.ProductCount("product_wood") == wood + 5 && products.GetProductCount("product_wood") == ownWood + 5);
            Assert.Equal(premium - 3, server.ProductCount(Premium));
            Acts.CloseAllPopups(_game);
        }

        // An offer the server does not hold is refused by it: the premium on the server stays and the
        // player sees the failure.
        [Fact]
        public void APrimeDayOfferTheServerDoesNotHoldIsRefused()
        {
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium);
            var offer = new VOPrimeDayOfferTemplate
            {
                Id = "primeday_unknown", Price = 3, OriginalPrice = 10, StartTimeStamp = DateTime.UtcNow.AddDays(-1), EndTimeStamp = DateTime.UtcNow.AddDays(1),
                EvolevelRewards = new List<VOPrimeDayEvoRewards> { new VOPrimeDayEvoRewards { MinEvolevel = 0, MaxEvolevel = 99, Rewards = new List<IReward>() } }
            };

            var popups = Acts.Popups(_game, () => _game.Get<IPrimeDayManager>().BuyOffer(offer), p => p is ShowErrorMessage);

            Assert.Single(popups);
            Assert.Equal(premium, server.ProductCount(Premium));
            Acts.CloseAllPopups(_game);
        }

        // A premium spend the balance does not cover is refused by the game before anything is sent; the
        // balance and the thing to buy stay as they are. The popup's "to bank" button opens the bank.
        [Fact]
        public void APremiumSpendAboveTheBalanceIsRefused()
        {
            var friends = _game.Get<IFriendsManager>().FriendsInfo;
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium), slots = friends.MaxFriendSlots;
            var price = new VOPrice((uint)_game.Get<IProductManager>().GetProductCount(Premium) + 1, Currency.Premium);

            var popups = Acts.Popups(_game, () => _game.Get<IPaymentManager>().ExecuteRequest(new ExtendMaxFriendSlotsCommand(friends, price)), p => p.Sender is IPriceValidator);
            Acts.Press(_game, popups.Single());
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BankWindow>() != null);
            _game.Get<IMessageBus>().Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Close));

            Assert.Equal(slots, friends.MaxFriendSlots);
            Assert.Equal(premium, server.ProductCount(Premium));
            Assert.Equal(slots, (int)server.User["max_friends"]);
            Acts.CloseAllPopups(_game);
        }

        // The player taps the HUD's video ad button and activates the videos in the notice that comes first (it goes); no
        // ad is ever ready, so after its wait the game says so and grants no premium shards.
        [Fact]
        public void AVideoAdIsNotAvailableAndGrantsNothing()
        {
            var server = _game.Server.State;
            int shards = server.ProductCount("product_premium_shard"), ownShards = _game.Get<IProductManager>().GetProductCount("product_premium_shard");

            Shown<AdVideoActionButton>().Click();
            var activate = Shown<global::Alvario.AlvarioVideoAdHandler>().GetComponentsInChildren<Button>().Single(b => b.name == "btn_Activate");
            var popups = Acts.Popups(_game, () => Host.Click(activate), p => p.Sender is AdManager);

            Assert.Equal(Loca("popup_video_ads_not_available_title"), popups.Single().Data.Title);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<global::Alvario.AlvarioVideoAdHandler>());
            Assert.Equal(shards, server.ProductCount("product_premium_shard"));
            Assert.Equal(ownShards, _game.Get<IProductManager>().GetProductCount("product_premium_shard"));
            Acts.CloseAllPopups(_game);
        }

        // The copy of a button's prefab that the game shows.
        private static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name.EndsWith("(Clone)"));
        }

        private static string Loca(string key)
        {
            return GalsaNia.Quatatia.Services.Loca.Get(key);
        }
    }

    // What the player does around popups and the park's clock, for the social, message and money jobs.
    internal static class Acts
    {
        // The popups the action asks for (of the given kind, waiting for the first), while other popups of the
        // game (daily gifts ...) may come in between.
        public static List<ShowPopupMessage> Popups(StartedGame game, Action action, Func<ShowPopupMessage, bool> kind = null)
        {
            var popups = new List<ShowPopupMessage>();
            var bus = game.Get<IMessageBus>();
            var token = bus.Subscribe<ShowPopupMessage>(m =>
            {
                if (kind == null || kind(m))
                {
                    popups.Add(m);
                }
            });
            try
            {
                action();
                game.RunUntil(() => kind == null || popups.Count > 0);
            }
            finally
            {
                bus.Unsubscribe(token);
            }
            return popups;
        }

        // The player presses one of the popup's buttons, once the popup is in front (other popups closed).
        public static void Press(StartedGame game, ShowPopupMessage popup, int button = 0)
        {
            var pressed = popup.Buttons.ElementAt(button);
            game.RunUntil(() =>
            {
                if (pressed.Notification != null)
                {
                    return true;
                }
                game.Get<IMessageBus>().Publish(new CloseCurrentPopupMessage(game));
                return false;
            });
            pressed.OnUIButtonClicked(null);
        }

        // The working place tapped asks for a working option (unlocked for the user): the player takes the first, free one.
        public static void TakeTheFreeWorkingOption()
        {
            var menu = UnityEngine.Object.FindObjectOfType<GalsaNia.Quatatia.Modules.Employees.Scripts.ChooseWorkingOptionMenu>();
            Host.Click(menu.GetComponentsInChildren<GalsaNia.Quatatia.Input.Scripts.ContextMenuButton>().First(b => b.Config != null).Button);
        }

        public static void CloseAllPopups(StartedGame game)
        {
            game.RunUntil(() =>
            {
                if (!PopupManager.Instance.HasOpenPopup())
                {
                    return true;
                }
                game.Get<IMessageBus>().Publish(new CloseCurrentPopupMessage(game));
                return false;
            });
        }
    }
}

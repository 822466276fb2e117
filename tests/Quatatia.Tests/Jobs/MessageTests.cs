using System.Linq;
using System.Text.Json.Nodes;
using Alvario.Modules.CrossPromotion2;
using Alvario.Stonies.UI;
using Alvario.Stonies.Tracking.CrossPromotion;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.PlayerHelp;
using GalsaNia.Quatatia.Modules.Rating;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.User;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class MessageTests
    {
        private readonly StartedGame _game;

        public MessageTests(StartedGame game)
        {
            _game = game;
        }

        // A notification the server holds for the user (192, a payment arrived) is fetched as at each
        // simulation tick and shown as its handler's popup; the next fetch lists it again, and it is not shown twice.
        [Fact]
        public void AServerNotificationIsFetchedAtTheTickAndShownOnce()
        {
            var userService = _game.Get<UserService>();
            int answers = 0;
            System.Action<GalsaNia.Quatatia.Modules.Notifications.DataTransfer.GetNotificationsResponse> counted = r => answers++;
            userService.OnGetNotificationsComplete += counted;
            _game.Server.State.Data["notifications"].AsArray().Add(JsonNode.Parse("{\"_id\":\"notification_192\",\"type\":192,\"params\":{}}"));
            try
            {
                // What the manager does at each simulation tick.
                var notifications = _game.Get<IBackendNotificationManager>();
                var popups = Acts.Popups(_game, () =>
                {
                    notifications.RefreshNotifications();
                    _game.RunUntil(() => answers >= 1);
                    notifications.RefreshNotifications();
                    _game.RunUntil(() => answers >= 2);
                }, p => p.Sender is BackendNotificationManager);

                Assert.Equal(GalsaNia.Quatatia.Services.Loca.Get("popup_payment_arrived_title"), popups.Single().Data.Title);
            }
            finally
            {
                userService.OnGetNotificationsComplete -= counted;
                Acts.CloseAllPopups(_game);
                _game.Server.State.Data["notifications"].AsArray().Clear();
            }
        }

        // The rating popup shows; the player gives five stars and rates the game, and afterwards it is not
        // asked again.
        [Fact]
        public void TheRatingPopupIsNotShownAgainOnceThePlayerRated()
        {
            var rating = _game.Get<RatingManager>();
            PlayerPrefs.DeleteKey("Stonies_Rating_hide");

            Acts.Popups(_game, rating.Show, p => p.PopupType == typeof(RatingNotification));
            _game.RunUntil(() => Object.FindObjectOfType<RatingNotification>() != null);
            var popup = Object.FindObjectOfType<RatingNotification>();
            popup.RateFive();
            popup.OnOkay();
            Acts.CloseAllPopups(_game);
            var second = Acts.Popups(_game, rating.Show);

            Assert.DoesNotContain(second, p => p.PopupType == typeof(RatingNotification));
        }

        // A tap on a tree shows the player help's bubble, which harvests a quarry once filled, in the game and
        // on the server; in the opened warehouse a tap on a product's picture shows its tool tip.
        [Fact]
        public void PlayerHelpHarvestsATappedTreeAndAProductShowsItsToolTip()
        {
            var tree = _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<MaterialSupplierDataProvider>())
                .First(m => m != null && m.Data.material_supplier_id == "ms_tree" && m.QuarriesLeft > 0);
            int quarries = tree.QuarriesLeft, logged = _game.Log.Count;
            _game.Get<IInputManager>().InjectEntitySelected(tree.Owner);
            _game.RunUntil(() => Object.FindObjectOfType<PlayerHelpIngameInfo>() != null);
            _game.RunUntil(() => tree.QuarriesLeft == quarries - 1 && (int)_game.Server.State.Park["material_suppliers"].AsArray().Single(m => (string)m["_id"] == tree.Id)["quarries_left"] == quarries - 1);

            WarehouseWidget.Instance.OpenWarehouse();
            UserProductViewModel product = null;
            _game.RunUntil(() => (product = Object.FindObjectsOfType<UserProductViewModel>().FirstOrDefault(v => v.UserProduct != null)) != null);
            product.ProductImage.GetComponent<ProductToolTipTrigger>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Same(product.UserProduct.ProductTemplate, Object.FindObjectOfType<ProductToolTip>().ProductImage.Product);
            WarehouseWidget.Instance.ToggleWarehouse();
            ToolTipManager.Instance.HideToolTip();
            Assert.DoesNotContain(_game.Log.Skip(logged), l => l.StartsWith("[Exception]"));
        }

        // News the server holds for the user are fetched at the tick and open the newsletter the module
        // asks for, a page for each news with its title and its picture from the content server; after a moment the
        // player pages on (the pager's right button's handler) to the second news with its picture and closes the
        // newsletter, and the server marks the news fetched.
        [Fact]
        public void ServerNewsOpenTheNewsletterAndAreFetchedWhenItCloses()
        {
            var notifications = _game.Server.State.Data["notifications"].AsArray();
            notifications.Add(JsonNode.Parse("{\"_id\":\"news_1\",\"type\":181,\"params\":{\"title\":\"T\",\"body\":\"B\",\"background\":\"news/a.png\"}}"));
            notifications.Add(JsonNode.Parse("{\"_id\":\"news_2\",\"type\":181,\"params\":{\"title\":\"T2\",\"body\":\"B2\",\"background\":\"news/b.png\"}}"));
            System.Func<StoniesNewsLetterPopup> popup = () => Object.FindObjectsOfType<StoniesNewsLetterPopup>().SingleOrDefault(v => v.isActiveAndEnabled);
            System.Func<StoniesOldStandartNewsLayout> page = () => popup().GetComponentInChildren<GalsaNia.Quatatia.Helper.SwipeListConfig>().GetCurrentVisiblePage().GetComponentInChildren<StoniesOldStandartNewsLayout>();

            _game.Get<IBackendNotificationManager>().RefreshNotifications();
            _game.RunUntil(() => popup() != null && page().Images[0].texture != null);
            Assert.Equal("T", page().Titles[0].text);
            float shown = Time.time;
            _game.RunUntil(() => Time.time > shown + 1);
            popup().GetComponentInChildren<GalsaNia.Quatatia.Helper.SwipeListPager>().NextPage();
            _game.RunUntil(() => popup() != null && page().Titles[0].text == "T2" && page().Images[0].texture != null);
            popup().ClickClose();

            _game.RunUntil(() => notifications.Count == 0);
            Assert.Null(popup());
        }

        // The HUD's cross promotion button (the server's constants enable it) opens the promotion; when it
        // closes, the games the ad server promotes are fetched again and one of them is not installed yet.
        [Fact]
        public void TheCrossPromotionButtonOpensThePromotion()
        {
            var module = Object.FindObjectOfType<CrossPromotion2Module>();
            bool opened = false, available = false;
            module.EventOpen += () => opened = true;
            module.EventInstallAvailable += () => available = true;

            Host.Click(module.GetComponent<Button>());
            Assert.True(opened);
            module.Close();
            _game.RunUntil(() => available);
        }

        // An advert the server holds for the user is fetched at the tick and opens as the cross promotion
        // popup with its background from the content server; the player closes it, and the server marks it fetched.
        [Fact]
        public void AServerAdvertOpensWithItsBackground()
        {
            var notifications = _game.Server.State.Data["notifications"].AsArray();
            notifications.Add(JsonNode.Parse("{\"_id\":\"advert_1\",\"type\":183,\"params\":{\"title\":\"T\",\"advert_background\":\"adverts/a.png\",\"advert_linktarget\":\"action:Shop\",\"advert_bgcolor\":\"#336699\"}}"));
            int logged = _game.Log.Count;
            try
            {
                _game.Get<IBackendNotificationManager>().RefreshNotifications();
                _game.RunUntil(() => Object.FindObjectOfType<CrossPromotionNotification>() != null && Object.FindObjectOfType<CrossPromotionNotification>().Background.activeSelf);
                Object.FindObjectOfType<CrossPromotionNotification>().OnClose();
                _game.RunUntil(() => Object.FindObjectOfType<CrossPromotionNotification>() == null && notifications.Count == 0);
            }
            finally
            {
                notifications.Clear();
            }
            Assert.DoesNotContain(_game.Log.Skip(logged), l => l.StartsWith("[Exception]"));
        }
    }
}

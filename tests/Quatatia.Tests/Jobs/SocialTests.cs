using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Friends.Payment.Commands;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class SocialTests
    {
        private const string Premium = "product_currency_premium", FriendPoint = "product_friend_point";
        private readonly StartedGame _game;

        public SocialTests(StartedGame game)
        {
            _game = game;
        }

        // The player picks the friend in the friends window and visits; the friend's park loads with a task
        // on each of the friend's workers, the player taps one and buys the rest done with the HUD's finish button,
        // the popup's OK goes home and the server records the help, the price and the friend points.
        [Fact]
        public void AFriendVisitedFromTheFriendsWindowIsHelped()
        {
            Acts.CloseAllPopups(_game);
            var instances = _game.Get<IInstanceManager>();
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium), points = server.ProductCount(FriendPoint), ownPoints = _game.Get<IProductManager>().GetProductCount(FriendPoint);
            Host.Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowFriends"));
            FriendViewModel slot = null;
            _game.RunUntil(() => (slot = Object.FindObjectsOfType<FriendViewModel>().FirstOrDefault(v => v.FriendSlot != null && v.FriendSlot.Friend != null)) != null);
            var window = Object.FindObjectOfType<FriendsWindow>();
            window.OnSlotClicked(slot.gameObject);
            Assert.True(window.Details.VisitFriendButton.interactable);
            window.OnVisitFriend();
            _game.RunUntil(() => instances.Friend != null && instances.Friend.EntityManager.GetEntities().Count() == 2);

            _game.Get<IInputManager>().InjectEntitySelected(instances.Friend.EntityManager.GetEntities().First());
            var confirm = Acts.Popups(_game, () => Host.Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "FinishJobsButton")), p => p.Sender is CompleteFriendJobsRequest).Single();
            var done = Acts.Popups(_game, () => Acts.Press(_game, confirm), p => p.PopupType.Name == "HelpedFriendNotification");
            Acts.Press(_game, done.Single());

            _game.RunUntil(() => instances.Friend == null && _game.Get<IProductManager>().GetProductCount(FriendPoint) == ownPoints + 2);
            Assert.NotNull(server.Data["friends"][0]["Relation"]["Friends"][0]["job_done_date"]);
            Assert.Equal(premium - 2, server.ProductCount(Premium));
            Assert.Equal(points + 2, server.ProductCount(FriendPoint));
            Assert.Same(instances.Own, instances.Current);
        }

        // In the friends window the player accepts the invitation a player sent and writes to the new friend;
        // the friendship and the message are on the server and in the window.
        [Fact]
        public void AnInvitationIsAcceptedAndTheNewFriendGetsAMessage()
        {
            Acts.CloseAllPopups(_game);
            Host.Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowFriends"));
            FriendViewModel slot = null;
            _game.RunUntil(() => (slot = Object.FindObjectsOfType<FriendViewModel>().FirstOrDefault(v => v.FriendSlot != null && v.FriendSlot.Friend != null && v.FriendSlot.Friend.State == FriendState.FriendInvited)) != null);
            var window = Object.FindObjectOfType<FriendsWindow>();
            var name = slot.FriendSlot.Friend.Name;

            Acts.Press(_game, Acts.Popups(_game, () => window.AcceptInvite(slot.AcceptButton.gameObject), p => p.Sender is IFriendInviteManager).Single());
            _game.RunUntil(() => (slot = Object.FindObjectsOfType<FriendViewModel>().FirstOrDefault(v => v.FriendSlot != null && v.FriendSlot.Friend != null && v.FriendSlot.Friend.Name == name && v.FriendSlot.Friend.State == FriendState.Accepted)) != null);
            window.OnSlotClicked(slot.gameObject);
            window.Details.ShowMessages();
            window.Details.Messages.Input.text = "Hello";
            window.Details.Messages.SendInput();
            _game.RunUntil(() => window.Details.Messages.Messages.text.Contains("Hello"));
            window.OnCloseClicked();

            var relation = _game.Server.State.Data["friends"].AsArray().Single(f => (string)f["login"] == name)["Relation"];
            Assert.Equal("Accepted", (string)relation["Friends"][0]["State"]);
            Assert.Equal("Hello", (string)relation["Messages"][0]["Message"]);
        }

        // In the friends window the player declines an invitation with its slot's decline button and confirms;
        // the inviting player leaves the list, in the window and on the server.
        [Fact]
        public void AnInvitationIsDeclinedFromItsSlot()
        {
            Acts.CloseAllPopups(_game);
            var friends = _game.Get<IFriendsManager>();
            Host.Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "ShowFriends"));
            FriendViewModel slot = null;
            _game.RunUntil(() => (slot = Object.FindObjectsOfType<FriendViewModel>().FirstOrDefault(v => v.FriendSlot != null && v.FriendSlot.Friend != null && v.FriendSlot.Friend.State == FriendState.FriendInvited)) != null);
            var window = Object.FindObjectOfType<FriendsWindow>();
            string name = slot.FriendSlot.Friend.Name;
            int count = friends.CurrentFriendCount;

            Acts.Press(_game, Acts.Popups(_game, () => window.DeleteInvite(slot.DeleteButton.gameObject), p => p.Sender is IFriendInviteManager).Single());
            _game.RunUntil(() => friends.CurrentFriendCount == count - 1 && !Object.FindObjectsOfType<FriendViewModel>().Any(v => v.FriendSlot != null && v.FriendSlot.Friend != null && v.FriendSlot.Friend.Name == name));
            window.OnCloseClicked();

            Assert.DoesNotContain(_game.Server.State.Data["friends"].AsArray(), f => (string)f["login"] == name);
        }

        // The player opens a closed friend slot of the friend list (as FriendsWindow does) and confirms;
        // the slot's buy option is paid from the premium balance and the user has one friend slot more, in the
        // game and on the server.
        [Fact]
        public void AClosedFriendSlotIsBoughtWithPremium()
        {
            var friends = _game.Get<IFriendsManager>();
            var payment = _game.Get<IPaymentManager>();
            var server = _game.Server.State;
            int premium = server.ProductCount(Premium), ownPremium = _game.Get<IProductManager>().GetProductCount(Premium), slots = friends.FriendsInfo.MaxFriendSlots, serverSlots = (int)server.User["max_friends"];
            var command = new ExtendMaxFriendSlotsCommand(friends.FriendsInfo, payment.GetBuyOption(ExtendMaxFriendSlotsCommand.BUY_OPTION));

            var confirm = Acts.Popups(_game, () => command.ShowConfirmationPopup("extend", "extend", n => payment.ExecuteRequest(command)), p => p.Sender == command);
            Acts.Press(_game, confirm.Single());

            _game.RunUntil(() => (int)server.User["max_friends"] == serverSlots + 1);
            Assert.Equal(premium - 20, server.ProductCount(Premium));
            Assert.Equal(ownPremium - 20, _game.Get<IProductManager>().GetProductCount(Premium));
            Assert.Equal(slots + 1, friends.FriendsInfo.MaxFriendSlots);
            Assert.True(friends.HasFriendSlotsLeft);
        }

        // The player opens a free friend slot (as FriendsWindow does), types a name no player has and sends
        // the invite; the server answers with a state the game knows, shown as the unknown-user popup, and no friend
        // is added on the server.
        [Fact]
        public void AnInviteToANameNoPlayerHasShowsTheUnknownUserPopup()
        {
            Acts.CloseAllPopups(_game);
            var invite = Acts.Popups(_game, _game.Get<IFriendsManager>().Invites.OpenFriendInvite, p => p.PopupType == typeof(FriendInviteNotification)).Single();
            _game.RunUntil(() => invite.Buttons.First().Notification != null);
            ((FriendInviteNotification)invite.Buttons.First().Notification).InputField.text = "Nobody";

            var answer = Acts.Popups(_game, () => Acts.Press(_game, invite), p => p.Data is StandardNotificationData && ((StandardNotificationData)p.Data).Content == GalsaNia.Quatatia.Services.Loca.Get("friend_invite_view_model_unknown_user"));
            Acts.CloseAllPopups(_game);

            Assert.Single(answer);
            Assert.DoesNotContain(_game.Server.State.Data["friends"].AsArray(), f => (string)f["login"] == "Nobody");
        }
    }
}

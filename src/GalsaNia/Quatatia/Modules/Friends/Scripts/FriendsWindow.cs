/*
 * Runs the friends window. It pages friends, open invite slots and a buyable extra slot through a
 * swipe list, and shows the selected friend's details. It routes invite, removal, visit, help-all
 * and slot-extension actions to the friends and payment managers. Services are resolved in
 * registerServices before Init uses them. Most actions that change the friend list subscribe
 * OnFriendsChanged and then ask the manager to refresh; OnFriendsChanged rebuilds the slots,
 * stores the list and drops the token held in _refreshFriendsToken. Init also prompts a user
 * without a validated username to set one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.Batches;
using Alvario.Stonies.Modules.Notifications;
using Alvario.Stonies.Modules.User.Messages;
using UnityEngine;
using UnityEngine.UI;

using Alvario.Stonies;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendsWindow : BaseWindow
    {
        public SwipeListConfig SwipeListConfig;
        /// <summary>
        /// Created once in OnAwake; its data is replaced wholesale by RefreshFriendSlots, and
        /// UpdateFriendSlot and ResetFriendSlot fill the view models it hands out.
        /// </summary>
        private SwipeListContentProvider<FriendViewModel, FriendSlot> _pageContentProvider;
        public FriendDetails Details;
        public Text CurrentFriendPoints;
        public Button HandleAllFriends;

        private IFriendsManager _manager;
        /// <summary>
        /// Number of accepted friends not yet helped, counted in RefreshFriendSlots; the
        /// HandleAllFriends button is shown only when this is above zero.
        /// </summary>
        private int _handleAllFriendsCount;
        /// <summary>
        /// Cast to the concrete class because ValidateUsername and SetAccount are called on it; the
        /// as-cast yields null if the registered service is a different implementation.
        /// </summary>
        private UserManager _userManager;
        private ISettingsManager _settingsManager;
        private IProductManager _products;
        private IPaymentManager _paymentManager;
        /// <summary>
        /// Copy of the list from the latest FriendsChangedMessage; it stays null until the first
        /// one arrives and is used by OnSlotClicked and OnCompleteAllJobs.
        /// </summary>
        private List<IFriend> _friends;

        /// <summary>
        /// Slot whose highlight is turned off when another friend slot is clicked.
        /// </summary>
        private FriendViewModel _lastSelectedFriendSlot;

        /// <summary>
        /// Token of the most recent FriendsChangedMessage subscription; each resubscribe overwrites
        /// it and OnFriendsChanged unsubscribes it.
        /// </summary>
        private MessageSubscriptionToken _refreshFriendsToken;

        public override void OnAwake()
        {
            base.OnAwake();

            // Guarded so a repeated OnAwake keeps the existing provider and its delegates.
            if(_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<FriendViewModel, FriendSlot>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateFriendSlot,
                    ResetDelegate = ResetFriendSlot
                };
            }
		}

        protected override void registerServices()
        {
            base.registerServices();

            _manager = _serviceLocator.GetService<IFriendsManager>();
            _userManager = _serviceLocator.GetService<IUserManager>() as UserManager;
            _settingsManager = _serviceLocator.GetService<ISettingsManager>();
            _products = _serviceLocator.GetService<IProductManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
        }

        protected override void Init()
        {
            base.Init();

            // Starts with an empty list so the swipe list has a provider before the first friend
            // data arrives.
            _pageContentProvider.UpdateData(new List<FriendSlot>());
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);

            // Subscribed before the refresh below so the resulting FriendsChangedMessage reaches
            // OnFriendsChanged; the token is kept for that handler to unsubscribe.
            _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

			AddSubscribtionForCleanup(_refreshFriendsToken);
			AddSubscribtionForCleanup(_bus.Subscribe<FriendRemovedMessage>(OnFriendRemoved));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendInvitedMessage>(OnFriendInvited));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendMessagesReceivedMessage>(OnMessagesReceived));
			AddSubscribtionForCleanup(_bus.Subscribe<FriendInvitesReceivedMessage>(OnInvitesReceived));

			AddSubscribtionForCleanup(_bus.Subscribe<PopupOpenedMessage>(OnPopupOpened));
			AddSubscribtionForCleanup(_bus.Subscribe<PopupClosedMessage>(OnCloseCurrentPopup));

            // Calls the manager's public RefreshFriends through reflection on its runtime type; if
            // that type has no such public method, GetMethod returns null and this line throws.
            _manager.GetType().GetMethod("RefreshFriends").Invoke(_manager, new object[0]);
            // Fills the coin_count placeholder of the localized label with the formatted count of
            // product_friend_point.
            CurrentFriendPoints.text = Loca.Get("friends_window_friend_coins", "coin_count", StringUtils.FormatNumber(_products.GetProductCount("product_friend_point")));

            ValidateUsername();
        }


        private void OnCloseCurrentPopup(PopupClosedMessage closeCurrentPopupMessage)
        {
            // Closing any popup unlocks the swipe content that OnPopupOpened locked.
            SwipeListConfig.ContentWrapper.Locked = false;
        }

        private void OnPopupOpened(PopupOpenedMessage navigate)
        {
            // Locks the swipe content so it cannot be swiped while a popup is open.
            SwipeListConfig.ContentWrapper.Locked = true;
        }

        /// <summary>
        /// Shows the set-account popup unless the username is already validated. The popup's name
        /// check goes to OnSubmitName, its submit to OnSubmitAccount and its close to
        /// OnCloseSetAccountNot. Validation results come back as ValidatedCredentialsMessage to
        /// OnCredentialsValidated.
        /// </summary>
        public void ValidateUsername()
        {
            Bootstrap.LoginData oldLoginData;
            Bootstrap.HasOldLoginData(out oldLoginData);
            
			var user = _userManager.User;

            if (user.Settings.UsernameValidated)
            {
				// Already validated
				return;
            }

            var data = new SetAccountNotificationData
            {
                Title = Loca.Get("popup_set_username_title"),
                Content = Loca.Get("popup_set_username_description"),
                SavedUsername = _userManager.User.Settings.UsernameValidated ? _userManager.User.Username : string.Empty,
                ShowPasswordOptions = false
            };
            data.OnSubmitName += OnSubmitName;
            data.OnSubmit += OnSubmitAccount;
            data.OnClose += OnCloseSetAccountNot;
            // No buttons are passed; the popup's own submit and close events drive the flow.
            var config = new NotificationConfig(typeof(SetAccountNotification), new NotificationButton[]{}, data);

            _bus.Publish(new ShowPopupMessage(this, config));
            AddSubscribtionForCleanup(_bus.Subscribe<ValidatedCredentialsMessage>(OnCredentialsValidated));
        }

        private void OnCloseSetAccountNot(SetAccountNotification setAccountNotification)
        {
            SwipeListConfig.ContentWrapper.Locked = false;
            
			// Dismissing the popup without a validated username closes the friends window as well,
			// so the window is never left open for such a user.
			if (!_userManager.User.Settings.UsernameValidated)
            {
                OnClosed();
            }
        }

        private void OnSubmitAccount(SetAccountNotification setAccountNotification)
        {
            StartCoroutine(SetAccountCoroutine(setAccountNotification));
        }

        void OnCredentialsValidated(ValidatedCredentialsMessage validatedCredentialsMessage)
        {
            // Looks up the open popup in the scene; if none is open, the validation result is
            // dropped.
            var setAccountNotification = FindObjectOfType<Alvario.Stonies.Modules.Notifications.SetAccountNotification>();
            if (setAccountNotification == null)
            {
                return;
            }
        
            switch(validatedCredentialsMessage.MessageReason)
            {
                case ValidatedCredentialsMessage.Reason.UsernameAllreadyGiven:
                    
                    setAccountNotification.SetNameInvalid(Loca.Get("username_already_in_use"));
                    break;
                // A password mismatch leaves the name state unchanged.
                case ValidatedCredentialsMessage.Reason.PasswordsDontMatch:
                    break;
                case ValidatedCredentialsMessage.Reason.CredentialsAreValid:
                    setAccountNotification.SetNameValid();
                    break;
                case ValidatedCredentialsMessage.Reason.AccountSet:
                    setAccountNotification.SetNameValid();
                    break;
                // Any reason not listed here throws, so each new Reason value needs its own case.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnSubmitName(SetAccountNotification setAccountNotification)
        {
            // Only asks the user manager to check the name; the outcome arrives later as a
            // ValidatedCredentialsMessage.
            _userManager.ValidateUsername(setAccountNotification.InUsername.text);
        }

        /// <summary>
        /// Waits until the batch manager reports no pending batches before sending the account. It
        /// then sets the local username to the entered text without waiting for a result.
        /// </summary>
        IEnumerator SetAccountCoroutine(SetAccountNotification notification)
        {
            var bm = ServiceLocator.Instance.GetService<IBatchManager>();
            
            yield return new WaitUntil(() => !bm.BatchesPending);

            _userManager.SetAccount(notification.InUsername.text, notification.InPassword.text);
            _userManager.User.Username = notification.InUsername.text;
        }

        public void ShowShop()
        {
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }

        public void AcceptInvite(GameObject go)
        {
            // Resubscribes the refresh handler before accepting so the friend-list change that
            // follows is shown.
            _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

            AddSubscribtionForCleanup(_refreshFriendsToken);

            // Walks up from the clicked object to the slot's FriendViewModel.
            var fs = go.GetComponentInParent<FriendViewModel>();
            _manager.Invites.AcceptInvite(fs.FriendSlot.Friend);
        }

        public void DeleteInvite(GameObject go)
        {
            // Unlike AcceptInvite, this does not subscribe OnFriendsChanged before acting.
            var fs = go.GetComponentInParent<FriendViewModel>();
            _manager.Invites.DeleteInvite(fs.FriendSlot.Friend);
        }

        /// <summary>
        /// Visits the friend shown in the details panel and closes the window. The second argument
        /// is true when HelpedFriend reports this friend as already helped; with no friend selected
        /// nothing happens.
        /// </summary>
        public void OnVisitFriend()
        {
            if (Details.Friend != null && !Details.Friend.Relation.HelpedFriend(Details.Friend.Id))
            {
                _manager.Visits.VisitFriend(Details.Friend, false);
                OnCloseClicked();
            }
            else if(Details.Friend != null)
            {
                _manager.Visits.VisitFriend(Details.Friend, true);
                OnCloseClicked();
            }
        }

        public void OnCompleteAllJobs()
        {
            // One paid request covers every friend in _friends. Only after the confirmation popup
            // is accepted does it subscribe the refresh handler, run the payment request and ask
            // for a new friend list.
            var cmd = new CompleteAllFriendJobsRequestCommand(_friends, _paymentManager.GetBuyOption("complete_all_friend_jobs"));
            cmd.ShowConfirmationPopup(Loca.Get("popup_help_all_friends_title"),Loca.Get("popup_help_all_friends_content"),(n)=>
            {
                _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

                AddSubscribtionForCleanup(_refreshFriendsToken);

                _paymentManager.ExecuteRequest(cmd);

                _manager.RefreshFriends();
            });
        }

        /// <summary>
        /// Handles a click by slot state: Open opens the invite dialog, and Closed offers to buy an
        /// extra slot through the extend_max_friends option. Any other state shows that friend in
        /// the details panel. The view model is read from the Binder on the clicked object.
        /// </summary>
        public void OnSlotClicked(GameObject go)
        {
            var vm = go.GetComponent<Binder>().GetViewModel();
            var t = vm as FriendViewModel;
            if (t.FriendSlot.State == FriendSlotState.Open)
            {
                _manager.Invites.OpenFriendInvite();
                return;
            }
            if (t.FriendSlot.State == FriendSlotState.Closed)
            {
                var cmd = new ExtendMaxFriendSlotsCommand(_manager.FriendsInfo, _paymentManager.GetBuyOption("extend_max_friends"));

				cmd.ShowConfirmationPopup(Loca.Get("friend_window_extend_popup_title"), Loca.Get("friend_window_extend_popup_content"), (n) =>
                {
                    _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

                    AddSubscribtionForCleanup(_refreshFriendsToken);

                    _paymentManager.ExecuteRequest(cmd);

                    _manager.RefreshFriends();
                });
                return;
            }

            Details.Friend = t.FriendSlot.Friend;

            // Turns off the previous slot's highlight before the new slot is remembered.
            if (_lastSelectedFriendSlot != null)
            {
                _lastSelectedFriendSlot.SelectedBackground.gameObject.SetActive(false);
            }

            _lastSelectedFriendSlot = t;

            // Refresh
            RefreshFriendSlots(_friends);
        }

        public void OnEmptySlotClicked(GameObject go)
        {
            // Invokes the manager's public OpenFriendInvite through reflection; the null argument
            // array fits a method with no parameters.
            _manager.GetType().GetMethod("OpenFriendInvite").Invoke(_manager, null);
        }

        /// <summary>
        /// Asks for confirmation before removing a friend or withdrawing an invite the user sent.
        /// Slots without a friend, and friends in other states, get no popup.
        /// </summary>
        public void OnRemoveClicked(GameObject go)
        {
            var vm = go.GetComponent<Binder>().GetViewModel();
            var t = vm as FriendViewModel;

            if (t.FriendSlot.Friend == null)
                return;

            string title = null;
            string content = null;
            // The friend's name is HTML-escaped before it fills the user placeholder.
            if (t.FriendSlot.Friend.State == FriendState.Accepted)
            {
                title = Loca.Get("friend_delete_friend_notification_title");
                content = Loca.Get("friend_delete_friend_notification_text",
                    "user", StringUtils.ReplaceHtmlChars(t.FriendSlot.Friend.Name));
            }
            else if (t.FriendSlot.Friend.State == FriendState.UserInvited)
            {
                title = Loca.Get("friend_delete_friend_invite_notification_title");
                content = Loca.Get("friend_delete_friend_invite_notification_text",
                    "user", StringUtils.ReplaceHtmlChars(t.FriendSlot.Friend.Name));
            }

            if (title != null && content != null)
            {
                // Yes calls OnDeleteConfirmed, which reads the friend back from the
                // FriendNotificationData; No has no callback.
                var config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_yes"), OnDeleteConfirmed),
                    new NotificationButton(Loca.Get("alert_button_no"))
                },  new FriendNotificationData
                    {
                        Title = title,
                        Content = content,
                        Friend = t.FriendSlot.Friend,
                        Icon = "berateradon"
                    });

                _bus.Publish(new ShowPopupMessage(this, config));
            }
        }

        /// <summary>
        /// Rebuilds all slots: one Filled slot per friend, Open slots up to MaxFriendSlots, then
        /// one Closed buyable slot when the total is a multiple of 6. Example: MaxFriendSlots 10
        /// with 7 friends gives 7 + 3 = 10 slots, and 10 % 6 = 4, so no Closed slot. MaxFriendSlots
        /// 12 gives 12 slots, and 12 % 6 = 0, so a Closed slot makes 13. More friends than
        /// MaxFriendSlots makes numEmptySlots negative, so no Open slots are added.
        /// </summary>
        private void RefreshFriendSlots(IEnumerable<IFriend> friends)
        {
            _handleAllFriendsCount = friends.Count(each =>
                                                   each.State == FriendState.Accepted && !each.Relation.HelpedFriend(each.Id));
            if (HandleAllFriends != null)
            {
                HandleAllFriends.gameObject.SetActive(_handleAllFriendsCount > 0);
            }
            var enumerable = new List<FriendSlot>();
            foreach (var friend in friends)
            {
                enumerable.Add(new FriendSlot(FriendSlotState.Filled, friend));
            }
            int numEmptySlots = _manager.FriendsInfo.MaxFriendSlots - friends.Count();
            for (int i = 0; i < numEmptySlots; i++)
            {
                enumerable.Add(new FriendSlot(FriendSlotState.Open, null));
            }
            int openSlots = enumerable.Count()%6;
            if (openSlots == 0)
            {
                enumerable.Add(new FriendSlot(FriendSlotState.Closed, null));
            }
            // The page index is read before the data is replaced and jumped back to afterwards, so
            // the view stays on the page the user was on.
            var currentPageIndex = _pageContentProvider.CurrentPageIndex;

            _pageContentProvider.UpdateData(enumerable);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);

            _pageContentProvider.JumpToPage(currentPageIndex);
        }

        /// <summary>
        /// Called by the content provider to bind a data slot to a view model; the unread-messages
        /// flag is set only for slots holding a friend.
        /// </summary>
        private void UpdateFriendSlot(FriendViewModel vm, FriendSlot data, int index)
        {
            vm.UnlockPrice = _paymentManager.GetBuyOption("extend_max_friends");
            vm.FriendSlot = data;

            if(data.Friend != null)
	            vm.HasUnreadMessages = _manager.Messages.FriendHasUnreadMessages(data.Friend);
        }

        /// <summary>
        /// Called by the content provider for a view model with no data, which is then shown as a
        /// Closed slot.
        /// </summary>
        private void ResetFriendSlot(FriendViewModel vm, int index)
        {
            vm.UnlockPrice = _paymentManager.GetBuyOption("extend_max_friends");
            vm.FriendSlot = new FriendSlot(FriendSlotState.Closed, null);
        }

        /// <summary>
        /// Rebuilds the slots from the message, shows the first view model on the current page in
        /// the details panel, and highlights it when it holds a friend. The list is copied into
        /// _friends for later selection refreshes and the help-all command. The subscription in
        /// _refreshFriendsToken is then dropped, so that subscription lasts for one message.
        /// </summary>
        private void OnFriendsChanged(FriendsChangedMessage msg)
        {
            RefreshFriendSlots(msg.Friends);
            
            var vm = _pageContentProvider.GetComponentsForCurrentPage().FirstOrDefault();
            Details.Friend = vm != null ? vm.FriendSlot.Friend : null;
            _friends = msg.Friends.ToList();

            if (vm != null)
            {
                if (vm.FriendSlot.State == FriendSlotState.Filled)
                {
                    vm.SelectedBackground.gameObject.SetActive(true);
                }
            }

            _bus.Unsubscribe(_refreshFriendsToken);
        }

        private void OnDeleteConfirmed(INotification notification)
        {
            // Both removal cases from OnRemoveClicked end here in DeleteInvite, with the friend
            // taken from the popup's data.
            _manager.Invites.DeleteInvite((notification.GetData() as FriendNotificationData).Friend);
        }

        private void OnFriendRemoved(FriendRemovedMessage msg)
        {
            // Friend removals, sent invites and received invites all resubscribe OnFriendsChanged
            // and then ask the manager for a fresh list.
            _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

            AddSubscribtionForCleanup(_refreshFriendsToken);

            _manager.RefreshFriends();
        }

        void OnFriendInvited(FriendInvitedMessage msg)
        {
            _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

            AddSubscribtionForCleanup(_refreshFriendsToken);

            _manager.RefreshFriends();
		}

        void OnInvitesReceived(FriendInvitesReceivedMessage msg)
        {
            _refreshFriendsToken = _bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged);

            AddSubscribtionForCleanup(_refreshFriendsToken);

            _manager.RefreshFriends();
        }

        private void OnMessagesReceived(FriendMessagesReceivedMessage message)
        {
            // Only the current page's view models are updated; other pages get the flag from
            // UpdateFriendSlot when they are bound.
            foreach (var fsw in _pageContentProvider.GetComponentsForCurrentPage())
            {
	            fsw.HasUnreadMessages = fsw.FriendSlot.Friend != null && _manager.Messages.FriendHasUnreadMessages(fsw.FriendSlot.Friend);
            }
        }
    }
}

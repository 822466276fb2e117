/*
 * Keeps the user's friend list and coordinates friend features over the message bus. The manager
 * creates helpers for invites, visits and messages, initializes them, and requests the friend list
 * at startup. Every PreSimTick in the user's own park asks the service for friend news, and the
 * response is passed to all three helpers. When a friend list arrives, each friend's level is
 * compared with the previous list to raise level-up popups. The list is then replaced and sorted
 * with accepted friends first, the count is stored, and a FriendsChangedMessage is published.
 * FriendSlot pairs a slot state with an optional friend.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using System.Linq;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Input;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendSlot
    {
        private FriendSlotState _state;
        private IFriend _friend;

        /// <summary>
        /// State and friend are fixed at construction; friend defaults to null.
        /// </summary>
        public FriendSlot(FriendSlotState state,IFriend friend = null)
        {
            _state = state;
            _friend = friend;
        }

        public FriendSlotState State
        {
            get
            {
                return _state;
            }
        }

        public IFriend Friend
        {
            get
            {
                return _friend;
            }
        }
    }

    public class FriendsManager : InitializableService, IFriendsManager
    {
        private FriendsService _service;

        private FriendInviteManager _invites;

        private FriendVisitManager _visits;

        private FriendMessagesManager _messages;

        private IUserFriendsInfo _friendsInfo;
        
        /// <summary>
        /// Null until the first friend list arrives, so getFriends_OnComplete skips level-up checks
        /// on the first load.
        /// </summary>
        private List<IFriend> _friends;
        /// <summary>
        /// Becomes true once any loaded list shows a friend with a job-done date. After that
        /// UpdateHelpedFriend is no longer called, so the flag never returns to false.
        /// </summary>
        bool _helpedFriend;

        /// <summary>
        /// The helpers receive this manager and the service here. They are initialized only in
        /// InitializeSelf and deinitialized in DeInitializeSelf.
        /// </summary>
        public FriendsManager(FriendsService service, IMessageBus bus, IInstanceManager instanceManager, IUserFriendsInfo friendsInfo)
            : base(bus)
        {
            _service = service;
            _friendsInfo = friendsInfo;

            _invites = new FriendInviteManager(service, bus, this);
            _visits = new FriendVisitManager(service, bus, this, instanceManager);
            _messages = new FriendMessagesManager(service, bus, this);  
        }


        public override int PriorityNum { get { return 9; } }

        /// <summary>
        /// Set from the size of the last friend list received; zero until the first one arrives.
        /// </summary>
        public int CurrentFriendCount { get; private set; }

        public IUserFriendsInfo FriendsInfo
        {
            get
            { 
                return _friendsInfo;
            }
        }

        public bool HasFriendSlotsLeft
        {
            get
            {
                // Friends in every state, deleted ones included, count toward CurrentFriendCount.
                // Example: with 10 max slots and 10 listed friends the result is false.
                return _friendsInfo.MaxFriendSlots > CurrentFriendCount;
            }
        }

        /// <summary>
        /// IsInitializedSelf is set at the end even though the friend request is only queued.
        /// getFriends_OnComplete sets it again when the list arrives.
        /// </summary>
        protected override void InitializeSelf()
        {
            base.AddSubscribtionForCleanup(_bus.Subscribe<PreSimTickMessage>(OnPreSimTick));
            base.AddSubscribtionForCleanup(_bus.Subscribe<SwitchToOwnParkMessage>(OnSwitchToOwnPark));
            // The handler is attached before RefreshFriends queues the request, so the first reply
            // is caught. DeInitializeSelf detaches it.
            _service.getFriends.OnComplete += getFriends_OnComplete;

            _invites.Initialize();
            _visits.Initialize();
            _messages.Initialize();

            RefreshFriends();


            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _service.getFriends.OnComplete -= getFriends_OnComplete;
            _invites.DeInitialize();
            _visits.DeInitialize();
            _messages.DeInitialize();
        }

        public IFriendInviteManager Invites
        {
            get
            {
                return _invites;
            }
        }

        public IFriendVisitManager Visits
        {
            get {
                return _visits;
            }
        }

        public IFriendMessagesManager Messages
        {
            get
            {
                return _messages;
            }
        }

        public void RefreshFriends()
        {
            // Requests up to MaxFriendSlots friends from offset 0. The reply comes back through
            // getFriends_OnComplete.
            _service.GetFriends(_friendsInfo.MaxFriendSlots, 0);
        }

        public void OnPreSimTick(PreSimTickMessage msg)
        {
            var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

            // Friend news is requested only while the current instance reports IsOwn, and a new
            // request goes out on each such tick.
            if (instanceManager.Current.IsOwn)
            {
                _service.GetFriendNews();
            }
        }

        private void OnSwitchToOwnPark(SwitchToOwnParkMessage msg)
        {
        }

        /// <summary>
        /// Builds a popup with a single OK button and content localized with the friend's name and
        /// new level, then publishes it on the bus.
        /// </summary>
        private void ShowLevelUpMessage(IFriend friend)
        {
            NotificationConfig notification = new NotificationConfig(typeof(Scripts.FriendLevelUpNotification), new [] {new NotificationButton(Loca.Get("alert_button_ok"),null)},new Scripts.FriendLevelUpNotificationData
            {
                Content = Loca.Get("friend_level_up_popup_content",
                "user", friend.Name,
                "level", friend.FriendLevel.ToString())
            });

            _bus.Publish(new ShowPopupMessage(this, notification));
        }

        /// <summary>
        /// Called by GetFriendNewsCommand once the response is parsed. All three helpers receive
        /// the same response object.
        /// </summary>
        public void GetFriendNewsComplete(GetFriendNewsResponse result)
        {
            _visits.FriendNewsReceived(result);
            _invites.FriendNewsReceived(result);
            _messages.FriendsNewsReceived(result);
        }



        /// <summary>
        /// For each friend in the previous list, the first entry in the new data with the same id
        /// is compared. A popup appears only when the level rose, e.g. from 2 to 3. Friends that
        /// joined or left the list raise nothing.
        /// </summary>
        void getFriends_OnComplete(GetFriendsResult result)
        {
            if(_friends != null) {
                foreach (var oldFriend in _friends)
                {
                    foreach (var newFriend in result.data)
                    {
                        if(newFriend.Id == oldFriend.Id) {

                            if(oldFriend.FriendLevel < newFriend.FriendLevel) {
                                ShowLevelUpMessage(newFriend);
                            }

                            break;
                        }
                    }
                }
            }

            // The list is rebuilt from the result and the old objects are dropped. List.Sort is
            // not stable, so friends of equal rank can change order between loads.
            _friends = result.data.Cast<IFriend>().ToList();
            _friends.Sort(SortFriendsByState);

            CurrentFriendCount = _friends.Count;

            _bus.Publish(new FriendsChangedMessage(this, _friends, _friends.Count));

            // Skipped once a helped friend has been found.
            if(!_helpedFriend) {
                UpdateHelpedFriend();
            }

            IsInitializedSelf = true;
        }

        void UpdateHelpedFriend()
        {
            // True if any friend's relation holds an entry whose user id matches that friend's id
            // and has a job-done date set.
            _helpedFriend = _friends.Any(friend =>
            {
                return friend.Relation.Friends.Any(helped =>
                {
                    return helped.UserId == friend.Id && helped.JobDoneDate != null;
                });
            });
        }

        /// <summary>
        /// Ranks null last and Accepted first. Among the other states, Deleted sorts before
        /// FriendInvited and UserInvited, and every other pairing counts as equal. Example:
        /// Accepted against Deleted gives -1, and UserInvited against Deleted gives 1, so Deleted
        /// comes first.
        /// </summary>
        int SortFriendsByState(IFriend x, IFriend y)
        {
            if(x == null)
            {
                if(y == null)
                {
                    return 0;
                }
                return 1;
            }

            if(y == null)
            {
                return -1;
            }

            if(x.State == FriendState.Accepted && y.State != FriendState.Accepted)
            {
                return -1;
            }

            if(x.State != FriendState.Accepted && y.State == FriendState.Accepted)
            {
                return 1;
            }

            if(x.State == FriendState.Accepted && y.State == FriendState.Accepted)
            {
                return 0;
            }

            if(x.State == FriendState.FriendInvited || x.State == FriendState.UserInvited)
            {
                if(y.State == FriendState.Deleted)
                {
                    return 1;
                }
            }

            if(x.State == FriendState.Deleted)
            {
                if(y.State == FriendState.FriendInvited || y.State == FriendState.UserInvited)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}

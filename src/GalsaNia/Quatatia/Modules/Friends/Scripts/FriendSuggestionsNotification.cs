/*
 * Notification that lists friend suggestions in a swipe list and invites the one clicked. A
 * content provider is built in registerServices with update and reset delegates. In Init it
 * receives the suggestions from the notification data and is handed to the swipe list config. Each
 * list entry is bound or cleared through those delegates.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSuggestionsNotification : AbstractNotification<FriendSuggestionsNotificationData>
    {
        public Text Title;

        public SwipeListConfig SwipeListConfig;
        private SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion> _suggestionContentProvider;

        protected override void registerServices()
        {
            base.registerServices();
            // The delegates decide how list items are bound: UpdateFriend assigns a suggestion and
            // ResetFriend clears it.
            _suggestionContentProvider = new SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion>(SwipeListConfig);
            _suggestionContentProvider.UpdateDelegate = UpdateFriend;
            _suggestionContentProvider.ResetDelegate = ResetFriend;
        }

        protected override void ProcessData(FriendSuggestionsNotificationData data)
        {
            Title.text = data.Title;
        }

        protected override void Init()
        {
            base.Init();
            // The provider gets the data before it is passed to SwipeListConfig.
            _suggestionContentProvider.UpdateData(_notificationData.FriendSuggestions);
            SwipeListConfig.UpdateDataProvider(_suggestionContentProvider);
        }

        private void UpdateFriend(FriendSuggestionViewModel vm, VOFriendSuggestion data, int index)
        {
            vm.FriendSuggestion = data;
        }

        private void ResetFriend(FriendSuggestionViewModel vm, int index)
        {
            // Assigning null makes the view model deactivate its own GameObject.
            vm.FriendSuggestion = null;
        }

        public void InviteFriend(GameObject go)
        {
            // The clicked object may be a child of the list item, so the view model is looked up
            // on it and its parents.
            FriendSuggestionViewModel vm = go.GetComponentInParent<FriendSuggestionViewModel>();
            // The notification closes before the invite is created, and the suggestion name is
            // read from the view model after closing.
            Close();
            _serviceLocator.GetService<IFriendsManager>().Invites.CreateInvite(vm.FriendSuggestion.Name);
        }
    }

    public class FriendSuggestionsNotificationData : StandardNotificationData
    {
        /// <summary>
        /// Suggestions shown in the list; passed to the content provider during Init.
        /// </summary>
        public IEnumerable<VOFriendSuggestion> FriendSuggestions { get; set; }
    }
}

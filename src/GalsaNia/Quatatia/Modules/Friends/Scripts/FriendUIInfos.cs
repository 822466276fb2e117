/*
 * Keeps two badge counters in the friends UI in step with the message bus, one for received friend
 * invites and one for unread messages. Each handler hides its badge when the count is zero.
 * Otherwise it shows the badge with the number, but skips the update when the count equals the
 * last one shown. Both subscriptions are made in registerServices and handed to the cleanup list.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine;
using UnityEngine.UI;

using Alvario.Stonies;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendUIInfos : ViewModelBehavior
    {
        public GameObject MessagesDisplay;
        public Text MessagesCount;
        /// <summary>
        /// Last count shown; it starts at 0, so the first non-zero count always shows the badge.
        /// </summary>
        private int _oldMessagesCount;

        public GameObject InviteDisplay;
        public Text InviteCount;
        private int _oldInvitecount;

        protected override void registerServices()
        {
            base.registerServices();

            AddSubscribtionForCleanup(_bus.Subscribe<FriendInvitesReceivedMessage>(OnInvitesReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<UnreadMessagesCountChangedMessage>(OnMessagesCountChanged));
        }

        private void OnInvitesReceived(FriendInvitesReceivedMessage message)
        {
            // Example: counts 3, 3, 0, 3 give show 3, skip, hide, show 3, because hiding also
            // resets the stored count to 0.
            if (message.Count == 0)
            {
                InviteDisplay.SetActive(false);
                _oldInvitecount = message.Count;
            }
            else if (_oldInvitecount != message.Count)
            {
                InviteDisplay.SetActive(true);
                InviteCount.text = message.Count.ToString();
                _oldInvitecount = message.Count;
            }
        }

        private void OnMessagesCountChanged(UnreadMessagesCountChangedMessage message)
        {
            if (message.Count == 0)
            {
                MessagesDisplay.SetActive(false);
                _oldMessagesCount = message.Count;
            }
            else if (_oldMessagesCount != message.Count)
            {
                MessagesDisplay.SetActive(true);
                MessagesCount.text = message.Count.ToString();
                _oldMessagesCount = message.Count;
            }
        }
    }
}

/*
 * Chat panel for one friend. It requests the friend's messages through IFriendsManager and renders
 * whatever FriendMessagesReceivedMessage the bus delivers as one rich-text block, scrolled to the
 * newest line. Sending a message also triggers a new request. The friend is supplied by
 * FriendDetails.
 */
using System.Security.Policy;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using System.Text;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendMessages : ViewModelBehavior
    {
        public Text Messages;
        public ScrollRect ScrollableArea;
        public InputField Input;

        private IFriend _friend;

        private IFriendsManager _friends;

        public IFriend Friend
        {
            get { return _friend; }
            set
            {
                // Assigning a friend does not request messages; that happens in Init, after a
                // send, or through RefreshMessages.
                _friend = value;
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _friends = _serviceLocator.GetService<IFriendsManager>();
        }

        protected override void Init()
        {
            base.Init();
            // The subscription is registered for cleanup so the handler is released together with
            // this behaviour.
            AddSubscribtionForCleanup(_bus.Subscribe<FriendMessagesReceivedMessage>(OnMesssagesReceived));
            // Messages are requested at Init only if a friend is already assigned.
            if (Friend != null)
            {
                RefreshMessages();
            }
        }

        public void SendInput()
        {
            // Only non-empty input to an accepted friend is sent; the field is cleared after
            // sending.
            if (Input.text != string.Empty && Friend.State == FriendState.Accepted)
            {
                _friends.Messages.SendMessage(Friend, Input.text);
                Input.text = string.Empty;
            }
            // A refresh is requested even when nothing was sent.
            RefreshMessages();
        }

        private void RefreshMessages()
        {
            if (_friends != null)
            {
                // The message text is not set here; it is rebuilt only when a
                // FriendMessagesReceivedMessage reaches OnMesssagesReceived.
                _friends.Messages.GetMessages(Friend);
            }
        }

        /// <summary>
        /// Rebuilds the whole text from the message's sequence and uses the currently assigned
        /// Friend to tell sides apart.
        /// </summary>
        private void OnMesssagesReceived(FriendMessagesReceivedMessage message)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var m in message.Messages)
            {
                // Lines from the friend are grey with the friend's name; all others are black with
                // the localized player label.
                if (m.Sender == Friend.Id)
                {
                    builder.Append("<color=grey>");
                    builder.Append("<b>");
                    builder.Append(Friend.Name);
                }
                else
                {
                    builder.Append("<color=black>");
                    builder.Append("<b>");
                    builder.Append(Loca.Get("friend_message_sender_player"));
                }
                builder.Append(": </b>");
                builder.Append(m.Message);
                // A friend line ends up as <color=grey><b>Name: </b>text</color> followed by a
                // newline.
                builder.Append("</color>\n");
            }
            Messages.text = builder.ToString();

            // Forcing a canvas update first lets the content size reflect the new text, so setting
            // the normalized position to 0 scrolls to the bottom.
            Canvas.ForceUpdateCanvases();
            ScrollableArea.verticalNormalizedPosition = 0;
        }
    }
}

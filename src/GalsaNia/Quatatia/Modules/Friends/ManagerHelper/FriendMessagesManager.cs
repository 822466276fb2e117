/*
 * Sends and fetches friend chat messages through FriendsService and turns service completions into
 * bus messages. FriendsWithMessages comes from friend news and tracks which friends have unread
 * messages. Fetching a friend's messages removes that friend from the list and publishes the new
 * unread count.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Helper;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
	public class FriendMessagesManager : IFriendMessagesManager
	{
		private FriendsService _service;
		private IMessageBus _bus;
		private IFriendsManager _manager;

		public FriendMessagesManager(FriendsService service,
			IMessageBus bus,
			IFriendsManager manager)
		{
			_service = service;
			_bus = bus;
			_manager = manager;
		}

		/// <summary>
		/// This stays null until friend news arrives. Every reader treats null as no unread
		/// messages.
		/// </summary>
		public List<MongoId> FriendsWithMessages { get; set; }

		public void Initialize()
		{
			_service.sendMessage.OnComplete += sendMessage_OnComplete;
			_service.getMessages.OnComplete += getMessages_OnComplete;
		}

		public void DeInitialize()
		{
			_service.sendMessage.OnComplete -= sendMessage_OnComplete;
			_service.getMessages.OnComplete -= getMessages_OnComplete;
		}

		public void SendMessage(IFriend friend, string message)
		{			
			_service.SendMessage(friend.InviteId, message);
		}

		public void GetMessages(IFriend friend)
		{
			// The fetch request goes out even when no list exists yet. Only the unread bookkeeping
			// is skipped.
			_service.GetMessages(friend.InviteId);

			if (FriendsWithMessages == null)
			{
				return;
			}

			// Remove drops at most one matching id. The count is published even when the friend
			// was not in the list.
			FriendsWithMessages.Remove(friend.Id);
			_bus.Publish(new UnreadMessagesCountChangedMessage(this, FriendsWithMessages.Count));
		}

		public void FriendsNewsReceived(GetFriendNewsResponse response)
		{
			FriendsWithMessages = response.FriendsWithMessages;

			// News with an empty or null list publishes nothing, so a zero count is never sent
			// from here.
			if (FriendsWithMessages != null && FriendsWithMessages.Count > 0)
			{
				_bus.Publish(new UnreadMessagesCountChangedMessage(this, FriendsWithMessages.Count));
			}
		}

		public bool FriendHasUnreadMessages(IFriend friend)
		{
			return FriendsWithMessages != null && FriendsWithMessages.Contains(friend.Id);
		}

		private void sendMessage_OnComplete(FriendMessageResult response)
		{
            // Only the double and spam results open a popup. Every other result is silent.
            if (response == FriendMessageResult.MESSAGE_RESULT_ERROR_DOUBLE)
            {
				_bus.Publish(new ShowTextMessage(this, Loca.Get("popup_content_message_result_error_double"), Loca.Get("popup_title_message_result_error"), string.Empty));
            }
            else if (response == FriendMessageResult.MESSAGE_RESULT_ERROR_SPAM)
            {
				_bus.Publish(new ShowTextMessage(this, Loca.Get("popup_content_message_result_error_spam"), Loca.Get("popup_title_message_result_error"), string.Empty));
            }
		}

		private void getMessages_OnComplete(List<VOMessage> response)
		{
			// Each VOMessage is cast to IFriendMessage lazily, when the receiver enumerates the
			// sequence.
			_bus.Publish(new FriendMessagesReceivedMessage(this, response.Cast<IFriendMessage>()));
		}
	}
}

/*
 * Runs the friend-invite flow between popups and FriendsService. Public methods publish
 * ShowPopupMessage with buttons, and the button callbacks send service requests. The service
 * completion events, attached in Initialize and detached in DeInitialize, turn results into
 * further popups and bus messages. A local count of pending invites is seeded by friend news,
 * lowered on each accept completion and republished through FriendInvitesReceivedMessage.
 * Initialize has to run before any completion can be handled.
 */
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Helper;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends.Backend;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
	public class FriendInviteManager : IFriendInviteManager
	{
		private FriendsService _service;
		private IMessageBus _bus;
		private IFriendsManager _manager;
		/// <summary>
		/// Set from friend news in FriendNewsReceived and decremented in acceptInvite_OnComplete.
		/// Both paths publish the new value.
		/// </summary>
		private int _currentInvites;

		public FriendInviteManager(FriendsService service,
			IMessageBus bus,
			IFriendsManager manager)
		{
			_service = service;
			_bus = bus;
			_manager = manager;
		}

		public void Initialize()
		{
			_service.createInvite.OnComplete += createInvite_OnComplete;
			_service.acceptInvite.OnComplete += acceptInvite_OnComplete;
			_service.deleteInvite.OnComplete += deleteInvite_OnComplete;
			_service.getFriendSuggestions.OnComplete += getFriendSuggestions_OnComplete;
		}

		public void DeInitialize()
		{
			_service.createInvite.OnComplete -= createInvite_OnComplete;
			_service.acceptInvite.OnComplete -= acceptInvite_OnComplete;
			_service.deleteInvite.OnComplete -= deleteInvite_OnComplete;
			_service.getFriendSuggestions.OnComplete -= getFriendSuggestions_OnComplete;
		}

		public void CreateInvite(string name)
		{
			_service.CreateInvite(name);
		}

		/// <summary>
		/// With a free slot, this shows the invite popup. Its first button sends the typed name
		/// through OnInviteClosed, and its second button requests suggestions. Without a free slot,
		/// only a text message about the slot limit is shown.
		/// </summary>
		public void OpenFriendInvite()
		{
			if (_manager.HasFriendSlotsLeft)
			{
				_bus.Publish(new ShowPopupMessage(this, typeof(FriendInviteNotification), new NotificationButton[] {
					new NotificationButton(Loca.Get("friend_invite_phase_1_further"), OnInviteClosed),
					new NotificationButton(Loca.Get("friend_invite_suggest_friends"), OnSuggestFriends)
					},
					new StandardNotificationData() { 
						Title = Loca.Get("friend_invite_title"), 
					}));
			}
			else
			{
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("friend_invite_max_slots_reached_content"), Loca.Get("friend_invite_max_slots_reached_title"), "beratheradon"));
			}
		}

		/// <summary>
		/// Both buttons read Friend from FriendNotificationData to get the invite id, so that data
		/// type has to stay. Decline reuses the delete handler.
		/// </summary>
		public void AcceptInvite(IFriend friend)
		{
			_bus.Publish(new ShowPopupMessage(this, typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton(Loca.Get("button_accept_friend"), OnFriendInviteAccept),
				new NotificationButton(Loca.Get("button_decline_friend"), OnDeleteFriendInviteAccept)
				},
				new FriendNotificationData() { 
					Title = Loca.Get("friends_invite_title"), 
					Content = Loca.Get("friends_invite_message", new string[] { "user", friend.Name }),
					Friend = friend,
					Icon = "avatars/"+friend.AvatarId,
				}));
		}

		/// <summary>
		/// The confirmation has only a yes button, which deletes the invite through the same
		/// handler as declining.
		/// </summary>
		public void DeleteInvite(IFriend friend)
		{
			_bus.Publish(new ShowPopupMessage(this, typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton(Loca.Get("alert_button_yes"), OnDeleteFriendInviteAccept),
				},
				new FriendNotificationData() { 
					Title = Loca.Get("friends_delete_invite_title"), 
					Content = Loca.Get("friends_delete_invite_message", new string[] { "user", friend.Name }),
					Friend = friend,
					Icon = "avatars/"+friend.AvatarId,
				}));
		}

		public void FriendNewsReceived(GetFriendNewsResponse result)
		{
			_currentInvites = result.CurrentInvites;
			_bus.Publish(new FriendInvitesReceivedMessage(this, result.CurrentInvites));
		}

		private void OnInviteClosed(INotification notification)
		{
			// This cast relies on the popup type that OpenFriendInvite passes,
			// FriendInviteNotification.
			FriendInviteNotification n = (FriendInviteNotification)notification;
			CreateInvite(n.InputField.text);
		}

		private void createInvite_OnComplete(ValidateInviteResult response)
		{
			// A null title means no popup. The Deleted, UserInvited and New states leave it null,
			// and Occupied and Amount keep the default icon.
			string title = null;
			string icon = "freundschaftkündigen";
			bool isError = false;

			switch (response.State)
			{
				case ValidateInviteState.Deleted:
				case ValidateInviteState.UserInvited:
				case ValidateInviteState.New:
					break;
				case ValidateInviteState.Occupied:
					title = Loca.Get("friend_invite_view_model_slot_occupied", new string[] { "player", response.Username });
					break;
				case ValidateInviteState.Invite:
					title = Loca.Get("friend_invite_view_model_already_in_list", new string[] { "player", response.Username });
					icon = "icon_finish";
					break;
				case ValidateInviteState.Accepted:
					title = Loca.Get("friend_invite_view_model_friendship_list", new string[] { "player", response.Username });
					icon = "icon_finish";
					break;
				case ValidateInviteState.Amount:
					title = Loca.Get("friend_invite_view_model_too_many_friends", new string[] { "player", response.Username });
					break;
				case ValidateInviteState.Blocked:
					title = Loca.Get("friend_invite_view_model_blocked");
					icon = "error";
					break;
				case ValidateInviteState.ConnectionError:
					title = Loca.Get("generic_connection_error_action");
					icon = "error";
					break;
				case ValidateInviteState.Friendfeature:
					title = Loca.Get("friend_invite_friend_feature_disabled");
					icon = "error";
					break;
				// Every state not listed lands here, and it is the only case flagged as an error.
				// Its OK button goes through OnValidateMessageClosed, which opens the invite popup
				// again so a name can be re-entered.
				default:
					title = Loca.Get("friend_invite_view_model_unknown_user");
					icon = "error";
					isError = true;
					break;
			}

			if (title != null)
			{
				NotificationConfig config;

				if (isError)
				{
					config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton(Loca.Get("alert_button_ok"), OnValidateMessageClosed)
				},
					new StandardNotificationData()
					{
						Title = Loca.Get("friend_invite_title"),
						Content = title,
						Icon = icon,
					});
				}
				else
				{
					config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton(Loca.Get("alert_button_ok"))
				},
					new StandardNotificationData()
					{
						Title = Loca.Get("friend_invite_title"),
						Content = title,
						Icon = icon,
					});
				}

				_bus.Publish(new ShowPopupMessage(this, config));
			}

			// Published for every validation result, whether or not a popup was shown.
			_bus.Publish(new FriendInvitedMessage(this));
		}

		private void OnValidateMessageClosed(INotification notification)
		{
			OpenFriendInvite();
		}

		private void OnSuggestFriends(INotification notification)
		{
			_service.GetFriendSuggestions();
		}

		private void getFriendSuggestions_OnComplete(List<VOFriendSuggestion> response)
		{
			NotificationConfig config;

			// Show "No suggestions available" if we dont get any
			if (response.Count > 0)
			{
				config = new NotificationConfig(typeof(FriendSuggestionsNotification), new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_cancel"))
				},
					new FriendSuggestionsNotificationData()
					{
						Title = Loca.Get("popup_friend_suggestions_title"),
						FriendSuggestions = response
					});
			}
			else
			{
				config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_ok"))
				},
					new StandardNotificationData()
					{
						Title = Loca.Get("popup_no_friend_suggestions_found_title"),
						Content = Loca.Get("popup_no_friend_suggestions_found_content"),
						Icon = "error"
					});
			}

			_bus.Publish(new ShowPopupMessage(this, config));
		}

		private void OnFriendInviteAccept(INotification notification)
		{
			// The data is read with an `as` cast, and only the friend's InviteId goes to the
			// service.
			_service.AcceptInvite((notification.GetData() as FriendNotificationData).Friend.InviteId);
		}

		private void acceptInvite_OnComplete(AcceptInviteResult response)
		{
			// Only the Deleted and Amount failure reasons show an error. Any other failure passes
			// without a message.
			if (!response.Success && response.Reason == ValidateInviteState.Deleted)
			{
				ShowError(Loca.Get("friends_invite_returned_text"));
			}
			else if (!response.Success && response.Reason == ValidateInviteState.Amount)
			{
				ShowError(Loca.Get("friends_your_list_full_text"));
			}

			// The count drops by one for each completion, success or not, and the new value is
			// published.
			_currentInvites--;
			
			_bus.Publish(new FriendInvitesReceivedMessage(this, _currentInvites));
		}

		private void OnDeleteFriendInviteAccept(INotification notification)
		{
			_service.DeleteInvite((notification.GetData() as FriendNotificationData).Friend.InviteId);
		}

		private void deleteInvite_OnComplete(bool response)
		{
			// The boolean result is not read; FriendRemovedMessage is published either way.
			_bus.Publish(new FriendRemovedMessage(this));
		}

		private void ShowError(string message)
		{
			_bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, message));
		}
	}
}

/*
 * Drives one Unity list row for a friend slot. Assigning FriendSlot calls Refresh. Refresh clears
 * the help indicators and the level badge, marks the row as selected when its friend is the one
 * shown in the parent FriendsWindow's details, and then picks a layout. An open slot gets an
 * invite prompt, a closed slot gets a lock with its price, and an occupied slot gets a layout for
 * the friend's state. UnlockPrice is only read inside Refresh, so it must be set before FriendSlot
 * for the price to appear.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendViewModel : ViewModelBehavior
	{
		public Text Name;
		public Text Info;
		public Image Avatar;
		public Image NewsIcon;
		public Button AcceptButton;
		public Button DeleteButton;
		public GameObject LockedComponent;
		public Text UnlockPriceText;
		public Image InviteIcon;
		public Image SelectedBackground;
		public GameObject BothHelped;
		public GameObject UserHelped;
		public GameObject FriendHelped;
		public GameObject NooneHelped;
		public Text CurrentFriendLevel;
		
		private FriendSlot _friendSlot;
		public IPrice UnlockPrice;
		private bool _hasUnreadMessages;

		/// <summary>
		/// The setter refreshes on every assignment, even when the value is unchanged. Refresh
		/// needs every UI reference assigned and a FriendsWindow among the row's parents.
		/// </summary>
		public FriendSlot FriendSlot 
		{
			get { return _friendSlot; }
			set 
			{ 
				_friendSlot = value; 
				Refresh();
			}
		}

		/// <summary>
		/// The icon toggles at once. The stored flag is applied again by Refresh only for occupied
		/// slots; open and closed slots always hide the icon.
		/// </summary>
		public bool HasUnreadMessages 
		{
			get { return _hasUnreadMessages; }
			set 
			{ 
				_hasUnreadMessages = value;
				NewsIcon.gameObject.SetActive(value);
			}
		}

		protected virtual void Refresh()
		{
			// This reset hides all four help indicators and the level badge, so that at most one
			// branch below turns one of them back on.
			Info.gameObject.SetActive(true);
			BothHelped.SetActive(false);
			UserHelped.SetActive(false);
			FriendHelped.SetActive(false);
			NooneHelped.SetActive(false);
			// The parent object of the level text is the whole badge, so hiding it hides the text
			// too.
			CurrentFriendLevel.transform.parent.gameObject.SetActive(false);
			
			CheckForSelectedFriend();

			if (FriendSlot.State == FriendSlotState.Open)
			{
				Info.text = _serviceLocator.GetService<ILocalization>().GetString("friend_request_new_invite");

				Name.gameObject.SetActive(false);
				AcceptButton.gameObject.SetActive(false);
				DeleteButton.gameObject.SetActive(false);
				Avatar.gameObject.SetActive(false);
				NewsIcon.gameObject.SetActive(false);
				LockedComponent.SetActive(false);
				InviteIcon.gameObject.SetActive(true);
			}
			else if (FriendSlot.State == FriendSlotState.Closed)
			{
				Info.text = string.Empty;

				Name.gameObject.SetActive(false);
				AcceptButton.gameObject.SetActive(false);
				DeleteButton.gameObject.SetActive(false);
				Avatar.gameObject.SetActive(false);
				NewsIcon.gameObject.SetActive(false);
				LockedComponent.SetActive(true);
				// When UnlockPrice is null, the price label is left blank instead of showing an
				// amount.
				UnlockPriceText.text = UnlockPrice != null ? UnlockPrice.Amount.ToString() : string.Empty;
				InviteIcon.gameObject.SetActive(false);
			}
			else
			{
				Name.text = FriendSlot.Friend.Name;
				NewsIcon.gameObject.SetActive(_hasUnreadMessages);
				LockedComponent.SetActive(false);
                InviteIcon.gameObject.SetActive(false);
				// This holds the text that ends up in Info. It stays empty for Accepted and for
				// any friend state the switch does not list.
				string accept = string.Empty;

				switch (FriendSlot.Friend.State)
				{
					case FriendState.Accepted:
						accept = string.Empty;
						Name.gameObject.SetActive(true);
						AcceptButton.gameObject.SetActive(false);
						DeleteButton.gameObject.SetActive(true);
						Avatar.gameObject.SetActive(true);

						// Exactly one of the four indicators is shown. Both checks true gives
						// BothHelped, only FriendHelped gives FriendHelped, only HelpedFriend
						// gives UserHelped, and neither gives NooneHelped.
						if (FriendSlot.Friend.Relation.FriendHelped(FriendSlot.Friend.Id) && FriendSlot.Friend.Relation.HelpedFriend(FriendSlot.Friend.Id))
						{
							BothHelped.SetActive(true);
						}
						else if (FriendSlot.Friend.Relation.FriendHelped(FriendSlot.Friend.Id))
						{
							FriendHelped.SetActive(true);
						}
						else if (FriendSlot.Friend.Relation.HelpedFriend(FriendSlot.Friend.Id))
						{
							UserHelped.SetActive(true);
						}
						else
						{
							NooneHelped.SetActive(true);
						}
						
						CurrentFriendLevel.transform.parent.gameObject.SetActive(true);
						// Appending an empty string turns the numeric level into text.
						CurrentFriendLevel.text = FriendSlot.Friend.FriendLevel + string.Empty;

						break;
					case FriendState.Deleted:
						accept = _serviceLocator.GetService<ILocalization>().GetString(
							"friend_request_deleted", new string[] { 
							"friend_name", FriendSlot.Friend.Name });

						Name.gameObject.SetActive(false);
						AcceptButton.gameObject.SetActive(false);
						DeleteButton.gameObject.SetActive(false);
						Avatar.gameObject.SetActive(false);

						break;
					case FriendState.FriendInvited:
						accept = _serviceLocator.GetService<ILocalization>().GetString(
							"friend_request_friend_invited", new string[] { 
							"friend_name", FriendSlot.Friend.Name });

						Name.gameObject.SetActive(false);
						AcceptButton.gameObject.SetActive(true);
						DeleteButton.gameObject.SetActive(true);
						Avatar.gameObject.SetActive(false);

						break;
					case FriendState.UserInvited:
						accept = _serviceLocator.GetService<ILocalization>().GetString(
							"friend_request_user_invited", new string[] { 
							"friend_name", FriendSlot.Friend.Name,
							"invite_date", DateUtils.DateOnlyString(FriendSlot.Friend.Relation.Created.DateTime) });

						Name.gameObject.SetActive(false);
						AcceptButton.gameObject.SetActive(false);
						DeleteButton.gameObject.SetActive(true);
						Avatar.gameObject.SetActive(false);

						break;
				}

				Info.text = accept;

				// The sprite is set even in states that hide the avatar. A null AvatarId falls
				// back to the missing icon.
				if (_friendSlot.Friend.AvatarId != null)
				{
					Avatar.sprite = IconUtils.GetIcon("avatars/" + FriendSlot.Friend.AvatarId);
				}
				else
				{
					Avatar.sprite = IconUtils.GetIcon("icon_missing_production");
				}
			}
		}

		public void CheckForSelectedFriend()
		{
			// Both values are interface-typed, so == compares object references. An equal but
			// separate friend object does not count as selected.
			IFriend f = GetComponentInParent<FriendsWindow>().Details.Friend;

			if (f != null && f == _friendSlot.Friend)
			{
				SelectedBackground.gameObject.SetActive(true);
			}
			else
			{
				SelectedBackground.gameObject.SetActive(false);
			}
		}
	}
}

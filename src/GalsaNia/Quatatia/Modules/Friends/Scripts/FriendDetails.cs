/*
 * Detail panel for one selected friend, switching between an info view and the FriendMessages chat
 * view. Assigning Friend decides whether to return to the info view, refreshes the info widgets,
 * and passes the friend on to the chat. The refresh toggles widgets by whether a friend is set,
 * fills names, avatar and age counts, then draws the level bar. For accepted friends, it also
 * shows exactly one of four help-state indicators and one of two visit buttons.
 */
using UnityEngine.UI;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendDetails : ViewModelBehavior
    {
        public Text Title;
        public Text EvoLevel;
        public Image Avatar;
        public ProgressBar XpBar;
        public Text CurrentFriendLevel;
        public Text NextFriendLevel;

        public Text ExtensionCount;
        public Text ChildCount;
        public Text TeenCount;
        public Text AdultCount;
        public Text OldCount;

        public Text HelperText;

        public GameObject BothHelped;
        public GameObject UserHelped;
        public GameObject FriendHelped;
        public GameObject NooneHelped;

        public FriendMessages Messages;
        public GameObject Infos;

        public Button MessagesButton;
        public Button VisitFriendButton;
        public Button VisitFriendViewModeButton;

        public GameObject FriendLevelComponent;

        private IFriend _friend;

        /// <summary>
        /// Reassigning the same friend id keeps whichever view is open. A different friend, or null
        /// on either side, forces the info view.
        /// </summary>
        public IFriend Friend
        {
            get { return _friend; }
            set
            {
                // Starts true so that any assignment involving null switches back to the info
                // view.
                bool forceInfos = true;
                if (_friend != null && value != null)
                {
                    forceInfos = _friend.Id != value.Id;
                }

                _friend = value;

                if (forceInfos)
                {
                    // ShowInfos runs before Refresh, so the info view is active and Refresh does
                    // not skip its work after a friend change.
                    ShowInfos();
                }
                Refresh();
                // The chat view gets the friend after the info refresh; setting it there does not
                // reload the messages by itself.
                Messages.Friend = value;
            }
        }

        public void ShowInfos()
        {
            Infos.SetActive(true);
            Messages.gameObject.SetActive(false);
        }

        public void ShowMessages()
        {
            Infos.SetActive(false);
            Messages.gameObject.SetActive(true);
        }


        /// <summary>
        /// Does nothing while the chat view is showing, so reassigning the same friend then leaves
        /// the info widgets stale until the next refresh with Infos active.
        /// </summary>
        private void Refresh()
        {
            if (!Infos.gameObject.activeSelf)
            {
                //we don't refresh, when not viewing we use more cpu
                return;
            }

            // Visibility is set before the null check, so a null friend hides every detail widget
            // and shows only the placeholder title.
            RefreshGameObjects();

            if (Friend == null)
            {
                Title.text = Loca.Get("friends_no_friends_selected");
                return;
            }
            Title.text = Loca.Get("friends_info_head", "username", Friend.Name);

            // A friend without an avatar id gets a fallback icon instead of an avatars/ path.
            if (Friend.AvatarId != null)
            {
                Avatar.sprite = IconUtils.GetIcon("avatars/" + Friend.AvatarId);
            }
            else
            {
                Avatar.sprite = IconUtils.GetIcon("icon_missing_production");
            }

            EvoLevel.text = Loca.Get("friends_info_evolevel", "level", Friend.Evolevel.ToString());
            ExtensionCount.text = Loca.Get("friends_info_extensions", "extensions", Friend.FriendExtensions.ToString());
            ChildCount.text = Friend.ChildCount.ToString();
            TeenCount.text = Friend.TeenCount.ToString();
            AdultCount.text = Friend.AdultCount.ToString();
            OldCount.text = Friend.OldCount.ToString();
            // Visiting is possible only if the friend has at least one person of any age; counts
            // of 0, 0, 0 and 0 disable the button.
            VisitFriendButton.interactable = (Friend.OldCount + Friend.AdultCount + Friend.TeenCount + Friend.ChildCount) > 0;
            UpdateFriendLevelInfo();
        }

        /// <summary>
        /// Each detail widget (or its parent) is visible exactly when a friend is set.
        /// UpdateFriendLevelInfo can afterwards hide the messages button and level component again.
        /// </summary>
        private void RefreshGameObjects()
        {
            FriendLevelComponent.gameObject.SetActive(Friend != null);
            EvoLevel.gameObject.SetActive(Friend != null);
            Avatar.transform.parent.gameObject.SetActive(Friend != null);
            XpBar.gameObject.SetActive(Friend != null);
            CurrentFriendLevel.gameObject.SetActive(Friend != null);
            NextFriendLevel.gameObject.SetActive(Friend != null);
            ExtensionCount.transform.parent.gameObject.SetActive(Friend != null);
            ChildCount.transform.parent.gameObject.SetActive(Friend != null);
            TeenCount.transform.parent.gameObject.SetActive(Friend != null);
            AdultCount.transform.parent.gameObject.SetActive(Friend != null);
            OldCount.transform.parent.gameObject.SetActive(Friend != null);
            MessagesButton.gameObject.SetActive(Friend != null);
        }

        private void UpdateFriendLevelInfo()
        {
            int currentLevel = Friend.FriendLevel;
            CurrentFriendLevel.text = currentLevel.ToString();
            NextFriendLevel.text = (currentLevel + 1).ToString();
            // The bar spans from the XP needed for the current level to that for the next. At
            // level 4 it runs from GetXpForLevel(4) to GetXpForLevel(5), with CurrentXp as the
            // fill.
            XpBar.MinAmount = Friend.GetXpForLevel(currentLevel);
            XpBar.MaxAmount = Friend.GetXpForLevel(currentLevel + 1);
            XpBar.CurrentAmount = Friend.CurrentXp;
            XpBar.UpdateBar();

            // Chat is only offered to accepted friends, overriding the visibility set in
            // RefreshGameObjects.
            if (Friend.State != FriendState.Accepted)
            {
                MessagesButton.gameObject.SetActive(false);
            }
            FriendLevelComponent.gameObject.SetActive(Friend.State == FriendState.Accepted);

            // activeInHierarchy also requires every parent to be active. When this block is
            // skipped, the helper text, indicators and visit buttons keep whatever state they had
            // before.
            if (FriendLevelComponent.activeInHierarchy)
            {
                // Exactly one visit button shows: the normal one until the user has helped this
                // friend, then the view-mode one.
                VisitFriendButton.gameObject.SetActive(!Friend.Relation.HelpedFriend(Friend.Id));
                VisitFriendViewModeButton.gameObject.SetActive(Friend.Relation.HelpedFriend(Friend.Id));

                // All four indicators are cleared first so that only the branch chosen below stays
                // visible.
                BothHelped.SetActive(false);
                UserHelped.SetActive(false);
                FriendHelped.SetActive(false);
                NooneHelped.SetActive(false);
                // Both directions helped takes precedence; otherwise friend-only, then user-only,
                // then neither.
                if (Friend.Relation.FriendHelped(Friend.Id) && Friend.Relation.HelpedFriend(Friend.Id))
                {
                    HelperText.text = Loca.Get("friends_info_all_helped", "friend_name", Friend.Name);
                    BothHelped.SetActive(true);
                }
                else if (Friend.Relation.FriendHelped(Friend.Id))
                {
                    HelperText.text = Loca.Get("friends_friend_helped", "friend_name", Friend.Name);
                    FriendHelped.SetActive(true);
                }
                else if (Friend.Relation.HelpedFriend(Friend.Id))
                {
                    HelperText.text = Loca.Get("friends_user_helped", "friend_name", Friend.Name);
                    UserHelped.SetActive(true);
                }
                else
                {
                    HelperText.text = Loca.Get("friends_no_one_helped", "friend_name", Friend.Name);
                    NooneHelped.SetActive(true);
                }
            }
        }
    }
}

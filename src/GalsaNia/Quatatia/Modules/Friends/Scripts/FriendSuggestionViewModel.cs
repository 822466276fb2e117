/*
 * List item for one friend suggestion. Assigning a suggestion fills its name, level and avatar and
 * shows the item; null hides it. Each text or image field is optional.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSuggestionViewModel : ViewModelBehavior
    {
        public Text FriendName;
        public Text FriendLevel;
        public Image UserAvatar;

        VOFriendSuggestion _vo;
        public VOFriendSuggestion FriendSuggestion
        {
            get { return _vo; }
            set { _vo = value; Refresh(); }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            // Refreshing at wake hides items that have no suggestion yet.
            Refresh();
        }

        void Refresh()
        {
            if (FriendSuggestion == null)
            {
                // A null suggestion deactivates the whole item; this is how ResetFriend in the
                // suggestions list hides recycled entries.
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            if (FriendName != null)
            {
                FriendName.text = _vo.Name;
            }

            if (FriendLevel != null)
            {
                FriendLevel.text = _vo.Level.ToString();
            }

            if (UserAvatar != null)
            {
                // A null or empty avatar id falls back to the male avatar icon.
                UserAvatar.sprite = IconUtils.GetIcon("avatars/" + (!string.IsNullOrEmpty(_vo.Settings.AvatarId) ? _vo.Settings.AvatarId : "male"));
            }
        }
    }
}

/*
 * Level bar for one friend. Assigning Friend refreshes the XP range, the current fill and the
 * current and next level labels.
 */
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendLevelBar : MonoBehaviour
    {
        public ProgressBar XpBar;
        public Text CurrentLevel;
        public Text TargetLevel;

        private IFriend _friend;

        public IFriend Friend
        {
            get { return _friend; }
            set { _friend = value; Refresh(); }
        }

        private void Refresh()
        {
            // Assigning null leaves the previous values on screen. For level 2, the bar runs from
            // GetXpForLevel(2) to GetXpForLevel(3), and the labels read 2 and 3.
            if (Friend != null)
            {
                int currentLevel = Friend.FriendLevel;
                XpBar.MinAmount = Friend.GetXpForLevel(currentLevel);
                XpBar.MaxAmount = Friend.GetXpForLevel(currentLevel + 1);
                XpBar.CurrentAmount = Friend.CurrentXp;
                CurrentLevel.text = currentLevel.ToString();
                TargetLevel.text = (currentLevel + 1).ToString();
            }
        }
    }
}

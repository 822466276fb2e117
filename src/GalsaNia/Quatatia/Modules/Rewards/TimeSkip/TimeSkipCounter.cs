/*
 * Shows one time-skip slot as an icon, fully opaque when IsAvavilable and at alpha 0.33 otherwise;
 * assigning Data redraws it, and Data must be non-null before Refresh runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Rewards.TimeSkip
{
    public class TimeSkipCount : MonoBehaviour
    {
        public Image Icon;

        private VOTimeSkipCount _data;

        public VOTimeSkipCount Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            Icon.sprite = _data.Icon;
            // Only alpha changes, keeping the icon's tint.
            Color newColor = Icon.color;
            if (_data.IsAvavilable)
            {
                newColor.a = 1.0f;
            }
            else
            {
                newColor.a = 0.33f;
            }
            Icon.color = newColor;
        }
    }

    public class VOTimeSkipCount
    {
        public Sprite Icon;
        public bool IsAvavilable;
    }
}

using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Gifts.Scripts
{
    /// <summary>
    /// Shows one daily gift as a list cell: localised title and description plus an icon, all keyed
    /// by the gift id, dimmed unless granted.
    /// </summary>
    public class DailyGiftViewModel : MonoBehaviour, IViewModel
    {
        public Text Title;
        public Text Description;
        public Image Icon;
        public Image Background;

        IGift _gift;

        public IGift Gift
        {
            set
            {
                // Refresh runs only when a different gift reference is assigned. Assigning null
                // hides the cell.
                if (value != _gift)
                {
                    _gift = value;
                    Refesh();
                }
            }
        }

        void Refesh()
        {
            if (_gift == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                Title.text = Loca.Get("daily_gifts_" + _gift.Id + "_name");
                Description.text = Loca.Get("daily_gifts_" + _gift.Id + "_description");
                Icon.sprite = Resources.Load<Sprite>("Sprites/Icons/Gifts/Daily/" + _gift.Id);
            }
        }

        public bool Granted
        {
            set
            {
                // Granted gifts use full white. Others use RGB at 0.5 with alpha forced back to 1,
                // so they look darker but not transparent.
                var color = (Color.white) * (value ? 1f : 0.5f);
                color.a = 1f;
                Icon.color = color;
                Background.color = color;
            }
        }
    }
}

/*
 * Standard popup that fills the title, text, optional subtitle, an icon and a row of price entries
 * from StandardNotificationData. Each price entry is created from PricePrefab under PriceContainer
 * and tracked in _prices. The next ProcessData call uses that list to destroy the old entries
 * before it builds a new row.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    using Core.Utils;
    using Helper;
    using Payment;
    using StoryTasks;
    using UnityEngine;

    using Logger = GalsaNia.Core.Utils.Logger;
    using PriceDisplayConfig = Scripts.PriceDisplayConfig;

    public class StandardNotification : AbstractNotification<StandardNotificationData>
    {
        public Image Icon;

        public Text TextLabel;
        public Text TitleLabel;

        public Text SubTitle;

        public GameObject PricePrefab;

        public LayoutGroup PriceContainer;

        public GameObject DataDisplayPrefab;

        /// <summary>
        /// Price views created by the last ProcessData call. This popup owns them and destroys them
        /// on the next call.
        /// </summary>
        private List<PriceDisplayConfig> _prices;

        public Animator animator;

        public StandardNotification()
        {
            // Created in the constructor so the list exists before the first ProcessData call.
            _prices = new List<PriceDisplayConfig>();
        }

        protected override void ProcessData(StandardNotificationData data)
        {
            // Stores the data and the close callback directly, without a base call.
            _notificationData = data;

            _onClose = data.OnClose;

            TitleLabel.text = _notificationData.Title;
            TextLabel.text = _notificationData.Content;

            if (SubTitle != null && !string.IsNullOrEmpty(data.SubTitle))
            {
                SubTitle.text = data.SubTitle;
                SubTitle.gameObject.SetActive(true);
            }
            else if (SubTitle != null)
            {
                SubTitle.gameObject.SetActive(false);
            }

            if (Icon != null)
            {
                Icon.gameObject.SetActive(false);
            }

            // A missing icon name is written back into the caller's data object as the default.
            if (Icon != null && string.IsNullOrEmpty(data.Icon))
            {
                Logger.Log("[Popup] No icon was set! Displaying default icon!", LogLevel.Warning);
                data.Icon = "icon_finish";
            }

            if (Icon != null && !string.IsNullOrEmpty(data.Icon))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = GalsaNia.Quatatia.Helper.IconUtils.GetIcon(data.Icon);
            }

            if (PriceContainer != null)
            {
                // Old price views are destroyed before new ones are added, so reopening the popup
                // with new data does not stack rows.
                _prices.ForEach(p => Destroy(p.gameObject));
                _prices.Clear();

                if (data.Prices != null)
                {
                    foreach (IBasePrice price in data.Prices)
                    {
                        // Each price gets its own instance, and PricePrefab must carry a
                        // PriceDisplayConfig component.
                        GameObject priceObject = Instantiate(PricePrefab);
                        PriceDisplayConfig priceDisplay = priceObject.GetComponent<PriceDisplayConfig>();

                        // Passing false keeps the prefab's local values instead of its world
                        // position, so the LayoutGroup can place it.
                        priceObject.transform.SetParent(PriceContainer.transform, false);
                        priceDisplay.Price = price;

                        _prices.Add(priceDisplay);
                    }
                }
            }

            // Later readers of AdditionalData get an empty list instead of null.
            if (data.AdditionalData == null)
            {
                data.AdditionalData = new List<GalsaNia.Quatatia.Modules.Notifications.Scripts.PopupDisplayData>();
            }
        }
    }
}

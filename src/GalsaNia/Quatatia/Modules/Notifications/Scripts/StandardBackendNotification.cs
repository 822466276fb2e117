/*
 * PriceDisplayConfig shows one price as an icon and an amount, and hides its own GameObject when
 * it is given null. StandardBackendNotification fills a backend-driven popup. ProcessData stores
 * the data, and Init reads that stored data to copy the title, text, optional subtitle and icon
 * into the UI.
 */
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PriceDisplayConfig : MonoBehaviour
    {
        public Image Icon;
        public Text PriceLabel;

        private IBasePrice _price;

        public IBasePrice Price
        {
            get { return _price; }
            // Assigning a price refreshes the view at once. Null hides the whole object and leaves
            // the previous icon and text in place.
            set
            {
                _price = value;

                if (_price != null)
                {
                    gameObject.SetActive(true);
                    Icon.sprite = _price.GetIcon();
                    // Appending an empty string turns the amount into text, e.g. 250 becomes
                    // "250".
                    PriceLabel.text = _price.Amount + string.Empty;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public class StandardBackendNotification : BackendNotification<BackendNotificationData>
    {
        public Text TextLabel;
        public Text TitleLabel;
        public Text SubTitle;
        public Image Icon;
        public Image IconBackground;
        public Image IconOverlay;

        protected override void ProcessData(BackendNotificationData data)
        {
            base.ProcessData(data);

            // Init reads _data, so ProcessData has to run before it.
            _data = data;
        }

        protected override void Init()
        {
            base.Init();
            _onClose = _data.OnClose;
            TitleLabel.text = _data.Title;
            TextLabel.text = _data.Content;

            // Each optional element is null-checked, so prefabs without a subtitle, icon or
            // overlay still work.
            if (SubTitle != null && !string.IsNullOrEmpty(_data.SubTitle))
            {
                SubTitle.text = _data.SubTitle;
                SubTitle.gameObject.SetActive(true);
            }
            else if (SubTitle != null)
            {
                SubTitle.gameObject.SetActive(false);
            }

            // Icon and overlay start hidden and the background starts shown, so a popup without an
            // icon name shows only the background.
            if (Icon != null)
            {
                Icon.gameObject.SetActive(false);
            }

            if (IconBackground != null)
            {
                IconBackground.gameObject.SetActive(true);
            }

            if (IconOverlay != null)
            {
                IconOverlay.gameObject.SetActive(false);
            }

            // The overlay is only considered when the main icon is shown.
            if (Icon != null && !string.IsNullOrEmpty(_data.Icon))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = GalsaNia.Quatatia.Helper.IconUtils.GetIcon(_data.Icon);

                //// If theres an overlay, display it.
                if (IconOverlay != null && !string.IsNullOrEmpty(_data.IconOverlay))
                {
                    IconOverlay.gameObject.SetActive(true);
                    IconOverlay.sprite = GalsaNia.Quatatia.Helper.IconUtils.GetIcon(_data.IconOverlay);
                }
            }
        }
    }
}

/*
 * Backend notification that shows a cross-promotion banner built from a background image, a tint
 * color and a link. Init hides the background, loads the TextureCache and subscribes to its
 * download event. ProcessData stores the data, hides the header and its parent, and clears
 * PointerDown callbacks on the first EventTrigger found among the children. Open starts
 * BuildContent, which either uses a cached texture or requests a download that later arrives in
 * ImageCacheOnEventFileDownloaded. The background appears only once a texture is set, and the
 * notification closes when the data has no image URL or the download delivers null.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Alvario.Cache;

using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Alvario.Stonies.Tracking.CrossPromotion
{
    public class CrossPromotionNotification : BackendNotification<CrossPromotionNotificationData>
    {
        public GameObject Background;
        public Image      BackgroundColorSprite;
        public RawImage   BackgroundTexture;
        public TextureCache ImageCache;
        public Text       TxtHeader;

        private CrossPromotionNotificationData _notificationData;

        public void OnClose()
        {
            Close();
        }

        public void OnOkay()
        {
            Close();
            // Relies on ProcessData having stored the data beforehand; otherwise _notificationData
            // is null here.
            Bootstrap.Instance.OpenLink(_notificationData.Link);
        }

        protected override void ProcessData(CrossPromotionNotificationData data)
        {
            base.ProcessData(data);

            this._notificationData = data;

            this.TxtHeader.gameObject.SetActive(false);
            if (this.TxtHeader.transform.parent != null)
                this.TxtHeader.transform.parent.gameObject.SetActive(false);

            // Passing true also searches inactive children. Each PointerDown entry gets a fresh
            // empty callback, which drops its listeners, while other event types keep theirs.
            foreach (var trigger in GetComponentInChildren<EventTrigger>(true).triggers)
            {
                if (trigger.eventID == EventTriggerType.PointerDown)
                {
                    trigger.callback = new EventTrigger.TriggerEvent();
                }
            }
        }

        protected override void Init()
        {
            base.Init();
            this.Background.SetActive(false);
            this.ImageCache.LoadCache("2233FFGG");
            this.ImageCache.EventFileDownloaded += this.ImageCacheOnEventFileDownloaded;
        }

        public override void Open()
        {
            base.Open();
            StartCoroutine(BuildContent());
        }

        private void ImageCacheOnEventFileDownloaded(string url, Texture2D texture2D)
        {
            // A null texture is treated as having no usable image, so the notification closes
            // instead of showing an empty background.
            if (texture2D == null)
            {
                Close();
                return;
            }

            this.BackgroundTexture.texture = texture2D;
            this.Background.SetActive(true);
        }

        private IEnumerator BuildContent()
        {
            if (!string.IsNullOrEmpty(this._notificationData.ImageUrl))
            {
                Texture2D cachedEntity;
                if (this.ImageCache.TryGetCachedEntity(this._notificationData.ImageUrl, out cachedEntity))
                {
                    this.BackgroundTexture.texture = cachedEntity;
                    this.Background.SetActive(true);
                }
                else
                {
                    this.ImageCache.DownloadToCache(this._notificationData.ImageUrl);
                }
            }
            else
            {
                Close();
                yield break;
            }

            Color parsedColor;
            // ColorValue is uppercased before parsing, e.g. "#ff8800" becomes "#FF8800".
            ColorUtility.TryParseHtmlString(this._notificationData.ColorValue.ToUpper(), out parsedColor);
            this.BackgroundColorSprite.color = parsedColor;
            yield break;
        }
    }

    public class CrossPromotionNotificationData : GalsaNia.Quatatia.Modules.Notifications.BackendNotificationData
    {
        public string ImageUrl { get; set; }
        public System.Type TargetWindow { get; set; }
        public string Link { get; set; }
        public string ColorValue { get; set; }
    }
}

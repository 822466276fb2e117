/*
 * Fills one newsletter page with titles, descriptions, a call-to-action button and images. SetNews
 * copies text into the existing fields, stores the data, then loads images. Cached images are
 * applied at once. Each uncached image hides the popup through ToggleNewsPopupMessage and starts a
 * download. The popup is shown again when the number of finished downloads reaches the number
 * started. The call-to-action closes the popup and opens every link.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Services;
using Alvario.Cache;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter;
using Alvario.Modules.NewsLetter.Model;
using Alvario.Modules.NewsLetter.View;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.UI
{

    public class StoniesOldStandartNewsLayout : NewsLetterPageView
    {
        public Texture2D FemaleStonieTexture;
        public ButtonWithGraphic BtnCallToAction;
        public Text BtnToCallActionText;

        /// <summary>
        /// Count of downloads started and finished. Both are reset only in Awake, so they
        /// accumulate across SetNews calls on the same instance.
        /// </summary>
        private int _imagesToLoad;
        private int _imagesLoaded;

        private NewsLetterView _newsLetterView;

        void Awake()
        {

            _imagesToLoad = 0;
            _imagesLoaded = 0;
        }

        public override void SetNews(INewsPageData data)
        {
            // Copies only as many entries as both sides hold: 3 titles into 2 fields sets 2, and
            // extra fields keep their old text.
            for (int i = 0; i < data.Titles.Count && i < Titles.Count; i++)
            {
                Titles[i].text = data.Titles.ToList()[i];
            }

            for (int i = 0; i < data.Descriptions.Count && i < Descriptions.Count; i++)
            {
                Descriptions[i].text = data.Descriptions.ToList()[i];
                // Turns HTML line breaks from the data into newlines for the Text component.
                Descriptions[i].text = Descriptions[i].text.Replace("<br />", "\n");
            }

            // The button is visible only when there is at least one link, and the first link alone
            // decides its label.
            BtnCallToAction.gameObject.SetActive(data.Links != null && data.Links.Any());

            if (data.Links != null && data.Links.Any())
            {
                var link = data.Links.First();
                // Only "action:Payment" sets a label, the localized shop text. Other links keep
                // whatever label the button already had.
                switch (link)
                {
                    case "action:Payment":
                        BtnToCallActionText.text = Loca.Get("alert_button_goto_shop");
                        break;
                }
            }


            // Data must be set before DownloadImages, which reads the images from it.
            Data = data;
            DownloadImages();
        }

        public void OnClickCallToAction()
        {
            var msgBus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();
            msgBus.Publish(new CloseNewsPopupMessage(this));

            // Every link is opened, not just the first one that chose the label.
            foreach (var link in Data.Links)
            {
                Bootstrap.Instance.OpenLink(link);
            }
            
        }

        protected override void DownloadImages()
        {
            var cache = ModuleManager.GetModule<INewsLetterModule>().GetCache();

            // Runs after the cache lookup, so the newsletter module is queried even when there are
            // no images.
            if (Data == null || Data.Images == null)
                return;

            var imageUrls = Data.Images.ToList();

            for (int i = 0; i < imageUrls.Count && i < Images.Count; i++)
            {
                // A URL that is empty after removing the CDN assets prefix counts as no image.
                // Exactly that prefix, or an empty string, disables the slot.
                if (string.IsNullOrEmpty(imageUrls[i].Replace(WWWResourceLoader.CdnUrl + "/assets/", string.Empty)))
                {
                    Images[i].enabled = false;
                }
                else
                {

                    if (cache != null && cache.HasCached(imageUrls[i]))
                    {
                        Texture2D tex;
                        cache.TryGetCachedEntity(imageUrls[i], out tex);
                        Images[i].texture = tex;
                        Images[i].enabled = true;
                    }
                    else
                    {
                        // The popup is hidden once for each uncached image, and reappears in
                        // DownloadTexture2D when all started downloads have finished.
                        var msgBus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();
                        msgBus.Publish(new ToggleNewsPopupMessage(this, false));
                        _imagesToLoad++;
                        // Running the coroutine on Bootstrap keeps the download independent of
                        // this view's active state, since Unity stops coroutines on deactivated
                        // objects.
                        Bootstrap.Instance.StartCoroutine(DownloadTexture2D(imageUrls[i], Data, Images[i]));
                    }
                }
            }
        }

        void AlignImage(Texture2D tex, RawImage rawImage)
        {
            float ratio = rawImage.texture.width / (float)rawImage.texture.height;

            rawImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1251f);
            rawImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(629f, 1251f * ratio));
        }

        protected override System.Collections.IEnumerator DownloadTexture2D(string url, INewsPageData data, RawImage img)
        {
            yield return base.DownloadTexture2D(url, data, img);

            // With 3 uncached images, _imagesToLoad is 3 and the popup is shown after the third
            // download completes.
            _imagesLoaded++;
            if (_imagesLoaded >= _imagesToLoad)
            {
                var msgBus = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>();
                msgBus.Publish(new ToggleNewsPopupMessage(this, true));
            }
        }

    }
}

/*
 * Fills a page layout from an INewsPageData. SetNews writes the texts at once, and DownloadImages
 * starts one coroutine per image url, pairing url i with RawImage i. Each finished image is also
 * handed to the newsletter module's cache under its url.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter.Model;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Alvario.Modules.NewsLetter.View
{
    // One page of the newsletter: its titles, descriptions and images go into the lists of fields
    // of the layout, as far as there are fields.
    public class NewsLetterPageView : MonoBehaviour
    {
        public List<Text> Titles = new List<Text>();
        public List<Text> Descriptions = new List<Text>();
        public List<RawImage> Images = new List<RawImage>();

        public INewsPageData Data { get; set; }

        public virtual void SetNews(INewsPageData data)
        {
            // Stored before the null check, so SetNews(null) still makes pending downloads drop
            // their results, while the texts already shown stay.
            Data = data;
            if (data == null)
            {
                return;
            }

            var titles = data.Titles != null ? data.Titles.ToList() : new List<string>();
            // Only as many items as there are fields get written. With 3 titles and 2 Text fields
            // the third title is ignored; with 1 title the second field keeps its old text.
            for (int i = 0; i < titles.Count && i < Titles.Count; i++)
            {
                Titles[i].text = titles[i];
            }

            var descriptions = data.Descriptions != null ? data.Descriptions.ToList() : new List<string>();
            for (int i = 0; i < descriptions.Count && i < Descriptions.Count; i++)
            {
                Descriptions[i].text = descriptions[i];
            }

            DownloadImages();
        }

        protected virtual void DownloadImages()
        {
            // StartCoroutine does not run on an inactive component, so the images are skipped here
            // rather than queued.
            if (Data == null || Data.Images == null || !isActiveAndEnabled)
            {
                return;
            }

            var urls = Data.Images.ToList();
            for (int i = 0; i < urls.Count && i < Images.Count; i++)
            {
                StartCoroutine(DownloadTexture2D(urls[i], Data, Images[i]));
            }
        }

        // Shows the image at url in img, unless the page shows other news by the time it arrives.
        protected virtual IEnumerator DownloadTexture2D(string url, INewsPageData data, RawImage img)
        {
            if (string.IsNullOrEmpty(url) || img == null)
            {
                yield break;
            }

            var request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();

            // A reference comparison: any SetNews since the download started discards this image,
            // even one with equal content.
            if (request.isNetworkError || request.isHttpError || Data != data)
            {
                yield break;
            }

            img.texture = DownloadHandlerTexture.GetContent(request);
            ModuleManager.GetModule<INewsLetterModule>().GetCache().AddToCache(url, (Texture2D)img.texture);
            img.enabled = true;
        }
    }
}

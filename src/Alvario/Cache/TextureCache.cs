/*
 * Caches web images as Texture2D under the app's persistent data folder, one subfolder per
 * CacheName, downloads them with UnityWebRequest and announces each result through
 * EventFileDownloaded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Alvario.Cache
{
    public class TextureCache : AbstractCache<Texture2D>
    {
        public override event Action<string, Texture2D> EventFileDownloaded;

        protected override string PathToCache()
        {
            return Application.persistentDataPath + "/Cache/Textures/" + CacheName + "/";
        }

        public override Texture2D ObjectFromBytes(byte[] bytes)
        {
            // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
            // image.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }

        // A failed download is reported with a null texture.
        protected override IEnumerator DownloadAndCache(string url, string expireDate = null)
        {
            var request = UnityWebRequest.Get(url);
            yield return request.Send();

            Texture2D texture = null;
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                // Stores the raw bytes and decodes them; the texture sent with the event is then
                // read back from memory.
                AddToCache(url, request.downloadHandler.data, expireDate);
                TryGetCachedEntity(url, out texture);
            }

            if (EventFileDownloaded != null)
            {
                EventFileDownloaded(url, texture);
            }
        }
    }
}

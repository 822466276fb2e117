/*
 * Caches text documents on disk under persistentDataPath/Cache/XML/<CacheName>/. Strings are
 * converted to UTF-8 bytes for the base class's byte-based AddToCache and are turned back into
 * strings by ObjectFromBytes. DownloadAndCache fetches a URL, stores the decoded text with its
 * optional expiry, then notifies EventFileDownloaded listeners.
 */
using System;
using System.Collections;
using UnityEngine;
using Alvario.Cache;
using UnityEngine.Networking;
using System.Text;

namespace Alvario.Stonies {
    public class XmlCache : AbstractCache<string> {
        public XmlCache() {
        }

        protected override string PathToCache() {
            return Application.persistentDataPath + "/Cache/XML/" + CacheName + "/";
        }

        /// <summary>
        /// Encodes the text as UTF-8 and hands it to the byte overload with the same expiry.
        /// </summary>
        public override void AddToCache(string url, string instance,string expireDate = null) {
            UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] utfBytes = encoding.GetBytes(instance);
            AddToCache(url, utfBytes, expireDate);
        }

        protected override IEnumerator DownloadAndCache(string url, string expireDate = null) {
            var www = UnityWebRequest.Get(url);
            yield return www.Send();
            // On a network or HTTP error the failure is only logged; nothing is cached and no event is
            // raised.
            if (www.isNetworkError || www.isHttpError) {
                Debug.Log(www.error);
            } else {

                // The bytes are decoded first, so the same string is both cached and passed to
                // listeners.
                var bytes = www.downloadHandler.data;
                var val = ObjectFromBytes(bytes);
                AddToCache(url,val,expireDate);
                if (EventFileDownloaded != null)
                    EventFileDownloaded(url,val);

            }
        }

        public override event Action<string,string> EventFileDownloaded;
        public override string ObjectFromBytes(byte[] bytes) {
            UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(bytes);
        }
    }
}

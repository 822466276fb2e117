/*
 * Keeps decoded T objects in memory by url and mirrors their raw bytes to disk, so LoadCache can
 * rebuild memory on a later run. A subclass supplies the folder, the decoding and a download
 * coroutine; that coroutine stores its results through the byte overload of AddToCache. LoadCache
 * must run first, because it sets CacheName, which a subclass's folder may include.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Alvario.Cache
{
    // Entries live in memory by url and on disk under PathToCache(): a data file named by the
    // url's MD5 and a ".txt" beside it holding the url and the optional expiry date.
    public abstract class AbstractCache<T> : MonoBehaviour
    {
        private readonly Dictionary<string, T> _entries = new Dictionary<string, T>();

        public string CacheName { get; private set; }

        public abstract event Action<string, T> EventFileDownloaded;

        public abstract T ObjectFromBytes(byte[] bytes);

        protected abstract string PathToCache();

        protected abstract IEnumerator DownloadAndCache(string url, string expireDate = null);

        // Kept in memory only; a cache that can turn T into bytes overrides this to store it.
        public virtual void AddToCache(string url, T instance, string expireDate = null)
        {
            _entries[url] = instance;
        }

        /// <summary>
        /// Switching names drops every entry in memory and reloads only that name's folder.
        /// </summary>
        public void LoadCache(string cacheName)
        {
            CacheName = cacheName;
            _entries.Clear();

            var path = PathToCache();
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var infoFile in Directory.GetFiles(path, "*.txt"))
            {
                // Drops the ".txt" suffix: ".../name.txt" gives ".../name", the data file written
                // beside it.
                var dataFile = infoFile.Substring(0, infoFile.Length - ".txt".Length);
                var info = File.ReadAllLines(infoFile);
                // An empty info file, a missing data file or a past expiry deletes both files. A
                // second line that is absent or empty means no expiry.
                if (info.Length == 0 || !File.Exists(dataFile) || IsExpired(info.Length > 1 ? info[1] : null))
                {
                    File.Delete(infoFile);
                    File.Delete(dataFile);
                    continue;
                }

                _entries[info[0]] = ObjectFromBytes(File.ReadAllBytes(dataFile));
            }
        }

        public bool HasCached(string url)
        {
            return _entries.ContainsKey(url);
        }

        public bool TryGetCachedEntity(string url, out T entity)
        {
            return _entries.TryGetValue(url, out entity);
        }

        public void DownloadToCache(string url)
        {
            StartCoroutine(DownloadAndCache(url));
        }

        /// <summary>
        /// Writes the original bytes rather than T, so T never needs encoding. Storing the same url
        /// again overwrites both files.
        /// </summary>
        protected void AddToCache(string url, byte[] bytes, string expireDate = null)
        {
            _entries[url] = ObjectFromBytes(bytes);

            var path = PathToCache();
            Directory.CreateDirectory(path);
            // PathToCache must end in a separator, because the file name is appended directly.
            var dataFile = path + FileName(url);
            File.WriteAllBytes(dataFile, bytes);
            File.WriteAllLines(dataFile + ".txt", new[] { url, expireDate ?? string.Empty });
        }

        private static bool IsExpired(string expireDate)
        {
            DateTime expires;
            return !string.IsNullOrEmpty(expireDate)
                && DateTime.TryParse(expireDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out expires)
                && expires < DateTime.Now;
        }

        /// <summary>
        /// The MD5 of the UTF-8 url as 32 lowercase hex characters gives a fixed-length,
        /// file-system-safe name that is always the same for the same url.
        /// </summary>
        private static string FileName(string url)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}

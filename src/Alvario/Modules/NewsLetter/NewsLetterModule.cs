/*
 * Keeps the list of news groups for the newsfeed and shows them in a single NewsLetterView popup
 * made from a prefab under UiRoot. OnRegister must run before any other call, since it creates the
 * collections and loads the texture cache. AddNews and RemoveNews edit the list, and OpenNewsfeed
 * passes the same live collection to the popup each time. When the popup's close button fires, the
 * module walks the groups and their pages, collects entries not yet fetched or marked for refetch,
 * and reports them through UserClickHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alvario.Cache;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter.Model;
using Alvario.Modules.NewsLetter.View;

namespace Alvario.Modules.NewsLetter
{
    public class NewsLetterModule : MonoBehaviour, INewsLetterModule
    {
        #region Variables

        protected ICollection<string> InitializedLayouts;

        /// <summary>
        /// Created once by OpenNewsfeed and reused for every later opening.
        /// </summary>
        protected NewsLetterView InitializedPopup;

        /// <summary>
        /// Collection of the news groups shown in the newsfeed
        /// </summary>
        protected ICollection<INewsGroupData> NewsFeedData;

        [SerializeField]
        protected NewsLetterView NewsfeedPopupPrefab;

        [SerializeField]
        protected TextureCache TexCache;

        [SerializeField]
        protected Transform UiRoot;

        protected TimeSpan CacheExpire = TimeSpan.FromDays(7);

        #endregion
        #region IModule

        /// <see cref="IModule.OnRegister"/>
        public virtual void OnRegister()
        {
            NewsFeedData = new List<INewsGroupData>();
            InitializedLayouts = new List<string>();

            // A cache assigned in the inspector is used first, otherwise one on the same
            // GameObject; loading is skipped when neither exists.
            if (TexCache == null)
            {
                TexCache = GetComponent<TextureCache>();
            }
            if (TexCache != null)
            {
                TexCache.LoadCache("A6HOPL12");
            }
        }

        /// <see cref="IModule.OnGameInitialized"/>
        public virtual void OnGameInitialized()
        {
        }

        /// <see cref="IDisposable.Dispose"/>
        public virtual void Dispose()
        {
            NewsFeedData.Clear();
        }
        #endregion

        #region Implementation of INewsLetterModule
        public EventHandler<NewsEntityEventArgs> UserClickHandler { get; set; }

        public event Action<string> ClickedLink;
        public event Action<ICollection<object>> OnFetchEntities;

        public virtual bool UseClientFetching { get; set; }

        public virtual void AddMultipleNews(ICollection<INewsGroupData> data)
        {
            foreach (var newsGroupData in data)
            {
                AddNews(newsGroupData);
            }
        }

        public TextureCache GetCache()
        {
            return TexCache;
        }

        /// <summary>
        /// Adds newsdata to the newsfeed
        /// </summary>
        /// <param name="data">Data.</param>
        public virtual void AddNews(INewsGroupData data)
        {
            // Contains uses the item's Equals, which for NewsGroupData compares references, so
            // adding the same instance twice is ignored but an identical-looking copy is still
            // added.
            if (!NewsFeedData.Contains(data))
            {
                NewsFeedData.Add(data);
            }
        }

        public virtual void RemoveNews(INewsGroupData data)
        {
            if (NewsFeedData.Contains(data))
            {
                NewsFeedData.Remove(data);
            }
        }

        public virtual void OpenNewsfeed()
        {
            //check if we have to initialize the popup
            if (InitializedPopup == null)
            {
                // Instantiated only once, then reparented with worldPositionStays false so it
                // takes UiRoot's layout rather than keeping its world position.
                InitializedPopup = Instantiate(NewsfeedPopupPrefab);
                InitializedPopup.transform.SetParent(UiRoot, false);

                if (InitializedPopup == null)
                {
                    Debug.LogError("Script missing on NewsLetterPopup prefab!");
                    return;
                }
            }

            InitializedPopup.gameObject.SetActive(true);
            // Removing the handler first keeps exactly one PopupOnClickClose subscription when the
            // same popup is opened again.
            InitializedPopup.OnClickClose -= PopupOnClickClose;
            InitializedPopup.OnClickClose += PopupOnClickClose;
            // The popup gets the live NewsFeedData on each opening, so news added since the last
            // opening is included.
            InitializedPopup.Initialize(NewsFeedData);
            InitializedPopup.Show();
        }

        protected virtual void PopupOnClickClose()
        {
            ICollection<INewsEntityData> fetchedData = new List<INewsEntityData>();
            // Starts from the top-level groups, cast to INewsEntityData, and collects into one
            // flat list through recursion.
            GetFetchedData(NewsFeedData.Cast<INewsEntityData>().ToList(), ref fetchedData);

            if (UserClickHandler != null)
            {
                UserClickHandler.Invoke(this, new NewsEntityClosedPopUpEventArgs(fetchedData));
            }
        }

        protected virtual void GetFetchedData(ICollection<INewsEntityData> data, ref ICollection<INewsEntityData> fetchedData)
        {
            foreach (var entityData in data)
            {
                // An entry and all its children are skipped only when it is already fetched and
                // not marked for refetch. A group with AlreadyFetched false is collected and its
                // pages are then checked one by one, while a skipped group's pages are never
                // visited.
                if (!entityData.FetchAfterReading && entityData.AlreadyFetched)
                {
                    continue;
                }

                fetchedData.Add(entityData);

                // Pages end the recursion; only groups descend into their NewsEntities.
                var group = entityData as INewsGroupData;
                if (group == null)
                {
                    continue;
                }

                GetFetchedData(group.NewsEntities, ref fetchedData);
            }
        }

        public void SetCacheExpireTime(TimeSpan timeToExpire)
        {
            CacheExpire = timeToExpire;
        }

        public void MarkEntitiesAsFetched(ICollection<object> entityIds)
        {
        }

        #endregion
    }
}

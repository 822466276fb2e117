/*
 * Shows one news group as a swipe list of NewsLetterPageView pages. Awake builds the content
 * provider once, binding each page view to its data through UpdateNews. Refresh swaps in new data
 * and re-registers the provider with the swipe list config.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using Alvario.Modules.NewsLetter.Model;
using Alvario.Modules.NewsLetter.View;
using UnityEngine;

namespace Alvario.Stonies.UI
{
    public class StoniesNewsGroupView : MonoBehaviour
    {
        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<NewsLetterPageView, INewsPageData> _pageContentProvider;

        public void Awake()
        {
            // The null check builds the provider only once, so Awake running again keeps the
            // existing one.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<NewsLetterPageView, INewsPageData>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateNews,
                    ResetDelegate = ResetNews,
                };
            }
        }


        /// <summary>
        /// Pages need no clean-up when recycled, because UpdateNews overwrites them fully through
        /// SetNews.
        /// </summary>
        private void ResetNews(NewsLetterPageView comp, int index)
        {
        }

        private void UpdateNews(NewsLetterPageView comp, INewsPageData data, int index)
        {
            comp.SetNews(data);
        }

        /// <summary>
        /// Needs Awake to have run first, because the provider is created there.
        /// </summary>
        public void Refresh(ICollection<INewsPageData> data)
        {
            _pageContentProvider.UpdateData(data);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }
    }
}

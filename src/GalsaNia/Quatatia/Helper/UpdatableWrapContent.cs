/*
 * Connects a WrappedScrollView to a swipe list content provider, so that each scroll page shows
 * one page of data. The first DataProvider assignment builds every page object sized to this view.
 * Once Start has run, assigning the provider also resizes and refreshes the page set through
 * UpdateAllPages. Scrolling, through UpdatePageSelection, and provider jumps, through
 * OnJumpedToPage, both refill the current page and its neighbours. They also move item views from
 * a page two behind to the page ahead, or the reverse, so only a small window of pages holds item
 * views. JumpToPage then points the scroll view at the selected page.
 */
using System;
using System.Linq;
using GalsaNia.Core.Helper;
using GalsaNia.Core.Utils;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class UpdatableWrapContent : WrappedScrollView
    {  
        [HideInInspector]
        public float FastSwiperMovementDirection;

        private bool _initialized;
        /// <summary>
        /// Keeps later DataProvider assignments from building a second set of pages.
        /// </summary>
        private bool _pagesBuilt;
        private RectTransform _currentContent;
        private Vector2 _pageVec;
        private ISwipeListContentProvider _dataProvider;

        public UpdatableWrapContent()
        {
        }

        public ISwipeListContentProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                if (_dataProvider != null)
                {
                    _dataProvider.OnJumpedToPage -= OnJumpedToPage;
                }
                _dataProvider = value;
                _dataProvider.OnJumpedToPage += OnJumpedToPage;
                _dataProvider.OnPageSelected += OnPageSelected;

                // Each page gets this view's own width and height, so one page fills the visible
                // area.
                if (!_pagesBuilt)
                {
                    RectTransform tr = transform as RectTransform;
                    _pageVec = new Vector2(tr.rect.width, tr.rect.height);

                    _dataProvider.BuildPages(gameObject, _pageVec, m_Horizontal);
                    UpdateChildrenLists();
                    if (ActiveChildrenList != null && ActiveChildrenList.Count > 0)
                    {
                        m_CurrentPage = ActiveChildrenList[0];
                    }
                    else
                    {
                        m_CurrentPage = null;
                    }

                    _pagesBuilt = true;
                }

                _dataProvider.LayoutGroup = GetComponent<GridLayoutGroup>();

                // Before Start, the first UpdateAllPages waits; Start runs it then.
                if (_initialized)
                {
                    UpdateAllPages();
                    InitializeScrollbars();
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            _initialized = true;
            if (_dataProvider != null)
            {
                UpdateAllPages();
                InitializeScrollbars();
            }
        }

        /// <summary>
        /// Ignores scrolling past either end and any scroll before Start. It then selects the page
        /// whose object is Content and refills it. ActiveChildrenList is indexed by page index, so
        /// the two must stay aligned.
        /// </summary>
        protected override void UpdatePageSelection(ScrollDirection dir)
        {
            Debug.Log("UpdatePageSelection");
            if (_dataProvider == null)
            {
                return;
            }
            if (dir == ScrollDirection.NEXT && _dataProvider.CurrentPageIndex + 1 == _dataProvider.PageCount)
            {
                return;
            }
            if (dir == ScrollDirection.PREV && _dataProvider.CurrentPageIndex == 0)
            {
                return;
            }
            if (!_initialized)
            {
                return;
            }

            
            _dataProvider.SelectPage(GetIdOfPage(Content.transform));

            _dataProvider.UpdatePageContent(ActiveChildrenList[_dataProvider.CurrentPageIndex].gameObject, _dataProvider.CurrentPageIndex);
            SetCanvasGroupAlphaValue(ActiveChildrenList[_dataProvider.CurrentPageIndex].gameObject, 1f);

            int nextIndex = _dataProvider.CurrentPageIndex + 1;
            // Moving forward from page 5 moves the item views of page 3 to page 6, or destroys
            // them if page 6 already has views, and page 6 is then filled.
            if (dir == ScrollDirection.NEXT && nextIndex < ActiveChildrenList.Count)
            {
                int index = _dataProvider.CurrentPageIndex - 2;
                if (index >= 0)
                {
                    _dataProvider.MovePageContent(ActiveChildrenList[index].gameObject, ActiveChildrenList[nextIndex].gameObject);
                }    
            }
            if (nextIndex < ActiveChildrenList.Count)
                _dataProvider.UpdatePageContent(ActiveChildrenList[nextIndex].gameObject, nextIndex);

            // Moving back from page 5 moves page 7's views to page 4 and fills page 4.
            if (dir == ScrollDirection.PREV )
            {
                nextIndex = _dataProvider.CurrentPageIndex - 1;
                if (nextIndex >= 0)
                {
                    int index = _dataProvider.CurrentPageIndex + 2;
                    if (index < ActiveChildrenList.Count)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[index].gameObject, ActiveChildrenList[nextIndex].gameObject);
                    }
                    _dataProvider.UpdatePageContent(ActiveChildrenList[nextIndex].gameObject, nextIndex);
                }
            }
        }
        
        private void SetCanvasGroupAlphaValue(GameObject page, float value)
        {
            var canvasGroup = page.GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = value;
            }
        }

        /// <summary>
        /// Makes the number of active page objects match PageCount by reactivating hidden pages,
        /// building missing ones and hiding extras. With 5 pages, 3 active and 4 children in all,
        /// child 3 is reactivated and page 4 is built. It then fills the pages next to the current
        /// one, sets the first and last page, and shows scrollbars only for two or more pages.
        /// </summary>
        private void UpdateAllPages()
        {
            if (_dataProvider == null)
            {
                return;    
            }
            UpdateChildrenLists();
            
            if (_dataProvider.PageCount > ActiveChildrenList.Count)
            {
                for (var i = ActiveChildrenList.Count; i < _dataProvider.PageCount; i++)
                {
                    if (i < AllChildrenList.Count)
                    {
                        AllChildrenList[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _dataProvider.BuildPage(gameObject, i, _pageVec, m_Horizontal, m_FirstPage);
                    }
                }
            }
            if (_dataProvider.PageCount < ActiveChildrenList.Count)
            {
                for (var i = _dataProvider.PageCount; i < ActiveChildrenList.Count; i++)
                {
                    ActiveChildrenList[i].gameObject.SetActive(false);
                }
            }

            // With no pages, everything after this point is skipped, since it indexes the first
            // active page.
            if (_dataProvider.PageCount == 0)
                return;
            
            UpdateChildrenLists();
            for (var i = 0; i < ActiveChildrenList.Count; i++)
            {
                // Fills only the current page and the pages next to it, so with current page 3
                // only pages 2, 3 and 4 are updated.
                if (Math.Abs(i - _dataProvider.CurrentPageIndex) < 2)
                {
                    _dataProvider.UpdatePageContent(ActiveChildrenList[i].gameObject, i);
                }
            }

            m_FirstPage = ActiveChildrenList[0];
            m_LastPage = ActiveChildrenList[ActiveChildrenList.Count - 1];
            if (horizontalScrollbar != null)
            {
                horizontalScrollbar.gameObject.SetActive(_dataProvider.PageCount >= 2);
                UpdateScrollbars();
            }
            if (verticalScrollbar != null)
            {
                verticalScrollbar.gameObject.SetActive(_dataProvider.PageCount >= 2);
                UpdateScrollbars();
            }

            MoveChildren(new Vector2(0.01f,0));
            JumpToPage();
        }

        /// <summary>
        /// Handles jumps of exactly one page the same way UpdatePageSelection handles scrolling.
        /// For a jump from 4 to 5, page 3's views go to page 6. For a jump from 5 to 4, page 6's
        /// views go to page 3, which is then filled. For longer jumps only the refill loop below
        /// runs.
        /// </summary>
        private void OnJumpedToPage(object sender, EventArgs e)
        {
            var nextIndex = _dataProvider.PreviousPageIndex + 1;
            if (_dataProvider.PreviousPageIndex + 1 == _dataProvider.CurrentPageIndex)
            {
                nextIndex = _dataProvider.CurrentPageIndex + 1;
                if (nextIndex < ActiveChildrenList.Count)
                {
                    var index = _dataProvider.CurrentPageIndex - 2;
                    if (index >= 0)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[index].gameObject, ActiveChildrenList[nextIndex].gameObject);
                    }
                }    
            }
            if (_dataProvider.PreviousPageIndex - 1 == _dataProvider.CurrentPageIndex )
            {
                nextIndex = _dataProvider.CurrentPageIndex - 1;
                if (nextIndex >= 0)
                {
                    var index = _dataProvider.CurrentPageIndex + 2;
                    if (index < ActiveChildrenList.Count)
                    {
                        _dataProvider.MovePageContent(ActiveChildrenList[index].gameObject, ActiveChildrenList[nextIndex].gameObject);
                    }
                    _dataProvider.UpdatePageContent(ActiveChildrenList[nextIndex].gameObject, nextIndex);
                }
            }


            for (var i = 0; i < ActiveChildrenList.Count; i++)
            {
                if (Math.Abs(i - _dataProvider.CurrentPageIndex) < 2)
                {
                    _dataProvider.UpdatePageContent(ActiveChildrenList[i].gameObject, i);
                }
            }
            
            JumpToPage();
        }

        /// <summary>
        /// Uses AllChildrenList rather than the active list, so it relies on page objects keeping
        /// their page order among all children.
        /// </summary>
        private void JumpToPage()
        {
            m_DestPage = AllChildrenList[_dataProvider.CurrentPageIndex];

            UpdateScrollbars();

            m_JumpToPage = true;
        }
        
        private void OnPageSelected(object sender, EventArgs e)
        {
            var dataProvider = (ISwipeListContentProvider)sender;
        }


        private void OnPagedListChanged(object sender, EventArgs e)
        {
            Debug.Log("OnPageListChanged");
            UpdateAllPages();
        }

        /// <summary>
        /// Returns -1 when the transform is not one of the page objects.
        /// </summary>
        public int GetIdOfPage(Transform page)
        {
            return Array.IndexOf(AllChildrenList.ToArray(), page);
        }
     
        /// <summary>
        /// Treats the first GridLayoutGroup under Content as the visible page, and returns null
        /// without Content or such a group.
        /// </summary>
        public GameObject GetCurrentVisiblePage()
        {
            if (Content != null && Content.GetComponentInChildren<GridLayoutGroup>() != null)
                return Content.GetComponentInChildren<GridLayoutGroup>().gameObject;
            
            return null;
        }
      
        public Transform GetCurrentVerticalPage()
        {
            return Content;
        }
    }
}

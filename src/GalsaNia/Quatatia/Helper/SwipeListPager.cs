/*
 * Drives a pager UI for a swipe list content provider: a "current/total" label, left and right
 * buttons enabled by HasPrevPage and HasNextPage, and a row of icons with one per page. Assigning
 * DataProvider subscribes to its subset changes, shows the pager only for two or more pages and
 * refreshes the label and buttons. Icons are built in Start, and only when both Prefab and
 * PagerIconContainer are assigned. From then on, Update rebuilds them whenever their count differs
 * from PageCount and otherwise highlights the current page's icon every frame.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListPager : MonoBehaviour
    {
        public virtual ISwipeListContentProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged -= OnCurrentPageChanged;
                }
                _dataProvider = value;
                gameObject.SetActive(_dataProvider.PageCount >= 2);
                if (_dataProvider != null)
                {
                    _dataProvider.OnSubsetChanged += OnCurrentPageChanged;
                }
                
                if (PageLabel != null)
                {
                    PageLabel.text = createPageString();
                }
                
                Refresh();
            }
        }        
        
        public Text PageLabel;
        public Button LeftButton;
        public Button RightButton;
        public LayoutGroup PagerIconContainer;
        public PagerIconViewModel Prefab;
        /// <summary>
        /// Maps a page index to its icon. It stays null until RefreshIcons runs, which keeps Update
        /// and UpdateIcons idle until then.
        /// </summary>
        private Dictionary<int, PagerIconViewModel> _pagerIconList;

        private ISwipeListContentProvider _dataProvider;

        public void Start()
        {
            RefreshIcons();
        }

        /// <summary>
        /// Destroys the existing icons before creating new ones, so the container never holds icons
        /// from an earlier page count.
        /// </summary>
        private void RefreshIcons()
        {
            if (Prefab != null && PagerIconContainer != null)
            {
                if (PagerIconContainer.transform.childCount > 0)
                {
                    PagerIconContainer.transform.DestroyChildren();
                }

                _pagerIconList = new Dictionary<int, PagerIconViewModel>();
                CreateIcons();
            }
        }

        public void Refresh()
        {
            if (LeftButton != null)
            {
                LeftButton.interactable = DataProvider.HasPrevPage;
            }
            if (RightButton != null)
            {
                RightButton.interactable = DataProvider.HasNextPage;
            }
        }

        /// <summary>
        /// Compares icon count with PageCount every frame, so a change in the provider's data leads
        /// to new icons without any event.
        /// </summary>
        public void Update()
        {
            if (_pagerIconList != null)
            {
                if (_dataProvider != null && _pagerIconList.Count != _dataProvider.PageCount)
                {
                    RefreshIcons();
                }
                else
                {
                    UpdateIcons();
                }
            }
        }


        /// <summary>
        /// Does nothing at the last page. With current index 4 and 5 pages, 4+1 is not below 5, so
        /// no jump happens.
        /// </summary>
        public void NextPage()
        {
            if (DataProvider == null) return;

            if (DataProvider.CurrentPageIndex+1 < 0 || DataProvider.CurrentPageIndex+1 >= DataProvider.PageCount)
            {
                return;
            }
            DataProvider.JumpToNextPage();
            UpdateIcons();
        }

        /// <summary>
        /// Does nothing at page 0, since index 0-1 is negative.
        /// </summary>
        public void PrevPage()
        {
            if (DataProvider == null) return;

            if (DataProvider.CurrentPageIndex - 1 < 0 || DataProvider.CurrentPageIndex - 1 >= DataProvider.PageCount)
            {
                return;
            }
            DataProvider.JumpToPrevPage();
            UpdateIcons();
        }

        protected virtual void OnCurrentPageChanged(object sender, EventArgs e)
        {
            
            if (PageLabel != null)
            {
                PageLabel.text = createPageString();
            }

            Refresh();
        }

        /// <summary>
        /// Shows a 1-based position, for example index 2 of 5 pages gives "3/5", and shows "0/0"
        /// when there are no pages.
        /// </summary>
        private string createPageString()
        {
            if (DataProvider.PageCount > 0)
            {
                return (DataProvider.CurrentPageIndex + 1) + "/" + DataProvider.PageCount;
            }

            return "0/0";   
        }

        /// <summary>
        /// Needs _pagerIconList, Prefab and PagerIconContainer to be set, as RefreshIcons ensures;
        /// each icon is keyed by its page index.
        /// </summary>
        public void CreateIcons()
        {
            if (DataProvider != null)
            {
                for (var i = 0; i < DataProvider.PageCount; i++)
                {
                    var icon = Instantiate(Prefab);
                    icon.transform.SetParent(PagerIconContainer.transform, false);
                    _pagerIconList.Add(i, icon);
                }
                UpdateIcons();
            }
        }

        /// <summary>
        /// Marks exactly the icon whose key equals the current page index as active and every other
        /// icon as inactive.
        /// </summary>
        public void UpdateIcons()
        {
            if (_pagerIconList != null)
            {
                foreach (var val in _pagerIconList)
                {
                    if (val.Key == DataProvider.CurrentPageIndex)
                    {
                        val.Value.OnSetActive(true);
                    }
                    else
                    {
                        val.Value.OnSetActive(false);
                    }
                }
            }
        }
    }
}

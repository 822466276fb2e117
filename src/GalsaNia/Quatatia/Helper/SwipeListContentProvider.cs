/*
 * Keeps a paged list of data items and fills the item views on each page GameObject from it.
 * UpdateData must run before most members, since it creates the paged list that the navigation and
 * page-building methods read. AddPageContent gives each page object ItemsPerPage instances of the
 * item prefab and records their components in _pages. UpdatePageContent then hands each slot its
 * data item through UpdateDelegate, or clears it through ResetDelegate. Page changes go through
 * the paged list and then raise OnSubsetChanged. MovePageContent and DeletePageContent shift or
 * drop item views between pages, so only pages near the current one need to hold them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListContentProvider<Comp, Type> : ISwipeListContentProvider where Comp : Component
    {
        /// <summary>
        /// Called for each slot that has a data item, with the slot's component, that item and the
        /// page index being filled.
        /// </summary>
        public delegate void UpdateViewModel(Comp comp, Type data, int index);

        /// <summary>
        /// Called with a slot's component and its position within the page, both right after the
        /// item prefab is instantiated and when a slot is moved to another page.
        /// </summary>
        public delegate void AddViewModel(Comp comp, int index);

        /// <summary>
        /// Called for slots past the page's item count, for example slots 4 and 5 on a last page
        /// that holds only 4 items.
        /// </summary>
        public delegate void ResetViewModel(Comp comp, int index);
        
        public delegate bool FindData(Type data);

        // Dictionary <Pagecontent, ListOfViewModels>
        private Dictionary<GameObject, Comp[]> _pages;

        /// <summary>
        /// Null until UpdateData runs, and replaced on every UpdateData call.
        /// </summary>
        private PagedList<Type> _pagedList;
        private SwipeListConfig _config;
        private GameObject _toInstantiate;
        /// <summary>
        /// Set only by JumpToPage, so SelectPage, NextPage and PreviousPage leave it unchanged.
        /// </summary>
        private int _previousPageIndex;

        // Dictionary <Pagecontent, CurrentPageIndex>    
        private Dictionary<GameObject, int> _currentPages = new Dictionary<GameObject, int>();

        public UpdateViewModel UpdateDelegate;

        public ResetViewModel ResetDelegate;

        public AddViewModel AddDelegate;

        private GridLayoutGroup _layoutGroup;

        public SwipeListContentProvider(SwipeListConfig config)
        {
                _config = config;            
                _pages = new Dictionary<GameObject, Comp[]>();
        }

        /// <summary>
        /// The getter returns 0 before UpdateData, but the setter dereferences the paged list and
        /// so needs UpdateData to have run.
        /// </summary>
        public int CurrentPageIndex
        {
            get
            {
                return _pagedList != null ? _pagedList.SelectedPageIndex : 0;
            }
            set
            {
                _pagedList.SelectedPageIndex = value;
            }
        }

        public int PageCount
        {
            get { return _pagedList.PageCount; }
        }

        public int PreviousPageIndex
        {
            get { return _previousPageIndex; }
        }

        public bool HasPrevPage
        {
            get { return _pagedList.HasPreviousPage; }
        }

        public bool HasNextPage
        {
            get { return _pagedList.HasNextPage; }
        }

        public GridLayoutGroup LayoutGroup
        {
            get
            {
                return _layoutGroup;
            }
            set
            {
                _layoutGroup = value;
            }
        }

        public event EventHandler OnUpdatePageContentFinished
        {
            add { OnUpdatePageContentFinishedInvoker += value; }
            remove { OnUpdatePageContentFinishedInvoker -= value; }
        }
        private EventHandler OnUpdatePageContentFinishedInvoker;

        public event EventHandler OnPagedListChanged
        {
            add { OnPagedListChangedInvoker += value; }
            remove { OnPagedListChangedInvoker -= value; }
        }
        private EventHandler OnPagedListChangedInvoker;

        public event EventHandler OnSubsetChanged
        {
            add { OnSubsetChangedInvoker += value; }
            remove { OnSubsetChangedInvoker -= value; }
        }
        private EventHandler OnSubsetChangedInvoker;

        public event EventHandler OnJumpedToPage
        {
            add { OnJumpedToPageInvoker += value; }
            remove { OnJumpedToPageInvoker -= value; }
        }
        private EventHandler OnJumpedToPageInvoker;

        public event EventHandler OnPageSelected
        {
            add { OnPageSelectedInvoker += value; }
            remove { OnPageSelectedInvoker -= value; }
        }
        private EventHandler OnPageSelectedInvoker;

        /// <summary>
        /// Builds a new paged list for the data and forgets which page objects showed which index,
        /// so GetIndexFor reports unknown for every page until UpdatePageContent runs again.
        /// </summary>
        public void UpdateData(IEnumerable<Type> data)
        {
            _pagedList = new PagedList<Type>(_config.ItemsPerPage, data);
            _pagedList.isEndlessList = false;
            _currentPages = new Dictionary<GameObject, int>();
            // Relays the paged list's own subset changes as OnPagedListChanged, separately from
            // the OnSubsetChanged raised by this class.
            _pagedList.OnSubsetChanged += PagedListChanged;
            DispatchChangeEvent();
        }

        private void PagedListChanged(object sender, EventArgs e)
        {
            if (OnPagedListChangedInvoker != null)
                OnPagedListChangedInvoker(this, EventArgs.Empty);
        }

        public void NextPage()
        {
            _pagedList.NextPage();
            DispatchChangeEvent();
        }

        public void PreviousPage()
        {
            _pagedList.PreviousPage();
            DispatchChangeEvent();
        }

        public void JumpToNextPage()
        {
            JumpToPage(CurrentPageIndex + 1);
        }

        public void JumpToPrevPage()
        {
            JumpToPage(CurrentPageIndex - 1);
        }

        /// <summary>
        /// The old index is stored before the page changes, so OnJumpedToPage handlers can compare
        /// PreviousPageIndex with CurrentPageIndex to see the jump's direction and distance.
        /// </summary>
        public void JumpToPage(int index)
        {
            _previousPageIndex = CurrentPageIndex;
            _pagedList.SelectPage(index);

            if (OnJumpedToPageInvoker != null)
                OnJumpedToPageInvoker(this, EventArgs.Empty);
            
            DispatchChangeEvent();
        }

        /// <summary>
        /// Unlike JumpToPage, this leaves PreviousPageIndex unchanged and raises OnPageSelected
        /// instead of OnJumpedToPage.
        /// </summary>
        public void SelectPage(int index)
        {
            _pagedList.SelectPage(index);

            if (OnPageSelectedInvoker != null)
                OnPageSelectedInvoker(this, EventArgs.Empty);
            
            DispatchChangeEvent();
        }

        /// <summary>
        /// Scans items in list order and jumps to the page of the first match. With ItemsPerPage 6,
        /// a match at index 13 gives page 13/6 = 2. If nothing matches, the result stays
        /// default(Type) and index ends at the item count, which is the page passed to JumpToPage.
        /// </summary>
        public Type JumpToItem(FindData find)
        {
            Type foundObject = default(Type);

            int index = 0;
            foreach (var item in _pagedList)
            {
                if (find(item))
                {
                    foundObject = item;
                    break;
                }
                index++;
            }
            
            int page = index/_pagedList.ItemsPerPage;
            JumpToPage(page);

            return foundObject;
        }

        /// <summary>
        /// Returns the page index last shown on this page object, or Int32.MaxValue for objects
        /// that UpdatePageContent has not filled since the last UpdateData.
        /// </summary>
        public int GetIndexFor(GameObject go)
        {
            if (_currentPages.ContainsKey(go))
            {
                return _currentPages[go];
            }

            return Int32.MaxValue;
        }

        /// <summary>
        /// Activates the page object, creates its slots on first use and fills them from the page's
        /// data subset. With 6 slots and a subset of 4 items, slots 0 to 3 go to UpdateDelegate and
        /// slots 4 and 5 go to ResetDelegate.
        /// </summary>
        public void UpdatePageContent(GameObject go, int index)
        {
            go.SetActive(true);
            _currentPages[go] = index;
            if (!_pages.ContainsKey(go))
            {
                AddPageContent(go);
            }
            
            var childs = _pagedList.GetPageSubset(index).ToArray();
            for (var i = 0; i < _pages[go].Length; i++)
            {
                if (i < childs.Count())
                {
                    if (UpdateDelegate != null)
                        UpdateDelegate(_pages[go][i], childs[i], index);
                }
                else
               {
                    if (ResetDelegate != null)
                        ResetDelegate(_pages[go][i], index);
                }
                
            }

            // Raised only when the filled page is the selected one, not for neighbouring pages
            // that are filled ahead of time.
            if (OnUpdatePageContentFinishedInvoker != null && CurrentPageIndex == index)
            {
                OnUpdatePageContentFinishedInvoker(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Create Child-Gameobject
        /// </summary>
        /// <param name="go"></param>
        public void AddPageContent(GameObject go)
        {
            // Does nothing if the page object already has slots, so repeated calls never
            // instantiate a second set of items.
            if (!_pages.ContainsKey(go))
            {
                _pages.Add(go, new Comp[_config.ItemsPerPage]);
                for (var i = 0; i < _config.ItemsPerPage; i++)
                {
                    var item = GameObject.Instantiate(_config.Prefab);
                    item.transform.SetParent(go.transform, false);
                    var comp = item.GetComponent<Comp>();
                    _pages[go][i] = comp;
                    if (AddDelegate != null)
                        AddDelegate(comp, i);
                }
            }
        }

        /// <summary>
        /// If the target page already holds item components, the source page's items are destroyed
        /// rather than moved, so a page never ends up with two sets. Otherwise every component
        /// under go, inactive ones included, is reparented to newParent, registered there by order
        /// and announced through AddDelegate, and go loses its entry in _pages.
        /// </summary>
        public void MovePageContent(GameObject go, GameObject newParent)
        {
            var childComponents = newParent.GetComponentsInChildren<Comp>();
            if (childComponents.Length > 0)
            {
                DeletePageContent(go);
                return;
            }

            var index = 0;
            foreach (var comp in go.GetComponentsInChildren<Comp>(true))
            {
                // reconnect dictionary
                if (!_pages.ContainsKey(newParent))
                {
                    _pages.Add(newParent, new Comp[_config.ItemsPerPage]);
                }
                
                comp.transform.SetParent(newParent.transform);
                // Components beyond ItemsPerPage are still reparented and passed to AddDelegate,
                // but are not stored in the slot array.
                if (index >= 0 && index < _pages[newParent].Length)
                {
                    _pages[newParent][index] = comp;
                }
                if (AddDelegate != null)
                    AddDelegate(comp, index);
                index++;
            }

            // remove from dictionary
            if (_pages.ContainsKey(go))
            {
                _pages.Remove(go);
            }
        }

        /// <summary>
        /// Destroys every item component's GameObject under the page and drops the page's slot
        /// array, so a later UpdatePageContent on it creates fresh slots.
        /// </summary>
        public void DeletePageContent(GameObject go)
        {
            var childComponents = go.GetComponentsInChildren<Comp>();

            for (var i = 0; i < childComponents.Length; i++)
            {
                GameObject.Destroy(childComponents[i].gameObject);
            }

            // remove from dictionary
            if (_pages.ContainsKey(go))
            {
                _pages.Remove(go);
            }
        }

        /// <summary>
        /// Creates one page object per page of the current data, so UpdateData must have run first.
        /// </summary>
        public void BuildPages(GameObject parent, Vector2 pageVec, bool isHorizontal)
        {
            for (var i = 0; i < _pagedList.PageCount; i++)
                BuildPage(parent, i, pageVec, isHorizontal);
        }

        /// <summary>
        /// Instantiates a page of size pageVec under parent and places it pageIndex steps from
        /// firstPage, or from the origin when firstPage is null. Pages go right along x when
        /// horizontal and down along negative y otherwise. Its GridLayoutGroup takes its cell size,
        /// spacing, alignment, start corner and axis from the config.
        /// </summary>
        public void BuildPage(GameObject parent, int pageIndex, Vector2 pageVec, bool isHorizontal, RectTransform firstPage = null)
        {
            if (_config.PagePrefab == null)
            {
                throw new NullReferenceException(_config.name + " has no pageprefab");
            }    
            var go = GameObject.Instantiate(_config.PagePrefab);
            go.transform.SetParent(parent.transform, false);

            var pageGo = go.GetComponent<RectTransform>();
            pageGo.sizeDelta = pageVec;

            Vector2 offset;

            if (isHorizontal)
            {
                offset = new Vector2(pageVec.x, 0);
            }
            else
            {
                offset = new Vector2(0, -pageVec.y);
            }

            if (firstPage != null)
            {
                pageGo.anchoredPosition = firstPage.anchoredPosition;
            }
            else
            {
                pageGo.anchoredPosition = Vector2.zero;    
            }
            
            // With pageVec (800, 600) and pageIndex 2, the offset is (1600, 0) when horizontal and
            // (0, -1200) when vertical.
            pageGo.anchoredPosition += pageIndex*offset;

            go.name = "Page" + (pageIndex + 1);
            go.SetActive(true);

            var layoutGroup = go.GetComponent<GridLayoutGroup>();
            layoutGroup.cellSize = _config.CellSize;
            layoutGroup.spacing = _config.Spacing;
            layoutGroup.childAlignment = _config.ChildAlignment;
            layoutGroup.startCorner = _config.StartCorner;
            layoutGroup.startAxis = _config.IsHorizontalScrollView ? GridLayoutGroup.Axis.Horizontal : GridLayoutGroup.Axis.Vertical;

            // Only pages less than 3 away from the current page get item views, so with current
            // page 0 only pages 0, 1 and 2 are filled.
            if (Math.Abs(pageIndex - CurrentPageIndex) < 3)
            {
            AddPageContent(go);    
                UpdatePageContent(go, pageIndex);
            }
        }
        
        
        [Obsolete("Use GetSubset<T>(int index) Instead.")]
        IEnumerable ISwipeListContentProvider.GetSubset(int index)
        {
            throw new NotImplementedException("Use GetSubset<T>(int index) Instead.");
        }

        public IEnumerable<Type> GetSubset(int index)
        {
            return _pagedList.GetPageSubset(index);
        }

        /// <summary>
        /// Collects the slot components of all pages that currently hold slots, page by page, in
        /// dictionary order.
        /// </summary>
        public List<Comp> GetComponents()
        {
            var result = new List<Comp>(); 
            foreach (var item in _pages.Values)
            {
                result.AddRange(item);
            }
            
            return result;
        }

        /// <summary>
        /// Looks up the page the config reports as visible. It returns an empty array when there is
        /// no such page or when that page has no slots.
        /// </summary>
        public Comp[] GetComponentsForCurrentPage()
        {
            var page = _config.GetCurrentVisiblePage();
            if (page != null && _pages.ContainsKey(page))
                return _pages[page];
            
            return new List<Comp>().ToArray();
        }

        /// <summary>
        /// Raised after every page change made through this class, after any OnJumpedToPage or
        /// OnPageSelected event.
        /// </summary>
        private void DispatchChangeEvent()
        {
            if (OnSubsetChangedInvoker != null)
                OnSubsetChangedInvoker(this, EventArgs.Empty);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Helper
{
    // A list cut into pages of ItemsPerPage items with one selected page (Subset). An endless list
    // goes round: the page after the last is the first. Enumerating it gives all items.
    public class PagedList<T> : IPagedList, IEnumerable<T>
    {
        private readonly List<T> _items;
        private int _selectedPageIndex;

        public PagedList(int itemsPerPage, IEnumerable<T> items)
        {
            ItemsPerPage = Math.Max(1, itemsPerPage);
            _items = items != null ? items.ToList() : new List<T>();
            isEndlessList = true;
            _selectedPageIndex = PageCount > 0 ? 0 : -1;
        }

        public event EventHandler OnSubsetChanged;

        public bool isEndlessList { get; set; }

        public int ItemsPerPage { get; private set; }

        public int PageCount
        {
            get { return (_items.Count + ItemsPerPage - 1) / ItemsPerPage; }
        }

        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set { SelectPage(value); }
        }

        public IEnumerable<T> Subset
        {
            get { return GetPageSubset(_selectedPageIndex); }
        }

        public int PageItemCount
        {
            get { return Subset.Count(); }
        }

        public bool HasNextPage
        {
            get { return PageCount > 1 && (isEndlessList || _selectedPageIndex < PageCount - 1); }
        }

        public bool HasPreviousPage
        {
            get { return PageCount > 1 && (isEndlessList || _selectedPageIndex > 0); }
        }

        public void NextPage()
        {
            SelectPage(_selectedPageIndex + 1);
        }

        public void PreviousPage()
        {
            SelectPage(_selectedPageIndex - 1);
        }

        // An index past either end goes round on an endless list and stops at the end otherwise.
        public void SelectPage(int index)
        {
            var pageCount = PageCount;
            if (pageCount == 0)
            {
                index = -1;
            }
            else if (isEndlessList)
            {
                index = ((index % pageCount) + pageCount) % pageCount;
            }
            else
            {
                index = Math.Max(0, Math.Min(index, pageCount - 1));
            }

            _selectedPageIndex = index;
            if (OnSubsetChanged != null)
            {
                OnSubsetChanged(this, EventArgs.Empty);
            }
        }

        // The items of a page; none for an index outside the list.
        public IEnumerable<T> GetPageSubset(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= PageCount)
            {
                return Enumerable.Empty<T>();
            }
            return _items.Skip(pageIndex * ItemsPerPage).Take(ItemsPerPage);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

using System;

namespace GalsaNia.Core.Helper
{
    // The paging of a list as pagers and swipe bars see it.
    public interface IPagedList
    {
        event EventHandler OnSubsetChanged;

        int PageCount { get; }

        // -1 while the list is empty.
        int SelectedPageIndex { get; set; }

        // The number of items on the selected page.
        int PageItemCount { get; }

        bool HasNextPage { get; }

        bool HasPreviousPage { get; }

        void NextPage();

        void PreviousPage();
    }
}

/*
 * Binds pager buttons and a page label to an IPagedList, refreshing them whenever the list reports
 * a changed subset. UpdateData swaps the list, moving the event handler from the old list to the
 * new one.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Resource;
using UnityEngine;
using UnityEngine.UI;

public class PagerViewModel : MonoBehaviour {
    public Text Label;
    public Button PrevPage;
    public Button NextPage;

    private IPagedList _data;

    public int SelectedIndex { get; set; }

    public string PageLabel { get; set; }

    public bool NextPageEnabled { get; set; }

    public bool PreviousPageEnabled { get; set; }

    public void UpdateData(IPagedList data)
    {
        UpdateData(data, false);
    }

    /// <summary>
    /// SelectedIndex is -1 after the call unless keepPage is set; the page index restored is the
    /// old list's, or 0 when there was none.
    /// </summary>
    public void UpdateData(IPagedList data, bool keepPage)
    {
        int stored = SelectedIndex;
        SelectedIndex = -1;
        var pageStored = 0;
        if(keepPage && _data != null)
        {
            pageStored = _data.SelectedPageIndex;
        }
        if (_data != null)
        {
            _data.OnSubsetChanged -= _data_OnSubsetChanged;
        }
        _data = data;
        _data.OnSubsetChanged += _data_OnSubsetChanged;
        _data.SelectedPageIndex = pageStored;
        refresh();
        // With PageItemCount 0 the selection becomes -1.
        if (keepPage)
        {
            // The restored selection is capped at PageItemCount - 1, the last item
            // on the page.
            SelectedIndex = stored < _data.PageItemCount ? stored : _data.PageItemCount - 1;
        }
    }

    public void OnNextPage()
    {
        if(_data.HasNextPage)
            _data.NextPage();
    }

    public void OnPreviousPage()
    {
        if (_data.HasPreviousPage)
            _data.PreviousPage();
    }

    void _data_OnSubsetChanged(object sender, System.EventArgs e)
    {
        refresh();
    }

    /// <summary>
    /// Button interactability follows the list's next and previous flags; the label is only built
    /// when a Label is assigned.
    /// </summary>
    private void refresh() {
        if (Label != null)
        {
            PageLabel = createPageString();
            Label.text = PageLabel;
        }

        NextPageEnabled = _data.HasNextPage;
        PreviousPageEnabled = _data.HasPreviousPage;

        PrevPage.interactable = PreviousPageEnabled;
        NextPage.interactable = NextPageEnabled;
    }

    private string createPageString()
    {
        // SelectedPageIndex is zero-based, so index 1 of 4 pages shows 2/4.
        if(_data.PageCount > 0)
            return (_data.SelectedPageIndex + 1) + "/" + _data.PageCount;
        return "0/0";
    }
}

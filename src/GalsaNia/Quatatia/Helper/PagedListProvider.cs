/*
 * Shows paged data in a fixed pool of item views. The first UpdateData instantiates ItemsPerPage
 * prefab copies under the layout group and keeps their Comp components. Each UpdateData wraps the
 * data in a new PagedList, subscribes to its subset-change event, and hands the list to the
 * optional pager and swipebar. Every page change rewrites the pooled views: slots that have an
 * item go to UpdateDelegate, and the rest go to ResetDelegate. The page properties, JumpToPage and
 * GetComponents need UpdateData to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{

  public class PagedListProvider<Type, Comp> where Comp : Component
  {
    /// <summary>
    /// Pooled views, created once and reused for every page; the length is ItemsPerPage as it was
    /// at creation time.
    /// </summary>
    private Comp[] _viewModels;
    public delegate void UpdateViewModel(Comp comp, Type data);
    public UpdateViewModel UpdateDelegate;
    public delegate void ResetViewModel(Comp comp);
    public ResetViewModel ResetDelegate;

    private Type[] _currentPage;
    private PagedList<Type> _pagedList;
    private PagedListConfig _config;

    public PagedListProvider(PagedListConfig config)
    {
      _config = config;
    }

    public int PageCount
    {
      get
      {
        return _pagedList.PageCount;
      }
    }

    public bool HasNextPage
    {
      get
      {
        return _pagedList.HasNextPage;
      }
    }

    public bool HasPreviousPage
    {
      get
      {
        return _pagedList.HasPreviousPage;
      }
    }

    public void NextPage()
    {
      // The null check makes NextPage a no-op before the first UpdateData; a negative selected
      // index is ignored as well.
      if (_pagedList != null && _pagedList.SelectedPageIndex >= 0)
        _pagedList.SelectPage(_pagedList.SelectedPageIndex + 1);
    }

    public void PreviousPage()
    {
      if (_pagedList != null && _pagedList.SelectedPageIndex >= 0)
        _pagedList.SelectPage(_pagedList.SelectedPageIndex - 1);
    }

    public void JumpToPage(int pageIndex)
    {
      _pagedList.SelectPage(pageIndex);
    }

    public void UpdateData(IEnumerable<Type> data, bool keepPage = false)
    {
      // Views are built only once, so a later change to ItemsPerPage keeps the original pool size.
      if (_viewModels == null || _viewModels.Count() == 0)
      {
        // Get viewmodels
        _viewModels = new Comp[_config.ItemsPerPage];
        for (int i = 0; i < _config.ItemsPerPage; i++)
        {
          var itemObj = (GameObject)MonoBehaviour.Instantiate(_config.Prefab);
          itemObj.transform.SetParent(_config.LayoutGroup.transform, false);
          _viewModels[i] = itemObj.GetComponent<Comp>();
        }
      }

      // Detaches from the previous list so its page changes no longer refresh the shared views.
      if (_pagedList != null)
        _pagedList.OnSubsetChanged -= OnPagedListDataChanged;

      _pagedList = new PagedList<Type>(_config.ItemsPerPage, data);
      _pagedList.OnSubsetChanged += OnPagedListDataChanged;

      if (_config.Pager != null)
        _config.Pager.UpdateData(_pagedList, keepPage);

      if (_config.Swipebar != null)
        _config.Swipebar.UpdateData(_pagedList);

      // Fills the views from the new list's current subset right away, without waiting for an
      // event.
      refreshPage();
    }

    private void OnPagedListDataChanged(object sender, EventArgs e)
    {
      refreshPage();
    }

    private void refreshPage()
    {
      _currentPage = _pagedList.Subset.ToArray();

      // Example: with ItemsPerPage 5 and a final page of 2 items, slots 0–1 are updated and slots
      // 2–4 are reset.
      for (int i = 0; i < _viewModels.Length; ++i)
      {
        if (i < _currentPage.Count())
        {
          if (UpdateDelegate != null)
            UpdateDelegate(_viewModels[i], _currentPage[i]);
        }
        else
        {
          if (ResetDelegate != null)
            ResetDelegate(_viewModels[i]);
        }
      }
    }

    public IEnumerable<Comp> GetComponents()
    {
      // Returns a new list copy of the pooled views.
      return _viewModels.ToList<Comp>();
    }

  }
}

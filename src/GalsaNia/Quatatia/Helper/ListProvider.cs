/*
 * Rebuilds a UI list from a data sequence. Each update clears the layout group's children,
 * instantiates the prefab once per item, and passes the new object's Comp component with the item
 * to UpdateDelegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
  public class ListProvider<Type, Comp> where Comp : Component
  {
    private ListConfig _config;

    public delegate void UpdateViewModel(Comp comp, Type data);
    public UpdateViewModel UpdateDelegate;

    public ListProvider(ListConfig config)
    {
      _config = config;
    }

    public void UpdateData(IEnumerable<Type> datas)
    {
      _config.LayoutGroup.transform.DestroyChildren();

      foreach (var data in datas)
      {
        var itemObj = (GameObject)MonoBehaviour.Instantiate(_config.Prefab);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the new parent.
        itemObj.transform.SetParent(_config.LayoutGroup.transform, false);
        // UpdateDelegate must be assigned before UpdateData is called with a non-empty sequence,
        // because it is invoked without a null check.
        UpdateDelegate(itemObj.GetComponent<Comp>(), data);
      }
    }
  }
}

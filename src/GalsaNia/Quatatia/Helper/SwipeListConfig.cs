/*
 * Configures a paged swipe list. Awake sets the content wrapper's scroll axis, gives every direct
 * child this object's size, and applies the cell size, spacing and start axis to each child's
 * GridLayoutGroup. UpdateDataProvider hands the same content provider to both the wrapper and the
 * pager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
  public class SwipeListConfig : MonoBehaviour
  {
    public int ItemsPerPage;

    public GameObject Prefab;

    public GameObject PagePrefab;

    public Vector2 Spacing;

    public Vector2 CellSize;
    
    public GridLayoutGroup.Corner StartCorner;

    public TextAnchor ChildAlignment;

    public UpdatableWrapContent ContentWrapper;

    public SwipeListPager Pager;

    /// <summary>
    /// Also selects the GridLayoutGroup start axis in Awake.
    /// </summary>
    public bool IsHorizontalScrollView = true;

    public bool EnableSwipe { get; set; }

    private void Awake()
    {
      ContentWrapper.horizontal = IsHorizontalScrollView;
      ContentWrapper.vertical = !IsHorizontalScrollView;
      var rt = transform as RectTransform;
      // Every direct child must be a RectTransform with a GridLayoutGroup, and ContentWrapper must
      // be assigned, or Awake throws.
      foreach (RectTransform cellWithPages in transform)
      {
        // Copies sizeDelta, which equals the full size only when the anchors do not stretch.
        cellWithPages.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);
        var grid = cellWithPages.gameObject.GetComponent<GridLayoutGroup>();
        grid.cellSize = CellSize;
        grid.spacing = Spacing;
        grid.startAxis = IsHorizontalScrollView ? GridLayoutGroup.Axis.Horizontal : GridLayoutGroup.Axis.Vertical;
      }
    }
      
    public void UpdateDataProvider(ISwipeListContentProvider data)
    {
      // Unlike Awake, this checks the wrapper and pager for null, and it reapplies the axis so a
      // later change to IsHorizontalScrollView takes effect.
      if (ContentWrapper != null)
      {
        ContentWrapper.horizontal = IsHorizontalScrollView;
        ContentWrapper.vertical = !IsHorizontalScrollView;
        ContentWrapper.DataProvider = data;
      }
      if (Pager != null)
        Pager.DataProvider = data;
    }

    public GameObject GetCurrentVisiblePage()
    {
      // Returns null when no wrapper is assigned.
      if (this.ContentWrapper != null)
        return ContentWrapper.GetCurrentVisiblePage();
      else
        return null;
    }
  }
}

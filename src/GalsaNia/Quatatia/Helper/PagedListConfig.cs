/*
 * Inspector settings for PagedListProvider: the page size, the item prefab, the target layout
 * group, and an optional pager and swipebar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
  public class PagedListConfig : MonoBehaviour
  {
    public int ItemsPerPage;
    public GameObject Prefab;
    public LayoutGroup LayoutGroup;
    public PagerViewModel Pager;
    public SwipebarViewModel Swipebar;
  }
}

/*
 * Inspector holder for the item prefab and the layout group that ListProvider fills.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Helper
{
  public class ListConfig : MonoBehaviour
  {
    public GameObject Prefab;
    public LayoutGroup LayoutGroup;
  }
}

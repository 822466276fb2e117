/*
 * UI element showing a food cost as a negative number, colored red when the cost exceeds the food
 * manager's maximum food and white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Food;

public class NeededFoodRessource : MonoBehaviour
{
    public Image Image;
    public Text Count;

    public int neededFoodAmount;

    public NeededFoodRessource()
    {
    }

    public void Refresh()
    {
        Count.text = "-" + neededFoodAmount;

        Count.color = (neededFoodAmount > ServiceLocator.Instance.GetService<IFoodManager>().MaxFood) ? new Color(0.9f, 0.2f, 0.2f) : Color.white;
    }
}

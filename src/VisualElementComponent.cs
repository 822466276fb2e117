/*
 * Places a prefab visual element at its cell, moved by the element's offsets, and refreshes it
 * whenever Flipped is assigned.
 */
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class VisualElementComponent : MonoBehaviour
{
    private bool _flipped;

    /// <summary>
    /// Assigning this does not refresh, so callers call Refresh afterwards.
    /// </summary>
    public VisualElementDefinition VisualElement
    {
        get; set;
    }

    public bool Flipped
    {
        get
        {
            return _flipped;
        }
        set
        {
            _flipped = value;
            Refresh();
        }
    }

    public virtual void Refresh()
    {
        if (VisualElement != null && VisualElement.type == "prefab")
        {

            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            
            // Cell (3, 2) with offsets (1, 0.5) ends at (4, 0, -1.5) when not flipped and at (2.5,
            // 0, -3) when flipped, for an unscaled parent. Translate moves along the object's own
            // axes, which line up with the parent's after the rotation reset.
            transform.localPosition = new Vector3(VisualElement.cell.X, 0, -VisualElement.cell.Y);

            if (!Flipped)
            {

                transform.Translate (new Vector3 (VisualElement.offsetX, 0, VisualElement.offsetY));
            }
            else
            {

                transform.Translate (new Vector3 (-VisualElement.offsetY, 0, -VisualElement.offsetX));
            }
        }
    }
}

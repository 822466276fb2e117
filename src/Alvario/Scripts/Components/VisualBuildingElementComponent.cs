/*
 * Positions building prefab elements the same way as VisualElementComponent, but raises them
 * slightly above the ground: 0.01 at the cell position, plus another 0.01 when not flipped.
 */
using UnityEngine;

namespace Alvario.Scripts.Components
{
    public class VisualBuildingElementComponent : VisualElementComponent
    {
        public override void Refresh()
        {
		    if (VisualElement != null && VisualElement.type == "prefab")
		    {
			    transform.localRotation = Quaternion.identity;
			    transform.localScale = Vector3.one;
                transform.localPosition = new Vector3(VisualElement.cell.X, 0.01f, -VisualElement.cell.Y);
                
			    if (!Flipped)
			    {
				    transform.Translate (new Vector3 (VisualElement.offsetX, 0.01f, VisualElement.offsetY));
			    }
			    else
			    {            
                    // A flipped element swaps and negates the offsets: offsetX 2 and offsetY 1
                    // move it by (-1, 0, -2), and its height stays at 0.01.
                    transform.Translate (new Vector3 (-VisualElement.offsetY, 0, -VisualElement.offsetX));
			    }
		    }
        }
    }
}

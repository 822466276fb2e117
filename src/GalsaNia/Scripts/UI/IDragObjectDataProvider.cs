/*
 * Supplies what a drag needs: the sprite, the source object, the position transform and the drag
 * control.
 */
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;

namespace GalsaNia.Scripts.UI
{
    public interface IDragObjectDataProvider
    {
        Sprite Sprite { get; }

        object DragSource { get; }

        Transform DragObjectPosition { get; }

        DragDropControle DragControle { get; }
    }
}

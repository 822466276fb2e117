/*
 * An entity module that decides whether a dragged object may be dropped on it.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public interface IDragTargetEntityModule : IGameEntityModule
    {
        bool MayDrop(object draggedObject);
    }
}

using GalsaNia.Scripts.DI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Scripts.UI
{
    // A UI drop target for dragged objects of type T (the DragSource of the item the DragDropManager
    // drags): a drop the subclass allows in MayDrop goes to InternalDrop, which by default passes the
    // object to Action.
    public class DropHandler<T> : MonoBehaviour, IDropHandler, IPointerEnterHandler where T : class
    {
        public BubblingAction Action;

        public void OnDrop(PointerEventData eventData)
        {
            var droppedObject = DraggedObject;
            if (droppedObject != null && MayDrop(droppedObject))
            {
                InternalDrop(eventData, droppedObject);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            var droppedObject = DraggedObject;
            if (droppedObject != null && MayDrop(droppedObject))
            {
                InternalPointerEnter(eventData, droppedObject);
            }
        }

        protected virtual bool MayDrop(T droppedObject)
        {
            return true;
        }

        protected virtual void InternalDrop(PointerEventData eventData, T droppedObject)
        {
            if (Action != null)
            {
                Action.Invoke(Action.functionName, droppedObject);
            }
        }

        protected virtual void InternalPointerEnter(PointerEventData eventData, T droppedObject)
        {
        }

        private static T DraggedObject
        {
            get
            {
                var item = DragDropManager.ItemBeingDragged;
                return item != null ? item.DragSource as T : null;
            }
        }
    }
}

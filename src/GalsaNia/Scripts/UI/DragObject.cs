using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Scripts.UI
{
    /// <summary>
    /// Makes a UI element draggable: a drag started on it hands the element's
    /// IDragObjectDataProvider (on the same game object) to the DragDropManager, which carries the
    /// drag into the park. Disabled while a tutorial step locks the element.
    /// </summary>
    public class DragObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private bool _dragging;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!enabled)
            {
                return;
            }

            IDragObjectDataProvider data = GetComponent<IDragObjectDataProvider>();
            if (data == null)
            {
                return;
            }

            DragDropManager manager = ServiceLocator.Instance.GetService<DragDropManager>();
            manager.DoDragDrop(data);
            manager.OnBeginDrag(eventData);
            _dragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_dragging)
            {
                ServiceLocator.Instance.GetService<DragDropManager>().OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_dragging)
            {
                _dragging = false;
                ServiceLocator.Instance.GetService<DragDropManager>().OnEndDrag(eventData);
            }
        }
    }
}

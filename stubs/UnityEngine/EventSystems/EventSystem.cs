// Part of the Unity engine stand-in: EventSystem, the scene's input dispatcher (no real input here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _systems = new List<EventSystem>();
		private GameObject _selected;

		public static EventSystem current
		{
			get { return _systems.Count > 0 ? _systems[_systems.Count - 1] : null; }
			set
			{
				if (value == null) return;
				_systems.Remove(value);
				_systems.Add(value);
			}
		}

		public GameObject currentSelectedGameObject { get { return _selected; } }
		public bool alreadySelecting { get; private set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			_systems.Remove(this);
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting || selected == _selected) return;
			alreadySelecting = true;
			ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.deselectHandler);
			_selected = selected;
			ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.selectHandler);
			alreadySelecting = false;
		}

		/// <summary>
		/// Always false in this stub, since nothing tracks a pointer; Unity checks whether the
		/// pointer is over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		/// <summary>
		/// The list is only cleared in this stub, so no hits are ever reported; Unity fills it from
		/// every active raycaster.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
	}
}

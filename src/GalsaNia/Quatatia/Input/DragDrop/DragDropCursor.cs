/*
 * Holds the drag icon image and hands itself to the DragDropManager service in Awake, so that
 * drags can show it.
 */
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class DragDropCursor : MonoBehaviour
	{
		public Image DragDropIcon;

		private DragDropManager _manager;

		private void Awake()
		{
			_manager = ServiceLocator.Instance.GetService<DragDropManager>();
			_manager.RegisterCursor(this);
		}
	}
}

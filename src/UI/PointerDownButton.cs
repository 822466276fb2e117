/*
 * Receives pointer-down events from the EventSystem through IPointerDownHandler when a press
 * starts over this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
	/// <summary>
	/// 滑鼠按鈕狀態(壓與不壓)
	/// </summary>
	public class PointerDownButton : MonoBehaviour, IPointerDownHandler
	{
		private float _clickTimer = 0.0f;

		private Button.ButtonClickedEvent OnButtonClick;

		public void OnPointerDown(PointerEventData eventData) {}
	}
}

/*
 * Shows a tooltip for the object it sits on through ToolTipManager, using the config the subclass
 * builds in CreateToolTipConfig. With the static TRIGGER_ON_TAP set, a click shows it at once and
 * press and release are ignored. Otherwise a press schedules Show after 0.5 s, and a release
 * either cancels that or hides after 0.1 s. _displayed is cleared by Hide or by NotifyHidden,
 * which the manager calls when it drops a tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	public abstract class BaseToolTipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		protected Vector2 _currentPosition;
		private bool _displayed;
		private int _triggered;
		private PointerEventData _eventData;

		public bool Displayed
		{
			get
			{
				return _displayed;
			}
		}

		public int Triggered
		{
			get
			{
				return _triggered;
			}
		}

		public bool HideOnMouseExit = true;

		/// <summary>
		/// Static, so switching it changes the behaviour of every trigger at once.
		/// </summary>
		public static bool TRIGGER_ON_TAP = true;

		private void Awake()
		{
			// Forces true at wake-up, so an inspector value of false is replaced.
			HideOnMouseExit = true;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!TRIGGER_ON_TAP)
			{
				return;
			}

			if (eventData != null)
			{
				_currentPosition = eventData.position;
			}

			Show();
		}

		private void DelayedShow()
		{
			// Invoke and CancelInvoke find the method by the name "Show" or "Hide", so renaming
			// those methods silently stops these calls.
			Invoke("Show", 0.5f);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
		}

		private void Update()
		{
			if (_eventData != null && _eventData.position != _currentPosition)
			{
				_currentPosition = _eventData.position;
				CancelInvoke("Show");

				if (!_displayed)
				{
					DelayedShow();
				}
			}
		}

		/// <summary>
		/// On an inactive object nothing is shown and the trigger resets through Hide.
		/// </summary>
		protected void Show()
		{
			if (gameObject.activeInHierarchy)
			{
				_displayed = true;
				_triggered++;

                IToolTipConfig toolTipConfig = CreateToolTipConfig();
                if (toolTipConfig != null)
                {
                    ToolTipManager.Instance.ShowToolTip(toolTipConfig, _currentPosition);
                }
			}
			else
			{
				Hide();
			}
		}

		public void Hide()
		{
			_eventData = null;
			CancelInvoke("Show");
			_displayed = false;
			ToolTipManager.Instance.HideToolTip();
		}

		public void NotifyHidden()
		{
			_eventData = null;
			_displayed = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (TRIGGER_ON_TAP)
			{
				return;
			}

			if (eventData != null)
			{
				_currentPosition = eventData.position;
			}
			DelayedShow();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (TRIGGER_ON_TAP)
			{
				return;
			}

			if (!HideOnMouseExit && _displayed)
			{
				return;
			}

			if (!_displayed)
			{
				CancelInvoke("Show");
			}
			else
			{
				DelayedHide();
			}
		}

		private void DelayedHide()
		{
			Invoke("Hide", 0.1f);
		}

		protected abstract IToolTipConfig CreateToolTipConfig();
	}
}

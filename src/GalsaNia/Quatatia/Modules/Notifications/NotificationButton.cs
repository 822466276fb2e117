/*
 * One popup button that holds a label and an optional handler. Register binds it to a Unity
 * Button, writes the label into the first child Text and adds a listener that runs the handler and
 * then closes the owning Notification.
 */
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	public class NotificationButton
	{
		public INotification Notification;

		public delegate void NotificationDelegate(INotification notification);

		private NotificationDelegate _onClick;

		protected Button _button;

		private string _label;

		/// <summary>
		/// Set after the first click, so a second click such as a double tap neither reruns the
		/// handler nor closes again.
		/// </summary>
		private bool _clicked;

		/// <summary>
		/// Kept so Deregister can remove the very delegate that Register added.
		/// </summary>
		private UnityAction _clickAction;

		public NotificationButton(string label, NotificationDelegate handler = null)
		{
			_onClick = handler;
			_label = label;
			_clicked = false;
		}

		public virtual void OnUIButtonClicked(GameObject go)
		{
			if (!_clicked)
			{
				OnClickHandler();
				Notification.Close();
				_clicked = true;
			}
		}

		protected virtual void OnClickHandler()
		{
			if (_onClick != null)
			{
				_onClick(Notification);
			}
		}

		public virtual void Register(Button button)
		{
			_button = button;
			_clickAction = () => { OnUIButtonClicked(_button.gameObject); };
			_button.onClick.AddListener(_clickAction);
			var text = _button.gameObject.GetComponentInChildren<Text>();
			
			if (text != null)
			{
				text.text = _label;
			}
		
		}

		private void OnAnimationDone()
		{
			OnClickHandler();
			Notification.Close();
		}

		public void Deregister()
		{
			// Skips buttons Unity has already destroyed.
			if (_button && _button.gameObject != null && _clickAction != null)
			{
				_button.onClick.RemoveListener(_clickAction);
			}
		}

		public void Show()
		{
			if (_button != null)
			{
				_button.gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			if (_button != null)
			{
				_button.gameObject.SetActive(false);
			}
		}
	}
}

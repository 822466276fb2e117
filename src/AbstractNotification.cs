/*
 * Base behaviour for popups that PopupManager fills and shows. SetData casts the data to T and
 * hands it to the ProcessData hook, AddButtons turns NotificationButton entries into ButtonPrefab
 * instances under ButtonGroup, and Open activates the object, sets the animator's IsOpen a frame
 * later and announces the popup on the bus. Close runs the optional _onClose callback, then either
 * lowers IsOpen and leaves teardown to OnCloseAnimFinished, or tears down at once. Teardown
 * forgets the buttons, destroys their objects and calls Manager.CloseCurrentPopup, which lets the
 * manager show the next queued popup.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fixes T to INotificationData for popups that need no typed data.
/// </summary>
public abstract class AbstractNotification : AbstractNotification<INotificationData>
{
	protected AbstractNotification()
	{
	}
}

/// <summary>
/// The animator is required because OnAwake fetches it and IsOpen reads and writes its IsOpen
/// parameter.
/// </summary>
[RequireComponent(typeof(Animator))]
public abstract class AbstractNotification<T> : ViewModelBehavior, INotification where T : class, INotificationData
{
	public LayoutGroup ButtonGroup;
	public GameObject ButtonPrefab;

	protected NotificationDelegate _onClose;

	private List<NotificationButton> _buttons = new List<NotificationButton>();

	protected T _notificationData;

	protected T Data
	{
		get { return _notificationData; }
	}

	private Animator _animator;

	public int NotificationId { get; set; }

	public MongoId Id { get; set; }

	private bool IsOpen
	{
		get { return _animator.GetBool("IsOpen"); }
		set { _animator.SetBool("IsOpen", value); }
	}

	public PopupManager Manager { get; set; }

	public bool SkipCloseAnimation { get; set; }

	protected AbstractNotification()
	{
	}

	public override void OnAwake()
	{
		base.OnAwake();
		
    _animator = GetComponent<Animator>();
	}

	public void AddButtons(IEnumerable<NotificationButton> buttons)
	{
		foreach (var buttonInfo in buttons)
		{
			AddButton(buttonInfo);
		}
	}

	public virtual void OnCloseAnimFinished()
	{
		if (_buttons != null)
		{
			foreach (var button in _buttons)
			{
				if (button == null)
				{
					continue;
				}
				button.Deregister();
			}
		}

		_buttons = new List<NotificationButton>();

		if (ButtonGroup != null)
		{
			ButtonGroup.transform.DestroyChildren();
		}

		_notificationData = null;

		if (Manager != null)
		{
			Manager.CloseCurrentPopup();
		}
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
		// Zero scale keeps the popup invisible until IsOpen is set at the end of the frame.
		transform.localScale = Vector3.zero;
		StartCoroutine(_DelayedShow());
		// The open popup closes when a CloseCurrentPopupMessage is published (until it is deactivated).
		AddSubscribtionForCleanup(_bus.Subscribe<CloseCurrentPopupMessage>(OnCloseMessage));
		_bus.Publish(new PopupOpenedMessage(this, GetType()));
	}

	private IEnumerator _DelayedShow()
	{
	  yield return new WaitForEndOfFrame();
		IsOpen = true;
	}

	public virtual void Close()
	{
		if (_onClose != null)
		{
			_onClose(this);
		}
		InternalClose();
	}

	protected void InternalClose()
	{
		foreach (var button in _buttons)
		{
			button.Deregister();
		}

		// With an animator, teardown waits for OnCloseAnimFinished, which runs at once before the popup is shown (no
		// close animation then); otherwise it happens at once.
		if (_animator && !SkipCloseAnimation && IsOpen)
		{
			IsOpen = false;
		}
		else if (_animator && !SkipCloseAnimation)
		{
			OnCloseAnimFinished();
		}
		else
		{
			_CleanUp();
		}
	}

	/// <summary>
	/// Teardown used when there is no animator or SkipCloseAnimation is set. Unlike
	/// OnCloseAnimFinished, it dereferences ButtonGroup and Manager without checks and keeps
	/// _notificationData.
	/// </summary>
	private void _CleanUp()
	{
		_buttons = new List<NotificationButton>();
		ButtonGroup.transform.DestroyChildren();
		Manager.CloseCurrentPopup();
	}

	public void SetData(INotificationData data)
	{
		// A non-null data object that is not a T makes this cast throw InvalidCastException before
		// ProcessData runs.
		_notificationData = (T) data;
		ProcessData(_notificationData);
	}

	public INotificationData GetData()
	{
		return _notificationData;
	}

	protected virtual void ProcessData(T data)
	{
	}

	/// <summary>
	/// Same teardown as OnCloseAnimFinished, without waiting for an animation; a popup whose
	/// Manager was never set looks PopupManager up through the ServiceLocator.
	/// </summary>
	private void OnCloseMessage(CloseCurrentPopupMessage msg)
	{
		if (_buttons != null)
		{
			foreach (var button in _buttons)
			{
				if (button == null)
				{
					continue;
				}
				button.Deregister();
			}
		}

		_buttons = new List<NotificationButton>();

		if (ButtonGroup != null)
		{
			ButtonGroup.transform.DestroyChildren();
		}

		_notificationData = null;

		if (Manager == null)
		{
			Manager = ServiceLocator.Instance.GetService<PopupManager>();
		}

		Manager.CloseCurrentPopup();
	}

	/// <summary>
	/// A prefab instance without a Button is still parented and selected but is not kept in
	/// _buttons, so Deregister, Hide and Show never reach it. Each call selects the new button, so
	/// after AddButtons the last one added is selected.
	/// </summary>
	private void AddButton(NotificationButton buttonInfo)
	{
		var button = Instantiate(ButtonPrefab);
		var buttonScript = button.GetComponent<Button>();

		if (buttonScript)
		{
			buttonInfo.Register(buttonScript);
			buttonInfo.Notification = this;
			_buttons.Add(buttonInfo);
		}
		button.transform.SetParent(ButtonGroup.transform, false);
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button);
	}

	protected void HideButtons()
	{
		foreach (var button in _buttons)
		{
			button.Hide();
		}
	}

	protected void ShowButtons()
	{
		foreach (var button in _buttons)
		{
			button.Show();
		}
	}
}

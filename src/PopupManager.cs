/*
 * Shows notification popups one at a time. ShowPopupMessage requests from the bus are queued, and
 * ShowNextFromQueue picks the highest-priority one, reuses a pooled child of the needed type or
 * loads its prefab from Resources, then opens it with the modal overlay. A popup's teardown calls
 * CloseCurrentPopup, which hides it, clears the active state and shows the next one. While a
 * loading screen is visible only error popups are shown, and a new loading screen closes the
 * active popup.
 */
using System.Collections;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Windows.Scripts;

using GalsaNia.Quatatia.Park;

public class PopupManager : MonoBehaviour
{
	public Image ModalOverlay;

	/// <summary>
	/// More inactive children than this after a close makes CloseCurrentPopup destroy every pooled
	/// popup.
	/// </summary>
	private const int MaxInactivePopups = 3;

	private List<ShowPopupMessage> _popupQueue = new List<ShowPopupMessage>();

	private IMessageBus _messageBus;

	private GameObject _activePopup;

	private Type _activePopupType;

	private IInstanceManager _instanceManager;

	private bool _loadingScreenVisible;

	private static PopupManager _instance;

	public static PopupManager Instance {
		get {
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;


		// Starts as true so only error popups can appear until a LoadingScreenHiddenMessage
		// arrives.
		_loadingScreenVisible = true;

		IServiceLocator serviceLocator = ServiceLocator.Instance;
		_messageBus = serviceLocator.GetService<IMessageBus>();
		_messageBus.Subscribe<ShowPopupMessage>(ShowPopup);
		_messageBus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
		_messageBus.Subscribe<LoadingScreenHiddenMessage>(OnLoadingScreenHidden);
		_instanceManager = serviceLocator.GetService<IInstanceManager>();

		ModalOverlay.gameObject.SetActive(false);
	}

	private void OnShowLoadingScreen(ShowLoadingScreenMessage msg)
	{
		_loadingScreenVisible = true;

		if (_activePopup != null)
		{
			// This runs the popup's own Close, so the slot frees only when its teardown reaches
			// CloseCurrentPopup; the visible loading screen then holds back all but error popups.
			_activePopup.GetComponent<INotification>().Close();
		}
	}

	private void OnLoadingScreenHidden(LoadingScreenHiddenMessage msg)
	{
		_loadingScreenVisible = false;
		if (_activePopup == null)
		{
			ShowNextFromQueue();
		}
	}

	private GameObject LoadPopup(string name)
	{
		// The prefab is found by type name, so a StandardNotification needs
		// Prefabs/UI/Notifications/StandardNotification in a Resources folder.
		string path = string.Format("Prefabs/UI/Notifications/{0}", name);
		GameObject prefab = Resources.Load<GameObject>(path);

		if (prefab != null)
		{
			GameObject popup = Instantiate(prefab);
			popup.name = name;
			popup.transform.SetParent(transform, false);
			popup.SetActive(false);
			return popup;
		}
		throw new Exception("No prefab found for notification " + name);
	}

	public void CloseCurrentPopup()
	{
		if (_activePopup != null)
		{
			_activePopup.SetActive(false);

			// The just-hidden popup counts too; for example, with four pooled children all four
			// are destroyed and later popups load again from Resources.
			if (transform.childCount > MaxInactivePopups)
			{
				transform.DestroyChildren();
			}
			_messageBus.Publish(new PopupClosedMessage(this, _activePopupType));
		}

		_activePopup = null;
		_activePopupType = null;
		HideOverlay();
		Resources.UnloadUnusedAssets();

		ShowNextFromQueue();
	}

	public bool HasNext()
	{
		return _popupQueue.Count > 0;
	}

	public bool HasOpenPopup()
	{
		return _activePopup != null;
	}

	/// <summary>
	/// Duplicates of the open popup are dropped, and a story task's popup (a mini quest's) when
	/// the player's popup notification filter holds mini quests; other messages are queued
	/// and shown at once if nothing is open.
	/// </summary>
	private void ShowPopup(ShowPopupMessage message)
	{
		if (CheckIfPopupIsOpen(message) || (message.PopupType == typeof(StoryTaskCompletedNotification) && (ServiceLocator.Instance.GetService<ISettingsManager>().Settings.PopupNotificationFilterLevel & NotificationFilter.Miniquests) != 0))
		{
			return;
		}

		_popupQueue.Add(message);

		if (_activePopup == null)
		{
			ShowNextFromQueue();
		}
	}

	private bool CheckIfPopupIsOpen(ShowPopupMessage message)
	{
		// The last clause compares the data by reference, so only a message carrying the very data
		// object of the open popup of the same type counts as a duplicate; equal texts in a new
		// object are still queued.
		return _activePopupType != null && _activePopupType == message.PopupType &&
			_activePopup.GetComponent<INotification>().GetData().Title == message.Data.Title &&
			_activePopup.GetComponent<INotification>().GetData().Content == message.Data.Content &&
			_activePopup.GetComponent<INotification>().GetData().Priority == message.Data.Priority &&
			_activePopup.GetComponent<INotification>().GetData() == message.Data;
	}

	private void ShowNextFromQueue()
	{
		if (_popupQueue.Count > 0)
		{
			// OrderByDescending is stable, so popups of equal priority keep their queue order.
			var popupQueueOrderedByInteractionPriorty =
				_popupQueue.OrderByDescending(e => e.Data.Priority);

			ShowPopupMessage popupMessage = null;

			if (!_instanceManager.Current.IsOwn)
			{
				// In a park that is not the player's own, only messages flagged ShowInForeignPark
				// qualify; if none is, nothing is shown and the queue is kept.
				popupMessage = popupQueueOrderedByInteractionPriorty.FirstOrDefault(p => p.Data.ShowInForeignPark);
			}
			else
			{
				popupMessage = popupQueueOrderedByInteractionPriorty.First();
			}

			if (popupMessage != null)
			{
				// While the loading screen is visible, the picked message stays queued unless it
				// is an error popup; a lower-ranked error popup behind it is not tried.
				if (!_loadingScreenVisible || popupMessage.PopupType == typeof(ErrorNotification) || popupMessage.PopupType.IsSubclassOf(typeof(ErrorNotification)))
				{
					BuildFrontendPopup(popupMessage.PopupType, popupMessage.Buttons, popupMessage.Data);
					_popupQueue.Remove(popupMessage);
				}
			}
		}
	}

	public void BuildFrontendPopup(Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
	{
		bool popupCreated = false;

		// Reuses a pooled child whose component is exactly the requested type, not a subclass of
		// it.
		foreach (Transform child in transform)
		{
			var notification = child.GetComponent(type);

			if (notification != null && notification.GetType() == type)
			{
				InitializePopup(notification, type, buttons, data);
				popupCreated = true;
				break;
			}
		}

		if (!popupCreated)
		{
			var popup = LoadPopup(type.Name);
			var notification = popup.GetComponent(type);
			InitializePopup(notification, type, buttons, data);
		}
	}

	private void InitializePopup(Component mm, Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
	{
		// Data and buttons are set before Open, and _activePopup before ShowOverlay, which hides
		// the overlay when no popup is active.
		var notification = mm as INotification;
		notification.Manager = this;
		notification.SetData(data);
		notification.AddButtons(buttons);
		_activePopup = mm.gameObject;
		_activePopupType = type;
		notification.Open();
		ShowOverlay();
	}

	/// <summary>
	/// Reads the arguments as key, value pairs: ("a", 1, "b", 2) maps a to 1 and b to 2;
	/// Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<string, object> BuildDictionaryFromParams(params object[] data)
	{
		var dict = new Dictionary<string, object>();

		for (var i = 0; i < data.Length; i += 2)
		{
			dict.Add(data[i].ToString(), data[i + 1]);
		}

		return dict;
	}

	public void ShowOverlay()
	{
		if (_activePopup != null)
		{
			ModalOverlay.gameObject.SetActive(true);
		}
		else
		{
			HideOverlay();
		}
	}

	private void HideOverlay()
	{
		ModalOverlay.gameObject.SetActive(false);
	}
}

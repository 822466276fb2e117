using System;
using System.Collections.Generic;
using Galsania.Quatatia.Helper;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Resource;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Navigator
{
	// Opens and closes the windows named by Navigate messages. A window is taken from the windows'
	// container (the object whose ReliableSwipeControlSystem watches the windows, or a "Windows"
	// object of its own) or made from its prefab: the prefab repository's entry of the window's type
	// name, else Resources "Prefabs/UI/Windows/<type name>". An opened window goes on top of the
	// others with the Navigate's window action; each window is made once and then reused.
	public class WindowNavigator
	{
		private const string PrefabFolder = "Prefabs/UI/Windows/";

		private readonly IMessageBus _bus;
		private readonly PrefabRepository _prefabRepository;
		private readonly Dictionary<Type, Component> _windows = new Dictionary<Type, Component>();
		private Transform _container;
		private Transform _creationRoot;

		public WindowNavigator(IMessageBus bus, PrefabRepository prefabRepository)
		{
			_bus = bus;
			_prefabRepository = prefabRepository;
			_bus.Subscribe<Navigate>(OnNavigate);
		}

		private void OnNavigate(Navigate msg)
		{
			if (msg.ScreenType == null || !typeof(Component).IsAssignableFrom(msg.ScreenType))
			{
				Logger.Log("[Navigator]No window type to navigate to: " + msg.ScreenType, LogLevel.Warning);
				return;
			}

			if (msg.Action == NavigateAction.Show)
			{
				Show(msg);
			}
			else
			{
				Close(msg.ScreenType);
			}
		}

		private void Show(Navigate msg)
		{
			var window = FindWindow(msg.ScreenType) ?? CreateWindow(msg.ScreenType);
			if (window == null)
			{
				return;
			}

			var go = window.gameObject;
			// An open window is opened again, so it initializes with the new action.
			if (go.activeSelf)
			{
				go.SetActive(false);
			}

			var actionProvider = window as IWindowActionProvider<BaseWindowAction>;
			if (actionProvider != null)
			{
				actionProvider.SetWindowAction(msg.WindowAction);
			}

			go.transform.SetAsLastSibling();
			go.SetActive(true);
			_bus.Publish(new WindowOpenedMessage(this, msg.ScreenType));
		}

		private void Close(Type windowType)
		{
			var window = FindWindow(windowType);
			if (window == null || !window.gameObject.activeSelf)
			{
				return;
			}

			window.gameObject.SetActive(false);
			_bus.Publish(new WindowClosedMessage(this, windowType));
		}

		private Component FindWindow(Type windowType)
		{
			Component window;
			if (_windows.TryGetValue(windowType, out window) && window != null)
			{
				return window;
			}

			window = Container.GetComponentInChildren(windowType, true) ?? Object.FindObjectOfType(windowType) as Component;
			if (window != null)
			{
				_windows[windowType] = window;
			}
			return window;
		}

		private Component CreateWindow(Type windowType)
		{
			if (windowType.IsAbstract)
			{
				Logger.Log("[Navigator]Cannot create a window of the abstract type " + windowType.Name, LogLevel.Warning);
				return null;
			}

			var prefab = _prefabRepository != null ? _prefabRepository.GetEntry(windowType.Name) : null;
			if (prefab == null)
			{
				prefab = Resources.Load<GameObject>(PrefabFolder + windowType.Name);
			}

			// Made under an inactive parent, so the window awakes only once it has its action.
			GameObject go;
			if (prefab != null)
			{
				go = Object.Instantiate(prefab, CreationRoot, false);
			}
			else
			{
				go = new GameObject(windowType.Name, typeof(RectTransform));
				go.transform.SetParent(CreationRoot, false);
			}
			go.name = windowType.Name;
			go.SetActive(false);
			go.transform.SetParent(Container, false);

			var window = go.GetComponent(windowType) ?? go.AddComponent(windowType);
			if (window != null)
			{
				_windows[windowType] = window;
			}
			return window;
		}

		private Transform Container
		{
			get
			{
				if (_container == null)
				{
					var swipeControl = Object.FindObjectOfType<ReliableSwipeControlSystem>();
					_container = swipeControl != null ? swipeControl.transform : new GameObject("Windows", typeof(RectTransform)).transform;
				}
				return _container;
			}
		}

		private Transform CreationRoot
		{
			get
			{
				if (_creationRoot == null)
				{
					var root = new GameObject("WindowCreation", typeof(RectTransform));
					root.SetActive(false);
					_creationRoot = root.transform;
				}
				return _creationRoot;
			}
		}
	}
}

// Part of the Unity engine stand-in: GameObject, a node of the scene with its components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _activeCached;
		internal bool _isAsset;
		private string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform), false) { }

		public GameObject(string name, params Type[] components) : this(name, typeof(Transform), false)
		{
			foreach (var type in components)
				AddComponent(type);
		}

		internal GameObject(string name, Type transformType, bool asset)
		{
			this.name = name;
			_isAsset = asset;
			var t = (Transform)Activator.CreateInstance(transformType, true);
			t._gameObject = this;
			_components.Add(t);
			if (!asset) Engine.RegisterGameObject(this);
			_activeCached = activeInHierarchy;
		}

		public Transform transform { get { return (Transform)_components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here; in Unity, setting a tag that is not defined in the
		/// Tag Manager throws, and CompareTag with one logs an error.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public bool CompareTag(string tag) { return _tag == tag; }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (_isAsset || !_activeSelf) return false;
				var p = transform._parent;
				return p == null || p._gameObject.activeInHierarchy;
			}
		}

		internal bool ActiveInTree
		{
			get
			{
				if (!_activeSelf) return false;
				var p = transform._parent;
				return p == null || p._gameObject.ActiveInTree;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Engine.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (_destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(transform is RectTransform))
					ReplaceTransform(new RectTransform());
				return componentType.IsInstanceOfType(transform) ? transform : null;
			}
			if (componentType.IsAbstract || componentType.IsInterface || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("Cannot add component of type '" + componentType.Name + "' to '" + name + "'.");
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (required != null && !required.IsAbstract && GetComponent(required) == null)
						AddComponent(required);
			// [DisallowMultipleComponent] is not checked, so a second instance of such a type is
			// added; Unity refuses it and returns null.
			var component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			var mb = component as MonoBehaviour;
			if (mb != null && _activeCached)
				Engine.Activate(mb);
			return component;
		}

		internal void ReplaceTransform(Transform replacement)
		{
			var old = transform;
			replacement._gameObject = this;
			replacement._localPosition = old._localPosition;
			replacement._localRotation = old._localRotation;
			replacement._localScale = old._localScale;
			replacement._parent = old._parent;
			if (old._parent != null)
				old._parent._children[old._parent._children.IndexOf(old)] = replacement;
			foreach (var child in old._children)
			{
				child._parent = replacement;
				replacement._children.Add(child);
			}
			old._children.Clear();
			old._destroyed = true;
			_components[0] = replacement;
		}

		public T GetComponent<T>()
		{
			foreach (var c in _components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in _components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in _components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var result = new List<T>();
			GetComponents(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var c in _components)
				if (c is T)
					results.Add((T)(object)c);
		}

		public Component[] GetComponents(Type type)
		{
			var result = new List<Component>();
			foreach (var c in _components)
				if (type.IsInstanceOfType(c))
					result.Add(c);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (includeInactive || ActiveInTree)
			{
				var c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (var child in transform._children)
			{
				var c = child._gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			var all = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, all);
			foreach (var c in all)
				results.Add((T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var all = new List<Component>();
			CollectInChildren(type, includeInactive, all);
			return all.ToArray();
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> results)
		{
			if (!includeInactive && !ActiveInTree) return;
			foreach (var c in _components)
				if (type.IsInstanceOfType(c))
					results.Add(c);
			foreach (var child in transform._children)
				child._gameObject.CollectInChildren(type, includeInactive, results);
		}

		public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

		public Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (var t = transform; t != null; t = t._parent)
			{
				if (!includeInactive && !t._gameObject.ActiveInTree) continue;
				var c = t._gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var result = new List<T>();
			for (var t = transform; t != null; t = t._parent)
			{
				if (!includeInactive && !t._gameObject.ActiveInTree) continue;
				foreach (var c in t._gameObject._components)
					if (c is T)
						result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (var t = transform; t != null; t = t._parent)
				received |= t._gameObject.Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		private bool Broadcast(string methodName, object parameter)
		{
			bool received = Deliver(methodName, parameter);
			foreach (var child in transform._children.ToArray())
				received |= child._gameObject.Broadcast(methodName, parameter);
			return received;
		}

		private bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool received = false;
			foreach (var c in _components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed) continue;
				var method = Engine.FindMessage(mb.GetType(), methodName, value);
				if (method == null) continue;
				received = true;
				Engine.Call(mb, method, method.GetParameters().Length == 1 ? new[] { value } : null);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rootOnly = name[0] == '/';
			var path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			var first = slash < 0 ? path : path.Substring(0, slash);
			foreach (var go in Engine.SceneObjects())
			{
				if (go.name != first || !go.activeInHierarchy) continue;
				if (rootOnly && go.transform._parent != null) continue;
				if (slash < 0) return go;
				var t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t._gameObject.activeInHierarchy) return t._gameObject;
			}
			return null;
		}

		/// <summary>
		/// Only a MeshRenderer is added, with no mesh or collider; Unity's CreatePrimitive also
		/// adds a MeshFilter holding the shape's mesh and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}

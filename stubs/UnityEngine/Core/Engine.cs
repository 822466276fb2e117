// Part of the Unity engine stand-in: the host's frame driver (what Unity's player loop does), what the player sends the
// scripts (focus, pause, key presses) and the object life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private sealed class Messages
		{
			public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;
		}

		private sealed class PendingInvoke
		{
			public MonoBehaviour Owner;
			public string Name;
			public MethodInfo Method;
			public float Time;
			public float Rate;
		}

		private static readonly List<GameObject> _sceneObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();
		private static readonly List<KeyValuePair<int, Action>> _engineCalls = new List<KeyValuePair<int, Action>>();
		private static readonly List<KeyValuePair<Behaviour, string>> _animationEvents = new List<KeyValuePair<Behaviour, string>>();
		private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<Type, Messages> _messages = new Dictionary<Type, Messages>();
		private static readonly Dictionary<string, MethodInfo> _namedMethods = new Dictionary<string, MethodInfo>();

		/// <summary>
		/// Each frame is handed this fixed length, where Unity measures how long each frame really
		/// took.
		/// </summary>
		public static float FrameTime { get; set; } = 1f / 30f;
		public static bool QuitRequested { get; internal set; }

		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();

			foreach (var mb in _behaviours.ToArray())
				if (ShouldRun(mb)) EnsureStarted(mb);

			while (Time._fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time._fixedTime += Time.fixedDeltaTime;
				Time._inFixedStep = true;
				foreach (var mb in _behaviours.ToArray())
					if (ShouldRun(mb) && mb._started) Call(mb, MessagesOf(mb).FixedUpdate);
				Time._inFixedStep = false;
				ResumeCoroutines(Coroutine.Wait.FixedUpdate);
			}

			RunInvokes();
			RunEngineCalls();

			foreach (var mb in _behaviours.ToArray())
			{
				if (!ShouldRun(mb)) continue;
				EnsureStarted(mb);
				if (ShouldRun(mb)) Call(mb, MessagesOf(mb).Update);
			}

			ResumeCoroutines(Coroutine.Wait.NextFrame);

			RunAnimationEvents();

			foreach (var mb in _behaviours.ToArray())
				if (ShouldRun(mb) && mb._started) Call(mb, MessagesOf(mb).LateUpdate);

			// Objects destroyed in the frame go before the end of the frame, as in Unity.
			RunDestroys();

			ResumeCoroutines(Coroutine.Wait.EndOfFrame);

			_behaviours.RemoveAll(b => b._destroyed);
		}

		// What Unity's player sends the scripts: focus lost/regained, pause/resume (to every running MonoBehaviour
		// that has the message), and a key press (down in the next frame, up in the one after).
		public static void SendApplicationFocus(bool hasFocus) { SendToAll("OnApplicationFocus", hasFocus); }
		public static void SendApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }
		public static void PressKey(KeyCode key) { Input.Press(key); }
		// Real time that passes while no frame runs (the device asleep, the player away).
		public static void PassRealTime(float seconds) { Time._realTimePassed += seconds; }

		private static void SendToAll(string message, bool value)
		{
			foreach (var mb in _behaviours.ToArray())
			{
				if (!ShouldRun(mb)) continue;
				var method = FindMessage(mb.GetType(), message, value);
				if (method != null) Call(mb, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
			}
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
				Frame();
			return condition();
		}

		public static void Reset()
		{
			// Reset only marks objects destroyed and drops them, so no OnDisable or OnDestroy
			// runs; when Unity unloads a scene, it sends both to its scripts.
			foreach (var go in _sceneObjects)
			{
				go._destroyed = true;
				foreach (var c in go._components)
					c._destroyed = true;
			}
			foreach (var co in _coroutines)
				co._done = true;
			_sceneObjects.Clear();
			_behaviours.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_animationEvents.Clear();
			_engineCalls.Clear();
			_pendingDestroys.Clear();
			Resources.ClearCache();
			Application.ClearLogHandlers();
			Input.Reset();
			Time.ResetClock();
			QuitRequested = false;
		}

		private static bool ShouldRun(MonoBehaviour mb)
		{
			return !mb._destroyed && mb._enabled && mb._onEnabled && mb._gameObject._activeCached;
		}

		private static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb._started) return;
			mb._started = true;
			var start = MessagesOf(mb).Start;
			if (start == null) return;
			var result = Call(mb, start);
			var routine = result as IEnumerator;
			if (routine != null) StartCoroutine(mb, routine, null);
		}

		// Scene registry

		internal static void RegisterGameObject(GameObject go) { _sceneObjects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (var go in _sceneObjects.ToArray())
				if (!go._destroyed) yield return go;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go._components.ToArray())
					if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		// Life cycle

		// A scene loads whole, as Unity loads one: its objects (made inactive) are all active before any of them
		// wakes; then they wake one by one, in the order given.
		public static void LoadScene(IList<GameObject> roots)
		{
			foreach (var go in roots)
				go._activeSelf = true;
			foreach (var go in roots)
				RefreshActive(go);
		}

		internal static void RefreshActive(GameObject go)
		{
			if (go._destroyed) return;
			bool now = go.activeInHierarchy;
			if (now == go._activeCached) return;
			go._activeCached = now;
			foreach (var c in go._components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed) continue;
				if (now)
				{
					if (!go._activeCached) break;
					Activate(mb);
				}
				else
					Deactivate(mb);
			}
			if (!now) _animationEvents.RemoveAll(e => e.Key._gameObject == go);
			foreach (var child in go.transform._children.ToArray())
				RefreshActive(child._gameObject);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb._awoken)
			{
				mb._awoken = true;
				_behaviours.Add(mb);
				Call(mb, MessagesOf(mb).Awake);
			}
			if (mb._destroyed || !mb._gameObject._activeCached) return;
			if (mb._enabled && !mb._onEnabled)
			{
				mb._onEnabled = true;
				Call(mb, MessagesOf(mb).OnEnable);
			}
		}

		private static void Deactivate(MonoBehaviour mb)
		{
			if (mb._onEnabled)
			{
				mb._onEnabled = false;
				Call(mb, MessagesOf(mb).OnDisable);
			}
			foreach (var co in mb._coroutines.ToArray())
				StopCoroutine(co);
		}

		internal static void OnEnabledChanged(MonoBehaviour mb)
		{
			if (!mb._awoken || mb._destroyed) return;
			if (mb._enabled && !mb._onEnabled && mb._gameObject._activeCached)
			{
				mb._onEnabled = true;
				Call(mb, MessagesOf(mb).OnEnable);
			}
			else if (!mb._enabled && mb._onEnabled)
			{
				mb._onEnabled = false;
				Call(mb, MessagesOf(mb).OnDisable);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void RunDestroys()
		{
			var due = new List<Object>();
			for (int i = 0; i < _pendingDestroys.Count; i++)
			{
				if (_pendingDestroys[i].Value > Time.time) continue;
				due.Add(_pendingDestroys[i].Key);
				_pendingDestroys.RemoveAt(i--);
			}
			foreach (var obj in due)
				Object.DestroyImmediate(obj);
		}

		internal static void DestroyGameObject(GameObject go)
		{
			var tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (var g in tree)
				foreach (var c in g._components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed) Deactivate(mb);
				}
			foreach (var g in tree)
				foreach (var c in g._components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb._awoken && !mb._destroyed)
					{
						mb._destroyed = true;
						CancelInvoke(mb, null);
						Call(mb, MessagesOf(mb).OnDestroy, null, true);
					}
				}
			foreach (var g in tree)
			{
				g._destroyed = true;
				g._activeCached = false;
				foreach (var c in g._components)
					c._destroyed = true;
				_sceneObjects.Remove(g);
			}
			var parent = go.transform._parent;
			if (parent != null) parent._children.Remove(go.transform);
		}

		private static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (var child in go.transform._children)
				CollectTree(child._gameObject, tree);
		}

		internal static void DestroyComponent(Component component)
		{
			var mb = component as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb);
				CancelInvoke(mb, null);
				bool awoken = mb._awoken;
				mb._destroyed = true;
				if (awoken) Call(mb, MessagesOf(mb).OnDestroy, null, true);
			}
			component._destroyed = true;
			if (component._gameObject != null) component._gameObject._components.Remove(component);
		}

		// Messages found by reflection, at any access level, as Unity does

		private static Messages MessagesOf(MonoBehaviour mb)
		{
			var type = mb.GetType();
			Messages m;
			if (_messages.TryGetValue(type, out m)) return m;
			m = new Messages
			{
				Awake = FindMethod(type, "Awake"),
				Start = FindMethod(type, "Start"),
				Update = FindMethod(type, "Update"),
				LateUpdate = FindMethod(type, "LateUpdate"),
				FixedUpdate = FindMethod(type, "FixedUpdate"),
				OnEnable = FindMethod(type, "OnEnable"),
				OnDisable = FindMethod(type, "OnDisable"),
				OnDestroy = FindMethod(type, "OnDestroy"),
			};
			_messages[type] = m;
			return m;
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var method = t.GetMethod(name, MethodFlags, null, Type.EmptyTypes, null);
				if (method != null) return method;
			}
			return null;
		}

		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			var key = type.FullName + "/" + name + "/" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if (_namedMethods.TryGetValue(key, out found)) return found;
			for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var method in t.GetMethods(MethodFlags))
				{
					if (method.Name != name || method.IsGenericMethodDefinition) continue;
					var ps = method.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))))
					{
						found = method;
						if (ps.Length == 1) break;
					}
				}
			_namedMethods[key] = found;
			return found;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo method, object[] args = null, bool evenIfDestroyed = false)
		{
			if (method == null || (mb._destroyed && !evenIfDestroyed)) return null;
			try
			{
				return method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner._destroyed || owner._gameObject == null || !owner._gameObject._activeCached)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
			co._stack.Push(routine);
			owner._coroutines.Add(co);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co._done) return;
			co._done = true;
			co._owner._coroutines.Remove(co);
		}

		private static void Finish(Coroutine co)
		{
			StopCoroutine(co);
			foreach (var waiting in _coroutines.ToArray())
				if (!waiting._done && waiting._wait == Coroutine.Wait.Coroutine && waiting._waitFor == co)
					Step(waiting);
		}

		private static void Step(Coroutine co)
		{
			while (!co._done)
			{
				if (co._stack.Count == 0) { Finish(co); return; }
				var top = co._stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co._done) return;
				if (!moved) { co._stack.Pop(); continue; }
				var yielded = top.Current;
				var nested = yielded as IEnumerator;
				if (nested != null) { co._stack.Push(nested); continue; }
				co._frame = Time.frameCount;
				co._waitFor = yielded;
				if (yielded is WaitForSeconds)
				{
					co._wait = Coroutine.Wait.Seconds;
					co._until = Time.time + ((WaitForSeconds)yielded)._seconds;
				}
				else if (yielded is WaitForEndOfFrame) co._wait = Coroutine.Wait.EndOfFrame;
				else if (yielded is WaitForFixedUpdate) co._wait = Coroutine.Wait.FixedUpdate;
				else if (yielded is Coroutine)
				{
					if (((Coroutine)yielded)._done) continue;
					co._wait = Coroutine.Wait.Coroutine;
				}
				else if (yielded is AsyncOperation) co._wait = Coroutine.Wait.Async;
				else co._wait = Coroutine.Wait.NextFrame;
				return;
			}
		}

		private static void ResumeCoroutines(Coroutine.Wait phase)
		{
			foreach (var co in _coroutines.ToArray())
			{
				if (co._done || !Ready(co, phase)) continue;
				Step(co);
			}
			_coroutines.RemoveAll(c => c._done);
		}

		private static bool Ready(Coroutine co, Coroutine.Wait phase)
		{
			switch (co._wait)
			{
				case Coroutine.Wait.EndOfFrame:
				case Coroutine.Wait.FixedUpdate:
					return phase == co._wait;
				case Coroutine.Wait.NextFrame:
					return phase == Coroutine.Wait.NextFrame && Time.frameCount > co._frame;
				case Coroutine.Wait.Seconds:
					return phase == Coroutine.Wait.NextFrame && Time.frameCount > co._frame && Time.time >= co._until;
				case Coroutine.Wait.Async:
					return phase == Coroutine.Wait.NextFrame && ((AsyncOperation)co._waitFor).isDone;
				default:
					return phase == Coroutine.Wait.NextFrame && ((Coroutine)co._waitFor)._done;
			}
		}

		// What the engine's own services (the store) answer a frame later, before the frame's Update

		internal static void NextFrame(Action call)
		{
			_engineCalls.Add(new KeyValuePair<int, Action>(Time.frameCount, call));
		}

		private static void RunEngineCalls()
		{
			var due = _engineCalls.FindAll(c => c.Key < Time.frameCount);
			_engineCalls.RemoveAll(c => c.Key < Time.frameCount);
			foreach (var call in due)
			{
				try { call.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		// Animation events: sent in the animation step (after Update) to the object of an animator that still plays

		internal static void QueueAnimationEvent(Behaviour animator, string message)
		{
			_animationEvents.Add(new KeyValuePair<Behaviour, string>(animator, message));
		}

		private static void RunAnimationEvents()
		{
			var due = _animationEvents.ToArray();
			_animationEvents.Clear();
			foreach (var e in due)
				if (!e.Key._destroyed && e.Key.isActiveAndEnabled) e.Key.gameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
		}

		// Invoke by method name

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			var method = FindMethod(owner.GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			_invokes.Add(new PendingInvoke { Owner = owner, Name = methodName, Method = method, Time = Time.time + time, Rate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			_invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (methodName == null || i.Name == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			return _invokes.Exists(i => ReferenceEquals(i.Owner, owner) && (methodName == null || i.Name == methodName));
		}

		private static void RunInvokes()
		{
			foreach (var invoke in _invokes.ToArray())
			{
				if (invoke.Time > Time.time || !_invokes.Contains(invoke)) continue;
				if (invoke.Owner._destroyed) { _invokes.Remove(invoke); continue; }
				if (invoke.Rate > 0f) invoke.Time += invoke.Rate;
				else _invokes.Remove(invoke);
				Call(invoke.Owner, invoke.Method);
			}
		}
	}
}

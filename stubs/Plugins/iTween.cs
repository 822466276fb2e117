// Stands in for iTween (the Unity tweening plug-in): the static calls, Hash and EaseType that the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tweens run over frames on a hidden runner object, linearly whatever the ease. A tween starts
/// after its "delay", captures its start value then, ends on the exact end value and then sends
/// "oncomplete" (a method name) to the target's MonoBehaviours; "onupdate" gets the current value
/// each frame. "time" defaults to 1 second.
/// </summary>
public class iTween
{
	public enum EaseType
	{
		linear,
		easeOutCubic,
		easeInOutSine
	}

	private class Tween
	{
		public GameObject target;
		public string name;
		public float delay;
		public float time;
		public float passed;
		public bool loop;
		public string onComplete;
		public Func<Action<float>> begin;
		public Action<float> apply;
		public Action onStop;
		public bool stopped;
	}

	private static readonly List<Tween> _tweens = new List<Tween>();
	private static Runner _runner;

	/// <summary>Pairs of key and value; keys are matched without regard to case.</summary>
	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (var i = 0; i + 1 < args.Length; i += 2)
			hash[(string)args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Moves the world position to "position", or along the points of "path".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		var transform = target.transform;
		Add(target, args, () =>
		{
			var path = args["path"] as Vector3[];
			if (path != null && path.Length > 0)
				return t => transform.position = OnPath(path, t);
			var from = transform.position;
			var to = (Vector3)args["position"];
			return t => transform.position = Vector3.Lerp(from, to, t);
		});
	}

	/// <summary>Scales the local scale to "scale".</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		var transform = target.transform;
		Add(target, args, () =>
		{
			var from = transform.localScale;
			var to = (Vector3)args["scale"];
			return t => transform.localScale = Vector3.Lerp(from, to, t);
		});
	}

	/// <summary>Sets the local scale to "scale" and scales back to the scale the object had.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		var transform = target.transform;
		Add(target, args, () =>
		{
			var to = transform.localScale;
			var from = (Vector3)args["scale"];
			transform.localScale = from;
			return t => transform.localScale = Vector3.Lerp(from, to, t);
		});
	}

	/// <summary>A punch of "amount" on the local scale that dies away back to the scale the object had; "looptype" "loop" repeats it until stopped.</summary>
	public static void PunchScale(GameObject target, Hashtable args)
	{
		var transform = target.transform;
		var tween = Add(target, args, null);
		tween.begin = () =>
		{
			var original = transform.localScale;
			var amount = (Vector3)args["amount"];
			tween.onStop = () => transform.localScale = original;
			return t => transform.localScale = original + amount * (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
		};
		tween.loop = string.Equals(args["looptype"] as string, "loop", StringComparison.OrdinalIgnoreCase);
		Start(tween);
	}

	/// <summary>Shakes the local rotation by up to <paramref name="amount"/> degrees, dying away back to the rotation the object had.</summary>
	public static void ShakeRotation(GameObject target, Vector3 amount, float time)
	{
		var transform = target.transform;
		var tween = Add(target, Hash("time", time), null);
		tween.begin = () =>
		{
			var original = transform.localRotation;
			tween.onStop = () => transform.localRotation = original;
			return t => transform.localRotation = t >= 1f
				? original
				: original * Quaternion.Euler(amount * (UnityEngine.Random.Range(-1f, 1f) * (1 - t)));
		};
		Start(tween);
	}

	/// <summary>Sends "onupdate" the value between "from" and "to" each frame.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Add(target, args, () =>
		{
			var from = Convert.ToSingle(args["from"]);
			var to = Convert.ToSingle(args["to"]);
			var onUpdate = args["onupdate"] as string;
			return t =>
			{
				if (onUpdate != null)
					Send(target, onUpdate, from + (to - from) * t);
			};
		});
	}

	/// <summary>Stops every tween on the object where it is, without "oncomplete".</summary>
	public static void Stop(GameObject target)
	{
		foreach (var tween in _tweens.ToArray())
		{
			if ((object)tween.target == (object)target)
				StopTween(tween);
		}
	}

	/// <summary>Stops the tweens given this "name".</summary>
	public static void StopByName(string name)
	{
		foreach (var tween in _tweens.ToArray())
		{
			if (tween.name == name)
				StopTween(tween);
		}
	}

	private static void StopTween(Tween tween)
	{
		tween.stopped = true;
		_tweens.Remove(tween);
		if (tween.onStop != null && tween.target != null)
			tween.onStop();
	}

	private static Tween Add(GameObject target, Hashtable args, Func<Action<float>> begin)
	{
		var tween = new Tween
		{
			target = target,
			name = args["name"] as string,
			delay = args["delay"] != null ? Convert.ToSingle(args["delay"]) : 0f,
			time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f,
			onComplete = args["oncomplete"] as string,
			begin = begin
		};
		_tweens.Add(tween);
		if (_runner == null)
		{
			var go = new GameObject("~iTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		if (begin != null)
			Start(tween);
		return tween;
	}

	/// <summary>Without a delay the tween takes its start value at once.</summary>
	private static void Start(Tween tween)
	{
		if (tween.delay <= 0f)
			tween.apply = tween.begin();
	}

	private static Vector3 OnPath(Vector3[] path, float t)
	{
		if (path.Length == 1 || t <= 0f)
			return t <= 0f ? path[0] : path[path.Length - 1];
		var segments = path.Length - 1;
		var at = Math.Min(t * segments, segments);
		var index = Math.Min((int)at, segments - 1);
		return Vector3.Lerp(path[index], path[index + 1], at - index);
	}

	/// <summary>Calls the named method, with the value if it takes one, on the target's own MonoBehaviours.</summary>
	private static void Send(GameObject target, string method, object value)
	{
		if (target == null)
			return;
		foreach (var behaviour in target.GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (behaviour == null || (object)behaviour.gameObject != (object)target)
				continue;
			for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				var found = false;
				foreach (var info in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (info.Name != method)
						continue;
					var parameters = info.GetParameters();
					if (parameters.Length == 0)
						info.Invoke(behaviour, null);
					else if (parameters.Length == 1 && value != null)
						info.Invoke(behaviour, new[] { Convert.ChangeType(value, parameters[0].ParameterType) });
					else
						continue;
					found = true;
					break;
				}
				if (found)
					break;
			}
		}
	}

	/// <summary>Advances all tweens by one frame.</summary>
	internal static void Step(float deltaTime)
	{
		foreach (var tween in _tweens.ToArray())
		{
			if (tween.stopped)
				continue;
			if (tween.target == null)
			{
				_tweens.Remove(tween);
				continue;
			}
			tween.passed += deltaTime;
			var running = tween.passed - tween.delay;
			if (running < 0f)
				continue;
			if (tween.apply == null)
				tween.apply = tween.begin();
			var t = tween.time > 0f ? Math.Min(1f, running / tween.time) : 1f;
			tween.apply(t);
			if (t < 1f)
				continue;
			if (tween.loop)
			{
				tween.passed = tween.delay;
				continue;
			}
			_tweens.Remove(tween);
			if (tween.onComplete != null)
				Send(tween.target, tween.onComplete, null);
		}
	}

	/// <summary>The hidden object whose Update drives the tweens.</summary>
	public class Runner : MonoBehaviour
	{
		private void Update()
		{
			Step(Time.deltaTime);
		}
	}
}

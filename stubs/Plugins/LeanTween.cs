// Stands in for LeanTween (the Unity tweening plug-in): LeanTween, LTDescr and LeanTweenType, as far as the scripts call them.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ease curves the scripts name. The stand-in stores the ease but moves linearly.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInOutCubic,
	easeOutBounce,
	easeInElastic,
	easeOutElastic
}

/// <summary>
/// One running tween. It advances each frame on the runner; at its end it sets the end value
/// and then calls onComplete, so a callback assigned right after the tween was started fires.
/// </summary>
public class LTDescr
{
	public Action onComplete;

	internal GameObject target;
	internal float time;
	internal float passed;
	internal Action<float> apply;
	internal bool cancelled;
	internal LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	/// <summary>Stops the tween where it is, without calling onComplete.</summary>
	public void cancel()
	{
		cancelled = true;
	}
}

public static class LeanTween
{
	private static readonly List<LTDescr> _tweens = new List<LTDescr>();
	private static Runner _runner;

	/// <summary>Moves the object's world position to <paramref name="to"/>.</summary>
	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		var transform = gameObject.transform;
		var from = transform.position;
		return Add(gameObject, time, t => transform.position = Vector3.Lerp(from, to, t));
	}

	/// <summary>Moves the anchored x position of a UI element.</summary>
	public static LTDescr moveX(RectTransform rectTrans, float to, float time)
	{
		var from = rectTrans.anchoredPosition.x;
		return Add(rectTrans.gameObject, time, t => rectTrans.anchoredPosition = new Vector2(from + (to - from) * t, rectTrans.anchoredPosition.y));
	}

	/// <summary>Moves the anchored y position of a UI element.</summary>
	public static LTDescr moveY(RectTransform rectTrans, float to, float time)
	{
		var from = rectTrans.anchoredPosition.y;
		return Add(rectTrans.gameObject, time, t => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, from + (to - from) * t));
	}

	/// <summary>Scales the object's local scale to <paramref name="to"/>.</summary>
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		var transform = gameObject.transform;
		var from = transform.localScale;
		return Add(gameObject, time, t => transform.localScale = Vector3.Lerp(from, to, t));
	}

	/// <summary>Stops every tween on the object, without calling their onComplete.</summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (var tween in _tweens)
		{
			if ((object)tween.target == (object)gameObject)
				tween.cancelled = true;
		}
	}

	private static LTDescr Add(GameObject target, float time, Action<float> apply)
	{
		var tween = new LTDescr { target = target, time = time, apply = apply };
		_tweens.Add(tween);
		if (_runner == null)
		{
			var go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		return tween;
	}

	/// <summary>Advances all tweens by one frame; finished ones set their end value, then call onComplete.</summary>
	internal static void Step(float deltaTime)
	{
		foreach (var tween in _tweens.ToArray())
		{
			if (tween.cancelled || tween.target == null)
			{
				_tweens.Remove(tween);
				continue;
			}
			tween.passed += deltaTime;
			var t = tween.time > 0f ? Math.Min(1f, tween.passed / tween.time) : 1f;
			tween.apply(t);
			if (t >= 1f)
			{
				_tweens.Remove(tween);
				if (tween.onComplete != null)
					tween.onComplete();
			}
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

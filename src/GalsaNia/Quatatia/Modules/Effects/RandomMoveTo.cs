/*
 * Animates an effect object to a target and then destroys it. StartMove either plays a drop, which
 * scales in, shifts sideways and falls 150 with a bounce before OnScaleComplete curves it to the
 * target, or moves straight to the target. Both routes end in Shake, which pops the scale up and
 * then to zero. DestroyGameObject then fires the callback and destroys the object. iTween reaches
 * these steps by method name, so renaming them breaks the chain.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// Random move to.
	/// </summary>
	public class RandomMoveTo : MonoBehaviour
	{
		/// <summary>
		/// The smallest pick is 80, so a random pick always shifts the object sideways.
		/// </summary>
		private float[] _randomOffsets = 
		{
		-200,-160,-120,-80,
		80,120,160,200
		};

		/// <summary>
		/// Static, so all instances share the last four offsets, including zeros recorded when no
		/// random offset is used.
		/// </summary>
		private static Queue<float> _lastRandomOffsets = new Queue<float>(4);

		private Vector3 _target;
		private bool _shake;
		private OnMoveTargetReached _onTargetReached;

		/// <summary>
		/// Starts the ease out move.
		/// 
		/// Moves from one position to another, with iTween.Shake as completion target.
		/// </summary>
		/// <param name="target">Target position.</param>
		public void StartMove(Vector3 target, bool useRandomXOffset, OnMoveTargetReached onTargetReached = null, bool showDropAnimation = true, bool shake = true)
		{
			_shake = shake;
			_onTargetReached = onTargetReached;
			_target = target;
			if (showDropAnimation)
			{
				iTween.ScaleFrom(gameObject, iTween.Hash(
								"scale", new Vector3(0.5f, 0.5f),
								"time", 0.3,
								"oncomplete", "OnScaleComplete",
								"easeType", "linear"));

				var rect = ((RectTransform)gameObject.transform);
				var offset = 0f;

				if (useRandomXOffset)
				{
					// At most four recent values are excluded from eight, so at least four
					// candidates remain and ElementAt gets a valid index.
					var availableOffsets = _randomOffsets.Where(e => !_lastRandomOffsets.Contains(e));
					offset = availableOffsets.ElementAt(UnityEngine.Random.Range(0, availableOffsets.Count()));

				}

				if (_lastRandomOffsets.Count >= 4)
					_lastRandomOffsets.Dequeue();
				_lastRandomOffsets.Enqueue(offset);

				LeanTween.moveX(rect, rect.anchoredPosition.x + offset, 0.8f);

				LeanTween.moveY(rect, rect.anchoredPosition.y - 150, 0.8f).setEase(LeanTweenType.easeOutBounce);
			}
			else
			{
				iTween.MoveTo(gameObject, iTween.Hash(
								"position", _target,
								"easeType", "easeInOutCubic",
								"time", 0.75,
								"oncomplete", "Shake"
							));
			}

		}

		/// <summary>
		/// Called when scaling animation was completed.
		/// </summary>
		private void OnScaleComplete()
		{
			var start = transform.position;
			var ctrl = new Vector3[3];
			ctrl[0] = start;
			ctrl[2] = _target;

			var vector = _target - start;
			// Runs once, placing the middle control point halfway with x jitter: start (0,0) and
			// target (4,2) give about (2±0.3, 1).
			for (var i = 1; i <= 1; i++)
			{
				var newCtrl = ctrl[i - 1] + vector / 2f;
				newCtrl.x += UnityEngine.Random.Range(-0.3f, 0.3f);
				ctrl[i] = newCtrl;
			}
			iTween.MoveTo(gameObject, iTween.Hash(
							"path", ctrl,
							"easeType", "easeInOutCubic",
							"time", 0.75,
							"oncomplete", "Shake",
							"delay", 0.5));
		}

		/// <summary>
		/// Make a shake animation to draw attention to the sprite.
		/// </summary>
		private void Shake()
		{
			if (_shake)
				iTween.ShakeRotation(gameObject, new Vector3(0, 0, 30), 0.2f);
			iTween.ScaleTo(gameObject,
				iTween.Hash(
				   "scale", new Vector3(1.3f, 1.3f),
				   "time", 0.2,
				   "easeType", "easeOutBounce"
				));
			iTween.ScaleTo(gameObject,
				iTween.Hash(
				   "scale", new Vector3(0f, 0f),
				   "time", 0.1,
				   "easeType", "easeInQuad",
				   "delay", 0.22,
				   "oncomplete", "DestroyGameObject"
				));

		}

		/// <summary>
		/// Destroys the game object.
		/// </summary>
		private void DestroyGameObject()
		{
			if (_onTargetReached != null)
				_onTargetReached();
			Destroy(gameObject);
		}
	}
}

/*
 * Tweens the object's uniform scale from StartScale to TargetScale with LeanTween and calls
 * TweenComplete when the tween ends.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Scale to effect.
	/// </summary>
	public class ScaleToEffect : MonoBehaviour
	{
		public float StartScale;
		public float TargetScale = 1f;
		public OnTweenCompleteDelegate TweenComplete;

		public delegate void OnTweenCompleteDelegate();

		/// <summary>
		/// Run this instance.
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="easeType">Ease type.</param>
		public void Run(float time, LeanTweenType easeType)
		{
			// Cancels running tweens first, so a new Run replaces the old one rather than both
			// driving the scale.
			LeanTween.cancel(gameObject);
			gameObject.transform.localScale = new Vector3(StartScale, StartScale, StartScale);
			LeanTween.scale(gameObject, new Vector3(TargetScale, TargetScale, TargetScale), time).setEase(easeType).onComplete = OnComplete;
		}

		private void OnComplete()
		{
			if (TweenComplete != null)
			{
				TweenComplete();
				// Cleared after the call, so each assigned callback fires once.
				TweenComplete = null;
			}
		}
	}
}

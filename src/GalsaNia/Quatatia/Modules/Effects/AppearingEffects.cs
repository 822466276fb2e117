/*
 * Pops a UI object in and out by scaling between the two ScaleToEffect scales captured in Awake.
 * PopIn tweens from start to target with an elastic ease. PopOut swaps the two scales and turns
 * off CanvasGroup input. When its tween ends, it destroys or deactivates the object and then calls
 * DisappearedDelegate. Update can start PopOut itself once AppeareanceTimeLimit counts down to
 * zero.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	public class AppearingEffects : ScaleToEffect
	{
		public OnDisappearedDelegate DisappearedDelegate;

		private float InitialStartScale;

		private float InitialTargetScale;

		private bool _isClosing;

		private CanvasGroup _canvasGroup;


		public float PopInTime = 2f;

		public float PopOutTime = 1f;

		public bool DestroyAfterwards = true;

		/// <summary>
		/// Set to anything other than -1 to close popup after a specific time
		/// </summary>
		public float AppeareanceTimeLimit = -1f;

		public void Awake()
		{
			// Captured once so repeated PopIn and PopOut calls keep swapping the original scales
			// rather than already swapped ones.
			InitialStartScale = StartScale;
			InitialTargetScale = TargetScale;
			_canvasGroup = GetComponent<CanvasGroup>();
		}

		public void PopIn()
		{
			if (_canvasGroup != null)
			{
				_canvasGroup.interactable = true;
				_canvasGroup.blocksRaycasts = true;
			}
			_isClosing = false;
			TargetScale = InitialTargetScale;
			StartScale = InitialStartScale;
			// Clears any pending close callback, so a PopIn that interrupts a PopOut leaves the
			// object alive and active.
			TweenComplete = null;
			Run(PopInTime, LeanTweenType.easeOutElastic);
		}

		public void Update()
		{
			if (AppeareanceTimeLimit != -1f)
			{
				AppeareanceTimeLimit -= Time.deltaTime;
				if (AppeareanceTimeLimit <= 0f)
				{
					// Reset to -1 before PopOut so the countdown stops and the close starts only
					// once.
					AppeareanceTimeLimit = -1f;
					PopOut(DestroyAfterwards);
				}
			}
		}

		public void PopOut(bool destroyAfterwards = false)
		{
			if (_canvasGroup != null)
			{
				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;
			}
			_isClosing = true;
			TargetScale = InitialStartScale;
			StartScale = InitialTargetScale;
			if (destroyAfterwards)
			{
				TweenComplete = new OnTweenCompleteDelegate(SelfDestruct);
			}
			else
			{
				TweenComplete = SetInactive;
			}
			Run(PopOutTime, LeanTweenType.easeInElastic);
		}

		private void SelfDestruct()
		{
			_isClosing = false;
			Destroy(this.gameObject);
			DisappearedDelegate(this);
		}

		private void SetInactive()
		{
			_isClosing = false;
			this.gameObject.SetActive(false);
			DisappearedDelegate(this);
		}

		public bool IsClosing()
		{
			return _isClosing;
		}

		public delegate void OnDisappearedDelegate(MonoBehaviour mb);
	}
}

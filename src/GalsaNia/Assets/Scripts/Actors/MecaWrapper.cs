/*
 * Drives a Unity Animator from an IMecaDriver through a per-frame state machine kept in _state.
 * Each Update reads the driver's requests and sets the Walk, StandTurn, TurnAround and
 * TurnDirection parameters. It waits for the animator to actually reach the matching base-layer
 * state before advancing, and writes the smoothed steering value to Direction at the end. Playback
 * items are shown by swapping clips into the SpecialA and SpecialB override slots. Target matching
 * moves the animator's transform toward the driver's targets while turning in place, stopping or
 * playing an item.
 */
using System.Collections.Generic;

using UnityEngine;

using GalsaNia.Animations;

namespace GalsaNia.Assets.Scripts.Actors
{
	public class MecaWrapper : IMecaWrapper
	{
		private const int BASE_LAYER = 0;
		#region Members

		private MotionState _state;
		private AutoAnimationPlaybackItem _currentAnimation;
		private AutoAnimationPlaybackItem _prevAnimation;
		private readonly Animator _animator;
		private AnimatorOverrideController _overrideController;
		private Dictionary<string, Dictionary<AnimatorControllerParameterType, object>> _animatorParameters;
		private float _steerRatio;

		private readonly ContinuousFloat
			_moveDir;

		#endregion  Members
		#region Public

		#region Public.Constructors

		/// <summary>
		/// The animator must already hold an AnimatorOverrideController, otherwise oldController is
		/// null and the next line throws; a fresh override controller over the same base controller
		/// and clips is installed for PlayClip to write into.
		/// </summary>
		public MecaWrapper(Animator animator)
		{
			_steerRatio = 1f;
			_moveDir = new ContinuousFloat(0f, 5f);

			_animator = animator;
			_animatorParameters = new Dictionary<string, Dictionary<AnimatorControllerParameterType, object>>();

			var oldController = _animator.runtimeAnimatorController as AnimatorOverrideController;
			var wrappee = oldController.runtimeAnimatorController;
			_overrideController = new AnimatorOverrideController();
			_overrideController.runtimeAnimatorController = wrappee;
			_overrideController.clips = oldController.clips;
			_animator.runtimeAnimatorController = _overrideController;
		}

		#endregion Public.Constructors
		#region Public.Properties

		public float SteerRatio
		{
			get { return _steerRatio; }
			set { _steerRatio = value; }
		}

		public RuntimeAnimatorController Controller { get; set; }

		public MotionState MotionState
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
			}
		}

		#endregion Public.Properties
		#region Public.Methods

		public void Update (IMecaDriver driver)
		{
			// A zero delta time, as when time is paused, skips the whole frame, including the
			// Direction write.
			float deltaTime = Time.deltaTime;
			if (deltaTime == 0f)
			{
				return;
			}

			if (driver.MoveSpeed > 0f)
			{
				_animator.speed = driver.MoveSpeed;
			}
			else
			{
				_animator.speed = 1f;
			}

			if (_state == MotionState.Idle)
			{
				if (driver.CurrentAnimation != null && driver.CurrentAnimation.State == AutoAnimationPlaybackState.Queued)
				{
					_state = MotionState.PlayAnimation;
					PlayClip(driver.CurrentAnimation, driver.CurrentClipFadeTime);
				}
				else if (driver.IsStandTurnRequested())
				{
                    _state = MotionState.StartStandTurn;
                    _animator.SetBool("StandTurn", true);
					// MoveAngle lies in -180..180, so this maps it to -1..1; a 90 degree turn
					// gives 0.5.
					_animator.SetFloat("TurnDirection", driver.MoveAngle / 180f);
				}
                else if (driver.IsWalkRequested())
				{
					_state = MotionState.StartWalk;
					_animator.SetBool("Walk", true);
					_animator.SetFloat("TurnDirection", driver.MoveAngle / 180f);

					// Set jumps straight to the new steering value, whereas Change in the Walk
					// state eases toward it over time.
					_moveDir.Set(_steerRatio * driver.MoveAngle / 180f);
				}
			}
            else if (_state == MotionState.StartStandTurn)
            {
                // Until the animator enters StandTurn, it is pushed back to Idle and the bools are
                // reasserted every frame.
                if (IsStateActive("Base Layer.StandTurn"))
                {
                    _state = MotionState.StandTurn;
                    _animator.SetBool("StandTurn", false);
                }
                else
                {
					_animator.Play("Idle");
					_animator.SetBool("StandTurn", true);
					_animator.SetBool("Walk", false);
				}
			}
			else if (_state == MotionState.StandTurn)
			{
				// Because of the && order, matching runs only once the animator is back in Idle,
				// and the state returns to Idle when no correction remains.
				if (IsStateActive("Base Layer.Idle") && !ApplyTargetMatching(driver, deltaTime, 1f))
				{
					_state = MotionState.Idle;
				}
			}
			else if (_state == MotionState.StartWalk)
			{
				if (IsStateActive("Base Layer.Walk"))
				{
					_state = MotionState.Walk;
				}
				else if (!driver.IsWalkRequested())
				{
					// A walk request that ends before the animator reaches Walk falls back to Idle
					// and clears the Walk bool.
					_state = MotionState.Idle;
					_animator.SetBool("Walk", false);
				}
			}
			else if (_state == MotionState.Walk)
			{
				// Turn-around and stop are taken only once the animator is really in Walk, so a
				// walk still blending in keeps steering.
				if (IsStateActive("Base Layer.Walk") && driver.IsTurnAroundRequested())
				{
					_state = MotionState.StartTurnAround;
					_animator.SetBool("TurnAround", true);
				}
				else if (IsStateActive("Base Layer.Walk") && driver.IsStopRequested())
				{
					_state = MotionState.Stop;
					_animator.SetBool("Walk", false);
				}
				else
				{
					_moveDir.Change(_steerRatio * driver.MoveAngle / 180f, deltaTime);
				}
			}
			else if (_state == MotionState.Stop)
			{
				// Here ApplyTargetMatching is evaluated first, so corrections at five times the
				// base rate run every frame of Stop, not only after Idle is reached.
				_moveDir.Change(0f, deltaTime);

				if (driver.CurrentAnimation != null && driver.CurrentAnimation.State == AutoAnimationPlaybackState.Queued)
				{
					_state = MotionState.PlayAnimation;

					PlayClip(driver.CurrentAnimation, driver.CurrentClipFadeTime);
				}
				else if (!ApplyTargetMatching(driver, deltaTime, 5f) && IsStateActive("Base Layer.Idle"))
				{
					_state = MotionState.Idle;
				}
			}
			else if (_state == MotionState.StartTurnAround)
			{
				// The TurnAround bool is held until the animator leaves Walk and is then cleared.
				if (!IsStateActive("Base Layer.Walk"))
				{
					_state = MotionState.TurnAround;
					_animator.SetBool("TurnAround", false);
				}
			}
			else if (_state == MotionState.TurnAround)
			{
				_moveDir.Change(0f, deltaTime);

				if (IsStateActive("Base Layer.Walk"))
				{
					_state = MotionState.Walk;
				}
			}
			else if (_state == MotionState.PlayAnimation)
			{
				// Read before the item is retired, so the fade lengths below are normalized
				// against the state playing at the start of this frame.
				AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(BASE_LAYER);
				// An item is retired only when it is Stoped or Finished and either SpecialA is
				// inside its fade window or the animator has already reached Walk.
				if (_currentAnimation != null
					&& (_currentAnimation.State == AutoAnimationPlaybackState.Stoped
						|| _currentAnimation.State == AutoAnimationPlaybackState.Finished)
					&& ((IsStateActive("Base Layer.SpecialA")
						&& IsClipComplete(driver.CurrentClipFadeTime))
						|| IsStateActive("Base Layer.Walk")))
				{
					_currentAnimation.Complete();
				    // The retired item is kept for the SpecialB slot so the next PlayClip can fade
				    // from its clip; items without a clip are not kept.
				    _prevAnimation = _currentAnimation.Clip != null ? _currentAnimation : null;
					_currentAnimation = null;
					// Advancing the driver's queue here lets the check below see the next Queued
					// item in the same frame.
					driver.UpdateCurrentAnimation();
				}

				if (driver.CurrentAnimation != null && driver.CurrentAnimation.State == AutoAnimationPlaybackState.Queued)
				{
					if (IsStateActive("Base Layer.Walk"))
					{
						_animator.SetBool("Walk", false);
					}

					PlayClip(driver.CurrentAnimation, driver.CurrentClipFadeTime);
				}
				else if (_currentAnimation == null)
				{
					if (driver.IsWalkRequested())
					{
						_state = MotionState.StartWalk;
						_animator.SetBool("Walk", true);
						_animator.SetFloat("TurnDirection", driver.MoveAngle / 180f);

						// CrossFade takes a normalized duration, so 0.5 / length is half a second
						// of that state, e.g. 0.25 for a 2 second clip.
						float fade = 0.5f / info.length;
						_animator.CrossFade("Walk", fade, 0, 0f);
						_currentAnimation = null;
					}
					else
					{
						_state = MotionState.Idle;
						float fade = 0f;
                        
                        // Snaps to Idle when the clip is already inside its fade window, otherwise
                        // blends out over a quarter second.
                        if (!IsClipComplete(driver.CurrentClipFadeTime))
                        {
                            fade = (0.25f / info.length);
                            _animator.CrossFade("Idle", fade, 0, 0f);
                        }
                        else
                        {
                            _animator.Play("Idle");
                        }
                        _currentAnimation = null;
					}
				}
				else
				{
					// Apply target matching to the entire animation.
					Vector3? pos;
					Quaternion? rot;
					if (driver.IsMatchRequired(out pos, out rot))
					{
						Transform t = _animator.gameObject.transform;
						if (pos != null)
						{
							// Gaps over 0.2 units snap and smaller ones close at 0.4 units per
							// second; below, rotations over 30 degrees snap and smaller ones close
							// at 30 degrees per second.
							float dist = Vector3.Distance(t.position, pos.Value);
							if (dist > 0.2f)
							{
								t.position = pos.Value;
							}
							else if (!Mathf.Approximately(dist, 0f))
							{
								t.position = Vector3.MoveTowards(t.position, pos.Value, deltaTime * 0.4f);
							}
						}
						if (rot != null)
						{
							float dist = Quaternion.Angle(t.rotation, rot.Value);
							if (dist > 30f)
							{
								t.rotation = rot.Value;
							}
							else if (!Mathf.Approximately(dist, 0f))
							{
								t.rotation = Quaternion.RotateTowards(t.rotation, rot.Value, deltaTime * 30f);
							}
						}
					}
				}
			}

			_animator.SetFloat("Direction", _moveDir.Value);
		}

		/// <summary>
		/// Returns whether a correction is still needed; f scales the base rates of 0.5 units and
		/// 90 degrees per second, so f 5 gives 2.5 units and 450 degrees.
		/// </summary>
		private bool ApplyTargetMatching(IMecaDriver driver, float deltaTime, float f)
		{
			Vector3? pos;
			Quaternion? rot;
			if (driver.IsMatchRequired(out pos, out rot))
			{
				var transform = _animator.transform;
				if (pos != null)
				{
					transform.position = Vector3.MoveTowards(transform.position, pos.Value, deltaTime * f * 0.5f);
				}
				if (rot != null)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, rot.Value, deltaTime * f * 90f);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Example: a 2 second clip with a 0.3 second fade has a ratio of 0.15, so it counts as
		/// complete from normalized time 0.85.
		/// </summary>
		private bool IsClipComplete(float fade)
		{
			var info = _animator.GetCurrentAnimatorStateInfo(BASE_LAYER);
			var length = info.length;

			// The fade time, in relative time.
			var fadeRatio = fade / length;

			// How much of the animation hasn't completed, in relative time.
			// This means normalizedTime = 1 when the animation is 100% complete.
			var clipIncomplete = 1f - info.normalizedTime;

			return clipIncomplete <= fadeRatio;
		}

		/// <summary>
		/// Expects a full path such as Base Layer.Walk and checks only the current state of layer
		/// 0.
		/// </summary>
		public bool IsStateActive(string stateName)
		{
			return _animator.GetCurrentAnimatorStateInfo(BASE_LAYER).IsName(stateName);
		}

		public float GetCurrentActiveStateNormalizedTime()
		{
			return _animator.GetCurrentAnimatorStateInfo(BASE_LAYER).normalizedTime;
		}
		
		/// <summary>
		/// Bool, int and float parameters are read by type; triggers and any other type give null.
		/// </summary>
		private object _GetACPData(AnimatorControllerParameter acp, Animator animator)
		{
			switch (acp.type)
			{
				case AnimatorControllerParameterType.Bool:
					return animator.GetBool(acp.name);
				case AnimatorControllerParameterType.Int:
					return animator.GetInteger(acp.name);
				case AnimatorControllerParameterType.Float:
					return animator.GetFloat(acp.name);
				default:
					return null;
			}
		}

		private void _SetACPData(string name, AnimatorControllerParameterType type, object data, Animator animator)
		{
			switch (type)
			{
				case AnimatorControllerParameterType.Bool:
					animator.SetBool(name, (bool)data);
					break;
				case AnimatorControllerParameterType.Int:
					animator.SetInteger(name, (int)data);
					break;
				case AnimatorControllerParameterType.Float:
					animator.SetFloat(name, (float)data);
					break;
			}
		}

		/// <summary>
		/// Parameters are snapshotted before the slots change and restored after the previous state
		/// is replayed at its normalized time. With a fade, SpecialB shows the previous clip and
		/// SpecialA crosses in from it; without one, SpecialA starts at once. The item's Start is
		/// called last.
		/// </summary>
		public void PlayClip(AutoAnimationPlaybackItem animation, float fade = 0f)
		{
			_currentAnimation = animation;
			var state = _animator.GetCurrentAnimatorStateInfo(BASE_LAYER);

			fade = NormalizeFadeTime(fade, ref state);

			for (int i = 0; i < _animator.parameterCount; i++)
			{
				var p = _animator.parameters[i];
				// Add throws on a repeated key, so the Clear after the restore is what lets the
				// next call fill the dictionary again.
				_animatorParameters.Add(p.name, new Dictionary<AnimatorControllerParameterType, object>());
				_animatorParameters[p.name].Add(p.type, _GetACPData(p, _animator));
			}
			
			_overrideController["SpecialA"] = _currentAnimation.Clip;
			if(_prevAnimation != null)
			{
				_overrideController["SpecialB"] = _prevAnimation.Clip;
			}
			
            MagicAnimatorUpdate();
            
			_animator.Play(state.fullPathHash, 0, state.normalizedTime);

			foreach (var pair in _animatorParameters)
			{
				foreach (var setter in pair.Value)
				{
					_SetACPData(pair.Key, setter.Key, setter.Value, _animator);
				}
			}
			_animatorParameters.Clear();

			if (fade == 0f)
			{
				_animator.Play("SpecialA", 0, 0f);
			}
			else
			{
				if (_prevAnimation != null)
                {
					_animator.Play("SpecialB", 0, state.normalizedTime);
				}
				_animator.CrossFade("SpecialA", fade, 0, 0f);
			}

            MagicAnimatorUpdate();

			_currentAnimation.Start();
		}

		/// <summary>
		/// Converts seconds to a fraction of the state's length, capped at what is left of the
		/// current loop. Example: length 2 and normalized time 1.7 leave 0.6 s; a 0.3 s fade
		/// becomes 0.15 and a 1 s fade becomes 0.3.
		/// </summary>
		private float NormalizeFadeTime(float fade, ref AnimatorStateInfo state)
		{
			if (fade > 0f)
			{
				float length = state.length;
				float time = Mathf.Repeat(state.normalizedTime, 1f);
				if (length - (time * length) < fade)
				{
					fade = 1f - time;
				}
				else
				{
					fade = fade / length;
				}
			}
			return fade;
		}

		/// <summary>
		/// Restarts the current state at nt, crossfading when fadeTime is positive, with the
		/// seconds converted to a normalized duration.
		/// </summary>
		public void SetCurrentActiveStateNormalizedTime(float nt, float fadeTime)
		{
			if (_animator == null)
			{
				return;
			}

			AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
			if (fadeTime > 0f)
			{
				_animator.CrossFade(state.shortNameHash, fadeTime / state.length, 0, nt);
			}
			else
			{
				_animator.Play(state.shortNameHash, 0, nt);
			}
            MagicAnimatorUpdate();
		}

        /// <summary>
        /// Zero-length updates make the animator apply pending Play, CrossFade and override changes
        /// without advancing time, so reads in the same frame see them.
        /// </summary>
        private void MagicAnimatorUpdate()
        {
            _animator.Update(0f);
            _animator.Update(0f);
        }

		#endregion Public.Methods
		#endregion Public
	}
}

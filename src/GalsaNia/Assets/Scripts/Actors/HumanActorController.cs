/*
 * Drives a humanoid actor through a MecaDriver steering object and an IMecaWrapper built around
 * the Animator, with the AutoAnimationController for named animations and activities. Awake
 * creates these objects only if they are missing, and several public methods call Awake
 * themselves, so they work even before Unity has run it. Each LateUpdate first syncs the inspector
 * tuning fields, then updates the steering and passes it to the wrapper. Movement and facing
 * requests go to the steering, and motion state is read back from the wrapper.
 */
using UnityEngine;

using System;
using GalsaNia.Animations;
using GalsaNia.Quatatia.Modules.Items;
using System.IO;
using GalsaNia.Quatatia;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine.Serialization;

namespace GalsaNia.Assets.Scripts.Actors
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(AutoAnimationController))]
    public class HumanActorController : MonoBehaviour, IActorController
    {
        /// <summary>
        /// In these four fields, a negative value means "use the driver's value", which LateUpdate
        /// then copies into the field; a value of zero or more overrides the driver every frame.
        /// </summary>
        public float SteerRatio = -1f;
        public float AheadDistance = -1f;
        public float StopDistance = -1f;
        public float ClipFadeDuration = -1f;

        private MecaDriver _steering;

        private IMecaWrapper _mecaWrapper;

        private AutoAnimationController _autoAnimCtrl;

        private Quaternion _rotTarget;

        private Action<MotionActionResult> _motionCallback;

        public float DefaultMovementSpeed { get; set; }

        public AutoAnimationController GetAutoAnimationController()
        {
            return _autoAnimCtrl;
        }

        public void PlayAnimation(string animName, AnimationCompleteCallback onAnimComplete = null, float abortFadeTime = -1)
        {
            if (_autoAnimCtrl == null)
            {
                // Calls Awake directly so the animation controller exists when this is used before
                // Unity's own Awake.
                Awake();
            }
            if (abortFadeTime >= 0)
            {
                _autoAnimCtrl.AbortCurrentAnimation(abortFadeTime);
            }
            _autoAnimCtrl.PlayAnimation(animName, onAnimComplete);
        }

        public void SetVisualState(string visualStateName, AnimationCompleteCallback onVisualStateSet = null)
        {
            if (_autoAnimCtrl == null)
            {
                Awake();
            }
            _autoAnimCtrl.SetVisualState(visualStateName, onVisualStateSet);
        }

        public void SetActivity(string activityName, AnimationCompleteCallback onActivitySet = null)
        {
            if (_autoAnimCtrl == null)
            {
                Awake();
            }

            // Any steering target is cleared before the new activity is set.
            _steering.ClearTarget();

            try {
              _autoAnimCtrl.SetActivity(activityName, onActivitySet);
            }
            catch (Exception e) {
              // Errors from SetActivity are logged as warnings and not rethrown.
              Debug.LogWarning(e);
            }
        }

        public void StopAnimation()
        {
            _steering.CurrentAnimation.Abort();
        }

        public void AbortCurrentAnimation(float fadeTime = 0f)
        {
            if (_autoAnimCtrl == null)
            {
                Awake();
            }
            _autoAnimCtrl.AbortCurrentAnimation(fadeTime);
        }

        public void Awake()
        {
            // The null-coalescing keeps objects from an earlier call, so repeat Awake calls reuse
            // them; DefaultMovementSpeed, however, is reset to 2 every time.
            _autoAnimCtrl = _autoAnimCtrl ?? GetComponent<AutoAnimationController>();

            _mecaWrapper = _mecaWrapper ?? new MecaWrapper(GetComponent<Animator>());
            _steering = _steering ?? new MecaDriver(this, _mecaWrapper);

            DefaultMovementSpeed = 2f;
        }

        public void LateUpdate()
        {
            UpdateCustomizableProperties();

            // Steering runs before the wrapper, so the wrapper reads this frame's steering state.
            _steering.Update();
            _mecaWrapper.Update(_steering);
        }

        private void UpdateCustomizableProperties()
        {
            if (SteerRatio >= 0)
            {
                _mecaWrapper.SteerRatio = SteerRatio;
            }
            else
            {
                SteerRatio = _mecaWrapper.SteerRatio;
            }

            if (StopDistance >= 0)
            {
                _steering.StopDistance = StopDistance;
            }
            else
            {
                StopDistance = _steering.StopDistance;
            }

            if (AheadDistance >= 0)
            {
                _steering.AheadDistance = AheadDistance;
            }
            else
            {
                AheadDistance = _steering.AheadDistance;
            }

            if (ClipFadeDuration >= 0)
            {
                _steering.CurrentClipFadeTime = ClipFadeDuration;
            }
            else
            {
                ClipFadeDuration = _steering.CurrentClipFadeTime;
            }
        }

        public void MoveOnPath(Path path, float posTolerance, Action<MotionActionResult> callback = null)
        {
            // If the path is already within tolerance, the callback gets Success at once and no
            // walk is started.
            if (_steering.IsPathWithinSkipTolerance(path, posTolerance))
            {
                if (callback != null)
                {
                    callback(MotionActionResult.Success);
                }

                return;
            }

            _autoAnimCtrl.SetActivity("walk");

            _motionCallback = callback;
            _steering.Start(path, callback);

            // If the StopDistance field is zero or more, the next LateUpdate replaces this value
            // with the field.
            _steering.SetStopDistance(posTolerance);
        }

        public void StopMove()
        {
            // Abort and ClearTarget run only while a movement request is active.
            if (_steering.IsRequested)
            {
                _steering.Abort();
                _steering.ClearTarget();
            }
        }

        public float GetDistanceToTarget()
        {
            return _steering.GetDistanceToGoal();
        }

        public void SetTargetRotation(Quaternion rot, float tolerance = 0f)
        {
            _rotTarget = rot;
            _steering.SetTargetRotation(rot, tolerance);
        }

        public void SetLookAtPosition(Vector3 targetPos, float tolerance)
        {
            Vector3 src = GetPosition();

            if (_steering != null && _steering.Path != null)
            {
                // While a path is set, the facing is worked out from the path's last node, so the
                // actor faces the target from where it will stop.
                src = _steering.Path.Nodes.Last().TargetPosition;
            }

            var dir = targetPos - src;
            // Zeroing y keeps the rotation around the vertical axis only.
            dir.y = 0f;
            var lookRot = Quaternion.LookRotation(dir, gameObject.transform.up);

            _rotTarget = lookRot;
            SetTargetRotation(lookRot, tolerance);
        }

        public void SetTargetPosition(Vector3 pos)
        {
            _steering.SetTargetPosition(pos, 0f);
        }

        public MotionState GetMotionState()
        {
            return _mecaWrapper.MotionState;
        }

        public Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }

        public void ForcePosition(Vector3 pos)
        {
            gameObject.transform.position = pos;
        }

        public Quaternion GetRotation()
        {
            return gameObject.transform.rotation;
        }

        public bool IsTargetRotationReached()
        {
            float angDiff = Quaternion.Angle(_rotTarget, this.gameObject.transform.rotation);

            // Within 5 degrees of the target rotation counts as reached.
            const float k_stopTurnAngle = 5f;
            return angDiff <= k_stopTurnAngle;
        }

        public Vector3 GetForwardDir()
        {
            return gameObject.transform.forward;
        }

        public void ForceRotation(Quaternion rot)
        {
            gameObject.transform.rotation = rot;
        }

        public void ForceTargetRotation()
        {
            // TargetRotation is nullable; with no target, the current rotation stays.
            gameObject.transform.rotation = _steering.TargetRotation ?? gameObject.transform.rotation;
        }

        public void ForceTargetPosition()
        {
            gameObject.transform.position = _steering.TargetPosition ?? gameObject.transform.position;
        }

        public IAnimationPlayer GetAutoAnimationPlayer()
        {
            // The steering driver itself is handed out as the animation player.
            return _steering;
        }
    }
}

/*
 * Contract for driving an actor: playing animations, visual states and activities with optional
 * completion callbacks, following a Path, turning toward a rotation or a look-at point within a
 * tolerance, and forcing position or rotation directly. Queries report the distance to the target,
 * the motion state, position, rotation, forward direction and the auto animation controller. The
 * outcome of a movement arrives as a MotionActionResult through the optional callback passed to
 * MoveOnPath.
 */
using System;
using GalsaNia.Animations;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    public interface IActorController
    {
        float DefaultMovementSpeed
        {
            get; set;
        }

        float GetDistanceToTarget();

        void PlayAnimation(string animName, AnimationCompleteCallback onAnimComplete = null, float abortFadeTime = -1f);

        void SetVisualState(string visualStateName, AnimationCompleteCallback onAnimComplete = null);

        void SetActivity(string activity, AnimationCompleteCallback onAnimComplete = null);

        void StopAnimation();

        void MoveOnPath(Path path, float posTolerance, Action<MotionActionResult> callback = null);

        void StopMove();

        void SetTargetRotation(Quaternion rot, float tolerance = 0);

        void SetTargetPosition(Vector3 pos);

        void SetLookAtPosition(Vector3 targetPosition, float tolerance = 0f);

        void ForcePosition(Vector3 pos);

        void AbortCurrentAnimation(float fadeTime = 0);

        bool IsTargetRotationReached();

        AutoAnimationController GetAutoAnimationController();

        MotionState GetMotionState();

        Vector3 GetPosition();

        Quaternion GetRotation();

        Vector3 GetForwardDir();

        void ForceRotation(Quaternion rot);
        void ForceTargetRotation();
        void ForceTargetPosition();
    }
}

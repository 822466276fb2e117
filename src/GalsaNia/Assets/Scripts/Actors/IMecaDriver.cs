/*
 * Questions an animation wrapper asks its driver: whether a stand turn, turn around, walk or stop
 * is requested, and whether a match is required, which hands back an optional position and
 * rotation through nullable out parameters.
 */
using UnityEngine;
using GalsaNia.Animations;


namespace GalsaNia.Assets.Scripts.Actors
{
    public interface IMecaDriver
    {
        bool IsStandTurnRequested();
        bool IsTurnAroundRequested();
        bool IsWalkRequested();
        bool IsStopRequested();
        bool IsMatchRequired(out Vector3? pos, out Quaternion? rot);
        void UpdateCurrentAnimation();

        AutoAnimationPlaybackItem CurrentAnimation { get; }
        float MoveSpeed { get; }
        float MoveAngle { get; }
        float CurrentClipFadeTime { get; }
    }


}

using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Plays the items an AutoAnimationController queues, one after the other.
    /// </summary>
    public interface IAnimationPlayer
    {
        RuntimeAnimatorController Controller { get; set; }

        AutoAnimationPlaybackItem CurrentAnimation { get; }

        /// <summary>
        /// True when nothing is queued or playing, so the controller may queue the next item.
        /// </summary>
        bool InputRequired { get; }

        void Enqueue(AutoAnimationPlaybackItem animation);

        void ClearPendingAnimations();

        void AbortCurrentAnimation(float fadeTime = 0f);

        void SyncronizeNormalizedTime(float normalizedTime);
    }
}

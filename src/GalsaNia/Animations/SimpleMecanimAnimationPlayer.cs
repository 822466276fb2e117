/*
 * Update drives everything: it completes a finished or stopped item, then plays and starts the
 * next one on the Animator in the same frame. The items report their own state, which Update
 * polls; the player itself only plays, aborts and completes them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Animation player for objects without steering: plays the queued items one after the other
    /// as states of the Animator on the same object, each for the length of its clip.
    /// </summary>
    public class SimpleMecanimAnimationPlayer : MonoBehaviour, IAnimationPlayer
    {
        private readonly Queue<AutoAnimationPlaybackItem> _queue = new Queue<AutoAnimationPlaybackItem>();
        private Animator _animator;

        public RuntimeAnimatorController Controller
        {
            get { return Animator != null ? Animator.runtimeAnimatorController : null; }
            set
            {
                if (Animator != null)
                {
                    Animator.runtimeAnimatorController = value;
                }
            }
        }

        public AutoAnimationPlaybackItem CurrentAnimation { get; private set; }

        public bool InputRequired
        {
            get { return _queue.Count == 0 && CurrentAnimation == null; }
        }

        /// <summary>
        /// Looked up on first use and then cached. While no Animator exists, each access searches
        /// again, and callers skip the Animator call; Update still starts the item.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }
                return _animator;
            }
        }

        public void Enqueue(AutoAnimationPlaybackItem animation)
        {
            _queue.Enqueue(animation);
        }

        public void ClearPendingAnimations()
        {
            // Aborts the current item too but keeps it as CurrentAnimation. Update completes it
            // once its state reads finished or stopped.
            if (CurrentAnimation != null)
            {
                CurrentAnimation.Abort();
            }

            foreach (var animation in _queue)
            {
                animation.Abort();
            }

            _queue.Clear();
        }

        public void AbortCurrentAnimation(float fadeTime = 0f)
        {
            if (CurrentAnimation != null)
            {
                CurrentAnimation.Abort();
            }
        }

        public void SyncronizeNormalizedTime(float normalizedTime)
        {
            if (CurrentAnimation != null && Animator != null)
            {
                // Restarts the current state on layer 0 at the given normalized time, where 0 is
                // the start and 1 is one full pass of the clip.
                Animator.Play(CurrentAnimation.Name, 0, normalizedTime);
            }
        }

        public void Update()
        {
            if (CurrentAnimation != null)
            {
                var state = CurrentAnimation.State;
                if (state == AutoAnimationPlaybackState.Finished || state == AutoAnimationPlaybackState.Stoped)
                {
                    var finished = CurrentAnimation;
                    // Cleared before Complete, so a completion handler that enqueues or queries
                    // the player sees it idle.
                    CurrentAnimation = null;
                    finished.Complete();
                }
            }

            if (CurrentAnimation == null && _queue.Count > 0)
            {
                CurrentAnimation = _queue.Dequeue();
                if (Animator != null)
                {
                    Animator.Play(CurrentAnimation.Name, 0, 0f);
                }
                CurrentAnimation.Start();
            }
        }
    }
}

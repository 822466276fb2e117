using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Drives the animations of one object through an IAnimationPlayer. PlayAnimation queues a
    /// single clip. SetActivity and SetVisualState switch to a new activity or visual state and
    /// play its clip when the resources have one; while the player is idle, the clip of the
    /// current activity is played again. Completion callbacks without a clip to wait for are
    /// delivered on the next Update.
    /// </summary>
    public class AutoAnimationController : MonoBehaviour
    {
        private readonly List<KeyValuePair<AnimationCompleteCallback, CallbackResult>> _pendingCallbacks =
            new List<KeyValuePair<AnimationCompleteCallback, CallbackResult>>();

        private IAnimationPlayer _player;
        private string _activity;

        public IAnimationResourceProvider ResourceProvider { get; private set; }

        public IAutoAnimationFilter Filter { get; private set; }

        public RuntimeAnimatorController Controller
        {
            get { return _player != null ? _player.Controller : null; }
        }

        /// <summary>
        /// The item the player is showing, or null.
        /// </summary>
        public AutoAnimationPlaybackItem CurrentPlaybackItem
        {
            get { return _player != null ? _player.CurrentAnimation : null; }
        }

        protected IAnimationPlayer Player
        {
            get { return _player; }
        }

        public virtual void Initialize(IAnimationPlayer player, IAnimationResourceProvider resourceProvider, IAutoAnimationFilter filter)
        {
            _player = player;
            ResourceProvider = resourceProvider;
            Filter = filter;
        }

        public void SetController(RuntimeAnimatorController controller)
        {
            if (_player != null)
            {
                _player.Controller = controller;
            }
        }

        /// <summary>
        /// Queues the clip after what the player has queued; the callback gets FINISHED when it
        /// has played, or ABORTED.
        /// </summary>
        public virtual void PlayAnimation(string animationName, AnimationCompleteCallback onComplete = null, string additionalInfo = null)
        {
            Enqueue(animationName, onComplete, additionalInfo, AnimationResult.FINISHED);
        }

        /// <summary>
        /// With playTransition the clip of the visual state is played first, if there is one; the
        /// callback gets GOAL_REACHED once the state is shown.
        /// </summary>
        public virtual void SetVisualState(string visualStateName, AnimationCompleteCallback onComplete = null, string additionalInfo = null, bool playTransition = true)
        {
            if (playTransition && GetClip(visualStateName) != null)
            {
                Enqueue(visualStateName, onComplete, additionalInfo, AnimationResult.GOAL_REACHED);
            }
            else
            {
                Report(onComplete, AnimationResult.GOAL_REACHED, additionalInfo);
            }
        }

        /// <summary>
        /// Drops what the player has queued and starts the activity; the callback gets
        /// GOAL_REACHED when the first clip of the activity has played, or at once when it has
        /// none.
        /// </summary>
        public virtual void SetActivity(string activity, AnimationCompleteCallback onComplete = null, string additionalInfo = null)
        {
            _activity = activity;

            if (_player != null && GetClip(activity) != null)
            {
                _player.ClearPendingAnimations();
                Enqueue(activity, onComplete, additionalInfo, AnimationResult.GOAL_REACHED);
            }
            else
            {
                Report(onComplete, AnimationResult.GOAL_REACHED, additionalInfo);
            }
        }

        public virtual void AbortCurrentAnimation(float fadeTime)
        {
            if (_player != null)
            {
                _player.AbortCurrentAnimation(fadeTime);
            }
        }

        protected virtual void Update()
        {
            if (_pendingCallbacks.Count > 0)
            {
                var callbacks = _pendingCallbacks.ToArray();
                _pendingCallbacks.Clear();
                foreach (var callback in callbacks)
                {
                    callback.Key(callback.Value);
                }
            }

            if (_player != null && _player.InputRequired && _activity != null && GetClip(_activity) != null)
            {
                Enqueue(_activity, null, null, AnimationResult.FINISHED);
            }
        }

        protected AnimationClip GetClip(string animationName)
        {
            if (ResourceProvider == null || string.IsNullOrEmpty(animationName))
            {
                return null;
            }

            return ResourceProvider.GetAnimationClip(animationName);
        }

        private void Enqueue(string animationName, AnimationCompleteCallback onComplete, string additionalInfo, AnimationResult resultWhenPlayed)
        {
            var item = new AutoAnimationPlaybackItem(animationName, GetClip(animationName), played =>
            {
                if (onComplete != null)
                {
                    onComplete(new CallbackResult(played ? resultWhenPlayed : AnimationResult.ABORTED, additionalInfo));
                }
            });

            if (_player == null)
            {
                item.Abort();
                return;
            }

            _player.Enqueue(item);
        }

        private void Report(AnimationCompleteCallback onComplete, AnimationResult result, string additionalInfo)
        {
            if (onComplete != null)
            {
                _pendingCallbacks.Add(new KeyValuePair<AnimationCompleteCallback, CallbackResult>(onComplete, new CallbackResult(result, additionalInfo)));
            }
        }
    }
}

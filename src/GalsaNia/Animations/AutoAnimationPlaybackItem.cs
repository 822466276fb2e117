using System;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// One animation queued on an IAnimationPlayer. It goes Queued, Playing (Start), Finished once
    /// its clip has run; Abort makes it Stoped. The player calls Complete when the clip is off the
    /// screen, which reports the outcome once.
    /// </summary>
    public class AutoAnimationPlaybackItem
    {
        private readonly Action<bool> _onComplete;
        private AutoAnimationPlaybackState _state;
        private float _startTime;
        private bool _completed;

        /// <param name="onComplete">Called once on Complete, with true when the item was not
        /// aborted.</param>
        public AutoAnimationPlaybackItem(string name, AnimationClip clip, Action<bool> onComplete = null)
        {
            Name = name;
            Clip = clip;
            _onComplete = onComplete;
            _state = AutoAnimationPlaybackState.Queued;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Null when the resources have no clip of this name; the item then finishes at once.
        /// </summary>
        public AnimationClip Clip { get; private set; }

        public float Length
        {
            get { return Clip != null ? Clip.length : 0f; }
        }

        public AutoAnimationPlaybackState State
        {
            get
            {
                if (_state == AutoAnimationPlaybackState.Playing && Time.time - _startTime >= Length)
                {
                    _state = AutoAnimationPlaybackState.Finished;
                }

                return _state;
            }
        }

        /// <summary>
        /// Time played as a fraction of the clip length, 0 before the start.
        /// </summary>
        public float NormalizedTime
        {
            get
            {
                if (_state == AutoAnimationPlaybackState.Queued)
                {
                    return 0f;
                }

                return Length > 0f ? Mathf.Clamp01((Time.time - _startTime) / Length) : 1f;
            }
        }

        public void Start()
        {
            if (_state == AutoAnimationPlaybackState.Queued)
            {
                _state = AutoAnimationPlaybackState.Playing;
                _startTime = Time.time;
            }
        }

        /// <summary>
        /// An item that never started is completed at once, since no player will show it.
        /// </summary>
        public void Abort()
        {
            if (_state == AutoAnimationPlaybackState.Queued)
            {
                _state = AutoAnimationPlaybackState.Stoped;
                Complete();
            }
            else if (_state == AutoAnimationPlaybackState.Playing)
            {
                _state = AutoAnimationPlaybackState.Stoped;
            }
        }

        public void Complete()
        {
            if (_completed)
            {
                return;
            }

            _completed = true;
            bool played = _state != AutoAnimationPlaybackState.Stoped;
            _state = AutoAnimationPlaybackState.Finished;

            if (_onComplete != null)
            {
                _onComplete(played);
            }
        }
    }
}

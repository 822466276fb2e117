using UnityEngine;

namespace Alvario.Packages.MaterialAnimations
{
    /// <summary>
    /// Base of the small animators: from Awake on it runs a progress from 0 to 1 over Duration
    /// seconds, shaped by Type (Loop starts again at 0, Ping runs back and forth, Once stops at 1),
    /// and hands it to Sample each frame; PlayInverse runs it from 1 to 0.
    /// </summary>
    public abstract class BaseAnimator : MonoBehaviour
    {
        /// <summary> The name of the value to animate, e.g. a shader property </summary>
        [SerializeField] protected string Value;
        [SerializeField] protected AnimationType Type;
        [SerializeField] protected float Duration = 1f;
        [SerializeField] protected bool PlayInverse;

        private float _time;
        private bool _finished;

        protected virtual void Awake()
        {
            _time = 0f;
            _finished = false;
        }

        protected virtual void Update()
        {
            if (_finished)
            {
                return;
            }

            _time += Time.deltaTime;
            float progress = Duration > 0f ? _time / Duration : 1f;

            switch (Type)
            {
                case AnimationType.Loop:
                    progress = progress - Mathf.Floor(progress);
                    break;
                case AnimationType.Ping:
                    // 0 to 1 in the first Duration, back to 0 in the second.
                    progress = Mathf.PingPong(progress, 1f);
                    break;
                default:
                    if (progress >= 1f)
                    {
                        progress = 1f;
                        _finished = true;
                    }
                    break;
            }

            Sample(PlayInverse ? 1f - progress : progress);
        }

        protected abstract void Sample(float sample);
    }
}

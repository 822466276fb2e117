using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
    /// <summary>
    /// a component which, if attached to a GameObject with AudioSource, makes it play sounds periodically
    /// </summary>
    public class SoundEmitter : MonoBehaviour
    {
        public AudioSource source;

        public string[] Sounds;

        /// <summary>
        /// Both bounds are in seconds. IntervalRangeMin should not exceed IntervalRangeMax, or the
        /// drawn intervals fall below the minimum.
        /// </summary>
        [Range(0, 100)]
        public float IntervalRangeMin = 100;
        [Range(0, 100)]
        public float IntervalRangeMax = 100;

        [Range(0, 1)]
        public double EmittingProbability = 1;


        private ISoundManager _soundManager;
        private System.Random _random;
        private float _currentTimePassed;
        private float _nextInverval;

        private void Awake()
        {
            _soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
            _random = new System.Random();
            // A random starting elapsed time, between 0 and IntervalRangeMax, keeps several
            // emitters from firing in step.
            _currentTimePassed = (float)_random.NextDouble() * IntervalRangeMax;
            // The interval is drawn uniformly between min and max. With min 10, max 30 and a draw
            // of 0.5, the next sound comes after 20 seconds.
            _nextInverval = IntervalRangeMin + (float)_random.NextDouble() * (IntervalRangeMax - IntervalRangeMin);
        }

        private void Update()
        {
            if (source != null)
            {
                // A non-looping source is driven by the timer, and each elapsed interval draws a
                // new one.
                if (!source.loop)
                {
                    _currentTimePassed += Time.deltaTime;

                    if (_currentTimePassed >= _nextInverval)
                    {
                        _nextInverval = IntervalRangeMin + (float)_random.NextDouble() * (IntervalRangeMax - IntervalRangeMin);
                        _currentTimePassed = 0;
                        // Each elapsed interval plays with probability EmittingProbability. At
                        // 0.25, about one interval in four makes a sound.
                        if (_random.NextDouble() < EmittingProbability)
                        {
                            _soundManager.PlaySound(Sounds[_random.Next(0, Sounds.Length)], source);
                        }
                    }
                }
                else if (source.loop && !source.isPlaying)
                {
                    _soundManager.PlaySound(Sounds[_random.Next(0, Sounds.Length)], source);
                }
            }
        }
    }
}

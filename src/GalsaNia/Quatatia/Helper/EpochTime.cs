/*
 * Mutable point in time held as a DateTime, built from Unix seconds and optionally shifted by the
 * user manager's client-server time difference. TweenTo eases it down toward an earlier time over
 * several frames, on a coroutine run by Bootstrap.Instance.
 */
using GalsaNia.Quatatia.User;
using System;
using System.Collections;
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public class EpochTime
    {
        /// <summary>
        /// Static, so a single flag covers all instances; TweenTo sets it and the end of a tween
        /// clears it.
        /// </summary>
        public static bool EpochTimeTweening = false;
        private DateTime _time;

        public EpochTime(long epochTime, bool withTimeDiff = false)
        {
            _time = epochTime.FromUnixTime();
            if (withTimeDiff)
                Add(ServiceLocator.Instance.GetService<IUserManager>().ClientServerTimeDiff);
        }

        public DateTime DateTime => _time;

        public static EpochTime FromDelta(long deltaSeconds)
        {
            return new EpochTime(DateUtils.GetTime() / 1000 + deltaSeconds, false);
        }

        /// <summary>
        /// Clamped at 0 for times already past.
        /// </summary>
        public long GetRemainingSeconds()
        {
            return Math.Max(_time.GetRemainingSeconds(),0);
        }

        public long ToLong()
        {
            return _time.ToUnixTime();
        }

        public void Add(TimeSpan value)
        {
            _time = _time.Add(value);
        }

        public void Subtract(TimeSpan value)
        {
            _time = _time.Subtract(value);
        }

        public static EpochTime NOW()
        {
            return new EpochTime(DateUtils.GetTime() / 1000, false);
        }
        
        public static double operator -(EpochTime time1, EpochTime time2)
        {
            return (time1._time - time2._time).TotalSeconds;
        }

        public void TweenTo(EpochTime toTime)
        {
            EpochTimeTweening = true;
            Bootstrap.Instance.StartCoroutine(TweenEpochTime(toTime));
        }

        private IEnumerator TweenEpochTime(EpochTime toTime)
        {
            // Each frame removes 12% of the remaining gap: a 100 s gap drops to 88, then about 77.
            // Only a later time moves toward an earlier target; otherwise the loop ends at once.
            while (ToLong() - toTime.ToLong() > 0.01f)
            {
                var completeDiff = ToLong() - toTime.ToLong();
                var newDiff = Mathf.Lerp(completeDiff, 0, 0.12f);
                var diff = completeDiff - newDiff;
                Subtract(TimeSpan.FromSeconds(diff));
                yield return new WaitForEndOfFrame();
            }
            EpochTimeTweening = false;
        }
    }
}

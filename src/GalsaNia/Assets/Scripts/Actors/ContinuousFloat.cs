/*
 * Holds a float that moves towards a requested target by at most ChangePerSecond times deltaTime
 * per call, never overshooting, and is then clamped to the min and max range.
 */
using System;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    public class ContinuousFloat
    {
        /// <summary>
        /// Public field; writing to it directly, or calling Set, skips the clamp.
        /// </summary>
        public float _value;
        private float _changePerSecond = 5f;
        private float _minValue = float.MinValue;
        private float _maxValue = float.MaxValue;

        public ContinuousFloat(float value, float cps = 1f)
        {
            // Without bounds the range stays float.MinValue to float.MaxValue, so the clamp has no
            // effect.
            this._changePerSecond = cps;
            this._value = value;
        }

        public ContinuousFloat(float value, float cps, float min, float max)
        {
            this._changePerSecond = cps;
            this._value = value;
            this._minValue = min;
            this._maxValue = max;
        }

        public float MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public float MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public float ChangePerSecond
        {
            get { return _changePerSecond; }
            set { _changePerSecond = value; }
        }

        public void Set(float value)
        {
            _value = value;
        }

        public void Change(float value, float deltaTime)
        {
            Change(value, deltaTime, _changePerSecond);
        }

        public void Change(float value, float deltaTime, float changePerSecond)
        {
            var diff = value - _value;
            // The step is the smaller of rate times deltaTime and the distance left. For example,
            // value 0, target 10, rate 2 and dt 0.5 move by 1; with 0.3 left, it lands exactly on
            // the target.
            _value += Math.Min(deltaTime * changePerSecond, Math.Abs(diff)) * Mathf.Sign(diff);
            // Clamped after the step, so a target outside the range stops at the nearest bound.
            _value = Mathf.Clamp(_value, _minValue, _maxValue);
        }

        public float Value
        {
            get { return _value; }
        }
    }
}

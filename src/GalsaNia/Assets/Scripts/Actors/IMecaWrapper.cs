/*
 * Wraps an animator controller: Update reads its requests from an IMecaDriver, and the active
 * state's normalized time can be read or set with a fade.
 */
using UnityEngine;
using GalsaNia.Animations;

namespace GalsaNia.Assets.Scripts.Actors
{
    public interface IMecaWrapper
    {
        float SteerRatio { get; set; }

        void Update(IMecaDriver driver);

        float GetCurrentActiveStateNormalizedTime();
        void SetCurrentActiveStateNormalizedTime(float nt, float fadeTime);

        MotionState MotionState { get; set; }

        RuntimeAnimatorController Controller { get; set; }
    }
}

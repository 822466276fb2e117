/*
 * Marks an overlay object with the time-skip type it belongs to.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards.TimeSkip
{
    public class TimeSkipOverlayEffect : MonoBehaviour
    {
        public TimeSkipType TimeSkipType;
    }
}

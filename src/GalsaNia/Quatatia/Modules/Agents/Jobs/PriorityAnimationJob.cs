using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
    /// <summary>
    /// A one-off animation that is played before anything else, e.g. the refusal wink when a
    /// worker cannot take a job. It is a special animation that does not loop.
    /// </summary>
    public class PriorityAnimationJob : SpecialAnimationJob
    {
        public PriorityAnimationJob(string animationName, Camera lookAtCamera = null)
            : base(animationName, false, lookAtCamera)
        {
        }
    }
}

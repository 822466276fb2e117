using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations.Config;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Takes any candidate with equal chance, regardless of direction or surroundings.
    /// </summary>
    public class SimpleAutoAnimationFilter : IAutoAnimationFilter
    {
        public AutoAnimationAnimConfig FilterAnimations(IEnumerable<AutoAnimationAnimConfig> animations, Vector3 forwardDir)
        {
            var candidates = animations.ToList();
            if (candidates.Count == 0)
            {
                return null;
            }

            return candidates[Random.Range(0, candidates.Count)];
        }
    }
}

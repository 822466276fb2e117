using System.Collections.Generic;
using GalsaNia.Animations.Config;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Chooses the next animation among the candidates of the current activity; null means none
    /// fits.
    /// </summary>
    public interface IAutoAnimationFilter
    {
        AutoAnimationAnimConfig FilterAnimations(IEnumerable<AutoAnimationAnimConfig> animations, Vector3 forwardDir);
    }
}

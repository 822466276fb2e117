using UnityEngine;

namespace GalsaNia.Animations
{
    public interface IAnimationResourceProvider
    {
        /// <summary>
        /// The clip of this name among the loaded animation assets, or null.
        /// </summary>
        AnimationClip GetAnimationClip(string name);
    }
}

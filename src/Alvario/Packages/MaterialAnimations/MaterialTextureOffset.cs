using UnityEngine;

namespace Alvario.Packages.MaterialAnimations
{

    // creating a texture offset animator
    /// <summary> An animator to move the texture moves of a material </summary>
    public class MaterialTextureOffset : MaterialAnimator
    {

        // the speed by which the offset is calculated
        /// <summary> the speed by which the texture moves </summary>
        [SerializeField] protected Vector2 Speed;

        /// <summary>
        /// Sample method for the played animation.
        /// Is invoked by the animation system automatically!
        /// </summary>
        /// <param name="sample"></param>
        protected override void Sample(float sample)
        {
            // The offset grows linearly and is not wrapped. Speed (0.5, 0) at sample 2 gives an
            // offset of (1, 0).
            TheMaterial.mainTextureOffset = Speed * sample;
        }
    }
}

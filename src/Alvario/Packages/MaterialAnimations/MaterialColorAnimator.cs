using UnityEngine;

namespace Alvario.Packages.MaterialAnimations
{

    // creating a color animator
    /// <summary> An animator to change the color of a material </summary>
    public class MaterialColorAnimator : MaterialAnimator
    {

        // the start and end values
        /// <summary> the start color of the animation </summary>
        [SerializeField] protected Color StartValue;
        /// <summary> the end color of the animation </summary>
        [SerializeField] protected Color EndValue;

        /// <summary>
        /// Sample method for the played animation.
        /// Is invoked by the animation system automatically!
        /// </summary>
        /// <param name="sample"></param>
        protected override void Sample(float sample)
        {
            // Color.Lerp clamps sample to 0..1, so values outside hold the start or end color. A
            // sample of 0.5 gives the midpoint of each channel.
            TheMaterial.SetColor(ValueHash, Color.Lerp(StartValue, EndValue, sample));
        }
    }
}

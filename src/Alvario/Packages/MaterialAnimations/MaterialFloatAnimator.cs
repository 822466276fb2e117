using UnityEngine;

namespace Alvario.Packages.MaterialAnimations
{

    // creating a float animator
    /// <summary> An animator to change the value of a float variable in a material </summary>
    public class MaterialFloatAnimator : MaterialAnimator
    {

        // the start and end values
        /// <summary> the start value of the float </summary>
        [SerializeField] protected float StartValue;
        /// <summary> the end value of the float </summary>
        [SerializeField] protected float EndValue;

        /// <summary>
        /// Sample method for the played animation.
        /// Is invoked by the animation system automatically!
        /// </summary>
        /// <param name="sample"></param>
        protected override void Sample(float sample)
        {
            // Unlike Color.Lerp this is not clamped. With StartValue 0 and EndValue 10, a sample
            // of 0.25 gives 2.5 and 1.5 gives 15.
            TheMaterial.SetFloat(ValueHash, StartValue + ((EndValue - StartValue) * sample));
        }
    }
}

using UnityEngine;

namespace Alvario.Packages.MaterialAnimations
{
    // creating a base material animator for different kind of material animations
    /// <summary> A base class for a the material animations </summary>
    public abstract class MaterialAnimator : BaseAnimator
    {

        // The material to manipulate
        /// <summary> The material to manipulate. Can be added manually or can search for a MeshRenderer </summary>
        [SerializeField] protected Material TheMaterial;
        /// <summary> the shader property id </summary>
        protected int ValueHash;
        /// <summary> Inidaction if the material is a shared or a unique material </summary>
        protected bool UsesSharedMaterial = true;



        /// <summary>
        /// A function that is invoked when the component is instaniated.
        /// Can be overwritten, but this function has to be called by the overwriting awake.
        /// </summary>
        protected override void Awake()
        {
            // The property name is turned into an id once here, so each Sample call skips the
            // string lookup.
            ValueHash = Shader.PropertyToID(Value);

            // if no material is added, search for a renderer and get its material
            if (TheMaterial == null)
            {
                Renderer renderer = GetComponent<Renderer>();
                // if there is no renderer, throw an error
                if (renderer == null)
                {
                    // Without a renderer there is nothing for Sample to write to, and base.Awake
                    // is never reached.
                    throw new System.NullReferenceException("You have no material assigned to material animator but there is also no renderer component on the gameObject!");
                }
                else
                {
                    // Reading renderer.material gives this renderer its own material copy, so it
                    // is marked non-shared and destroyed in OnDestroy.
                    TheMaterial = renderer.material;
                    UsesSharedMaterial = false;
                }
            }

            // Sample runs only after this, because every Sample writes through TheMaterial and
            // ValueHash.
            base.Awake();

            // set the initial state
            Sample(PlayInverse ? 1 : 0);
        }



        /// <summary>
        /// Function is invoked when this animator is destroyed.
        /// Corrects destroys the material if necessary
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (!UsesSharedMaterial)
            {
                // Only the copy made in Awake is destroyed. A material assigned in the inspector
                // may be used elsewhere and is left alone.
                Destroy(TheMaterial);
            }
        }
    }
}

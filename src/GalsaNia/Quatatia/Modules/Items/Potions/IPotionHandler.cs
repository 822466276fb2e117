using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    /// <summary>
    /// Applies potion effects to one kind of target.
    /// </summary>
    public interface IPotionHandler
    {
        /// <summary>
        /// Specifies for which target type the handler is responsible, e.g. "activeEntity".
        /// </summary>
        string PotionTargetType { get; set; }

        /// <summary>
        /// Effects are linked to target types which may be multiple. This must return if the given effect is resposible.
        /// </summary>
        /// <returns><c>true</c>, if can handle potion was requested, <c>false</c> otherwise.</returns>
        /// <param name="effect">Effect.</param>
        bool CanHandlePotion(IPotionEffect effect);

        /// <summary>
        /// Processes the effect for once.
        /// </summary>
        /// <param name="effect">Effect.</param>
        void HandlePotion( IUserProduct product, IPotionEffect effect );

        /// <summary>
        /// When the last target is gone, the particle effect must be gone as well.
        /// </summary>
        void CheckPotionParticleEffect();
    }
}

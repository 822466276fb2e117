using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Items.Products;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    /// <summary>
    /// Central manager for all types of potions and if they have an effect on an <see cref="GameEntity"/>.
    /// </summary>
    public interface IPotionManager
    {
        /// <summary>
        /// Uses a specified potion instance.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="effect">Effect.</param>
        void UsePotion(IUserProduct product, MoveSpriteVisualEffect effect = null);
        /// <summary>
        /// Applies the matching handlers for each effect to the entity.
        /// </summary>
        void CheckAndApplyPotionHandlers( IPotionEffects potionEffects, GameEntity entity, IUserProduct product );
        
        /// <summary>
        /// Returns all GameEntities that are valid targets for the given IPotionEffect
        /// </summary>
        /// <returns>The potion targets.</returns>
        /// <param name="effects">Effects not being cleared from existing effects yet.</param>
        List<GameEntity> GetValidPotionTargets(IPotionEffects effects);
    }
}

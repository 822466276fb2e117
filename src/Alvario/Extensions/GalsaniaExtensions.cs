/*
 * Adds a check to an entity manager for whether any free housing exists.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Park;
using System.Linq;

namespace Alvario.Extensions {
    public static class GalsaniaExtensions {
        /// <summary>
        /// Returns false when no building has a LivingPlaceEntityModule. Otherwise it returns true
        /// if at least one of those buildings has a LivingPlaceModule whose IsEmpty returns true.
        /// </summary>
        public static bool HasEnoughLivingPlaces(this IEntityManager em) {
            var buildings = em.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).ToList();
            var livingPlaces = buildings.FindAll(b => b.HasModule<LivingPlaceEntityModule>());

            if(livingPlaces.Count == 0) return false;
            var emptyLivingPlace = livingPlaces.Find(b => {
                var lpm = b.GetModule<LivingPlaceModule>();
                return lpm.IsEmpty();
            });

            return emptyLivingPlace != null;
        }
    }
}

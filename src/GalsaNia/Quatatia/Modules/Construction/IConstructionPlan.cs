/*
 * A construction plan that is unlockable and accelerateable, with evolution level, construction
 * time, maximum count, needed food, lock state, resources, category and a float completion price.
 */
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Construction
{
    public interface IConstructionPlan : IUnlockable, Alvario.IAccelerateable
    {
        int EvolutionLevel { get; }
        int ConstructionTime { get; }
        int MaxCount { get; }
        int NeededFood { get; }
        LockType Lock { get; }
        IEnumerable<VOConstructionPlanResource> Resources { get; }
        ConstructionCategory Category { get; }
        float CompletionPrice { get; }
    }
}

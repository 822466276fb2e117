/*
 * Adds a "not collectable yet" has-job result, registered once when the class is first used.
 */
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class AnimalHasJobType : HasJobResultType
    {
        static AnimalHasJobType()
        {
            NotCollectableYet = HasJobResultType.Add();
        }

        public static HasJobResultType NotCollectableYet { get; private set; }
    }
}

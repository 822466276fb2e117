/*
 * Adds two construction-specific has-job results, ResourcesMissing and NotYetStarted, each
 * registered once through HasJobResultType.Add in the static constructor before either property is
 * first read.
 */
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Construction.Park
{
    public class ConstructionHasJobType : HasJobResultType
    {
        static ConstructionHasJobType()
        {
            ResourcesMissing = HasJobResultType.Add();
            NotYetStarted = HasJobResultType.Add();
        }

        public static HasJobResultType ResourcesMissing { get; private set; }

        public static HasJobResultType NotYetStarted { get; private set; }
    }
}

/*
 * Adds two extra job-result values, each created once in the static constructor; production slots
 * return them from HasJob and compare against them to choose which hint to show.
 */
using System;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    [Serializable]
    public class ProductionHasJobType : HasJobResultType
    {
        static ProductionHasJobType()
        {
            ProductionNotPlanned = HasJobResultType.Add();
            ProductionNotStarted = HasJobResultType.Add();
        }

        public static HasJobResultType ProductionNotPlanned { get; private set; }

        public static HasJobResultType ProductionNotStarted { get; private set; }
    }
}

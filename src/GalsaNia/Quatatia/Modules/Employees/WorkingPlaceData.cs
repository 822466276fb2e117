/*
 * Holds the state of one working place: when its work completes, its work and drop bonuses, and
 * the selected working option, which is null when no employee is assigned.
 */
using GalsaNia.Quatatia.Helper;

using Newtonsoft.Json;

using System;
namespace GalsaNia.Quatatia.Modules.Employees
{
    public class WorkingPlaceData : IWorkingPlaceData
    {
        public EpochTime CompletionTime
        {
            get;
            set;
        }

        public float WorkBonus
        {
            get;
            set;
        }

        public float DropBonus
        {
            get;
            set;
        }

        public Nullable<int> WorkingOption
        {
            get;
            set;
        }
    }
}

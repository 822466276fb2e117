/*
 * Offers comparison helpers for sequences of ActivityType. Contains and IsMet test for any
 * overlap, and IsMetCompletely requires every required type to be present. Both IsMet variants
 * treat a null requirement list, or one holding NONE, as always satisfied. For example, with
 * required {A, B} and available {A}, IsMet is true and IsMetCompletely is false.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools
{

    public static class ActivityTypeExtensions
    {
        /// <summary>
        /// Has no null checks, so a null sequence throws when enumerated.
        /// </summary>
        public static bool Contains(this IEnumerable<ActivityType> types, IEnumerable<ActivityType> compareWith)
        {
            foreach (ActivityType type in types) {
                foreach (ActivityType compareType in compareWith) {
                    if(compareType == type)
                        return true;
                }
            }
            return false;
        }

        public static bool IsMet(this IEnumerable<ActivityType> types, IEnumerable<ActivityType> compareWith)
        {
            // Required types are met when there are none listed (null) or when NONE appears
            // anywhere among them.
            if (types == null || types.Any(t => t == ActivityType.NONE)) {
                return true;
            }
            // With real requirements and nothing to compare against, the result is false.
            if(compareWith == null)
                return false;

            foreach (ActivityType type in types) {
                foreach (ActivityType compareType in compareWith) {
                    if(compareType == type)
                        return true;
                }
            }
            // An empty, non-null required list reaches this point and gives false, because the
            // loop never runs.
            return false;
        }
        /// <summary>
        /// Unlike IsMet, an empty, non-null required list gives true here, because no required type
        /// is found missing.
        /// </summary>
        public static bool IsMetCompletely(this IEnumerable<ActivityType> types, IEnumerable<ActivityType> compareWith)
        {
            if (types == null || types.Any(t => t == ActivityType.NONE)) {
                return true;
            }
            if(compareWith == null)
                return false;
            bool contained = false;
            foreach (ActivityType type in types) {
                contained = false;
                foreach (ActivityType compareType in compareWith) {
                    if(compareType == type)
                        contained = true;
                }
                // Returns as soon as one required type has no match among the compared types.
                if(!contained)
                    return false;
            }
            return true;
        }

        public static IEnumerable<ActivityType> AsList(this ActivityType type)
        {
            return new List<ActivityType>{ type };
        }

        /// <summary>
        /// Calls LINQ's single-element Contains explicitly, not the sequence overload defined
        /// above.
        /// </summary>
        public static bool IsNone(this IEnumerable<ActivityType> types)
        {
            return Enumerable.Contains(types, ActivityType.NONE);
        }
    }
}

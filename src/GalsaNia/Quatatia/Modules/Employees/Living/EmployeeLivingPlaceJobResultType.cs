/*
 * Adds two job results via Add in the static constructor: only living places allowed, and no
 * living place needed.
 */
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Employees.Living
{
    public class EmployeeLivingPlaceJobResultType : HasJobResultType
    {
        public static HasJobResultType OnlyLivingPlacesAllowed;
        public static HasJobResultType NoLivingPlaceNeeded;
        static EmployeeLivingPlaceJobResultType()
        {
            OnlyLivingPlacesAllowed = Add();
            NoLivingPlaceNeeded = Add();
        }
    }
}

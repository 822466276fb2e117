/*
 * Adds two job result values for material suppliers, registered through HasJobResultType.Add when
 * the class is first used.
 */
namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
	using GalsaNia.Quatatia.Modules.Jobs;

    public class SupplierHasJobType : HasJobResultType
    {
		static SupplierHasJobType()
		{
			// The static constructor runs before the first access to either property, so both
			// values exist whenever they are read.
			NoMaterialLeft = HasJobResultType.Add();
			WorkIsInProgress = HasJobResultType.Add();
		}

        public static HasJobResultType NoMaterialLeft
        {
			get;
			private set;
        }

        public static HasJobResultType WorkIsInProgress
        {
			get;
			private set;
        }
	}
}

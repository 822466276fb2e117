/*
 * Registers one extra job result type, Upgrading, through HasJobResultType.Add when the class is
 * first used.
 */
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
	public class UpgradeHasJobType : HasJobResultType
	{
		static UpgradeHasJobType ()
		{
			Upgrading = HasJobResultType.Add ();
		}

		public UpgradeHasJobType ()
		{
		}


		public static HasJobResultType Upgrading { get; private set; }
	}
}

/*
 * Pairs an UpgradeType with a float amount as a serializable bonus entry.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
	[Serializable]
	public class VOUpgradeBonusTemplate
	{
		public VOUpgradeBonusTemplate() { }

		public UpgradeType Type { get; set; }
		public float Amount { get; set; }
	}
}

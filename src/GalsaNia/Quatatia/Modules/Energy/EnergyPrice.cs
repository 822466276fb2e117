/*
 * Describes an energy cost as a balance-type price with a settable amount and a fixed icon looked
 * up by key.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Energy
{
	internal class EnergyPrice : IBasePrice
	{
		public PriceType Type { get { return PriceType.Balance; } }

		public uint Amount { get; set; }

	    public Sprite GetIcon()
	    {
	       return IconUtils.GetIcon("blitz_i");
	    }
	}
}

/*
 * Current and maximum energy, with the maximum read from JSON "max_energy".
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class EnergyInfo : IEnergyInfo
	{


		public float Energy { get; set; }

		[JsonProperty("max_energy")]
		public float MaxEnergy { get; set; }
	}
}

/*
 * A JSON response with current energy and maximum energy under "max_energy".
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Energy
{
	public class GetEnergyInfoResponse
	{


		public float Energy { get; set; }

		[JsonProperty("max_energy")]
		public float MaxEnergy { get; set; }
	}
}

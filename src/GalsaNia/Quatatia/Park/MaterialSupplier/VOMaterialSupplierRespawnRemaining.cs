/*
 * JSON wrapper holding one count, read from the "remaining" field.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class VOMaterialSupplierRespawnRemaining
    {
        [JsonProperty("remaining")]
        public int Remaining { get; set; }
    }
}

/*
 * JSON data for a material supplier's respawn settings. Limit adds Outside to RespawnLimit: for
 * example, 2 outside and a limit of 3 give 5.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class VOMaterialSupplierRespawnInfo
    {
        [JsonProperty("material_supplier_id")]
        public string MaterialSupplierId { get; set; }
        [JsonProperty("charge_time")]
        public int ChargeTime { get; set; }
        [JsonProperty("outside")]
        public int Outside { get; set; }
        [JsonProperty("respawn_limit")]
        public int RespawnLimit { get; set; }

        public int Limit { get { return Outside + RespawnLimit; } }
    }
}

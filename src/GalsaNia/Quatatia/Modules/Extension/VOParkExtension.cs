/*
 * Holds one park extension definition as read by Json.NET: its duration, product costs, energy
 * cost, evolution level and material supplier respawn infos. Both id and _id read and write the
 * same field, so the identifier is filled whichever of the two keys the data uses.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park.MaterialSupplier;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public class VOParkExtension:IParkExtension
    {
        private MongoId __id;
        public MongoId id
        {
            get
            {
                return __id;
            }
            set
            {
                __id = value;
            }
        }
        /// <summary>
        /// An alias of id over the same backing field. If both keys are present, the one set last
        /// wins.
        /// </summary>
        public MongoId _id
        {
            get
            {
                return __id;
            }
            set
            {
                __id = value;
            }
        }
        public int Duration { get; set; }

        public List<VOProductCostEntry> Cost { get; set; }

        [JsonProperty("energy_cost")]
        public int EnergyCost { get; set; }

        [JsonProperty("evo_level")]
        public int EvoLevel { get; set; }

        [JsonProperty("respawn_infos")]
        public List<VOMaterialSupplierRespawnInfo> RespawnInfos { get; set; }
    }
}

/*
 * Evo level record whose Level lives in the MongoId _id field: reading Level parses the id's Value
 * as an integer, and writing it casts the int to MongoId.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.EvoLevel
{
    public class VOEvoLevel : IEvoLevel
    {
        MongoId __id;
        public int Level
        {
            get { return int.Parse(__id.Value); }
            set { __id = (MongoId)value; }
        }

        public MongoId _id{
            get
            {
                return __id;
            }
            set
            {
                __id = value;
            }
        }
        [JsonProperty("population_limit")]
        public int PopulationLimit {  get;  set; }
    }
}

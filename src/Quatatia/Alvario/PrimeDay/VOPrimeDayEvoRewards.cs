/*
 * One offer's reward tier. It applies when the evo level is between MinEvolevel and MaxEvolevel,
 * both ends included.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Quatatia.Alvario.PrimeDay
{
    public class VOPrimeDayEvoRewards
    {
        [JsonProperty("min_evolevel")]
        public int MinEvolevel { set; get; }
        
        [JsonProperty("max_evolevel")]
        public int MaxEvolevel {get; set; }
        
        [JsonProperty("rewards")]
        public List<IReward> Rewards;
    }
}

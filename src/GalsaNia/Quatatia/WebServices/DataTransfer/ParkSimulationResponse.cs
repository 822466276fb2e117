/*
 * The JsonProperty attributes map the snake_case keys of the answer onto these properties.
 * ParkBackendSimulationMessage carries the whole object over the bus.
 */
using System.Collections.Generic;
using Alvario.Stonies.Modules.TimeChallenge;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// What the server's own simulation produced, answered by updateParkSimulation.
    /// </summary>
    public class ParkSimulationResponse
    {
        public ParkSimulationResponse()
        {
            // Only Payments starts as an empty list, so it needs no null check. GiftsInfo,
            // BabyInfo and TimeChallenges start out null.
            Payments = new List<VOUserPayment>();
        }

        [JsonProperty("payments")]
        public List<VOUserPayment> Payments { get; set; }

        [JsonProperty("gifts_info")]
        public List<string> GiftsInfo { get; set; }

        [JsonProperty("baby_info")]
        public VOFamilyInfo BabyInfo { get; set; }

        [JsonProperty("time_challenges")]
        public List<VOTimeChallenge> TimeChallenges { get; set; }
    }
}

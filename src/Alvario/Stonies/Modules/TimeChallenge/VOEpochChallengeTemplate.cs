/*
 * Epoch challenge template that adds the target epoch, which EpochChallenge compares against
 * EvoLevel.
 */
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOEpochChallengeTemplate : VOTimeChallengeTemplate
    {
        [JsonProperty("epoch")]
        public int Epoch { get; set; }
    }
}

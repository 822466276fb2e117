/*
 * Serializes a tutorial's reward list. The "_id" field always equals "tutorial_id", because Id is
 * a read-only alias of TutorialId.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Modules.Rewards;
	using Newtonsoft.Json;
	using System.Collections.Generic;

	public class VOTutorialReward
	{
        public VOTutorialReward()
		{
		}

		[JsonProperty("_id")]
		public string Id { get { return TutorialId; } }

		[JsonProperty("tutorial_id")]
		public string TutorialId { get; set; }

        [JsonProperty("rewards")]
        public List<VOReward> Rewards { get; set; }
    }
}

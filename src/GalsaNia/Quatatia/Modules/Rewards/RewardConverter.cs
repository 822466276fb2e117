/*
 * Turns one JSON reward object into the matching concrete reward. The whole object is loaded
 * first, its "type" property picks the class, and the loaded JSON is then copied onto a new
 * instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Helper;
using System;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardConverter : JsonCreationConverter<IReward>
    {
        public RewardConverter()
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;

            JObject jObject = JObject.Load(reader);
            IReward reward = Create(objectType, jObject);
            
            return reward;
        }

        protected override IReward Create(Type objectType, JObject jObject)
        {
            // Expects a "type" property; only the exact value "Bundle" gives a bundle, and any
            // other value gives a single reward.
            if (jObject["type"].ToString() == "Bundle")
            {
                VORewardBundle reward = new VORewardBundle();
                // PopulateObject works on the re-serialized text with JsonConvert's default
                // settings, not the serializer passed to ReadJson.
                JsonConvert.PopulateObject(jObject.ToString(), reward);
                return reward;
            }
            else
            {
                VOReward reward = new VOReward();
                JsonConvert.PopulateObject(jObject.ToString(), reward);
                return reward;
            }
        }
    }
}

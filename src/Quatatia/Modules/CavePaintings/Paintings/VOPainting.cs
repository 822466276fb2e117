/*
 * Reads a painting's saved state from JSON through a custom converter. ReadJson loads the whole
 * object and hands it to Create, which builds the VOPainting by hand. Create sets the painting id
 * and adds one PaintingPartData for each entry in "parts_collected", so PartsData is filled even
 * though the serializer itself ignores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quatatia.Modules.CavePaintings.PaintingParts;

namespace Quatatia.Modules.CavePaintings.Paintings
{
    [JsonConverter(typeof(VOPaintingConverter))]
    public class VOPainting
    {
        [JsonProperty("painting_id")]
        public string Id { get; set; }

        [JsonIgnore]
        public List<PaintingPartData> PartsData { get; set; }

    }

    public class VOPaintingConverter : JsonCreationConverter<VOPainting>
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Replace mode is set on the serializer that is passed in, so it stays set for later
            // reads that use that serializer.
            serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;

            var jo = JObject.Load(reader);

            var target = this.Create(objectType, jo);

            return target;
        }

        protected override VOPainting Create(Type objectType, JObject jObject)
        {
            var voPainting = new VOPainting();
            voPainting.Id = jObject["painting_id"].ToString();
            voPainting.PartsData = new List<PaintingPartData>();

            var partsCollected = jObject["parts_collected"].ToArray();

            foreach (var partCollected in partsCollected)
            {
                // Each collected part keeps the constructor defaults, so it counts as already
                // added and its coordinates stay 0.
                var partData = new PaintingPartData(partCollected.ToString());
                voPainting.PartsData.Add(partData);
            }

            return voPainting;
        }
    }
}

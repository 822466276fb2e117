/*
 * Picks the template class for each chamber entry in a container template from its type key, in
 * the same way as the chamber converter. DecoStorage and Highscores get their own classes. Every
 * other type, Paintings included, becomes a plain VOContainerChamberTemplate.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quatatia.Modules.Container.highscores;

namespace Quatatia.Modules.Container
{

    public class VOContainerChamberTemplateConverter : JsonCreationConverter<IContainerChamberTemplate>
    {
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            // Load JObject from stream
            serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;

            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject
            IContainerChamberTemplate target = Create(objectType, jObject);

            return target;
        }


        protected override IContainerChamberTemplate Create(System.Type objectType, JObject jObject)
        {
            // As with chambers, a missing type key throws and matching is case-sensitive; only
            // this branch produces the slot count and slot price fields.
            if (jObject["type"].ToString() == "DecoStorage")
            {
                VODecoStorageChamberTemplate decoStorageTemplate = new VODecoStorageChamberTemplate();
                JsonConvert.PopulateObject(jObject.ToString(), decoStorageTemplate);
                return decoStorageTemplate;
            }
            if (jObject["type"].ToString() == "Highscores")
            {
                VOHighscoresChamberTemplate highscoresTemplate = new VOHighscoresChamberTemplate();
                JsonConvert.PopulateObject(jObject.ToString(), highscoresTemplate);
                return highscoresTemplate;
            }

            VOContainerChamberTemplate template = new VOContainerChamberTemplate();
            JsonConvert.PopulateObject(jObject.ToString(), template);
            return template;
        }
    }
}

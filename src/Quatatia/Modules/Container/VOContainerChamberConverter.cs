/*
 * Builds the concrete chamber class for each JSON object from its type key. ReadJson loads the
 * object and passes it to Create. Create maps DecoStorage, Highscores and Paintings to their own
 * classes and uses VOContainerChamber for anything else. It fills the chosen instance with
 * JsonConvert.PopulateObject.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quatatia.Modules.Container.highscores;

namespace Quatatia.Modules.Container
{

    public class VOContainerChamberConverter : JsonCreationConverter<IContainerChamber>
    {
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            // Load JObject from stream
            serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;

            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject
            IContainerChamber target = Create(objectType, jObject);

            return target;
        }


        protected override IContainerChamber Create(System.Type objectType, JObject jObject)
        {
            // The type key must be present: a missing key makes the indexer return null, and
            // ToString then throws. Matching is exact and case-sensitive, so "decoStorage", for
            // example, falls through to the base class.
            if (jObject["type"].ToString() == "DecoStorage")
            {
                VODecoStorageChamber decoStorageChamber = new VODecoStorageChamber();
                // PopulateObject reparses the object's text with JsonConvert's default settings,
                // so the attributes on the target class decide how keys map to properties.
                JsonConvert.PopulateObject(jObject.ToString(), decoStorageChamber);
                return decoStorageChamber;
            }
            if (jObject["type"].ToString() == "Highscores")
            {
                VOHighscoresChamber highscoresChamber = new VOHighscoresChamber();
                JsonConvert.PopulateObject(jObject.ToString(), highscoresChamber);
                return highscoresChamber;
            }
            if (jObject["type"].ToString() == "Paintings")
            {
                Modules.CavePaintings.Container.VOPaintingsChamber paintingsChamber = new Modules.CavePaintings.Container.VOPaintingsChamber();
                JsonConvert.PopulateObject(jObject.ToString(), paintingsChamber);
                return paintingsChamber;
            }

            VOContainerChamber chamber = new VOContainerChamber();
            JsonConvert.PopulateObject(jObject.ToString(), chamber);
            return chamber;
        }
    }
}

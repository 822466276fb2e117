// Stand-in for the game's content server: writes manifest_all.xml from the "content" part of data.json.
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace Quatatia.Server
{
    /// <summary>
    /// The manifest root "manifest" holds one element per manifest loader of the client:
    /// resources (files on this server), gameobjects (the cells each park object occupies and its visual: a
    /// component of its kind's prefab in the park's pack for each of its render states), gamecomponents (each prefab's
    /// visual element),
    /// extensions (the map area of each park extension), bodyparts (employee looks), tutorials
    /// (each tutorial's type and steps, each with the condition that fulfils it) and avatars (the user's avatar ids).
    /// </summary>
    public static class Manifest
    {
        public static string Write(JsonObject data)
        {
            JsonObject content = data["content"].AsObject();
            var manifest = new XElement("manifest");

            var resources = new XElement("resources");
            foreach (JsonNode resource in content["resources"].AsArray())
            {
                resources.Add(new XElement("resource",
                    new XAttribute("name", (string)resource["name"]),
                    new XAttribute("type", (string)resource["type"]),
                    new XAttribute("loader", (string)resource["loader"]),
                    new XAttribute("location", (string)resource["location"]),
                    new XAttribute("preload", (bool)resource["preload"] ? "true" : "false")));
            }
            manifest.Add(resources);

            var gameObjects = new XElement("gameobjects");
            var gameComponents = new XElement("gamecomponents");
            foreach (JsonNode gameObject in content["gameobjects"].AsArray())
            {
                // The kind's prefab ("object" unless visuals names another for its id or type), component type and
                // render states besides the default one.
                JsonNode visual = content["visuals"][(string)gameObject["id"]] ?? content["visuals"][(string)gameObject["type"]];
                string prefab = visual == null ? "object" : (string)visual["prefab"];
                string type = visual == null ? "object" : (string)visual["type"];
                gameObjects.Add(new XElement("gameobject",
                    new XAttribute("id", (string)gameObject["id"]),
                    new XAttribute("type", (string)gameObject["type"]),
                    new XElement("occupation", Rect(0, 0, (int)gameObject["width"], (int)gameObject["height"])),
                    CellSet("validCells", gameObject["valid"]), CellSet("entranceCells", gameObject["entrance"]),
                    new[] { (string)null }.Concat(visual?["states"]?.AsArray().Select(state => (string)state) ?? Enumerable.Empty<string>()).Select(state =>
                        new XElement("component", new XAttribute("id", "base"), new XAttribute("compref", prefab), new XAttribute("type", type),
                            new XAttribute("resourcepack", "prefabs_park"), state == null ? null : new XAttribute("state", state)))));
                if (gameComponents.Elements().All(e => (string)e.Attribute("id") != prefab))
                {
                    gameComponents.Add(new XElement("gamecomponent", new XAttribute("id", prefab), new XAttribute("type", type),
                        new XElement("visualobject", new XAttribute("id", prefab),
                            new XElement("element", new XElement("prefab", new XAttribute("offsetX", 0), new XAttribute("offsetY", 0))))));
                }
            }
            manifest.Add(gameObjects, gameComponents);

            var extensions = new XElement("extensions");
            foreach (JsonNode extension in content["extensions"].AsArray())
            {
                extensions.Add(new XElement("extension",
                    new XAttribute("id", (string)extension["id"]),
                    Rect((int)extension["x"], (int)extension["y"], (int)extension["width"], (int)extension["height"])));
            }
            manifest.Add(extensions);

            foreach (JsonNode bodyParts in content["bodyparts"].AsArray())
            {
                var element = new XElement("bodyparts", new XAttribute("gender", (string)bodyParts["gender"]));
                foreach (JsonNode parts in bodyParts["parts"].AsArray())
                {
                    var partsElement = new XElement("parts", new XAttribute("type", (string)parts["type"]));
                    foreach (JsonNode variant in parts["variants"].AsArray())
                    {
                        partsElement.Add(new XElement("part",
                            new XAttribute("id", (string)variant["id"]),
                            new XAttribute("minPhase", (int)variant["minPhase"]),
                            new XAttribute("maxPhase", (int)variant["maxPhase"])));
                    }
                    element.Add(partsElement);
                }
                manifest.Add(element);
            }

            var tutorials = new XElement("tutorials");
            foreach (JsonNode tutorial in content["tutorials"].AsArray())
            {
                var element = new XElement("tutorial", new XAttribute("type", (string)tutorial["type"]));
                foreach (JsonNode step in tutorial["steps"].AsArray())
                {
                    // A step's condition (its type, numbered after the step, and its params) fulfils it.
                    element.Add(new XElement("tutorialstep", new XElement("stepID", (string)step["id"]),
                        new XElement("condition", new XElement("type", (string)step["condition"]), new XElement("id", element.Elements().Count() + 1),
                            step["params"].AsObject().Select(p => new XElement("param", new XAttribute("name", p.Key), new XAttribute("value", (string)p.Value))))));
                }
                tutorials.Add(element);
            }
            manifest.Add(tutorials);

            var avatars = new XElement("avatars");
            foreach (JsonNode avatar in content["avatars"].AsArray())
            {
                avatars.Add(new XElement("avatar", new XAttribute("id", (string)avatar)));
            }
            manifest.Add(avatars);

            return manifest.ToString();
        }

        // An enclosure's inner and entrance cells, when the game object has them.
        private static XElement CellSet(string name, JsonNode rect)
        {
            return rect == null ? null : new XElement(name, Rect((int)rect["x"], (int)rect["y"], (int)rect["width"], (int)rect["height"]));
        }

        private static XElement Rect(int x, int y, int width, int height)
        {
            return new XElement("rect",
                new XAttribute("x", x), new XAttribute("y", y),
                new XAttribute("width", width), new XAttribute("height", height));
        }
    }
}

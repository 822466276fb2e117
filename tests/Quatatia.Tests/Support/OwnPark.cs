using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace Quatatia.Tests.Support
{
    // The own park as the start leaves it before its objects are spawned: the manifest's object
    // shapes and map area loaded, the prototypes handed to the factories, the unlocked area open
    // and the path network laid out (BaseParkManager.HandleCompletePark). Storage buildings take
    // 3x3 cells; Level01 spans 40..99 x 60..119.
    public static class OwnPark
    {
        private const string Manifest =
            "<manifest><gameobjects>" +
            "<gameobject id=\"building_storage\" type=\"building\"><occupation><rect x=\"0\" y=\"0\" width=\"3\" height=\"3\"/></occupation></gameobject>" +
            "</gameobjects><extensions>" +
            "<extension id=\"Level01\"><rect x=\"40\" y=\"60\" width=\"60\" height=\"60\"/></extension>" +
            "</extensions></manifest>";

        private const string Prototypes =
            "{\"animals\":[],\"decorations\":[],\"pets\":[],\"enclosures\":[],\"materialSuppliers\":[],\"fields\":[],\"constructions\":[],\"containers\":[]," +
            "\"buildings\":[{\"_id\":\"building_storage\",\"building_type\":\"storage\",\"storage_space\":100}]}";

        public static Instance Open(GameServices game)
        {
            game.LoadManifest(Manifest);
            game.Get<IInitializableFactoryManager>().HandlePrototypes(game.Get<IJsonConverter>().DeserializeObject<GetGamePrototypesResponse>(Prototypes));
            game.Get<IExtensionManager>().SetPark(new VOPark { UnlockedExtensions = new List<string> { "Level01" } });
            var own = game.Get<IInstanceManager>().Own;
            own.PathNetwork.Init();
            return own;
        }

        // A storage building placed by the factories as the park's data spawns it.
        public static GameEntity PlaceStorage(GameServices game, string id, int x, int y)
        {
            return game.Get<IFactoryManager>().CreateEntityAndAdd(new VOBuilding { id = id, building_id = "building_storage", cell_x = x, cell_y = y });
        }
    }
}

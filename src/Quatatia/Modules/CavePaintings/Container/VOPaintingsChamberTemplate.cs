/*
 * Template type for the paintings chamber that adds nothing to the base container chamber
 * template.
 */
using Newtonsoft.Json;

using Quatatia.Modules.Container;

namespace Quatatia.Modules.CavePaintings.Container
{
	[System.Serializable]
	[JsonObject]
	public class VOPaintingsChamberTemplate : VOContainerChamberTemplate
{
        public VOPaintingsChamberTemplate()
		{    
        }
    }
}

/*
 * Template for a painting box, giving its id, the theme its part is drawn from and an associated
 * product template.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using Quatatia.Modules.CavePaintings.Paintings;

namespace Quatatia.Modules.CavePaintings.Boxes
{
	public class VOPaintingBoxTemplate : AbstractExtensionDataProvider<Assets.Quatatia.Modules.CavePaintings.Boxes.IPaintingBoxTemplateExtension>, IPaintingBoxTemplate
	{
		public VOPaintingBoxTemplate ()
		{
		}

        public MongoId Id { get; set; }

        /// <summary>
        /// CreatePaintingBoxCommand uses this theme to choose which paintings' parts a box can
        /// contain.
        /// </summary>
        public PaintingThemes Theme { get; set; }
    	
        public IProductTemplate ProductTemplate{ get; set; }

        public override void AddExtensionData(Assets.Quatatia.Modules.CavePaintings.Boxes.IPaintingBoxTemplateExtension data)
        {
            // Null extensions are skipped rather than passed to the base class.
            if(data == null) return;
            base.AddExtensionData(data);
        }
    }   
}

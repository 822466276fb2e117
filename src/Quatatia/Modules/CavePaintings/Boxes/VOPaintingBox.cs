/*
 * A box that holds one painting part, with extension data linked back to the box as each extension
 * is added.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using Assets.Quatatia.Modules.CavePaintings.Boxes;

namespace Quatatia.Modules.CavePaintings.Boxes
{
    public class VOPaintingBox : AbstractExtensionDataProvider<IPaintingBoxExtension>, IPaintingBox 
	{
		public VOPaintingBox ()
		{
		}

        /// <summary>
        /// This id of the mongo document. A painting can have more than one box accociated with it.
        /// </summary>
        [JsonProperty("painting_box_id")]
		public MongoId PaintingBoxId{ get; set; }

        /// <summary>
        /// This is the MongoId of the painting part 
        /// </summary>
        [JsonProperty("part_id")]
        public string PartId { get; set; }

        public IPaintingBoxTemplate Template { get; set; }

        public IUserProduct UserProduct { get; set; }

        public override void AddExtensionData(IPaintingBoxExtension data)
        {
            // Null extensions are ignored. Others get their PaintingBox back-reference set before
            // the base class stores them.
            if (data == null) return;
            data.PaintingBox = this;
            base.AddExtensionData(data);
        }
    }
}

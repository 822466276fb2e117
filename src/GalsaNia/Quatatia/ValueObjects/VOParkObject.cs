/*
 * Shared position data for placed park objects: a MongoId from "_id", grid cell, rotation, flip
 * and scale. TemplateId is "0" unless a subclass overrides it.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.ValueObjects {

	public class VOParkObject : IVOParkObject {
		[JsonProperty("_id")] 
		public MongoId id { get; set; }

		public int cell_x { get; set; }
		public int cell_y { get; set; }

		public float Rotation { get; set; }

		public bool flipped { get; set; }


		public float Scale { get; set; }

		public virtual string TemplateId {
			get {
				return "0";
			}
		}
	}
}

/*
 * Base for park object templates: a MongoId from "_id" and an overridable construction_plan_id.
 */
using System;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.ValueObjects {
	[Serializable]
	[JsonObject]
	public class VOParkObjectTemplate {

		[JsonProperty ("_id")]
		public MongoId id { get; set; }

		public virtual string construction_plan_id { get; set; }
	}
}

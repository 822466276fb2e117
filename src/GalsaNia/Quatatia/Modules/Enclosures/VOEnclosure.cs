/*
 * Saved state of one enclosure, with the template it was built from and the animals kept inside
 * it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class VOEnclosure : VOParkObject
	{
	    public VOEnclosure()
	    {
	    }

		public MongoId enclosure_id { get; set; }

		public override string TemplateId
		{
			get
			{
				// The MongoId is returned as a string through an implicit conversion.
				return enclosure_id;
			}
		}

		/// <summary>
		/// Null until set; CreateEnclosureCommand sets an empty list for new enclosures.
		/// </summary>
		public List<VOAnimal> Animals { get; set; }
	}
}

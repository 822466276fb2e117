/*
 * Reads one body part variant from a definition: its id, a phase range and, when that attribute is
 * present, a clothing category.
 */
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class BodyPartVariant
	{
		public string Id { get; private set; }

		public uint MinPhase { get; private set; }

		public uint MaxPhase { get; private set; }

		public ClothingType Category { get; private set; }

		public BodyPartVariant(IGraphSerializer def){
			Id = def.GetAttribute ("id", string.Empty);
			// A missing phase attribute yields an empty string, which uint.Parse rejects, so both
			// phases must be present.
			MinPhase = uint.Parse (def.GetAttribute ("minPhase", string.Empty));
			MaxPhase = uint.Parse (def.GetAttribute ("maxPhase", string.Empty));
			// Without this attribute, Category keeps the enum's default value.
			if (def.HasAttribute ("category")) {
				Category = (ClothingType)System.Enum.Parse(typeof(ClothingType), def.GetAttribute("category", string.Empty), true);
			}
		}
	}
}

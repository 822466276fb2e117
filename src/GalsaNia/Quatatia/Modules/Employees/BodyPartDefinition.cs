/*
 * Holds a body part type and gender read from a definition, with a variant list that starts empty.
 */
using System.Collections.Generic;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class BodyPartDefinition
	{
		public string Type { get; private set; }

		public Gender Gender { get; private set; }

		public List<BodyPartVariant> Variants { get; private set; }

		public BodyPartDefinition(IGraphSerializer def, string gender){

			Type = def.GetAttribute("type", string.Empty);
			// Matches the gender name case-insensitively; an unknown name makes Enum.Parse throw.
			this.Gender = (Gender)System.Enum.Parse(typeof(Gender), gender, true);
			Variants = new List<BodyPartVariant> ();
		}

		public void AddVariant(BodyPartVariant variant){
			Variants.Add (variant);
		}
	}
}

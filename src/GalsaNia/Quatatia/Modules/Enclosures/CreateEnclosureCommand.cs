/*
 * A creation command that starts every new enclosure with an empty animal list before the base
 * command runs.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Enclosures
{

	internal class CreateEnclosureCommand : CreateEntityCommand
	{
		public CreateEnclosureCommand(string name, EnclosureDataProvider entity, string sound = null)
			: base(name, entity, sound)
		{
			entity.Data.Animals = new List<VOAnimal>();
		}
	}
}

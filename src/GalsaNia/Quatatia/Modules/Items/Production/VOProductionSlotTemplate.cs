/*
 * Serializable value object, mapped to JSON, that describes one production slot: its id, its slot
 * type, whether it is locked, and its price.
 */
using System;
using Newtonsoft.Json;

using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Items.Production

{
	[Serializable]
	[JsonObject]
	public class VOProductionSlotTemplate
    {
		public VOProductionSlotTemplate ()
        {
		}

		public int Id { get; set; }

		public ProductionSlotType Type { get; set; }

		public bool Locked { get; set; }

		public VOPrice Price { get; set; }

    }

}

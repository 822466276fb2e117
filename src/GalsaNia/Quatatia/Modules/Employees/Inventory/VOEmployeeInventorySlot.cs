/*
 * Serializable inventory slot holding its lock state, allowed product categories, dye color and
 * equipped item, with JSON names mapped for the id, categories and dye color.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
 using GalsaNia.Quatatia.Modules.Items.Products;
 using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class VOEmployeeInventorySlot : IEmployeeInventorySlot
	{
		public const int LOCKED_SLOTS = 3;
		public const int SLOTS = 4;

		private IEquipment _equipment;
		
		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		public bool Locked { get; set; }
		
		[JsonProperty("categories")]
		public IEnumerable<ProductCategory> Categories { get; set; }
		
		[JsonProperty("dye_color")]
		DyeColor IEmployeeInventorySlot.DyeColor { get; set; }

		public VOEquipment Equipment
		{
			// The concrete and interface Equipment properties share one field. The concrete getter
			// casts, so anything that is not a VOEquipment stored through the interface throws
			// InvalidCastException here.
			get => (VOEquipment) _equipment;
			set => _equipment = value;
		}

		IEquipment IEmployeeInventorySlot.Equipment
		{
			get => _equipment;
			set => _equipment = value;
		}
	}
}

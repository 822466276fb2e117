/*
 * Serializable employee inventory that stores concrete slot objects and exposes them as
 * IEmployeeInventorySlot through the interface.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class VOEmployeeInventory : IEmployeeInventory
	{
		private List<VOEmployeeInventorySlot> _slots;
		private IEnumerable<IEmployeeInventorySlot> _convertedSlots;

		/// <summary>
		/// Left out of JSON.
		/// </summary>
		[JsonIgnore]
		public IEmployee Employee { get; set; }

		public List<VOEmployeeInventorySlot> Slots
		{
			get => _slots;
			set
			{
				_slots = value;
				// The interface view is rebuilt whenever the list is replaced, and assigning null
				// leaves it null.
				_convertedSlots = value?.Cast<IEmployeeInventorySlot>();
			}
		}

		IEnumerable<IEmployeeInventorySlot> IEmployeeInventory.Slots => _convertedSlots;
	}
}

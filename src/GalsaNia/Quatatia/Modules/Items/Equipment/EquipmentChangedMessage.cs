/*
 * Message carrying only the equipment that changed, with no employee or slot attached.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
	public class EquipmentChangedMessage : MessageBase
	{
		public IEquipment Equipment { get; private set; }


		public EquipmentChangedMessage(object sender, IEquipment equipment) : base(sender)
		{
			this.Equipment = equipment;
		}
	}
}

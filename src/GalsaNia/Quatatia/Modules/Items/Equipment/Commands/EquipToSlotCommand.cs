/*
 * Puts one warehouse equipment item into an employee's inventory slot. Executing creates the
 * equipped instance and takes one unit of that template out of the warehouse. For clothing whose
 * template names a dye, it also copies that dye's color into the slot and recolors the employee.
 * Adding the command publishes EquipmentEquippedMessage with the slot's equipment.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Commands
{
	public class EquipToSlotCommand : AbstractCommand
	{
		
		protected IEmployeeInventorySlot _slot;
		protected IEquipment _equipment;
		protected IEmployee _employee;
		
		protected IEquipmentManager _equipmentManager;


		public EquipToSlotCommand(IEquipmentManager equipmentManager, IEquipment equipment, IEmployeeInventorySlot slot, IEmployee employee) : base()
		{
			_equipmentManager = equipmentManager;
			_equipment = equipment;
			_employee = employee;
			_slot = slot;
		}

		protected override void ExecuteCommand()
		{
			// The slot receives a new instance created from the warehouse item, not the item
			// passed in; one unit of its template is then removed from stock.
			_slot.Equipment = _equipmentManager.CreateEquipmentFromWarehouse(_equipment);
			_equipmentManager.RemoveEquipment(_equipment.Template, 1);

			if (this._equipment.Template.HasExtensionData<IClothingTemplate>())
			{
				// Clothing without a DyeId leaves the slot's DyeColor as it was.
				if (!string.IsNullOrEmpty(this._equipment.Template.GetExtensionData<IClothingTemplate>().DyeId))
				{
					var template = _productManager.GetTemplate(this._equipment.Template.GetExtensionData<IClothingTemplate>().DyeId);
					_slot.DyeColor = template.GetExtensionData<IDyeTemplate>().Color;
					ServiceLocator.Instance.GetService<IDyeManager>().UpdateEmployeeSlotColor(_employee, _slot);
				}
			}
		}

		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();

			_messageBus.Publish(new EquipmentEquippedMessage(this, _employee, _slot, _slot.Equipment));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			// The key equipment_template_id carries the equipment's EquipmentId.
			data.Add("equipment_template_id", _equipment.EquipmentId);
			data.Add("slot_id", _slot.Id);
			data.Add("employee_id", _employee.Id);
			
		}

		public override string CommandName
		{
			get { return "equipToEmployeeInventorySlot"; }
		}
		
	}
}

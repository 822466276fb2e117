/*
 * Swaps the equipment in an employee's slot for an item from the warehouse. All state changes
 * happen when the command is added: the new instance goes into the slot, one unit is removed from
 * stock, and the previous equipment moves back to the employee's warehouse. Clothing then takes
 * the dye color named by its template, or None when it names none. Finally, an unequip message for
 * the old equipment and an equip message for the new one are published, in that order.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Commands
{
	public class ExchangeEquipmentWithWarehouse : AbstractCommand
	{

		protected IEmployeeInventorySlot _slot;
		protected IEquipment _equipment;
		protected IEmployee _employee;
		
		protected IEquipmentManager _equipmentManager;


		public ExchangeEquipmentWithWarehouse (IEquipmentManager equipmentManager, IEquipment equipment, IEmployeeInventorySlot slot, IEmployee employee)
		{
			_equipmentManager = equipmentManager;
			_equipment = equipment;
			_employee = employee;
			_slot = slot;
		}

		protected override void ExecuteCommand ()
		{

		}

		protected override void OnCommandAdded ()
		{
			base.OnCommandAdded ();

			// Captured before the slot is overwritten, so it can be moved to the warehouse and
			// reported in the unequip message.
			var currentEquipment = _slot.Equipment;

			_slot.Equipment =  _equipmentManager.CreateEquipmentFromWarehouse(_equipment);
			_equipmentManager.RemoveEquipment(_equipment.Template, 1);
			_equipmentManager.MoveToWarehouse(_employee, currentEquipment);

			// For equipment that is not clothing, the slot's DyeColor is left unchanged.
			if (this._equipment.Template.HasExtensionData<IClothingTemplate>())
			{

				if (!string.IsNullOrEmpty(this._equipment.Template.GetExtensionData<IClothingTemplate>().DyeId))
				{
					var template = _productManager.GetTemplate(this._equipment.Template.GetExtensionData<IClothingTemplate>().DyeId);
					_slot.DyeColor = template.GetExtensionData<IDyeTemplate>().Color;
					ServiceLocator.Instance.GetService<IDyeManager>().UpdateEmployeeSlotColor(_employee, _slot);
				}
				else
				{
					_slot.DyeColor = DyeColor.None;
				}
				
			}
			
			// By now the slot already holds the new equipment and its color, so DyeManager's
			// unequip handler applies that color to the old equipment's clothing type.
			_messageBus.Publish(new EquipmentUnEquippedMessage(this, _employee, _slot, currentEquipment));
			_messageBus.Publish(new EquipmentEquippedMessage(this, _employee, _slot, _slot.Equipment));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("equipment_template_id", _equipment.EquipmentId);
			data.Add("slot_id", _slot.Id);
			data.Add("employee_id", _employee.Id);
		}


		public override string CommandName
		{
			get { return "exchangeEquipmentWithWarehouse"; }
		}

	}
}

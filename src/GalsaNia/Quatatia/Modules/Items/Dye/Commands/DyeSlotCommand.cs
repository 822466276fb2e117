using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;

namespace GalsaNia.Quatatia.Modules.Items.Dye.Commands
{
	/// <summary>
	/// Dyes the clothing in an employee's inventory slot: one unit of the dye leaves the warehouse,
	/// the slot takes the dye's colour and the employee's model is tinted.
	/// </summary>
	public class DyeSlotCommand : AbstractCommand
	{
		private IDyeManager _dyeManager;
		private IEmployee _employee;
		private IEmployeeInventorySlot _slot;
		private IDyeTemplate _dye;

		public DyeSlotCommand(IDyeManager dyeManager, IEmployee employee, IEmployeeInventorySlot slot, IDyeTemplate dye) : base()
		{
			_dyeManager = dyeManager;
			_employee = employee;
			_slot = slot;
			_dye = dye;
		}

		protected override void ExecuteCommand()
		{
			_productManager.RemoveProduct(_dye.ProductTemplate, 1);
			_slot.DyeColor = _dye.Color;
			_dyeManager.UpdateEmployeeSlotColor(_employee, _slot);
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("dye_id", _dye.ProductTemplate.Id);
			data.Add("slot_id", _slot.Id);
			data.Add("employee_id", _employee.Id);
		}

		public override string CommandName
		{
			get { return "dyeSlot"; }
		}
	}
}

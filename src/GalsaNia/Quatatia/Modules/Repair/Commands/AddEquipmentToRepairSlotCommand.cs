/*
 * Moves one piece of equipment from the warehouse into a repair slot. It registers the repairing
 * with the slot and builds an equipment instance from the product's extension data. It places that
 * instance in the given inventory slot and takes one of that template out of the warehouse. The
 * transfer data names the building, repair slot, equipment slot, equipment template and repairing,
 * sent as "addProductToRepairSlot".
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class AddEquipmentToRepairSlotCommand : AbstractCommand
	{
		private IRepairSlot _slot;
		private IRepairing _repairing;
		private BuildingDataProvider _buildingData;
		private IUserProduct _product;
		private IEmployeeInventorySlot _equipmentSlot;
		
		public AddEquipmentToRepairSlotCommand(IRepairSlot slot, IRepairing repairing, BuildingDataProvider building, IUserProduct product, IEmployeeInventorySlot equipmentSlot)
		{
			_slot = slot;
			_repairing = repairing;
			_buildingData = building;
			_product = product;
			_equipmentSlot = equipmentSlot;
		}
		
		protected override void ExecuteCommand ()
		{
			// The repairing is added to the slot before the equipment is moved.
			_slot.AddRepairing(_repairing);
			
			var equipmentManager = ServiceLocator.Instance.GetService<IEquipmentManager>();
			
			// The product is read as extension data twice: once to create the slot's equipment and
			// once for the template to remove.
			_equipmentSlot.Equipment = equipmentManager.CreateEquipmentFromWarehouse(((IExtensionDataProvider)_product).GetExtensionData<IEquipment>());
			// Exactly one item of the template is removed from the warehouse.
			equipmentManager.RemoveEquipment(((IExtensionDataProvider)_product).GetExtensionData<IEquipment>().Template, 1);
		}
		
		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("building_instance_id", _buildingData.Id);
			data.Add("repair_slot_id", _slot.Id);
			data.Add("equipment_slot_id", _equipmentSlot.Id);
			data.Add("equipment_template_id", _product.ProductId);
			data.Add("product_repair_id", _repairing.Id);
		}
		
		public override string CommandName {
			get { return "addProductToRepairSlot"; }
		}
	}
}

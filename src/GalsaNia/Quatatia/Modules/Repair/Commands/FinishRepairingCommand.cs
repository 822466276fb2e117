/*
 * Completes a repair. For each filled equipment slot it raises durability by the repairing's gain,
 * capped at the template maximum, and records the new value. It plays a collect effect from the
 * building's map position to the warehouse drop point and moves the item to the warehouse. It then
 * unassigns the slot's employees, clears the slot's timing, flags, equipment and repairings, hides
 * the repair info pin and publishes a finish message. The changed equipment and work times
 * gathered here are what AddTransferData sends.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Repair.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Info;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class FinishRepairingCommand:AbstractCommand
	{
		private IRepairSlot _repairSlot;
		private Core.Game.Entities.GameEntity _entity;
		private IEnumerable<EmployeeWorkTime> _workTimes;
		List<VOEquipment> _changedEquipment;

		public FinishRepairingCommand (IRepairSlot repairSlot,Core.Game.Entities.GameEntity entity)
		{
			_repairSlot = repairSlot;
			_entity=entity;
		}

		public override string CommandName {
			get {
				return "collectRepairSlot";
			}
		}

		protected override void ExecuteCommand ()
		{
			var repairingManager = ServiceLocator.Instance.GetService<IRepairManager> ();
			var equipmentManager = ServiceLocator.Instance.GetService<IEquipmentManager> ();

			_changedEquipment = new List<VOEquipment> ();
			foreach (var equipmentSlot in _repairSlot.EquipmentSlots) {
				if (equipmentSlot.Equipment != null) {
					var repairing=repairingManager.GetRepairing (equipmentSlot.Equipment.Template.ProductTemplate);
					// The gain is scaled by the template maximum, so it acts as a fraction of full
					// durability: with gain 0.25 and maximum 200, durability rises by 50, e.g.
					// from 120 to 170.
					equipmentSlot.Equipment.Durability += repairing.DurabilityGain * equipmentSlot.Equipment.Template.Durability;
					// Caps at the maximum, so 180 plus 50 ends at 200 rather than 230.
					if (equipmentSlot.Equipment.Durability > equipmentSlot.Equipment.Template.Durability) {
						equipmentSlot.Equipment.Durability = equipmentSlot.Equipment.Template.Durability;
					}
					_changedEquipment.Add (new VOEquipment () {
						EquipmentId=equipmentSlot.Equipment.Template.Id,
						Durability=equipmentSlot.Equipment.Durability
					});

					var start_pos=Items.Products.Scripts.WarehouseWidget.GET_DROP_POSITION(equipmentSlot.Equipment.Template.ProductTemplate.Categories[0]);
					// Cell X and Y become world X and negated world Z at height 0, and are then
					// converted to a position in the pins UI layer.
					var cell_pos=new UnityEngine.Vector3(_entity.Spatial.Cell.X,0f,-_entity.Spatial.Cell.Y);
					var world_pos=(UnityEngine.Vector3)Helper.WorldGUIUtils.World2UIPosition(cell_pos,"UI - Infos/Pins");
					var effect=new CollectEffect(ProductUtils.GetProductImageSprite(equipmentSlot.Equipment.Template.ProductTemplate),world_pos,start_pos,1);
					_messageBus.Publish(new EffectMessage(this,effect));

					// The item is moved only after its durability and template have been read for
					// the record and the effect above.
					equipmentManager.MoveToWarehouse (null, equipmentSlot.Equipment);
				}
			}

			var working_module=_entity.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m=>m.WorkingPlaceId==_repairSlot.Id);
			_workTimes=_employeeManager.UnassignAll(working_module.CurrentAssignedEmployees);

			_repairSlot.CompletionTime = null;
			_repairSlot.Started = false;
			_repairSlot.Planned = false;
			// Slots are emptied in a second pass, after every piece of equipment has been
			// processed in the loop above.
			foreach (var equipmentSlot in _repairSlot.EquipmentSlots) {
				equipmentSlot.Equipment = null;
			}
			_repairSlot.Repairings.Clear ();
			_messageBus.Publish(new HideIngameInfoMessage(this,typeof(UI.RepairIngameInfo),_entity,true));
			_messageBus.Publish (new RepairingFinishedMessage (this));
		}

		protected override void OnCommandAdded ()
		{
			base.OnCommandAdded ();
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("building_instance_id", _repairSlot.BuildingInstanceId);
			data.Add ("slot_id", _repairSlot.Id);
			data.Add ("equipment_slots", _changedEquipment);
			data.Add ("work_times", _workTimes);
		}
	}
}

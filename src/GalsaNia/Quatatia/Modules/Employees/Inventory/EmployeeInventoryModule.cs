/*
 * Entity module that maintains an employee's equipment slots. It charges durability for time spent
 * at a working place, hands worn-out equipment to the equipment manager, and picks the animation
 * asset for an equipment type. Its Owner must also carry an EmployeeDataProvider, which is passed
 * to the equipment manager.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Feed;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class EmployeeInventoryModule :  IGameEntityModule
	{
		public readonly IEmployeeInventory Inventory;

		private IEquipmentManager  _equipmentManager;

		private IMessageBus _messageBus;

		public EmployeeInventoryModule(IEmployeeInventory inventory, IEquipmentManager equipmentManager, IMessageBus messageBus)
		{
			Inventory = inventory;
			_equipmentManager = equipmentManager;
			_messageBus = messageBus;
		}

		public GameEntity Owner { get; set; }

		public void CheckInventory()
		{
			foreach (var slot in Inventory.Slots)
			{
				if (slot.Equipment == null)
				{
					continue;
				}

				// Only equipment with durability at or below zero is reported; empty slots and
				// equipment with durability left are skipped.
				if (slot.Equipment.Durability > 0)
				{
					continue;
				}

				_equipmentManager.CheckEquipmentDecayed(Owner.GetModule<EmployeeDataProvider>(), slot);
			}
		}

		public void UpdateInventoryForWorkTime(IWorkingPlace workingPlace, float workTimeSeconds)
		{
			var employee = Owner.GetModule<EmployeeDataProvider>();
			foreach (var slot in Inventory.Slots)
			{
				if (slot.Equipment == null)
				{
					continue;
				}

				// A slot is charged when its activity types are contained in the working place's,
				// when its template has clothing extension data, or when its activity types
				// include NONE. Every other item is skipped.
				if (!(workingPlace.WorkingPlaceTemplate.ActivityTypes.Contains(slot.Equipment.Template.ActivityTypes) ||
				      ((IExtensionDataProvider)slot.Equipment.Template).GetExtensionData<IClothingTemplate>() != null) &&
				    !slot.Equipment.Template.ActivityTypes.Contains(ActivityType.NONE))
				{
					continue;
				}

				float durabilityLoss;
				// Animal food loses a fixed number of units from the working place regardless of
				// time; other equipment loses an amount derived from workTimeSeconds.
				if (ServiceLocator.Instance.GetService<IAnimalFoodManager>().IsAnimalFood(slot.Equipment.Template.ProductTemplate))
				{
					durabilityLoss = workingPlace.GetDurabilityLossUnits();
				}
				else
				{
					durabilityLoss = workingPlace.GetDurabilityLoss(workTimeSeconds);
				}
					
				_equipmentManager.DecreaseDurability(employee, slot, durabilityLoss);
			}
		}

		public string GetAssetForEquipmentType(string equipmentType)
		{
			foreach (var slot in Inventory.Slots)
			{
				if (slot.Equipment == null)
				{
					continue;
				}
				// The first slot whose equipment id is listed under equipmentType wins. For
				// example, "axe" with product_marble_axe equipped gives "product_marble_axe", and
				// without an axe it falls back to "product_stone_axe". equipmentType must be a key
				// of both TypeEquipmentMapping and DefaultAssetMapping, or the indexer throws
				// KeyNotFoundException.
				if (EquipmentAnimationAssetMapper.TypeEquipmentMapping[equipmentType].Contains((string)slot.Equipment.EquipmentId))
				{
					return EquipmentAnimationAssetMapper.EquipmentAssetMapping[(string)slot.Equipment.EquipmentId];
				}
			}

			return EquipmentAnimationAssetMapper.DefaultAssetMapping[equipmentType];
		}
	}
}

/*
 * Carries the building data that RepairWindow reads in Init to find the repair slot, its allowed
 * repairings and its title.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair.UI
{
    public class RepairWindowAction : BaseWindowAction
    {
        public RepairWindowAction(GalsaNia.Quatatia.Park.BuildingDataProvider buildingData, IRepairing selectedEquipmentRepair = null)
        {
            BuildingData = buildingData;
        }
		
        public GalsaNia.Quatatia.Park.BuildingDataProvider BuildingData { get; private set; }
    }
}

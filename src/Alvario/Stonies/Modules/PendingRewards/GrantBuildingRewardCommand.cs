/*
 * Both overrides call the base first and act only when the rewarded entity is a
 * BuildingDataProvider. Each then takes one branch chosen by the template's building_type, so any
 * other entity gets just the base behaviour.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Storage;
using GalsaNia.Quatatia.Park;

namespace Alvario.Stonies.Modules.PendingRewards
{
    /// <summary>
    /// Creates the building of a pending reward the player has placed. Like the building's own
    /// create command it applies what its type brings: storage space, food storage and the ids of
    /// its work slots.
    /// </summary>
    public class GrantBuildingRewardCommand : GrantPendingRewardCommand
    {
        private BuildingDataProvider _building;

        public GrantBuildingRewardCommand(string name, ParkObjectDataProvider entity, string sound = null)
            : base(name, entity, sound)
        {
            // Null when the entity is not a building, which turns both overrides into plain base
            // calls.
            _building = entity as BuildingDataProvider;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            if (_building == null)
            {
                return;
            }

            // A storage building recounts storage space only when its owner has a StorageModule;
            // without one, storage is left unchanged.
            if (_building.Template.building_type == BuildingType.STORAGE && _entity.Owner.HasModule<StorageModule>())
            {
                _entity.Owner.GetModule<StorageModule>().UpdateStorageSpace();
            }
            else if (_building.Template.building_type == BuildingType.FOODSTORAGE)
            {
                // A food storage raises the food cap by its template's StorageSpace; a template
                // with 50 adds 50 to the maximum.
                ServiceLocator.Instance.GetService<IFoodManager>().IncreaseMaxFood(_building.Template.StorageSpace);
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            if (_building == null)
            {
                return;
            }

            // ConvertAll sends only the slot Ids, in slot order. A type whose slot list is null
            // adds no key.
            if (_building.Template.building_type == BuildingType.PRODUCTION && _building.Data.production_slots != null)
            {
                data.Add("production_slot_ids", _building.Data.production_slots.ConvertAll(s => s.Id));
            }
            else if (_building.Template.building_type == BuildingType.RESEARCH && _building.Data.research_slots != null)
            {
                data.Add("research_slot_ids", _building.Data.research_slots.ConvertAll(s => s.Id));
            }
            else if (_building.Template.building_type == BuildingType.REPAIR && _building.Data.repair_slots != null)
            {
                data.Add("repair_slot_ids", _building.Data.repair_slots.ConvertAll(s => s.Id));
            }
        }
    }
}

/*
 * Removes a food storage building and lowers the maximum food by the template's storage space
 * before the base removal runs.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;

using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Food.Commands
{
    public class RemoveFoodStorageBuildingCommand : RemoveEntityCommand
    {
        int _storageToRemove;

        public RemoveFoodStorageBuildingCommand ( string name, BuildingDataProvider dataProvider ) : base ( name, dataProvider )
        {
            _storageToRemove = dataProvider.Template.StorageSpace;
        }

        protected override void ExecuteCommand ()
        {
            IFoodManager inventoryManager = ServiceLocator.Instance.GetService<IFoodManager>();
            // The order is the reverse of creation: capacity is reduced first, and then the base
            // removal runs.
            inventoryManager.DecreaseMaxFood ( _storageToRemove );
            base.ExecuteCommand ();
        }
    }
}

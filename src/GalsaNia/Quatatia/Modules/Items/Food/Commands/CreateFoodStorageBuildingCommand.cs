/*
 * Creates a food storage building and, once the base entity creation has run, raises the maximum
 * food by the template's storage space.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;

using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Food.Commands
{
    public class CreateFoodStorageBuildingCommand : CreateEntityCommand
    {
        int _storageToAdd;

        public CreateFoodStorageBuildingCommand (string name, BuildingDataProvider entity, string sound=null) : base (name, entity, sound)
        {
            // The storage space is read once, when the command is built.
            _storageToAdd = entity.Template.StorageSpace;
        }

        protected override void ExecuteCommand ()
        {
            base.ExecuteCommand ();
            IFoodManager inventoryManager = ServiceLocator.Instance.GetService<IFoodManager>();
            inventoryManager.IncreaseMaxFood ( _storageToAdd );
        }
    }
}

/*
 * Removes a building entity. If the entity carries a StorageModule, its warehouse space is first
 * taken back from the product manager, and only then does the base removal run.
 */
namespace GalsaNia.Quatatia.Modules.Storage.Commands
{
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.Commands;

    public class RemoveStorageBuildingCommand : RemoveEntityCommand
    {
        private BuildingDataProvider _dataProvider;
        public RemoveStorageBuildingCommand(string name, BuildingDataProvider dataProvider) : base(name, dataProvider)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            if (_dataProvider.Owner.HasModule<StorageModule>())
            {
                _dataProvider.Owner.GetModule<StorageModule>().RemoveStorage();
            }

            base.ExecuteCommand();
        }
    }

}

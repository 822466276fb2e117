/*
 * Entity-creation command for event buildings. After the base handling of the server result, it
 * reads the result as a decoration creation result and copies the next charge time, next rewards
 * and use count into the building's event slot.
 */
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.EventBuildings.commands
{
    public class CreateEventBuildingCommand : CreateEntityCommand
    {
        private BuildingDataProvider _dataProvider;

        public CreateEventBuildingCommand(string name, BuildingDataProvider entity, string sound = null)
            : base(name, entity, sound)
        {
            _dataProvider = entity;
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            CreateDecorationResult response = new CreateDecorationResult();
            Converter.PopulateObject(response, result.data.ToString(Formatting.None), false);
            // All three slot fields are overwritten from the response, so earlier local values do
            // not survive creation.
            _dataProvider.Data.EventBuildingSlot.next_charge_time = response.NextChargeTime;
            _dataProvider.Data.EventBuildingSlot.next_rewards = response.NextRewards;
            _dataProvider.Data.EventBuildingSlot.times_used = response.TimesUsed;
        }
    }
}

/*
 * Command that asks the server for an event building's upcoming rewards, sending its prototype and
 * instance ids. Nothing changes locally on execution. When the result arrives, it is parsed with
 * the reward-collection response type, and only the next rewards are copied into the slot, leaving
 * charge time and use count untouched.
 */
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Park;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.EventBuildings.commands
{
    public class GetEventBuildingNextRewardsCommand : AbstractCommand
    {
        private BuildingDataProvider _dataProvider;

        public GetEventBuildingNextRewardsCommand(BuildingDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Empty, so the command has no local effect before the server answers.
        /// </summary>
        protected override void ExecuteCommand()
        { }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("prototype_id", _dataProvider.Template.id);
            data.Add("instance_id", _dataProvider.Id);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            CollectDecorationRewardResponse response = new CollectDecorationRewardResponse();
            Converter.PopulateObject(response, result.data.ToString(Formatting.None), false);
            _dataProvider.Data.EventBuildingSlot.next_rewards = response.NextRewards;
        }

        public override string CommandName
        {
            get { return "getEventbuildingNextReward"; }
        }
    }
}

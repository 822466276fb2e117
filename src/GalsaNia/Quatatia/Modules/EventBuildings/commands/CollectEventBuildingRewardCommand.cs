/*
 * Command that collects an event building's reward through the random-reward base, sending the
 * instance and prototype ids. When the command is added, it sets a local next charge time from the
 * current upgrade stage's charge time plus a penalty that grows with the slot's use count, then
 * publishes a reward-collected message. When the server answers, the response's charge time
 * replaces that local value. ExecuteCommand adds nothing of its own.
 */
using System.Collections.Generic;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Commands;
using GalsaNia.Quatatia.Park;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;
using GalsaNia.Quatatia.Helper;


namespace GalsaNia.Quatatia.Modules.EventBuildings.commands
{
    public class CollectEventBuildingRewardCommand : GrantRandomRewardCommand
    {
        private BuildingDataProvider _dataProvider;

        public CollectEventBuildingRewardCommand(BuildingDataProvider dataProvider)
            : base(dataProvider.Data.EventBuildingSlot, dataProvider.Owner)
        {
            _dataProvider = dataProvider;
        }

        public override string CommandName
        {
            get { return "collectEventbuildingReward"; }
        }

        protected override void ExecuteCommand()
        { }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            data.Add("prototype_id", _dataProvider.Template.id);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();
            // First throws if no upgrade reward matches the building's current stage.
            int baseTime = _dataProvider.Template.UpgradeRewards.First(uR => uR.UpgradeStage == _dataProvider.UpgradeStage).ChargeTime;
            // The integer division happens first, so baseTime / 100 truncates. E.g. baseTime 3600
            // with 2 uses gives 3600 + 36*10*2 = 4320, while any baseTime below 100 adds no
            // penalty.
            int penaltyTimeBase = baseTime + (int)Mathf.Round(baseTime / 100 * 10 * _dataProvider.Data.EventBuildingSlot.times_used);
            _dataProvider.Data.EventBuildingSlot.next_charge_time = EpochTime.FromDelta(penaltyTimeBase);
            _messageBus.Publish(new DecoRewardCollectedMessage(this));
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            CollectDecorationRewardResponse response = new CollectDecorationRewardResponse();
            Converter.PopulateObject(response, result.data.ToString(Formatting.None), false);
            // The server's value overrides the estimate set in OnCommandAdded.
            _dataProvider.Data.EventBuildingSlot.next_charge_time = response.NextChargeTime;
        }
    }
}

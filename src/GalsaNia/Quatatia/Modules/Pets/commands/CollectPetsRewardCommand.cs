/*
 * Claims a pet's random reward from the server, sending the pet's instance and prototype ids. When
 * the command is added, the next charge time is set locally from the template charge time plus 10%
 * of it for each earlier use; once the server answers, that value is replaced by the charge time
 * in the response.
 */
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Rewards.Commands;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pets.commands
{
    class CollectPetsRewardCommand : GrantRandomRewardCommand
    {
        private PetsDataProvider _dataProvider;

        public CollectPetsRewardCommand(PetsDataProvider dataProvider) : base(dataProvider.Data, dataProvider.Owner)
        {
            _dataProvider = dataProvider;
        }

        public override string CommandName
        {
            get { return "collectPetsReward"; }
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            data.Add("prototype_id", _dataProvider.Template.id);
        }

        /// <summary>
        /// Does nothing locally; the work is the server call and the two hooks below.
        /// </summary>
        protected override void ExecuteCommand()
        {
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            // With a ChargeTime of 3600 and times_used of 2: 3600 / 100 = 36, times 10 is 360,
            // times 2 is 720, so the cooldown is 3600 + 720 = 4320.
            var cooldown = _dataProvider.Template.ChargeTime + (int) Mathf.Round(_dataProvider.Template.ChargeTime / 100 * 10 * _dataProvider.Data.times_used);
            _dataProvider.Data.next_charge_time = Helper.EpochTime.FromDelta(cooldown);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            var response = new CollectDecorationRewardResponse();
            Core.WebServices.RemoteServices.Converter.PopulateObject(response, result.data.ToString(Formatting.None));
            // The server's charge time replaces the local estimate set when the command was added.
            _dataProvider.Data.next_charge_time = response.NextChargeTime;
        }
    }
}

/*
 * Collects a decoration's reward; the shared random-reward command handles the grant, and this
 * class updates the decoration's own state. When the command is queued, OnCommandAdded raises the
 * use count, starts a longer charge timer, clears the pending rewards and publishes
 * DecoRewardCollectedMessage. When the server answers, ActionDone replaces the charge time with
 * the server's value. It also copies that time and the next rewards onto the cave entry, if there
 * is one.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Experience;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Commands;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.MaterialSupplier.Commands
{
    public class CollectDecorationRewardCommand : GrantRandomRewardCommand
    {
        private DecorationDataProvider _dataProvider;

        public CollectDecorationRewardCommand(DecorationDataProvider dataProvider) : base(dataProvider.Data, dataProvider.Owner)
        {
            _dataProvider = dataProvider;
        }

        public override string CommandName
        {
            get { return "collectDecorationReward"; }
        }

        /// <summary>
        /// Left empty, so no work runs at execution time; the local update happens when the command
        /// is queued.
        /// </summary>
        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            // Does not call the base method, so only the instance id and the template id are sent.
            data.Add("instance_id", _dataProvider.Id);
            data.Add("prototype_id", _dataProvider.Template.id);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            // Incremented before the charge time is computed, so the first collection already uses
            // a count of 1.
            _dataProvider.Data.times_used++;

            // Each use adds 10% of the base charge time, with ChargeTime/100 done first in integer
            // division. For ChargeTime 3600 and times_used 2, 36 × 20 = 720, giving 4320. Below a
            // ChargeTime of 100 the added part is 0.
            int chargeTime = _dataProvider.Template.ChargeTime +
                             (int)
                                 Mathf.Round(_dataProvider.Template.ChargeTime/100*
                                             (10*
                                              _dataProvider.Data.times_used));

            _dataProvider.Data.next_charge_time = EpochTime.FromDelta(chargeTime);
            // Cleared here; the server's next rewards from ActionDone are written to the cave
            // copy.
            _dataProvider.Data.next_rewards = null;

            _messageBus.Publish(
                new DecoRewardCollectedMessage(this));
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            CollectDecorationRewardResponse response = new CollectDecorationRewardResponse();
            Converter.PopulateObject(response, result.data.ToString(Formatting.None), false);
            // The server's charge time replaces the one computed locally in OnCommandAdded.
            _dataProvider.Data.next_charge_time = response.NextChargeTime;


            var decoInCave =
                ServiceLocator.Instance.GetService<global::Quatatia.Modules.Container.IContainerManager>()
                              .DecoInCave(_dataProvider);
            if (decoInCave != null)
            {
                decoInCave.next_charge_time = response.NextChargeTime;
                decoInCave.next_rewards = response.NextRewards;
            }
        }
    }
}

namespace GalsaNia.Quatatia.Modules.Decoration
{
    /// <summary>
    /// Maps the collect response's next_charge_time and next_rewards keys; ActionDone reads it.
    /// </summary>
    public class CollectDecorationRewardResponse
    {
        [JsonProperty("next_charge_time")]
        public EpochTime NextChargeTime;

        [JsonProperty("next_rewards")]
        public List<VOReward> NextRewards;
    }
}

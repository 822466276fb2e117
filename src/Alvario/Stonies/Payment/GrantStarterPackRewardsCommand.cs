/*
 * Command that grants starter pack rewards as soon as it is added, not when it executes.
 * OnCommandAdded grants the rewards and shows them with no target entity. It then records in
 * PlayerPrefs that the pack was taken, increments a statistic and publishes a message that removes
 * the starter pack button. The constructor sets the batch type to Instant.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Statistics;
using Alvario.Stonies.UI;
using UnityEngine;

namespace Alvario.Stonies.Payment
{
    public class GrantStarterPackRewardsCommand : AbstractCommand
    {
        private List<VOReward> _rewards;

        public GrantStarterPackRewardsCommand(List<VOReward> rewards)
        {
            this._rewards = rewards;
            this._batchType = BatchType.Instant;
        }

        /// <summary>
        /// Empty because all of the command's work happens in OnCommandAdded.
        /// </summary>
        protected override void ExecuteCommand()
        {}

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(this._rewards);
            ServiceLocator.Instance.GetService<IRewardManager>().ShowRewards(this._rewards, (GameEntity)null, false);

            PlayerPrefs.SetInt("payment_has_starterpack", (1));

            ServiceLocator.Instance.GetService<IStatistics>().IncrementStat("webgl_starter_pack_fetched", (1f));

            _messageBus.Publish(new DestroyButtonMessage(this, DestroyButtonMessage.Button.Starterpack));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {}

        public override string CommandName { get { return "grantStarterPackRewards"; } }
    }
}

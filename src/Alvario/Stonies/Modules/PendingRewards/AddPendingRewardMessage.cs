/*
 * Carries a reward together with a callback that takes that reward, passing the sender to the
 * message base; both values are fixed once the message is built.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Rewards;

namespace Alvario.Stonies.Modules.PendingRewards
{
    public class AddPendingRewardMessage : MessageBase
    {
        public readonly VOReward Reward;
        public readonly Action<VOReward> OnClick;

        public AddPendingRewardMessage(object sender, VOReward reward, Action<VOReward> onClick) : base(sender)
        {
            this.Reward = reward;
            this.OnClick = onClick;
        }
    }
}

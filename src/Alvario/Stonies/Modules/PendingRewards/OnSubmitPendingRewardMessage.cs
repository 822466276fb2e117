/*
 * Carries a reward through the message bus, with the publishing object passed to the base as
 * sender.
 */
namespace Alvario.Stonies.Modules.PendingRewards
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Rewards;

    public class OnSubmitPendingRewardMessage : MessageBase
    {
		public readonly VOReward Reward;

		public OnSubmitPendingRewardMessage(object sender, VOReward reward) : base(sender)
		{
			this.Reward = reward;
		}
    }
}

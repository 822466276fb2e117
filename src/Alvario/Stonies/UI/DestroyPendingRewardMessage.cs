/*
 * Bus message naming a pending reward whose button loses one count, or is removed when its count
 * is one.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Rewards;

namespace Alvario.Stonies.UI
{
	public class DestroyPendingRewardMessage : MessageBase 
	{
		public readonly VOReward PendingReward;

		public DestroyPendingRewardMessage(object sender, VOReward pendingReward) : base(sender)
		{
			this.PendingReward = pendingReward;
		}
	}

}

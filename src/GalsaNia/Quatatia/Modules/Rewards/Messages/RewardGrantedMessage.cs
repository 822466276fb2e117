/*
 * Message that carries a reward that was granted, together with the sender of the message.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
  public class RewardGrantedMessage: MessageBase
  {
    public VOReward Reward;

    public RewardGrantedMessage(object sender, VOReward reward) : base(sender)
    {
      Reward = reward;
    }
  }
}

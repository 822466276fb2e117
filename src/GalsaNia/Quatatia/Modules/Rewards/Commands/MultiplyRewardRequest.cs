/*
 * Payment request that buys a reward multiplier for premium currency. When added, it grants the
 * reward again so that the total matches the multiplier's factor, and it shows those rewards. It
 * sends the reward type, its params and the multiplier id to the server under the command name
 * "buyMultiplyReward".
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards.Commands
{
  public class MultiplyRewardRequest : BasePaymentRequest<MultiplyRewardRequest>
  {
    private VOReward _reward;
    private readonly VORewardMulitplier _multiplier;

    public MultiplyRewardRequest(VOReward reward, VORewardMulitplier multiplier)
      : base(new VOPrice() { Currency = Currency.Premium, Amount = (uint)multiplier.Price }, 1)
    {
      _reward = reward;
      _multiplier = multiplier;
    }

    protected override void OnCommandAdded()
    {
      base.OnCommandAdded();

      // The multiplier id is removed from the reward's params so the granted copies no longer
      // count as multipliable.
      _reward.Params.Remove("multiplier_id");
      var rewards = new List<VOReward>();

      //Add one less than multiplier rewards = the current reward contains already the factor 1
      for (int i = 0; i < (_multiplier.Factor - 1); i++)
        rewards.Add(_reward);
      // The same reward object is added each time. For example, a factor of 3 grants two more
      // copies, and a factor of 1 grants none.
      var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
      rewardManager.GrantRewards(rewards);
      rewardManager.ShowRewards(rewards);
    }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      base.AddTransferData(data);

      // The reward type is sent as its lowercase enum name.
      data.Add("reward_type", System.Enum.GetName(typeof(RewardType), _reward.Type).ToLower());
      data.Add("params", _reward.Params);

      data.Add("multiplier_id", _multiplier.Id);
    }

    public override string CommandName
    {
      get { return "buyMultiplyReward"; }
    }
  }
}

/*
 * Grants and shows rewards given either as IReward or as VOReward collections, with handlers that
 * can be registered per RewardType. Time-skip rewards are applied to an ITimeSkipable target.
 * Multiplier checks report whether a reward has a multiplier and whether it is active.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Rewards.TimeSkip;

namespace GalsaNia.Quatatia.Modules.Rewards
{
  /// <summary>
  /// Receives a reward's string parameters, matching the shape of IReward.Params.
  /// </summary>
  public delegate void RewardHandler(Dictionary<string, string> rewardParams);

  public interface IRewardManager : IInitializable
  {
    void GrantRewards(IEnumerable<IReward> rewards);

    void GrantRewards(IEnumerable<VOReward> rewards);

    void AddRewardHandler(RewardType type, RewardHandler handler);

    void GrantPendingReward(VOReward reward);

    /// <summary>
    /// entity and showEffectImmediately are optional and default to null and false.
    /// </summary>
    void ShowRewards(List<IReward> templateRewards, GameEntity entity = null, bool showEffectImmediately = false);

    void ShowRewards(List<VOReward> templateRewards, GameEntity entity = null, bool showEffectImmediately = false);

    void GrantTimeSkipReward(VOReward reward, ITimeSkipable target);

    bool RewardHasMultiplier(VOReward reward);

    bool RewardHasActiveMultiplier(VOReward reward);
  }
}

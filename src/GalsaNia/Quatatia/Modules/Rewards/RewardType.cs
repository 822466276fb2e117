/*
 * Kinds of reward, returned by IReward.Type and used as the key in
 * IRewardManager.AddRewardHandler.
 */
namespace GalsaNia.Quatatia.Modules.Rewards
{
  public enum RewardType
  {
    Premium,
    Employee,
    StoryTask,
    UnlockObject,
    EvoLevel,
    Energy,
    RefillEnergy,
    RefillFood,
    TimeChallenge,
    Product,
    Decoration,
    Pets,
    Building,
    ExtraEmployee,
    Bundle,
    Construction,
    TimeSkip,
    PremiumShard,
    PaintingBox,
    Boost,
    NoReward
  }
}

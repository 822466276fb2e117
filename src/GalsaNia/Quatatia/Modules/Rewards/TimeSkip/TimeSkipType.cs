/*
 * Kinds of time skip; BabyBirth is the only member.
 */
namespace GalsaNia.Quatatia.Modules.Rewards.TimeSkip
{
  public enum TimeSkipType
  {
    BabyBirth
  }
}

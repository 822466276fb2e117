/*
 * Target of a time-skip reward: lists valid skip types, reports usability, applies a relative skip
 * with baby skill points, and shows an effect.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards.TimeSkip
{
  public interface ITimeSkipable
  {
    IEnumerable<TimeSkipType> ValidTimeSkipTypes { get; }
    bool TimeSkipUsable();
    void ApplyTimeSkip(float relativeTimeSkip, int babySkillPoints);
    void ShowTimeSkipEffect();
  }
}

/*
 * Template contract for a time challenge with an id, type, duration, icon, minimum level, an
 * EpochTime start date, a UI flag and two IReward lists.
 */
namespace Alvario.Stonies.Modules.TimeChallenge {
  using System.Collections.Generic;

  using GalsaNia.Quatatia.Helper;
  using GalsaNia.Quatatia.Modules.Rewards;
  
  public interface ITimeChallengeTemplate {
    string Id { get; set; }

    string Type { get; set; }

    int Duration { get; set; }

    List<IReward> Rewards { get; set; }

    /// <summary>
    /// StartRewards is a separate list from Rewards, although both hold IReward.
    /// </summary>
    List<IReward> StartRewards { get; set; }

    string Icon { get; set; }

    int MinEvolevel { get; set; }
    
    EpochTime StartDate { get; set; }
    
    bool ShowUI { get; set; }
  }
}

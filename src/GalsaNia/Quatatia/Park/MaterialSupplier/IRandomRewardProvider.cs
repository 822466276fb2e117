/*
 * Exposes a settable list of VOReward under the snake_case name next_rewards.
 */
namespace GalsaNia.Quatatia.Park.MaterialSupplier {
  using System.Collections.Generic;
  using Modules.Rewards;


  public interface IRandomRewardProvider {
    List<VOReward> next_rewards { get; set; }
  }
}

/*
 * A reward with a type, string parameters, icon sprite, description translation and evolution
 * level.
 */
using GalsaNia.Quatatia.Modules.Settings;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
  /// <summary>
  /// Makes Json.NET use RewardConverter whenever it reads or writes an IReward.
  /// </summary>
  [JsonConverter(typeof(RewardConverter))]
  public interface IReward
  {
    Dictionary<string, string> Params { get; }
    RewardType Type { get; }
    Sprite IconSprite { get; }
    string DescriptionTranslation { get; }
    int GetEvolevel();
  }
}

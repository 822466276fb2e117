/*
 * Declares the user role enum and the user contract, which exposes ids, server time, role,
 * settings, level, a cheat flag, pending rewards, time challenges and bought items.
 */
namespace GalsaNia.Quatatia.User
{
  using DataTransfer;
  using GalsaNia.Quatatia.Modules.Mongo;
  using GalsaNia.Quatatia.Modules.Rewards;
  using GalsaNia.Quatatia.Modules.Settings;
  using Newtonsoft.Json;
  using System;
  using System.Collections.Generic;
  using Alvario.Stonies.Modules.TimeChallenge;

  [Serializable]
  public enum UserRole
  {
    /// <summary>
    /// Only User has an explicit value, so the other members count up from it: Tester is 1 and
    /// Banned_By_Payment is 9. Inserting a member renumbers every member after it.
    /// </summary>
    User = 0,
    Tester,
    Admin,
    Deleted,
    Editor,
    Banned_Role,
    Banned_By_Multi,
    Banned_By_Cheat,
    Banned_By_Insult,
    Banned_By_Payment
  }

  public interface IUser
  {
    MongoId Id { get; }

    [JsonProperty("payment_id")]
    long PaymentId { get; }

    [JsonProperty("portal_game_unr")]
    long PortalGameId { get; }
    DateTime ServerTime { get; }
    UserRole Role { get; }
    string Username { get; set; }
    ISettings Settings { get; }
    int EvoLevel { get; set; }
    bool MayCheat { get; }
    List<VOReward> PendingRewards { get; set; }
    List<VOTimeChallenge> TimeChallenges { get; set; }
    Dictionary<string, PaymentStoreItemInfo> BoughtItems { get; set; }
    Dictionary<string, PaymentItemInfo> BoughtPaymentItems { get; set; }
  }
}

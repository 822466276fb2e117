/*
 * Contract for a time challenge with Init and DeInit calls, an update call, button and reward
 * handlers, a success query and a start call.
 */
namespace Alvario.Stonies.Modules.TimeChallenge {
  using GalsaNia.Quatatia.Modules.Notifications;

  public interface ITimeChallenge {
    void Init();
    
    void DeInit();
    
    void UpdateTimeChallenge();
    
    void OnTimeChallengeButtonClicked(VOTimeChallenge data);
    
    void CollectReward(INotification notification);
    
    bool TimeChallengeSuccessfully();

    void StartChallenge();
  }
}

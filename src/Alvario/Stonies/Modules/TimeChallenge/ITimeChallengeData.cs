/*
 * Mutable state of one challenge: the remaining time, a template id, an int state and a notified
 * flag.
 */
namespace Alvario.Stonies.Modules.TimeChallenge {
  public interface ITimeChallengeData {
    int RemainingTime { get; set; }

    string TemplateId { get; set; }

    int State { get; set; }

    bool UserNotified { get; set; }
  }
}

/*
 * Lookup contract that returns a template by template id and a challenge by challenge id, and
 * reports whether a challenge id is active.
 */
namespace Alvario.Stonies.Modules.TimeChallenge {
  public interface ITimeChallengeManager {
    VOTimeChallengeTemplate GetTemplate(string challengeTemplateId);
    
    BaseTimeChallenge GetChallenge(string challengeId);
    
    bool IsChallengeActive(string challengeId);
  }
}

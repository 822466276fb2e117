namespace Alvario.Stonies.Modules.TimeChallenge
{
    /// <summary>
    /// Integer states that match the values the server sends.
    /// </summary>
    public class TimeChallengeState
    {
        public const int STATE_RUNNING = 0;
        public const int STATE_FAIL = 1;
        public const int STATE_SUCCESS = 2;
        public const int STATE_COLLECTED = 3;
        // No server value; ActionButtons skips challenges in this state.
        public const int STATE_UPGRADE = 4;
    }
}

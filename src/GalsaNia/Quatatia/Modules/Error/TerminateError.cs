namespace GalsaNia.Quatatia.Modules.Error
{
    /// <summary>
    /// Reasons that end the game session and force a restart.
    /// </summary>
    public enum TerminateError
    {
        UncaughtException,
        CriticalCommunicationFault,             // Critical communication issue
        CriticalCommunicationTimeout,           // Too many critical communication failure
        ForceRestart,                           // Restart initiated by the user
        WrongCredentials,                       // Wrong internal credentials
        AbsentTimeExceeded,                     // Waiting for the network to get up again
        SteamClientNotRunning,                  // Restart and Start Steam Client
        AccountBanned
    }
}

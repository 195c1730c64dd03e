namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Why the game has to stop (carried by TerminateGameMessage).
    /// </summary>
    public enum TerminateError
    {
        UncaughtException,
        CriticalCommunicationFault,
        CriticalCommunicationTimeout
    }
}

namespace GalsaNia.Core.Game.Input
{
    /// <summary>
    /// Why an input mode is stopped: SMInputModeStopByOK confirms it, Commit commits it, the others
    /// cancel it.
    /// </summary>
    public enum InputModeStop
    {
        Canceled,
        Blocked,
        Commit,
        SMInputModeStopByCancel,
        SMInputModeStopByOK
    }
}

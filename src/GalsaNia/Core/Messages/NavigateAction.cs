// Global namespace on purpose, like WindowMode, so every user of the Navigate message reaches it.

/// <summary>
/// What a Navigate message asks the navigator to do with its window.
/// </summary>
public enum NavigateAction
{
    Show,
    Close
}

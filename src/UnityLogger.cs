/*
 * Forwards messages raised by the game's Logger event to the Unity console, subscribing when the
 * component wakes.
 */
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using UnityEngine;

public class UnityLogger : MonoBehaviour 
{
    private void Awake()
    {
        Logger.LoggingMessage += Logger_LoggingMessage;
    }

    private void Logger_LoggingMessage(object sender, LogEventArgs e)
    {
        // Verbose and Info both go to Debug.Log; any other level is dropped.
        switch (e.level)
        {
            case LogLevel.Verbose:
            case LogLevel.Info:
                    Debug.Log(e.message);
                break;
            case LogLevel.Warning:
                    Debug.LogWarning(e.message);
                break;
            case LogLevel.Error:
                    Debug.LogError(e.message);
                break;
            default:
                break;
        }
    }
}

// Stand-in for the Flurry Analytics plugin: logs the session and its events with Debug.Log.
using UnityEngine;

public class FlurryAgent
{
    private static FlurryAgent instance;

    public static FlurryAgent Instance
    {
        get { return instance ?? (instance = new FlurryAgent()); }
    }

    public void onStartSession(string apiKey)
    {
        Debug.Log("Flurry: session started (" + apiKey + ")");
    }

    public void onEndSession()
    {
        Debug.Log("Flurry: session ended");
    }

    public void logEvent(string eventId)
    {
        Debug.Log("Flurry: event " + eventId);
    }

    public void setLogEnabled(bool enabled)
    {
        Debug.Log("Flurry: log enabled " + enabled);
    }
}

// Stand-in for the Google Analytics SDK (a service, not rebuilt): it prints the session and the events it would send.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("[Analytics] StartSession");
    }

    public void StopSession()
    {
        Debug.Log("[Analytics] StopSession");
    }

    public void LogEvent(string eventCategory, string eventAction)
    {
        Debug.Log("[Analytics] Event " + eventCategory + " / " + eventAction);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[Analytics] Event " + eventCategory + " / " + eventAction + " / " + eventLabel + " = " + value);
    }
}

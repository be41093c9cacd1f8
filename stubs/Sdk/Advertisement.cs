// Stand-in for the Unity Ads SDK (a service, not rebuilt): the ad is always ready and plays to Finished at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string appId, bool testMode = false)
        {
            Debug.Log("[Ads] Initialize " + appId + (testMode ? " (test mode)" : string.Empty));
        }

        public static bool IsReady(string zoneId = null)
        {
            return true;
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            Debug.Log("[Ads] Show video ad" + (zoneId != null ? " in zone " + zoneId : string.Empty) + ": Finished");
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Finished);
        }
    }
}

// Stand-in for the interstitial ad manager of the AdMob SDK (a service, not rebuilt): it prints what it would load and show.
using UnityEngine;

public static class AdManager
{
    static string _adUnitId;
    static int _showEvery = 1;
    static int _showRequests;
    static bool _loaded;

    /// <summary>
    /// adUnitId: the interstitial unit; testMode: test ads; testDeviceId: a test device, if any;
    /// showEvery: an interstitial is shown on every showEvery-th request.
    /// </summary>
    public static void Init(string adUnitId, bool testMode, string testDeviceId, int showEvery)
    {
        _adUnitId = adUnitId;
        _showEvery = Mathf.Max(1, showEvery);
        Debug.Log("[Ads] AdManager.Init " + adUnitId + (testMode ? " (test mode)" : string.Empty) + ", an interstitial every " + _showEvery + " requests");
        TryToLoadInterstitial();
    }

    public static void TryToLoadInterstitial()
    {
        if (_loaded || _adUnitId == null)
            return;

        _loaded = true;
        Debug.Log("[Ads] Load interstitial " + _adUnitId);
    }

    public static bool TryToShowInterstitial()
    {
        if (!_loaded)
            return false;

        _showRequests++;
        if (_showRequests % _showEvery != 0)
            return false;

        _loaded = false;
        Debug.Log("[Ads] Show interstitial " + _adUnitId);
        return true;
    }
}

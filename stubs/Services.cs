// Stand-ins for the ad SDK (MoPubAndroid), the native iOS ad bridge (XCodeBinding), which only
// log each call, and for the store behind "remove ads" (InAppManager), which always answers
// unpaid and never sets AdsRemoved.
using UnityEngine;

public static class MoPubAndroid
{
    public static void requestInterstitalAd(string adUnitId) { Debug.Log("MoPubAndroid.requestInterstitalAd " + adUnitId); }
}

public static class XCodeBinding
{
    public static void CanShowAd(bool canShow) { Debug.Log("XCodeBinding.CanShowAd " + canShow); }

    public static void AdFullScreenLoad() { Debug.Log("XCodeBinding.AdFullScreenLoad"); }

    public static void AdFooterLoad(bool load) { Debug.Log("XCodeBinding.AdFooterLoad " + load); }
}

public class InAppManager
{
    public static InAppManager Instance = new InAppManager();
    public bool stateChanged;

    // The store answers unpaid; the caller is told to look at AdsRemoved again.
    public void RemoveAdsAction(Transform caller)
    {
        Debug.Log("InAppManager: remove ads asked, the store answers unpaid");
        caller.SendMessage("HideRemoveAdButtons", null);
    }
}

// Stand-in for the Fyber ad network plug-in (FyberPlugin). There is no ad network here:
// an ad that is requested is ready at once, and an ad that is shown plays to its end and reports, when it closes, that it finished.
// fill and watchToEnd are for the tests only, to see the network without ads, or an ad closed before its end.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdStatus
    {
        OK,
        Error
    }

    public enum AdFormat
    {
        REWARDED_VIDEO,
        INTERSTITIAL
    }

    public class AdResult
    {
        public AdStatus Status;
        public string Message;
    }

    public class Ad
    {
        public AdFormat AdFormat;
        public string PlacementId;

        public void Start(Action<AdResult> onClosed)
        {
            Debug.Log("Ad shown: " + AdFormat + " " + PlacementId);
            onClosed(new AdResult { Status = AdStatus.OK, Message = Fyber.watchToEnd ? "CLOSE_FINISHED" : "CLOSE_ABORTED" });
        }
    }

    public static class Fyber
    {
        public static bool fill = true;
        public static bool watchToEnd = true;

        public static void Request(AdFormat format, string placementId, Action<Ad> onAvailable)
        {
            if (fill)
                onAvailable(new Ad { AdFormat = format, PlacementId = placementId });
        }
    }
}

// Stand-in for Unity Ads (namespace UnityEngine.Advertisements). No ad is shown: Show logs what it
// is asked and calls ShowOptions.resultCallback on the engine loop with StandInAds.Result
// (Finished unless a test changes it). IsReady answers StandInAds.Ready (true unless a test changes it).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    // The stand-in's own controls, for the tests.
    public static class StandInAds
    {
        public static bool Ready = true;
        public static ShowResult Result = ShowResult.Finished;
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            Debug.Log("Advertisement: IsReady(" + placementId + ") " + StandInAds.Ready);
            return StandInAds.Ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = StandInAds.Result;
            Debug.Log("Advertisement: Show(" + placementId + ") " + result);
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (callback != null)
            {
                Engine.Post(() => callback(result));
            }
        }
    }
}

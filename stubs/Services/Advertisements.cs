// Stand-in for Unity's ad service (UnityEngine.Advertisements): an ad is always loaded and is
// watched to the end (ShowResult.Finished to the resultCallback) unless a test sets another result.
// Each ad shown is printed.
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
        /// <summary>
        /// How every ad ends; only a test sets another result.
        /// </summary>
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show()
        {
            Debug.Log("Ad: interstitial shown");
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad: " + placementId + " shown, " + result);
            options?.resultCallback?.Invoke(result);
        }
    }
}

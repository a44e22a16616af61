// Stands in for the Unity Ads SDK (UnityEngine.Advertisements): ads are not supported here, so none is ever shown.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>
    /// Not supported and never ready, unless a test has set the outcome of a shown ad with
    /// SetTestResult; then Initialize makes it ready and Show reports that outcome.
    /// </summary>
    public static class Advertisement
    {
        static ShowResult? s_TestResult;

        public static bool isSupported { get { return s_TestResult.HasValue; } }

        public static bool isInitialized { get; private set; }

        /// <summary>For tests only: what showing an ad ends with (null: ads not supported).</summary>
        public static void SetTestResult(ShowResult? result)
        {
            s_TestResult = result;
            if (!result.HasValue)
                isInitialized = false;
        }

        public static void Initialize(string appId, bool testMode)
        {
            isInitialized = isSupported;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            ShowResult result = IsReady() ? s_TestResult.Value : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}

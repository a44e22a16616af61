/*
 * Plays a rewarded video with Unity Ads. Show puts up a loading box, then either shows at once or
 * initializes the SDK and waits in a coroutine. ShowRewardAds plays the ZoneID placement and
 * removes the box. HandleShowResult turns the SDK's ShowResult into AdsShowResult for OnShowResult
 * and keeps a status text in log.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsMediator : CDaemon<UnityAdsMediator>
{
    public bool IsTestMode;
    private UnityAdsMediator.InitializationFinishDel OnInitializationFinish;
    public UnityAdsMediator.ShowResultDel OnShowResult;
    public string log = string.Empty;
    public string ZoneID = "rewardedVideoZone";

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Each SDK result maps to its AdsShowResult counterpart. OnShowResult is only called
            // when set.
            case ShowResult.Finished:
                this.log = "Video completed. User rewarded ";
                Debug.Log("Video completed. User rewarded ");
                if (this.OnShowResult != null)
                {
                    this.OnShowResult(AdsShowResult.Finished);
                }
                break;

            case ShowResult.Skipped:
                this.log = "Video was skipped.";
                Debug.LogWarning("Video was skipped.");
                if (this.OnShowResult != null)
                {
                    this.OnShowResult(AdsShowResult.Skiped);
                }
                break;

            case ShowResult.Failed:
                this.log = "Video failed to show.";
                Debug.LogError("Video failed to show.");
                if (this.OnShowResult != null)
                {
                    this.OnShowResult(AdsShowResult.Failed);
                }
                break;
        }
    }

    private IEnumerator checkInitialization()
    {
        // Waits frame by frame until the SDK is initialized and an ad is ready. The loading box
        // stays up until then.
        while (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            yield return null;
            this.log = "initialization...";
        }

        this.log = "initialization finish";
        if (this.OnInitializationFinish != null)
        {
            this.OnInitializationFinish();
        }
    }

    public void Show()
    {
        string gameId = "YOUR_UNITY_ADS_GAME_ID";
        Main.Instance.ShowUILoadingBox("UnityAdsInit");
        if (Advertisement.isSupported)
        {
            if (!Advertisement.isInitialized || !Advertisement.IsReady())
            {
                Advertisement.Initialize(gameId, this.IsTestMode);
                // Assigned before StartCoroutine because the coroutine runs its first check at
                // once and could finish immediately.
                this.OnInitializationFinish = new InitializationFinishDel(this.ShowRewardAds);
                this.StartCoroutine(this.checkInitialization());
            }
            else
            {
                this.ShowRewardAds();
            }
        }
        else
        {
            // On unsupported platforms the box is removed and OnShowResult is never called.
            Main.Instance.RemoveUILoadingBox("UnityAdsInit");
            Debug.Log("UnityAds is not Support ");
        }
    }

    private void ShowRewardAds()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = new Action<ShowResult>(this.HandleShowResult);
        Advertisement.Show(this.ZoneID, options);
        // The box is removed as soon as the ad is requested, not when it finishes. The outcome
        // arrives later through HandleShowResult.
        Main.Instance.RemoveUILoadingBox("UnityAdsInit");
    }

    public enum AdsShowResult
    {
        Finished,
        Skiped,
        Failed
    }

    private delegate void InitializationFinishDel();

    public delegate void ShowResultDel(UnityAdsMediator.AdsShowResult result);
}

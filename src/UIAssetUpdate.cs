/*
 * Drives the startup asset update: it fetches the asset-to-bundle map and the bundle version
 * table, works out which bundles are not yet in Unity's cache, downloads them with progress shown
 * on a loading bar, then loads the data tables and pushes the login page. Control runs Show, then
 * CheckUpdate, then DownloadVersionInfo and OnDownloadVersionInfo, then either SetUIWeiget and
 * StartUpdateAsset or LoadTable straight away. Download callbacks share the counters and failure
 * list; failed bundles are retried automatically before the user is asked. OnLoadTableFinish ends
 * the page whichever path led to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class UIAssetUpdate : UIPageManager.UIPage
{
    private GameObject panel;
    private GameObject contents;
    private UIPageManager.UIPage topPage;
    private WidgetsCollector widgets;
    /// <summary>
    /// Bundle names still to download. Indices passed to the progress and error callbacks refer
    /// into this list, and ReloadFailedAssets refills it with only the failed names.
    /// </summary>
    private List<string> _expiredAssetList;


    // version info
    private Dictionary<string, string> assetToBundleMap = new Dictionary<string, string>();
    /// <summary>
    /// Both maps are replaced by AssetVersionCompare on a successful fetch and handed to
    /// ABAssetModel.Initialize; with asset bundles disabled they stay empty.
    /// </summary>
    private Dictionary<string, int> versionMap = new Dictionary<string, int>();


    // remain label
    private GameObject remainLabelObj;

    private ABAssetModel assetModel;
    private List<string> failedAssetList;
    private List<int> finishedIndexList;
    private List<string> tipList;
    private int tipIndex = 0;
    /// <summary>
    /// Counts progress callbacks in the current download pass; it is reset by StartUpdateAsset on
    /// every pass, including retries.
    /// </summary>
    private int loadingProgress;
    /// <summary>
    /// Number of failed passes in a row. While it is above zero, progress updates are not shown; it
    /// returns to zero when the user is asked to retry.
    /// </summary>
    private int autoRetryCount;


    public override string Name
    {
        get
        {
            return "UIAssetUpdate";
        }
    }

    int constructCount = 0;

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    void Start()
    {
        // Keeps the screen awake during downloads; OnDestroy restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        this.topPage = topPage;

        // A live contents object means the page is already showing. After FakeHiding destroys it,
        // Unity compares the destroyed object equal to null, so a later Show rebuilds contents
        // inside the existing panel.
        if (contents != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "AssetUpdatePanel";
            UIPanel uipanel = panel.AddComponent<UIPanel>();
            uipanel.depth = 1;
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "AssetUpdateContents";
        contents.transform.localPosition = Vector3.zero;
        SetupRemainLabel();

        // CheckUpdate runs on every Show; the remain label setup is empty here.
        CheckUpdate();
    }

    public override void Hide()
    {
        if (panel != null)
            UnityEngine.Object.DestroyImmediate(panel);

        CleanUp();
    }

    public override void Initialize(UIPageManager manager)
    {
    }

    void SetupRemainLabel()
    {
    }

    void SetUIWeiget(GameObject parent)
    {
        // Only reached when at least one bundle is expired; the tip info goes away while the
        // loading bar is shown and comes back in FakeHiding.
        UpdatePage.Instance.ShowTipInfo(false); 

        GameObject asset = Resources.Load("UILocal/Prefabs/AssetLoadingBar") as GameObject;

        this.widgets = NGUITools.AddChild(contents, asset).GetComponent<WidgetsCollector>();

        // LoadingSFX and MainBar read widgets, so this must follow the assignment above.
        UISliderThumbExtra slider = LoadingSFX.AddComponent<UISliderThumbExtra>();
        slider.Initialize(MainBar, Vector2.one);

        // TipScreen
        if (TipScreen != null)
        {
            MainUIGeneral.AddUIButtonMessage(TipScreen, this.gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(TipScreen);
        }
        tipList = CommonData.Instance.GetSortedLoadingTip();
        tipIndex = 0;
        // Any old typewriter component is removed and a new one added so the effect restarts on a
        // new tip; OnBtnClick repeats this.
        TypewriterEffectEx particleEffect = TipLabel.gameObject.GetComponent<TypewriterEffectEx>();
        if (particleEffect != null)
            GameObject.Destroy(particleEffect);
        particleEffect = TipLabel.gameObject.AddComponent<TypewriterEffectEx>();
        particleEffect.eventListener = this.gameObject;
        // Indexing at zero needs the sorted tip list to hold at least one tip.
        particleEffect.FinalText = this.tipList[this.tipIndex];

        StartUpdateAsset();
    }

    void CleanUp()
    {
        panel = null;
        contents = null;
    }

    // NGUI 會用到，不能 DestroyObject
    void FakeHiding()
    {
        UpdatePage.Instance.ShowTipInfo(true);
        GameObject.Destroy(this.contents);
    }

    #region Ui Components
    UISlider MainBar
    {
        // Each UI property reads a fixed slot of the prefab's WidgetsCollector, so the slot
        // numbers must match the order in which the AssetLoadingBar prefab lists its widgets.
        get { return ((GameObject)this.widgets.collects[0]).GetComponent<UISlider>(); }
    }

    UILabel ProgressLabel
    {
        get { return ((GameObject)this.widgets.collects[2]).GetComponent<UILabel>(); }
    }

    UISlider DetailBar
    {
        get { return ((GameObject)this.widgets.collects[1]).GetComponent<UISlider>(); }
    }
    UILabel ProgressPercent
    {
        get { return ((GameObject)this.widgets.collects[3]).GetComponent<UILabel>(); }
    }    

    UILabel MessageLabel
    {
        get { return ((GameObject)this.widgets.collects[4]).GetComponent<UILabel>(); }
    }

    GameObject LoadingSFX
    {
        get { return ((GameObject)this.widgets.collects[5]); }
    }    

    UILabel RemainLabel
    {
        get { return this.remainLabelObj.GetComponent<UILabel>(); }
    }

    GameObject TipScreen
    {
        get { return ((GameObject)this.widgets.collects[6]); }
    }
    UILabel TipLabel
    {
        get { return ((GameObject)this.widgets.collects[7]).GetComponent<UILabel>(); }
    }

    #endregion

    void CheckUpdate()
    {
        // The base URL is set before any download so the asset model builds bundle URLs from the
        // current asset server.
        ABAssetModel.DefaultBaseURL = Game.GameApp.Instance.AssetURL;

        // When ABAssetModel is already initialized, the version check and downloads are skipped
        // and the page goes straight to its finishing step without loading tables.
        if (!ABAssetModel.Initialized)
        {
            DownloadVersionInfo();
        }
        else
            OnLoadTableFinish();
    }

    void LoadTable()
    {
        // The key string must match the one passed to RemoveLoadingBox in OnLoadTableFinish.
        UpdatePage.Instance.ShowLoadingBox("UIAssetUpdate/SetupRemainLabel");

        // The handlers are set on the shared CommonData before loading starts so that completion
        // reaches this page; OnDestroy clears them only if they still point here.
        CommonData.Instance.OnLoadTableFinish = OnLoadTableFinish;
        CommonData.Instance.OnLoadTableError = OnLoadTableError;

        CommonData.Instance.LoadDataFromCache();
    }

    void OnDownloadVersionInfo(string error)
    {
        if(string.IsNullOrEmpty(error))
        {

            // Initialization happens before the cache check, because GetExpiredAssets reads the
            // same maps.
            ABAssetModel.Initialize(assetToBundleMap, versionMap);

            StartCoroutine(WaitForCachingReady(() =>
            {
                // The expired list is computed only after Unity's cache is ready, or after the 60
                // second limit in WaitForCachingReady.
                _expiredAssetList = GetExpiredAssets();

                if (_expiredAssetList.Count > 0)
                    SetUIWeiget(topPage.PagePanel.gameObject);
                else
                    LoadTable();
            }));
        }
        else
        {
            string title = CommonData.Instance.TranslatedLocalString(3);

            string description = CommonData.Instance.TranslatedLocalString(10);
            // A failed fetch offers CheckUpdate as the message box callback, which repeats the
            // whole version check.
            UpdatePage.Instance.ShowMsgBox(title, description, CheckUpdate, null, 5, 0);
        }
    }


    IEnumerator WaitForCachingReady(Action callback)
    {
        float elapsedTime = 0;

        Debug.Log("Waiting for caching.ready... ");

        while (!Caching.ready)
        {

            elapsedTime += Time.deltaTime;

            // The wait gives up after about 60 seconds of accumulated frame time, and the callback
            // still runs, so the cache check can go ahead on a cache that is not ready.
            if (elapsedTime >= 60)
            {
                break;
            }
            yield return null;
        }
        Debug.Log("Cache is ready.. " + elapsedTime);

       callback();
    }

    // NGUI Progress Events

    int retryMaxTimes
    {
        // Used in OnLoadAssetComplete: with 3, two passes are retried automatically and the third
        // failure asks the user.
        get { return 3; }
    }

    void StartUpdateAsset()
    {
        // Bars and labels are reset only on the first pass, so automatic retries do not visibly
        // restart the progress.
        if (autoRetryCount == 0)
        {
            ProgressLabel.enabled = false;
            ProgressPercent.enabled = false;
            MainBar.sliderValue = 0;
            DetailBar.sliderValue = 0;
        }

        loadingProgress = 0;
        failedAssetList = new List<string>();
        finishedIndexList = new List<int>();
        MessageLabel.text = string.Empty;
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadAssetError;
        listener.onLoadProgress = OnLoadAssetProgress;
        listener.onLoadComplete = OnLoadAssetComplete;

        // Each pass hands DownloadAssets a new listener, and DownloadAssets wraps its complete
        // handler.
        DownloadAssets(_expiredAssetList, listener);
    }

    void OnLoadAssetProgress(int index, float progress)
    {
        // Progress from automatic retries is ignored, so the bar stays where the first pass left
        // it.
        if (autoRetryCount > 0)
            return;

        if (!this.ProgressLabel.enabled)
            this.ProgressLabel.enabled = true;

        if (!this.ProgressPercent.enabled)
            this.ProgressPercent.enabled = true;

        finishedIndexList.Add(index);
        loadingProgress++;

        string percentHint = "%";

        // The count text updates only when the callback reports a finished item; the bar below
        // moves on every call.
        if (progress >= 1f)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}/{1}", loadingProgress, _expiredAssetList.Count);

            ProgressLabel.text = sb.ToString();
            // For example, the third callback out of 8 bundles shows "3/8" and "37.5%", and the
            // bar moves to 0.375.
            ProgressPercent.text = ((float)loadingProgress / _expiredAssetList.Count * 100).ToString("f1") + percentHint;
        }

        MainBar.sliderValue = loadingProgress / (float)_expiredAssetList.Count;
    }

    void OnLoadAssetComplete(int index)
    {
        // Bars are filled even when some bundles failed, because completion ends the pass either
        // way.
        MainBar.sliderValue = 1;
        DetailBar.sliderValue = 1;

        if (ProgressLabel != null)
        {
            string point = ".";

            string[] textList = new[]{
                             "loading" + point,
                             "loading" + point + point,
                             "loading" + point + point + point,
                             "loading" + point + point + point + point
                             };
            ProgressLabel.text = "loading";
            // Started by name so that StopCoroutine("UpdateProgressLabel") in OnLoadTableFinish
            // can stop it; StopAllCoroutines in ReloadFailedAssets also ends it.
            StartCoroutine("UpdateProgressLabel", textList);
        }

        // With no failures the tables load next; otherwise the retry rules below apply.
        if (failedAssetList.Count == 0)
            LoadTable();
        else
        {
            autoRetryCount++;
            // Trace: the first failed pass makes the count 1 and the second makes it 2, and both
            // retry automatically; the third makes it 3, which is not below 3, so the message box
            // appears.
            if (autoRetryCount < retryMaxTimes)
                ReloadFailedAssets();
            else
            {
                string title = CommonData.Instance.TranslatedLocalString(3);
                string description = CommonData.Instance.TranslatedLocalString(4);
                description = string.Format(MainUIGeneral.FormatString(description), failedAssetList.Count);

                UpdatePage.Instance.ShowMsgBox(title, description, ReloadFailedAssets, null, 5, 0);
                // The reset makes the user-started retry show progress again and allows two more
                // automatic retries.
                autoRetryCount = 0;
            }
        }
    }

    void OnLoadAssetError(int index, string error)
    {
        Debug.LogWarning(string.Format("Failed to download {0}, {1}, {2}.", index, _expiredAssetList[index], error));
        // The failure is recorded by name, because the expired list is rebuilt from these names on
        // retry.
        failedAssetList.Add(_expiredAssetList[index]);
    }
    #region Update覆嚳ｸﾋ笊ｺ雇瘻・・蟇懊致て

    IEnumerator UpdateProgressLabel(string[] textList)
    {
        int i = 0;
        while (i < textList.Length)
        {
            if (ProgressLabel != null)
                ProgressLabel.text = textList[i];
            yield return new WaitForSeconds(0.5f);

            // The frames cycle every half second until the coroutine is stopped; after the fourth
            // frame the index wraps to 0.
            i = (i + 1) == textList.Length ? 0 : i + 1;
        }
    }

    int NextTipIndex()
    {
        if (this.tipList != null)
        {
            // The index wraps around: with 3 tips, index 2 moves to 0. The return is -1 only when
            // no tip list has been loaded.
            this.tipIndex = ((this.tipIndex + 1) >= this.tipList.Count) ? 0 : (this.tipIndex + 1);
            return this.tipIndex;
        }
        return -1;
    }

    #endregion
    #region Private Function

    public string DataPath
    {
        // Base folder for cachedVersion.txt; the trailing slash lets file names be appended
        // directly.
        get { return Application.persistentDataPath + "/"; }
    }
    #endregion

    public void DownloadVersionInfo()
    {
        if (Game.GameApp.Instance.IsAssetBundleEnabled)
        {
            // Both tables are fetched from the asset server root set in CheckUpdate.
            var assetMapUrl = Game.GameApp.Instance.AssetURL + "assetMap.txt";
            var versionMapUrl = Game.GameApp.Instance.AssetURL + "bundleTable.txt";
            StartCoroutine(AssetVersionCompare(assetMapUrl, versionMapUrl, OnDownloadVersionInfo));
        }
        else
        {
            // Without asset bundles, an empty error string takes the success path with empty maps,
            // so no bundle is expired and the tables load directly.
            OnDownloadVersionInfo(string.Empty);
        }
    }

    

    IEnumerator AssetVersionCompare(string assetMapUrl, string versionMapUrl, Action<string> callback)
    {
        // Both requests start before either is awaited, so they download at the same time. The
        // timestamp query string makes each request URL unique, so a cache cannot return an older
        // copy.
        using (WWW wAssetMap = new WWW(assetMapUrl + "?" + GLib.GUtTime.TimeStamp))
        using (WWW wVersionMap = new WWW(versionMapUrl + "?" + GLib.GUtTime.TimeStamp))
        {
            Debug.Log("Asset Bundle url : " + wVersionMap.url);

            yield return wAssetMap;
            yield return wVersionMap;
            string error = string.Empty;
            if (string.IsNullOrEmpty(wAssetMap.error) && string.IsNullOrEmpty(wVersionMap.error))
            {
                assetToBundleMap = ParseAssetMapText(wAssetMap.text);
                versionMap = ParseVersionMapText(wVersionMap.text);
            }
            else
            {
                if(!string.IsNullOrEmpty(wAssetMap.error))
                {
                    error = wAssetMap.error;
                    Debug.LogWarning(assetMapUrl + " " + wAssetMap.error);
                }

                if(wVersionMap.error != null)
                {
                    error += "\n" + wVersionMap.error;
                    Debug.LogWarning(versionMapUrl + " " + wVersionMap.error);
                }
            }

            // The callback receives an empty string on success; on failure the messages of both
            // requests are joined with a newline.
            callback(error);
        }
    }

    IEnumerator LoadAssetsInfo(string assetMapUrl, string versionMapUrl, Action<WWW, WWW> callback)
    {
        using (WWW wAssetMap = new WWW(assetMapUrl))
        using (WWW wVersionMap = new WWW(versionMapUrl))
        {
            yield return wAssetMap;
            yield return wVersionMap;

            callback(wAssetMap, wVersionMap);
        }
    }

    Dictionary<string, string> ParseAssetMapText(string atbText)
    {
        var abList = new Dictionary<string, string>();

        string[] lines = atbText.Split("\n".ToCharArray());

        foreach (var line in lines)
        {
            if (line.Length == 0)
                continue;

            var noR = line;
            // A trailing carriage return is removed, so files with CRLF line endings give the same
            // keys and values.
            if (noR.EndsWith("\r")) noR = noR.Substring(0, noR.Length - 1);

            var splitedLine = noR.Split("\t".ToCharArray());
            // Each line is key tab value: "ui/icon\tbundleA" maps "ui/icon" to "bundleA". A line
            // with no tab throws on splitedLine[1], and a repeated key throws from Dictionary.Add.
            abList.Add(splitedLine[0], splitedLine[1]);
        }

        return abList;
    }

    Dictionary<string, int> ParseVersionMapText(string vmText)
    {
        var versionMap = new Dictionary<string, int>();

        string[] lines = vmText.Split("\n".ToCharArray());

        // Every line is read and empty lines are skipped; int.Parse throws on a non-numeric
        // version.
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
                continue;

            var noR = lines[i];
            if (noR.EndsWith("\r")) noR = noR.Substring(0, noR.Length - 1);


            var splitedLine = noR.Split("\t".ToCharArray());

            // A line "bundleA\t12" gives bundleA version 12. A repeated bundle name throws from
            // Dictionary.Add.
            versionMap.Add(splitedLine[0], int.Parse(splitedLine[1]));

            Debug.Log("Version Map : " + splitedLine[0] + " / " + splitedLine[1]);
        }

        return versionMap;
    }

    public List<string> GetExpiredAssets()
    {
        var assetBundles = new HashSet<string>();
        var cachedBundles = new HashSet<string>();
        int cachedVersion = 0;


        string fileName = string.Empty;
        string bundleName = string.Empty;

        // Several assets can share a bundle, so the same bundle name can come up more than once
        // here.
        foreach(var bundle in assetToBundleMap.Values)
        {
            fileName = bundle + ".unity3d";

            // Bundles already found in the cache are not checked again, and bundles missing from
            // the version table are never reported as expired.
            if (cachedBundles.Contains(bundle) || !versionMap.TryGetValue(bundle, out cachedVersion))
                continue;

            bundleName = WWW.EscapeURL(fileName);
            // The cache is asked about the URL-escaped file name plus ".unity3d" at the version
            // from the table; a bundle not cached at that version counts as expired.
            if (!Caching.IsVersionCached(bundleName, cachedVersion))
            {
                assetBundles.Add(bundle);
            }
            else
            {
                cachedBundles.Add(bundle);
            }
        }

        // The HashSet keeps each expired bundle only once, and the resulting order is not
        // guaranteed.
        List<string> expiredAssets = new List<string>(assetBundles);

        Debug.Log("ExpiredAssets : " + string.Join(", ", expiredAssets.ToArray()));

        return expiredAssets;
    }

    public void DownloadAssets(List<string> assetList, ABAssetModel.Listener listener)
    {
        Assert.Test(listener != null);
        Assert.Test(assetList != null);

        Dictionary<string, int> cachedVersion = null;

        var userComplete = listener.onLoadComplete;
        // The lambda captures the variable cachedVersion, not its value, so it sees the dictionary
        // assigned below; on the path without asset bundles it stays null and saving is skipped.
        listener.onLoadComplete = (index) =>
        {
            if (cachedVersion != null)
                _SaveCachedVersion(cachedVersion, DataPath + "cachedVersion.txt");

            userComplete(index);
        };

        // Without asset bundles, completion is reported at once with the list count, and no
        // download runs.
        if (Game.GameApp.Instance.IsAssetBundleEnabled)
        {
            cachedVersion = _LoadCachedVersion(DataPath + "cachedVersion.txt");

            assetModel = new ABAssetModel();
            // A new model is created on every pass, including retries; constructCount counts them.
            assetModel.WorkerCount = 5;
            assetModel.StartCaching(assetList, listener);

            ++constructCount;
            Debug.Log("AssetModel Creat Time :" + constructCount);
        }
        else
            listener.onLoadComplete(assetList.Count);
    }

    void _SaveCachedVersion(Dictionary<string, int> cachedVersion, string fileName)
    {
    }

    Dictionary<string, int> _LoadCachedVersion(string fileName)
    {
        Dictionary<string, int> cachedVersion = new Dictionary<string, int>();
        return cachedVersion;
    }

    void ReloadFailedAssets()
    {
        // The failed names replace the expired list in place, so later progress and error indices
        // refer to the retry set only. StartUpdateAsset creates a new failure list.
        _expiredAssetList.Clear();
        _expiredAssetList.AddRange(failedAssetList);

        failedAssetList.Clear();
        failedAssetList = null;

        // Stops the loading text animation and any other running coroutine on this page before the
        // new pass starts.
        StopAllCoroutines();
        StartUpdateAsset();
    }

    void OnLoadTableFinish()
    {
        AppStoreManager.Instance.Initialize();
        StopCoroutine("UpdateProgressLabel");

        // Only contents is destroyed here; the panel stays in place.
        FakeHiding();
        UpdatePage.Instance.RemoveLoadingBox("UIAssetUpdate/SetupRemainLabel");

        // Pushing the login page is the last step of every successful path through this page.
        UpdatePage.Instance.PageManager.PushPage("LoginPage");
    }

    void OnLoadTableError()
    {
    }

    void TestPause()
    {
        Debug.Log("TestPause");
        ABAssetModel.PauseAll();
    }

    void TestResume()
    {
        Debug.Log("TestResume");
        ABAssetModel.ResumeAll();
    }

    void OnApplicationPause(bool pause)
    {
        // Downloads are paused while the application is in the background and resumed when it
        // returns.
        if (pause)
            ABAssetModel.PauseAll();
        else
            ABAssetModel.ResumeAll();
    }
	
	// ui button event callback
    void OnBtnClick(GameObject src)
    {
        if (src == TipScreen)
        {
            TypewriterEffectEx particleEffect = TipLabel.gameObject.GetComponent<TypewriterEffectEx>();
            if (particleEffect != null)
                GameObject.Destroy(particleEffect);
            particleEffect = TipLabel.gameObject.AddComponent<TypewriterEffectEx>();
            particleEffect.eventListener = this.gameObject;
            // Each tap on the tip area restarts the typewriter effect with the next tip, wrapping
            // to the first after the last.
            particleEffect.FinalText = this.tipList[this.NextTipIndex()];
        }
    }

    string VerfyTipContents(string tip)
    {
        // Every space becomes a line break, so a multi-word tip prints one word per line.
        tip = tip.Replace(" ", "\n");

        return tip;
    }
    void OnDestroy()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // Delegate equality compares both target and method, so the handlers are cleared only if
        // they are still this instance's, and another page's handlers are left alone.
        if (CommonData.Instance.OnLoadTableFinish == new CommonData.LoadTableCallBack(OnLoadTableFinish))
            CommonData.Instance.OnLoadTableFinish = null;

        if (CommonData.Instance.OnLoadTableError == new CommonData.LoadTableCallBack(OnLoadTableError))
            CommonData.Instance.OnLoadTableError = null;

        widgets = null;
        assetModel = null;
		MRelease.ClearAllObjectPoint(this);
    }
}

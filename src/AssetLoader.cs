/*
 * Schedules GUtAssetBundleLoader downloads and also loads queued Resources paths for ABAssetModel.
 * LoadWWW queues a loader, and each Update moves loaders from the head of the queue into the
 * working list, up to ConcurrentWorker at once, starting each loader's WaitFinish coroutine.
 * LoadFinished and Cancel take loaders out of the lists, Pause puts one back at the head, and
 * PauseAll stops every coroutine and blocks Update until ResumeAll clears the flag. The two
 * AsyncResourceLoad variants fill the cache dictionary they are given, one in per-frame batches of
 * synchronous loads, the other with one asynchronous request per path.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using GLib;

public class AssetLoader : MonoBehaviour
{	//one real machine supported to load files at the same time
	/// <summary>
	/// Number of loaders allowed to run at once; zero or less bypasses the queue and starts each
	/// loader immediately.
	/// </summary>
	public int ConcurrentWorker = 2;

    private List<GUtAssetBundleLoader> m_LoaderList  = new List<GUtAssetBundleLoader>();
    private List<GUtAssetBundleLoader> m_WorkingList = new List<GUtAssetBundleLoader>();

    private bool _Paused;
    public bool Paused
    {
        private set { _Paused = value; }
        get { return _Paused; }
    }


    public void LoadWWW(GUtAssetBundleLoader loader) {
        if (ConcurrentWorker <= 0) {
            StartCoroutine(loader.WaitFinish()); return;
        }

        m_LoaderList.Add(loader);
    }
	
	/// <summary>
	/// Fills free worker slots from the head of the queue. Example: with ConcurrentWorker 2, one
	/// loader working and five queued, one more starts this frame. If the working list already
	/// exceeds ConcurrentWorker, the count is negative and nothing starts.
	/// </summary>
	public void Update () {
		if (m_LoaderList.Count == 0 || _Paused) return;

        int freeWorker = ConcurrentWorker;
        freeWorker -= m_WorkingList.Count;

        while (freeWorker-- > 0) {
            GUtAssetBundleLoader loader = m_LoaderList[0];
            m_LoaderList.RemoveAt(0);
            m_WorkingList.Add(loader);
            StartCoroutine(loader.WaitFinish());
            
            if (m_LoaderList.Count == 0) break;
        }
    }

    public void Cancel(GUtAssetBundleLoader loader)
    {
        m_WorkingList.Remove(loader);
        m_LoaderList.Remove(loader);
    }

    public void LoadFinished(GUtAssetBundleLoader loader)
    {
        m_WorkingList.Remove(loader);
    }

    /// <summary>
    /// Stops every coroutine here, cancels each working loader through a copy of the list and
    /// empties the queue.
    /// </summary>
    public void CancelAll()
    {
        StopAllCoroutines();

        List<GUtAssetBundleLoader> m_BuffList = new List<GUtAssetBundleLoader>(m_WorkingList);
        foreach (GUtAssetBundleLoader loader in m_BuffList) {
            loader.Cancel();
        }

        m_LoaderList.Clear();
    }

    /// <summary>
    /// A paused loader goes back to the head of the queue, so it is restarted before loaders queued
    /// after it.
    /// </summary>
    public void Pause(GUtAssetBundleLoader loader)
    {
        m_WorkingList.Remove(loader);
        
        // add to head
        if (m_LoaderList.Count == 0) {
            m_LoaderList.Add(loader);
        }
        else {
            m_LoaderList.Insert(0, loader);
        }
    }

    /// <summary>
    /// Does nothing when already paused or when nothing is running, so the flag stays false then.
    /// Working loaders are paused through a copy of the list, which keeps the loop valid if those
    /// calls change the working list.
    /// </summary>
    public void PauseAll()
    {
        if (_Paused || m_WorkingList.Count == 0) return;

        StopAllCoroutines();
        
        List<GUtAssetBundleLoader> m_BuffList = new List<GUtAssetBundleLoader>(m_WorkingList);
        foreach (GUtAssetBundleLoader loader in m_BuffList) {
            loader.Pause();
        }

        _Paused = true;
    }

    /// <summary>
    /// Only clears the flag; the next Update then starts queued loaders again.
    /// </summary>
    public void ResumeAll()
    {
        if (!_Paused) return;

        _Paused = false;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        
        foreach (GUtAssetBundleLoader item in m_LoaderList) {
            item.Reset();
        }
        m_LoaderList.Clear();
        m_LoaderList = null;
        
        foreach (GUtAssetBundleLoader item in m_WorkingList) {
            item.Reset();
        }
        m_WorkingList.Clear();
        m_WorkingList = null;
    }


    /// <summary>
    /// Loads the queued paths synchronously in batches of GameSettings.AsyncLoadCount per frame,
    /// after one frame of delay, working on a copy of the list. Example: five paths with a batch of
    /// 2 load 2, 2, then 1 as loadCount is trimmed. Reported indices are positions in the queued
    /// list, and completion always passes 1 before the component destroys its own GameObject.
    /// </summary>
    public IEnumerator AsyncResourceLoad(Dictionary<string, UnityEngine.Object> _CachedAssetMap, List<string> _fileList, ABAssetModel.Listener listener)
    {
        List<string> fileList = new List<string>(_fileList);
        int                loadIndex = 0;
        var                loadCount = GameSettings.AsyncLoadCount;

        yield return null;

        while (loadIndex < fileList.Count)
        {
            if (loadCount + loadIndex > fileList.Count)
                loadCount = fileList.Count - loadIndex;

            for (int i = 0; i < loadCount; i++)
            {
                string assetName = Path.GetFileName(fileList[loadIndex]);
                UnityEngine.Object asset = Resources.Load(fileList[loadIndex]);

                // try streaming asset if not found
                if (asset == null) {
                    UnityEngine.AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(assetName);
                    if (bundle != null) {
                        asset = bundle.Load(assetName);
                        bundle.Unload(false);
                    }
                }

                var path = fileList[loadIndex].Split('/');
                if (Game.GameApp.combineMesh) {
                    if (Game.GameApp.lowEnd || Game.GameApp.lowEndMode > 1) {
                        if (asset != null && path != null && path[0] == "Model" && asset.name != "pcf_005_1a") {
                            GameObject obj = GameObject.Instantiate(asset) as GameObject;
                            obj.name = asset.name;
                            CombineMesh.CombineSkinnedMesh(obj);
                            asset = obj;
                        }
                    }
                }
                if (Game.GameApp.combineMesh && asset != null && path != null && path[0] == "ScenePageData") {
                    CombineMesh.RepairBrokenObj(ref asset);
                }

                // A name already cached keeps its existing entry and reports no error.
                if ( asset != null && !_CachedAssetMap.ContainsKey(assetName)) {
                    _CachedAssetMap.Add(assetName, asset);
                }
                else if (asset == null) {
                    listener.onLoadError(loadIndex, "asset can not load from resource.");
                }
                listener.onLoadProgress(loadIndex, 1f);
                loadIndex++;
            }

            // wait a frame per loadCount
            yield return null;
        }

        listener.onLoadComplete(1);

        fileList.Clear();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Starts one coroutine per path at once, with no batching.
    /// </summary>
    public void AsyncResourceLoad(Dictionary<string, UnityEngine.Object> _CachedAssetMap, List<string> _fileList, ABAssetModel.Listener listener, Action callback)
    {
        for (int i = 0; i < _fileList.Count; i++)
        {
            StartCoroutine(AsyncLoad(_CachedAssetMap, _fileList[i], listener, callback));
        }
    }

    /// <summary>
    /// Uses Resources.LoadAsync with no streaming-assets fallback, reports every file with index 0,
    /// and runs callback once per file whether or not the asset loaded.
    /// </summary>
    private IEnumerator AsyncLoad(Dictionary<string, UnityEngine.Object> _CachedAssetMap, string _file, ABAssetModel.Listener listener, Action callback)
    {
		string assetName = Path.GetFileName(_file);
		ResourceRequest request = Resources.LoadAsync(_file);
		yield return request;

		UnityEngine.Object asset = request.asset;
		string[] path = _file.Split('/');
		if (Game.GameApp.combineMesh) {
			if (Game.GameApp.lowEnd || Game.GameApp.lowEndMode > 1) {
				if (asset != null && path != null && path[0] == "Model" && asset.name != "pcf_005_1a") {
					GameObject obj = GameObject.Instantiate(asset) as GameObject;
					obj.name = asset.name;
					CombineMesh.CombineSkinnedMesh(obj);
					asset = obj;
				}
			}
		}
		if (Game.GameApp.combineMesh && asset != null && path != null && path[0] == "ScenePageData") {
			CombineMesh.RepairBrokenObj(ref asset);
		}

        if ( asset != null && !_CachedAssetMap.ContainsKey(assetName)) {
            _CachedAssetMap.Add(assetName, asset);
        }
        else if (asset == null) {
            listener.onLoadError(0, "asset can not load from resource.");
        }
        listener.onLoadProgress(0, 1f);
        if (callback != null)
            callback();
    }
}

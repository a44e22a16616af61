/*
 * Loads game assets by file name from asset bundles or from Resources, caches the loaded objects
 * per instance and reports each item to a Listener. Initialize fills the static asset-to-bundle
 * and bundle-version maps that every lookup and loader reads. InceptTask deduplicates a request
 * list, answers cache hits at once and sends each miss through _LoadAssetOf. That method shares
 * one in-flight bundle load among all requests for the same bundle, loads from Resources with a
 * streaming-assets fallback, or queues the path for _AsyncLoadResourceOf to hand to an AssetLoader
 * component. One Counter per request decides when onLoadComplete fires, and after a level load
 * Cleanup empties the cache of every live instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using GLib;

public class ABAssetModel
{
	#region Listener
	/// <summary>
	/// Callback set handed to the load methods; the constructor fills each slot with an empty
	/// handler so the load code can invoke every slot without a null check, and assigning null to a
	/// slot afterwards makes that invocation throw.
	/// </summary>
	public class Listener
	{
		public delegate void FnErrorHandler(int index, string error);
		public delegate void FnProgressHandler(int index, float progress);
		public delegate void FnCompleteHandler(int index);

		public FnErrorHandler onLoadError;
		public FnProgressHandler onLoadProgress;
		public FnCompleteHandler onLoadComplete;
		
		public Listener()
		{
			onLoadError    = new FnErrorHandler(_DummyErHandler);
			onLoadProgress = new FnProgressHandler(_DummyPgHandler);
			onLoadComplete = new FnCompleteHandler(_DummyCpHandler);
		}
		
		private void _DummyCpHandler(int index)
		{ }
		
		private void _DummyPgHandler(int index, float progress)
		{ }

		private void _DummyErHandler(int index, string error)
		{ }
	}
	#endregion

	#region Counter
	/// <summary>
	/// Completion counter shared by every item of one request. AddCount reports true once current
	/// reaches total: with total 3 the calls return false, false, true, and any further call also
	/// returns true because the test is &gt;=. With total 0 the first call already returns true.
	/// </summary>
	internal class Counter
	{
		public int total;
		public int current;
		
		public Counter(int n)
		{
			total   = n;
			current = 0;
		}
		
		public bool AddCount()
		{
			return (++current >= total);
		}
	}
	#endregion

	// Meta
	private class Meta
	{
		/// <summary>
		/// A request that arrived while its bundle was already loading: the waiting listener, its
		/// index in that caller's list, that caller's counter and the asset to take from the bundle
		/// once it arrives.
		/// </summary>
		public Listener listener;
		public int index;
		public ABAssetModel.Counter counter;
		public string assetName;
	}
	
    #region property
    /// <summary>
    /// Base location given to every bundle loader as its WorkingDirectory; Initialize does not
    /// change it.
    /// </summary>
    private static string _defaultBaseURL = "file:///Users/devuser/Documents/sample/project/Client/Temp/";
    
    public static string DefaultBaseURL
    {
        set { _defaultBaseURL = value; }
        get { return _defaultBaseURL; }
    }

    // asset map
    private static Dictionary<string, string> _AssetToBundleMap = new Dictionary<string, string>();
    /// <summary>
    /// Maps an asset's bare file name, without folders, to the bundle that holds it; every lookup
    /// strips the folders first, so two assets with the same file name in different folders share
    /// one entry.
    /// </summary>
    public static Dictionary<string, string> AssetToBundleMap
    {
        private set { _AssetToBundleMap = value; }
        get { return _AssetToBundleMap; }
    }
    
    private static bool _Initialized = false;
    public static bool Initialized
    {
        private set { _Initialized = value; }
        get { return _Initialized; }
    }

    private static Dictionary<string, int> _VersionMap = new Dictionary<string, int>();
    /// <summary>
    /// Bundle versions keyed by bundle name. Each bundle named in AssetToBundleMap needs an entry
    /// here, because the loaders read it with the indexer, which throws KeyNotFoundException for a
    /// missing key.
    /// </summary>
    public static Dictionary<string, int> VersionMap
    {
        private set { _VersionMap = value; }
        get { return _VersionMap; }
    }

    private Dictionary<string, UnityEngine.Object> _CachedAssetMap = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Per-instance cache of loaded objects keyed by bare file name; Cleanup, ReleaseAssetMap and
    /// UnloadAsset only remove entries, and Resources.UnloadUnusedAssets can then free whatever
    /// nothing else references.
    /// </summary>
    public Dictionary<string, UnityEngine.Object> CachedAssetMap
    {
        private set { _CachedAssetMap = value; }
        get { return _CachedAssetMap; }
    }

    private static int _DefaultWorkerCount = 2;
    public static int DefaultWorkerCount
    {
        set { _DefaultWorkerCount = value; }
        get { return _DefaultWorkerCount; }
    }

    private int _UserWorkerCount;
    /// <summary>
    /// A positive per-instance value wins; zero or a negative value falls back to the static
    /// default, so setting 0 gives 2 unless DefaultWorkerCount was changed.
    /// </summary>
    public int WorkerCount
    {
        set { _UserWorkerCount = value; }
        get { return ((_UserWorkerCount > 0) ? _UserWorkerCount : _DefaultWorkerCount); }
    }


    // Working asset
    private Dictionary<string, List<Meta>> m_WorkingData = new Dictionary<string, List<Meta>>();

    /// <summary>
    /// Resource paths queued by _LoadAssetOf for asynchronous loading during an InceptTask call;
    /// InceptTask clears it at the start of each call when GameSettings.AsyncLoad is set.
    /// </summary>
    private List<string> _fileList = new List<string>();
    #endregion

    /// <summary>
    /// Registers the instance by weak reference so Cleanup can reach it without keeping it alive.
    /// Only the first construction subscribes: it adds a handler to CDaemon.calledFromMainThread
    /// that, when run, adds Cleanup to CDaemon.onLevelWasLoaded.
    /// </summary>
    public ABAssetModel()
    {
        weakRefs.Add(new WeakReference(this));
        
        if (!CleanupRegistered) {
            CleanupRegistered = true;
            
            CDaemon.calledFromMainThread += delegate() {
                CDaemon.onLevelWasLoaded += Cleanup;
            };
        }
    }

    // need check if this object is still alive
    static private List<WeakReference> weakRefs = new List<WeakReference>();
    static private bool CleanupRegistered = false;
    static private System.Action dvx;
    /// <summary>
    /// Runs after a level load: clears the cache of each instance still alive and drops references
    /// to collected ones. Dead entries are gathered first and removed after the loop because a List
    /// cannot be modified while foreach enumerates it.
    /// </summary>
    static private void Cleanup()
    {
        List<WeakReference> delList = new List<WeakReference>();
        
        foreach (WeakReference wro in weakRefs) {
            if (wro.IsAlive) {
                (wro.Target as ABAssetModel).ReleaseAssetMap();
            }
            else {
                delList.Add(wro);
            }
        }
        
        foreach (WeakReference wro in delList) {
            weakRefs.Remove(wro);
        }
    }
    
    // Global setting after download file_list from Root Server
    static public void Initialize(Dictionary<string, string> assetToBundleMap, Dictionary<string, int> versionMap)
    {
        // Both maps are replaced wholesale by the caller's dictionary references, not copies, so
        // later changes the caller makes to them are seen by every lookup.
        AssetToBundleMap = assetToBundleMap;
        VersionMap       = versionMap;
        
        Initialized = true;
    }
        
    /// <summary>
    /// Loads the bundle of each listed asset and releases it again: a successful bundle is unloaded
    /// with Unload(true), which also destroys objects loaded from it, and _CachedAssetMap is never
    /// touched. One loader is started per asset, even when several assets share a bundle. A null
    /// listener is replaced by a no-op one.
    /// </summary>
    public void StartCaching(List<string> assetList, Listener listener)
    {
        if (listener == null) {
            listener = new Listener();
        }
        string assetName, bundleName;
        // The total counts every name; a name with no bundle has nothing to cache and counts as
        // done at once.
        Counter cnt = new Counter(assetList.Count);
        
        for (int i = 0; i < assetList.Count; i++) {
            assetName = Path.GetFileName(assetList[i]);
            if (_LookupBundleName(assetName, out bundleName)) {
                // UserData carries the full entry and the shared counter into the callback, which
                // reads them back by casting.
                GUtAssetBundleLoader loader = new GUtAssetBundleLoader() {
                    WorkingDirectory = DefaultBaseURL,
                    Version          = VersionMap[bundleName],
                    UserData         = new object[] {assetList[i], cnt},
                    WorkerCount      = WorkerCount,
                    ThreadPriority   = ThreadPriority.High
                };
                loader.Load(
                    bundleName,
                    delegate(GUtFileLoaderBase fileLoader, string error) {
                        GUtAssetBundleLoader loader2 = fileLoader as GUtAssetBundleLoader;
                        object[] data                = loader2.UserData as object[];
                        string key                   = data[0] as string;
                        Counter counter              = data[1] as Counter;
                        
                        // The index is recovered by the entry as given, so a duplicate entry reports
                        // the position of its first occurrence.
                        int index = assetList.IndexOf(key);

                        // error
                        if (!string.IsNullOrEmpty(error))
                        {
                            // A failed item still reports progress 1 and advances the counter
                            // below, so onLoadComplete fires even when some bundles fail.
                            listener.onLoadError(index, error);
                        }
                        else if (loader2.AssetBundle != null)
                        {
                            loader2.AssetBundle.Unload(true);
                        }
                        
                        // progress
                        listener.onLoadProgress(index, 1);
                        
                        // complete
                        if (counter.AddCount())
                        {
                            // onLoadComplete receives the total item count, not an index; with
                            // three names the last item to finish passes 3.
                            listener.onLoadComplete(counter.total);
                        }
                    }
                );
            }
            else if (cnt.AddCount()) {
                listener.onLoadComplete(cnt.total);
            }
        }
    }
    
    // Entry
    // Download Bundles from server or import them from disk.
    public void InceptTask(List<string> fileList, Listener listener, bool asyncLoad = false)
    {
        // The listener must not be null here, unlike in StartCaching; a null list, or one holding
        // only empty strings, completes at once with 0.
        if (fileList == null) {
            listener.onLoadComplete(0);
            return;
        }
        
        // Duplicates and empty strings are dropped, and every index reported to the listener
        // refers to this rebuilt list, whose order HashSet does not promise to match the caller's.
        // Example: ["a", "", "a", "b"] leaves two entries and a counter total of 2.
        HashSet<string> hs = new HashSet<string>(fileList);
        hs.Remove(string.Empty);
        
        fileList = hs.ToList();
        if (fileList.Count == 0) {
            listener.onLoadComplete(0);
            return;
        }
        
        Counter cnt = new Counter(fileList.Count);

        // The async queue is instance state, so entries left from an earlier call are dropped
        // before this call fills it.
        if (GameSettings.AsyncLoad) _fileList.Clear();

        for (int i = 0; i < fileList.Count; i++) {
            string fileName = Path.GetFileName(fileList[i]);
        
            // load from cache
            if (_CachedAssetMap.ContainsKey(fileName)) {
                // Cache hits are keyed by bare file name, so an earlier load of a same-named file
                // from another folder counts as a hit; they report progress and advance the
                // counter without loading anything.
                listener.onLoadProgress(i, 1f);
                if (cnt.AddCount()) {
                    listener.onLoadComplete(cnt.total);
                }
                continue;
            }

            _LoadAssetOf(fileList, i, listener, cnt, asyncLoad);
        }

        // Queued paths are loaded only when both the global setting and this call's flag are set,
        // the same pair of conditions under which _LoadAssetOf queued them.
        if (GameSettings.AsyncLoad && asyncLoad) _AsyncLoadResourceOf(listener, cnt);
    }

    /// <summary>
    /// Resolves one entry of fileList by one of three routes; the bundle and synchronous routes
    /// report to listener with this entry's index and advance counter, while a queued entry leaves
    /// both to _AsyncLoadResourceOf.
    /// </summary>
    private void _LoadAssetOf(List<string> fileList, int index, Listener listener, Counter counter, bool asynLoad)
    {
        // load from asset bundle
        string assetName = System.IO.Path.GetFileName(fileList[index]);
        string bundleName;
        
        if (_LookupBundleName(assetName, out bundleName)) {
            // m_WorkingData holds one list per bundle currently loading in this instance; only the
            // first request for a bundle starts a loader, and later requests for it are parked as
            // Meta entries until the callback below serves them all.
            if (!m_WorkingData.ContainsKey(bundleName)) {
                m_WorkingData[bundleName] = new List<Meta>();
                
                GUtAssetBundleLoader loader = new GUtAssetBundleLoader() {
                    WorkingDirectory = DefaultBaseURL,
                    Version          = VersionMap[bundleName],
                    WorkerCount      = WorkerCount,
                    UserData         = new object[] {assetName, counter}
                };
                loader.Load(
                    bundleName, 
                    delegate(GUtFileLoaderBase fileLoader, string error) {
                        GUtAssetBundleLoader bundleLoader = fileLoader as GUtAssetBundleLoader;
                        object[] data         = bundleLoader.UserData as object[];
                        string key            = data[0] as string;
                        Counter loadCounter   = data[1] as Counter;

                        // This is the requesting entry's index into the caller's list.
                        int keyIndex = index;

                        // error
                        if (!string.IsNullOrEmpty(error)) {
                            // The starting request's listener is told first, then each parked
                            // request with its own index and listener.
                            listener.onLoadError(keyIndex, error);
                            foreach (Meta meta in m_WorkingData[bundleLoader.BundleName]) {
                                meta.listener.onLoadError(meta.index, error);
                            }
                        }
                        // cached
                        else {
                            // An asset whose name equals its bundle's name is taken from
                            // mainAsset; any other name is loaded by name. Example: asset "hero"
                            // in bundle "hero" uses mainAsset, asset "sword" in bundle "weapons"
                            // uses Load("sword").
                            UnityEngine.Object asset = (key == bundleLoader.BundleName) ? bundleLoader.AssetBundle.mainAsset : bundleLoader.AssetBundle.Load(key);
                            // Assignment through the indexer overwrites any entry already cached
                            // under that name instead of throwing.
                            _CachedAssetMap[key] = asset;
                            foreach (Meta meta in m_WorkingData[bundleLoader.BundleName]) {
                                _CachedAssetMap[meta.assetName] = (meta.assetName == bundleLoader.BundleName) ? bundleLoader.AssetBundle.mainAsset : bundleLoader.AssetBundle.Load(meta.assetName);
                            }
                            
                            // unload bundle but reserve the loaded content.
                            bundleLoader.AssetBundle.Unload(false);
                        }
                        
                        // progress
                        listener.onLoadProgress(keyIndex, 1f);
                        foreach (Meta meta in m_WorkingData[bundleLoader.BundleName]) {
                            meta.listener.onLoadProgress(meta.index, 1f);
                        }
                        
                        // complete
                        if (loadCounter.AddCount()) {
                            listener.onLoadComplete(loadCounter.total);
                        }
                        // Each parked request advances its own caller's counter, so requests from
                        // separate InceptTask calls that share a bundle each reach completion.
                        foreach (Meta meta in m_WorkingData[bundleLoader.BundleName]) {
                            if (meta.counter.AddCount()) {
                                meta.listener.onLoadComplete(meta.counter.total);
                            }
                        }

                        // clear buffer
                        m_WorkingData[bundleLoader.BundleName].Clear();
                        // Removing the entry means a later request for this bundle starts a fresh
                        // load rather than waiting on a finished one.
                        m_WorkingData.Remove(bundleLoader.BundleName);
                    }
                );
            }
            else {
                Meta meta = new Meta();
                meta.counter = counter;
                meta.index = index;
                meta.listener = listener;
                meta.assetName = assetName;
                m_WorkingData[bundleName].Add(meta);
            }
        }
        // load from resource
        else if (!GameSettings.AsyncLoad || !asynLoad) {
            // Synchronous route: Resources.Load takes the full entry path, while the
            // streaming-assets fallback and the cache key use only the file name.
            UnityEngine.Object asset = Resources.Load(fileList[index]);
            
            // try streaming asset if not found
            if (asset == null) {
                UnityEngine.AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(assetName);
                if (bundle != null) {
                    asset = bundle.Load(assetName);
                    bundle.Unload(false);
                }
            }

            // With mesh combining on and a low-end setting, an asset whose path begins with the
            // Model folder, other than the two names excluded below, is instantiated, passed to
            // CombineMesh.CombineSkinnedMesh, and that new instance is cached in place of the
            // original asset. Example: "Model/hero01" splits to path[0] == "Model".
            var path = fileList[index].Split('/');
            if (Game.GameApp.combineMesh) {
                if (Game.GameApp.lowEnd || Game.GameApp.lowEndMode > 1) {
                    if (asset != null && path != null && path[0] == "Model" && 
                        asset.name != "pcf_005_1a" && asset.name != "car") {
                        GameObject obj = GameObject.Instantiate(asset) as GameObject;
                        obj.name = asset.name;
                        CombineMesh.CombineSkinnedMesh(obj);
                        asset = obj;
                    }
                }
            }
            // Assets under the ScenePageData folder go through RepairBrokenObj by reference, so
            // the call may replace the object that gets cached.
            if (Game.GameApp.combineMesh && asset != null && path != null && path[0] == "ScenePageData")
            {
                CombineMesh.RepairBrokenObj(ref asset);
            }

            if (asset != null) {
                // Add cannot collide here because InceptTask checked the cache for this name just
                // before calling.
                _CachedAssetMap.Add(assetName, asset);
            }
            else {
                // A missing asset is reported as an error but still counts toward completion
                // below.
                listener.onLoadError(index, "asset can not load from resource.");
            }

            // progress
            listener.onLoadProgress(index, 1f);
            
            // complete
            if (counter.AddCount()) {
                listener.onLoadComplete(counter.total);
            }
        }
        else {
            // Queued entries report nothing and leave the counter untouched until
            // _AsyncLoadResourceOf runs.
            _fileList.Add(fileList[index]);
        }
    }

    /// <summary>
    /// Hands the queued paths to a new AssetLoader on a temporary GameObject. With AsyncType 0 the
    /// coroutine reports completion itself, always passing 1, and destroys its object; otherwise
    /// each file's callback advances counter, and the object is destroyed when the counter
    /// completes.
    /// </summary>
    private void _AsyncLoadResourceOf(Listener listener, Counter counter)
    {
        // If every entry was already served, for example all were cache hits, no loader object is
        // created.
        if (counter.current >= counter.total) return;

        GameObject assetLoaderObj = new GameObject("__AssetLoader__");
        var assetLoader = assetLoaderObj.AddComponent<AssetLoader>();

        if (GameSettings.AsyncType == 0)
        {
            assetLoader.StartCoroutine(assetLoader.AsyncResourceLoad(_CachedAssetMap, _fileList, listener));
        }else
        {
            assetLoader.AsyncResourceLoad(_CachedAssetMap, _fileList, listener, () =>
            {
                if (counter.AddCount())
                {
                    listener.onLoadComplete(counter.total);
                    GameObject.Destroy(assetLoaderObj);
                }
            });
        }
    }

    #region get asset
    
    /*
     * Hazard of Memory Traffic Jam
     * AssetBundle.AssetBundleLoadAssetOperation.GetAsset() may cause memory crash 
     * while Bundle size is large and load the mainAsset with non-resource file
     */
    public UnityEngine.Object GetAsset(string file)
    {
        // Synchronous lookup: cache first, then refusal for bundle-mapped names, then Resources
        // with the streaming-assets fallback; only a found asset is cached, so a miss is retried
        // on every call.
        string fileName = Path.GetFileName(file);
        if (string.IsNullOrEmpty(fileName)) return null;
        
        // load from Cache
        if (_CachedAssetMap.ContainsKey(fileName)) {
            return _CachedAssetMap[fileName];
        }
        
        // report error if it is in AssetBundle
        if (_AssetToBundleMap.ContainsKey(fileName)) {
            Debug.LogError("Asset in AssetBundles can only be used in asynchronized loading: " + file);
            return null;
        }
        
        UnityEngine.Object asset = Resources.Load(file);
        if (asset == null) {
            UnityEngine.AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(fileName);
            if (bundle != null) {
                asset = bundle.Load(fileName);
                bundle.Unload(false);
            }
        }
        if (asset != null) {
            _CachedAssetMap.Add(fileName, asset);
        }
        return asset;
    }
    
    // No cache
    // Get simple object
    public void GetAsset(string fileName, Action<UnityEngine.Object> oal)
    {
        // Without a callback nothing is loaded. Unlike the synchronous overload, results are never
        // written to _CachedAssetMap, and bundle-mapped names get a fresh loader on every call.
        if (oal == null) return;
        
        string assetName = Path.GetFileName(fileName);
        string bundleName;

        if (_LookupBundleName(assetName, out bundleName))
        {
            GUtAssetBundleLoader loader = new GUtAssetBundleLoader() {
                WorkingDirectory = DefaultBaseURL,
                Version          = VersionMap[bundleName],
                UserData         = assetName,
                WorkerCount      = WorkerCount
            };
            loader.Load(
                bundleName,
                delegate(GUtFileLoaderBase fileLoader, string error) {
                    GUtAssetBundleLoader bundleLoader = fileLoader as GUtAssetBundleLoader;
                    string userData       = bundleLoader.UserData as string;
                    
                    if (!string.IsNullOrEmpty(error)) {
                        // On a failed bundle load the callback still runs, with null.
                        oal.Invoke(null); 
                    }
                    else {
                        // if the bundle contain only one asset, secretly load it from mainAsset.
                        UnityEngine.Object asset = userData == bundleLoader.BundleName ? bundleLoader.AssetBundle.mainAsset : bundleLoader.AssetBundle.Load(userData);
                        
                        // !don't cache simple object
                        oal.Invoke(asset);
                        // The bundle is unloaded after the callback returns, with false, so the
                        // object passed to it stays usable.
                        bundleLoader.AssetBundle.Unload(false);
                    }
                }
            );
        }
        else {
            UnityEngine.Object asset = Resources.Load(fileName);
            if (asset == null) {
                UnityEngine.AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(assetName);
                if (bundle != null) {
                    asset = bundle.Load(assetName);
                    bundle.Unload(false);
                }
            }

            oal.Invoke(asset);
        }
    }

    // No cache
    // Get Array
    public void GetAllAssets(string fileName, Action<UnityEngine.Object[]> oal)
    {
        // Returns every object in the bundle that holds the named asset, or everything
        // Resources.LoadAll finds under the path, falling back to the streaming-assets bundle of
        // the file name when that array is empty; nothing is cached.
        if (oal == null) return;
        
        string assetName = Path.GetFileName(fileName);
        string bundleName;

        if (_LookupBundleName(assetName, out bundleName))
        {
            GUtAssetBundleLoader loader = new GUtAssetBundleLoader() {
                WorkingDirectory = DefaultBaseURL,
                Version          = VersionMap[bundleName],
                UserData         = assetName,
                WorkerCount      = WorkerCount
            };
            loader.Load(
                bundleName,
                delegate(GUtFileLoaderBase fileLoader, string error) {
                    GUtAssetBundleLoader bundleLoader = fileLoader as GUtAssetBundleLoader;

                    if (!string.IsNullOrEmpty(error)) {
                        oal.Invoke(null);       
                    }
                    else {
                        // !don't cache simple object
                        oal.Invoke(bundleLoader.AssetBundle.LoadAll());
                        bundleLoader.AssetBundle.Unload(false);
                    }
                }
            );
        }
        else {
            // Resources.LoadAll returns an empty array rather than null when nothing matches.
            UnityEngine.Object[] assets = Resources.LoadAll(fileName);
            if (assets == null || assets.Length == 0) {
                UnityEngine.AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(assetName);
                if (bundle != null) {
                    assets = bundle.LoadAll();
                    bundle.Unload(false);
                }
            }

            oal.Invoke(assets);
        }
    }
    #endregion
    
    // look up bundle objects
    private bool _LookupBundleName(string assetName, out string bundleName)
    {
        // Returns true only for a non-empty bundle name: a null or empty asset name, a name
        // missing from the map (TryGetValue then sets null) or a name mapped to an empty string
        // all yield false.
        if (!string.IsNullOrEmpty(assetName)) {
            _AssetToBundleMap.TryGetValue(assetName, out bundleName);
        }
        else bundleName = string.Empty;
        
        return !string.IsNullOrEmpty(bundleName);
    }
    
    /// <summary>
    /// Returns the last non-empty segment split on either slash kind, skipping trailing separators:
    /// "Data/ui/" gives "ui", "Data\a.png" gives "a.png", a path with no separator is returned
    /// whole, and "/" gives an empty string.
    /// </summary>
    private string GetLastFolderName(string path)
    {
        char[]   separators = { '/', '\\' };
        int      index      = path.LastIndexOfAny(separators);
        string   folderName = string.Empty;
        
        // i.e 1.jpg, root
        if (index == -1) {
            folderName = path;
        }
        else {
            string[] words = path.Split(separators);
            for (int i = words.Length - 1; i >= 0; i--) {
                if (!string.IsNullOrEmpty(words[i])) {
                    folderName = words[i];
                    break;
                }
            }
        }
        
        return folderName;
    }
    
    private bool _RemoveEmptyString(string s)
    {
        // Predicate that is true for null or empty strings.
        return string.IsNullOrEmpty(s);
    }


    #region Asset Loader
    public void StopAssetLoading()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    
    static public void CancelAll()
    {
        // The reference is cleared as well, since Destroy only takes effect later in the frame and
        // the old reference would still point at an object about to be destroyed.
        GameObject.Destroy(GUtAssetBundleLoader.AssistObject);
        GUtAssetBundleLoader.AssistObject = null;
        
        GUtAssetBundleLoader.CancelAll();
    }

    static public void PauseAll()
    {
        GUtAssetBundleLoader.PauseAll();
    }

    static public void ResumeAll()
    {
        GUtAssetBundleLoader.ResumeAll();
    }
    #endregion

    
    #region Unload Asset
    /// <summary>
    /// Removes entries by bare file name, so a path in another folder with the same file name
    /// removes the same entry; names not cached are ignored. Objects leave memory only if
    /// unloadAsset runs Resources.UnloadUnusedAssets and nothing else still references them.
    /// </summary>
    public void UnloadAsset(List<string> files, bool unloadAsset = false)
    {
        foreach (string file in files) {
            string fileName = Path.GetFileName(file);
            if (_CachedAssetMap.ContainsKey(fileName)) {
                _CachedAssetMap.Remove(fileName);
            }
        }
        
        if (unloadAsset) {
            Resources.UnloadUnusedAssets();
        }
    }
    
    public void UnloadAllAsset(bool unloadAsset = false)
    {
        ReleaseAssetMap();
        
        if (unloadAsset) {
            Resources.UnloadUnusedAssets();
        }
    }
    
    public void ReleaseAssetMap()
    {
        _CachedAssetMap.Clear();
    }
    #endregion
    
    /// <summary>
    /// Plain concatenation with no separator added: ("Data/", "a.png") gives "Data/a.png" but
    /// ("Data", "a.png") gives "Dataa.png"; a null or empty file name gives an empty string
    /// whatever the path.
    /// </summary>
    static public string MergePath(string path, string filename)
    {
        if (string.IsNullOrEmpty(filename)) {
            return string.Empty;
        }
        return (path + filename);
    }
}

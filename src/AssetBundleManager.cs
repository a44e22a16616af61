/*
 * Shares one download per bundle name through a static dictionary of WWWUnit wrappers, which let
 * callers attach handlers to run when the download succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 用于管理下载过的AssetBundle
/// </summary>
public class AssetBundleManager : MonoBehaviour 
{
    public class WWWUnit
    {
        public WWW www;

        public WWWUnit(WWW wwwobj)
        {
            www = wwwobj;
        }

        public delegate void OnFinishedDel(WWW wwwobj);
        public delegate void AsyncMethodDel(WWW wwwobj);

        private event OnFinishedDel m_OnFinished;
        private event AsyncMethodDel m_AsyncMethod;
        public void OnFinished()
        {
                if (m_OnFinished != null)
                m_OnFinished(www);
        }
        public void AddFinishedDel(OnFinishedDel del)
        {
		m_OnFinished += del;
	}
	public void ClearFinishedDel()
	{
		m_OnFinished = null;
	}
	public void RunAsyncMethod()
	{
		if(m_AsyncMethod!=null)
		m_AsyncMethod(www);
		m_AsyncMethod=null;
	}

        /// <summary>
        /// Runs the handler at once if the download is already done; otherwise it waits for
        /// RunAsyncMethod, which invokes the pending handlers once and then drops them.
        /// </summary>
        public void AsyncMethod(AsyncMethodDel del)
        {
		m_AsyncMethod+=del;
		if(www.isDone)
		{
			RunAsyncMethod();
		}
        }
    }

    /// <summary>
    /// Entries are added by the download coroutine and removed only on error, so a failed bundle
    /// can be requested again while a successful one is reused.
    /// </summary>
    public static Dictionary<string, WWWUnit> WWWDictionary = new Dictionary<string, WWWUnit>();

    private static AssetBundleManager _m_instance;
    public static AssetBundleManager Instance
    {
        get { return _m_instance; }
    }

    public static Dictionary<string, int> VersionTable = new Dictionary<string, int>();

    public static string ServerPath = string.Empty;

    /// <summary>
    /// The lookup right after StartCoroutine finds the entry because the coroutine runs
    /// synchronously up to its first yield, which comes after the Add.
    /// </summary>
    public WWWUnit GetAssetBundle(string bundleName, string URL)
    {
        if(!WWWDictionary.ContainsKey(bundleName))
        {
            StartCoroutine(_DownLoadAssetBundle(bundleName, URL));
        }
            return WWWDictionary[bundleName];
        
    }

    IEnumerator _DownLoadAssetBundle(string bundleName, string URL)
    {
        // The address is URL + bundleName + ".unity3d", and the cache version passed is fixed at 1
        // rather than read from VersionTable.
        WWWDictionary.Add(bundleName, new WWWUnit(WWW.LoadFromCacheOrDownload(URL + bundleName + ".unity3d", 1)));
		yield return WWWDictionary[bundleName].www;
        if(WWWDictionary[bundleName].www.error !=null)
        {
            // On error the handlers are neither run nor cleared; the unit is only dropped from the
            // dictionary.
            OnDownLoadError(bundleName);
        }
        else
        {
            WWWDictionary[bundleName].OnFinished();
		    WWWDictionary[bundleName].RunAsyncMethod();
        }
    }

    void Awake()
    {
        _m_instance = this;
    }
    
    void OnDownLoadError(string bundleName)
    {
        WWWDictionary.Remove(bundleName);
    }

    void Start()
    {
    }
}

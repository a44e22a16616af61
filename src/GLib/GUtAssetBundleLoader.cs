using System;
using System.Collections;
using UnityEngine;

namespace GLib
{
    /// <summary>
    /// 资源包加载器
    /// 
    /// Downloads one asset bundle (WorkingDirectory + bundle name, cached by Version). Load queues
    /// the loader on the AssetLoader of the shared AssistObject, which runs at most WorkerCount
    /// downloads at a time as coroutines (WaitFinish); when one ends, the callback gets the loader,
    /// whose AssetBundle then holds the bundle, and the error text or null.
    /// </summary>
    public class GUtAssetBundleLoader : GUtFileLoaderBase
    {
        // 承载下载协程的对象
        public static GameObject AssistObject;

        public int Version { get; set; }

        // 同时下载数, 0 时用 AssetLoader 的设置
        public int WorkerCount { get; set; }

        // Kept with the loader; the engine's downloads here take no priority.
        public UnityEngine.ThreadPriority ThreadPriority { get; set; }

        public string BundleName { get; private set; }

        public AssetBundle AssetBundle { get; private set; }

        private WWW m_WWW;

        public GUtAssetBundleLoader()
        {
            ThreadPriority = UnityEngine.ThreadPriority.Normal;
        }

        public void Load(string bundleName, FnLoaded onLoaded)
        {
            BundleName = bundleName;
            AssetBundle = null;
            m_OnLoaded = onLoaded;

            AssetLoader worker = _Worker(true);
            if (WorkerCount > 0)
            {
                worker.ConcurrentWorker = WorkerCount;
            }

            worker.LoadWWW(this);
        }

        /// <summary>
        /// The download itself, run as a coroutine by the AssetLoader.
        /// </summary>
        public IEnumerator WaitFinish()
        {
            string sUrl = _MakeUrl(BundleName);
            m_WWW = WWW.LoadFromCacheOrDownload(sUrl, Version);

            while (!m_WWW.isDone)
            {
                yield return null;
            }

            string sError = m_WWW.error;
            if (string.IsNullOrEmpty(sError))
            {
                AssetBundle = m_WWW.assetBundle;
                if (AssetBundle == null)
                {
                    sError = "No asset bundle in " + sUrl;
                }
            }

            _DisposeWWW();

            AssetLoader worker = _Worker(false);
            if (worker != null)
            {
                worker.LoadFinished(this);
            }

            if (m_OnLoaded != null)
            {
                m_OnLoaded(this, sError);
            }
        }

        // 取消, 不再回调
        public void Cancel()
        {
            AssetLoader worker = _Worker(false);
            if (worker != null)
            {
                worker.Cancel(this);
            }

            _DisposeWWW();
        }

        // 暂停, 回到队列最前, 恢复后重新下载
        public void Pause()
        {
            AssetLoader worker = _Worker(false);
            if (worker != null)
            {
                worker.Pause(this);
            }

            _DisposeWWW();
        }

        public void Reset()
        {
            _DisposeWWW();
            AssetBundle = null;
        }

        public static void CancelAll()
        {
            AssetLoader worker = _Worker(false);
            if (worker != null)
            {
                worker.CancelAll();
            }
        }

        public static void PauseAll()
        {
            AssetLoader worker = _Worker(false);
            if (worker != null)
            {
                worker.PauseAll();
            }
        }

        public static void ResumeAll()
        {
            AssetLoader worker = _Worker(false);
            if (worker != null)
            {
                worker.ResumeAll();
            }
        }

        private void _DisposeWWW()
        {
            if (m_WWW != null)
            {
                m_WWW.Dispose();
                m_WWW = null;
            }
        }

        private static AssetLoader _Worker(bool bCreate)
        {
            if (AssistObject == null)
            {
                if (!bCreate)
                {
                    return null;
                }

                AssistObject = new GameObject("GUtAssetBundleLoader");
                UnityEngine.Object.DontDestroyOnLoad(AssistObject);
            }

            AssetLoader worker = AssistObject.GetComponent<AssetLoader>();
            if (worker == null && bCreate)
            {
                worker = AssistObject.AddComponent<AssetLoader>();
            }

            return worker;
        }
    }
}

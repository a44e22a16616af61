using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Downloads a bundle and loads AssetName from it as a GameObject. When InstanceAtStart is set, it
/// spawns the asset as a child. Calls made before loading finishes are held until then.
/// </summary>
public class ProxyObject : MonoBehaviour {
	
	/// <summary>
	/// Asset路徑
	/// </summary>
	public string AssetPath = "http://203.0.113.123/assetbundles/";
	/// <summary>
	/// AssetBundle名稱
	/// </summary>
	public string AssetBundleName = string.Empty;
	/// <summary>
	/// 要生出來的資源名稱
	/// </summary>
	public string AssetName = string.Empty;
	
	/// <summary>
	/// 要一開始就生出來嗎?
	/// </summary>
	public bool InstanceAtStart = true;
	
	public Object[] AssetBundleList;
	
	private GameObject _m_InstanceObj;
	
	public delegate void AsyncMethodDel(GameObject obj);
	
	private event AsyncMethodDel m_AsyncMethod;
	
	private AssetBundleRequest m_AssetBundleRequest;
	
	private bool m_BundleRequested = false;
	
	private class message
	{
		string _methodName;
		object _value;
		
		public message(string methodName,object Value)
		{
			_methodName = methodName;
			_value = Value;
		}
		
		public string MethodName
		{
			get{return _methodName;}
		}
		public object Value
		{
			get{return _value;}
		}
	}
	
	private Queue<message> _m_messageQueue = new Queue<message>();
	
	private void _RunAsyncMethod()
	{
		if(m_AsyncMethod != null && _m_InstanceObj != null)
		{
			// The delegates receive the spawned instance. With
			// InstanceAtStart false no instance exists, so they are dropped without running.
			m_AsyncMethod (_m_InstanceObj);//如果物件被Destroy掉的話，就不執行了
		}
		m_AsyncMethod = null;
	}
	
	private void _RunAsyncMethodInQueue()
	{
		while(_m_messageQueue.Count > 0)
		{
			message msg = _m_messageQueue.Dequeue();
			// Queued messages go out in the order they were added, to the spawned instance when
			// one exists, otherwise to this proxy's own components.
			(_m_InstanceObj != null ? _m_InstanceObj : gameObject).SendMessage(msg.MethodName,msg.Value);
		}
	}
	
	private string GetURL()
	{
		//如果設定為本機執行的話，就不會使用ServerPath
		if(AssetBundleManager.ServerPath == string.Empty) 
		{
			return AssetPath + AssetBundleName;
		} 
		else
		{
			// When ServerPath is set, it is prefixed to AssetPath and AssetBundleName.
			return AssetBundleManager.ServerPath + AssetPath + AssetBundleName;
		}
	}
	/// <summary>
	/// 非同步方式執行，丟Delegate進來。執行時會傳資源本身進來
	/// </summary>
	/// <param name="del">Del.</param>
	public void AsyncMethod(AsyncMethodDel del)
	{
		// Runs at once if loading has finished; otherwise it waits for OnLoadFinished.
		m_AsyncMethod += del;
		if(m_AssetBundleRequest != null && m_AssetBundleRequest.isDone)
		{
			_RunAsyncMethod();
		}
	}
	
	/// <summary>
	/// 執行資源裡的Method
	/// </summary>
	/// <param name="methodName">Method name.</param>
	/// <param name="Value">Value.</param>
	public void AsyncMethod(string methodName,object Value)
	{
		if(m_AssetBundleRequest != null && m_AssetBundleRequest.isDone)//已經下載好
		{
			(_m_InstanceObj != null ? _m_InstanceObj : gameObject).SendMessage(methodName,Value);
		}
		else//還在下載中 or 下載還沒開始
		{
			_m_messageQueue.Enqueue(new message(methodName,Value));
		}
	}
	
	/// <summary>
	/// 取得Asset
	/// </summary>
	/// <returns>The asset.</returns>
	public GameObject Asset()
	{
		if(m_AssetBundleRequest == null)
		{
			// The first call starts the download and returns null. Later calls return null until
			// loading is done, then return the instance, which is null if InstanceAtStart is
			// false.
			if(!m_BundleRequested)
			{
				m_BundleRequested = true;
				AssetBundleManager.Instance.GetAssetBundle(AssetBundleName,GetURL()).AsyncMethod(LoadAsync);
			}
			return null;
		}
		else
		{
			if(!m_AssetBundleRequest.isDone)
				return null;
		}
		return _m_InstanceObj;
	}

	private void LoadAsync(WWW wwwobj)
	{
		if(AssetName==string.Empty)//當AssetName 沒有被指定的話，預設為AssetBundle名稱
		{
			AssetName =  AssetBundleName;
		}
		
		m_AssetBundleRequest = wwwobj.assetBundle.LoadAsync(AssetName,typeof(GameObject));//非同步方式把AssetBundle裡的物件載入
		StartCoroutine(OnLoadFinished());//執行載入
	}
	
	IEnumerator OnLoadFinished()
	{
		while(!m_AssetBundleRequest.isDone)//等待資源載入完成
		{
			yield return null;
		}
		//InstanceAtStart = true代表需要即刻產生實體
		if(InstanceAtStart)
		{
			_m_InstanceObj = Object.Instantiate(m_AssetBundleRequest.asset) as GameObject;//產生實體
			_m_InstanceObj.transform.parent = gameObject.transform;//調整實體的parent
		}
		_RunAsyncMethod();
		// Delegates always run before the queued messages.
		_RunAsyncMethodInQueue();
	}
	
	void Start () 
	{
		if(AssetBundleName == string.Empty)
		{
			AssetBundleName = gameObject.name;
		}
		
		if(InstanceAtStart)
		{
			Asset();
		}
	}
	
	void Update () {
	
	}
}

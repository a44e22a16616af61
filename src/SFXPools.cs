/*
 * Keeps a pool of effect instances for each asset name. The singleton is created on first access.
 * GetSFX takes the first inactive instance for a name and restarts it; if there is none, it
 * creates a new one while the pool holds fewer than limit instances, loading the asset through the
 * main controller's AssetModelObj. Each instance gets a PoolUnit that deactivates it after its
 * remaining time, which returns it to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXPools : MonoBehaviour {

	private Dictionary<string, List<GameObject>>	_SFXPools = new Dictionary<string, List<GameObject>>();
	private static SFXPools 	_pInstance;
	private TELRIRELMainController	m_pMainController;
	/// <summary>
	/// Most instances kept per effect name. It drops to 5 in low-end modes, a choice made once when
	/// the singleton is created.
	/// </summary>
	private static int limit = 10;
	
	public static SFXPools Instance
	{
		get
		{
			if( _pInstance == null )
			{
				GameObject pObj = new GameObject("SFXPools");
				_pInstance = pObj.AddComponent<SFXPools>();
				if (Game.GameApp.lowEnd || Game.GameApp.lowEndMode > 1)
					limit = 5;
			}
			return _pInstance;
		}
	}

	void OnDestroy()
	{
		_SFXPools.Clear();
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Gets the SFX.
	/// </summary>
	/// <returns>The SFX.</returns>
	/// <param name='name'>Name.</param>
	/// <param name='fRemainTime'>Remain time.</param>
	public GameObject GetSFX(string name, float fRemainTime = 1.0f)
	{
		//取ABFmaincontroller,為了加載Sfx
		if( m_pMainController == null )
		{
			GameObject pObj = GameObject.FindGameObjectWithTag("main_control");
			if(pObj)
			{
				m_pMainController = pObj.GetComponent<TELRIRELMainController>();
			}
		}
		
		
		// Without the main controller or its asset object nothing can load, and null is returned.
		if (m_pMainController != null && m_pMainController.AssetModelObj != null)
		{
			if (_SFXPools.ContainsKey(name))
			{
				foreach( GameObject obj in _SFXPools[name] )
				{
					if(!obj.activeSelf)
					{
						PoolUnit pPoolObj = obj.GetComponent<PoolUnit>();
						if (pPoolObj != null)
						{
							// Reused objects get a new lifetime and restart their particles before
							// they are reactivated.
							pPoolObj._Time = fRemainTime;
							pPoolObj.Play();
						}
						obj.SetActive(true);
						return obj;
					}
				}

				//Limit
				if(_SFXPools[name].Count < limit)
				{
					//因為_SFXPools已經有一個name
					Object pRes = m_pMainController.AssetModelObj.GetAsset(name);
					if(pRes)
					{
						GameObject obj = Object.Instantiate(pRes) as GameObject;
						PoolUnit pPoolObj = obj.AddComponent<PoolUnit>();
						if (pPoolObj != null)
						{
							pPoolObj._Time = fRemainTime;
							pPoolObj.Play();
						}
						_SFXPools[name].Add(obj);
						return obj;
					}
				}
			}
			else
			{
				Object pRes = m_pMainController.AssetModelObj.GetAsset(name);
				//如果特效緩衝池裡面沒有這名字 ＝> add 
				if(pRes)
				{
					List<GameObject> pList = new List<GameObject>();
					GameObject obj = Object.Instantiate(pRes) as GameObject;
					PoolUnit pPoolObj = obj.AddComponent<PoolUnit>();
					if (pPoolObj != null)
					{
						pPoolObj._Time = fRemainTime;
						pPoolObj.Play();
					}
					pList.Add(obj);
					_SFXPools.Add(name, pList);
					return obj;
				}
			}
		}
		
		return null;
	}
}

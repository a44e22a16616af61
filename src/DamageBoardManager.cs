/*
 * Pools and hands out floating damage and defence boards under the HUD_Screen object, and in PvP
 * mirrors locally created damage boards to other peers. A board moves from a free pool into the
 * in-use list when it is created. When its one-second timer fires, it goes back to the pool its
 * controller names. Normal and miss boards are kept in separate pools, matching their two prefabs.
 * When no pooled board fits and more than 30 are in use, the oldest in-use board is taken over
 * instead of a new one being made.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageBoardManager : MonoBehaviour {
    private static DamageBoardManager _pInstance;
    public static Camera pUICamera;
    public static Transform pHUDScreen;
    public float fOffSet = 70f;

    List<DamageBoardController> _DBUse = new List<DamageBoardController>();
    List<DamageBoardController> _DBPool = new List<DamageBoardController>();
    List<DamageBoardController> _MissPool = new List<DamageBoardController>();

    public static bool Hide = false;

    void Awake() 
    {
        // The handler is registered only if a PvP controller exists when this object wakes. An
        // incoming message whose first JSON element names CDamageInfo is rebuilt and shown at its
        // sent position, with this manager's own transform as the target.
        if(PvpController.Instance)
        {
            PvpController.Instance.remoteMessageHandler += (json, networkMessageInfo) =>
            {
                var className = CJsonValue.Parse(json).Get<string>(0);
                if(className == "CDamageInfo")
                {
                    var result = CDamageInfo.JsonLoad(json);
                    transform.position = result.targetPosition;
                    CreateDamageBoard(result, transform);
                }
            };
        }
    }

    public static DamageBoardManager Instance
    {
        get
        {
            // Created lazily on first access; the UI camera and HUD_Screen are looked up once here
            // and must exist at that moment.
            if(_pInstance == null)
            {
                GameObject newObj = new GameObject("DamageBoardManager");
                _pInstance = newObj.AddComponent<DamageBoardManager>();

                pUICamera = GameObject.FindGameObjectWithTag("UICamera").camera;
                pHUDScreen = GameObject.Find("HUD_Screen").transform;
            }
            return _pInstance;
        }
    }

    public void PreloadDamageBoard(int count)
    {
        // Fills the normal pool up to count rather than by count: with 5 pooled and count 20, 15
        // boards are made. Miss boards are not preloaded, and a failed load just leaves the pool
        // short.
        for(int i=_DBPool.Count; i<count; i++)
        {
            GameObject newObj = Instantiate(Resources.Load("UILocal/SFX/damage_board")) as GameObject;
            if(newObj)
            {
                DamageBoardController newDBControlle = newObj.GetComponent<DamageBoardController>();
                newObj.transform.parent = pHUDScreen;
                newObj.transform.localScale = Vector3.one;
                newObj.SetActive(false);
                
                _DBPool.Add(newDBControlle);
            }
        }
    }
    public void CreateDamageBoard(CDamageInfo damageInfo, Transform target)
    {
        if (Hide)
            return;

        // Zero damage and the NONE level show nothing and are not sent to peers.
        if (damageInfo.m_DamageLevel == CDamageInfo.DamageLevel.NONE || damageInfo.m_iValue == 0)
        {
            return;
        }

        // A locally made board is broadcast and keeps its level. RealTimeDamageLevel, when set,
        // replaces the level only for boards from the network, or for any board when there is no
        // PvP.
        if(PvpController.Instance && !damageInfo.fromNetwork)
        {
            PvpController.Instance.SendRemoteMessage(damageInfo.JsonDump(), RPCMode.Others);
        }
        else if(damageInfo.RealTimeDamageLevel != CDamageInfo.DamageLevel.NONE)
        {
            damageInfo.m_DamageLevel = damageInfo.RealTimeDamageLevel;
        }

        

        DamageBoardController newDBController = null;
        if(_DBPool.Count > 0  && damageInfo.m_iValue >= 0)
        {
            newDBController = _DBPool[0];
            _DBPool.RemoveAt(0);
        }
        else if(_MissPool.Count > 0  && damageInfo.m_iValue < 0)
        {
            newDBController = _MissPool[0];
            _MissPool.RemoveAt(0);
        }
        else if(_DBUse.Count > 30)
        {
            // With 31 or more boards in use and no free one, the oldest is reused; CancelInvoke
            // stops its pending recycle so it is not returned to a pool while it is shown again.
            newDBController = _DBUse[0];
            newDBController.CancelInvoke();
            _DBUse.RemoveAt(0);
        }
        else
        {
            GameObject newObj = Instantiate(Resources.Load(string.Format("UILocal/SFX/{0}", (damageInfo.m_iValue >= 0)?"damage_board":"damage_board_miss"))) as GameObject;
            if(newObj)
            {
                newDBController = newObj.GetComponent<DamageBoardController>();
                newObj.transform.parent = pHUDScreen;
                newObj.transform.localScale = Vector3.one;
            }
        }

        if(newDBController == null)
            return;

        newDBController.CreateDamageBoard(damageInfo, target);
        // Freshly instantiated boards skip the pools and first enter one when their timer recycles
        // them.
        _DBUse.Add(newDBController);
    }

    public void CreateDefenceBoard(CHurtInfo.DefenceState defenceState, Transform target)
    {
        if (Hide)
            return;

        if (defenceState == CHurtInfo.DefenceState.NONE)
        {
            return;
        }

        DamageBoardController newDBController = null;
        if(_MissPool.Count > 0)
        {
            newDBController = _MissPool[0];
            _MissPool.RemoveAt(0);
        }
        else if(_DBUse.Count > 30)
        {
            newDBController = _DBUse[0];
            newDBController.CancelInvoke();
            _DBUse.RemoveAt(0);
        }
        else
        {
            GameObject newObj = Instantiate(Resources.Load("UILocal/SFX/damage_board_miss")) as GameObject;
            if(newObj)
            {
                newDBController = newObj.GetComponent<DamageBoardController>();
                newObj.transform.parent = pHUDScreen;
                newObj.transform.localScale = Vector3.one;
            }
        }

        if(newDBController == null)
            return;

        newDBController.CreateDefenceBoard(defenceState, target);
        _DBUse.Add(newDBController);
    }

    public void RecycleDamageBoard(DamageBoardController dbContorller)
    {
        _DBPool.Add(dbContorller);
        _DBUse.Remove(dbContorller);
        dbContorller.gameObject.SetActive(false);
    }

    public void RecycleMissDamageBoard(DamageBoardController dbContorller)
    {
        _MissPool.Add(dbContorller);
        _DBUse.Remove(dbContorller);
        dbContorller.gameObject.SetActive(false);
    }
}

/*
 * Turns rows of a talk-show table into read-only entries, and shows a short-lived speech bubble
 * that follows a world object on the HUD. TalkShowDialog.Create checks the per-language setting,
 * instantiates the bubble prefab under the HUD_Screen object, and hands text, target and lifetime
 * to Init. Init fills the label, scales the vertical offset and schedules destruction. Each frame
 * a coroutine then waits for the end of the frame and moves the bubble above the target,
 * destroying it once the target or the UI camera is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TalkShowEntry
{
    /// <summary>
    /// Columns are read strictly in order: id, type, sound, chance, monID, uicontent. The
    /// pre-increment starts the index at 0, and any non-numeric cell in an int column makes
    /// int.Parse throw.
    /// </summary>
    public TalkShowEntry(string[] val)
    {
        Assert.Test(val.Length >= 6, "TalkShow table error");
        int id = -1;
        this.id = int.Parse(val[++id]);
        this.type = (TalkShow.Type)int.Parse(val[++id]);
        this.sound = val[++id];
        this.chance = int.Parse(val[++id]);
        this.monID = int.Parse(val[++id]);
        this.uicontent = int.Parse(val[++id]);
    }

    public int id
    {
        get;
        private set;
    }
    public TalkShow.Type type
    {
        get;
        private set;
    }
    public string sound
    {
        get;
        private set;
    }
    public int chance
    {
        get;
        private set;
    }
    public int monID
    {
        get;
        private set;
    }
    public int uicontent
    {
        get;
        private set;
    }

    // for debug
    public override string ToString()
    {
        // The debug JSON covers only the first four fields; monID and uicontent are left out.
        return MiniJSON.Json.Serialize(new Dictionary<string, object>() {
            { "id", id },
            { "type", type },
            { "sound", sound },
            { "chance", chance },
        });
    }
}





public class TalkShowDialog : MonoBehaviour {

    public UILabel contentLabel;
    public float fOffset = 0.41f;
    Camera _pUICamera;
    Transform _pTarget;

	// Use this for initialization
	void Start () 
    {
        _pUICamera = GameObject.FindGameObjectWithTag("UICamera").camera;
	}

    public static void Create(string text, Transform target, float time)
    {
        if (string.IsNullOrEmpty(text)) return;
        // A language whose setting is 0 gets no bubble at all; any language other than these three
        // passes through unchecked.
        if (CommonData.lang == CommonData.Lang.TW && GameSettings.Instance.TalkShowDialog("TW") == 0) return;
        if (CommonData.lang == CommonData.Lang.CN && GameSettings.Instance.TalkShowDialog("CN") == 0) return;
        if (CommonData.lang == CommonData.Lang.EN && GameSettings.Instance.TalkShowDialog("EN") == 0) return;
        
        Object res = Resources.Load("UILocal/HUD/HUD_dialog");
        GameObject goHUDScreen = GameObject.Find("HUD_Screen");
        if (res == null || goHUDScreen == null) return;
        
        GameObject go = Instantiate(res) as GameObject;
        TalkShowDialog instance = go.GetComponent<TalkShowDialog>();
        if (instance != null)
            instance.Init(text, target,time);
        instance.transform.parent = goHUDScreen.transform;
        instance.transform.localScale = Vector3.one;
    }
    //新会话创建时的初始化
    public void Init(string text, Transform target, float time)
    {
        _pTarget = target;
        //攻击气泡缺少预制或目标
        if (contentLabel == null || _pTarget == null)
        {
            //这根本就不存在
            Destroy(gameObject);
            return;
        }
        contentLabel.text = text;

        // The offset is in world units and grows with the target's root scale: for a root y-scale
        // of 2 the bubble sits 0.41 × 2 = 0.82 above the target's pivot.
        fOffset *= _pTarget.root.localScale.y;
        //会话时间结束删除这个气泡死啦死啦的
        Destroy(gameObject, time);
    }
	
	void Update () 
    {
        StartCoroutine(UpdateOnFrameEnd());
	}

    /// <summary>
    /// 可用于NGUI输入等相关需要固定帧位置的
    /// </summary>
    /// <returns></returns>
    IEnumerator UpdateOnFrameEnd()
    {
        // Waiting for the end of the frame places the bubble after the target has moved this
        // frame, so it doesn't lag one frame behind.
        yield return new WaitForEndOfFrame();

        //角色不见啦，相机也不见啦，气泡这么大的电灯泡就别再亮啦
        if (_pTarget == null || _pTarget.gameObject.activeSelf == false || _pUICamera == null)
        {
            //别特么亮啦，别亮啦 - -
            Destroy(gameObject);
            yield break;
        }
        // Projects the point above the target through the main camera to screen space, then back
        // into the UI camera's world space; z is flattened so the bubble stays on the HUD plane.
        Vector3 pos = _pUICamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(_pTarget.position + new Vector3(0, fOffset, 0)));
        pos.z = 0;
        transform.position = pos;
    }

    void UpdatePosition()
    {
        //角色不见啦，相机也不见啦，气泡这么大的电灯泡就别再亮啦
        if (_pTarget == null || _pTarget.gameObject.activeSelf == false || _pUICamera == null)
        {
            //别特么亮啦，别亮啦 - -
            Destroy(gameObject);
            return;
        }
        Vector3 pos = _pUICamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(_pTarget.position + new Vector3(0, fOffset, 0)));
        pos.z = 0;
        transform.position = pos;
    }
}

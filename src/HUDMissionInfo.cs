/*
 * Shows queued mission notices and drop messages on the HUD. ShowMission routes each message by
 * type: type 0 goes to an ordered priority list, type 1 to the drop list, and type 2 to a queue
 * that keeps only the latest entry, unless an immediate show is requested. Whenever the notice is
 * hidden, Update shows the next priority notice, or else the next type 2 one. It counts down the
 * display time and hides the notice when it runs out. Drop messages fade in through DropInfo's
 * panel and are hidden by a delayed Invoke of HideDropInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class HUDMissionInfo : MonoBehaviour {
	
	public string 		_LabelMissionInfo = "PanelMissionInfo";
	
	private UIPanel 	_pPanel;
	private UILabel 	_labMissionInfo;
	private UILabel 	_labDropInfo;
	private GameObject 	_goMissionInfo;
	public GameObject	DropInfo;
	private UIPanel 	_DropPanel;
	private UILabel 	_DropLabel;
	private bool 		_bShow = false;
	
	/// <summary>
	/// Seconds left for the visible notice; _ShowMission sets it, and Update counts it down only
	/// while the notice is visible.
	/// </summary>
	float		 		_fWaitSeconds = 2;
	
	/// <summary>
	/// Set when a queued type 0 notice is shown and cleared when a notice times out; while it is
	/// set, an immediate type 2 message can't replace a visible notice.
	/// </summary>
	bool bDontReplace = true;
	private class MsgTask
	{
		public string m_sMsg = string.Empty;
		public float m_fRemainTime = 0;

		public MsgTask(string sMsg, float fRemainTime)
		{
			m_sMsg = sMsg;
			m_fRemainTime = fRemainTime;
		}
	}
	
	List<MsgTask>	m_liMsgs			= new List<MsgTask>();
	List<MsgTask>	m_liMissionMsgs		= new List<MsgTask>();
	Queue<MsgTask>	m_qNotImportantMissionMsgs	= new Queue<MsgTask>();
	
	// Use this for initialization
	void Start () 
    {
        _goMissionInfo = CGameObjectUtil.FindObjectWithName(transform, _LabelMissionInfo);
        _pPanel = gameObject.GetComponent<UIPanel>();
        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelMissionInfo, typeof(UILabel), ref _labMissionInfo, true);
        // All children start inactive, so _goMissionInfo.activeSelf reads false until the first
        // notice is shown.
        CGameObjectUtil.ActiveOnChild(this.gameObject, false);
		if(DropInfo != null)
		{
			_DropPanel = DropInfo.GetComponent<UIPanel>();
			// The drop panel starts transparent; Update fades it in once _bShow is set.
			_DropPanel.alpha = 0.0f;
			Transform trans;
			trans = DropInfo.transform.FindChild("DropInfo_Label");
			if (trans != null)
				_DropLabel = trans.GetComponent<UILabel>();
		}
	}

    void OnDestroy()
    {
        _pPanel = null;
        _labMissionInfo = null;
        _goMissionInfo = null;
        
        m_liMsgs.Clear();
        m_liMissionMsgs.Clear();
        m_qNotImportantMissionMsgs.Clear();

        CancelInvoke();

        MRelease.ClearAllObjectPoint(this);
    }

    // Update is called once per frame
    void Update()
    { 
        // Priority notices go first; a type 2 message shows only when no priority one is waiting,
        // and at most one notice starts per frame.
        if (_goMissionInfo.activeSelf == false && m_liMissionMsgs.Count > 0)
        {
            _ShowMission(m_liMissionMsgs[0].m_sMsg, m_liMissionMsgs[0].m_fRemainTime);
            m_liMissionMsgs.RemoveAt(0);
            bDontReplace = true;
        }
        else if (_goMissionInfo.activeSelf == false && m_qNotImportantMissionMsgs.Count > 0)
        {
            MsgTask task = m_qNotImportantMissionMsgs.Dequeue();
            _ShowMission(task.m_sMsg, task.m_fRemainTime); 
        }


        if (_goMissionInfo.activeSelf)
        {
            // The timer runs only while the notice is visible; the drop queue below is serviced
            // every frame.
            _fWaitSeconds -= Time.deltaTime;

            if (_fWaitSeconds < 0)
            {
                HideMission();
                bDontReplace = false;
            }
        }
            

        // Drop messages run on their own track; the next one starts once HideDropInfo has cleared
        // _bShow.
        if (_bShow == false && m_liMsgs.Count > 0)
        {
            _ShowDrop(m_liMsgs[0].m_sMsg, m_liMsgs[0].m_fRemainTime, false);
            m_liMsgs.RemoveAt(0);
        }

		if(_bShow == true)
		{
			// Alpha rises 2.5 per second, so it goes from 0 to full in 0.4 seconds.
			if(_DropPanel != null)
				_DropPanel.alpha += Time.deltaTime * 2.5f;
		}
    }
	
	public void ShowMission(string sMissin, float fTime, int iType, bool bFront, bool bNow, bool bClear)
	{		
		// A message equal to the translated string with id 0 just hides the current notice.
		if(sMissin == CommonData.Instance.TranslatedString(0))
		{
			HideMission();
			return;
		}
			
		if (iType == 0)
        {
            if (bClear)
            {
                m_qNotImportantMissionMsgs.Clear();
                m_liMissionMsgs.Clear();
            }
            
            if (bNow)
            {
                _ShowMission(sMissin, fTime);
            }
            else 
            {
                if (bFront)
                {
                    // 插到前面
                    m_liMissionMsgs.Insert(0, new MsgTask(sMissin, fTime));
                }
                else
                {
                    // 插到後面
                    m_liMissionMsgs.Add(new MsgTask(sMissin, fTime));
                }
            }
        }
		else if (iType == 1)
		{
            if (bNow)
            {
                // An immediate type 1 message goes to the notice, not the drop label.
                _ShowMission(sMissin, fTime);
            }
            else
            {
                if (bFront)
                {
                    // 插到前面
                    m_liMsgs.Insert(0, new MsgTask(sMissin, fTime));
                }

                else
                {
                    m_liMsgs.Add(new MsgTask(sMissin, fTime));
                    // 插到後面
                }
            }
        }
        else if (iType == 2)
        {
            // Only the latest pending type 2 message is kept.
            m_qNotImportantMissionMsgs.Clear();

            // It shows at once only if asked, nothing of type 0 or 1 is waiting, and the visible
            // notice isn't protected by bDontReplace; otherwise it waits in the queue.
            if (bNow && m_liMissionMsgs.Count <= 0 && m_liMsgs.Count <= 0 && ((_goMissionInfo.activeSelf && bDontReplace) == false))
            {
                _ShowMission(sMissin, fTime);
            }
            else
            {
                m_qNotImportantMissionMsgs.Enqueue(new MsgTask(sMissin, fTime));
            }
        }

        
	}
	
	
	void _ShowMission(string sStr, float fTime)
	{
		// A visible notice just gets new text and a fresh time, with no fade.
		if(_goMissionInfo.activeSelf)
		{
			_labMissionInfo.text = sStr;
		    _fWaitSeconds = fTime;
		}
		else
		{
			CGameObjectUtil.ActiveOnChild(this.gameObject, true);
			_pPanel.alpha = 0;
			TweenAlpha pTween = TweenAlpha.Begin(this.gameObject, .5f, 1);

			pTween.method = UITweener.Method.EaseIn;
			_labMissionInfo.text = sStr;
			pTween.Play(true);
		    // The extra half second covers the fade-in, so a 2 second message stays up 2.5
		    // seconds.
		    _fWaitSeconds = fTime + .5f;
		}
	}
	
	void _ShowDrop(string sStr, float fTime, bool bReplace)
	{
		// Unless replacing, alpha is reset so the new message fades in from transparent.
		if(!bReplace)
			if(_DropPanel != null)
				_DropPanel.alpha = 0.0f;
		
		if(_DropLabel != null)
			_DropLabel.text = sStr;
		
		_bShow = true;
		
		// The drop message hides fTime + 1 seconds later; OnDestroy cancels a pending call.
		Invoke("HideDropInfo", fTime + 1);
	}
	
	public void HideMission()
	{
		CGameObjectUtil.ActiveOnChild(this.gameObject, false);
	}
    
    /// <summary>
    /// Setting _bShow directly starts or stops the fade-in, without going through the queue or
    /// scheduling a hide.
    /// </summary>
    public void ShowDropInfo(bool bShow)
    {
        _bShow = bShow;
    }

	void HideDropInfo()
	{
		_bShow = false;
		
		if(_DropPanel != null)
			_DropPanel.alpha = 0.0f;
	}
}

/*
 * Counts collected rewards by quality and shows per-quality rows with a running total on a board.
 * Rewards can trigger a pickup message: a quality-specific text with a sound, or a money amount
 * queued for display. Each frame the money queue releases at most one floating "+amount" label
 * every half second near the main character's screen position; each label rises and is destroyed
 * after 2.5 seconds. A queue of CMessageSFX entries is cleared, destroying their effect objects,
 * before each message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs a message effect type with an effect object destroyed when the entry leaves the queue.
/// </summary>
public class CMessageSFX
{
	public int m_iSFX;
	public GameObject m_pSFX;
	
	public CMessageSFX( int iSFX, GameObject pSFX)
	{
		this.m_iSFX = iSFX;
		this.m_pSFX = pSFX;
	}
}


public class HUDPlayerRewards : MonoBehaviour
{
	public GameObject[] 	qualityLevel;
	public GameObject       TargetPosition;
	public GameObject 		Board;
	public UILabel 			TotalNum;
	public GameObject		SFXGetCardPoint;
	public GameObject		pHUDMissionMessage;
	public TELRIRELMainController m_pMainController;
	
	public GameObject HUDScreenFront;

	Object CacheMoneyLabel;
	/// <summary>
	/// Money amounts waiting for their own floating label, shown oldest first.
	/// </summary>
	Queue<int> qMoneyLabelTask = new Queue<int>();
	/// <summary>
	/// Counts down between labels; it can go negative while idle, so the next queued amount shows
	/// at once.
	/// </summary>
	float fMoneyShowTimer;

	/// <summary>
	/// A live floating label with its remaining lifetime and how far it has risen.
	/// </summary>
	class CStoredMoneyLabel
	{
		public GameObject pMoneyLabel;
		public float fTimeToDestory;
		public float fUpwardOffset;
	}
	List<CStoredMoneyLabel> listMoneyLabel = new List<CStoredMoneyLabel>();

	private UILabel[] qualityLable;
    private int[] qualityCount;
	
	private Queue<CMessageSFX> MessageSFXQueue = new Queue<CMessageSFX>();
	// Use this for initialization
	void Start () 
	{
		if (null == TargetPosition)
		{
			TargetPosition = gameObject;
		}	
		
		if (qualityLevel != null)
		{
	       qualityLable = new UILabel[qualityLevel.Length];
	       qualityCount = new int[qualityLevel.Length];
			
			int i = 0;
			foreach (GameObject level in qualityLevel)
			{
				UILabel lable = level.GetComponentInChildren<UILabel>();
				qualityLable[i] = lable;	
				qualityLevel[i].SetActive(false);
				++i;
			}
		}

		if(null == CacheMoneyLabel)
		{
			CacheMoneyLabel = Resources.Load("UILocal/Prefabs/GainMoneyLabel");
		}
	}

	void Update()
	{
		UpdateMoneyLabel();
	}

    public void AddNewReward(int _iQuality,bool bPlaySFX = false,int iSFXType = 0,int iStars = 0)
    {
        // Out-of-range quality indices are ignored, so nothing is counted or shown for them.
        if (_iQuality > -1 && qualityLable.Length > _iQuality)
        {
			// A quality's row and the board are switched on only by its first reward.
			if(qualityCount[_iQuality] == 0 && null != qualityLevel[_iQuality]) 
			{
				qualityLevel[_iQuality].SetActive(true);
				Board.SetActive(true);
			}
			qualityCount[_iQuality] ++;
			
			qualityLable[_iQuality].text =string.Empty;
			
			// The total is recounted over all qualities, e.g. counts 2, 0 and 1 give 3.
			int iTotal = 0;
            for(int i = 0; i < qualityCount.Length; i++)
            {
                iTotal += qualityCount[i];
            }
            TotalNum.text = iTotal.ToString();
			
			if(bPlaySFX)
			{
				PlayerGetCardSFX(iSFXType,_iQuality,iStars);
			}
        }

    }

	public void PlayerGetCardSFX(int iSFX,int iQuality,int iStars)
	{
		// A message is skipped only when the entry at the front of the effect queue has the same
		// type as the request.
		if(MessageSFXQueue.Count > 0)
		{
			CMessageSFX sfx = MessageSFXQueue.Peek();
			if(sfx.m_iSFX != iSFX)
			{
				ShowMessage(iSFX,0,iQuality,Vector2.zero,iStars);
			}
		}
		else
		{
			ShowMessage(iSFX,0,iQuality,Vector2.zero,iStars);
		}
	}
				
	
	public void ShowMessage(int iSFX,int iMoney,int iQuality,Vector2 vPos,int iStars)
	{
		if(pHUDMissionMessage == null)return;
		
		// Every queued effect object is destroyed before a new message is shown.
		while(MessageSFXQueue.Count > 0)
		{
			RemoveGetCardSFX();
		}
		
		// Type 1 shows a text for qualities 0 to 3 for 1.5 seconds; the sound is skipped in
		// low-memory mode.
		if(iSFX == 1)
		{
			HUDMissionInfo cMissionInfo = pHUDMissionMessage.GetComponent<HUDMissionInfo>();
			if(cMissionInfo != null)
			{
				string TextNode = string.Empty;
				switch(iQuality)
				{
					case 0:
						TextNode +=  MainUIGeneral.FormatString( 800000020 );
						break;
					case 1:
						TextNode +=  MainUIGeneral.FormatString( 800000030 );
						break;
					case 2:
						TextNode +=  MainUIGeneral.FormatString( 800000040 );
						break;
					case 3:
						TextNode +=  MainUIGeneral.FormatString( 800000050 );
						break;
				}
				if(TextNode != null)
				{
					cMissionInfo.ShowMission(TextNode, 1.5f, 1, false, false,false);
					if(!GameSettings.LowMemoryMode)
					{
						GameSoundManager.Instance.PlaySE("Sound/UI/UI_Cash_3", 0f);
					}
				}
			}
		}
		else if(iSFX == 2)
		{
			HUDMissionInfo cMissionInfo = pHUDMissionMessage.GetComponent<HUDMissionInfo>();
			if(cMissionInfo != null)
			{
				if(!GameSettings.LowMemoryMode)
				{
					GameSoundManager.Instance.PlaySE("Sound/UI/UI_Cash_3", 0f);
				}
			}

			// Type 2 shows no text here; the amount waits for UpdateMoneyLabel to spawn its label.
			qMoneyLabelTask.Enqueue(iMoney);
		}
	}

	public void RemoveGetCardSFX()
	{
		if(MessageSFXQueue.Count > 0)
		{
			CMessageSFX sfx = MessageSFXQueue.Dequeue();
			if(sfx != null && sfx.m_pSFX != null)
			{
				GameObject.Destroy(sfx.m_pSFX);
			}
		}
	}

    void OnDestroy()
    {
		if(qualityLevel != null)
		{
	        for (int i = 0; i < qualityLevel.Length; i++)
	        {
	            qualityLevel[i] = null;
	        }
		}
		
        if (qualityLevel != null)
        {
            qualityLevel = null;
        }
		
        if (TargetPosition != null)
        {
            TargetPosition = null;
        }
		
        if (Board != null)
        {
            Board = null;
        }
		
		if(qualityLable != null)
		{
	        for (int i = 0; i < qualityLable.Length; i++)
	        {
	            qualityLable[i] = null;
	        }
		}
		
        if (qualityLable != null)
        {
            qualityLable = null;
        }
		
		if (CacheMoneyLabel != null)
		{
			CacheMoneyLabel = null;
		}
		
		m_pMainController = null;
		MessageSFXQueue.Clear();
		
		MRelease.ClearAllObjectPoint( this );
    }

	void UpdateMoneyLabel()
	{
		// Without a controller or main character, timers stop: queued amounts wait and live labels
		// neither rise nor expire.
		if(m_pMainController == null || m_pMainController.MainPC == null)
		{
			return;
		}
		
		CharAnimation cCharAnimation = m_pMainController.MainPC.GetComponent<CharAnimation>();
		Vector2 vOutPointScreenPos = Vector2.zero;
		if(cCharAnimation != null)
		{
			// The character point is projected to screen, scaled to UI units, shifted so the
			// screen centre is the origin and clamped to the visible half-extents; without
			// CharAnimation the position stays at the centre.
			vOutPointScreenPos = m_pMainController.MainCamera.WorldToScreenPoint(cCharAnimation.APControl.position);
			vOutPointScreenPos *= UIAutoResize.UIScale;
			vOutPointScreenPos -= (Vector2)UIAutoResize.ScreenCenter;
		
			vOutPointScreenPos.x = Mathf.Clamp(
				vOutPointScreenPos.x,
				-UIAutoResize.ScreenCenter.x,
				UIAutoResize.ScreenCenter.x
			);
			vOutPointScreenPos.y = Mathf.Clamp(
				vOutPointScreenPos.y,
				-UIAutoResize.ScreenCenter.y,
				UIAutoResize.ScreenCenter.y
			);
			
			vOutPointScreenPos.y += 150f; // let the label up a little bit
		}
		
		// start a new label
		fMoneyShowTimer -= Time.deltaTime;
		// At most one label starts per 0.5 seconds, e.g. three queued amounts appear at 0, 0.5 and
		// 1.0 seconds.
		if(qMoneyLabelTask.Count > 0 && fMoneyShowTimer <= 0f)
		{
			_ShowMoneyLabel(qMoneyLabelTask.Dequeue(), vOutPointScreenPos);
			fMoneyShowTimer = 0.5f;
		}
	
		// After a RemoveAt the index steps back so the entry that moved into this slot is not
		// skipped.
		for(int i = 0; i < listMoneyLabel.Count; ++i)
		{
			listMoneyLabel[i].fTimeToDestory -= Time.deltaTime;
			if(listMoneyLabel[i].fTimeToDestory <= 0f)
			{
				// time expired, kill it
				GameObject.Destroy(listMoneyLabel[i].pMoneyLabel);
				listMoneyLabel.RemoveAt(i);
				i--;
				continue;
			}
			
			// update position
			listMoneyLabel[i].fUpwardOffset += Time.deltaTime * 15f;
			if(cCharAnimation != null)
			{
				listMoneyLabel[i].pMoneyLabel.transform.localPosition = new Vector3(
					vOutPointScreenPos.x, 
					vOutPointScreenPos.y + listMoneyLabel[i].fUpwardOffset,
					0
				);
			}
		}
	}
	
	/// <summary>
	/// Creates a label from the cached prefab under HUDScreenFront, e.g. 50 reads "+50", and
	/// registers it for 2.5 seconds of life.
	/// </summary>
	void _ShowMoneyLabel(int iMoney, Vector2 vPos)
	{
		GameObject pNewObj = GameObject.Instantiate(CacheMoneyLabel) as GameObject;
		if(pNewObj != null)
		{
		    pNewObj.transform.parent = HUDScreenFront.transform;
			{
		       		pNewObj.transform.localPosition = new Vector3(vPos.x,vPos.y,0f);
					UILabel cLabel = pNewObj.GetComponent<UILabel>();
					cLabel.text = "+"+iMoney;
					
					CStoredMoneyLabel cMoneyLabel = new CStoredMoneyLabel();
					cMoneyLabel.pMoneyLabel = pNewObj;
					cMoneyLabel.fTimeToDestory = 2.5f;
					listMoneyLabel.Add(cMoneyLabel);
			}
		}
	}
}

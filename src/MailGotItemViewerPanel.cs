/*
 * Shows one row per mail reward and, when the check button is pressed, runs a chain of follow-up
 * screens before reporting the mail list. SetUp sorts General-type card rewards into two queues. A
 * card whose id divided by 100 matches a card already in the album puts that album card on the
 * shared TopFrame brokenCards queue. Any other such card goes to m_FirstGotCharacterShowList.
 * OnCheckButtonClick, OnFirstGotCharacterShowClose and OnCardBrokenEnd each take the next step:
 * first-got displays, then broken-card screens, and only when both are empty
 * m_EventCheckButtonClick with the mail list. The ancestor five levels up is hidden while a
 * display covers it and reactivated afterwards.
 */
using System;
using UnityEngine;using System.Collections.Generic;
using Game;

public class MailGotItemViewerPanel : MonoBehaviour {


    public delegate void EventCheckButtonClick(List<Mail> mailList);

    public GameObject m_SlotPrefab = null;
    public GameObject m_SlotBase = null;
    public Collider m_MaskCollider = null;
    public UILabel m_TitleLabel = null;
    public UILabel m_CheckButtonLabel = null;
    /// <summary>
    /// Raised once both follow-up queues are empty. MailGotItemViewerPage sets it to relay the
    /// event upward.
    /// </summary>
    public EventCheckButtonClick m_EventCheckButtonClick = default(EventCheckButtonClick);
    public delegate void EventIconClick(int cardID, int itemAmount);

    public EventIconClick m_EventIconClick = default(EventIconClick);

    private List<Mail> m_CurMailList = new List<Mail>();
    private List<MailGotItemSlot> m_SlotList = new List<MailGotItemSlot>();
    /// <summary>
    /// Attachment card ids to show as newly obtained, taken from index 0 one at a time.
    /// </summary>
    private List<Int32> m_FirstGotCharacterShowList = new List<Int32>();
    

    public void SetUp(Mail mail)
    {
        List<Mail> newList = new List<Mail>();
        newList.Add(mail);
        
        SetUp(newList);
    }

    public void SetUp(List<Mail> mailList)
    {
        m_CurMailList.Clear();
        m_FirstGotCharacterShowList.Clear();
		// The broken-card queue is shared through Main.Instance.topFrame and is emptied here, so
		// entries left by an earlier SetUp are dropped.
		Main.Instance.topFrame.brokenCards.Clear();

		for ( int i = 0; i < mailList.Count; i++ )
        {
            m_CurMailList.Add(mailList[i]);

            GameObject newSlot = Instantiate(m_SlotPrefab) as GameObject;
            newSlot.transform.parent = m_SlotBase.transform;
            // Rows stack downward 110 units apart; for example, the third mail (i = 2) sits at y =
            // -220.
            newSlot.transform.localPosition = new Vector3(0.0f, -110.0f * i, 0.0f);
            newSlot.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
            newSlot.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f);
            newSlot.name = "slot" + i;
            MailGotItemSlot slot = newSlot.GetComponent<MailGotItemSlot>();
            slot.SetUp(mailList[i]);

            slot.m_EventIconClick = OnIconClick;
            m_SlotList.Add(slot);


            if ( mailList[i].IsAttached )
            {
                if ( mailList[i].m_Attachment.m_Type == (int)AttachmentKind.Card )
                {
                    // A card missing from the table, or not of General type, still gets a row but
                    // joins neither queue.
                    if(CommonData.Instance.CardInfoTable.Data.ContainsKey(mailList[i].m_Attachment.m_ID) == false)
                    {
                        continue;
                    }
                    if(CommonData.Instance.CardInfoTable.Data[mailList[i].m_Attachment.m_ID].Type != (int)CardType.General)
                    {
                        continue;
                    }
                    Boolean hasCardFlag = false;
                    foreach(KeyValuePair<string, Game.Card> tempObj in Game.GameApp.Instance.SelfData.CardAlbum)
                    {
                        // Integer division groups ids by hundreds: attachment 10305 matches an
                        // album card with InfoID 10399, since both give 103. The first match is
                        // the card enqueued.
                        if((tempObj.Value.InfoID / 100) == (mailList[i].m_Attachment.m_ID / 100))
                        {
                            hasCardFlag = true;
							Main.Instance.topFrame.brokenCards.Enqueue(tempObj.Value);
                            break;
                        }
                    }
                    // No album card is in that group, so the card is queued for the first-got
                    // display instead.
                    if(!hasCardFlag)
			        {	
                        this.m_FirstGotCharacterShowList.Add(mailList[i].m_Attachment.m_ID);
                    }
                }
            }
        }
    }

    //the call back function for single card character content show
    private void OnFirstGotCharacterShowClose(UIPageAnimation page)
    { 
        // Each screen click on a display shows the next first-got card with this same callback, so
        // the list drains one card per click. When the list is empty, the hidden ancestor is
        // reactivated and either a broken-card screen follows or the event fires.
        if(this.m_FirstGotCharacterShowList.Count != 0)
        {
            Game.Card card = MainUIGeneral.GenerateDefaultCard(this.m_FirstGotCharacterShowList[0],false);
            Game.Card[] cards = new Game.Card[1] { card };
            
            CardTextureDisplay.Properties props = new CardTextureDisplay.Properties();
            props.card = cards;
            props.OnScreenClick = this.OnFirstGotCharacterShowClose;
            props.type = CardTextureDisplay.DisplayType.MultiGacha;
            // There is a single card, so this is always false.
            props.bootomBtnState = (cards.Length > 1) ? true : false;
            CardTextureDisplay.Show(this.gameObject.transform.parent.parent.parent.parent.parent.parent.gameObject,new Vector3(0,0,-1),props);
            
            this.m_FirstGotCharacterShowList.RemoveAt(0);
        }
        else
        {
			Main.Instance.topFrame.namecamera.enabled=false;
			this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.SetActive(true);
			if(Main.Instance.topFrame.brokenCards.Count>0){

				GameObject cb=NGUITools.AddChild(this.gameObject,Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
				CardBroken script=cb.GetComponent<CardBroken>();
				script.show(this.gameObject.transform.parent.parent.parent.parent.parent.parent.gameObject,Main.Instance.topFrame.brokenCards.Dequeue(),false);
				// OnCardBrokenEnd continues the chain when this screen closes.
				script.m_EventCardBrokenEnd = OnCardBrokenEnd;
			}else if(m_EventCheckButtonClick != null){
				m_EventCheckButtonClick(m_CurMailList);
			}
        }
    }

    private void ShowFirstGotCharacter(int cardID){
		Game.Card card = MainUIGeneral.GenerateDefaultCard(cardID, false);
		Game.Card[] cards = new Game.Card[1] { card };
		
		CardTextureDisplay.Properties props = new CardTextureDisplay.Properties();
		props.card = cards;
		props.OnScreenClick = this.OnFirstGotCharacterShowClose;
		props.type = CardTextureDisplay.DisplayType.MultiGacha;
		props.bootomBtnState = (cards.Length > 1) ? true : false;
		CardTextureDisplay.Show(this.gameObject.transform.parent.parent.parent.parent.parent.parent.gameObject,new Vector3(0,0,-1),props);
		// The name camera is on while the display is up. OnFirstGotCharacterShowClose turns it off
		// again once the list is empty.
		Main.Instance.topFrame.namecamera.enabled=true;
	}

	private void ShowCardBroken(){
		// Hides the ancestor that OnCardBrokenEnd reactivates, and attaches the screen one level
		// higher so it stays visible. Dequeue needs a non-empty queue, which both callers check
		// first.
		this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.SetActive(false);
		GameObject cb=NGUITools.AddChild(this.gameObject.transform.parent.parent.parent.parent.parent.parent.gameObject,Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
		CardBroken script=cb.GetComponent<CardBroken>();
		script.show(this.gameObject.transform.parent.parent.parent.parent.parent.parent.gameObject,Main.Instance.topFrame.brokenCards.Dequeue(),false);
		script.m_EventCardBrokenEnd = OnCardBrokenEnd;
	}

	private void OnCardBrokenEnd(){
		//关闭卡片破碎界面
		this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.SetActive(true);
		// The ancestor is reactivated first and hidden again if another first-got card remains, so
		// leftover first-got cards still come before further broken cards.
		if(this.m_FirstGotCharacterShowList.Count != 0){
			ShowFirstGotCharacter(this.m_FirstGotCharacterShowList[0]);
			this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.SetActive(false);
			this.m_FirstGotCharacterShowList.RemoveAt(0);
		}else if(Main.Instance.topFrame.brokenCards.Count != 0){
			ShowCardBroken();
		}else if(m_EventCheckButtonClick != null){
			m_EventCheckButtonClick(m_CurMailList);
		}
	}

    public void EnableMask(bool enable)
    {
        // MailGotItemViewerPage calls this with true when it re-shows an existing panel.
        m_MaskCollider.enabled = enable;
    }

    public void OnCheckButtonClick()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_agree");
        // Only the first step runs here. Later steps are reached through the close callbacks of
        // each display or broken-card screen.
        if(this.m_FirstGotCharacterShowList.Count != 0)
        {
            ShowFirstGotCharacter(this.m_FirstGotCharacterShowList[0]);
            this.gameObject.transform.parent.parent.parent.parent.parent.gameObject.SetActive(false);
            this.m_FirstGotCharacterShowList.RemoveAt(0);
        }
        else if(Main.Instance.topFrame.brokenCards.Count != 0)
        {
            ShowCardBroken();
        }
        else if ( m_EventCheckButtonClick != null )
        {
            m_EventCheckButtonClick(m_CurMailList);
        }
    }

    private void OnIconClick(int cardID, int itemAmount)
    {
        if(m_EventIconClick != null)
        {
            m_EventIconClick(cardID, itemAmount);
        }
    }

	void Start () 
    {
        // The title and button texts come from the translation table when the component starts.
        m_TitleLabel.text = CommonData.Instance.TranslatedString(5000825);
        m_CheckButtonLabel.text = CommonData.Instance.TranslatedString(5000826);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

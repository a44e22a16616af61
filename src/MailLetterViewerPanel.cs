/*
 * Builds the scrollable inbox list from the player's inbox. SetUp destroys any previous slots,
 * sorts a copy of the mails, creates one MailLetterSlot per mail whose sender ID is not zero, and
 * routes each slot's click through m_SlotList back out as the clicked mail. It then shows the
 * empty-inbox label when no slot was made, and enables the claim-all button only while some listed
 * mail still holds an unclaimed attachment. The claim-all button plays a sound and raises
 * m_EventGotAllButtonClick.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailLetterViewerPanel : MonoBehaviour {
    public delegate void EventMailLetterSlotClick(Game.Mail mail);
    public delegate void EventGotAllButtonClick();

	public GameObject m_SlotBase;
	public GameObject m_SlotPrefab ;
    public UILabel m_EmptyMailLabel;
    public UIButton m_GotAllItemButton;
    public UILabel m_GotAllItemLabel;
	
	public EventMailLetterSlotClick m_EventMailLetterSlotClick;
    public EventGotAllButtonClick m_EventGotAllButtonClick;
	
	/// <summary>
	/// Slots in display order; a slot's list index equals its position here, which
	/// OnMailPresenterSlotClick relies on.
	/// </summary>
	private List<MailLetterSlot> m_SlotList = new List<MailLetterSlot>();	

    public void OnGotAllButtonClick()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_agree");
        if (m_EventGotAllButtonClick != null)
        {
            m_EventGotAllButtonClick();
        }
    }
	
	// Use this for initialization
    void Start()
    {
        m_GotAllItemLabel.text = CommonData.Instance.TranslatedString(5000830);
    }
	
	// Update is called once per frame
	void Update () {
	}

    private void OnGetMailInbox(WebMsg msg)
    {
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);

        SetUp();
    }
	
	public void SetUp()
	{
        // clean old objects
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            MRelease.ClearAllObjectPoint(m_SlotList[i].gameObject);
            Destroy(m_SlotList[i].gameObject);
        }
        m_SlotList.Clear();
		
		List<Game.Mail> mailList = new List<Game.Mail>();
		mailList.AddRange(Game.GameApp.Instance.SelfData.Inbox.Values);		 
		// Scores each mail one point for being unread and one for an unclaimed attachment, and
		// puts higher scores first; an unread mail with an unclaimed attachment (2) goes before a
		// read mail with none (0). List.Sort is unstable, so mails with equal scores keep no set
		// order.
		mailList.Sort((Game.Mail maila,Game.Mail mailb)=>
		              {
							if (maila == null) return -1 ;
							if (mailb == null) return 1;
							
							int scoreA = 0;
							int scoreB = 0;
							if (!maila.IsReaded)
							scoreA += 1;
							if (maila.IsAttached && !maila.AttachmentGot)
							scoreA +=1;
							
							if (!mailb.IsReaded)
							scoreB += 1;
							if (mailb.IsAttached && !mailb.AttachmentGot)
							scoreB +=1;
							if (scoreA > scoreB)
                            {
								return -1;
							} 
                            else if (scoreA < scoreB) 
                            {
								return 1;
							}
                            else
                            {
                            	return 0;
                            }
                        } );
		
        bool hasMail = false;
        int InPageIndex = 0;
		for (int i = 0 ; i < mailList.Count ; i++)
		{
            if (mailList[i].m_SenderID == 0)
                continue;

			GameObject slotObj = Instantiate(m_SlotPrefab) as GameObject;
			slotObj.transform.parent = m_SlotBase.transform;
            // The first four sorted positions start 500 units lower and slide up in 0.2 s; e.g.
            // the third created slot starts at y -720 and ends at -220. Rows are 110 units apart
            // and counted only over created slots, while this test uses i, so skipped mails still
            // count toward the four.
            if (i < 4)
            {
                slotObj.transform.localPosition = new Vector3(0f, -110f * InPageIndex - 500f, 0f);
                TweenPosition.Begin(slotObj, 0.2f, new Vector3(0f, -110f * InPageIndex, 0f));
            }else{
                slotObj.transform.localPosition = new Vector3(0f, -110f * InPageIndex, 0f);
            }
			slotObj.transform.localScale = new Vector3(1f,1f,1f);
			
			slotObj.name = "slot" + i.ToString();
			
			MailLetterSlot m_MailSlot = slotObj.GetComponent<MailLetterSlot>();
			// Passes m_SlotList.Count rather than i because zero-sender mails are skipped; this
			// keeps the index aligned with m_SlotList.
			m_MailSlot.SetUp(mailList[i],m_SlotList.Count);
            m_MailSlot.m_EventButtonClick = OnMailPresenterSlotClick;
			m_SlotList.Add(m_MailSlot);
            hasMail = true;
            InPageIndex++;
		}

        if(!hasMail)
        {
            m_EmptyMailLabel.gameObject.SetActive(true);
            m_EmptyMailLabel.text = CommonData.Instance.TranslatedString(5001311);
        }else{
            m_EmptyMailLabel.gameObject.SetActive(false);
        }
        _UpdateGotItemButton();
    }
	
	private void OnMailPresenterSlotClick(int index)
	{
		if (m_EventMailLetterSlotClick != null)	
		{
			m_EventMailLetterSlotClick(m_SlotList[index].Mail);
		}
	}

    /// <summary>
    /// Reads the inbox directly, not the slots, with the same zero-sender filter as SetUp, and
    /// stops at the first mail with an unclaimed attachment.
    /// </summary>
    private void _UpdateGotItemButton()
    {
        List<Game.Mail> mailList = new List<Game.Mail>();
        mailList.AddRange(Game.GameApp.Instance.SelfData.Inbox.Values);

        bool active = false;
        for (int i = 0; i < mailList.Count; i++)
        {
            if (mailList[i].m_SenderID == 0)
                continue;

            if (mailList[i].IsAttached && !mailList[i].AttachmentGot)
            {// 有附件，而且沒拿道具
                active = true;
                break;
            }
        }

        m_GotAllItemButton.isEnabled = active;
        if (active)
        {
            m_GotAllItemLabel.effectColor = new Color(0f, 0.39215687f, 0.09803922f);
        }else{
            m_GotAllItemLabel.effectColor = new Color(0.39215687f, 0.39215687f, 0.39215687f);
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

/*
 * Builds the list of system mail from the player's inbox and passes clicks on. SetUp destroys the
 * previous slots and copies and sorts the inbox. It then creates a MailPresentSlot for each mail
 * with sender ID 0 whose attachment is not yet claimed, shows an empty-inbox label when none
 * qualify, and refreshes the claim-all button. Slot clicks arrive as list indices and are turned
 * back into Mail objects through m_SlotList.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class MailPresentViewerPanel : MonoBehaviour 
{
	public GameObject m_SlotBase;
	public GameObject m_SlotPrefab;
	public UILabel m_EmptyMailLabel;
	public UIButton m_GotAllItemButton;
	public UILabel m_GotAllItemLabel;
	/// <summary>
	/// Slots in creation order; each slot's ListIndex equals its position here, and
	/// OnMailPresenterSlotClick relies on that.
	/// </summary>
	List<MailPresentSlot> m_SlotList = new List<MailPresentSlot>();

	// events
	public delegate void EventMailPresenterSlotClick(Game.Mail mail);
	public EventMailPresenterSlotClick m_EventMailPresenterSlotClick;
	
	public delegate void EventGotAllButtonClick();
	public EventGotAllButtonClick m_EventGotAllButtonClick;

	public void OnGotAllButtonClick()
	{
		GameAudioManager.PlaySound ("Sound/UI/UI_agree");

		if(m_EventGotAllButtonClick != null)
		{
			m_EventGotAllButtonClick();
		}
	}

	// Use this for initialization
	void Start () 
	{
		m_GotAllItemLabel.text = CommonData.Instance.TranslatedString(5000830);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnGetMailInbox(WebMsg msg)
	{
		// Ignores the WebMsg it receives, updates the Mail stater value, and then rebuilds the
		// list through SetUp.
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
		SetUp();
	}

	public void SetUp()
	{
		for(int i = 0;i < m_SlotList.Count;i++)
		{
			MRelease.ClearAllObjectPoint(m_SlotList[i].gameObject);
			GameObject.Destroy(m_SlotList[i].gameObject);
		}
		m_SlotList.Clear();

		List<Mail> inboxList = new List<Mail>();
		inboxList.AddRange(GameApp.Instance.SelfData.Inbox.Values);

		// Each mail scores one point for being unread and one for an unclaimed attachment, and
		// higher scores sort first. An unread mail with an unclaimed item (2) comes before a read
		// one with an unclaimed item (1), which comes before a mail with neither (0). List.Sort is
		// not stable, so mail with equal scores may change order.
		inboxList.Sort(delegate (Mail maila,Mail mailb) 
		               { 
			               if(maila == null)
			               {
				               return -1;
			               }
			               if(mailb == null)
			               {
				               return 1;
			               }
				           int aValue = 0;
				           int bValue = 0;
				           if(!maila.IsReaded)
				           {
					           aValue++;
				           }
				           if(maila.IsAttached && !maila.AttachmentGot)
				           {
					           aValue++;
				           }

				           if(!mailb.IsReaded)
				           {
					            bValue++;
				           }
				           if(mailb.IsAttached && !mailb.AttachmentGot)
				           {
					           bValue++;
				           }
				           if(aValue > bValue)
				           {
					           return -1;
				           }
				           else if(aValue < bValue)
				           {
					           return 1;
				           }
				           return 0;
		           });
		bool has = false;
		int showCount = 0;
		for(int i = 0;i < inboxList.Count;i++)
		{
			// Only mail with sender ID 0 and an attachment not marked as claimed becomes a slot.
			if(inboxList[i].m_SenderID != 0)
			{
				continue;
			}

			if(inboxList[i].AttachmentGot)
			{
				continue;
			}

			GameObject slot = MonoBehaviour.Instantiate(m_SlotPrefab) as GameObject;
			slot.transform.parent = m_SlotBase.transform;
			// Rows are 110 units apart. The test uses the inbox index i, so skipped mail counts
			// toward the four. Matching rows start 500 units lower and slide up over 0.2 seconds:
			// the second shown row starts at y = -610 and ends at -110.
			if(i < 4)
			{
				slot.transform.localPosition = new Vector3(0,-110 * showCount-500,0);
				TweenPosition.Begin(slot,0.2f,new Vector3(0,-110 * showCount,0));
			}
			else
			{
				slot.transform.localPosition = new Vector3(0,-110 * showCount,0);
			}
			slot.transform.localRotation = new Quaternion(0,0,0,1);
			slot.transform.localScale = new Vector3(1,1,1);
			slot.name = "slot" + i.ToString();
			MailPresentSlot mailPresentSlot = slot.GetComponent<MailPresentSlot>();
			// Before the Add, m_SlotList.Count is the index this slot will have in the list.
			mailPresentSlot.SetUp(inboxList[i],m_SlotList.Count);
			mailPresentSlot.m_EventButtonClick = OnMailPresenterSlotClick;
			m_SlotList.Add(mailPresentSlot);
			has = true;

			showCount++;
		}

		if(!has ) 
		{
			m_EmptyMailLabel.gameObject.SetActive(true);
			m_EmptyMailLabel.text = CommonData.Instance.TranslatedString(5000920);

		}
		else
		{
			m_EmptyMailLabel.gameObject.SetActive(false);
		}


		_UpdateGotItemButton();




	}

	void OnMailPresenterSlotClick(int index)
	{
		if(m_EventMailPresenterSlotClick != null)
		{
			m_EventMailPresenterSlotClick(m_SlotList[index].Mail);
		}
	}

	/// <summary>
	/// Rescans the unsorted inbox and enables the claim-all button if any sender-0 mail has an
	/// unclaimed attachment. The label outline turns green when the button is enabled and gray when
	/// it is not.
	/// </summary>
	void  _UpdateGotItemButton()
	{
		List<Mail> inboxList = new List<Mail>();
		inboxList.AddRange(GameApp.Instance.SelfData.Inbox.Values);

		bool has = false;
		for(int i = 0;i < inboxList.Count;i++)
		{
			if(inboxList[i].m_SenderID != 0)
			{
				continue;
			}

			if(inboxList[i].IsAttached && !inboxList[i].AttachmentGot)
			{
				has = true;
				break;
			}
		}

		m_GotAllItemButton.isEnabled = has;

		if(has)
		{
			m_GotAllItemLabel.effectColor = new Color(0,100.0f / 255.0f,0);
		}
		else
		{
			m_GotAllItemLabel.effectColor = new Color(100.0f / 255.0f,100.0f / 255.0f,100.0f / 255.0f);
		}
	}
}

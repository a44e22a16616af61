/*
 * Shows one inbox entry as a list row: its title, an attachment icon, a quality frame for card
 * attachments, and a dark mask for finished mail. SetUp stores the mail and its list index. A
 * click plays a sound and reports only that index through m_EventButtonClick, so the owning list
 * looks up the mail itself. Card icons load asynchronously through a static ABAssetModel that all
 * slots share, with the same retry-on-completion handling as the detail panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class MailPresentSlot : MonoBehaviour 
{
	public UITexture m_IconTexture;
	public UILabel m_TitleLabel;
	public UIButton m_Button;
	Mail m_Mail;
	int m_ListIndex;

	// resouce
	public Texture m_GoldTexture;
	public Texture m_SilverTexture;
	public Texture m_GuildPointTexture;
	public Texture m_FriendshipTexture;
	public Texture m_PVPPointTexture;
	public Texture m_ExpeditionPointTexture;
	public Texture m_MoneyTexture;
	public Texture m_TicketTexture;
	public Texture m_RealTimeTexture;
	public Texture m_SilverEscortPointTexture;
	public Texture m_GoldEscortPointTexture;
	public UISprite m_FrameSprite;
	public UISprite m_BackSprite;
	public UISprite m_DarkMask;
	
	// events
	public delegate void EventButtonClick(int index);
	public EventButtonClick m_EventButtonClick;
	
	/// <summary>
	/// One loader for every slot; each request binds its own listener, so the callbacks reach the
	/// slot that asked.
	/// </summary>
	static ABAssetModel s_AssetModel = new ABAssetModel();
	
	string m_TempIconName = string.Empty;
	string m_IconName = string.Empty;
	/// <summary>
	/// Once an error is recorded it stays set; later completions then request the icon again while
	/// m_TimeRetry, starting at 3, is above zero.
	/// </summary>
	bool m_GetError = false;
	int m_TimeRetry = 3;

	int m_LastCardID;

	public Mail Mail{
		get{
			return m_Mail;
		}
	}

	public int ListIndex{
		get{
			return m_ListIndex;
		}
	}

	/// <summary>
	/// listIndex should be this slot's position in the owner's list, because OnButtonClick returns
	/// it unchanged.
	/// </summary>
	public void SetUp(Game.Mail mail,int listIndex)
	{
		m_Mail = mail;
		m_ListIndex = listIndex;
		m_TitleLabel.text = mail.Title;

		if(mail.IsAttached)
		{
			// Non-card kinds take a fixed inspector texture; an unlisted type leaves the icon
			// unchanged.
			switch((AttachmentKind)mail.m_Attachment.m_Type)
			{
			case AttachmentKind.Card:
				// Checks the card table first, like the detail panel; a card ID missing from it
				// leaves the icon and frame as they are.
				if(!CommonData.Instance.CardInfoTable.Data.ContainsKey(mail.m_Attachment.m_ID))
				{
					m_LastCardID = mail.m_Attachment.m_ID;
					break;
				}
				// The icon load is queued before the frame is chosen, but its texture only appears
				// later through _LoadIconTextureComplete.
				_GetCardIconAsset(CommonData.Instance.CardInfoTable.Data[mail.m_Attachment.m_ID].Appearance.HeadIcon);
				m_LastCardID = mail.m_Attachment.m_ID;
				int quality =  CommonData.Instance.CardInfoTable.Data[mail.m_Attachment.m_ID].Quality;
				// Qualities 0 to 4 map to frame and background sprite pairs; other values keep the
				// current sprites.
				switch(quality)
				{
				case 0:
					m_FrameSprite.spriteName = "k02_p7";
					m_BackSprite.spriteName = "k02_p7_back";
					break;
				case 1:
					m_FrameSprite.spriteName = "k02_p8";
					m_BackSprite.spriteName = "k02_p8_back";
					break;
				case 2:
					m_FrameSprite.spriteName = "k02_p9";
					m_BackSprite.spriteName = "k02_p9_back";
					break;
				case 3:
					m_FrameSprite.spriteName = "k02_p10";
					m_BackSprite.spriteName = "k02_p10_back";
					break;
				case 4:
					m_FrameSprite.spriteName = "k02_p11";
					m_BackSprite.spriteName = "k02_p11_back";
					break;
				}
				break;
			case AttachmentKind.SilverCoin:
				m_IconTexture.mainTexture = m_SilverTexture;
				m_LastCardID = -1;
				break;
			case AttachmentKind.GoldCoin:
				m_IconTexture.mainTexture = m_GoldTexture;
				m_LastCardID = -2;
				break;
			case AttachmentKind.GuildPoint:
				m_IconTexture.mainTexture = m_GuildPointTexture;
				m_LastCardID = -3;
				break;
			case AttachmentKind.FriendshipValue:
				m_IconTexture.mainTexture = m_FriendshipTexture;
				m_LastCardID = -4;
				break;
			case AttachmentKind.PVPPoint:
				m_IconTexture.mainTexture = m_PVPPointTexture;
				m_LastCardID = -5;
				break;
			case AttachmentKind.ExpeditionPoint:
				m_IconTexture.mainTexture = m_ExpeditionPointTexture;
				m_LastCardID = -6;
				break;
			case AttachmentKind.Money:
				m_IconTexture.mainTexture = m_MoneyTexture;
				m_LastCardID = -7;
				break;
			case AttachmentKind.Ticket:
				m_IconTexture.mainTexture = m_TicketTexture;
				m_LastCardID = -8;
				break;
			case AttachmentKind.RealtimePoint:
				m_IconTexture.mainTexture = m_RealTimeTexture;
				m_LastCardID = -9;
				break;
			case AttachmentKind.SilverEscortPoint:
				m_IconTexture.mainTexture = m_SilverEscortPointTexture;
				m_LastCardID = -10;
				break;
			case AttachmentKind.GoldEscortPoint:
				m_IconTexture.mainTexture = m_GoldEscortPointTexture;
				m_LastCardID = -11;
				break;
			}
		}

		// dark
		if(mail.IsAttached)
		{
			if(mail.AttachmentGot)
			{
				m_DarkMask.gameObject.SetActive(true);
			}
			else
			{
				m_DarkMask.gameObject.SetActive(false);
			}
		}
		else
		{
			if(mail.IsReaded)
			{
				m_DarkMask.gameObject.SetActive(true);
			}
			else
			{
				m_DarkMask.gameObject.SetActive(false);
			}
		}
	}

	public void OnButtonClick()
	{
		GameAudioManager.PlaySound ("Sound/UI/UI_agree");

		if(m_EventButtonClick != null)
		{
			m_EventButtonClick(m_ListIndex);
		}
	}
	
	void _GetCardIconAsset(string iconName)
	{
		string prePath = "Texture/Icon/";
		string fullPath = prePath + iconName;
		m_TempIconName = fullPath;
		m_IconName = iconName;


		
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadComplete = _LoadIconTextureComplete;
		listener.onLoadError = _LoadIconTextureError;
		List<string> namelist = new List<string>();
		namelist.Add(fullPath);
		s_AssetModel.InceptTask(namelist, listener, false);
	}
	
	void _LoadIconTextureComplete(int index)
	{
		if(m_GetError == true)
		{
			if(m_TimeRetry > 0)
			{
				m_TimeRetry--;
				_GetCardIconAsset(m_IconName);
				return;	
			}
		}

		// The as cast gives null for a non-texture asset, which clears the icon.
		m_IconTexture.mainTexture = s_AssetModel.GetAsset(m_TempIconName) as Texture;
	}
	
	void _LoadIconTextureError(int index, string error)
	{
		// Only flags and logs the failure; the completion handler drives the retry.
		m_GetError = true;
		Debug.LogWarning(m_TempIconName + "is Load error :" + error);
	}
	
	void Start()
	{

	}

	void Update()
	{
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}

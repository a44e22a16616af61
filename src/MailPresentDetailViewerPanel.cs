/*
 * Fills a mail detail window from a Game.Mail and reports the player's choices through delegates.
 * SetUp writes the title and body, moves the attachment block under the body text, and picks the
 * attachment icon and label by attachment kind. Card attachments go through SetUpCard, which looks
 * the card up in CommonData and starts an asynchronous icon load on the static ABAssetModel that
 * every panel shares. SetUp also stores the mail, an icon ID and an amount, and the click handlers
 * later pass these to whichever delegates are assigned. Start fills the two button captions with
 * translated text.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class MailPresentDetailViewerPanel : MonoBehaviour 
{
	public UILabel m_ContentLabel;
	public UITexture m_PresentTexture;
	public UILabel m_PresentLable;
	public GameObject m_PresentInfo;

	// resouce
	public Texture m_GoldTexture;
	public Texture m_SilverTexture;
	public Texture m_GuildPointTexture;
	public Texture m_FriedshipTexture;
	public Texture m_PVPPointTexture;
	public Texture m_ExpeditionPointTexture;
	public Texture m_MoneyTexture;
	public Texture m_TicketTexture;
	public Texture m_RealTimeTexture;
	public Texture m_SilverEscortPointTexture;
	public Texture m_GoldEscortPointTexture;
	public UIButton m_GotItemButton;
	public UILabel m_GotItemButtonLabel;
	public UIButton m_CloseWindowButton;
	public UILabel m_CloseWindowButtonLabel;
	public UILabel m_TitleLabel;
	public UISprite m_PresentFrameSprite;
	public UISprite m_PresentBackSprite;

	/// <summary>
	/// Mail from the last SetUp call; the button handlers pass this same object back, so it is null
	/// until SetUp runs.
	/// </summary>
	Game.Mail m_Mail;
	public delegate void EventGotItemButtonClick(Game.Mail mail);
	public EventGotItemButtonClick m_EventGotItemButtonClick;
	public delegate void EventCloseWindowmButtonClick(Game.Mail mail);
	public EventCloseWindowmButtonClick m_EventCloseWindowmButtonClick;
	public delegate void EventGotItemIconClick(int cardID, int itemAmount);
	public EventGotItemIconClick m_EventGotItemIconClick;
	public UnityEngine.Collider m_MaskCollider;
	/// <summary>
	/// Static, so every panel queues loads on one ABAssetModel; each request carries its own
	/// listener bound to this instance's callbacks.
	/// </summary>
	static ABAssetModel s_AssetModel = new ABAssetModel();
	
	/// <summary>
	/// Full path of the icon requested last; the completion handler reads the asset at this path.
	/// </summary>
	string m_TempIconName = string.Empty;
	string m_IconName = string.Empty;
	/// <summary>
	/// Set by the error callback and never reset in this class. While it is true and m_TimeRetry is
	/// above zero, each completion requests the icon again instead of showing it, up to three
	/// times.
	/// </summary>
	bool m_GetError = false;
	int m_TimeRetry = 3;
	/// <summary>
	/// Values passed to m_EventGotItemIconClick: the card ID for card attachments, otherwise a
	/// distinct negative number per kind, from -1 for silver coins to -11 for gold escort points.
	/// </summary>
	int m_LastIconID;
	int m_LastItemAmount;

	public void SetUp(Game.Mail mail)
	{
		m_Mail = mail;
		// <br> tags in the body become newlines before the label's printed size is read.
		m_ContentLabel.text = m_Mail.Content.Replace("<br>","\n");
		m_TitleLabel.text = m_Mail.Title;
		// The negated printed height of the body is the downward offset for the attachment block:
		// a body printed 120 units tall puts m_PresentInfo at y = -120, just under the text.
		Vector3 adjust = m_ContentLabel.printedSize;
		float contentOffset = adjust.y * -1.0f;
		m_PresentInfo.transform.localPosition = new Vector3(0,contentOffset,0);
		if(m_Mail.IsAttached)
		{
			m_PresentInfo.SetActive(true);
			// Each non-card kind shows its inspector texture and "x" plus the amount. A type
			// outside these cases leaves the texture, label and last icon values from any earlier
			// SetUp.
			switch((AttachmentKind)mail.m_Attachment.m_Type)
			{
			case AttachmentKind.Card:
				SetUpCard(mail.m_Attachment.m_ID, mail.m_Attachment.m_Amount);
				m_LastIconID = mail.m_Attachment.m_ID;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.SilverCoin:
				m_PresentTexture.mainTexture = m_SilverTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -1;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.GoldCoin:
				m_PresentTexture.mainTexture = m_GoldTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -2;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.GuildPoint:
				m_PresentTexture.mainTexture = m_GuildPointTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -3;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.FriendshipValue:
				m_PresentTexture.mainTexture = m_FriedshipTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -4;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.PVPPoint:
				m_PresentTexture.mainTexture = m_PVPPointTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -5;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.ExpeditionPoint:
				m_PresentTexture.mainTexture = m_ExpeditionPointTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -6;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.Money:
				m_PresentTexture.mainTexture = m_MoneyTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -7;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.Ticket:
				m_PresentTexture.mainTexture = m_TicketTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -8;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.RealtimePoint:
				m_PresentTexture.mainTexture = m_RealTimeTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -9;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.SilverEscortPoint:
				m_PresentTexture.mainTexture = m_SilverEscortPointTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -10;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			case AttachmentKind.GoldEscortPoint:
				m_PresentTexture.mainTexture = m_GoldEscortPointTexture;
				m_PresentLable.text = "x"+mail.m_Attachment.m_Amount.ToString();
				m_LastIconID = -11;
				m_LastItemAmount = mail.m_Attachment.m_Amount;
				break;
			}
			// An unclaimed attachment shows only the claim button; a claimed one, or mail with no
			// attachment, shows only the close button.
			if(!m_Mail.AttachmentGot)
			{
				m_GotItemButton.gameObject.SetActive(true);
				m_CloseWindowButton.gameObject.SetActive(false);
			}
			else
			{
				m_GotItemButton.gameObject.SetActive(false);
				m_CloseWindowButton.gameObject.SetActive(true);
			}
		}
		else
		{
			m_PresentInfo.SetActive(false);
			m_GotItemButton.gameObject.SetActive(false);
			m_CloseWindowButton.gameObject.SetActive(true);
		}

	}

	void SetUpCard(int cardID, int amount)
	{
		// An ID missing from the card table returns before any label, frame or icon change, so
		// those keep their earlier content.
		if (!CommonData.Instance.CardInfoTable.Data.ContainsKey(cardID))
		{
			return; 
		}
		string iconName = CommonData.Instance.CardInfoTable.Data[cardID].Appearance.HeadIcon;
		string cardName = CommonData.Instance.CardInfoTable.Data[cardID].Name;
		m_PresentLable.text = cardName+"x"+amount.ToString();
		int quality = CommonData.Instance.CardInfoTable.Data[cardID].Quality;
		// Qualities 0 to 4 each pick a matching frame and background sprite pair; any other
		// quality keeps the current sprites.
		switch(quality)
		{
		case 0:
			m_PresentFrameSprite.spriteName = "k02_p7";
			m_PresentBackSprite.spriteName = "k02_p7_back";
			break;
		case 1:
			m_PresentFrameSprite.spriteName = "k02_p8";
			m_PresentBackSprite.spriteName = "k02_p8_back";
			break;
		case 2:
			m_PresentFrameSprite.spriteName = "k02_p9";
			m_PresentBackSprite.spriteName = "k02_p9_back";
			break;
		case 3:
			m_PresentFrameSprite.spriteName = "k02_p10";
			m_PresentBackSprite.spriteName = "k02_p10_back";
			break;
		case 4:
			m_PresentFrameSprite.spriteName = "k02_p11";
			m_PresentBackSprite.spriteName = "k02_p11_back";
			break;
		}
		// The texture arrives later through _LoadIconTextureComplete; until then m_PresentTexture
		// shows what it showed before.
		_GetCardIconAsset(iconName);
	}

    public void EnableMask(bool enable)
    {
        m_MaskCollider.enabled = enable;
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
	
	/// <summary>
	/// Runs when the queued load finishes. If an error was recorded earlier and retries remain, it
	/// uses one retry and queues the same icon again without reading the asset. Otherwise it
	/// assigns the asset at m_TempIconName through an as cast, so a non-texture result sets null.
	/// </summary>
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
		
		m_PresentTexture.mainTexture = s_AssetModel.GetAsset(m_TempIconName) as Texture;
	}
	
	void _LoadIconTextureError(int index, string error)
	{
		// Only records and logs the failure; the retry is driven from the completion handler.
		m_GetError = true;
		Debug.LogWarning(m_TempIconName + "is Load error :" + error);
	}

	public void OnGotItemIconClick()
	{
		if(m_EventGotItemIconClick != null)
		{
			m_EventGotItemIconClick(m_LastIconID,m_LastItemAmount);
		}
	}

	public void OnGotItemButtonClick()
	{
		// The sound plays even when no delegate is assigned.
		GameAudioManager.PlaySound ("Sound/UI/UI_agree");
		if(m_EventGotItemButtonClick != null)
		{
			m_EventGotItemButtonClick(m_Mail);
		}
	}

	public void OnCloseWindowButtonClick()
	{
		GameAudioManager.PlaySound ("Sound/UI/UI_agree");
		if(m_EventCloseWindowmButtonClick != null)
		{
			m_EventCloseWindowmButtonClick(m_Mail);
		}
	}

	// Use this for initialization
	void Start () 
	{
		m_GotItemButtonLabel.text = CommonData.Instance.TranslatedString(5000827);
		m_CloseWindowButtonLabel.text = CommonData.Instance.TranslatedString(5001312);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}

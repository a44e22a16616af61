/*
 * Fills one reward row for a mail attachment. SetUp chooses an icon and an "x" amount label by
 * attachment kind, and remembers a code and the amount that OnIconClick hands to m_EventIconClick.
 * Card attachments instead look up the card table for the name, a quality frame and a head icon.
 * The icon loads asynchronously through one asset model that all slots share. A failed load sets a
 * flag, so the next completion callback restarts the load, up to three retries per slot, before
 * the loaded asset is assigned. Mails without an attachment, or with a kind outside the switch,
 * leave the row as the prefab set it.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class MailGotItemSlot : MonoBehaviour {

    /// <summary>
    /// Receives a card id or a negative kind code, plus the amount.
    /// </summary>
    public delegate void EventIconClick(int cardID, int itemAmount);

    public UITexture m_IconTexture = null;
    public UILabel m_TextLabel = null;
    public Texture m_GoldTexture = null;
    public Texture m_SilverTexture = null;
    public Texture m_GuildPointTexture = null;
    public Texture m_FriendshipTexture = null;
    public Texture m_PVPPointTexture = null;
    public Texture m_ExpeditionPointTexture = null;
    public Texture m_MoneyTexture = null;
    public Texture m_TicketTexture = null;
    public Texture m_RealTimeTexture = null;
    public Texture m_SilverEscortPointTexture = null;
    public Texture m_GoldEscortPointTexture = null;

	public UISprite m_FrameSprite = null;
	public UISprite m_BackSprite = null;

    /// <summary>
    /// MailGotItemViewerPanel assigns this. While it is null, clicks do nothing.
    /// </summary>
    public EventIconClick m_EventIconClick = default(EventIconClick);

    /// <summary>
    /// Retry state for the card icon load. m_TimeRetry counts down from 3 and nothing here resets
    /// it, so the budget is per slot instance.
    /// </summary>
    private bool m_GetError = false;
    private int m_TimeRetry = 3;
    /// <summary>
    /// The values passed to m_EventIconClick. They stay 0 until SetUp handles a kind.
    /// </summary>
    private int m_LastCardID = 0;
    private int m_LastItemAmount = 0;
    /// <summary>
    /// Full asset path of the icon being loaded. It is used both to fetch the asset and to rebuild
    /// the request on retry.
    /// </summary>
    private string m_TempIconName = string.Empty;

    /// <summary>
    /// Static, so every slot queues its loads on the same model and reads results back from it by
    /// name.
    /// </summary>
    private static ABAssetModel s_AssetModel = new ABAssetModel();

    /// <summary>
    /// For a card, m_LastCardID holds the card id. Every other kind gets its own fixed negative
    /// code, from -1 for silver through -11 for gold escort points, so the receiver can tell the
    /// kind from the id alone.
    /// </summary>
    public void SetUp(Mail mail)
    {
        if (mail.IsAttached)
        {
            switch ((AttachmentKind)mail.m_Attachment.m_Type)
            {
                case AttachmentKind.Card://=1,
                    {
                        SetUpCard(mail.m_Attachment.m_ID, mail.m_Attachment.m_Amount);
                        // Recorded even when SetUpCard returns early for an id missing from the
                        // card table, so a click still reports that id.
                        m_LastCardID = mail.m_Attachment.m_ID;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }                    
                    break;
                case AttachmentKind.SilverCoin:
                    {
                        m_IconTexture.mainTexture = m_SilverTexture;
                        // For example, an amount of 50 shows "x50".
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -1;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }                   
                    break;
                case AttachmentKind.GoldCoin:
                    {
                        m_IconTexture.mainTexture = m_GoldTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -2;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }                    
                    break;
                case AttachmentKind.GuildPoint:
                    {
                        m_IconTexture.mainTexture = m_GuildPointTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -3;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.FriendshipValue:
                    {
                        m_IconTexture.mainTexture = m_FriendshipTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -4;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.PVPPoint:
                    {
                        m_IconTexture.mainTexture = m_PVPPointTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -5;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.ExpeditionPoint:
                    {
                        m_IconTexture.mainTexture = m_ExpeditionPointTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -6;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.Money:
                    {
                        m_IconTexture.mainTexture = m_MoneyTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -7;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.Ticket:
                    {
                        m_IconTexture.mainTexture = m_TicketTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -8;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.RealtimePoint:
                    {
                        m_IconTexture.mainTexture = m_RealTimeTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -9;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.SilverEscortPoint:
                    {
                        m_IconTexture.mainTexture = m_SilverEscortPointTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -10;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
                case AttachmentKind.GoldEscortPoint:
                    {
                        m_IconTexture.mainTexture = m_GoldEscortPointTexture;
                        m_TextLabel.text = "x" + mail.m_Attachment.m_Amount;
                        m_LastCardID = -11;
                        m_LastItemAmount = mail.m_Attachment.m_Amount;
                    }
                    break;
            }
        } 
    }

    /// <summary>
    /// Forwards the values remembered by SetUp. Before SetUp, or after a kind the switch does not
    /// handle, both are 0.
    /// </summary>
    public void OnIconClick()
    {
        if(m_EventIconClick != null)
        {
            m_EventIconClick(m_LastCardID, m_LastItemAmount);
        }
    }

    private void SetUpCard(int cardID, int amount)
    {
        // An unknown card id leaves the label, frame and icon as the prefab set them.
        if (!CommonData.Instance.CardInfoTable.Data.ContainsKey(cardID))
        {
            return;
        }
        string iconName = CommonData.Instance.CardInfoTable.Data[cardID].Appearance.HeadIcon;
        string cardName = CommonData.Instance.CardInfoTable.Data[cardID].Name;
        // Name and amount are joined with no space, so an amount of 2 shows the name followed by
        // "x2".
        m_TextLabel.text = cardName + "x" + amount;

		int quality = CommonData.Instance.CardInfoTable.Data[cardID].Quality;
		// Qualities 0 to 4 each choose a matching frame and back sprite pair. Any other value
		// keeps the prefab's sprites, but the icon still loads.
		switch( quality )
		{
			case 0 :
			{
				m_FrameSprite.spriteName = "k02_p7";
				m_BackSprite.spriteName = "k02_p7_back";
			}
			break;

		case 1 :
			{
				m_FrameSprite.spriteName = "k02_p8";
				m_BackSprite.spriteName = "k02_p8_back";
			}
			break;

		case 2 :
			{
				m_FrameSprite.spriteName = "k02_p9";
				m_BackSprite.spriteName = "k02_p9_back";
			}
			break;

		case 3:
			{
				m_FrameSprite.spriteName = "k02_p10";
				m_BackSprite.spriteName = "k02_p10_back";
			}
			break;

		case 4 :
			{
				m_FrameSprite.spriteName = "k02_p11";
				m_BackSprite.spriteName = "k02_p11_back";
			}break;
        }
        _GetCardIconAsset(iconName);
    }

    private void _GetCardIconAsset(string iconName)
    {
        // Icon names are relative to this folder. The retry path strips the same prefix, so
        // "Texture/Icon/abc" becomes "abc" and is rebuilt to the same path.
        string homeName = "Texture/Icon/";
        string iconAssetName = homeName + iconName;
        m_TempIconName = iconAssetName;

        ABAssetModel.Listener iconListener = new ABAssetModel.Listener();
        iconListener.onLoadComplete = _LoadIconTextureComplete;
        iconListener.onLoadError = _LoadIconTextureError;

        List<string> iconAssetNameList = new List<string>();
        iconAssetNameList.Add(iconAssetName);
        // Queues a one-item list. The callbacks get an index into it, which both handlers ignore.
        s_AssetModel.InceptTask(iconAssetNameList, iconListener, false);
    }

    private void _LoadIconTextureComplete(int index)
    {
        // After an error, the next completion reloads the icon, at most m_TimeRetry (3) times in
        // all. After that, whatever the model holds for the name is assigned.
        if (m_GetError && m_TimeRetry > 0)
        {
            m_TimeRetry -= 1;
            m_GetError = false;
            _GetCardIconAsset(m_TempIconName.Substring("Texture/Icon/".Length));
        }
        else
        {
            // The result is cast with as, so anything that is not a Texture sets mainTexture to
            // null.
            m_IconTexture.mainTexture = s_AssetModel.GetAsset(m_TempIconName) as Texture;
        }
    }

    private void _LoadIconTextureError(int index, string error)
    {
        // The flag is cleared when the retry starts, so a later good load is not retried.
        m_GetError = true;
        Debug.LogWarning(m_TempIconName + "is Load error :" + error);
    }


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

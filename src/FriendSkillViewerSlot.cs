/*
 * Displays one friend-skill entry: three card viewers for its cards, its tip name, one or two gain
 * labels, and a highlighted look when every shown card is available. SetUp fills the viewers first
 * and then derives the active state from them, so the order of its steps matters. A viewer counts
 * as available when the card's hundred-block is in the album or matches the given friend card.
 * Clicks on the group button and on the card viewers are passed on through the two public
 * delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class FriendSkillViewerSlot : MonoBehaviour
{
    public UILabel m_SkillNameLabel = null;

    //type0
    public GameObject m_SkillBufInfoType0 = null;
    public UILabel m_SkillBufInfoType0Label = null;

    //type1
    public GameObject m_SkillBufInfoType1 = null;
    public UILabel m_SkillBufInfoType1Label0 = null;
    public UILabel m_SkillBufInfoType1Label1 = null;

    public UIButton m_GroupButton = null;
    public UISprite m_FrameSprite = null;

    public GameObject m_UISkillActived = null;
    public UISprite m_UISkillActivedSprite = null;

    /// <summary>
    /// 0 means no friend card; SetUp then checks the album only.
    /// </summary>
    private int m_FriendCardID = 0;
    private bool m_IsPVPMode = false;

    private bool m_IsSkillActived = false;
    public FriendSkillViewerSlot.EventGroupButtonClick m_EventGroupButtonClick = null;
    public FriendSkillViewerSlot.EventCardViewerClicked m_EventCardViewerClicked = null;

    private FriendSkillTableEntry m_Entry;
    public FriendSkillTableEntry Entry
    {
        get
        {
            return m_Entry;
        }
    }

    /// <summary>
    /// Card group read by _FindCardInCurrentCardGroup when not in PVP mode.
    /// </summary>
    private int m_CurrentGroupIndex;

    /// <summary>
    /// SetUp reads indices 0 to 2, so this list needs at least three viewers.
    /// </summary>
    public List<CardViewer> m_CardViewerList = new List<CardViewer>();

    public int FriendCardID
    {
        get
        {
            return m_FriendCardID;
        }
    }
    
    //groupButton change
    public void OnGroupButtonClick()
    {
        if (m_EventGroupButtonClick != null)
        {
            m_EventGroupButtonClick(this);
        }
    }//end groupButton change
    
    public void ChangeToLevelInfoPageMode()
    {
        m_GroupButton.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Fills the viewers before calling IsSkillActived, because that check reads their
    /// IsDefaultImage flags.
    /// </summary>
    public void SetUp(FriendSkillTableEntry entry, int groupIndex, int friendCardID, bool isPVPMode)
    {
        m_Entry = entry;
        m_CurrentGroupIndex = groupIndex;
        m_FriendCardID = friendCardID;
        m_IsPVPMode = isPVPMode;

        if (friendCardID == 0)
        {
            _SetUpCardInfo(entry.m_MainCardID, m_CardViewerList[0]);
            _SetUpCardInfo(entry.m_FriendCardID0, m_CardViewerList[1]);
            _SetUpCardInfo(entry.m_FriendCardID1, m_CardViewerList[2]);
        }
        else
        {
            _SetUpCardInfo(entry.m_MainCardID, m_CardViewerList[0], friendCardID);
            _SetUpCardInfo(entry.m_FriendCardID0, m_CardViewerList[1], friendCardID);
            _SetUpCardInfo(entry.m_FriendCardID1, m_CardViewerList[2], friendCardID);
        }

        // The dictionary indexer requires m_Tip to be a key of the tip table.
        FriendSkillTipTableEntry tipEntry = CommonData.Instance.FriendSkillTipTable.Data[entry.m_Tip];
        if (tipEntry != null)
        {
            m_SkillNameLabel.text = tipEntry.m_Tip;
        }

        //technical
        if (entry.m_GainType1 == 0)
        {
            m_SkillBufInfoType0.SetActive(true);
            m_SkillBufInfoType1.SetActive(false);
            _SetUpSkillBufInfoLabel(m_SkillBufInfoType0Label, entry.m_GainType0, entry.m_GainValue0);
        }
        else
        {
            m_SkillBufInfoType0.SetActive(false);
            m_SkillBufInfoType1.SetActive(true);

            _SetUpSkillBufInfoLabel(m_SkillBufInfoType1Label0, entry.m_GainType0, entry.m_GainValue0);
            _SetUpSkillBufInfoLabel(m_SkillBufInfoType1Label1, entry.m_GainType1, entry.m_GainValue1);
        }

        //is actived
        if (IsSkillActived())
        {
            m_SkillNameLabel.color = new Color(1.0f, 0.972f, 0.0f);
            m_SkillNameLabel.applyGradient = true;

            if (entry.m_GainType1 == 0)
            {
                m_SkillBufInfoType0Label.color = Color.green;
            }
            else
            {
                m_SkillBufInfoType1Label0.color = Color.green;
                m_SkillBufInfoType1Label1.color = Color.green;
            }

            m_GroupButton.gameObject.SetActive(false);

            m_FrameSprite.gameObject.SetActive(false);

            // The activated badge takes its sprite atlas from the language-specific atlas.
            UIAtlas atlasLanguage = CommonData.Instance.AtlasLanguage("Name");
            m_UISkillActivedSprite.atlas = atlasLanguage;

            m_IsSkillActived = true;
        }
        else
        {
            m_SkillNameLabel.color = new Color(0.392f, 0.392f, 0.392f);
            m_SkillNameLabel.applyGradient = false;
            if (entry.m_GainType1 == 0)
            {
                m_SkillBufInfoType0Label.color = new Color(0.392f, 0.392f, 0.392f);
            }
            else
            {
                m_SkillBufInfoType1Label0.color = new Color(0.392f, 0.392f, 0.392f);
                m_SkillBufInfoType1Label1.color = new Color(0.392f, 0.392f, 0.392f);
            }

            m_GroupButton.gameObject.SetActive(true);

            m_FrameSprite.gameObject.SetActive(true);

            m_IsSkillActived = false;
        }

        m_UISkillActived.SetActive(m_IsSkillActived);

        // Assigning with = replaces any earlier handler, so calling SetUp again does not stack
        // handlers.
        for (int i = 0; i < m_CardViewerList.Count; i++)
        {
            m_CardViewerList[i].m_EventClicked = OnCardViewerClicked;
        }
    }//end set up

    public bool IsSkillActived()
    {
        // True unless an active viewer has IsDefaultImage false. Hidden viewers, such as those for
        // ID 0, are skipped, and an empty list gives true.
        bool retVal = true;
        for (int i = 0; i < m_CardViewerList.Count; i++)
        {
            if (m_CardViewerList[i].gameObject.activeSelf)
            {
                if (m_CardViewerList[i].IsDefaultImage == false)
                {
                    retVal = false;
                    break;
                }
            }
        }

        return retVal;
    }

    //是不是检查card划分
    private bool _IsCharacter(int id)
    {
        // True for 100000 <= id < 200000.
        return (id >= 100000 && id < 200000);
    }

    //需要计算skill tipType的卡 模糊寻找
    private Card _FindCardInCardGroup(int id)
    {
        Card retVal = null;

        for (int i = 0; i < GameApp.Instance.SelfData.CardGroupDataList.Count; i++)
        {
            for (int j = 0; j < GameApp.Instance.SelfData.CardGroupDataList[i].Count; j++)
            {
                if (GameApp.Instance.SelfData.CardGroupDataList[i][j] == null)
                    continue;

                // Matches on the hundred-block, so 123456 and 123499 find each other.
                if (GameApp.Instance.SelfData.CardGroupDataList[i][j].InfoID / 100 == id / 100)
                {
                    retVal = GameApp.Instance.SelfData.CardGroupDataList[i][j];
                    break;
                }
            }
            if (retVal != null)
                break;
        }

        return retVal;
    }

    //在卡册中依InfoID模糊寻找
    private Card _FindCardByInfoID(int id)
    {
        Card retVal = null;

        foreach (KeyValuePair<string, Card> o in GameApp.Instance.SelfData.CardAlbum)
        {
            if (o.Value.InfoID / 100 == id / 100)
            {
                retVal = o.Value;
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// A card found in the album is shown with IsDefaultImage true. If it is not found,
    /// IsDefaultImage is false and the viewer's active state is left unchanged.
    /// </summary>
    private void _SetUpCardInfo(int id, CardViewer cardViewer)
    {
        Card defaultCard = null;

        if (id != 0)
        {
            defaultCard = _FindCardByInfoID(id);
            if (defaultCard != null)
            {
                cardViewer.gameObject.SetActive(true);
                cardViewer.SetUp(id);
                cardViewer.IsDefaultImage = true;
            }
            else
            {
                cardViewer.SetUp(id);
                cardViewer.IsDefaultImage = false;
            }
        }
        else
        {
            cardViewer.gameObject.SetActive(false);
        }
    }

    private void _SetUpCardInfo(int id, CardViewer cardViewer, int friendCardID)
    {
        Card defaultCard = null;

        if (id != 0)
        {
            // The friend's card counts as available without any album lookup.
            if (id / 100 == friendCardID / 100)
            {
                cardViewer.gameObject.SetActive(true);
                cardViewer.SetUp(id);
                cardViewer.IsDefaultImage = true;
            }
            else
            {
                defaultCard = _FindCardByInfoID(id);
                if (defaultCard != null)
                {
                    cardViewer.gameObject.SetActive(true);
                    cardViewer.SetUp(id);
                    cardViewer.IsDefaultImage = true;
                }
                else
                {
                    cardViewer.SetUp(id);
                    cardViewer.IsDefaultImage = false;
                }
            }
        }
        else
        {
            cardViewer.gameObject.SetActive(false);
        }
    }

    private Card _FindCardInCurrentCardGroup(int id)
    {
        Card retVal = null;
        int cardGroupID = 0;
        // PVP mode reads the group index from Pvp.cardGroupId instead of the stored index.
        if (m_IsPVPMode)
        {
            cardGroupID = Pvp.cardGroupId;
        }
        else
        {
            cardGroupID = m_CurrentGroupIndex;
        }

        for (int j = 0; j < GameApp.Instance.SelfData.CardGroupDataList[cardGroupID].Count; j++)
        {
            if (GameApp.Instance.SelfData.CardGroupDataList[cardGroupID][j] == null)
                continue;

            if (GameApp.Instance.SelfData.CardGroupDataList[cardGroupID][j].InfoID / 100 == id / 100)
            {
                retVal = GameApp.Instance.SelfData.CardGroupDataList[cardGroupID][j];
                break;
            }
        }

        return retVal;
    }

    private bool _IsActivedInInCurrentCardGroup(FriendSkillTableEntry entry, int friendCardID)
    {
        // Example: friendCardID 300457 gives 300400. A required card missing from the group passes
        // only when it equals that value, and any other missing card makes the result false.
        int cardbookID = (friendCardID / 100) * 100;
        if (entry.m_MainCardID != 0 && _FindCardInCurrentCardGroup(entry.m_MainCardID) == null)
        {
            if (cardbookID == 0)
            {
                return false;
            }
        
            if(cardbookID != entry.m_MainCardID)
            {
                return false;
            }
        }

        if (entry.m_FriendCardID0 != 0 && _FindCardInCurrentCardGroup(entry.m_FriendCardID0) == null)
        {
            if (cardbookID == 0)
            {
                return false;
            }
        
            if(cardbookID != entry.m_FriendCardID0)
            {
                return false;
            }
        }

        if (entry.m_FriendCardID1 != 0 && _FindCardInCurrentCardGroup(entry.m_FriendCardID1) == null)
        {
            if (cardbookID == 0)
            {
                return false;
            }
        
            if(cardbookID != entry.m_FriendCardID1)
            {
                return false;
            }
        }

        return true;
    }

    private void _SetUpSkillBufInfoLabel(UILabel label, int gainType, int gainValue)
    {
        // An unknown gain type leaves the label's text as it was.
        switch (gainType)
        {
            case 1:
                label.text = CommonData.Instance.TranslatedString(5000371) + gainValue.ToString() + "%"; ;
                break;
            case 2:
                label.text = CommonData.Instance.TranslatedString(5000373) + gainValue.ToString() + "%"; ;
                break;
            case 3:
                label.text = CommonData.Instance.TranslatedString(5000374) + gainValue.ToString() + "%"; ;
                break;
            case 4:
                label.text = CommonData.Instance.TranslatedString(5000372) + gainValue.ToString() + "%"; ;
                break;
            default:
                break;
        }
    }

    private void OnCardViewerClicked(CardViewer cardViewer)
    {
        if (m_EventCardViewerClicked != null)
        {
            m_EventCardViewerClicked(cardViewer);
        }
    }

    public delegate void EventGroupButtonClick(FriendSkillViewerSlot slot);
    public delegate void EventCardViewerClicked(CardViewer cardViewer);
}

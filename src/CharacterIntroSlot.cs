/*
 * One friend-skill row, made of up to three CardViewers for the main card and two friend cards,
 * the skill name and one or two buff labels. SetUp shows a viewer in color when the player owns a
 * card of the same hundred-ID group, in gray when not, and hides it for ID 0. It then reads
 * IsSkillActived to color the labels. Clicks on any viewer are forwarded through m_EventSlotClick
 * as a click on this slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterIntroSlot : MonoBehaviour
{
    public delegate void EventSlotClick(CharacterIntroSlot slot);

    public UILabel m_SkillNameLabel;
    public GameObject m_SkillBufInfoType0;
    public UILabel m_SkillBufInfoType0Label;
    public GameObject m_SkillBufInfoType1;
    public UILabel m_SkillBufInfoType1Label0;
    public UILabel m_SkillBufInfoType1Label1;
    public UISprite m_FrameSprite;
    /// <summary>
    /// Needs at least three viewers, in the order main, friend 0, friend 1.
    /// </summary>
    public List<CardViewer> m_CardViewerList = new List<CardViewer>();
    /// <summary>
    /// Holds the result of the check made during the last SetUp.
    /// </summary>
    private bool m_IsSkillActived = false;
    public EventSlotClick m_EventSlotClick;
    private FriendSkillTableEntry m_Entry;

    public FriendSkillTableEntry Entry 
    {
        get { return m_Entry; }
    }

	// Use this for initialization
	void Start() 
    {

	}
	
	// Update is called once per frame
	void Update() 
    {
	}

    public void SetUp(FriendSkillTableEntry entry)
    {
        m_Entry = entry;
        // The viewers are set up before IsSkillActived reads their IsDefaultImage state below.
        _SetUpCardInfo(entry.m_MainCardID, m_CardViewerList[0]);
        _SetUpCardInfo(entry.m_FriendCardID0, m_CardViewerList[1]);
        _SetUpCardInfo(entry.m_FriendCardID1, m_CardViewerList[2]);

        // 設定一下Label
        FriendSkillTipTableEntry tipEntry = CommonData.Instance.FriendSkillTipTable.Data[entry.m_Tip];
        if (tipEntry != null)
        {
            m_SkillNameLabel.text = tipEntry.m_Tip;
        }

        // 判斷一下GainType的數目,設定好加成的數值
        if (entry.m_GainType1 == 0)
        {
            m_SkillBufInfoType0.SetActive(true);
            m_SkillBufInfoType1.SetActive(false);
            _SetUpSkillBufInfoLabel(m_SkillBufInfoType0Label, entry.m_GainType0, entry.m_GainValue0);
            m_SkillBufInfoType0Label.color = Color.white;
        }
        else
        {
            m_SkillBufInfoType0.SetActive(false);
            m_SkillBufInfoType1.SetActive(true);
            _SetUpSkillBufInfoLabel(m_SkillBufInfoType1Label0, entry.m_GainType0, entry.m_GainValue0);
            _SetUpSkillBufInfoLabel(m_SkillBufInfoType1Label1, entry.m_GainType1, entry.m_GainValue1);
            m_SkillBufInfoType1Label0.color = Color.white;
            m_SkillBufInfoType1Label1.color = Color.white;
        }

        // When active, the name is yellow with a gradient and the buffs are green; otherwise the
        // name and buffs use gray 0.392. The frame sprite is hidden in both cases.
        if (IsSkillActived())
        {
            m_SkillNameLabel.color = new Color(1.0f, 0.972f, 0.0f);
            m_SkillNameLabel.applyGradient = true;
            // When triggered friendship skills, skill ( both name and content ) color changes to green
            if (entry.m_GainType1 == 0)
            {
                m_SkillBufInfoType0Label.color = Color.green;
            }
            else
            {
                m_SkillBufInfoType1Label0.color = Color.green;
                m_SkillBufInfoType1Label1.color = Color.green;
            }
            m_FrameSprite.gameObject.SetActive(false);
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
            m_FrameSprite.gameObject.SetActive(false);
            m_IsSkillActived = false;
        }
    }

    /// <summary>
    /// Returns true unless some active viewer shows the gray image. Inactive viewers are skipped,
    /// so a slot whose viewers are all hidden counts as active.
    /// </summary>
    public bool IsSkillActived()
    {
        bool skillActived = true;

        for (int i = 0; i < m_CardViewerList.Count; ++i)
        {
            CardViewer cardViewer = m_CardViewerList[i];

            if (!cardViewer.gameObject.activeSelf)
            {
                continue;
            }

            if (!cardViewer.IsDefaultImage)
            {
                skillActived = false;
                break;
            }
        }
        return skillActived;
    }

    public void OnCardViewerClick(CardViewer cardViewer)
    {
        OnSlotClick();
    }

    public void OnSlotClick()
    {
        if (m_EventSlotClick != null)
        {
            m_EventSlotClick(this);
        }
    }

    /// <summary>
    /// ID 0 hides the viewer. An owned card activates the viewer and shows it in color. An unowned
    /// card is shown gray and keeps the viewer's current active state. The click handler is
    /// assigned in every case.
    /// </summary>
    private void _SetUpCardInfo(int id, CardViewer cardViewer)
    {
        Game.Card targetCard = null;
        if (id != 0)
        {
            // 透過id找到現存的card
            targetCard = _FindCardByInfoID(id);
            if (targetCard != null)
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

        cardViewer.m_EventClicked = OnCardViewerClick;
    }

    /// <summary>
    /// Matches on the ID divided by 100 with integer division, so 10203 and 10299 both give 102 and
    /// count as the same card; the first match in CardAlbum order wins.
    /// </summary>
    private Game.Card _FindCardByInfoID(int id)
    {
        Game.Card targetCard = null;
        // 去自己資料庫中比對有無此ID
        foreach (var item in Game.GameApp.Instance.SelfData.CardAlbum)
        {
            if ((item.Value.InfoID / 100) == (id / 100))
            {
                targetCard = item.Value;
                break;
            }
        }

        return targetCard;
    }

    private void _SetUpSkillBufInfoLabel(UILabel label, int gainType, int gainValue)
    {
        // Gain types 1–4 write a translated prefix, the value and "%"; type 2 with value 15, for
        // example, gives string 5000373 followed by "15%". Any other type leaves the label text as
        // it was.
        switch (gainType)
        {
            case 1:
                label.text = CommonData.Instance.TranslatedString(5000371) + gainValue.ToString() + "%";
                break;
            case 2:
                label.text = CommonData.Instance.TranslatedString(5000373) + gainValue.ToString() + "%";
                break;
            case 3:
                label.text = CommonData.Instance.TranslatedString(5000374) + gainValue.ToString() + "%";
                break;
            case 4:
                label.text = CommonData.Instance.TranslatedString(5000372) + gainValue.ToString() + "%";
                break;
        }
    }
}

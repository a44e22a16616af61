/*
 * Shows a card's information panel, with one CharacterIntroSlot per friend skill in the card's
 * group. SetInfo shows the card's introduction text. SetInfoForFriendSkill instead builds the info
 * text from each skill's detail template. The group ID is the card ID rounded down to a multiple
 * of 100, and slots are stacked 110 units apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterIntroViewer : MonoBehaviour
{
    public UILabel m_Title;
    public UILabel m_Info;

    public Object m_SlotPrefab;
    public GameObject m_SlotBasePos;
    public UILabel m_FriendSkillTitleLabel;

    private List<CharacterIntroSlot> m_SlotList = new List<CharacterIntroSlot>();

    public List<CharacterIntroSlot> SlotList 
    {
        get { return m_SlotList; }
    }

	// Use this for initialization
	void Start() 
    {
        m_FriendSkillTitleLabel.text = CommonData.Instance.TranslatedString(5066064);
    }
	
	// Update is called once per frame
	void Update() 
    {
	    
	}



    public void UpdateInfoTextForFriendSkill(List<FriendSkillTableEntry> entryList)
    {
        // Rebuilds the text from empty: the translated header comes first, then each entry's
        // detail text on its own line.
        m_Info.text = string.Empty;

        string tips = CommonData.Instance.TranslatedString(5066401);
        // Translated texts carry a literal "/n", which is turned into a real newline here.
        m_Info.text += tips.Replace("/n", "\n");

        for (int i = 0; i < entryList.Count; ++i)
        {
            string detailText = CommonData.Instance.TranslatedString(entryList[i].m_DetailTip);
            detailText = detailText.Replace("/n", "\n");
            FriendSkillTipTableEntry tipEntry = CommonData.Instance.FriendSkillTipTable.Data[entryList[i].m_Tip];
            // <$t> gets the skill's tip name, and <$t1> to <$t3> get the names of the main card
            // and the two friend cards, or empty text when that ID is zero.
            detailText = detailText.Replace("<$t>", tipEntry.m_Tip);


            if (entryList[i].m_MainCardID != 0)
            {
                detailText = detailText.Replace("<$t1>", CommonData.Instance.CardInfoTable.Data[entryList[i].m_MainCardID].Name);
            }
            else
            {
                detailText = detailText.Replace("<$t1>", string.Empty);
            }
            if (entryList[i].m_FriendCardID0 != 0)
            {
                detailText = detailText.Replace("<$t2>", CommonData.Instance.CardInfoTable.Data[entryList[i].m_FriendCardID0].Name);
            }
            else
            {
                detailText = detailText.Replace("<$t2>", string.Empty);
            }

            if (entryList[i].m_FriendCardID1 != 0)
            {
                detailText = detailText.Replace("<$t3>", CommonData.Instance.CardInfoTable.Data[entryList[i].m_FriendCardID1].Name);
            }
            else
            {
                detailText = detailText.Replace("<$t3>", string.Empty);
            }

            m_Info.text += detailText + "\n";
        }
    }

    public void SetInfo(int cardID)
    {
        m_Title.text = CommonData.Instance.TranslatedString(5065011);
        int introductionIndex = CommonData.Instance.CardAppearanceTable.Data[cardID].Introduction;
        m_Info.text = CommonData.Instance.TranslatedString(introductionIndex);

        // For example, card 10237 gives group 10237 / 100 * 100 = 10200. Slots are appended
        // without removing earlier ones.
        List<FriendSkillTableEntry> entryList = CommonData.Instance.FriendSkillTable.FindGroupID(cardID / 100 * 100);
        if (entryList != null)
        {
            for (int i = 0; i < entryList.Count; ++i)
            {
                AddSlot(entryList[i]);
            }
        }
    }

    public void SetInfoForFriendSkill(int cardID)
    {
        m_Title.text = CommonData.Instance.TranslatedString(5066402);
        m_Title.gameObject.GetComponent<LabelReader>().enabled = false;

        List<FriendSkillTableEntry> entryList = CommonData.Instance.FriendSkillTable.FindGroupID(cardID / 100 * 100);
        if (entryList != null)
        {
            for (int i = 0; i < entryList.Count; ++i)
            {
                AddSlot(entryList[i]);
            }
            // An empty group clears the title, while a null list leaves the translated title in
            // place.
            if (entryList.Count != 0)
            {
                UpdateInfoTextForFriendSkill(entryList);
            }
            else
            {
                m_Title.text = string.Empty;
            }
        }

    }

    public void AddSlot(FriendSkillTableEntry entry)
    {
        GameObject slotTrans = Instantiate(m_SlotPrefab) as GameObject;
        if (slotTrans == null)
        {
            return;
        }

        slotTrans.transform.parent = m_SlotBasePos.transform;
        // Slots step 110 units down, so the third slot sits at y -220 and is named "Slot2".
        slotTrans.transform.localPosition = new Vector3(0, -110.0f * m_SlotList.Count, 0);
        slotTrans.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
        slotTrans.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        slotTrans.name = "Slot" + m_SlotList.Count;

        CharacterIntroSlot slot = slotTrans.GetComponent<CharacterIntroSlot>();
        if (slot != null)
        {
            m_SlotList.Add(slot);
            slot.SetUp(entry);
            for (int i = 0; i < slot.m_CardViewerList.Count; ++i)
            {
                // Every viewer in the slot uses this object as its message box root, so tips
                // raised by card clicks appear under this viewer.
                slot.m_CardViewerList[i].m_MessageBoxRoot = gameObject;
            }
        }
    }
}

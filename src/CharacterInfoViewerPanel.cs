/*
 * Lists the friend skills of one group as FriendSkillViewerSlot rows stacked downward, each set up
 * with the player's current group ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInfoViewerPanel : MonoBehaviour
{
    public Object m_SlotPrefab;
    public GameObject m_SlotBasePos;

    private List<FriendSkillViewerSlot> m_SlotList = new List<FriendSkillViewerSlot>();

	// Use this for initialization
	void Start() 
    {
	}
	
	// Update is called once per frame
	void Update()
    {
	}

    public void SetUp(int id)
    {
        
        // A null list adds nothing; repeated SetUp calls append after the rows already present.
        List<FriendSkillTableEntry> entryList = CommonData.Instance.FriendSkillTable.FindGroupID(id);
        if (entryList != null)
        {
            for (int i = 0; i < entryList.Count; ++i)
            {
                AddSlot(entryList[i]);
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
        // Rows step 140 units down, so the third slot (count 2) sits at y -280 and is named
        // "Slot2". A prefab without FriendSkillViewerSlot stays parented but is not counted.
        slotTrans.transform.localPosition = new Vector3(0.0f, -140.0f * m_SlotList.Count, 0.0f);
        slotTrans.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
        slotTrans.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        slotTrans.name = "Slot" + m_SlotList.Count;

        FriendSkillViewerSlot slot = slotTrans.GetComponent<FriendSkillViewerSlot>();
        if (slot != null)
        {
            m_SlotList.Add(slot);
            slot.SetUp(
                entry,
                Game.GameApp.Instance.SelfData.CurrentGroupID,
                0,
                false);
        }
    }
}

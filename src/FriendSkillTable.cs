/*
 * Builds friend-skill combos from table rows and answers which combos a set of card IDs switches
 * on. When loading completes, _OnTableLoadFinished indexes every entry under its main card ID and
 * its first two friend card IDs. The lookups all start from that index: FindGroupID gathers
 * candidate entries, FindGroupIDAndActived keeps those whose required cards are all present, and
 * FindFriendActivedFriendSkill compares the result with and without one extra card. The backpack
 * variants and UpdateCardFriendSkillList take card IDs from the player's card album, reduced to
 * their hundred-block, and UpdateCardFriendSkillList writes skill IDs back into the album cards'
 * FriendSkill lists.
 */
using System.Collections.Generic;
using Game;

public class FriendSkillTable : GUtTable
{
    /// <summary>
    /// Every entry the table creates, keyed by its row key and filled by _MakeEntry.
    /// </summary>
    private Dictionary<int, FriendSkillTableEntry> m_FriendSkillMap = new Dictionary<int, FriendSkillTableEntry>();
    /// <summary>
    /// Maps a card ID to every entry naming it as main card, friend card 0 or friend card 1. Fields
    /// that are 0 are indexed as well, so key 0 collects all entries with an empty slot. An entry
    /// is added once per field, so one whose fields repeat appears twice in the same list.
    /// </summary>
    private Dictionary<int, List<FriendSkillTableEntry>> m_MainCardIDMap = new Dictionary<int, List<FriendSkillTableEntry>>();

    public FriendSkillTable(string fileName)
        : base(fileName)
    {
        // The index is empty until loading completes, so FindGroupID returns null for every ID
        // before then.
        OnComplete += _OnTableLoadFinished;
    }

    protected override GUtEntry _MakeEntry(int key)
    {
	    FriendSkillTableEntry foo = new FriendSkillTableEntry();
	    // Dictionary.Add throws on a repeated key, so two rows with the same key fail here instead
	    // of overwriting each other.
	    m_FriendSkillMap.Add(key, foo);

	    return foo;
    }
    public Dictionary<int, FriendSkillTableEntry> Data
    {
        get { return m_FriendSkillMap; }
    }

    //依据mainCardID找list
    public List<FriendSkillTableEntry> FindGroupID(int id)
    {
        // Returns null rather than an empty list for an unknown ID, so callers must check before
        // using the result.
        if (!m_MainCardIDMap.ContainsKey(id))
            return null;

        return m_MainCardIDMap[id];
    }

    //依据idlist里的ID找表中符合的群组post出表
    public List<FriendSkillTableEntry> FindGroupID(List<int> idList)
    {
        // Used as a set of skill IDs already returned; the value 0 is never read. An entry reached
        // through several IDs in idList is added only once.
        Dictionary<int, int> live = new Dictionary<int, int>();
        List<FriendSkillTableEntry> retVal = new List<FriendSkillTableEntry>();
        for(int i = 0; i < idList.Count; i++)
        {
            int listID = idList[i];
            if (!m_MainCardIDMap.ContainsKey(listID))
                continue;

            for (int j = 0; j < m_MainCardIDMap[idList[i]].Count; j++)
            {
                if (live.ContainsKey(m_MainCardIDMap[idList[i]][j].m_FriendSkillID))
                    continue;

                retVal.Add(m_MainCardIDMap[idList[i]][j]);
                live.Add(m_MainCardIDMap[idList[i]][j].m_FriendSkillID, 0);
            }
        }
        // Results follow the order of idList and then the order of each index list. The list is
        // empty, never null, when nothing matches.
        return retVal;
    }

    //把符合条件的群组中筛出激活的技能
    public List<FriendSkillTableEntry> FindGroupIDAndActived(List<int> idList)
    {
        // The candidates matched on at least one of their IDs. The loop below keeps only entries
        // where every required ID is present.
        List<FriendSkillTableEntry> list = FindGroupID(idList);

        //筛选加工（卡片ID为0时表示跳过）
        List<FriendSkillTableEntry> actived = new List<FriendSkillTableEntry>();
        bool isMainCardActived = false;
        bool isFriendCardActived0 = false;
        bool isFriendCardActived1 = false;
        // Example: an entry with main 100100, friend0 200300 and friend1 0 is kept for idList
        // {100100, 200300} and dropped for {100100}. All three flags are reassigned on every pass,
        // so nothing carries over between entries.
        for (int k = 0; k < list.Count; k++)
        {
            if (list[k].m_MainCardID == 0)
            {
                isMainCardActived = true;
            }
            else
            {
                isMainCardActived = _CheckIDInList(list[k].m_MainCardID, idList);
            }

            if (list[k].m_FriendCardID0 == 0)
            {
                isFriendCardActived0 = true;
            }
            else
            {
                isFriendCardActived0 = _CheckIDInList(list[k].m_FriendCardID0, idList);
            }

            if (list[k].m_FriendCardID1 == 0)
            {
                isFriendCardActived1 = true;
            }
            else
            {
                isFriendCardActived1 = _CheckIDInList(list[k].m_FriendCardID1, idList);
            }

            if (isMainCardActived && isFriendCardActived0 && isFriendCardActived1) actived.Add(list[k]);
        }

        return actived;
    }

    //找出加入friendID后才会激活、原本未激活的技能
    public List<FriendSkillTableEntry> FindFriendActivedFriendSkill(List<int> idList, int friendID)
    {
        // Works on a copy so that adding friendID below leaves the caller's list unchanged.
        List<int> exciseIDList = new List<int>(idList);
        List<FriendSkillTableEntry> activedOrigin = FindGroupIDAndActived(exciseIDList);

        exciseIDList.Add(friendID);
        List<FriendSkillTableEntry> activedTemp = FindGroupIDAndActived(exciseIDList);

        List<FriendSkillTableEntry> retVal = new List<FriendSkillTableEntry>();
        // Keeps the entries active with the friend but not without, matched by skill ID. Example:
        // origin {7}, temp {7, 9} gives {9}.
        for(int i = 0; i < activedTemp.Count; i++)
        {
            bool same = false;
            for(int j = 0; j < activedOrigin.Count; j++)
            {
                if(activedTemp[i].m_FriendSkillID == activedOrigin[j].m_FriendSkillID)
                {
                    same = true;
                    break;
                }
            }

            if(same == false)
                retVal.Add(activedTemp[i]);
        }

        return retVal;
    }

    //依照玩家背包里的idList反馈激活的技能表
    public List<FriendSkillTableEntry> FindGroupIDAndActivedFromBackpack()
    {
        List<int> idList = new List<int>();
        foreach (KeyValuePair<string, Card> o in GameApp.Instance.SelfData.CardAlbum)
        {
            // Integer division truncates the ID to its hundred-block, e.g. 123456 / 100 * 100 =
            // 123400, which is the form the table's card IDs are compared in.
            idList.Add(o.Value.Info.ID / 100 * 100);
        }

        return FindGroupIDAndActived(idList);
    }

    //找出加入friendID后才会激活、原本未激活的技能（背包限制）
    public List<FriendSkillTableEntry> FindFriendActivedFriendSkillFromBackpack(int friendID)
    {
        List<int> exciseIDList = new List<int>();
        foreach (KeyValuePair<string, Card> o in GameApp.Instance.SelfData.CardAlbum)
        {
            exciseIDList.Add(o.Value.Info.ID / 100 * 100);
        }

        return FindFriendActivedFriendSkill(exciseIDList, friendID);
    }

    public string GetGainTypeString(FriendSkillTableEntry entry)
    {
        string retVal = string.Empty;

        FriendSkillTipTableEntry friendSkillTipTableEntry = CommonData.Instance.FriendSkillTipTable.Data[entry.m_Tip];

        // Gain types 1 to 4 each pick a translated prefix, and the value gets a percent sign, e.g.
        // type 2 with value 15 gives the prefix followed by "15%". Any other type leaves retVal
        // empty.
        switch (entry.m_GainType0)
        {
            case 1:
                retVal = CommonData.Instance.TranslatedString(5000371) + entry.m_GainValue0 + "%"; ;
                break;
            case 2:
                retVal = CommonData.Instance.TranslatedString(5000373) + entry.m_GainValue0 + "%"; ;
                break;
            case 3:
                retVal = CommonData.Instance.TranslatedString(5000374) + entry.m_GainValue0 + "%"; ;
                break;
            case 4:
                retVal = CommonData.Instance.TranslatedString(5000372) + entry.m_GainValue0 + "%"; ;
                break;
            default:
                break;
        }

        // The second gain is appended after a space. If only this type is known, the result starts
        // with that space.
        switch (entry.m_GainType1)
        {
            case 1:
                retVal += " " + CommonData.Instance.TranslatedString(5000371) + entry.m_GainValue1 + "%"; ;
                break;
            case 2:
                retVal += " " + CommonData.Instance.TranslatedString(5000373) + entry.m_GainValue1 + "%"; ;
                break;
            case 3:
                retVal += " " + CommonData.Instance.TranslatedString(5000374) + entry.m_GainValue1 + "%"; ;
                break;
            case 4:
                retVal += " " + CommonData.Instance.TranslatedString(5000372) + entry.m_GainValue1 + "%"; ;
                break;
            default:
                break;
        }

        return retVal;
    }

    ///sub
    public string GetGainTypeStringForSub(FriendSkillTableEntry entry)
    {
        // Same layout as GetGainTypeString, but it uses a different set of translated prefixes.
        string retVal = string.Empty;

        FriendSkillTipTableEntry friendSkillTipTableEntry = CommonData.Instance.FriendSkillTipTable.Data[entry.m_Tip];

        switch (entry.m_GainType0)
        {
            case 1:
                retVal = CommonData.Instance.TranslatedString(5000440) + entry.m_GainValue0 + "%"; ;
                break;
            case 2:
                retVal = CommonData.Instance.TranslatedString(5000442) + entry.m_GainValue0 + "%"; ;
                break;
            case 3:
                retVal = CommonData.Instance.TranslatedString(5000443) + entry.m_GainValue0 + "%"; ;
                break;
            case 4:
                retVal = CommonData.Instance.TranslatedString(5000441) + entry.m_GainValue0 + "%"; ;
                break;
            default:
                break;
        }

        switch (entry.m_GainType1)
        {
            case 1:
                retVal += " " + CommonData.Instance.TranslatedString(5000440) + entry.m_GainValue1 + "%"; ;
                break;
            case 2:
                retVal += " " + CommonData.Instance.TranslatedString(5000442) + entry.m_GainValue1 + "%"; ;
                break;
            case 3:
                retVal += " " + CommonData.Instance.TranslatedString(5000443) + entry.m_GainValue1 + "%"; ;
                break;
            case 4:
                retVal += " " + CommonData.Instance.TranslatedString(5000441) + entry.m_GainValue1 + "%"; ;
                break;
            default:
                break;
        }

        return retVal;
    }

    //分配卡片应有技能列表
    public void UpdateCardFriendSkillList(Card card)
    {
        // card.ID must be an album key; otherwise only an error is logged and nothing is changed.
        if (GameApp.Instance.SelfData.CardAlbum.ContainsKey(card.ID))
        {
            //搜寻相关技能
            List<FriendSkillTableEntry> list = FindGroupID(card.InfoID / 100 * 100);

            //建立卡册中所有卡片ID集合
            List<string> backgroundCardIDList = new List<string>(GameApp.Instance.SelfData.CardAlbum.Keys);

            //建立infoid加id集合
            Dictionary<int, string> infoidToID = new Dictionary<int, string>();
            // Maps each hundred-block to the album key of the first General card met in that
            // block; later cards of the same block are ignored.
            for (int i = 0; i < backgroundCardIDList.Count; i++)
            {
                if (GameApp.Instance.SelfData.CardAlbum[backgroundCardIDList[i]].Info.Type == CardType.General
                    && !infoidToID.ContainsKey(GameApp.Instance.SelfData.CardAlbum[backgroundCardIDList[i]].InfoID / 100 * 100))
                {
                    infoidToID.Add(GameApp.Instance.SelfData.CardAlbum[backgroundCardIDList[i]].InfoID / 100 * 100, backgroundCardIDList[i]);
                }
            }

            //由存储表找出所有需要的（保证唯一）
            if (list != null)
            {
                // Collects, once each, every card named by the related entries (including
                // FriendCardID2) that the album holds as a General card.
                Dictionary<int, string> existCardList = new Dictionary<int, string>();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].m_MainCardID != 0 && !existCardList.ContainsKey(list[i].m_MainCardID)
                        && infoidToID.ContainsKey(list[i].m_MainCardID))
                        existCardList.Add(list[i].m_MainCardID, infoidToID[list[i].m_MainCardID]);

                    if (list[i].m_FriendCardID0 != 0 && !existCardList.ContainsKey(list[i].m_FriendCardID0)
                        && infoidToID.ContainsKey(list[i].m_FriendCardID0))
                        existCardList.Add(list[i].m_FriendCardID0, infoidToID[list[i].m_FriendCardID0]);

                    if (list[i].m_FriendCardID1 != 0 && !existCardList.ContainsKey(list[i].m_FriendCardID1)
                        && infoidToID.ContainsKey(list[i].m_FriendCardID1))
                        existCardList.Add(list[i].m_FriendCardID1, infoidToID[list[i].m_FriendCardID1]);

                    if (list[i].m_FriendCardID2 != 0 && !existCardList.ContainsKey(list[i].m_FriendCardID2)
                        && infoidToID.ContainsKey(list[i].m_FriendCardID2))
                        existCardList.Add(list[i].m_FriendCardID2, infoidToID[list[i].m_FriendCardID2]);
                }

                //为需要处理的卡片分配应有技能
                List<int> existCardIDList = new List<int>(existCardList.Keys);
                for (int i = 0; i < existCardIDList.Count; i++)
                {
                    // For each such card, the skill list is cleared first so stale skills vanish.
                    // It is then refilled with the skill IDs of entries indexed under that card
                    // that are also active for the whole album.
                    if (GameApp.Instance.SelfData.CardAlbum.ContainsKey(existCardList[existCardIDList[i]]))
                    {
                        GameApp.Instance.SelfData.CardAlbum[existCardList[existCardIDList[i]]].FriendSkill.Clear();
                        List<FriendSkillTableEntry> enableSkillList = FindGroupID(existCardIDList[i]);
                        List<FriendSkillTableEntry> myAlbumEnableSkillList = FindGroupIDAndActivedFromBackpack();
                        if (enableSkillList != null && myAlbumEnableSkillList != null)
                        {
                            for (int j = 0; j < enableSkillList.Count; j++)
                            {
                                for (int k = 0; k < myAlbumEnableSkillList.Count; k++)
                                {
                                    if (enableSkillList[j].m_FriendSkillID == myAlbumEnableSkillList[k].m_FriendSkillID)
                                    {
                                        GameApp.Instance.SelfData.CardAlbum[existCardList[existCardIDList[i]]].FriendSkill.Add(enableSkillList[j].m_FriendSkillID);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogError("The card is not in CardAlbum!");
        }
    }

    /// <summary>
    /// Linear scan that stops at the first match; an empty list gives false.
    /// </summary>
    private bool _CheckIDInList(int srcID, List<int> idList)
    {
        bool retVal = false;

        for (int i = 0; i < idList.Count; i++)
        {
            if (srcID == idList[i])
            {
                retVal = true;
                break;
            }
        }

        return retVal;
    }

    //表中群组索引建立
    private void _OnTableLoadFinished(bool isOK)
    {
        // Cleared first so that a repeated load rebuilds the index instead of appending
        // duplicates.
        m_MainCardIDMap.Clear();

        //由id建立群组
        foreach (KeyValuePair<int, FriendSkillTableEntry> tempEntry in m_FriendSkillMap)
        {
            _AddGroupIDIndex(tempEntry.Value.m_MainCardID, tempEntry.Value);
            _AddGroupIDIndex(tempEntry.Value.m_FriendCardID0, tempEntry.Value);
            _AddGroupIDIndex(tempEntry.Value.m_FriendCardID1, tempEntry.Value);
        }
    }
    /// <summary>
    /// Creates the list the first time an ID is seen and appends to it afterwards.
    /// </summary>
    private void _AddGroupIDIndex(int id, FriendSkillTableEntry entry)
    {
        if (!m_MainCardIDMap.ContainsKey(id))
        {
            List<FriendSkillTableEntry> list = new List<FriendSkillTableEntry>();
            list.Add(entry);

            m_MainCardIDMap.Add(id, list);
        }
        else
        {
            m_MainCardIDMap[id].Add(entry);
        }
    }
}

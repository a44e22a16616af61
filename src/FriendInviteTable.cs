/*
 * Loads friend-invite rows into a map keyed by row key, one FriendInviteEntry per key, each
 * holding an ID, title and content numbers, a level and three reward slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendInviteTable : GUtTable
{
    public Dictionary<int, FriendInviteEntry> m_mapEntry = new Dictionary<int, FriendInviteEntry>();

    public FriendInviteTable(string fn)
        : base(fn)
    {
    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        // A repeated key gets null instead of a new entry, so the map keeps the entry made for the
        // first row with that key.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        FriendInviteEntry ent = new FriendInviteEntry();
        m_mapEntry.Add(iKey, ent);

        return ent;
    }

    public Dictionary<int, FriendInviteEntry> Data
    {
        get
        {
            return this.m_mapEntry;
        }
    }
}

public class FriendInviteEntry : GUtEntry
{
    public int m_ID;
    public int m_Title;
    public int m_Content;
    public int m_Lv;

    public int[] m_RewardType;
    public int[] m_RewardID;
    public int[] m_RewardCount;

    public int rewardCount = 3;

    public override void Serialize(string[] sRow)
    {
        // Starting at -1 lets each ++index read the next column from 0: ID, title, content and
        // level take columns 0-3, then each reward slot takes three (type, id, count), so with
        // rewardCount 3 a row spans columns 0-12.
        int index = -1;
        m_RewardType = new int[rewardCount];
        m_RewardID = new int[rewardCount];
        m_RewardCount = new int[rewardCount];

        m_ID = _ToInt32(sRow, ++index, 0);
        m_Title = _ToInt32(sRow, ++index, 0);
        m_Content = _ToInt32(sRow, ++index, 0);
        m_Lv = _ToInt32(sRow, ++index, 0);

        for (int i = 0; i < rewardCount; i++)
        {
            m_RewardType[i] = _ToInt32(sRow, ++index, 0);
            m_RewardID[i] = _ToInt32(sRow, ++index, 0);
            m_RewardCount[i] = _ToInt32(sRow, ++index, 0);
        }
    }
}

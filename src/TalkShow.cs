/*
 * Indexes dialogue lines twice as they load, once by card id and once by monster id, each then by
 * dialogue Type. A line is picked from the matching list by weighted random choice. Card lookups
 * divide the incoming id by 100 first; monster lookups use it as given.
 */
using System;
using System.Collections.Generic;
using GLib;

/// <summary>
/// 卡片出场对话表
/// 
/// Id1	ID2	Type	Answer	chance	libraryen	uicontent
/// 卡片编号	卡片加强数色ID	出场顺序	回答方式	使用权重	语言库	UI文字
/// </summary>
public class TalkShow : GUtTable
{
    public enum Type
    {
        MainPage = 1,       // 主页面卡片说话
        StartRound = 2,     // 进图出现，说话
        EndRound = 3,       // 出图消失，说话
        Skill = 4,          // 成功释放技能说话
        Surpass = 5,        // 击杀时说话
        RankUp = 6,         // 卡片升级时说话
        MissionComplete = 7,// 完成任务时说话
        BossInStage = 8,    // 卡片打败图中的BOSS时会说话
        Combo50 = 9,        // 玩家Combo50后卡片会说话
        ChangePlayer = 10   // 换人卡片会说话
    }
    private Dictionary<int, Dictionary<Type, List<TalkShowEntry>>> cardDict = new Dictionary<int, Dictionary<Type, List<TalkShowEntry>>>();
    private Dictionary<int, Dictionary<Type, List<TalkShowEntry>>> monDict = new Dictionary<int, Dictionary<Type, List<TalkShowEntry>>>();

    public TalkShow(string fileName) : base(fileName)
    {
        OnEntryUpdate = values =>
        {
            TalkShowEntry e = new TalkShowEntry(values);
            if (!cardDict.ContainsKey(e.id))
            {
                cardDict[e.id] = new Dictionary<Type, List<TalkShowEntry>>();
            }
            if (!cardDict[e.id].ContainsKey(e.type))
            {
                cardDict[e.id][e.type] = new List<TalkShowEntry>();
            }
            cardDict[e.id][e.type].Add(e);

            if (!monDict.ContainsKey(e.monID))
            {
                monDict[e.monID] = new Dictionary<Type, List<TalkShowEntry>>();
            }
            if (!monDict[e.monID].ContainsKey(e.type))
            {
                monDict[e.monID][e.type] = new List<TalkShowEntry>();
            }
            monDict[e.monID][e.type].Add(e);
            return true;
        };
    }
    public void GetRandSound(int id, Type type, ref string soundName, ref int uiContent)
    {
        // Drops the last two digits by flooring: 12345 becomes 123.
        id = UnityEngine.Mathf.FloorToInt(id / 100f);
        if (cardDict.ContainsKey(id) && cardDict[id].ContainsKey(type))
        {
            int total = 0;
            cardDict[id][type].ForEach(entry => total += entry.chance);
            // Integer Random.Range excludes the upper bound, so random lies in 0..total-1. With
            // chances 1 and 3, a 0 picks the first entry and 1–3 pick the second.
            int random = UnityEngine.Random.Range(0, total);
            int curchance = 0;
            foreach (TalkShowEntry entry in cardDict[id][type])
            {
                // If every chance is 0, total and random are both 0 and no entry passes this test,
                // so the empty defaults below are set.
                if (random < (curchance += entry.chance))
                {
                    soundName = entry.sound;
                    uiContent = entry.uicontent;
                    return;
                }
            }
        }
        // Reached when nothing matches; both outputs are reset so values passed in by the caller
        // do not survive.
        soundName = string.Empty;
        uiContent = 0;
    }

    /// <summary>
    /// Same weighted pick as GetRandSound, but over monDict and without dividing the id.
    /// </summary>
    public void GetMonsterRandSound(int id, Type type, ref string soundName, ref int uiContent)
    {
        if (monDict.ContainsKey(id) && monDict[id].ContainsKey(type))
        {
            int total = 0;
            monDict[id][type].ForEach(entry => total += entry.chance);
            int random = UnityEngine.Random.Range(0, total);
            int curchance = 0;
            foreach (TalkShowEntry entry in monDict[id][type])
            {
                if (random < (curchance += entry.chance))
                {
                    soundName = entry.sound;
                    uiContent = entry.uicontent;
                    return;
                }
            }
        }
        soundName = string.Empty;
        uiContent = 0;
    }

    /// <summary>
    /// Returns every sound for the card and type in file order, or an empty list when there are
    /// none.
    /// </summary>
    public List<string> GetSound(int id, Type type)
    {
        id = UnityEngine.Mathf.FloorToInt(id / 100f);
        var sounds = new List<string>();
        if (cardDict.ContainsKey(id) && cardDict[id].ContainsKey(type))
        {
            foreach (TalkShowEntry entry in cardDict[id][type])
            {
                sounds.Add(entry.sound);
            }
        }
        return sounds;
    }

    public override string ToString()
    {
        // Serializes only the card index; monDict is not included.
        return CJsonHelper.FormatJson(CommandLine.Flatten(cardDict, false), "    ", int.MaxValue);
    }
}

/*
 * Loads the arena reward table row by row into a list of reward entries for each mode, and answers
 * which entry applies to a given mode and rank.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 竞技场的奖励表
/// </summary>
public class PvpReward : GUtTable
{
    //成员变量----------------------------------------------------------------
    private Dictionary<Pvp.PvpType, List<PvpRewardEntry>> dict = new Dictionary<Pvp.PvpType, List<PvpRewardEntry>>();

    //成员函数----------------------------------------------------------------
    public PvpReward(string fileName)
        : base(fileName)
    {
        // Each row is parsed as integers, so a non-numeric cell makes int.Parse throw. The entry
        // is then appended to its mode's list in load order.
        OnEntryUpdate = (strValue) =>
            {
                var i = new PvpRewardEntry((from s in strValue select int.Parse(s)).ToArray());

                if (!dict.ContainsKey(i.type)) dict[i.type] = new List<PvpRewardEntry>();
                dict[i.type].Add(i);

                return true;
            };
    }

    public PvpRewardEntry GetReward(Pvp.PvpType type, int rank)
    {
        // Picks the last entry in load order whose threshold rank is at or below the given rank.
        // With thresholds 1, 11, 51 and rank 20, entries 1 and 11 match and 11 is returned.
        return rank <= 0 || !dict.ContainsKey(type) ? null : dict[type].LastOrDefault(i => rank >= i.rank);
    }

    public override string ToString()
    {
        return CJsonHelper.FormatJson(CommandLine.Flatten(dict, false), "    ", int.MaxValue);
    }
}

public class PvpRewardEntry
{
    public PvpRewardEntry(int[] val)
    {
        // Columns are read in fixed order: mode, threshold rank, points, silver, gold. Extra
        // columns are ignored.
        Assert.Test((val.Length >= 5), "PvpReward table error");
        int i = -1;
        type = (Pvp.PvpType)val[++i];
        rank = val[++i];
        point = val[++i];
        silver = val[++i];
        gold = val[++i];
    }

    public Pvp.PvpType type { get; private set; }
    public int rank { get; private set; }
    public int point { get; private set; }
    public int silver { get; private set; }
    public int gold { get; private set; }

    public override string ToString()
    { return MiniJSON.Json.Serialize(new Dictionary<string, object> { { "type", type.ToString() }, { "rank", rank }, { "point", point }, { "silver", silver }, { "gold", gold } }); }
}

/*
 * Holds the inputs for one battle and round-trips part of them through a four-element JSON array
 * of level ID, player name, character info IDs and equipment info IDs. Loading rebuilds each card
 * as a default card from its ID, so donateExpDic, MilitarySaintLevel and the helper's contents are
 * not carried across.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BattleInputData
{
    public int LevelID = 0;
    public string playerName = string.Empty;
    public Dictionary<int,int> donateExpDic = new Dictionary<int, int>();
    public Game.Card[] Characters;
    public Game.Card[] Equipments;
    public int MilitarySaintLevel = 1;

    public Game.ContactInfo helperInfo;

    public string JsonDump()
    {
        // A null card slot is written as -1 and a null array as an empty list, so card positions
        // survive in the array.
        return MiniJSON.Json.Serialize(
                new List<object> 
                { 
                    LevelID, 
                    playerName, 
                    (Characters == null ? new List<int>() : Characters.Select(x => x != null ? x.InfoID : -1).ToList()), 
                    (Equipments == null ? new List<int>() : Equipments.Select(x => x != null ? x.InfoID : -1).ToList()) 
                }
            );
    }

    /// <summary>
    /// Elements are read by position in the same order JsonDump writes them, and helperInfo is
    /// always a fresh, empty ContactInfo.
    /// </summary>
    public static BattleInputData JsonLoad(string json)
    {
        var value = CJsonValue.Parse(json);
        return new BattleInputData()
        {
            LevelID = value.Get<int>(0),
            playerName = value.Get<string>(1),
            Characters = CJsonValue.GetList(value.Get(2)).Select(x => MainUIGeneral.GenerateDefaultCard(Convert.ToInt32(x), false)).ToArray(),
            Equipments = CJsonValue.GetList(value.Get(3)).Select(x => MainUIGeneral.GenerateDefaultCard(Convert.ToInt32(x), false)).ToArray(),
            helperInfo = new Game.ContactInfo()
        };
    }
}

/*
 * Lists the level groups open for challenge: one entry per key of challengeOpenDic, each marked
 * Enabled, with its info looked up from LevelGroupTable. The parameters are ignored.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;
using System;
using System.Linq;

public class GuildPageDataProvider : UIDataProvider {

    public override object[] getData(params object[] parameters) {
        List<LevelGroup> list = new List<LevelGroup>();
        foreach (KeyValuePair<int, long> key in GameApp.Instance.MsgHandler.challengeOpenDic)
        {
            LevelGroup group = new LevelGroup()
                                {
                                    Info = CommonData.Instance.LevelGroupTable.GetInfo(key.Key),
                                    Status = LevelStatus.Enabled
                                };
            list.Add(group);
        }
        // Sorts ascending by info ID, so groups 3, 1, 2 come back as 1, 2, 3.
        list.Sort((x, y) => x.Info.m_ID.CompareTo(y.Info.m_ID));
        return list.ToArray();
    }

   

}

/*
 * Builds the activity page's level group list from every LevelGroup-type activity that is not
 * closed. Each group pairs its table entry with the activity ID and a status, and holds the levels
 * that pass the player's entry check. A group is Enabled only when its activity is Available, and
 * a level is Enabled only when the check returns OK.
 */
using System.Collections.Generic;
using Game;

public class ActivityPageDataProvider : UIDataProvider
{
    public override object[] getData(params object[] parameters)
    {
        var a_activities = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup);
        var LevelGroups = new List<LevelGroup>(); 
        foreach (var activity in a_activities)
        {
            var status = activity.CheckStatus;
            if (status == Game.Activity.StatusKind.Closed)
                continue;

            var levelGroup = new LevelGroup();
            // The activity's first parameter is the key that picks this group's table entry.
            levelGroup.Info = CommonData.Instance.LevelGroupTable.Data[activity.Info.m_Parameters[0]];
            levelGroup.Status = (status == Game.Activity.StatusKind.Available) ? LevelStatus.Enabled : LevelStatus.Disabled;
            levelGroup.OpenActivityID = activity.Info.m_ID;

            foreach (var level in levelGroup.Info.m_Levels)
            {
                EnterLevelResult result;
                // A level whose check returns false is left out of the group entirely. A level
                // that passes the check with any result other than OK is listed as Disabled.
                if (!GameApp.Instance.SelfData.EnterLevelCheck(level, out result))
                    continue;

                var Level = new Level();
                Level.Info = level;
                Level.Status   = (result == EnterLevelResult.OK) ? LevelStatus.Enabled : LevelStatus.Disabled;
                levelGroup.LevelList.Add(Level);
            }
            LevelGroups.Add(levelGroup);
        }

        return LevelGroups.ToArray();
    }

    

}

/*
 * Builds the level groups for the legend page from the first LegendPVE activity, which must exist.
 * Each nonzero parameter becomes a group, enabled only while the activity is available. A level is
 * kept only when EnterLevelCheck returns true and is enabled only for an OK result.
 */
using System.Collections.Generic;
using System.Linq;
using Game;

public class LegendPageDataProvider : UIDataProvider
{
    #region implemented abstract members of UIDataProvider

    public override object[] getData(params object[] parameters)
    {
        List<Activity> activitys = GameApp.Instance.ActivityData.GetTypeOfActivities(Game.ActivityType.LegendPVE);

        List<Game.LevelGroup> LevelGroupList = new List<Game.LevelGroup>();
        Activity activity = activitys[0];
        for (int i = 0; i < activity.Info.m_Parameters.Length; i++)
        {
            // A closed status or a zero parameter skips the entry, so a closed activity returns an
            // empty array.
            var status = activity.CheckStatus;
            if (status == Activity.StatusKind.Closed || activity.Info.m_Parameters[i] == 0)
            {
                continue;
            }
            Game.LevelGroup LevelGroup = new Game.LevelGroup();
            LevelGroup.Info = CommonData.Instance.LevelGroupTable.Data[activity.Info.m_Parameters[i]];
            LevelGroup.Status = status == Activity.StatusKind.Available ? LevelStatus.Enabled : LevelStatus.Disabled;
            LevelGroup.OpenActivityID = activity.Info.m_ID;
            foreach (var levelInfo in LevelGroup.Info.m_Levels)
            {
                EnterLevelResult result;
                if (!GameApp.Instance.SelfData.EnterLevelCheck(levelInfo, out result))
                    continue;
                Game.Level level = new Game.Level();
                level.Info = levelInfo;
                level.Status = result == EnterLevelResult.OK ? LevelStatus.Enabled : LevelStatus.Disabled;
                LevelGroup.LevelList.Add(level);
            }
            LevelGroupList.Add(LevelGroup);
        }

        return LevelGroupList.ToArray();
    }

    #endregion
}

/*
 * Supplies the level list for the battle page. It first starts the lesson table, then returns the
 * training levels when a training battle step is active. Otherwise it returns the available
 * levels, filtered by up to three parameters.
 */
using UnityEngine;
using Game;
using System;

public class BattlePageDataProvider : UIDataProvider
{
    public override object[] getData(params object[] parameters)
    {
        CommonData.Instance.LessonTable.StartLesson();

        if (CourseManager.Instance.TrainingEnable && CourseManager.Instance.CheckTrainingBattleIndex(CourseManager.TrainingBattleIndex) && CommonData.Instance.GameSettings.GetTrainingLevelSteps().Contains(CourseManager.Instance.StepRecord))
        {
            // The stored training level defaults to 0 when no key has been saved yet.
            int level = PlayerPrefs.HasKey(CourseManager.TrainingBattleKey) ? PlayerPrefs.GetInt(CourseManager.TrainingBattleKey) : 0;
            return GameApp.Instance.SelfData.GetAvaliableTrainingLevels(level).ToArray();
        }


        // Missing second and third parameters fall back to -1 and false, but parameters[0] is
        // always cast to int, so at least one parameter is required.
        if (parameters.Length > 2)
            return GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], (int)parameters[1], (bool)parameters[2]).ToArray();
        else if (parameters.Length > 1)
            return GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], (int)parameters[1], false).ToArray();
        return GameApp.Instance.SelfData.GetAvaliableLevels((int)parameters[0], -1, false).ToArray();

        
    }

    public bool CheckAvaliableCampLevel(params object[] parameters)
    {
        return GameApp.Instance.SelfData.CheckAvaliableCampLevel((int)parameters[0], (int)parameters[1]);
    }





}

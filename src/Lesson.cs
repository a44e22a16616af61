/*
 * Defines lessons, each holding an id, a step name, a group and a list of requirements, plus
 * tables that load lessons and start one. LessonTable fills a static dictionary from rows and
 * takes each lesson's group from CommonData's PlayertrainingDataTable by step name. The nested
 * LessonRequirementsTable then adds requirements to lessons already loaded, so it must load after
 * LessonTable. Check calls StartLesson once a second. When CourseManager has no current step and
 * no training, StartLesson starts the first lesson, in dictionary order, that has no positive
 * recorded value and meets every requirement.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

/// <summary>
/// 課程。
/// </summary>
public class Lesson
{
	private class Requirement
	{
		public enum Condition
		{
			CompleteLevelGroup = 1,
			CompleteLevel,
			PlayerLevel,
			VipLevel,
			BagNotFull,
			UIPageName,
			FinishBattleResult,
			MasterToRankUp,
			MasterToSurpass,
			MasterToSummon,
		}

		private Condition condition;
		private int intValue;
		private string value;

		/// <summary>
		/// Only the four numeric conditions parse value into intValue, where int.Parse throws on
		/// non-numeric text; other conditions keep the raw string.
		/// </summary>
		public Requirement(int condition, string value)
		{
			this.condition = (Condition)condition;
			this.value = value;
			switch (this.condition)
			{
            case Condition.CompleteLevelGroup:
            case Condition.CompleteLevel:
            case Condition.PlayerLevel:
            case Condition.VipLevel:
				intValue = int.Parse(value);
				break;
			}
		}

		public bool MeetRequirement()
		{
			switch (condition)
			{
            case Condition.CompleteLevelGroup:
				return player.IsLevelGroupClear(intValue);
            case Condition.CompleteLevel:
				return player.IsLevelClear(intValue);
            case Condition.PlayerLevel:
				return player.Level >= intValue;
            case Condition.VipLevel:
				return player.vipLevel >= intValue;
            case Condition.BagNotFull:
				return !player.IsCardAlbumFull;
            case Condition.UIPageName:
				// Compares the name of the page on top of PageManager with the stored string; this
				// is false while Main.Instance tests false.
				return Main.Instance && Main.Instance.PageManager.Peek().Name == value;
            case Condition.FinishBattleResult:
				return BattleResultManager.Instance && BattleResultManager.Instance.IsLeaving;
            case Condition.MasterToRankUp:
				return player.HasMasterToRankUp;
            case Condition.MasterToSurpass:
				return player.HasMasterToSurpass;
            case Condition.MasterToSummon:
				return player.HasMasterToSummon;
			// Unrecognized condition numbers never pass, so a lesson holding one never starts.
			default:
				return false;
			}
		}

		public override string ToString()
		{
			return string.Format("{{\"condition\":{0}, \"value\":{1}}}", condition, value);
		}
	}

	public Lesson(int id, string step, string group)
	{
		this.id = id;
		this.step = step;
		this.group = group;
	}

	private List<Requirement> requirements = new List<Requirement>();

	public int id
	{
		get;
		private set;
	}

	public string step
	{
		get;
		private set;
	}

	public string group
	{
		get;
		private set;
	}

    private static PlayerData player
    {
        get
        {
            return PlayerData.Instance;
        }
    }

    public bool MeetRequirements()
    {
        // Any positive value in player.lesson for this id rules the lesson out. Otherwise, a
        // lesson with no requirements always qualifies.
        if (player.lesson[id] > 0)
            return false;

        foreach (Requirement requrement in requirements)
            if (!requrement.MeetRequirement())
                return false;

        return true;
    }

	public override string ToString()
	{
		return string.Format("{{\"id\":{0}, \"step\":{1}, \"group\":{2}, \"requrements\":{3}}}", id, step, group, CommandLine.Flatten(requirements));
	}

	public class LessonTable : GUtTable
	{
		public LessonTable(string fileName) : base(fileName)
		{
			// lessons is static, so a new LessonTable drops the lessons and requirements from any
			// earlier load.
			lessons.Clear();
			OnEntryUpdate = delegate(string[] row)
			{
				// Column 0 is the id and column 1 the step. The step must be a key of
				// PlayertrainingDataTable.Data, or the lookup throws KeyNotFoundException.
				Lesson lesson = new Lesson(int.Parse(row[0]), row[1], CommonData.Instance.PlayertrainingDataTable.Data[row[1]].group);
				lessons[lesson.id] = lesson;
				return true;
			};
		}

		private static Dictionary<int, Lesson> lessons = new Dictionary<int, Lesson>();

		public Lesson this[int id]
		{
			get
			{
				return lessons.ContainsKey(id) ? lessons[id] : null;
			}
		}

		public List<Lesson> this[string group]
		{
			get
			{
				return lessons.Values.Where(lesson => lesson.group == group).ToList();
			}
		}

		public List<Lesson> list
		{
			get
			{
				return lessons.Values.ToList();
			}
		}

		public override string ToString()
		{
			return CJsonHelper.FormatJson(CommandLine.Flatten(lessons), 4);
		}

		public IEnumerator Check()
		{
			while (true)
			{
				StartLesson();
				yield return new WaitForSeconds(1f);
			}
		}

		public bool StartLesson()
		{
			if (string.IsNullOrEmpty(CourseManager.Step) && !CourseManager.IsTraining)
			{
				foreach (Lesson lesson in lessons.Values)
				{
					// If CourseManager refuses to start a lesson, the loop tries the next one.
					if (lesson.MeetRequirements())
						if (CourseManager.StartLesson(lesson.step))
							return true;
				}
			}
			return false;
		}

		public class LessonRequirementsTable : GUtTable
		{
			public LessonRequirementsTable(string fileName) : base(fileName)
			{
				OnEntryUpdate = delegate(string[] row)
				{
					int key = int.Parse(row[0]);
					// Column 0 names the lesson, 1 the condition number and 2 its value. Because
					// this class is nested, it can reach the private static lessons and each
					// lesson's private requirements.
					Assert.Test(LessonTable.lessons.ContainsKey(key), string.Format("Missing LessonId {0}", key));
					LessonTable.lessons[key].requirements.Add(new Requirement(int.Parse(row[1]), row[2]));
					return true;
				};
			}
		}
	}
}

// Jobs 11 (the tutorial: its battle, story lines and marks, then its course on the MainPage, saved by lessons)
// and 89 (the demo screen's preset battles), each from where its user starts.
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class TutorialJobsTests
{
	// the level of the battle scene now (0: none)
	static int BattleLevel()
	{
		if (Application.loadedLevelName != "FightingPage" || TELRIRELMainController.Instance == null || TELRIRELMainController.Instance.BattleData == null)
			return 0;
		return TELRIRELMainController.Instance.BattleData.LevelID;
	}

	// A new player named so, from the start page: the tutorial battle's lines (taps, or the marked button) and its
	// fight, into the MainPage; the levels fought and the lines shown; true when the attack button was marked.
	static bool ThroughTheTutorialBattle(GameWorld w, string name, HashSet<int> levels, HashSet<string> lines)
	{
		w.Type("sendmsg StartPagePanelContents OnBtnClicked");
		w.Click("EnterBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("NameOkBtn") != null), "the name input did not show");
		StartupTests.SetInput(w, "NameInput", name);
		w.Click("NameOkBtn");
		w.Click("MsgOkButton");

		bool attackMarked = false;
		Assert.True(w.RunUntil(() =>
		{
			int level = BattleLevel();
			if (level != 0)
				levels.Add(level);
			TELRIRELTutorialState tutorial = TELRIRELTutorialState.Instance;
			if (tutorial != null && tutorial.enabled && GameObject.Find("HUD_AVG") != null)
			{
				TypewriterEffectEx line = GameObject.Find("HUD_AVG/AVG_Board/Text").GetComponent<TypewriterEffectEx>();
				if (line != null)
					lines.Add(line.FinalText);
				// a line that marks a button waits for it; the others for a tap on the screen
				if (GameObject.Find("TrainingMarkV2(Clone)") != null)
				{
					attackMarked |= GameObject.Find("TrainingMarkV2(Clone)").transform.parent.name == "Btn1_NormalAttack";
					w.Type("sendmsg Btn1_NormalAttack OnClick");
				}
				else
					w.Type("sendmsg AVG_Button OnClick");
			}
			else if (TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.enabled
				&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing)
				w.Type("sendmsg Btn1_NormalAttack OnClick");
			w.RunFor(0.3f);
			return Application.loadedLevelName == "MainPage" && Main.Instance != null;
		}, 240f), "the tutorial battle did not lead to the MainPage");
		return attackMarked;
	}

	// With SkipTraining out of the Flags a new player's first entry is the tutorial battle: level 100001's story,
	// level 100002's lines (one marks the attack button and waits for it) and fight, level 100003's story; then
	// the MainPage, where the course's lines go on by taps to its end (player/complete_lesson). Logged in again,
	// the player goes straight to the MainPage with the lesson read back.
	[Fact]
	public void ANewPlayerGoesThroughTheTutorialOnceAndItsLessonIsKept()
	{
		using (GameWorld w = GameWorld.Start("Flags = PortalLogin, GuestLogin"))
		{
			HashSet<int> levels = new HashSet<int>();
			HashSet<string> lines = new HashSet<string>();
			Assert.True(ThroughTheTutorialBattle(w, "Rookie", levels, lines), "no mark on the attack button");
			Assert.Equal(new[] { 100001, 100002, 100003 }, levels.OrderBy(l => l));
			// the story's lines (Table/AVGText), the player's name in place of <$pc>
			Assert.Contains("Rookie, it is your turn to fight.", lines);
			Assert.Contains("Well done, Rookie. Back to the academy.", lines);

			// the course: its lines on the MainPage, the last one marking the battle button
			Assert.True(w.RunUntil(() => GameObject.Find("AVGScreen") != null && CourseManager.Step == "Battle_100003", 30f), "the course did not show");
			Assert.NotNull(GameObject.Find("CourseSkipBtn(Clone)"));
			Assert.True(w.RunUntil(() =>
			{
				if (GameObject.Find("AVGScreen") != null)
					w.Type("sendmsg AVGScreen OnClick");
				w.RunFor(0.3f);
				return CourseManager.Step == "Step0_1";
			}, 30f), "the course's first line did not go on");
			Assert.True(w.RunUntil(() => GameObject.Find("TrainingMark(Clone)") != null, 10f), "the battle button was not marked");
			Assert.Equal("OnBattleRoundPage", GameObject.Find("TrainingMark(Clone)").transform.parent.name);
			Assert.True(w.RunUntil(() =>
			{
				if (GameObject.Find("AVGScreen") != null)
					w.Type("sendmsg AVGScreen OnClick");
				w.RunFor(0.3f);
				return !CourseManager.IsTraining && w.Requests.Contains("player/complete_lesson");
			}, 30f), "the course did not end");
			Assert.Equal("", CourseManager.Step);
			Assert.Contains(1, w.Server.PlayerNamed("Rookie").Lessons);

			// out and in again: no tutorial battle, the lesson read back
			int entered = w.Requests.Count(r => r == "level/enterLevel");
			GameApp.Instance.BackToLogin();
			Assert.True(w.RunUntil(() => w.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "not back at the start");
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			w.Click("EnterBtn");
			Assert.True(w.RunUntil(() => Application.loadedLevelName == "MainPage" && w.TopPage is MainPage, 30f), "the MainPage did not show");
			w.RunFor(2f);
			Assert.Equal(entered, w.Requests.Count(r => r == "level/enterLevel"));
			Assert.Equal(1, PlayerData.Instance.lesson[1]);
			Assert.False(CourseManager.IsTraining);
		}
	}

	// The course's skip button (CourseSkipBtn, at each of its steps) completes the lessons of the course's group at
	// once (player/complete_lesson), ends the course and loads the MainPage scene again, without the course.
	[Fact]
	public void TheSkipButtonEndsTheCourseWithItsLessonsCompleted()
	{
		using (GameWorld w = GameWorld.Start("Flags = PortalLogin, GuestLogin"))
		{
			ThroughTheTutorialBattle(w, "Skipper", new HashSet<int>(), new HashSet<string>());
			Assert.True(w.RunUntil(() => CourseManager.Step == "Battle_100003" && GameObject.Find("CourseSkipBtn(Clone)") != null, 30f), "the course did not show its skip button");
			Main before = Main.Instance;
			w.Click("CourseSkipBtn(Clone)");
			Assert.True(w.RunUntil(() => Main.Instance != null && Main.Instance != before && w.TopPage is MainPage, 30f), "the MainPage scene did not load again");
			Assert.Contains("player/complete_lesson", w.Requests);
			Assert.Contains(1, w.Server.PlayerNamed("Skipper").Lessons);
			Assert.Equal("", CourseManager.Step);
			w.RunFor(2f);
			Assert.False(CourseManager.IsTraining);
			Assert.Null(GameObject.Find("AVGScreen"));
		}
	}

	// The start page's demo button opens the demo screen; its first preset battle (level 400101 with its own team)
	// loads the battle scene and is fought to its end, where it starts again.
	[Fact]
	public void ADemoBattleRunsFromTheStartPageToItsEnd()
	{
		using (GameWorld w = GameWorld.Start())
		try
		{
			w.Click("Dev(Clone)/DevBtn");
			w.Click("DemoScreen(Clone)/PVE1");
			Assert.True(w.RunUntil(() => BattleLevel() == 400101 && TELRIRELFightingState.Instance != null
				&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 60f), "the demo battle did not start");
			Assert.Equal(new[] { 117303, 117503, 117602 }, TELRIRELMainController.Instance.BattleData.Characters.Where(c => c != null).Select(c => c.InfoID));
			Assert.True(w.RunUntil(() =>
			{
				if (TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing)
					w.Type("sendmsg Btn1_NormalAttack OnClick");
				w.RunFor(0.2f);
				return TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Win;
			}, 60f), "the demo battle was not won");
			// a demo has no level entered on the server: at its end the battle scene loads again with the same team
			TELRIRELMainController ended = TELRIRELMainController.Instance;
			Assert.True(w.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance != ended && BattleLevel() == 400101, 40f), "the demo did not start again");
			Assert.DoesNotContain("level/enterLevel", w.Requests);
		}
		finally
		{
			// the demo mode lasts for the app's run: the next world is a new run
			GameSettings.IsDemoMode = false;
		}
	}

	// The money-money PvP demo (PVP1) fights by itself, round by round, to its result: the coins counted up to
	// twice the demo's spend (15210) on a win, minus the spend on a loss; the leave button shown after it starts
	// the demo again.
	[Fact]
	public void TheMoneyMoneyDemoEndsOnItsResultAndStartsAgain()
	{
		using (GameWorld w = GameWorld.Start())
		try
		{
			w.Click("Dev(Clone)/DevBtn");
			w.Click("DemoScreen(Clone)/PVP1");
			Assert.True(w.RunUntil(() => GameObject.Find("PVPFinish_EN(Clone)/LeaveButton") != null
				|| GameObject.Find("PVPLose_EN(Clone)/LeaveButton") != null, 300f), "the PvP demo showed no result to leave");
			bool won = GameObject.Find("PVPFinish_EN(Clone)") != null;
			string result = won ? "PVPFinish_EN(Clone)" : "PVPLose_EN(Clone)";
			UILabel money = GameObject.Find(result + "/MoneyLabel").GetComponent<UILabel>();
			string coins = won ? (15210 * 2).ToString("N0") : "-" + 15210.ToString("N0");
			Assert.True(w.RunUntil(() => money.text == coins, 20f), "the coins counted to " + money.text);
			TELRIRELMainController ended = TELRIRELMainController.Instance;
			w.Click(result + "/LeaveButton");
			// the battle scene loads again with the demo's battle (its data as the battle left it)
			Assert.True(w.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance != ended
				&& BattleLevel() != 0, 60f), "the PvP demo did not start again");
			Assert.True(Pvp.IsMoneyMoney);
		}
		finally
		{
			GameSettings.IsDemoMode = false;
			PvpBattleEntryTests.ForgetBattle();
		}
	}

	// The skill preview (CSD), entered after a PvP demo (PVP1, left by the console's reset): the default hero (117113)
	// alone against level 991001's enemies, with the skill demo's bar: its AI button stops the enemies' AI, its leave
	// button asks first and on OK the preview starts over.
	[Fact]
	public void TheSkillPreviewRunsWithItsBarAndStartsOverOnLeaving()
	{
		using (GameWorld w = GameWorld.Start())
		try
		{
			w.Click("Dev(Clone)/DevBtn");
			w.Click("DemoScreen(Clone)/PVP1");
			Assert.True(w.RunUntil(() => BattleLevel() != 0, 60f), "the PvP demo did not start");
			Assert.True(w.Type("reset"));
			w.Click("Dev(Clone)/DevBtn");
			w.Click("DemoScreen(Clone)/CSD");
			Assert.True(w.RunUntil(() => BattleLevel() == 991001 && TELRIRELFightingState.Instance != null
				&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 60f), "the skill preview did not start");
			Assert.Equal(new[] { 117113 }, TELRIRELMainController.Instance.BattleData.Characters.Where(c => c != null).Select(c => c.InfoID));
			w.Click("HUD_SkillDemo/AIBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("HUD_SkillDemo/AIBtn/AIOpen") == null, 5f), "the AI mark stayed on");
			Assert.False(GameObject.Find("HUD_SkillDemo").GetComponent<HUDSkillDemo>().AI);
			TELRIRELMainController left = TELRIRELMainController.Instance;
			w.Click("HUD_SkillDemo/BackBtn");
			w.Click("HUD_RecheckQuitGame/OKBtn");
			Assert.True(w.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance != left
				&& BattleLevel() == 991001 && GameObject.Find("HUD_SkillDemo/BackBtn") != null, 60f), "the skill preview did not start over");
		}
		finally
		{
			GameSettings.IsDemoMode = false;
			CharacterSkillDemo.instance.ResetValue();
			PvpBattleEntryTests.ForgetBattle();
		}
	}
}

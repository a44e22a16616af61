// Jobs 55 and 56 (the battle): a stage's fight by the HUD's buttons, its result page and the way back to the MainPage.
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class BattleJobsTests : IClassFixture<LevelWorld>
{
	// stage 5002: two monsters 5001 (Enemy group 5002), 120 silver, 20 EXP, drops card 200101
	const int OneEnemy = 5001, TwoEnemies = 5002, Money = 120, StageExp = 20, DropCard = 200101;
	readonly LevelWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }

	public BattleJobsTests(LevelWorld fixture)
	{
		m_Fixture = fixture;
	}

	// The stage's start from its page: the home screen's battle button, the stage on the map, its start
	// (RaidsPage.EnterBattleEvent -> Main.EnterBattle, level/enterLevel), up to the fight.
	TELRIRELMainController EnterLevel(int levelId)
	{
		m_Fixture.Player.Stamina = 30;
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 20f), "not in the MainPage");
		World.Click("OnBattleRoundPage");
		BattlePageItem stage = null;
		Assert.True(World.RunUntil(() => (stage = Object.FindObjectsOfType<BattlePageItem>().FirstOrDefault(i => i.Level.m_ID == levelId)) != null), "the stage is not on the map");
		EngineLoop.RunFrames(2);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		stage.button.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		// the first helper offered (contact/helperList), if another player of the server has one, is taken
		World.RunUntil(() => Main.Instance.HelperInfo != null, 2f);
		World.Click("Button_Image");
		// a team of fewer than three asks first
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage" && TELRIRELFightingState.Instance != null
			&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 30f), "the fight did not start");
		return TELRIRELMainController.Instance;
	}

	// The first stage cleared on the server, then out and in again: the map opens the second stage.
	void FirstStageCleared()
	{
		if (PlayerData.Instance.IsLevelClear(OneEnemy))
			return;
		m_Fixture.Player.LevelRecords[OneEnemy] = new[] { 1, 3 };
		LogInAgain();
	}

	// Out and in again: the client loads the player's state from the server anew.
	void LogInAgain()
	{
		GameApp.Instance.BackToLogin();
		Assert.True(World.RunUntil(() => World.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "not back at the start");
		World.Type("sendmsg StartPagePanelContents OnBtnClicked");
		World.Click("EnterBtn");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "the game did not show again");
	}

	static CharacterAttribute[] Enemies()
	{
		return GameObject.FindGameObjectsWithTag("enemy").Select(e => e.GetComponent<CharacterAttribute>()).ToArray();
	}

	// The stage's win levels the player up (the server's EXP set just short of level 2, as the next login loads it), with
	// another player of the server, not yet a friend, as the helper: the result's rank-up banner and box, then Add_Friend.
	[Fact]
	public void AStageIsFoughtWithTheHudButtonsAndItsRewardsComeHome()
	{
		FirstStageCleared();
		GameServer.Player helper = World.Server.PlayerNamed("Helper56") ?? World.Server.AddPlayer("Helper56");
		if (helper.Cards.Count == 0)
			World.Server.GiveCard(helper.Id, DropCard);
		m_Fixture.Player.Level = 1;
		m_Fixture.Player.Exp = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[1].m_RequiredExp - StageExp;
		LogInAgain();
		long silver = PlayerData.Instance.SilverCoin;
		int cards = PlayerData.Instance.CardAlbum.Count;
		TELRIRELMainController battle = EnterLevel(TwoEnemies);
		CharAnimation hero = battle.MainPC.GetComponent<CharAnimation>();
		Assert.Equal(2, Enemies().Length);
		// the starting leader is a fever card: its fever button is not locked, and its fever (Skill 2002, no energy cost) waits for a full SP
		Assert.True(battle.MainPCCard.Info.IsFeverCard);
		Assert.Null(GameObject.Find("Btn5_Fever/Fever_Lock"));
		Assert.False(battle.CanUseFeverSkill());
		World.Click("Btn2_Dodge");
		Assert.True(World.RunUntil(() => hero.IsDodge(), 2f), "no dodge");
		World.RunUntil(() => !hero.IsDodge(), 2f);
		World.Click("Btn3_MainSkill");
		Assert.True(World.RunUntil(() => hero.IsUsingAttackSkill(), 2f), "no skill");
		// more than thirty boards on screen: the oldest are shown again, and each goes back to its pool once
		for (int i = 0; i < 40; i++)
			DamageBoardManager.Instance.CreateDamageBoard(new CDamageInfo { m_iValue = 1 }, battle.MainPC.transform);
		World.RunFor(1.2f);
		var boards = (System.Collections.Generic.List<DamageBoardController>)typeof(DamageBoardManager).GetField("_DBPool", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(DamageBoardManager.Instance);
		Assert.Equal(boards.Count, boards.Distinct().Count());
		// the monsters come at the hero; its attacks (BSC Hit frames) take their HP until both are dead
		BeatTheMonsters();
		Assert.All(Enemies(), e => Assert.Equal(0, e.HP));

		// the result: the rank-up banner (FightingFinish.DisplayLVUpSFX), then its box, a press after half a second
		Assert.True(World.RunUntil(() => GameObject.Find("rank_up_in_en(Clone)") != null, 40f), "no rank-up banner");
		Assert.True(World.RunUntil(() => GameObject.Find("Tween") != null, 10f), "no rank-up box");
		World.RunFor(1f);
		Assert.StartsWith("Level up! Lv.1 to Lv.2\n", GameObject.Find("Tween/Info").GetComponent<UILabel>().text);
		World.Click("Tween");
		// three stars (nobody fell), the stage's money and its drop
		Assert.True(World.RunUntil(() => GameObject.Find("back_Home") != null, 20f), "the result page did not offer the way home");
		FightingFinish result = Object.FindObjectOfType<FightingFinish>();
		Assert.True(result.Star_Three.activeSelf);
		Assert.Equal(Money.ToString(), result.moneyValue.text);
		// the helper's page: its name, and its OK sends the friend request
		World.Click("Add_Friend");
		Assert.True(World.RunUntil(() => GameObject.Find("HelperOkBtn") != null), "no helper's page");
		UILabel helperName = Object.FindObjectOfType<BattleHelperPage>().playerName.GetComponent<UILabel>();
		Assert.True(World.RunUntil(() => helperName.text == "Helper56"), "the helper's name is not shown");
		World.Click("HelperOkBtn");
		Assert.True(World.RunUntil(() => World.Requests.Contains("contact/invite") && GameObject.Find("MsgOkButton") != null, 10f), "the friend request was not answered");
		lock (World.Server.Received)
			Assert.Equal(helper.Id.ToString(), World.Server.Received.Last(r => r.Key == "contact/invite").Value["invitee"].ToString().Trim('"'));
		Assert.False(result.Add_Friend.GetComponent<UIButton>().isEnabled);
		World.Click("MsgOkButton");
		World.Click("back_Home");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "not back in the MainPage");
		Assert.Equal(silver + Money, PlayerData.Instance.SilverCoin);
		Assert.Equal(2, PlayerData.Instance.Level);
		Assert.Equal(0, PlayerData.Instance.Exp);
		// the new level's stamina (PlayerLevelData 2: 32) added to what the stage left
		Assert.Equal(30 - CommonData.Instance.LevelTable.Data[TwoEnemies].m_StaminaCost + CommonData.Instance.PlayerLevelDataTable.Get(2).lvUpStaminaRecovery, PlayerData.Instance.Stamina);
		Assert.Equal(cards + 1, PlayerData.Instance.CardAlbum.Count);
		Assert.Contains(PlayerData.Instance.CardAlbum.Values, c => c.InfoID == DropCard);
		System.Text.Json.Nodes.JsonObject left;
		lock (World.Server.Received)
			left = World.Server.Received.Last(r => r.Key == "level/leaveLevel").Value;
		Assert.Equal("true", left["completed"].ToJsonString());
		Assert.Equal(2, (int)left["killCount"]);
		Assert.True((int)left["maxCombo"] > 0);
	}

	// Presses the attack button until the fight is won.
	void BeatTheMonsters()
	{
		Assert.True(World.RunUntil(() =>
		{
			if (TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing)
				World.Type("sendmsg Btn1_NormalAttack OnClick");
			World.RunFor(0.2f);
			return TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Win;
		}, 40f), "the monsters were not beaten");
	}

	// Auto-fight (the autofight button, TELRIRELMainController.CanAutoFighting) opens with GameSetting AutoOpenLevel's
	// stage cleared: before, the press is refused; that stage's win tells of it; then the hero fights alone.
	[Fact]
	public void AutoFightOpensWithItsStageClearedAndThenWinsAlone()
	{
		UIButton auto = null;
		Assert.False(PlayerData.Instance.IsLevelClear(OneEnemy));
		TELRIRELMainController battle = EnterLevel(OneEnemy);
		auto = GameObject.Find("autofight").GetComponent<UIButton>();
		World.Click("autofight");
		World.RunFor(0.5f);
		Assert.NotEqual("KF_HUD_p7n", auto.normalSprite);
		// the hero poisoned (the poison id a POISON buff of value 109 sets): its normal attacks leave its skill lists as they are
		int skills = battle.MainPCAttr._pSkills.Count;
		battle.MainPCAttr._iPoisonID = 109;
		BeatTheMonsters();
		Assert.Equal(skills, battle.MainPCAttr._pSkills.Count);
		// the notice that auto-fight is open, then the way home
		Assert.True(World.RunUntil(() => GameObject.Find("Tween") != null, 40f), "no notice");
		// it takes a press after half a second (FightingFinish.lvUpEnableClickTime)
		World.RunFor(1f);
		World.Click("Tween");
		Assert.True(World.RunUntil(() => GameObject.Find("back_Home") != null, 20f), "the result page did not offer the way home");
		World.Click("back_Home");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "not back in the MainPage");
		Assert.True(PlayerData.Instance.IsLevelClear(OneEnemy));

		EnterLevel(TwoEnemies);
		auto = GameObject.Find("autofight").GetComponent<UIButton>();
		World.Click("autofight");
		Assert.True(World.RunUntil(() => auto.normalSprite == "KF_HUD_p7n", 2f), "auto-fight did not start");
		Assert.True(World.RunUntil(() => TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Win, 40f), "the hero did not win alone");
		Assert.True(World.RunUntil(() => GameObject.Find("back_Home") != null, 40f), "the result page did not offer the way home");
		World.Click("back_Home");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "not back in the MainPage");
	}
}

// The PvP rank battle in the same scene: challenged from the ladder, it fights by itself (GameSetting PVPAuto 3)
// round after round until one side has no hero left, and reports its result (pvp/rank_battle_result).
public sealed class BattlePvpTests : System.IDisposable
{
	readonly GameWorld m_World;

	public BattlePvpTests()
	{
		m_World = GameWorld.Start();
		m_World.LoginNewPlayer("pvpbattler");
	}

	public void Dispose()
	{
		m_World.Dispose();
	}

	[Fact]
	public void ARankChallengeFightsToItsResult()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "pvpbattler", me => me.Groups[5] = me.Groups[0].ToArray());
		PvpBattleEntryTests.PressMode(m_World, 0);
		Assert.True(m_World.RunUntil(() => Object.FindObjectsOfType<PvpItems>().Length == 4), "the ladder did not list its rivals");
		m_World.Click("ChallengeBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage" && TELRIRELFightingState.Instance != null
			&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 30f), "the fight did not start");
		// the result (PvpWinResult) offers the way home, where the result is reported (Main: Pvp.EndRound)
		Assert.True(m_World.RunUntil(() => GameObject.Find("HomeIcon") != null, 240f), "no result shown");
		m_World.Click("HomeIcon");
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/rank_battle_result"), 60f), "the battle reported no result");
	}
}

// More jobs of section 2.F (PvE stages): the stage page a battle returns to, the legend trials.
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class LevelMoreJobsTests : IClassFixture<LevelWorld>
{
	const int Group = 50, First = 5001, LegendFirst = 300101, LegendSecond = 300102, EventGroup = 6001, EliteGroup = 5001, EliteFirst = 500101;
	readonly LevelWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }

	public LevelMoreJobsTests(LevelWorld fixture)
	{
		m_Fixture = fixture;
	}

	int Count(string route)
	{
		return World.Requests.Count(r => r == route);
	}

	// Into the first stage by its start on the stage page (the map's first stage), then the pause menu's give-up.
	void FightAndGiveUp()
	{
		Relogin();
		World.Click("OnBattleRoundPage");
		BattlePageItem stage = null;
		Assert.True(World.RunUntil(() => (stage = UnityEngine.Object.FindObjectsOfType<BattlePageItem>().FirstOrDefault(i => i.Level.m_ID == First)) != null), "the stage is not on the map");
		EngineLoop.RunFrames(2);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		stage.button.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		World.Click("Button_Image");
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage" && TELRIRELMainController.Instance != null, 20f), "the battle scene did not load");
		int left = Count("level/leaveLevel");
		// the pause menu's give-up and its check (HUDLevelOption, HUDOptionDialog, HUDRecheckQuitGame)
		Assert.True(World.RunUntil(() => TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 20f), "the fight did not start");
		World.Click("HUD_LevelOption");
		World.Click("GiveUpBtn");
		World.Click("OKBtn");
		Assert.True(World.RunUntil(() => Count("level/leaveLevel") > left && PlayerData.Instance.LevelInstance == null, 20f), "the result was not reported");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && Main.Instance != null), "not back in the MainPage");
	}

	[Fact]
	public void GivingUpABattleReturnsToTheStagePageOfThatLevel()
	{
		m_Fixture.Player.Stamina = 30;
		// another player of the server, whom the stage page offers as a helper (contact/helperList)
		GameServer.Player helper = World.Server.AddPlayer("Helper54");
		World.Server.GiveCard(helper.Id, 200101);
		FightAndGiveUp();
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		World.RunFor(1f);
		Assert.Equal(First, Main.Instance.CurrentLevel.Info.m_ID);
		Assert.Equal(Group, Main.Instance.CurrentLevelGroup.Info.m_ID);
		// the stage page shows the level: its name, its difficulty and the stamina left after the battle's cost
		WidgetsCollector widgets = World.TopPage.PagePanel.GetComponentInChildren<WidgetsCollector>();
		LevelInfo info = CommonData.Instance.LevelTable.FindLevelInfo(First);
		Assert.Equal(info.Name, ((GameObject)widgets.collects[0]).GetComponent<UILabel>().text);
		Assert.EndsWith(info.m_Difficulty.ToString(), ((GameObject)widgets.collects[19]).GetComponent<UILabel>().text);
		Assert.Equal(24, PlayerData.Instance.Stamina);
		// a level never cleared offers no sweep
		Assert.False(((GameObject)widgets.collects[13]).activeSelf);
	}

	// Out to the start page and in again: the client loads the player's state anew.
	void Relogin()
	{
		GameApp.Instance.BackToLogin();
		Assert.True(World.RunUntil(() => World.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "not back at the start");
		World.Type("sendmsg StartPagePanelContents OnBtnClicked");
		World.Click("EnterBtn");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "the game did not show again");
	}

	// The stage map's legend tab (the fourth of its title bar): the six groups of the LegendPVE activity (Table/Activity
	// 4003: groups 3001-3006, all but the first opening at level 30).
	LegendGroupInfoPanel OpenLegendTab()
	{
		World.Click("OnBattleRoundPage");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > 3), "the stage map did not show");
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(3).gameObject.SendMessage("OnClick");
		LegendGroupInfoPanel groups = null;
		Assert.True(World.RunUntil(() => (groups = UnityEngine.Object.FindObjectOfType<LegendGroupInfoPanel>()) != null && groups.gameObject.activeInHierarchy), "the legend groups did not show");
		return groups;
	}

	// The dialog shown, pressed OK.
	void PressOk()
	{
		UIMessageBox box = null;
		Assert.True(World.RunUntil(() => (box = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().LastOrDefault()) != null), "no dialog");
		World.RunFor(0.1f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		box.okButton.SendMessage("OnClick");
	}

	// The legend groups' first chosen (asked first): the legend map of its stages and chests.
	List<BattlePageItem> ChooseFirstLegendGroup(LegendGroupInfoPanel groups)
	{
		groups._LevelObjList[0].SendMessage("OnClick");
		PressOk();
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Length == 2 && UnityEngine.Object.FindObjectsOfType<LegendMapBox>().Length == 2), "the legend map did not show");
		return UnityEngine.Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).ToList();
	}

	[Fact]
	public void TheLegendTabsFirstGroupShowsItsStagesAndAStageStartsWithTheLegendTeamSetOnItsPage()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 30;
		player.LevelRecords.Clear();
		player.LegendGroupIndex = 0;
		player.LegendUsedCards.Clear();
		for (int i = 0; i < 3; i++)
			player.Groups[9][i] = "";
		string leader = player.Groups[0][0];
		Relogin();
		LegendGroupInfoPanel groups = OpenLegendTab();
		Assert.Equal("Legends", groups._LevelTitleLabel.text);
		// a group above the player's level: its lock, and a word of the level it needs; nothing is sent
		Assert.False(groups.m_LevelLockSpriteList[0].gameObject.activeSelf);
		Assert.True(groups.m_LevelLockSpriteList[1].gameObject.activeSelf);
		int chosen = Count("activity/set_legendpve_select_group_index");
		groups._LevelObjList[1].SendMessage("OnClick");
		PressOk();
		World.RunFor(0.5f);
		Assert.Equal(chosen, Count("activity/set_legendpve_select_group_index"));
		Assert.Equal(0, player.LegendGroupIndex);

		// the first group: its map, the first stage open and the second locked behind it
		List<BattlePageItem> stages = ChooseFirstLegendGroup(groups);
		Assert.Equal(1, player.LegendGroupIndex);
		Assert.Equal(new[] { LegendFirst, LegendSecond }, stages.Select(i => i.Level.m_ID));
		Assert.True(stages[0].button.GetComponent<BoxCollider>().enabled);
		Assert.False(stages[1].button.GetComponent<BoxCollider>().enabled);
		EngineLoop.RunFrames(2);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		stages[0].button.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage && Count("activity/get_legendpve_used_card") > 0), "the legend stage page did not show");
		// the legend team (card group 9): its page, the leader dragged from the heroes onto the first place; leaving sends it
		World.RunFor(0.5f);
		World.Click("CardGroup");
		RoleSelectorBtn tile = null;
		Assert.True(World.RunUntil(() => World.TopPage is LegendContingentPage && (tile = UnityEngine.Object.FindObjectsOfType<RoleSelectorBtn>().FirstOrDefault(t => t.card != null && t.card.ID == leader)) != null), "the legend team's page did not show the heroes");
		TeamRoleSelector places = UnityEngine.Object.FindObjectOfType<TeamRoleSelector>();
		World.RunFor(0.5f);
		tile.SendMessage("OnPress", true);
		tile.SendMessage("OnDragStart");
		UICamera.hoveredObject = places.TargetArray[0];
		tile.SendMessage("OnDragEnd");
		Assert.Equal(leader, PlayerData.Instance.CardGroupList[9][0]);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		World.Click("LeftBtn");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage && player.Groups[9][0] == leader), "the legend team was not kept");
		World.RunFor(0.5f);
		World.Click("Button_Image");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the battle scene did not load");
		lock (World.Server.Received)
			Assert.Equal(LegendFirst.ToString(), World.Server.Received.Last(r => r.Key == "level/enterLevel").Value["levelID"].ToString());
		// the legend team's hero is used for the day
		Assert.Equal(new[] { leader }, player.LegendUsedCards);
		Assert.True(World.RunUntil(() => TELRIRELMainController.Instance != null, 20f));
		World.RunFor(1f);
		TELRIRELMainController.Instance.SetGiveUpState(true);
		TELRIRELMainController.Instance.QuitFighting(false);
		// back on the legend stage's page, which asks again for the heroes used
		int asked = Count("activity/get_legendpve_used_card");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is RaidsPage && Count("activity/get_legendpve_used_card") > asked, 20f), "not back on the stage page");
		Assert.Equal(LegendFirst, Main.Instance.CurrentLevel.Info.m_ID);
	}

	[Fact]
	public void ALegendStagesChestIsBoughtOnceItIsClearedAndGivesItsCards()
	{
		GameServer.Player player = m_Fixture.Player;
		player.LevelRecords.Clear();
		player.LevelRecords[LegendFirst] = new[] { 1, 3 };
		player.LegendGroupIndex = 0;
		player.LegendChests.Clear();
		player.Gold = 100;
		Relogin();
		int cards = PlayerData.Instance.CardAlbum.Count;
		ChooseFirstLegendGroup(OpenLegendTab());
		LegendMapBox[] chests = UnityEngine.Object.FindObjectsOfType<LegendMapBox>().OrderBy(b => b.RewardID).ToArray();
		// the second stage not cleared: its chest shows its cards, with no buy button
		chests[1].transform.Find("ChestButton").gameObject.SendMessage("OnClick");
		LegendRewardBox box = null;
		Assert.True(World.RunUntil(() => (box = UnityEngine.Object.FindObjectOfType<LegendRewardBox>()) != null), "the chest did not show");
		Assert.False(box.Button.activeSelf);
		World.Click("LegendRewardCloseBtn");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LegendRewardBox>() == null));
		// the first stage cleared: its first chest free, its card (Table/LegendDrop)
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		chests[0].transform.Find("ChestButton").gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => (box = UnityEngine.Object.FindObjectOfType<LegendRewardBox>()) != null && box.Button.activeSelf), "the chest's buy did not show");
		World.Click("LegendRewardBuyBtn");
		ShowItemListPanel got = null;
		Assert.True(World.RunUntil(() => (got = UnityEngine.Object.FindObjectOfType<ShowItemListPanel>()) != null), "the chest's cards did not show");
		Assert.Equal(100, player.Gold);
		Assert.Equal(1, player.LegendChests[LegendFirst]);
		Assert.Equal(cards + 1, PlayerData.Instance.CardAlbum.Count);
		Assert.Contains(PlayerData.Instance.CardAlbum.Values, c => c.InfoID == 200101);
		// another one for gold: the price on its button (Table/MoreNum 100015: 20), asked first
		Assert.Equal("20", got.Btn2NumLabel.text);
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		World.Click("ShowItemBtn2");
		PressOk();
		Assert.True(World.RunUntil(() => player.Gold == 80 && got.Btn2NumLabel.text == "40"), "the second chest was not bought");
		Assert.Equal(80, PlayerData.Instance.GoldCoin);
		Assert.Equal(2, PlayerData.Instance.dailyMiscCount[LegendFirst]);
		Assert.Equal(cards + 2, PlayerData.Instance.CardAlbum.Count);
	}

	// At level 30 the second legend group (3002) opens: its map with its own stage and chests (Table/Starsreward
	// 30021-30023 at 1, 2 and 3 stars, Map_Box).
	[Fact]
	public void AtLevel30TheSecondLegendGroupShowsItsMapWithItsStageAndChests()
	{
		GameServer.Player player = m_Fixture.Player;
		player.LegendGroupIndex = 0;
		Relogin();
		PlayerData.Instance.Level = 30;
		LegendGroupInfoPanel groups = OpenLegendTab();
		Assert.False(groups.m_LevelLockSpriteList[1].gameObject.activeSelf);
		groups._LevelObjList[1].SendMessage("OnClick");
		PressOk();
		BattlePageItem[] stages = null;
		LegendMapBox[] chests = null;
		Assert.True(World.RunUntil(() => Main.Instance.CurrentLevelGroup.Info.m_ID == 3002
			&& (stages = UnityEngine.Object.FindObjectsOfType<BattlePageItem>()).Length == 1
			&& (chests = UnityEngine.Object.FindObjectsOfType<LegendMapBox>()).Length == 1), "the legend map did not show");
		Assert.Equal(2, player.LegendGroupIndex);
		Assert.Equal(300201, stages[0].Level.m_ID);
		Assert.Equal("Legend trial 2-1", stages[0].labelTitle.text);
		Assert.Equal(300201, chests[0].RewardID);
		Assert.Equal(new[] { "1", "2", "3" }, new[] { "Number_1", "Number_2", "Number_3" }.Select(n => GameObject.Find(n).GetComponent<UILabel>().text));
	}

	// The stage map's elite tab (the second of its title bar): the first elite group's map, its first stage fought and won.
	[Fact]
	public void TheEliteTabShowsItsGroupsMapAndAStageWonThereShowsCleared()
	{
		m_Fixture.Player.Stamina = 30;
		m_Fixture.Player.LevelRecords.Clear();
		Relogin();
		World.Click("OnBattleRoundPage");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > 3), "the stage map did not show");
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(1).gameObject.SendMessage("OnClick");
		// its stage icons are laid out after its star chests (Table/Starsreward)
		BattlePageItem[] stages = null;
		System.Func<bool> eliteMap = () => Main.Instance.CurrentLevelGroup.Info.m_ID == EliteGroup
			&& (stages = UnityEngine.Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).ToArray()).Length == 2 && stages[0].Level.m_ID == EliteFirst;
		Assert.True(World.RunUntil(eliteMap), "the elite group's map did not show");
		Assert.False(stages[1].button.GetComponent<BoxCollider>().enabled);
		EngineLoop.RunFrames(2);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		stages[0].button.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		World.RunFor(0.5f);
		World.Click("Button_Image");
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage" && TELRIRELFightingState.Instance != null
			&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 30f), "the fight did not start");
		Assert.True(World.RunUntil(() =>
		{
			if (TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing)
				World.Type("sendmsg Btn1_NormalAttack OnClick");
			World.RunFor(0.2f);
			return TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Win;
		}, 40f), "the monsters were not beaten");
		Assert.True(World.RunUntil(() => GameObject.Find("back_Map") != null, 40f), "the result page did not offer the map");
		World.Click("back_Map");
		// back on the elite map: the stage cleared with its stars, the next one open
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is BattleRoundPage && eliteMap() && stages[1].button.GetComponent<BoxCollider>().enabled, 30f), "the map did not show the stage cleared");
		Assert.Equal(new[] { 1, 3 }, m_Fixture.Player.LevelRecords[EliteFirst]);
		Assert.All(stages[0].Stars, star => Assert.Equal("kf_k01_p15a", star.GetComponent<UISprite>().spriteName));
		// the story tab again, for the map the other tests open
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(0).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => Main.Instance.CurrentLevelGroup.Info.m_ID == Group), "the story map did not show");
	}

	[Fact]
	public void AnEventsCardOnTheStageMapShowsItsStagesAndTheOpenOneStarts()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 30;
		Relogin();
		// the stage map's event tab (the third of its title bar): the running event of Table/Activity 6001
		World.Click("OnBattleRoundPage");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > 3), "the stage map did not show");
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
		BattlePageItem card = null;
		Assert.True(World.RunUntil(() => (card = UnityEngine.Object.FindObjectsOfType<BattlePageItem>().FirstOrDefault(i => i.LevelGroup != null && i.LevelGroup.Info.m_ID == EventGroup)) != null), "the event did not show");
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		World.Click("EventButton");
		LevelInfoPanel stages = null;
		Assert.True(World.RunUntil(() => World.TopPage is LevelInfoPage && (stages = UnityEngine.Object.FindObjectOfType<LevelInfoPanel>()) != null), "the event's stages did not show");
		// the day's challenges (the VIP table's maxActivityRound), the second stage locked below its level (Table/Level: 30)
		Assert.Equal(CommonData.Instance.VipTable[PlayerData.Instance.vipLevel].maxActivityRound.ToString(), stages.m_LevelRetryAmountLabel.text);
		Assert.False(stages.m_LevelLockSpriteList[0].gameObject.activeSelf);
		Assert.True(stages.m_LevelLockSpriteList[1].gameObject.activeSelf);
		World.Click("LevelInfoStage1");
		PressOk();
		World.RunFor(0.5f);
		Assert.True(World.TopPage is LevelInfoPage);
		World.Click("LevelInfoStage0");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		Assert.Equal(EventGroup * 100 + 1, Main.Instance.CurrentLevel.Info.m_ID);
		World.RunFor(0.5f);
		World.Click("Button_Image");
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the battle scene did not load");
		lock (World.Server.Received)
			Assert.Equal((EventGroup * 100 + 1).ToString(), World.Server.Received.Last(r => r.Key == "level/enterLevel").Value["levelID"].ToString());
		// not attacking, the five monsters beat the three heroes in turn: the lost fight's page (FightingContinue), whose
		// map button, once its check is answered, reports the loss (level/leaveLevel) and goes back to the event's stages
		Assert.True(World.RunUntil(() => TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 20f), "the fight did not start");
		World.Type("ts 4");
		Assert.True(World.RunUntil(() => GameObject.Find("FightingContinue(Clone)") != null, 120f), "the lost fight's page did not show");
		World.Type("ts 1");
		Assert.Equal(TELRIRELFightingState.Flow.Lose, TELRIRELFightingState.Instance.flow);
		int left = Count("level/leaveLevel");
		World.Click("back_Map");
		World.Click("HUD_RecheckQuitGame/OKBtn");
		Assert.True(World.RunUntil(() => Count("level/leaveLevel") > left, 20f), "the loss was not reported");
		lock (World.Server.Received)
			Assert.Equal("false", World.Server.Received.Last(r => r.Key == "level/leaveLevel").Value["completed"].ToJsonString());
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is LevelInfoPage, 20f), "not back on the event's stages");
		World.RunFor(1f);
	}
}

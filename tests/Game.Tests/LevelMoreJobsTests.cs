// More jobs of section 2.F (PvE stages): the stage page a battle returns to.
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class LevelMoreJobsTests : IClassFixture<LevelWorld>
{
	const int Group = 50, First = 5001;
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
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 20f), "not in the MainPage");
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
}

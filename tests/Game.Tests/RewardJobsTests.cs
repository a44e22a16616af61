// Jobs of section 2.I (rewards, quests and events), each from its home-screen button: the daily sign-in page, the
// reward centre, quests, activity pages, gleg give-aways and system unlocks, ads, free-game offers and the survey.
using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public sealed class RewardWorld : IDisposable
{
	public readonly GameWorld World = GameWorld.Start();

	public RewardWorld()
	{
		World.LoginNewPlayer("Rita");
	}

	public void Dispose()
	{
		World.Dispose();
	}
}

public class RewardJobsTests : IClassFixture<RewardWorld>
{
	readonly RewardWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }
	PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Player { get { return World.Server.PlayerNamed("Rita"); } }

	public RewardJobsTests(RewardWorld fixture)
	{
		m_Fixture = fixture;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
		// each job starts on the home screen, as its page's home button leaves it
		if (!(World.TopPage is MainPage))
		{
			World.PageManager.PopPagesTo(0);
			World.PageManager.PushPage("MainPage");
		}
		World.RunFor(0.5f);
	}

	int BoxCount<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().Length;
	}

	// ---- 80: daily sign-in ----

	[Fact]
	public void DailySignInGivesTheDaysRewardAndTheFirstChestOnce()
	{
		GameWorld w = World;
		w.Click("OnDailyRewardPage");
		Assert.True(w.RunUntil(() => GameObject.Find("DailyRewardContents(Clone)/DraggablePanel/DailyRewardBox(Clone)/reward") != null), "the calendar did not show");
		w.RunFor(0.3f);
		int silver = Player.Silver;

		// day 1 (Table/OnlineGift 3001: 1000 silver) is pressed and taken, the box shows it, the day is marked
		Assert.True(w.Type("sendmsg reward OnPress"));
		Assert.True(w.RunUntil(() => GameObject.Find("DailyOkBtn") != null), "no reward box");
		Assert.Equal(silver + 1000, Player.Silver);
		Assert.Equal(silver + 1000, Self.SilverCoin);
		Assert.Equal(0, Self.OnlineGiftIndex);
		w.Click("DailyOkBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("DailyOkBtn") == null));
		// nothing more to take today: the claim light is off; day 1 stays open for its VIP double (VIP 1)
		Assert.True(w.RunUntil(() => GameObject.Find("DailyRewardContents(Clone)/CangetLight") == null
			&& GameObject.Find("DailyRewardContents(Clone)/CangetLight_Vip") != null, 3f), "the claim light did not move");

		// the first chest (OnlineGift_BOX 100001, day 1: 500 silver) is opened and taken; its button goes off
		w.Click("Treasure1");
		w.Click("TreasureOkBtn");
		Assert.True(w.RunUntil(() => Self.OnlineGiftTreasure == 1), "the chest was not taken");
		Assert.Equal(silver + 1500, Player.Silver);
		Assert.False(GameObject.Find("Treasure1").GetComponent<UIButton>().isEnabled);

		// day 1's VIP double needs VIP 1: the page offers the store instead of sending
		int boxes = BoxCount<UIMessageBox>();
		Assert.True(w.Type("sendmsg reward OnPress"));
		Assert.True(w.RunUntil(() => BoxCount<UIMessageBox>() > boxes), "no VIP notice");
		Assert.DoesNotContain("player/vipExtraOnlineGift", w.Requests);

		// a make-up sign-in needs make-up counts (VIP): refused on the page, nothing sent
		w.Click("SupplementBtn");
		w.RunFor(0.5f);
		Assert.DoesNotContain("player/supplementOnlineGift", w.Requests);
		Assert.Equal(0, Self.OnlineGiftIndex);
	}

	// ---- 81: the reward centre: level, start and online-time rewards ----

	RewardItemSimple Row(string title)
	{
		return UnityEngine.Object.FindObjectsOfType<RewardItemSimple>().FirstOrDefault(r => r.TitleLabel.text.EndsWith(title));
	}

	// takes the row's reward by its button; the rows are built again with the reward marked taken
	void TakeRow(string title)
	{
		Assert.True(World.RunUntil(() => Row(title) != null && Row(title).CheckBtn.activeInHierarchy), title + " cannot be taken");
		World.RunFor(0.3f);
		Row(title).CheckBtn.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => GameObject.Find("QuestOkBtn") != null), "no reward box for " + title);
		World.Click("QuestOkBtn");
		Assert.True(World.RunUntil(() => Row(title) != null && Row(title).clearSprite.enabled && !Row(title).CheckBtn.activeSelf), title + " is not marked taken");
	}

	void Tab(int index, string page)
	{
		World.RunFor(0.5f);
		Transform tabs = GameObject.Find("Ani_Top/AllBtns").transform;
		tabs.GetChild(index).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage != null && World.TopPage.Name == page), page + " did not open");
	}

	[Fact]
	public void RewardCentreTabsGiveTheirRewardsOnceDone()
	{
		GameWorld w = World;
		int silver = Player.Silver;
		w.Click("OnRewardComplexPage");
		Assert.True(w.RunUntil(() => w.TopPage is LevelRewardPage), "the level rewards did not open");

		// level 1 (Quest 3101: 300 silver) is reached; level 2 is not: its row offers no button
		TakeRow("Level 1 reward");
		Assert.Equal(silver + 300, Player.Silver);
		Assert.Equal(silver + 300, Self.SilverCoin);
		Assert.False(Row("Level 2 reward").CheckBtn.activeSelf);

		// start rewards: the first day signed in (3111: 500 silver), not yet the second
		Tab(1, "StartRewardPage");
		TakeRow("First day");
		Assert.False(Row("Second day").CheckBtn.activeSelf);

		// online time: at once (3121: 200 silver); an hour (3122) counts down
		Tab(2, "OnlineTimesRewardPage");
		TakeRow("Welcome");
		Assert.False(Row("One hour").CheckBtn.activeSelf);
		Assert.Equal(silver + 1000, Player.Silver);
		Assert.Subset(Player.RewardedQuests, new System.Collections.Generic.HashSet<int> { 3101, 3111, 3121 });
	}

	// ---- 82: quests and daily quests ----

	QuestItem Quest(string title)
	{
		return UnityEngine.Object.FindObjectsOfType<QuestItem>().FirstOrDefault(r => r.TitleLabel.text.EndsWith(title));
	}

	// the home screen's quest buttons are known by their effect (achievement, DailyQuest): the button is its parent
	void PressButtonOf(string effect)
	{
		Assert.True(World.RunUntil(() => GameObject.Find(effect) != null, 5f), effect + " is not shown");
		World.RunFor(0.3f);
		GameObject.Find(effect).transform.parent.gameObject.SendMessage("OnClick");
	}

	[Fact]
	public void QuestsPayWhenDoneAndDailyQuestsAreTakenAllAtOnce()
	{
		GameWorld w = World;
		int silver = Player.Silver, gold = Player.Gold;
		PressButtonOf("achievement(Clone)");
		Assert.True(w.RunUntil(() => w.TopPage is QuestPage && Quest("Apprentice") != null), "the quest page did not open");

		// level 1 reached (Quest 3001: 500 silver); level 10 (3003) is not: no button
		Assert.False(Quest("Veteran").CheckBtn.activeSelf);
		w.RunFor(0.3f);
		Quest("Apprentice").CheckBtn.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => GameObject.Find("QuestOkBtn") != null), "no reward box");
		Assert.Equal(silver + 500, Player.Silver);
		Assert.Equal(silver + 500, Self.SilverCoin);
		w.Click("QuestOkBtn");
		// a taken achievement leaves the list
		Assert.True(w.RunUntil(() => Quest("Veteran") != null && Quest("Apprentice") == null), "the quest was not taken off");
		w.Click("QuestBackBtn");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "back did not return home");

		// daily quests: signing in (3201: 300 silver) and the level (3202: 15 gold) are done, the sweeps (3203) not
		PressButtonOf("DailyQuest(Clone)");
		Assert.True(w.RunUntil(() => w.TopPage is QuestPage && Quest("Daily sweep") != null), "the daily quests did not open");
		w.Click("GetAllBtn");
		for (int i = 0; i < 2; i++)
		{
			Assert.True(w.RunUntil(() => GameObject.Find("QuestOkBtn") != null), "no reward box");
			w.Click("QuestOkBtn");
			w.RunUntil(() => GameObject.Find("QuestOkBtn") == null, 2f);
		}
		Assert.Equal(silver + 800, Player.Silver);
		Assert.Equal(gold + 15, Player.Gold);
		Assert.Equal(gold + 15, Self.GoldCoin);
		Assert.True(w.RunUntil(() => Quest("Daily sign-in") != null && Quest("Daily sign-in").clearSprite.enabled), "the daily quest is not marked taken");
		Assert.Equal("kf_n1_p014", Quest("Daily sweep").BtnSprite.spriteName);
	}

	// ---- 84: system-unlock rewards (Table/SystemUnlock 3001: open at level 1, 300901 x3 and 500 silver; items
	// 300901 x2 for 50 gold, 300902 x1 for 100 silver) ----

	void OpenUnlock()
	{
		World.Click("OpenLevelBtn(Clone)");
		Assert.True(World.RunUntil(() => GameObject.Find("SystemUnlockItem(Clone)") != null), "the open-level list did not show");
		World.RunFor(0.3f);
		UnityEngine.Object.FindObjectOfType<UIDragMsgBox>().uiGrid.transform.GetChild(0).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => GameObject.Find("UnlockCloseBtn") != null), "the reward box did not show");
		World.RunFor(0.3f);
	}

	void BuyUnlockItem(string pos)
	{
		GameObject.Find(pos).GetComponentInChildren<StoreIntegrateItemV2>().button.gameObject.SendMessage("OnClick");
		World.Click("MsgOkButton");
		World.RunFor(0.5f);
	}

	[Fact]
	public void SystemUnlockRewardIsTakenOnceAndItsItemsBoughtForTheirPrice()
	{
		GameWorld w = World;
		int silver = Player.Silver;
		OpenUnlock();
		w.Click("UnlockGetBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("DragRewardOkBtn") != null), "no reward box");
		Assert.Equal(silver + 500, Player.Silver);
		Assert.Equal(silver + 500, Self.SilverCoin);
		Assert.True(Self.FindCardByInfoID(300901).Amount >= 3);
		Assert.Equal(1, Self.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, 300101));
		w.Click("DragRewardOkBtn");
		w.Click("UnlockCloseBtn");
		w.Click("DragMsgCloseBtn");
		w.RunFor(0.5f);

		// taken: the box offers it no more; the silver item is bought once
		OpenUnlock();
		Assert.Null(GameObject.Find("UnlockGetBtn"));
		BuyUnlockItem("Item2Pos");
		Assert.True(w.RunUntil(() => Player.Silver == silver + 400), "the silver item was not bought");
		Assert.Equal(1, Self.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, 300103));
		Assert.True(StoreItem("Item2Pos").activityMask.enabled);
		w.Click("MsgOkButton");

		// the gold item with too little gold: the box offers gold, nothing is sent
		Player.Gold = 10;
		Self.GoldCoin = 10;
		BuyUnlockItem("Item1Pos");
		Assert.DoesNotContain(300102, Player.UnlockItems);
		Assert.Equal(10, Player.Gold);
	}

	StoreIntegrateItemV2 StoreItem(string pos)
	{
		return GameObject.Find(pos).GetComponentInChildren<StoreIntegrateItemV2>();
	}

	// ---- 83: activity pages (Table/Activity 4001 festival: Quest 3301, 3302; 4002 carnival: 3311, 3312) ----

	ComplexActivityContentItem ActivityQuest(string title)
	{
		// the row shows the quest's description (QuestTip) as its title
		return UnityEngine.Object.FindObjectsOfType<ComplexActivityContentItem>().FirstOrDefault(r => r.TitleLabel.text == title);
	}

	void TakeActivityQuest(string title)
	{
		Assert.True(World.RunUntil(() => ActivityQuest(title) != null && ActivityQuest(title).CheckBtn.activeInHierarchy), title + " cannot be taken");
		World.RunFor(0.3f);
		ActivityQuest(title).CheckBtn.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => GameObject.Find("QuestOkBtn") != null), "no reward box for " + title);
		World.Click("QuestOkBtn");
		Assert.True(World.RunUntil(() => ActivityQuest(title) != null && ActivityQuest(title).clearSprite.enabled), title + " is not marked taken");
	}

	[Fact]
	public void ActivityPagesGiveTheirQuestsRewardsOnceDone()
	{
		GameWorld w = World;
		int silver = Player.Silver;
		// the festival (the home screen's activity button, top row "001"): level 1 reached (200 silver), level 5 not
		w.Click("001");
		Assert.True(w.RunUntil(() => w.TopPage is ComplexActivityPage && ActivityQuest("Reach level 5 in the festival") != null), "the activity page did not open");
		Assert.False(ActivityQuest("Reach level 5 in the festival").CheckBtn.activeSelf);
		TakeActivityQuest("Reach level 1 in the festival");
		Assert.Equal(silver + 200, Player.Silver);
		w.Click("ActivityCloseBtn");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "close did not return home");

		// the opening carnival ("004"): a day signed in (300 silver), not yet three
		w.Click("004");
		Assert.True(w.RunUntil(() => w.TopPage is OpeningCarnivalPage && ActivityQuest("Sign in on three days of the carnival") != null), "the carnival did not open");
		Assert.False(ActivityQuest("Sign in on three days of the carnival").CheckBtn.activeSelf);
		TakeActivityQuest("Sign in on one day of the carnival");
		Assert.Equal(silver + 500, Player.Silver);
		Assert.Equal(silver + 500, Self.SilverCoin);
	}

	// ---- 85: free-game offers, from the settings' information tab ----

	[Fact]
	public void FreeGameOffersOpenFromTheSettingsAndCloseBackToThem()
	{
		GameWorld w = World;
		w.Click("OnSystemPageNew");
		// the information tab of the settings' title bar
		Assert.True(w.RunUntil(() => w.TopPage is SystemPageNew && GameObject.Find("AllBtns") != null), "the settings did not open");
		w.RunFor(0.5f);
		GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => GameObject.Find("InformationPageContents(Clone)") != null), "the information tab did not show");
		w.RunFor(0.5f);
		GameObject.Find("InformationPageContents(Clone)").GetComponent<InformationPageContents>().FreeGameBtn.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => w.TopPage is FreeGameAnnouncement && GameObject.Find("FreeGameCloseBtn") != null), "the offers did not open");
		// the offers' service (the code's own address) gives no answer here: no offer is shown
		w.RunFor(1f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<FreeGameItem>());
		// the failed request takes its loading box away
		Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectOfType<UILoadingBox>() == null), "the loading box stayed");
		w.Click("FreeGameCloseBtn");
		Assert.True(w.RunUntil(() => w.TopPage is SystemPageNew), "close did not return to the settings");
	}
}

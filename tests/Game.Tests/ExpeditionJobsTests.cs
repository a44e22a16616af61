// The expedition (job 64): its fight button opens the expedition's team page (ExpeditionContingentPage) with the
// player's heroes, from the page opened by the hub's button; the team page's start button enters the battle, whose end
// keeps the heroes' health (pvp/set_expedition_battle_state) for the next floor's battle.
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public sealed class ExpeditionJobsTests : PvpBattleWorldTests
{
	public ExpeditionJobsTests() : base("expeditioner") { }

	// The team page fills the empty expedition team with the heroes, its auto button fills it again, and its start
	// button saves it (the expedition group) and loads the battle against the floor's opponent (floor 1: a single hero
	// of the team's copy); its end keeps the heroes' health and, won, clears the floor; the next floor's battle starts
	// with the health kept, and so on to floor 3's end, where a fallen lead passes the lead to a hero still standing.
	[Fact]
	public void Fight_button_opens_the_team_page_whose_start_enters_the_battle()
	{
		PvpBattleEntryTests.PressMode(m_World, 1);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionPage && m_World.Requests.Contains("pvp/get_expedition_battle_state")
			&& GameObject.Find("StartBtn") != null && !PlayerData.Instance.IsClickBtn), "the expedition did not show");
		m_World.Click("StartBtn");
		int heroes = MainUIGeneral.GetCardAlbumList().Count(c => c.Info.Type == CardType.General);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionContingentPage
			&& Object.FindObjectsOfType<ExpeditionGroupCardButton>().Length == heroes), "the team page did not show the heroes");
		// left by its back, the team page leaves the expedition's mode: at home the feeding page's hand picker takes a
		// potion (its fee shown); then the team page opened again
		m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		m_World.Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionPage && !PlayerData.Instance.IsClickBtn), "the team page's back did not lead to the tower");
		PickAPotionOnTheFeedingPage();
		PvpBattleEntryTests.PressMode(m_World, 1);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionPage && GameObject.Find("StartBtn") != null && !PlayerData.Instance.IsClickBtn), "the expedition did not show again");
		m_World.Click("StartBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionContingentPage
			&& Object.FindObjectsOfType<ExpeditionGroupCardButton>().Length == heroes), "the team page did not show the heroes again");
		m_World.Click("AutoBtn");
		Assert.True(m_World.RunUntil(() => PlayerData.Instance.CardGroupList[Pvp.ExpeditionID][0] != string.Empty), "the team was not filled");
		m_World.Click("StartBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage", 30f), "the battle did not load");
		Assert.Equal(PlayerData.Instance.CardGroupList[Pvp.ExpeditionID][0], m_World.Server.PlayerNamed("expeditioner").Groups[Pvp.ExpeditionID][0]);
		Assert.Equal(Pvp.PvpType.Expedition, Pvp.type);
		Assert.Single(Pvp.opponent.cards.Take(3).Where(c => c != null));
		// the battle runs by itself to its end, which sends the heroes' health and the opponents' (a floor cleared
		// when none of them is left); back on the tower, the heroes' health comes back from the server
		int won = -1;
		Assert.True(m_World.RunUntil(() =>
		{
			if (CrossSceneDataModel.Instance.intTable.ContainsKey("ExpeditionResult"))
				won = CrossSceneDataModel.Instance.intTable["ExpeditionResult"];
			return m_World.Requests.Contains("pvp/set_expedition_battle_state") && won >= 0;
		}, 240f), "the battle's end was not sent");
		GameServer.Player me = m_World.Server.PlayerNamed("expeditioner");
		Assert.True(m_World.RunUntil(() => me.PvpExpeditionStates.Count > 0), "no heroes' health kept");
		Assert.Equal(1, won);
		Assert.Equal(1, me.PvpExpeditionCleared);
		string lead = PlayerData.Instance.CardGroupList[Pvp.ExpeditionID][0];
		Assert.All(PlayerData.Instance.CardGroupList[Pvp.ExpeditionID].Take(3), id => Assert.True(me.PvpExpeditionStates[id][1] > 0));
		// the won floor's result leads back to the tower, whose next floor is fought with the health each hero kept, to its
		// end; on floor 3 (the whole team's copy) a lead that falls while a hero still stands passes the lead to that hero
		bool passed = false, fell = false;
		for (int floor = 2; floor <= 3; floor++)
		{
			m_World.Click("MapIcon");
			Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionPage && PvpRankBattle.ExpeditionStates().ContainsKey(lead)
				&& GameObject.Find("StartBtn") != null && !PlayerData.Instance.IsClickBtn, 60f), "not back on the tower with the heroes' health");
			Assert.Equal(me.PvpExpeditionStates[lead][1], PvpRankBattle.ExpeditionStates()[lead].State);
			m_World.Click("StartBtn");
			Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionContingentPage && GameObject.Find("AutoBtn") != null), "the team page did not show");
			m_World.Click("AutoBtn");
			m_World.Click("StartBtn");
			TELRIRELMainController battle = null;
			Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage" && (battle = TELRIRELMainController.Instance) != null
				&& battle.MainPCAttr != null && battle.SndPCAttr != null && battle.TrdPCAttr != null, 30f), "the next floor's battle did not load");
			CharacterAttribute[] fighters = { battle.MainPCAttr, battle.SndPCAttr, battle.TrdPCAttr };
			string[] team = PlayerData.Instance.CardGroupList[Pvp.ExpeditionID].Take(3).ToArray();
			Assert.Equal(team.Select(id => me.PvpExpeditionStates[id][1]), fighters.Select(h => h.HP));
			Assert.Contains(fighters, h => h.HP < h.MaxHP);
			GameObject first = battle.MainPC;
			passed = fell = false;
			Assert.True(m_World.RunUntil(() =>
			{
				fell |= fighters[0].HP <= 0 && fighters.Skip(1).Any(h => h.HP > 0);
				passed |= battle.MainPC != first;
				return m_World.Requests.Count(r => r == "pvp/set_expedition_battle_state") == floor;
			}, 240f), "the floor's end was not sent");
		}
		// the battle's chance decides whether the lead falls at all (about one floor 3 in five is won with it standing)
		Assert.True(!fell || passed, "the fallen lead did not pass to a hero still standing");
	}

	// from the tower home (its back, then the hub's): a potion given by the server, the team's lead's details, its feeding
	// page, whose hand picker takes the potion (its fee shown) into a place; then home again
	void PickAPotionOnTheFeedingPage()
	{
		const int Potion = 810110;
		m_World.Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is FightingPage && !PlayerData.Instance.IsClickBtn), "the tower's back did not lead to the hub");
		m_World.Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage && !PlayerData.Instance.IsClickBtn), "the hub's back did not lead home");
		// the home page takes its models back 0.1 s after it shows (MainPage.ShowModel)
		m_World.RunFor(1f);
		m_World.Server.GiveCard(long.Parse(PlayerData.Instance.AccountID), Potion);
		bool loaded = false;
		GameApp.Instance.MsgHandler.GetCardAlbum(msg => loaded = true);
		Assert.True(m_World.RunUntil(() => loaded && !PlayerData.Instance.IsClickBtn), "the album did not arrive");
		m_World.Click("OnContingentPage");
		ContingentPage team = null;
		Assert.True(m_World.RunUntil(() => (team = m_World.TopPage as ContingentPage) != null && team.modelload != null
			&& team.modelload.NameList[0] != null && team.modelload.NameList[0].activeInHierarchy && !PlayerData.Instance.IsClickBtn), "the team page did not show");
		team.modelload.NameList[0].SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is UICardInfoPage && GameObject.Find("ExpButton") != null), "the details did not show");
		m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		m_World.Click("ExpButton");
		Assert.True(m_World.RunUntil(() => GameObject.Find("AddFeedBtn") != null && !PlayerData.Instance.IsClickBtn), "the feeding page did not show");
		m_World.Click("AddFeedBtn");
		CardButton potion = null;
		Assert.True(m_World.RunUntil(() => GameObject.Find("CardSelector(Clone)") != null && (potion = GameObject.Find("CardSelector(Clone)").GetComponentsInChildren<CardButton>()
			.FirstOrDefault(b => b.ButtonCard != null && b.ButtonCard.InfoID == Potion)) != null && !PlayerData.Instance.IsClickBtn), "the picker did not list the potion");
		potion.SendMessage("OnClick");
		Assert.True(potion.stater.activeSelf, "the potion was not taken");
		Assert.NotEqual("Fee: 0", GameObject.Find("Ani_Bottom/LeftSmallLabel").GetComponent<UILabel>().text);
		m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		m_World.Click("Button_OK");
		FeedCardPage page = null;
		Assert.True(m_World.RunUntil(() => GameObject.Find("CardSelector(Clone)") == null && (page = Object.FindObjectOfType<FeedCardPage>()) != null), "the feeding page did not come back");
		Assert.Contains(page.FeedCards, c => c != null && c.InfoID == Potion);
		m_World.PageManager.PopPagesTo(0);
		m_World.PageManager.PushPage("MainPage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage && !PlayerData.Instance.IsClickBtn, 5f), "not back home");
	}

	// A cleared floor's buy button offers its bonus (DPVPBuyBounusMessageBox), whose buy button buys it
	// (pvp/buy_expedition_levelclear_bounes: the price of the floor's MoreNum row at its purchases + 1 taken, the bonus's
	// items given and shown, the purchase counted); the third purchase, short of gold by one, offers gold and sends nothing.
	[Fact]
	public void A_cleared_floors_buy_button_buys_its_bonus_for_gold()
	{
		DeathPvpBuy bonus = CommonData.Instance.DeathPvpBuyTable.Data[100001];
		MoreNum prices = CommonData.Instance.MoreNumTable.GetMoreNumData(bonus.MoreNumID);
		int gold = prices[1] + prices[2] + prices[3] - 1;
		PvpBattleEntryTests.LogInAgain(m_World, "expeditioner", p => { p.PvpExpeditionCleared = 1; p.Gold = gold; });
		PvpBattleEntryTests.PressMode(m_World, 1);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionPage && GameObject.Find("1/1") != null && !PlayerData.Instance.IsClickBtn), "the cleared floor offered no bonus");
		System.Func<int, int> held = id => MainUIGeneral.GetCardAlbumList().Where(c => c.InfoID == id).Sum(c => c.Amount);
		int before = held(bonus.ItemID1);
		GameServer.Player me = m_World.Server.PlayerNamed("expeditioner");
		for (int n = 1; n <= 2; n++)
		{
			m_World.Click("1/1");
			m_World.Click("BuyBounusOKBtn");
			Assert.True(m_World.RunUntil(() => Object.FindObjectsOfType<UIExpeditionRewardItem>().Length == 2 * n), "the bonus was not shown");
			gold -= prices[n];
			Assert.Equal(gold, me.Gold);
			Assert.Equal(gold, PlayerData.Instance.GoldCoin);
			Assert.Equal(n, me.PvpExpeditionBonuses[1]);
			Assert.Equal(before + n * bonus.ItemAmout1, held(bonus.ItemID1));
		}

		int sent = m_World.Requests.Count(r => r == "pvp/buy_expedition_levelclear_bounes");
		m_World.Click("1/1");
		m_World.Click("BuyBounusOKBtn");
		Assert.True(m_World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "short of gold, no gold was offered");
		Assert.Equal(sent, m_World.Requests.Count(r => r == "pvp/buy_expedition_levelclear_bounes"));
		Assert.Equal(gold, me.Gold);
	}
}

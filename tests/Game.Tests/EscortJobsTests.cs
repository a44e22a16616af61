// Job 65's other parts (jobs.md 2.G), from the escort page's buttons: the gold blessing (EscortBuffBox), its
// blessers' list (EscortBuffRecordPage) and the attacks on the player's cart (EscortBattleRecordPage).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Game;
using UnityEngine;
using Xunit;

public sealed class EscortJobsTests : PvpBattleWorldTests
{
	public EscortJobsTests() : base("blesser") { }

	GameServer.Player Me { get { return m_World.Server.PlayerNamed("blesser"); } }

	// the hub's mode 5, the road with its buttons wired
	EscortPanelContents OpenEscort()
	{
		PvpBattleEntryTests.PressMode(m_World, 5);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<EscortPanelContents>() != null
			&& UnityEngine.Object.FindObjectOfType<EscortPanelContents>().GoldBuff.onClick.Count > 0), "escort did not show");
		return UnityEngine.Object.FindObjectOfType<EscortPanelContents>();
	}

	// the blessing box from its button, its buy button and the confirmation's OK
	void Bless()
	{
		m_World.Click("GoldBuff");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<EscortBuffBox>() != null), "the blessing box did not show");
		m_World.Click("EscortBuffBuyBtn");
		m_World.Click("MsgOkButton");
	}

	// The day's first blessing is free (Table/MoreNum 300001): the road shows its bonus; the second costs 20 gold,
	// which a new player lacks: the offer to buy gold, nothing sent; past the day's count: refused.
	[Fact]
	public void A_blessing_is_bought_free_the_next_refused_for_want_of_gold_and_past_the_days_count()
	{
		EscortPanelContents road = OpenEscort();
		Assert.False(road.GoldBuffBg.activeSelf);
		Bless();
		Assert.True(m_World.RunUntil(() => ((EscortPage)m_World.TopPage).bonusCount == 1 && UnityEngine.Object.FindObjectOfType<EscortBuffBox>() == null), "the blessing was not bought");
		Assert.True(road.GoldBuffBg.activeSelf);
		Assert.Equal(1, Me.DailyPurchases[PurchaseType.CARGOD]);
		Assert.Equal(1, PlayerData.Instance.dailyPurchaseCount[PurchaseType.CARGOD]);

		Bless();
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Length == 1 && GameObject.Find("MsgOkButton") != null), "no offer to buy gold");
		m_World.RunFor(0.5f);
		Assert.Single(m_World.Requests.Where(r => r == "pvp/set_escort_buff"));
		Assert.Equal(1, Me.DailyPurchases[PurchaseType.CARGOD]);

		// with the gold (out and in again: the day's count comes back with the login) the second is bought; the third
		// is over the VIP row's CarGod (2 a day at VIP 0): refused, nothing sent
		PvpBattleEntryTests.LogInAgain(m_World, "blesser", me => me.Gold = 20);
		Assert.Equal(1, PlayerData.Instance.dailyPurchaseCount[PurchaseType.CARGOD]);
		OpenEscort();
		Bless();
		Assert.True(m_World.RunUntil(() => ((EscortPage)m_World.TopPage).bonusCount == 2 && UnityEngine.Object.FindObjectOfType<EscortBuffBox>() == null), "the second blessing was not bought");
		Assert.Equal(0, Me.Gold);
		Assert.Equal(0, PlayerData.Instance.GoldCoin);
		Bless();
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Length == 1 && GameObject.Find("MsgOkButton") != null), "no word of the daily limit");
		m_World.RunFor(0.5f);
		Assert.Equal(2, m_World.Requests.Count(r => r == "pvp/set_escort_buff"));
	}

	// The blessing box's list button: the day's blessers, this player with his lead card.
	[Fact]
	public void The_blessers_list_shows_who_blessed_today()
	{
		OpenEscort();
		Bless();
		Assert.True(m_World.RunUntil(() => ((EscortPage)m_World.TopPage).bonusCount == 1 && UnityEngine.Object.FindObjectOfType<EscortBuffBox>() == null), "the blessing was not bought");
		m_World.Click("GoldBuff");
		m_World.Click("EscortBuffListBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is EscortBuffRecordPage && UnityEngine.Object.FindObjectOfType<EscortBattleRecordItem>() != null), "the blessers were not listed");
		Assert.Contains("pvp/get_escort_buff_record", m_World.Requests);
		EscortBattleRecordItem row = UnityEngine.Object.FindObjectOfType<EscortBattleRecordItem>();
		Assert.Equal("blesser", row.NameLabel.text);
		Assert.NotNull(row.IconPos.GetComponentInChildren<CardButton>());
	}

	// The player's cart out, attacked by Carter (his attack's end written on the server as get_escort_challenge_reward
	// writes it): the cart's record button lists the attack with its share of hit points and the silver taken.
	[Fact]
	public void The_carts_record_lists_the_attacks_on_it()
	{
		GameServer.Player me = Me;
		GameServer.Player carter = m_World.Server.AddPlayer("Carter");
		carter.Cards.AddRange(me.Cards.Select(c => { JsonArray copy = (JsonArray)JsonNode.Parse(c.ToJsonString()); copy[1] = Guid.NewGuid().ToString(); return copy; }));
		me.PvpEscortTeam = me.Cards.Take(3).Select(c => c[1].GetValue<string>()).ToArray();
		me.PvpEscortOut = true;
		me.PvpEscortMaxHp = 1000;
		me.PvpEscortHp = 750;
		me.PvpEscortEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600;
		me.PvpEscortAttacks.Add(new GameServer.PvpEscortAttack
		{
			Attacker = carter.Id, Name = "Carter", CardId = carter.Cards[0][1].GetValue<string>(), InfoId = carter.Cards[0][2].GetValue<int>(), CardLevel = 1,
			Power = 900, Damage = 250, MaxHp = 1000, Silver = 125, Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 120,
		});

		EscortPanelContents road = OpenEscort();
		Assert.True(m_World.RunUntil(() => road.SelfCarState.activeSelf && road.SelfCarBattleRecordBtn.onClick.Count > 0), "the cart's state did not show");
		m_World.Click("SelfCarBattleRecordBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is EscortBattleRecordPage && UnityEngine.Object.FindObjectOfType<EscortBattleRecordItem>() != null), "the attacks were not listed");
		EscortBattleRecordItem row = UnityEngine.Object.FindObjectOfType<EscortBattleRecordItem>();
		Assert.Equal("Carter", row.NameLabel.text);
		Assert.Equal("25.00%", row.DamageRateValueLabel.text);
		Assert.Equal("125", row.GetCoinValueLabel.text);
		Assert.EndsWith("900", row.PowerValueLabel.text);
	}
}

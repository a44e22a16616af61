// The bounty challenge's coins (job 63): its add-coins button buys them with gold (store/purchase, NormalShop 20006 at
// the price of Table/MoreNum 200004), from the page opened by the hub's button.
using Game;
using UnityEngine;
using Xunit;

public sealed class BountyCoinsJobsTests : PvpBattleWorldTests
{
	public BountyCoinsJobsTests() : base("bountybuyer") { }

	void OpenBountyPage()
	{
		PvpBattleEntryTests.PressMode(m_World, 2);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage && GameObject.Find("AddCoinBtn") != null && !PlayerData.Instance.IsClickBtn), "the bounty challenge did not show");
	}

	// Short of the price, the button offers gold instead and sends nothing; with it, the confirmed buy takes the price
	// and gives the row's coins, which the page shows and a stake can take.
	[Fact]
	public void Add_coin_buys_bounty_coins_with_gold_and_is_refused_when_short()
	{
		int price = CommonData.Instance.MoreNumTable.Data[200004][1];
		int amount = CommonData.Instance.NormalShopTable.Data[20006].Amount;
		PvpBattleEntryTests.LogInAgain(m_World, "bountybuyer", p => { p.Level = 20; p.Gold = price - 1; });
		OpenBountyPage();
		m_World.Click("AddCoinBtn");
		Assert.True(m_World.RunUntil(() => Object.FindObjectOfType<UIMessageBox>() != null
			&& Object.FindObjectOfType<UIMessageBox>().infomationLabel.GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5000624)), "no offer of gold");
		Assert.DoesNotContain("store/purchase", m_World.Requests);

		GameServer.Player me = m_World.Server.PlayerNamed("bountybuyer");
		PvpBattleEntryTests.LogInAgain(m_World, "bountybuyer", p => p.Gold = price + 5);
		OpenBountyPage();
		m_World.Click("AddCoinBtn");
		Assert.True(m_World.RunUntil(() => Object.FindObjectOfType<UIMessageBox>() != null), "no price asked");
		m_World.Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => PlayerData.Instance.pvpPoint[(int)ServerPointType.MoneyMoney] == amount), "no coins bought");
		Assert.Equal(amount, me.PvpBountyCoin);
		Assert.Equal(5, me.Gold);
		Assert.Equal(5, PlayerData.Instance.GoldCoin);
		Assert.True(amount >= CommonData.Instance.BountyRuleDataTable.Data[1].BountyBet, "the coins do not cover the first stake");
		Assert.True(m_World.RunUntil(() => GameObject.Find("CoinValue").GetComponent<UILabel>().text == amount.ToString()), "the page does not show the coins");
	}
}

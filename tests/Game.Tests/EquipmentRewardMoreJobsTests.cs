// More jobs of section 2.I: gleg give-aways (84), rewarded ads (85), sent through the game's own MessageHandler calls and
// UnityAdsManager that the pages' buttons make.
using System;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public sealed class EquipmentRewardMoreWorld : IDisposable
{
	public readonly GameWorld World = GameWorld.Start();

	public EquipmentRewardMoreWorld()
	{
		World.LoginNewPlayer("Baker");
	}

	public void Dispose()
	{
		World.Dispose();
	}
}

public class EquipmentRewardMoreJobsTests : IClassFixture<EquipmentRewardMoreWorld>
{
	// Table/Gleg: 3001 open all day, 3002 and 3003 never open, 10 stamina each
	readonly EquipmentRewardMoreWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }
	PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Player { get { return World.Server.PlayerNamed("Baker"); } }

	public EquipmentRewardMoreJobsTests(EquipmentRewardMoreWorld fixture)
	{
		m_Fixture = fixture;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;
	}

	// ---- 84: gleg give-away, from the home screen's gleg button ----

	// The home screen shows the gleg button in place of the milk one when GameSetting NewMilkType is not 1: the test
	// has the home screen built that way.
	[Fact]
	public void GlegButtonFeedsStaminaOnceADayInItsHours()
	{
		JSONObject milk = GameSettings.Instance.Get("NewMilkType");
		float was = milk.n;
		try
		{
			milk.n = 0;
			World.PageManager.PopPagesTo(0);
			World.PageManager.PushPage("MainPage");
			World.RunFor(0.5f);
			int stamina = Player.Stamina;
			World.Click("PrepaidGLegButton");
			Assert.True(World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no gleg box");
			Assert.Equal(stamina + 10, Player.Stamina);
			Assert.Equal(stamina + 10, Self.RawStamina);
			Assert.Equal(1, Self.dailyGlegCount[3001]);
			World.Click("MsgOkButton");
			World.RunFor(0.5f);

			// taken today: the box says so, nothing is sent
			int sent = World.Requests.Count(r => r == "player/get_gleg");
			World.Click("PrepaidGLegButton");
			Assert.True(World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no gleg box");
			Assert.Equal(sent, World.Requests.Count(r => r == "player/get_gleg"));
			Assert.Equal(stamina + 10, Player.Stamina);
			World.Click("MsgOkButton");
		}
		finally
		{
			milk.n = was;
			World.PageManager.PopPagesTo(0);
			World.PageManager.PushPage("MainPage");
			World.RunFor(1f);
		}
	}

	// ---- 85: rewarded ads (GameSetting FreeGiftSet: 10 gold a view, two views a day) ----

	// the home screen's video button (MainPage's top row "013"), then the box's watch button
	void WatchAd()
	{
		World.Click("013");
		Assert.True(World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no ad box");
		World.Click("MsgOkButton");
		World.RunFor(0.5f);
	}

	[Fact]
	public void AdsPayOnlyForAViewToTheEndWithinTheDaysViews()
	{
		int gold = Player.Gold;
		try
		{
			// the ads stand-in has no ad: nothing is reported, nothing paid
			WatchAd();
			Assert.DoesNotContain("activity/showUnityAdsResult", World.Requests);

			// an ad played to the end (the test's own answer) is reported and paid, twice a day
			Advertisement.SetTestResult(ShowResult.Finished);
			for (int i = 1; i <= 2; i++)
			{
				WatchAd();
				Assert.True(World.RunUntil(() => GameObject.Find("DragRewardOkBtn") != null), "no reward box");
				Assert.Equal(gold + 10 * i, Player.Gold);
				Assert.Equal(gold + 10 * i, Self.GoldCoin);
				Assert.Equal(i, Self.WatchUnityAdsTimes);
				World.Click("DragRewardOkBtn");
				World.RunFor(0.5f);
			}

			// no views left: the home screen shows the button no more
			World.PageManager.PopPagesTo(0);
			World.PageManager.PushPage("MainPage");
			World.RunFor(1f);
			Assert.Null(GameObject.Find("013"));
			Assert.Equal(2, World.Requests.Count(r => r == "activity/showUnityAdsResult"));
		}
		finally
		{
			Advertisement.SetTestResult(null);
		}
	}
}

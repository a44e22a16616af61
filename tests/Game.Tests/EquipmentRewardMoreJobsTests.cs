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
	// Table/Gleg: 3001 open all day, 3002 never open, 10 stamina each
	readonly EquipmentRewardMoreWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }
	PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Player { get { return World.Server.PlayerNamed("Baker"); } }

	public EquipmentRewardMoreJobsTests(EquipmentRewardMoreWorld fixture)
	{
		m_Fixture = fixture;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;
	}

	bool? GetGleg(int id)
	{
		bool? ok = null;
		MessageHandler.GetGleg(id, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null), "no gleg reply");
		return ok;
	}

	// ---- 84: gleg give-away ----

	[Fact]
	public void GlegFeedsStaminaOnceADayAndOnlyInItsHours()
	{
		int stamina = Player.Stamina;
		Assert.True(GetGleg(3001));
		Assert.Equal(1, Self.dailyGlegCount[3001]);
		Assert.Equal(stamina + 10, Player.Stamina);
		Assert.Equal(stamina + 10, Self.RawStamina);

		Assert.False(GetGleg(3001));
		Assert.False(GetGleg(3002));
		Assert.Equal(0, Self.dailyGlegCount[3002]);
		Assert.Equal(stamina + 10, Player.Stamina);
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

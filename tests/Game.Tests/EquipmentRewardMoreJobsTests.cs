// More jobs of section 2.I: gleg give-aways (84), rewarded ads (85), sent through the game's own MessageHandler calls and
// UnityAdsManager that the pages' buttons make.
using System;
using System.Linq;
using Game;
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

	// ---- 85: rewarded ads ----

	[Fact]
	public void WithNoAdAndNoFreeViewsLeftNothingIsReported()
	{
		int boxes = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Length;
		try
		{
			// the ads stand-in has no ad: confirming the box shows nothing and reports nothing
			UnityAdsManager.Show(2);
			UIMessageBox box = null;
			Assert.True(World.RunUntil(() => (box = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Skip(boxes).LastOrDefault()) != null), "no ad box");
			World.RunFor(0.1f);
			box.okButton.SendMessage("OnClick");
			World.RunFor(0.5f);
			Assert.DoesNotContain("activity/showUnityAdsResult", World.Requests);

			// an ad that plays to the end is not reported either: FreeGiftSet gives no free views a day
			Advertisement.SetTestResult(ShowResult.Finished);
			boxes = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Length;
			UnityAdsManager.Show(2);
			Assert.True(World.RunUntil(() => (box = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Skip(boxes).LastOrDefault()) != null), "no ad box");
			World.RunFor(0.1f);
			box.okButton.SendMessage("OnClick");
			World.RunFor(0.5f);
			Assert.DoesNotContain("activity/showUnityAdsResult", World.Requests);
		}
		finally
		{
			Advertisement.SetTestResult(null);
		}

		// and the server refuses a view beyond the day's free views
		ShowUnityAdsResult reply = null;
		GameApp.Instance.MsgHandler.Listener.OnShowUnityAdsResult = msg => reply = (ShowUnityAdsResult)msg;
		GameApp.Instance.MsgHandler.ShowUnityAdsResult(2);
		Assert.True(World.RunUntil(() => reply != null), "no ads reply");
		Assert.False(reply._result);
		Assert.Equal(0, Self.WatchUnityAdsTimes);
	}
}

// More jobs of section 2.H: invite-code rewards (79), taken as the invite reward row's button does it (TopFrame's
// portal calls).
using System;
using System.Linq;
using Game;
using Xunit;

public class SocialMoreJobsTests
{
	// ---- 79: invite-code rewards ----

	[Fact]
	public void InviteRewardGivesItsGoldAndIsRecordedOnce()
	{
		using (GameWorld world = GameWorld.Start())
		{
			world.LoginNewPlayer("Host");
			GameServer.Player player = world.Server.PlayerNamed("Host");
			int gold = player.Gold;

			bool got = false;
			Main.Instance.topFrame.GetInviteReward(30, () => got = true);
			Assert.True(world.RunUntil(() => got), "no invite reward");
			Assert.Equal(gold + 30, player.Gold);

			bool recorded = false;
			Main.Instance.topFrame.updateInviteCodePlayerRewardRecord(7001, () => recorded = true);
			Assert.True(world.RunUntil(() => recorded), "the reward was not recorded");
			Assert.Equal("7001,", world.Server.InviteRewardRecord(player));

			// the same row again is refused: the row's callback does not run
			recorded = false;
			Main.Instance.topFrame.updateInviteCodePlayerRewardRecord(7001, () => recorded = true);
			Assert.True(world.RunUntil(() => world.Requests.Count(r => r == "login/updatePlayerRewardRecord") == 2));
			world.RunFor(0.5f);
			Assert.False(recorded);
			Assert.Equal("7001,", world.Server.InviteRewardRecord(player));
		}
	}
}

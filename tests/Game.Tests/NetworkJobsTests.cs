// The console's LAN play (job 68) with no other host on the network, typed as its user types it. Two hosts on this
// machine playing each other are the README's typed lines: the engine stand-in is one peer per process.
using System;
using UnityEngine;
using Xunit;

public sealed class NetworkJobsTests : IDisposable
{
	readonly GameWorld m_World;

	public NetworkJobsTests()
	{
		m_World = GameWorld.Start();
		m_World.LoginNewPlayer("lanhost");
	}

	public void Dispose()
	{
		m_World.Dispose();
		PvpBattleEntryTests.ForgetBattle();
		TELRIRELMainController.pvp = false;
	}

	// No host answers: this one hosts the game on 127.0.0.1 and waits in the battle scene for an opponent, with a
	// button to give up, which goes back to the MainPage scene, on the real-time PvP page.
	[Fact]
	public void Lan_play_with_no_host_found_hosts_the_game_and_its_cancel_button_leaves_it()
	{
		Assert.True(m_World.Type("pvp"));
		Assert.True(m_World.RunUntil(() => Network.isServer && Application.loadedLevelName == "FightingPage" && GameObject.Find("CancelButton") != null, 30f),
			"the game was not hosted");
		Assert.Empty(Network.connections);

		m_World.Click("CancelButton");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "MainPage" && m_World.TopPage is RealTimePage, 30f), "the game was not left");

		// the host still serves (the code leaves it so); ended here, it stops advertising on the network
		Network.Disconnect();
		m_World.RunFor(0.5f);
	}
}

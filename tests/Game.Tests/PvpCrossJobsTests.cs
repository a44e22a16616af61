// PvP jobs (jobs.md 2.G) from their pages' buttons: the leaderboards' guild tab (job 70), the cross-server team page
// (job 67) and the bounty stage's choice (job 63).
using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// Job 70's guild tab: shown to a guild's member only (guild/ishaveguild), the guilds by their members' team power.
public sealed class PvpGuildBoardTests : PvpBattleWorldTests
{
	public PvpGuildBoardTests() : base("guildranker") { }

	// the tabs of the leaderboards' title bar, once shown
	UIGeneralTopTitle Tabs()
	{
		return UnityEngine.Object.FindObjectsOfType<UIGeneralTopTitle>().FirstOrDefault(t => t.BtnObj != null && t.BtnObj.Count > 0);
	}

	[Fact]
	public void Guild_tab_lists_the_guilds_with_the_players_own()
	{
		GameServer.Player other = m_World.Server.AddPlayer("Beta70Master", 1);
		m_World.Server.AddGuild(other, "Beta70");
		PvpBattleEntryTests.LogInAgain(m_World, "guildranker", me => m_World.Server.AddGuild(me, "Alpha70"));

		m_World.Click("OnRankingBoardHomePage");
		// with a guild: personal, PvP, guild, challenge, activity, cross-server
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RankingBoardHomePage && Tabs() != null && Tabs().BtnObj.Count == 6), "the leaderboards did not show the guild's tabs");
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		Tabs().BtnObj[2].SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().Count(i => i.guildMemberName.text.EndsWith("70")) == 2), "the guilds were not listed");
		Assert.Contains("pvp/get_guild_leaderboard_data", m_World.Requests);
		Assert.Equal("Alpha70", UnityEngine.Object.FindObjectOfType<SelfRankingBoardRankItem>().guildMemberName.text);
	}
}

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
		// each tab is labelled with the board it opens: personal, PvP, guild, challenge (boss hunt), activity (team)
		Assert.Equal(new[] { 5066020, 5066036, 5066029, 5120609, 5066021 }.Select(id => CommonData.Instance.TranslatedString(id)), Tabs().BtnObj.Take(5).Select(b => b.GetComponentInChildren<UILabel>().text));
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		Tabs().BtnObj[2].SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().Count(i => i.guildMemberName.text.EndsWith("70")) == 2), "the guilds were not listed");
		Assert.Contains("pvp/get_guild_leaderboard_data", m_World.Requests);
		Assert.Equal("Alpha70", UnityEngine.Object.FindObjectOfType<SelfRankingBoardRankItem>().guildMemberName.text);
		// the player's guild from the login (player/getPlayer), by its name
		Assert.Equal("Alpha70", PlayerData.Instance.GuildData.GetGuildName);
	}
}

// Job 67's team page, from the cross-server page's team button: a hero dragged from the strip onto a place, the
// auto-fill, and the squads saved on leaving (crossserver/pvp_save_group) and shown again by the cross-server page.
public sealed class PvpCrossTeamTests : PvpBattleWorldTests
{
	public PvpCrossTeamTests() : base("crossteam") { }

	[Fact]
	public void Cross_team_page_takes_a_dragged_hero_and_the_auto_fill_and_saves_the_squads()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "crossteam", me => me.Level = 41);
		PvpCrossServerTests.OpenCrossPage(m_World);
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		m_World.Click("CrossCardGroupBtn");
		GroupCardButton[] tiles = null;
		Assert.True(m_World.RunUntil(() => m_World.TopPage is CrossPvpContingenPage
			&& (tiles = UnityEngine.Object.FindObjectsOfType<CrossPvpDragRoleBtn>().Select(b => b.groupCardButton).Where(t => t != null && t.showCard != null).ToArray()).Length > 0), "the team page did not show the heroes");
		CrossPvpPage cross = UnityEngine.Object.FindObjectOfType<CrossPvpPage>();

		// a hero onto the rear squad's second place
		GroupCardButton tile = tiles[0];
		try
		{
			tile.SendMessage("OnPress", true);
			UICamera.currentTouch.totalDelta = new Vector2(0f, 80f);
			tile.SendMessage("OnDragStart");
			UICamera.hoveredObject = GameObject.Find("CrossPvpContingenPageContent(Clone)/RearguardTeam/Places/02");
			tile.SendMessage("OnDragEnd");
		}
		finally
		{
			UICamera.hoveredObject = null;
			UICamera.currentTouch.totalDelta = Vector2.zero;
		}
		Assert.Equal(tile.showCard.ID, cross.GetRearguardTeam()[1].ID);
		Assert.True(m_World.RunUntil(() => GameObject.Find("CrossPvpContingenPageContent(Clone)/RearguardTeam/Places/02").GetComponentInChildren<CardButton>() != null), "the place did not show the hero");

		// the auto-fill: the heroes by power, the forward squad first
		m_World.Click("AutoBtn");
		Assert.NotNull(cross.GetForwardTeam()[0]);
		string[] forward = cross.GetForwardTeam().Select(c => c == null ? "" : c.ID).ToArray(), rear = cross.GetRearguardTeam().Select(c => c == null ? "" : c.ID).ToArray();

		// back: the squads saved, and the cross-server page shows them again from crossserver/pvp_get_data
		GameObject.Find("CrossPvpContingenPagePanel").GetComponentInChildren<UIGeneralTopTitle>().LeftBtn.SendMessage("OnClick");
		GameServer.Player me = m_World.Server.PlayerNamed("crossteam");
		Assert.True(m_World.RunUntil(() => me.CrossForward.Length == 3), "the squads were not saved");
		Assert.Equal(forward, me.CrossForward);
		Assert.Equal(rear, me.CrossRear);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is CrossPvpPage && cross.GetForwardTeam()[0] != null && cross.GetForwardTeam()[0].ID == forward[0]), "the cross-server page did not show the saved squads");
	}
}

// Job 31 (friend skills): the stage page's friend skills button (RaidsPage Button_Fetters), the skills with their heroes,
// met or not by the player's heroes and the helper chosen.
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class FriendSkillJobsTests
{
	// Table/FriendSkill (chosen): 1 = 117700 with 117900 (HP +10%), 2 = 117700 with 117800 (ATK +10%, INT +10%),
	// 3 = 117800 with 118000 (SP +15%):
	// the player holds 117700 and 117800, the helper leads with 117900
	[Fact]
	public void TheStagePagesFriendSkillsShowWhichAreMetByTheHeroesAndTheHelper()
	{
		using (GameWorld world = GameWorld.Start())
		{
			world.LoginNewPlayer("Friendly");
			GameServer.Player helper = world.Server.AddPlayer("FriendsHelper");
			world.Server.GiveCard(helper.Id, 117900);
			GameServer.Player player = world.Server.PlayerNamed("Friendly");
			EquipmentJobsTests.Give(world, player, 117700, 1);
			EquipmentJobsTests.Give(world, player, 117800, 1);

			// the stage map, its first stage's page with the helper offered
			world.Click("OnBattleRoundPage");
			Assert.True(world.RunUntil(() => world.TopPage is BattleRoundPage && Object.FindObjectsOfType<BattlePageItem>().Length > 0), "the stage map did not show");
			BattlePageItem stage = Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).First();
			EngineLoop.RunFrames(2);
			world.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
			stage.button.SendMessage("OnClick");
			Assert.True(world.RunUntil(() => world.TopPage is RaidsPage
				&& world.TopPage.PagePanel.GetComponentsInChildren<CardButton>().Any(b => b.ButtonCard != null && b.ButtonCard.InfoID == 117900)), "the stage page did not offer the helper");

			world.Click("Button_Fetters");
			Assert.True(world.RunUntil(() => world.TopPage is FriendSkillPage && Object.FindObjectsOfType<FriendSkillViewerSlot>().Length == 3), "the friend skills did not show");
			FriendSkillViewerSlot[] slots = Object.FindObjectsOfType<FriendSkillViewerSlot>().OrderBy(s => s.name).ToArray();
			// the skills that can be met come first: 1 by the helper's hero, 2 by the player's own; 3 wants heroes not held
			Assert.Equal(new[] { 1, 2, 3 }, slots.Select(s => s.Entry.m_FriendSkillID));
			Assert.Equal(new[] { true, true, false }, slots.Select(s => s.m_UISkillActived.activeSelf));
			Assert.Equal("Old comrades", slots[0].m_SkillNameLabel.text);
			Assert.Equal("HP +10%", slots[0].m_SkillBufInfoType0Label.text);
			Assert.Equal(new[] { "ATK +10%", "INT +10%" }, new[] { slots[1].m_SkillBufInfoType1Label0.text, slots[1].m_SkillBufInfoType1Label1.text });
			Assert.False(slots[1].m_SkillBufInfoType0.activeSelf);
			// skill 3's hero not held is shown grey, its unused place hidden; the team button is off on the stage page
			Assert.Equal(new[] { true, false }, slots[2].m_CardViewerList.Take(2).Select(v => v.IsDefaultImage));
			Assert.False(slots[2].m_CardViewerList[2].gameObject.activeSelf);
			Assert.All(slots, s => Assert.False(s.m_GroupButton.gameObject.activeSelf));

			// a hero of a skill: its details at their top, over the list
			world.Click("Slot2/FriendCard0");
			Assert.True(world.RunUntil(() => world.TopPage is UICardInfoPage), "the hero's details did not show");
			Assert.Null(GameObject.Find("Slot2"));
			world.Click("BackBtn");
			Assert.True(world.RunUntil(() => world.TopPage is FriendSkillPage && GameObject.Find("Slot2") != null), "the list did not come back");

			// back to the stage page
			world.Click("FriendSkillBackBtn");
			Assert.True(world.RunUntil(() => world.TopPage is RaidsPage && GameObject.Find("Button_Fetters") != null), "the stage page did not come back");
			Assert.Empty(Object.FindObjectsOfType<FriendSkillViewerSlot>());
		}
	}
}

// The bounty team page's question button (BCContingentPage, from level 20): the same skills, met by the player's heroes
// alone (the page leaves the PvP hub's mode behind it: a world of its own).
public sealed class FriendSkillBountyTests : PvpBattleWorldTests
{
	public FriendSkillBountyTests() : base("BountyFriend") { }

	[Fact]
	public void TheBountyTeamPagesQuestionButtonShowsTheSkillsTheHeroesHeldMeet()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "BountyFriend", me =>
		{
			me.Level = 20;
			m_World.Server.GiveCard(me.Id, 117700);
			m_World.Server.GiveCard(me.Id, 117800);
		});
		PvpBattleEntryTests.PressMode(m_World, 2);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage && GameObject.Find("EditPvpBtn") != null), "the bounty challenge did not show");
		m_World.Click("EditPvpBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BCContingentPage && GameObject.Find("QandA_Btn") != null), "the bounty team page did not show");

		m_World.Click("QandA_Btn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is FriendSkillPage && Object.FindObjectsOfType<FriendSkillViewerSlot>().Length == 3), "the friend skills did not show");
		FriendSkillViewerSlot[] slots = Object.FindObjectsOfType<FriendSkillViewerSlot>().OrderBy(s => s.name).ToArray();
		Assert.Equal(new[] { 2, 1, 3 }, slots.Select(s => s.Entry.m_FriendSkillID));
		Assert.Equal(new[] { true, false, false }, slots.Select(s => s.m_UISkillActived.activeSelf));
		// the team button is offered for the skills not met
		Assert.Equal(new[] { false, true, true }, slots.Select(s => s.m_GroupButton.gameObject.activeSelf));

		m_World.Click("FriendSkillBackBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BCContingentPage && Object.FindObjectsOfType<FriendSkillViewerSlot>().Length == 0), "the bounty team page did not come back");
	}
}

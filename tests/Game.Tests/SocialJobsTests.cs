using System;
using System.Linq;
using Game;
using Xunit;

// One logged-in player ("Hana") shared by the social jobs; each test brings its own other players through the stand-in.
public sealed class SocialWorld : IDisposable
{
	public readonly GameWorld World;

	public SocialWorld()
	{
		World = GameWorld.Start();
		World.LoginNewPlayer("Hana");
	}

	public GameServer.Player Me { get { return World.Server.PlayerNamed("Hana"); } }

	public void Dispose()
	{
		World.Dispose();
	}
}

public class SocialJobsTests : IClassFixture<SocialWorld>
{
	readonly SocialWorld m_S;
	readonly GameWorld m_World;

	public SocialJobsTests(SocialWorld s)
	{
		m_S = s;
		m_World = s.World;
	}

	static MessageHandler Handler { get { return GameApp.Instance.MsgHandler; } }
	static PlayerData Self { get { return GameApp.Instance.SelfData; } }

	T Await<T>(Action<MsgListener.Callback> send) where T : WebMsg
	{
		WebMsg got = null;
		send(m => got = m);
		Assert.True(m_World.RunUntil(() => got != null), "no reply");
		return (T)got;
	}

	void RefreshContacts()
	{
		WebMsg got = null;
		Handler.GetContactList(m => got = m);
		Assert.True(m_World.RunUntil(() => got != null));
	}

	// ---- job 71: friends ----

	[Fact]
	public void FriendRequestAcceptedMakesBothFriendsAndRemoveUndoesIt()
	{
		GameServer.Player ken = m_World.Server.AddPlayer("Ken71");
		// Ken asks Hana; her request list shows him
		ken.Friends.Clear();
		m_S.Me.Inviters.Add(ken.Id);
		RefreshContacts();
		string id = ken.Id.ToString();
		Assert.NotNull(Self.Inviters.Find(id));

		ReplyInvitationMsg reply = Await<ReplyInvitationMsg>(cb => { Handler.Listener.OnReplyInvitation = cb; Handler.ReplyInvitation(id, true); });
		Assert.Equal(ReplyResult.Success, reply.Result);
		Assert.Contains("contact/reply", m_World.Requests);
		Assert.NotNull(Self.Friends.Find(id));
		Assert.Null(Self.Inviters.Find(id));
		Assert.Contains(m_S.Me.Id, ken.Friends);

		RemoveFriendMsg removed = Await<RemoveFriendMsg>(cb => { Handler.Listener.OnRemoveFriend = cb; Handler.RemoveFriend(id); });
		Assert.True(removed.Success);
		Assert.Null(Self.Friends.Find(id));
		Assert.DoesNotContain(m_S.Me.Id, ken.Friends);
	}

	[Fact]
	public void SearchFindsAPlayerByNameAndInviteReachesHim()
	{
		GameServer.Player lee = m_World.Server.AddPlayer("Lee71");
		GetContactInfoMsg found = Await<GetContactInfoMsg>(cb => { Handler.Listener.OnSearchContactInfo = cb; Handler.SearchContactInfo("Lee71"); });
		Assert.True(found.IsFound);
		Assert.Equal(lee.Id.ToString(), found.ContactInfo.ID);
		Assert.Equal("Lee71", found.ContactInfo.Name);

		InviteFriendMsg invite = Await<InviteFriendMsg>(cb => { Handler.Listener.OnInviteFriend = cb; Handler.InviteFriend(found.ContactInfo.ID); });
		Assert.Equal(InviteResult.Success, invite.m_Result);
		Assert.Contains(m_S.Me.Id, lee.Inviters);

		GetContactInfoMsg none = Await<GetContactInfoMsg>(cb => { Handler.Listener.OnSearchContactInfo = cb; Handler.SearchContactInfo("Nobody71"); });
		Assert.False(none.IsFound);
	}

	[Fact]
	public void InvitingAFriendOrAFullInviteeIsRefused()
	{
		GameServer.Player mia = m_World.Server.AddPlayer("Mia71");
		mia.Friends.Add(m_S.Me.Id);
		m_S.Me.Friends.Add(mia.Id);
		InviteFriendMsg again = Await<InviteFriendMsg>(cb => { Handler.Listener.OnInviteFriend = cb; Handler.InviteFriend(mia.Id.ToString()); });
		Assert.Equal(InviteResult.IsFriend, again.m_Result);

		GameServer.Player full = m_World.Server.AddPlayer("Full71");
		for (int i = 0; i < 30; i++)
			full.Friends.Add(-1 - i);
		InviteFriendMsg refused = Await<InviteFriendMsg>(cb => { Handler.Listener.OnInviteFriend = cb; Handler.InviteFriend(full.Id.ToString()); });
		Assert.Equal(InviteResult.InviteeTooManyFriend, refused.m_Result);
		Assert.DoesNotContain(m_S.Me.Id, full.Inviters);

		m_S.Me.Friends.Remove(mia.Id);
	}

	[Fact]
	public void SuggestionsListOtherPlayersWhoAreNotFriends()
	{
		GameServer.Player ona = m_World.Server.AddPlayer("Ona71");
		GetSuggestHelperListMsg msg = Await<GetSuggestHelperListMsg>(cb => { Handler.Listener.OnGetSuggestHelperList = cb; Handler.GetSuggestHelperList(); });
		Assert.Contains(Self.SuggestHelpers, c => c.ID == ona.Id.ToString() && !c.IsFriend);
		Assert.DoesNotContain(Self.SuggestHelpers, c => c.ID == m_S.Me.Id.ToString());
	}

	[Fact]
	public void FriendGiftsAreSentOnceADayAndCollectedForFriendship()
	{
		GameServer.Player pia = m_World.Server.AddPlayer("Pia71");
		pia.Friends.Add(m_S.Me.Id);
		m_S.Me.Friends.Add(pia.Id);
		m_S.Me.GiftWaiting.Add(pia.Id);
		RefreshContacts();
		string id = pia.Id.ToString();
		Assert.Equal(ContactGiftState.Received, Self.Friends.Find(id).GiftState);

		int friendship = Self.FriendshipValue;
		bool? ok = null;
		MessageHandler.RecvGift(id, (r, m, c) => ok = r);
		Assert.True(m_World.RunUntil(() => ok != null));
		Assert.True(ok);
		Assert.Equal(friendship + 10, Self.FriendshipValue);
		Assert.Equal(1, Self.GetReceivedFriendGiftCount());

		// nothing waits any more: refused
		ok = null;
		MessageHandler.RecvGift(id, (r, m, c) => ok = r);
		Assert.True(m_World.RunUntil(() => ok != null));
		Assert.False(ok);

		RefreshContacts();
		Assert.Equal(ContactGiftState.Prohibited, Self.Friends.Find(id).GiftState);
		ok = null;
		MessageHandler.SendGift(id, (r, m, c) => ok = r);
		Assert.True(m_World.RunUntil(() => ok != null));
		Assert.True(ok);
		Assert.Contains(m_S.Me.Id, pia.GiftWaiting);
		// a second gift the same day is refused
		ok = null;
		MessageHandler.SendGift(id, (r, m, c) => ok = r);
		Assert.True(m_World.RunUntil(() => ok != null));
		Assert.False(ok);
	}

	// ---- job 72: mail ----

	[Fact]
	public void MailAttachmentIsClaimedOnceAndMailDeleted()
	{
		GameServer.Mail mail = m_World.Server.Post(m_S.Me, "Gift", "Silver for you", 3, 0, 500);
		Await<GetPersonalInboxMsg>(cb => Handler.GetPersonalInbox(m => cb(m)));
		Assert.True(Self.Inbox.ContainsKey(mail.Index));
		Assert.Equal("Gift", Self.Inbox[mail.Index].m_Title);
		Assert.False(Self.Inbox[mail.Index].IsReaded);

		long silver = Self.SilverCoin;
		GetAttachmentMsg got = Await<GetAttachmentMsg>(cb => { Handler.Listener.OnGetAttachment = cb; Handler.GetAttachment(mail.Index); });
		Assert.Equal(AttachmentResult.OK, got.m_Result);
		Assert.Equal(silver + 500, Self.SilverCoin);
		Assert.True(m_S.Me.Silver >= 500);
		Assert.True(Self.Inbox[mail.Index].IsReaded);

		GetAttachmentMsg twice = Await<GetAttachmentMsg>(cb => { Handler.Listener.OnGetAttachment = cb; Handler.GetAttachment(mail.Index); });
		Assert.Equal(AttachmentResult.OtherFault, twice.m_Result);
		Assert.Equal(silver + 500, Self.SilverCoin);

		DeleteMailMsg deleted = Await<DeleteMailMsg>(cb => { Handler.Listener.OnDeleteMail = cb; Handler.DeleteMail(mail.Index); });
		Assert.True(deleted.m_Result);
		Assert.False(Self.Inbox.ContainsKey(mail.Index));
		Assert.DoesNotContain(m_S.Me.Mails, m => m.Index == mail.Index);
	}

	[Fact]
	public void ReadingMarksTheMailAndClaimAllTakesEveryAttachment()
	{
		GameServer.Mail note = m_World.Server.Post(m_S.Me, "Note", "Hello");
		GameServer.Mail a = m_World.Server.Post(m_S.Me, "A", "gold", 4, 0, 7);
		GameServer.Mail b = m_World.Server.Post(m_S.Me, "B", "friendship", 2, 0, 30);
		Await<GetPersonalInboxMsg>(cb => Handler.GetPersonalInbox(m => cb(m)));

		Await<ReadMailMsg>(cb => { Handler.Listener.OnReadMail = cb; Handler.ReadMail(note.Index); });
		Assert.True(Self.Inbox[note.Index].IsReaded);

		long gold = Self.GoldCoin;
		int friendship = Self.FriendshipValue;
		bool done = false;
		Handler.Listener.OnGetAllAttachment = m => done = true;
		Handler.SendGetAllAttachment(a.Index + "," + b.Index);
		Assert.True(m_World.RunUntil(() => done));
		Assert.Equal(gold + 7, Self.GoldCoin);
		Assert.Equal(friendship + 30, Self.FriendshipValue);
		Assert.True(a.Got && b.Got);
	}

	// ---- job 73/74: guilds ----

	[Fact]
	public void GuildCreationTakesGoldAndRefusesATakenName()
	{
		GameServer.Player rex = m_World.Server.AddPlayer("Rex73");
		m_World.Server.AddGuild(rex, "Taken73");
		ContentGuildName taken = Await<ContentGuildName>(cb => { Handler.Listener.OnContentGuildName = cb; Handler.ContentGuildName("Taken73"); });
		Assert.True(taken._isContent);

		m_S.Me.Gold = 0;
		CreateGuild poor = Await<CreateGuild>(cb => { Handler.Listener.OnCreateNewGuild = cb; Handler.CreateNewGuild("Own73", "u", "m", "d"); });
		Assert.False(poor._result);

		m_S.Me.Gold = 1000;
		CreateGuild made = Await<CreateGuild>(cb => { Handler.Listener.OnCreateNewGuild = cb; Handler.CreateNewGuild("Own73", "u", "m", "d"); });
		Assert.True(made._result);
		Assert.NotNull(Self.GuildData);
		Assert.True(m_S.Me.Gold < 1000);
		Assert.Equal(m_S.Me.Gold, made._goldcoin);

		IsHaveGuild has = Await<IsHaveGuild>(cb => { Handler.Listener.OnIsHaveGuild = cb; Handler.IsHaveGuild(); });
		Assert.True(has._ishaveguild);

		// the master alone leaves and the guild closes
		LeaveGuild left = Await<LeaveGuild>(cb => { Handler.Listener.OnLeaveGuild = cb; Handler.LeaveGuild(); });
		Assert.True(left._result);
		m_S.Me.GuildLockTime = 0;
	}

	[Fact]
	public void PlayerFindsAGuildJoinsItAndLeavingLocksJoiningAgain()
	{
		GameServer.Player sam = m_World.Server.AddPlayer("Sam73");
		GameServer.Guild open = m_World.Server.AddGuild(sam, "Open73");
		m_S.Me.GuildLockTime = 0;

		GetProposeGuilds proposed = Await<GetProposeGuilds>(cb => { Handler.Listener.OnGetProposeGuilds = cb; Handler.GetProposeGuilds(); });
		Assert.True(proposed._result);
		Assert.Contains(proposed._jsString.list, g => (long)g.GetField("ID").n == open.Id);

		SearchGuild search = Await<SearchGuild>(cb => { Handler.Listener.OnSearchGuild = cb; Handler.SearchGuild("Open73"); });
		Assert.True(search._result);
		SearchGuild missing = Await<SearchGuild>(cb => { Handler.Listener.OnSearchGuild = cb; Handler.SearchGuild("None73"); });
		Assert.False(missing._result);

		ApplicationMember apply = Await<ApplicationMember>(cb => { Handler.Listener.OnApplicationMember = cb; Handler.ApplicationMember(open.Id); });
		Assert.True(apply._result);
		Assert.Contains(m_S.Me.Id, open.Members);

		LeaveGuild left = Await<LeaveGuild>(cb => { Handler.Listener.OnLeaveGuild = cb; Handler.LeaveGuild(); });
		Assert.True(left._result);
		Assert.True(Self.SelfGuildMember.LockerGuildActivityTime > DateTime.Now);

		ApplicationMember again = Await<ApplicationMember>(cb => { Handler.Listener.OnApplicationMember = cb; Handler.ApplicationMember(open.Id); });
		Assert.False(again._result);
		Assert.DoesNotContain(m_S.Me.Id, open.Members);
		m_S.Me.GuildLockTime = 0;
	}

	[Fact]
	public void MasterAcceptsAnApplicationAndCannotLeaveAGuildWithMembers()
	{
		m_S.Me.Gold = 1000;
		m_S.Me.GuildLockTime = 0;
		CreateGuild made = Await<CreateGuild>(cb => { Handler.Listener.OnCreateNewGuild = cb; Handler.CreateNewGuild("Mine74", "u", "m", "d"); });
		Assert.True(made._result);
		GameServer.Guild mine = m_World.Server.GuildNamed("Mine74");
		GameServer.Player tom = m_World.Server.AddPlayer("Tom74");
		mine.Applicants.Add(tom.Id);

		GetApplicationMember apps = Await<GetApplicationMember>(cb => { Handler.Listener.OnGetApplicationMember = cb; Handler.GetApplicationMember(); });
		Assert.True(apps._result);
		Assert.Single(apps._applicationmemberlist.list);
		Assert.Equal(tom.Id, (long)apps._applicationmemberlist.list[0].GetField("accountid").n);

		AgreeApplicationMember agreed = Await<AgreeApplicationMember>(cb => { Handler.Listener.OnAgreeApplicationMember = cb; Handler.AgreeApplicationMember(tom.Id, true); });
		Assert.True(agreed._result);
		Assert.Contains(tom.Id, mine.Members);
		Assert.Equal(mine.Id, tom.GuildId);

		LeaveGuild refused = Await<LeaveGuild>(cb => { Handler.Listener.OnLeaveGuild = cb; Handler.LeaveGuild(); });
		Assert.False(refused._result);
		Assert.Contains(m_S.Me.Id, mine.Members);

		DelMember removed = Await<DelMember>(cb => { Handler.Listener.OnDelMember = cb; Handler.DelMember(tom.Id); });
		Assert.True(removed._result);
		Assert.Equal(0, tom.GuildId);
		LeaveGuild left = Await<LeaveGuild>(cb => { Handler.Listener.OnLeaveGuild = cb; Handler.LeaveGuild(); });
		Assert.True(left._result);
		m_S.Me.GuildLockTime = 0;
	}

	// ---- job 75: guild donations ----

	[Fact]
	public void GuildDonationsTakeThePriceRaiseTheGuildAndStopAtTheDailyLimit()
	{
		m_S.Me.GuildLockTime = 0;
		m_World.Server.AddGuild(m_S.Me, "Gifts75");
		int silver = GameSettings.Instance.GuildSilverDonate(2), gold = GameSettings.Instance.GuildGoldDonate(2), rich = GameSettings.Instance.GuildRichDonate(2);
		m_S.Me.Silver = silver * 2 - 1;
		m_S.Me.Gold = gold + rich;
		int points = m_S.Me.GuildPoint;
		Func<int, bool> donate = type =>
			Await<GetGuildDonate>(cb => { Handler.Listener.OnGetGuildDonate = cb; Handler.GetGuildDonate(new[] { 0, silver, gold, rich }[type], 7501, type); })._result;

		Assert.True(donate(1));
		Assert.Equal(silver - 1, m_S.Me.Silver);
		Assert.False(donate(1));      // too little silver left
		Assert.Equal(silver - 1, m_S.Me.Silver);
		Assert.True(donate(2));
		Assert.True(donate(3));
		Assert.Equal(0, m_S.Me.Gold);
		m_S.Me.Gold = 1000;
		Assert.False(donate(2));      // the day's donations are used up
		Assert.Equal(1000, m_S.Me.Gold);
		Assert.Equal(points + GameSettings.Instance.GuildSilverDonate(1) + GameSettings.Instance.GuildGoldDonate(1) + GameSettings.Instance.GuildRichDonate(1), m_S.Me.GuildPoint);

		// the donate tab's list: the item's experience and the donations made today
		GetGuildDonateList list = Await<GetGuildDonateList>(cb => { Handler.Listener.OnGetGuildDonateList = cb; Handler.GetGuildDonateList(); });
		Assert.True(list._result);
		JSONObject j = new JSONObject(list.resultJson, true);
		int exp = GameSettings.Instance.GuildSilverDonate(0) + GameSettings.Instance.GuildGoldDonate(0) + GameSettings.Instance.GuildRichDonate(0);
		Assert.Equal(exp.ToString(), j.GetField("donatelist").ToDictionary()["7501"]);
		Assert.Equal(GameSettings.Instance.GuildDonateTimes.ToString(), j.GetField("donatetime").ToDictionary()["0"]);

		LeaveGuild left = Await<LeaveGuild>(cb => { Handler.Listener.OnLeaveGuild = cb; Handler.LeaveGuild(); });
		Assert.True(left._result);
		Assert.Null(m_World.Server.GuildNamed("Gifts75"));
		m_S.Me.GuildLockTime = 0;
	}

	// ---- job 77: Facebook invitations, not signed in ----

	[Fact]
	public void WithoutFacebookThereIsNoInviterAndNoInvitedFriend()
	{
		GetFBInviter list = Await<GetFBInviter>(cb => { Handler.Listener.OnGetFBInviter = cb; Handler.GetFBInviter(); });
		Assert.True(list._result);
		Assert.Empty(list._inviterList);
		Assert.Contains("player/getFBInviter", m_World.Requests);
	}
}

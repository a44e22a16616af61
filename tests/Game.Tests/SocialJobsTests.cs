using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// Two players made through the start, as two users on one device: "Ken" first, then the logged-in "Hana" whom the
// social jobs follow; a test that needs Ken to act logs in as him and back.
public sealed class SocialWorld : IDisposable
{
	public readonly GameWorld World;
	public readonly string KenGuest, HanaGuest;

	public SocialWorld()
	{
		World = GameWorld.Start();
		World.LoginNewPlayer("Ken");
		KenGuest = PlayerPrefs.GetString("Username_Guest");
		HanaGuest = NewAccount("Hana");
	}

	public GameServer.Player Me { get { return World.Server.PlayerNamed("Hana"); } }
	public GameServer.Player Ken { get { return World.Server.PlayerNamed("Ken"); } }

	void BackToStart()
	{
		GameApp.Instance.BackToLogin();
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "UpdatePage" && World.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "not back at the start");
	}

	// log out, and in as a new guest who makes a player of that name; the guest's name on this device
	public string NewAccount(string name)
	{
		BackToStart();
		PlayerPrefs.DeleteKey("Username_Guest");
		World.LoginNewPlayer(name);
		return PlayerPrefs.GetString("Username_Guest");
	}

	public void LogInAs(string guest)
	{
		BackToStart();
		PlayerPrefs.SetString("Username_Guest", guest);
		World.Type("sendmsg StartPagePanelContents OnBtnClicked");
		Assert.True(World.RunUntil(() => GameObject.Find("EnterBtn") != null, 20f), "the server choice did not show");
		World.Click("EnterBtn");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "the game did not show again");
	}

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

	// ---- as a user does it ----

	void Home()
	{
		if (!(m_World.TopPage is MainPage))
		{
			m_World.PageManager.PopPagesTo(0);
			m_World.PageManager.PushPage("MainPage");
		}
		Assert.True(m_World.RunUntil(() => GameObject.Find("OnGuildPage") != null), "the home screen did not show");
	}

	void OpenGuildPage()
	{
		Home();
		m_S.Me.GuildLockTime = 0;
		Self.SelfGuildMember.LockerGuildActivityTime = DateTime.MinValue;
		m_World.Click("OnGuildPage");
	}

	static IEnumerable<T> Rows<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}

	static bool Shows(string text)
	{
		return Rows<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text.Contains(text));
	}

	static string GuildLabel(string name)
	{
		GameObject label = GameObject.Find("GuildMainPanelContents/" + name);
		return label != null ? label.GetComponent<UILabel>().text : null;
	}

	void SetInput(string objectName, string text)
	{
		Assert.True(m_World.RunUntil(() => GameObject.Find(objectName) != null), objectName + " is not shown");
		m_World.RunFor(0.1f);
		GameObject.Find(objectName).GetComponent<UIInput>().value = text;
	}

	// a tab of the page's title bar, counted from 0
	void ClickTab(int index)
	{
		Assert.True(m_World.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > index));
		m_World.RunFor(0.1f);
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(index).gameObject.SendMessage("OnClick");
	}

	// the member tab's own row: leave, confirm, back home
	void LeaveOwnGuild()
	{
		ClickTab(1);
		m_World.Click("MemberQuitBtn");
		m_World.Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5061080))), "leaving was not confirmed");
		m_World.Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "not back home");
		Assert.Equal(0, m_S.Me.GuildId);
		m_S.Me.GuildLockTime = 0;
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

	// ---- job 73: guild search, found, join ----

	// the guild button with no guild: the recommended list; an unknown name is refused, a found guild is joined from its row
	[Fact]
	public void GuildIsSearchedAndJoinedFromItsRow()
	{
		GameServer.Guild open = m_World.Server.AddGuild(m_S.Ken, "Open73");
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => Rows<GuildItem>().Any(r => r.GuildName.text == "Open73")), "the recommended list did not show the guild");

		SetInput("GuildSearchInput", "None73");
		m_World.Click("GuildSearchBtn");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5061061))), "no refusal for an unknown name");
		m_World.Click("MsgOkButton");

		SetInput("GuildSearchInput", "Open73");
		m_World.Click("GuildSearchBtn");
		Assert.True(m_World.RunUntil(() => Rows<GuildItem>().Count() == 1 && Rows<GuildItem>().Single().GuildName.text == "Open73"), "the search did not show the guild");
		m_World.Click("GuildJoinBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Open73"), "the guild home did not show");
		Assert.Contains(m_S.Me.Id, open.Members);
		LeaveOwnGuild();
	}

	// founding: a name already taken is refused; a free one goes through the flag box and the check box and costs its gold
	[Fact]
	public void GuildIsFoundedWithAFreeNameAndAFlag()
	{
		GameServer.Player rex = m_World.Server.AddPlayer("Rex73");
		m_World.Server.AddGuild(rex, "Taken73");
		m_S.Me.Gold = 1000;
		Self.GoldCoin = 1000;
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => GameObject.Find("GuildSearchBtn") != null));
		ClickTab(1);
		SetInput("GuildNameInput", "Taken73");
		m_World.Click("GuildNameOkBtn");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5061059))), "no refusal for a taken name");
		m_World.Click("MsgOkButton");

		SetInput("GuildNameInput", "Own73");
		m_World.Click("GuildNameOkBtn");
		m_World.Click("FlagRBtn");
		m_World.Click("FlagOkBtn");
		m_World.Click("BuildOkBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Own73"), "the new guild's home did not show");
		GameServer.Guild own = m_World.Server.GuildNamed("Own73");
		Assert.Equal(m_S.Me.Id, own.Master);
		Assert.Equal(1000 - GameSettings.Instance.GenerateGuild, m_S.Me.Gold);
		Assert.Equal(m_S.Me.Gold, Self.GoldCoin);
		LeaveOwnGuild();
	}

// ---- job 74: the guild home: applications, joining rules, notice, jobs, members ----

	// the master's manager button: Ken's application is accepted, the joining rules and the notice are set; on the member
	// tab Ken is made vice president and then removed
	[Fact]
	public void MasterRunsTheGuildFromItsHome()
	{
		GameServer.Guild home = m_World.Server.AddGuild(m_S.Me, "Home74", 1);
		home.Applicants.Add(m_S.Ken.Id);
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Home74"), "the guild home did not show");
		Assert.True(m_World.RunUntil(() => GameObject.Find("GuildIcon/WantIn").GetComponent<UISprite>().enabled), "no mark for the application");

		m_World.Click("GuildIcon");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildManagerPage && Rows<GuildMemberApplicationItem>().Any()), "the applications did not show");
		Assert.Equal("Ken", Rows<GuildMemberApplicationItem>().Single().NameLabel.text);
		m_World.Click("ApplicantAcceptBtn");
		Assert.True(m_World.RunUntil(() => home.Members.Contains(m_S.Ken.Id)), "Ken did not join");
		Assert.Equal(home.Id, m_S.Ken.GuildId);

		ClickTab(2);
		SetInput("LimitLevelInput", "5");
		m_World.Click("CloseLimitBtn");
		ClickTab(3);
		SetInput("MsgInput", "Raid at nine");
		m_World.Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage), "the notice did not close the manager page");
		Assert.Equal("Raid at nine", home.PublicMessage);
		Assert.True(m_World.RunUntil(() => home.NewAddRestriction == 2), "the joining rules were not sent");
		Assert.Equal(5, home.LvRestriction);

		ClickTab(1);
		m_World.Click("MemberActBtn");
		m_World.Click("letViceBoss");
		Assert.True(m_World.RunUntil(() => m_S.Ken.GuildJob == 2), "Ken was not made vice president");
		Assert.True(m_World.RunUntil(() => GameObject.Find("GuildMainPanelContents").GetComponentsInChildren<GuildMemberItem>().Length == 2));
		m_World.Click("MemberActBtn");
		m_World.Click("removeMember");
		Assert.True(m_World.RunUntil(() => !home.Members.Contains(m_S.Ken.Id)), "Ken was not removed");
		Assert.Equal(0, m_S.Ken.GuildId);
		LeaveOwnGuild();
	}

		// ---- job 75: guild donations ----

	// the donate tab's altar: silver, then gold (confirmed), then rich gold; each takes its price and gives the guild its
	// experience and the player guild coin; the day's third donation closes the box and the altar's button
	[Fact]
	public void GuildDonationsTakeThePriceRaiseTheGuildAndStopAtTheDailyLimit()
	{
		GameServer.Guild gifts = m_World.Server.AddGuild(m_S.Me, "Gifts75");
		int silver = GameSettings.Instance.GuildSilverDonate(2), gold = GameSettings.Instance.GuildGoldDonate(2), rich = GameSettings.Instance.GuildRichDonate(2);
		m_S.Me.Silver = silver;
		m_S.Me.Gold = gold + rich;
		Self.SilverCoin = silver;
		Self.GoldCoin = gold + rich;
		int points = m_S.Me.GuildPoint;
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Gifts75"), "the guild home did not show");
		ClickTab(2);
		m_World.Click("DonateBtn");
		Func<GuildDonateExpItem.choiceType, GameObject> choice = t => Rows<GuildDonateExpItem>().Single(i => i.choiceItemType == t).btn;
		Assert.True(m_World.RunUntil(() => Rows<GuildDonateExpItem>().Count() == 3), "the choice box did not show");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice(GuildDonateExpItem.choiceType.GuildSilverDonate).SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_S.Me.Silver == 0), "the silver donation was not taken");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice(GuildDonateExpItem.choiceType.GuildGoldDonate).SendMessage("OnClick");
		m_World.Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_S.Me.Gold == rich), "the gold donation was not taken");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice(GuildDonateExpItem.choiceType.GuildRichDonate).SendMessage("OnClick");
		m_World.Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_S.Me.Gold == 0 && !Rows<GuildDonateExpItem>().Any()), "the third donation did not close the box");
		Assert.Null(GameObject.Find("DonateBtn"));
		int exp = GameSettings.Instance.GuildSilverDonate(0) + GameSettings.Instance.GuildGoldDonate(0) + GameSettings.Instance.GuildRichDonate(0);
		Assert.Equal(exp, gifts.DonateExp[10001]);
		Assert.Equal(points + GameSettings.Instance.GuildSilverDonate(1) + GameSettings.Instance.GuildGoldDonate(1) + GameSettings.Instance.GuildRichDonate(1), m_S.Me.GuildPoint);
		LeaveOwnGuild();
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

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
		// the requests still in flight answered first: one answered after the log-out ("no player") shows the session box
		World.RunFor(1f);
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

	static PlayerData Self { get { return GameApp.Instance.SelfData; } }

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

	// as the world's Click, once the button takes taps again (a tapped button's collider is off for a moment)
	void Click(string objectName)
	{
		m_World.RunUntil(() => GameObject.Find(objectName) != null && (GameObject.Find(objectName).GetComponent<BoxCollider>() == null || GameObject.Find(objectName).GetComponent<BoxCollider>().enabled), 5f);
		m_World.Click(objectName);
	}

	void OpenGuildPage()
	{
		Home();
		m_S.Me.GuildLockTime = 0;
		Self.SelfGuildMember.LockerGuildActivityTime = DateTime.MinValue;
		Click("OnGuildPage");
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
		StartupTests.SetInput(m_World, objectName, text);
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
		Click("MemberQuitBtn");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5061080))), "leaving was not confirmed");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "not back home");
		Assert.Equal(0, m_S.Me.GuildId);
		m_S.Me.GuildLockTime = 0;
	}

	// ---- job 71: friends ----

	void OpenFriendsPage()
	{
		Home();
		Click("OnFriendsPage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is FriendsPage && GameObject.Find("FriendSearchBtn") != null), "the friends page did not show");
	}

	// Hana finds Ken by his name (an unknown name is refused) and asks him; Ken accepts on his requests tab; Hana sends him a
	// gift; Ken takes it for friendship and removes Hana from his friends
	[Fact]
	public void FriendIsSearchedAskedAcceptedGiftedAndRemoved()
	{
		OpenFriendsPage();
		Click("FriendSearchBtn");
		SetInput("FriendSearchInput", "Nobody71");
		Click("FriendSearchGoBtn");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5000925))), "no refusal for an unknown name");
		Click("MsgOkButton");
		SetInput("FriendSearchInput", "Ken");
		Click("FriendSearchGoBtn");
		Assert.True(m_World.RunUntil(() => Rows<FriendsPageAddItem>().Any(r => r.titleName.text == "Ken")), "the search did not show Ken");
		Click("FriendAddBtn");
		Assert.True(m_World.RunUntil(() => m_S.Ken.Inviters.Contains(m_S.Me.Id)), "Ken was not asked");
		// a player whose friends are full asks Ken too: accepting him is refused, and his request goes all the same
		GameServer.Player full = m_World.Server.AddPlayer("Full71");
		full.Friends.AddRange(Enumerable.Range(900000, 30).Select(i => (long)i));
		m_S.Ken.Inviters.Add(full.Id);

		m_S.LogInAs(m_S.KenGuest);
		OpenFriendsPage();
		ClickTab(3);
		Assert.True(m_World.RunUntil(() => Rows<FriendsPageRequestItem>().Any(r => r.titleName.text == "Hana") && Rows<FriendsPageRequestItem>().Any(r => r.titleName.text == "Full71")), "Ken's requests did not show Hana and Full71");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		Rows<FriendsPageRequestItem>().Single(r => r.titleName.text == "Full71").AgreeBtn.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5000937))), "accepting Full71 was not refused");
		Assert.Null(Self.Inviters.Find(full.Id.ToString()));
		Click("MsgOkButton");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		Rows<FriendsPageRequestItem>().Single(r => r.titleName.text == "Hana").AgreeBtn.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_S.Ken.Friends.Contains(m_S.Me.Id) && m_S.Me.Friends.Contains(m_S.Ken.Id)), "the request was not accepted");
		Assert.True(m_World.RunUntil(() => !Rows<FriendsPageRequestItem>().Any()), "a request answered came back");

		m_S.LogInAs(m_S.HanaGuest);
		OpenFriendsPage();
		Assert.True(m_World.RunUntil(() => Rows<FriendsPageItem>().Any(r => r.titleName.text == "Ken")), "Hana's friends did not show Ken");
		Click("FriendGiftBtn");
		Assert.True(m_World.RunUntil(() => m_S.Ken.GiftWaiting.Contains(m_S.Me.Id)), "the gift was not sent");

		m_S.LogInAs(m_S.KenGuest);
		int friendship = m_S.Ken.Friendship;
		OpenFriendsPage();
		Assert.True(m_World.RunUntil(() => Rows<FriendsPageItem>().Any(r => r.titleName.text == "Hana")), "Ken's friends did not show Hana");
		Click("FriendGiftBtn");
		Assert.True(m_World.RunUntil(() => m_S.Ken.Friendship == friendship + 10 && Self.FriendshipValue == m_S.Ken.Friendship), "the gift was not taken");
		Click("FriendDeleteBtn");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => !m_S.Ken.Friends.Contains(m_S.Me.Id) && !Rows<FriendsPageItem>().Any()), "Hana was not removed");
		Assert.DoesNotContain(m_S.Ken.Id, m_S.Me.Friends);
		m_S.LogInAs(m_S.HanaGuest);
	}

	// six friends' gifts wait; Hana takes all, the day's limit of them; logged in again, the page shows her friendship and
	// the gifts taken, and refuses the sixth itself
	[Fact]
	public void FriendGiftsTakenTodayShowAfterLoggingInAgain()
	{
		int friendship = m_S.Me.Friendship, limit = CommonData.Instance.VipTable[Self.vipLevel].FriendGift;
		for (int i = 0; i <= limit; i++)
		{
			GameServer.Player giver = m_World.Server.AddPlayer("Giver71" + i);
			giver.Friends.Add(m_S.Me.Id);
			m_S.Me.Friends.Add(giver.Id);
			m_S.Me.GiftWaiting.Add(giver.Id);
		}
		m_S.LogInAs(m_S.HanaGuest);
		OpenFriendsPage();
		Click("FriendGetAllBtn");
		Assert.True(m_World.RunUntil(() => m_S.Me.GiftsReceived == limit), "the gifts were not taken");

		m_S.LogInAs(m_S.HanaGuest);
		OpenFriendsPage();
		Assert.Equal(friendship + limit * CommonData.Instance.GameSettings.FriendgiftCount, Self.FriendshipValue);
		Assert.EndsWith(limit + "/" + limit, GameObject.Find("GetNumber").GetComponent<UILabel>().text);
		Assert.True(m_World.RunUntil(() => Rows<FriendsPageItem>().Any(r => r.titleName.text == "Giver71" + limit)), "the sixth friend did not show");
		Rows<FriendsPageItem>().Single(r => r.titleName.text == "Giver71" + limit).GiftBtn.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => Shows(MainUIGeneral.FormatString(5000918))), "the sixth gift was not refused");
		Click("MsgOkButton");
		Assert.Equal(limit, m_S.Me.GiftsReceived);
	}

	// ---- job 72: mail ----

	// the mail button: a gift opened and taken (and so deleted), the other gifts taken together; on the letter tab a letter
	// with nothing attached opens with no take button and is marked read
	[Fact]
	public void MailGiftsAreTakenAndALetterRead()
	{
		GameServer.Mail silver = m_World.Server.Post(m_S.Me, "Silver", "Silver for you", 3, 0, 500, null, true);
		GameServer.Mail gold = m_World.Server.Post(m_S.Me, "Gold", "Gold for you", 4, 0, 7, null, true);
		GameServer.Mail friendship = m_World.Server.Post(m_S.Me, "Friends", "Friendship for you", 2, 0, 30, null, true);
		GameServer.Mail letter = m_World.Server.Post(m_S.Me, "Hello", "See you at the raid", 0, 0, 0, m_S.Ken);
		long silverCoins = m_S.Me.Silver, goldCoins = m_S.Me.Gold;
		int points = m_S.Me.Friendship;
		// the inbox the game fetched a moment ago stands for half a minute: the mail came before this login
		m_S.LogInAs(m_S.HanaGuest);
		Click("OnMailViewerPage");
		Assert.True(m_World.RunUntil(() => Rows<MailPresentSlot>().Count() == 3), "the gift tab did not show the gifts");

		Rows<MailPresentSlot>().Single(r => r.m_TitleLabel.text == "Silver").gameObject.SendMessage("OnClick");
		Click("MailGetItemBtn");
		Click("MailGotCheckBtn");
		Assert.True(m_World.RunUntil(() => m_S.Me.Silver == silverCoins + 500 && !m_S.Me.Mails.Contains(silver)), "the gift was not taken and deleted");
		Assert.True(m_World.RunUntil(() => Rows<MailPresentSlot>().Count() == 2), "the gift tab still shows the taken gift");

		Click("MailPresentGetAllBtn");
		Click("MailGotCheckBtn");
		Assert.True(m_World.RunUntil(() => m_S.Me.Gold == goldCoins + 7 && m_S.Me.Friendship == points + 30), "the other gifts were not taken");
		Assert.True(m_World.RunUntil(() => !m_S.Me.Mails.Contains(gold) && !m_S.Me.Mails.Contains(friendship) && !Rows<MailPresentSlot>().Any()), "the taken gifts were not deleted");
		Assert.Equal(m_S.Me.Gold, Self.GoldCoin);

		Click("MailLetterTab");
		Assert.True(m_World.RunUntil(() => Rows<MailLetterSlot>().Any(r => r.m_TitleLabel.text == "Hello")), "the letter tab did not show the letter");
		Rows<MailLetterSlot>().Single(r => r.m_TitleLabel.text == "Hello").gameObject.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => GameObject.Find("MailCloseBtn") != null), "the letter did not open");
		Assert.Null(GameObject.Find("MailGetItemBtn"));
		Assert.True(m_World.RunUntil(() => letter.ReadTime != 0), "the letter was not marked read");
		Click("MailCloseBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MailViewerPage), "the letter did not close");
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
		Click("GuildSearchBtn");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5061061))), "no refusal for an unknown name");
		Click("MsgOkButton");

		SetInput("GuildSearchInput", "Open73");
		Click("GuildSearchBtn");
		Assert.True(m_World.RunUntil(() => Rows<GuildItem>().Count() == 1 && Rows<GuildItem>().Single().GuildName.text == "Open73"), "the search did not show the guild");
		Click("GuildJoinBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Open73"), "the guild home did not show");
		Assert.Contains(m_S.Me.Id, open.Members);
		LeaveOwnGuild();
		m_World.Server.DropFromGuild(m_S.Ken);
	}

	// a guild whose managers check new members takes the application and says so; a closed one refuses it
	[Fact]
	public void JoiningAGuildFollowsItsJoiningRules()
	{
		GameServer.Guild checks = m_World.Server.AddGuild(m_S.Ken, "Checks73", 1);
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => Rows<GuildItem>().Any(r => r.GuildName.text == "Checks73")), "the recommended list did not show the guild");
		Click("GuildJoinBtn");
		Assert.True(m_World.RunUntil(() => Shows(MainUIGeneral.FormatString(5061071))), "the application was not confirmed");
		Assert.Contains(m_S.Me.Id, checks.Applicants);
		Assert.DoesNotContain(m_S.Me.Id, checks.Members);
		Click("MsgOkButton");

		checks.Applicants.Clear();
		checks.NewAddRestriction = 2;
		Click("GuildJoinBtn");
		Assert.True(m_World.RunUntil(() => Shows(MainUIGeneral.FormatString(5061070))), "the closed guild did not refuse");
		Assert.Empty(checks.Applicants);
		Click("MsgOkButton");
		m_World.Server.DropFromGuild(m_S.Ken);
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
		Click("GuildNameOkBtn");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5061059))), "no refusal for a taken name");
		Click("MsgOkButton");

		SetInput("GuildNameInput", "Own73");
		Click("GuildNameOkBtn");
		Click("FlagRBtn");
		Click("FlagOkBtn");
		Click("BuildOkBtn");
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

		Click("GuildIcon");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildManagerPage && Rows<GuildMemberApplicationItem>().Any()), "the applications did not show");
		Assert.Equal("Ken", Rows<GuildMemberApplicationItem>().Single().NameLabel.text);
		Click("ApplicantAcceptBtn");
		Assert.True(m_World.RunUntil(() => home.Members.Contains(m_S.Ken.Id)), "Ken did not join");
		Assert.Equal(home.Id, m_S.Ken.GuildId);

		ClickTab(2);
		SetInput("LimitLevelInput", "5");
		Click("CloseLimitBtn");
		ClickTab(3);
		SetInput("MsgInput", "Raid at nine");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage), "the notice did not close the manager page");
		Assert.Equal("Raid at nine", home.PublicMessage);
		Assert.True(m_World.RunUntil(() => home.NewAddRestriction == 2), "the joining rules were not sent");
		Assert.Equal(5, home.LvRestriction);

		ClickTab(1);
		Click("MemberActBtn");
		Click("letViceBoss");
		Assert.True(m_World.RunUntil(() => m_S.Ken.GuildJob == 2), "Ken was not made vice president");
		Assert.True(m_World.RunUntil(() => GameObject.Find("GuildMainPanelContents").GetComponentsInChildren<GuildMemberItem>().Length == 2));
		Click("MemberActBtn");
		Click("removeMember");
		Assert.True(m_World.RunUntil(() => !home.Members.Contains(m_S.Ken.Id)), "Ken was not removed");
		Assert.Equal(0, m_S.Ken.GuildId);
		// adding a member by account (no page offers it) names the account
		GameApp.Instance.MsgHandler.AddMember(m_S.Ken.AccountId);
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("guild/addmember")), "the member was not asked for");
		lock (m_World.Server.Received)
			Assert.Equal(m_S.Ken.AccountId.ToString(), m_World.Server.Received.Last(r => r.Key == "guild/addmember").Value["target"].ToString());

		// the guild's help, the members' notice (the pencil), then the flag tab of the manager page
		ClickTab(0);
		Click("InfoIcon");
		Assert.True(m_World.RunUntil(() => Rows<PageQAInfo>().Any()), "the guild's help did not show");
		Click("QAInfoBackBtn");
		Assert.True(m_World.RunUntil(() => !Rows<PageQAInfo>().Any()), "the guild's help did not close");
		Click("EditIcon");
		SetInput("MsgInput", "Members only");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => home.PrivateMessage == "Members only"), "the members' notice was not sent");
		Click("GuildIcon");
		ClickTab(1);
		Click("FlagRBtn");
		Click("FlagOkBtn");
		Assert.True(m_World.RunUntil(() => home.FlagMid != "" && m_World.TopPage is GuildMainPage), "the new flag was not sent");
		LeaveOwnGuild();
	}

	// a vice president's manager page has two tabs, the applications and the notice
	[Fact]
	public void VicePresidentSetsTheNoticeFromTheShorterManagerPage()
	{
		GameServer.Guild guild = m_World.Server.AddGuild(m_S.Ken, "Vice74");
		m_World.Server.JoinGuild(guild, m_S.Me);
		m_S.Me.GuildJob = 2;
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Vice74"), "the guild home did not show");
		Click("GuildIcon");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildManagerPage && GameObject.Find("AllBtns") != null), "the manager page did not show");
		Assert.Equal(2, GameObject.Find("AllBtns").transform.childCount);
		ClickTab(1);
		SetInput("MsgInput", "Vice notice");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => guild.PublicMessage == "Vice notice" && m_World.TopPage is GuildMainPage), "the vice president's notice was not sent");
		// the manager page's back button sends the joining rules as they stand
		int sent = m_World.Requests.Count(r => r == "guild/setnewaddrestriction");
		Click("GuildIcon");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildManagerPage && GameObject.Find("AllBtns") != null), "the manager page did not show again");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && m_World.Requests.Count(r => r == "guild/setnewaddrestriction") > sent), "the manager page's back button did not go back");
		Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "not back home");
		m_World.Server.DropFromGuild(m_S.Me);
		m_World.Server.DropFromGuild(m_S.Ken);
	}

	// a member may take over the guild of a master away three days or more: before that the member's actions on the
	// master offer nothing of the kind
	[Fact]
	public void MemberTakesOverTheGuildOfAMasterLongAway()
	{
		GameServer.Guild guild = m_World.Server.AddGuild(m_S.Me, "Away74");
		m_World.Server.JoinGuild(guild, m_S.Ken);
		m_S.LogInAs(m_S.KenGuest);
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Away74"), "Ken's guild home did not show");
		ClickTab(1);
		// the master's leader card opens its details, with what it wears
		UIButtonMessageEx card = null;
		Assert.True(m_World.RunUntil(() => (card = Rows<GuildMemberItem>().Where(r => r.AccountID == m_S.Me.Id).Select(r => r.GetComponentInChildren<UIButtonMessageEx>()).FirstOrDefault()) != null
			&& card.functionName == "OnCardBtnClick"), "the master's card did not show");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		card.gameObject.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is UICardInfoPage && GameObject.Find("CardInfoPageGeneral_1(Clone)") != null), "the master's card did not open");
		Assert.Contains("contact/getsurpassequipment", m_World.Requests);
		Click("CardInfoPageGeneral_1(Clone)/BackBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GameObject.Find("AllBtns") != null), "the guild home did not come back");
		ClickTab(1);
		Click("MemberActBtn");
		Assert.True(m_World.RunUntil(() => Rows<GuildMessageContent>().Any()), "the member's actions did not show");
		Assert.False(Rows<GuildMessageContent>().Single().removeBoss.activeSelf);
		Click("MsgCancelButton");
		Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "Ken did not go back home");

		m_S.Me.LoginTime -= 4 * 86400;
		OpenGuildPage();
		ClickTab(1);
		Click("MemberActBtn");
		Click("removeBoss");
		Assert.True(m_World.RunUntil(() => guild.Master == m_S.Ken.Id), "Ken did not take the guild over");
		Assert.Equal(1, m_S.Ken.GuildJob);
		Assert.Equal(3, m_S.Me.GuildJob);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && ((GuildMainPage)m_World.TopPage).Master == m_S.Ken.Id), "the guild home did not take Ken as master");
		Click("LeftBtn");
		m_World.Server.DropFromGuild(m_S.Me);
		m_World.Server.DropFromGuild(m_S.Ken);
		m_S.LogInAs(m_S.HanaGuest);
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
		Click("DonateBtn");
		Func<GuildDonateExpItem.choiceType, GameObject> choice = t => Rows<GuildDonateExpItem>().Single(i => i.choiceItemType == t).btn;
		Assert.True(m_World.RunUntil(() => Rows<GuildDonateExpItem>().Count() == 3), "the choice box did not show");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice(GuildDonateExpItem.choiceType.GuildSilverDonate).SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_S.Me.Silver == 0), "the silver donation was not taken");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice(GuildDonateExpItem.choiceType.GuildGoldDonate).SendMessage("OnClick");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_S.Me.Gold == rich), "the gold donation was not taken");
		m_World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice(GuildDonateExpItem.choiceType.GuildRichDonate).SendMessage("OnClick");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => m_S.Me.Gold == 0 && !Rows<GuildDonateExpItem>().Any()), "the third donation did not close the box");
		Assert.Null(GameObject.Find("DonateBtn"));
		int exp = GameSettings.Instance.GuildSilverDonate(0) + GameSettings.Instance.GuildGoldDonate(0) + GameSettings.Instance.GuildRichDonate(0);
		Assert.Equal(exp, gifts.DonateExp[10001]);
		Assert.Equal(points + GameSettings.Instance.GuildSilverDonate(1) + GameSettings.Instance.GuildGoldDonate(1) + GameSettings.Instance.GuildRichDonate(1), m_S.Me.GuildPoint);
		LeaveOwnGuild();
	}

	// ---- job 76: guild reward distribution ----

	// the reward tab lists the gifts the guild's open raid gives: Ken, a member, asks for one; the master sees who asked
	// and gives it to him (he gets the card)
	[Fact]
	public void GuildGiftIsAskedForAndGiven()
	{
		const int RaidGroup = 7001, Gift = 200101;
		GameServer.Guild guild = m_World.Server.AddGuild(m_S.Me, "Gifts76");
		m_World.Server.JoinGuild(guild, m_S.Ken);
		m_World.Server.RaidOf(guild.Id).Open[RaidGroup] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		m_World.Server.AddGuildGift(guild, Gift, 1);
		int kenCards = m_S.Ken.Cards.Count;

		m_S.LogInAs(m_S.KenGuest);
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Gifts76"), "Ken's guild home did not show");
		ClickTab(4);
		Click("GuildRewardApplyBtn");
		Assert.True(m_World.RunUntil(() => guild.GiftApplications.ContainsKey(m_S.Ken.Id)), "Ken's request was not sent");
		Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "Ken did not go back home");

		m_S.LogInAs(m_S.HanaGuest);
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Gifts76"), "the guild home did not show");
		ClickTab(4);
		Click("GuildRewardInfoBtn");
		Assert.True(m_World.RunUntil(() => Rows<GuildRewardDistributionItem>().Any()), "the members who asked did not show");
		Click("GuildRewardGiveBtn");
		Assert.True(m_World.RunUntil(() => m_S.Ken.Cards.Count == kenCards + 1), "the gift was not given");
		Assert.Equal(Gift, (int)m_S.Ken.Cards.Last()[2]);
		Assert.Equal(0, guild.Gifts[Gift]);
		Assert.False(guild.GiftApplications.ContainsKey(m_S.Ken.Id));
		Click("MsgCancelButton");
		Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "not back home");
		m_World.Server.DropFromGuild(m_S.Ken);
		m_World.Server.DropFromGuild(m_S.Me);
	}

	// the raid map's reward button lists the gifts of the raid's open levels: the master asks for one, takes the request
	// back, asks again and gives it from the list of who asked
	[Fact]
	public void RaidMapRewardPageAsksForAGiftAndGivesIt()
	{
		const int RaidGroup = 7001, Gift = 200101;
		GameServer.Guild guild = m_World.Server.AddGuild(m_S.Me, "Raid76");
		GameServer.GuildRaid raid = m_World.Server.RaidOf(guild.Id);
		raid.Open[RaidGroup] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		raid.Levels[RaidGroup * 100 + 1] = new GameServer.GuildRaidLevel { LevelId = RaidGroup * 100 + 1, GroupId = RaidGroup };
		m_World.Server.AddGuildGift(guild, Gift, 1);
		int cards = m_S.Me.Cards.Count;
		OpenGuildPage();
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildMainPage && GuildLabel("GuildName") == "Raid76"), "the guild home did not show");
		ClickTab(3);
		Click("ChallengeBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BattleRoundPage && GameObject.Find("GuildRewardButton") != null), "the raid map did not show");
		Click("GuildRewardButton");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is GuildRewardPage && Rows<GuildRewardSlot>().Count() == 1), "the raid's gifts did not show");
		Assert.Equal(Gift, Rows<GuildRewardSlot>().Single().ItemID);

		Click("GuildRewardAskBtn");
		Assert.True(m_World.RunUntil(() => guild.GiftApplications.ContainsKey(m_S.Me.Id) && GameObject.Find("GuildRewardTakeBackBtn") != null), "the request was not sent");
		Click("GuildRewardTakeBackBtn");
		Click("MsgOkButton");
		Assert.True(m_World.RunUntil(() => !guild.GiftApplications.ContainsKey(m_S.Me.Id) && GameObject.Find("GuildRewardAskBtn") != null), "the request was not taken back");
		Click("GuildRewardAskBtn");
		Assert.True(m_World.RunUntil(() => guild.GiftApplications.ContainsKey(m_S.Me.Id) && GameObject.Find("GuildRewardDetailBtn") != null), "the request was not sent again");
		Click("GuildRewardDetailBtn");
		Assert.True(m_World.RunUntil(() => Rows<GuildRewardDistributionItem>().Any()), "who asked did not show");
		// the gift's card in that box shows the card's details
		List<UIMessageBox> boxes = Rows<UIMessageBox>().ToList();
		Click("RewardDistri/CardPos/CardButton(Clone)");
		UIMessageBox detail = null;
		Assert.True(m_World.RunUntil(() => (detail = Rows<UIMessageBox>().FirstOrDefault(b => !boxes.Contains(b))) != null), "the gift's card did not show");
		detail.cancelButton.SendMessage("OnClick");
		Click("GuildRewardGiveBtn");
		Assert.True(m_World.RunUntil(() => m_S.Me.Cards.Count == cards + 1), "the gift was not given");
		Assert.Equal(0, guild.Gifts[Gift]);
		Click("GuildRewardBackBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BattleRoundPage), "the reward page did not close");
		Home();
		m_World.Server.DropFromGuild(m_S.Me);
	}

	// ---- job 77: Facebook invitations, not signed in ----

	// the reward centre's invitation tab: with no Facebook sign-in the buttons say so; the rewards and the (empty) invited
	// friends show; the inviter button offers the sign-in, which the stand-in refuses, so no inviter is asked for
	[Fact]
	public void FacebookInvitationsShowTheirRewardsAndAskForTheSignIn()
	{
		Home();
		Click("OnRewardComplexPage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RewardComplexPage || GameObject.Find("AllBtns") != null), "the reward centre did not show");
		ClickTab(4);
		Assert.True(m_World.RunUntil(() => GameObject.Find("FBInviterBtn") != null), "the invitation tab did not show");
		m_World.RunFor(0.2f);
		Assert.Equal(CommonData.Instance.TranslatedString(5069012), GameObject.Find("FBInviterBtn/Label").GetComponent<UILabel>().text);

		Click("FBInviteRewardBtn");
		Assert.True(m_World.RunUntil(() => Rows<FBInviteRewardItem>().Count() == CommonData.Instance.FriendInviteTable.Data.Count), "the rewards did not show");
		Assert.Equal("20", Rows<FBInviteRewardItem>().First().ItemCount[0].text);
		Click("DragMsgCloseBtn");

		Click("FBFriendStateBtn");
		Assert.True(m_World.RunUntil(() => Rows<FBFriendStateBox>().Any(b => b.Info.text == CommonData.Instance.TranslatedString(5069105))), "the invited friends did not show");
		Assert.Contains("player/getFBInviteFriendState", m_World.Requests);
		Click("FBFriendStateCloseBtn");

		Click("FBInviterBtn");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5069007))), "the sign-in was not offered");
		Click("MsgOkButton");
		m_World.RunFor(0.5f);
		Assert.False(CDaemon<FacebookMediator>.Instance.IsFBLogin);
		Assert.DoesNotContain("player/getFBInviter", m_World.Requests);

		// the user's own picture and name, asked for without the sign-in: the request fails, and the listener is told
		bool told = false;
		CDaemon<FacebookMediator>.Instance.UserIcon = null;
		CDaemon<FacebookMediator>.Instance.OnGetUserInfo = () => told = true;
		CDaemon<FacebookMediator>.Instance.GetUserInfo();
		Assert.True(m_World.RunUntil(() => told), "the user's info was not answered");
		CDaemon<FacebookMediator>.Instance.OnGetUserInfo = null;
	}
	// ---- job 78: share for rewards ----

	// the team page's snapshot: the picture is taken and its share button asks for the Facebook sign-in, which the
	// stand-in refuses, so nothing is shared or told to the server; the back button puts the picture away
	[Fact]
	public void SnapshotAsksForTheSignInAndSharesNothingWithout()
	{
		Home();
		Click("OnContingentPage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ContingentPage && GameObject.Find("OnTest") != null), "the team page did not show");
		m_World.RunFor(0.2f);
		Click("OnTest");
		Assert.True(m_World.RunUntil(() => GameObject.Find("OnTest/EnterBtn/Label").GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5069502)
			&& GameObject.Find("PhotoTexture").GetComponent<UITexture>().mainTexture != null), "the snapshot was not taken");
		m_World.RunUntil(() => !Self.IsClickBtn, 3f);
		GameObject.Find("OnTest/EnterBtn").SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5069007))), "the sign-in was not offered");
		Click("MsgOkButton");
		m_World.RunFor(0.5f);
		Assert.False(CDaemon<FacebookMediator>.Instance.IsFBLogin);
		Assert.DoesNotContain("player/sharePIC", m_World.Requests);
		m_World.RunUntil(() => !Self.IsClickBtn, 3f);
		GameObject.Find("OnTest/BackBtn").SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => GameObject.Find("PhotoTexture").transform.localScale == Vector3.zero), "the picture was not put away");
		Click("LeftBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage), "not back home");
	}

	// the reward centre's share tab lists the share quests' rewards (none is open without a share done)
	[Fact]
	public void ShareTabListsTheShareRewards()
	{
		Home();
		Click("OnRewardComplexPage");
		ClickTab(3);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ShareToFBRewardPage && GameObject.Find("ShareToFBRewardPageContents(Clone)") != null), "the share tab did not show");
		m_World.RunFor(0.5f);
		Assert.Equal(CommonData.Instance.QuestTable.availableShareToFBRewards.Count, Rows<RewardItemSimple>().Count());
	}
}

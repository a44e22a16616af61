using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// Jobs of the home screen (hub, top-bar purchases, free stamina, chat, marquee) and the settings page.
public class HomeJobsTests : IClassFixture<HomeJobsTests.World>
{
	public sealed class World : IDisposable
	{
		public readonly GameWorld Game;
		public World()
		{
			Game = GameWorld.Start();
			Game.LoginNewPlayer("Homer");
		}
		public void Dispose() { Game.Dispose(); }
	}

	readonly GameWorld w;
	public HomeJobsTests(World world) { w = world.Game; }

	GameServer.Player Me { get { return w.Server.FindPlayerNamed("Homer"); } }

	// the click lock the home buttons take is released by Main after a short while
	void WaitForClickLock()
	{
		Assert.True(w.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 5f), "the click lock stayed on");
	}

	int Count(string route) { return w.Requests.Count(r => r == route); }

	// the home chat button, once it takes taps again (a tap turns it off for 0.3 s)
	void OpenChat()
	{
		Assert.True(w.RunUntil(() => GameObject.Find("ChatButton") != null && GameObject.Find("ChatButton").GetComponent<BoxCollider>().enabled), "the chat button is off");
		w.Click("ChatButton");
	}

	// job 15: the hub, once shown, asks for the chat's serial number and then the lines after it
	[Fact]
	public void HubAsksForTheChatOnShow()
	{
		Assert.True(w.RunUntil(() => w.Requests.Contains("chat/getDialog")), "no chat/getDialog");
		Assert.True(w.Requests.IndexOf("chat/getSid") < w.Requests.IndexOf("chat/getDialog"));
		Assert.NotNull(PlayerData.Instance.ChatBox);
	}

	// job 15: the home buttons open their pages (the shield button in the row Strengthen folds out), and back
	// returns home
	[Fact]
	public void HomeButtonsOpenTheirPages()
	{
		foreach (var button in new[] { new { Name = "OnFightingPage", Page = typeof(FightingPage) }, new { Name = "OnShieldPage", Page = typeof(ShieldPage) },
			new { Name = "OnSystemPageNew", Page = typeof(SystemPageNew) }, new { Name = "ChatButton", Page = typeof(ChatPage) } })
		{
			if (button.Name == "OnShieldPage")
				w.Click("OnStrengthen");
			if (button.Name == "ChatButton")
				OpenChat();
			else
				w.Click(button.Name);
			Assert.True(w.RunUntil(() => w.TopPage != null && w.TopPage.GetType() == button.Page), button.Name + " did not open its page");
			// the chat window's own close button
			if (button.Page == typeof(ChatPage))
				w.Click("ChatPageContents/ChatButton");
			else
				BackHome();
			Assert.True(w.RunUntil(() => w.TopPage is MainPage), "not back home from " + button.Name);
		}
	}

	// job 10: a day passed (DayPassPage.debug, as at midnight) has a home page push the day-pass page; its OK
	// refetches the account data, one request after another, and the closing box returns home
	[Fact]
	public void DayPassRefetchesAndReturnsHome()
	{
		DayPassPage.debug = true;
		w.Click("OnFightingPage");
		Assert.True(w.RunUntil(() => w.TopPage is DayPassPage), "no day-pass page");
		int before = Count("player/getOpenVersion");
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => Count("player/getOpenVersion") > before && GameObject.Find("MsgOkButton") != null), "the requests did not run through");
		DayPassPage.debug = false;
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "not back home");
	}

	// job 16: stamina for gold from the top bar: the price of the day's first buy is taken, the stamina added
	[Fact]
	public void BuyStaminaWithGold()
	{
		Me.Gold = 500;
		PlayerData.Instance.GoldCoin = 500;
		int stamina = PlayerData.Instance.Stamina;
		int before = Count("store/purchase");
		w.Click("GoodsBuy");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no offer shown");
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => Count("store/purchase") > before && PlayerData.Instance.GoldCoin == 450), "the purchase was not applied");
		Assert.Equal(450, Me.Gold);
		Assert.Equal(stamina + 60, PlayerData.Instance.Stamina);
		Assert.Equal(1, PlayerData.Instance.dailyPurchaseCount[1002]);

		// the VIP level allows one a day: the second is refused before any request
		w.Click("GoodsBuy");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no offer shown");
		w.Click("MsgOkButton");
		w.RunFor(1f);
		Assert.Equal(before + 1, Count("store/purchase"));
		Assert.Equal(450, PlayerData.Instance.GoldCoin);
	}

	// job 16: without the gold for the price nothing is sent
	[Fact]
	public void BuyStaminaWithoutGoldIsRefused()
	{
		PlayerData.Instance.GoldCoin = 0;
		int before = Count("store/purchase");
		w.Click("GoodsBuy");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no offer shown");
		w.Click("MsgOkButton");
		w.RunFor(1f);
		Assert.Equal(before, Count("store/purchase"));
	}

	// job 16: silver for gold from the top bar: "+" counts the buys the gold allows, OK pays for them and the
	// silver and a line a buy come back; past the gold "+" says so
	[Fact]
	public void BuySilverWithGold()
	{
		Me.Gold = 20;
		PlayerData.Instance.GoldCoin = 20;
		long silver = PlayerData.Instance.SilverCoin;
		int before = Count("store/purchase");
		w.Click("MoneyBuy");
		w.Click("PlusBtn");
		Assert.Equal("1", GameObject.Find("Count").GetComponent<UILabel>().text);
		w.Click("PlusBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no notice of too little gold");
		Assert.Equal("1", GameObject.Find("Count").GetComponent<UILabel>().text);
		w.Click("MsgCancelButton");
		w.Click("SilverOkBtn");
		Assert.True(w.RunUntil(() => Count("store/purchase") > before && PlayerData.Instance.SilverCoin > silver), "the silver did not come");
		Assert.Equal(10, Me.Gold);
		Assert.Equal(Me.Silver, PlayerData.Instance.SilverCoin);
		Assert.Equal(silver + 10000, Me.Silver);
		Assert.True(w.RunUntil(() => GameObject.Find("message_1") != null), "no line for the buy");
		w.Click("SilverCancelBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("SilverOkBtn") == null), "the window stayed");
	}

	// job 17: a drink of free stamina: one drink less in stock, the stamina added
	[Fact]
	public void TakeFreeStamina()
	{
		int stamina = PlayerData.Instance.Stamina;
		WaitForClickLock();
		w.Click("MilkItem");
		Assert.True(w.RunUntil(() => GameObject.Find("MilkGetBtn") != null), "the milk window did not show");
		WaitForClickLock();
		w.Click("MilkGetBtn");
		Assert.True(w.RunUntil(() => w.Requests.Contains("player/get_milk") && PlayerData.Instance.Stamina == stamina + 30), "no stamina taken");
		Assert.Equal(1, PlayerData.Instance.GetAttrValue(PlayerData.PlayerAttr.Kind.Milk, 10));
		Assert.Equal(1, Me.MilkStock);

		// none in stock, the next one due 4000 s ago (one each NewMilkTime, 3 hours): the window and the server count one
		WaitForClickLock();
		w.Click("MilkBackBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MilkGetBtn") == null), "the milk window stayed");
		Me.MilkStock = 0;
		Me.MilkDeadline = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 4000;
		PlayerData.Instance.SetAttrValue(PlayerData.PlayerAttr.Kind.Milk, 10, 0);
		PlayerData.Instance.setMilk.SetDeadline(10, DateTimeOffset.UtcNow.AddSeconds(-4000));
		// the home button, shown again, counts the same one drink
		WaitForClickLock();
		w.Click("OnFightingPage");
		Assert.True(w.RunUntil(() => w.TopPage is FightingPage), "the fighting page did not open");
		BackHome();
		Assert.True(w.RunUntil(() => GameObject.Find("MilkItem") != null && GameObject.Find("MilkItem").GetComponent<MilkItem>().icon_1.color.r == 1f), "the home button shows no drink");
		Assert.True(GameObject.Find("MilkItem").GetComponent<MilkItem>().icon_2.color.r < 1f, "the home button does not show one drink");
		WaitForClickLock();
		w.Click("MilkItem");
		Assert.True(w.RunUntil(() => GameObject.Find("MilkGetBtn") != null), "the milk window did not show again");
		Assert.True(GameObject.Find("Milk1").GetComponent<UISprite>().color.r == 1f && GameObject.Find("Milk2").GetComponent<UISprite>().color.r < 1f, "not one drink shown");
		WaitForClickLock();
		w.Click("MilkGetBtn");
		Assert.True(w.RunUntil(() => PlayerData.Instance.Stamina == stamina + 60), "no second drink");
		Assert.Equal(0, Me.MilkStock);
	}

	// job 18: a world chat line goes to the server and comes back in the page's text; an empty line is not sent,
	// nor a second line within the wait; the window's close button returns home
	[Fact]
	public void SendWorldChat()
	{
		OpenChat();
		// the list shows once the window's opening tween has ended
		Assert.True(w.RunUntil(() => GameObject.Find("SendButton") != null && GameObject.Find("ChatContent") != null), "the chat page did not show");
		int sent = Count("chat/addDialog");
		GameObject.Find("ChatInput").GetComponentInChildren<UIInput>().value = "  ";
		w.Click("SendButton");
		w.RunFor(0.5f);
		Assert.Equal(sent, Count("chat/addDialog"));

		GameObject.Find("ChatInput").GetComponentInChildren<UIInput>().value = "hello all";
		w.Click("SendButton");
		UILabel text = GameObject.Find("ChatContent").GetComponentInChildren<UILabel>();
		Assert.True(w.RunUntil(() => text.text.Contains("hello all")), "the line did not show");
		Assert.Equal(sent + 1, Count("chat/addDialog"));

		GameObject.Find("ChatInput").GetComponentInChildren<UIInput>().value = "again";
		w.Click("SendButton");
		w.RunFor(0.5f);
		Assert.Equal(sent + 1, Count("chat/addDialog"));
		w.Click("ChatPageContents/ChatButton");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the chat did not close");
	}

	// job 18: the guild channel of a player in no guild says so, and nothing can be sent there
	[Fact]
	public void GuildChannelWithoutAGuild()
	{
		OpenChat();
		Assert.True(w.RunUntil(() => w.TopPage is ChatPage && GameObject.Find("ChatPageContents/Ani_Top/AllBtns") != null), "the chat page did not show: " + w.TopPage);
		EngineLoop.RunFrames(2);
		w.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		// the second tab of the title bar: guild
		GameObject.Find("ChatPageContents/Ani_Top/AllBtns").transform.GetChild(1).gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => GameObject.Find("SendButton") == null), "the send button stayed");
		Assert.Equal("You are in no guild.", GameObject.Find("ChatPageContents/Windows/Msg").GetComponent<UILabel>().text);
		w.Click("ChatPageContents/ChatButton");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the chat did not close");
	}

	// job 18: tapping another player's name in the chat opens the name pop-up; its friend button invites them
	[Fact]
	public void ChatNameInvitesAFriend()
	{
		GameServer.Player zed = w.Server.AddPlayer("Zed");
		w.Server.Say(zed, 0, "anyone there?");
		OpenChat();
		Assert.True(w.RunUntil(() => GameObject.Find("ChatContent") != null), "the chat page did not show");
		UILabel text = GameObject.Find("ChatContent").GetComponentInChildren<UILabel>();
		// the page's lines come with the chat's next poll
		Assert.True(w.RunUntil(() => text.text.Contains("anyone there?"), 30f), "the line did not come");
		// where the name is: a point of the text whose link is Zed's
		Vector3[] corners = text.localCorners;
		Vector3? at = null;
		for (float y = corners[1].y - 1; at == null && y > corners[0].y; y -= 3)
			for (float x = corners[0].x + 1; at == null && x < corners[2].x; x += 3)
			{
				Vector3 p = text.transform.TransformPoint(new Vector3(x, y, 0));
				string url = text.GetUrlAtPosition(p);
				if (url != null && url.StartsWith(zed.Id + ":"))
					at = p;
			}
		Assert.NotNull(at);
		UICamera.lastWorldPosition = at.Value;
		w.Click("ChatContent");
		Assert.True(w.RunUntil(() => GameObject.Find("PopList") != null), "no pop-up");
		Assert.Equal("Zed", GameObject.Find("PopList/Name").GetComponent<UILabel>().text);
		w.Click("PopList/Friend");
		Assert.True(w.RunUntil(() => zed.Inviters.Contains(Me.Id)), "no invitation");
		Assert.True(w.RunUntil(() => GameObject.Find("PopList") == null), "the pop-up stayed");
		w.Click("ChatPageContents/ChatButton");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the chat did not close");
	}

	// job 88: the typed "timescale" command scales the game's time until "ts 1"; an unknown command is not run
	[Fact]
	public void TypedTimeScaleCommand()
	{
		Assert.True(w.Type("ts 0.5"));
		try
		{
			Assert.True(w.RunUntil(() => Time.timeScale == 0.5f, 2f), "the time scale stayed");
			Assert.Equal(0.5f, CommandLine.globalTimeScale);
		}
		finally
		{
			w.Type("ts 1");
			w.RunUntil(() => CommandLine.globalTimeScale == 1f && Time.timeScale == 1f, 2f);
		}
		Assert.Equal(1f, Time.timeScale);
		Assert.False(w.Type("nosuchcommand"));
	}

	// the app going to the background logs the leave, and the server counts the time online up to it; coming back
	// logs the resume
	[Fact]
	public void LeavingAndResumingTheAppAreLogged()
	{
		long online = Me.OnlineTotal;
		w.RunFor(1.1f);
		EngineLoop.SendApplicationPause(true);
		Assert.True(w.RunUntil(() => Me.OnlineTotal > online), "the time online was not counted");
		Assert.Contains("login/leavegamelog", w.Requests);
		EngineLoop.SendApplicationPause(false);
		Assert.True(w.RunUntil(() => w.Requests.Contains("login/resumeGameLog")), "no resume");
		Assert.Equal(GameApp.Instance.GetMachineID(), (string)w.Server.Received.Last(r => r.Key == "login/resumeGameLog").Value["mid"]);
	}

	// job 87: the typed "notification" command schedules a notification through the platform's notifier and
	// "nt dump" shows what that notifier keeps (on this platform: none, as its answer says)
	[Fact]
	public void TypedNotificationCommands()
	{
		Assert.True(w.Type("notification add 9 hello 60"));
		Assert.Contains("LocalNotificationController.Send(9, \"hello\"", CommandLine.log);
		Assert.Contains("It is not supported to send a loacal notification in this platform", CommandLine.log);
		Assert.True(w.Type("nt dump"));
		Assert.Contains("It is not supported to dump loacal notifications in this platform", CommandLine.log);
		Assert.True(w.Type("nt"));
		Assert.Contains("Usage: notification {add", CommandLine.log);
	}

	// job 87: the sound tab's notification switch turns the notifications off and on again (kept in the player's
	// settings), and the remote notifier it registers answers the typed "push" command
	[Fact]
	public void NotificationSwitchOffAndOn()
	{
		OpenSettingsTab(0, "NotifySwitch");
		w.Click("NotifySwitch");
		Assert.True(w.RunUntil(() => !LocalNotificationManager.IsPushNotifyEnable), "still on");
		Assert.Equal(0, PlayerPrefs.GetInt("NotificationState"));
		w.Click("NotifySwitch");
		Assert.True(w.RunUntil(() => LocalNotificationManager.IsPushNotifyEnable), "still off");
		Assert.True(w.Type("push host"));
		Assert.Contains("host = \"http://backend-game.example/android/register.php\"", CommandLine.log);
		BackHome();
	}

	// job 86: on the settings' sound tab "-" lowers the music volume a step
	[Fact]
	public void SettingsLowerTheMusic()
	{
		OpenSettingsTab(0, "MusicLower");
		float volume = GameAudioManager.MusicVolume;
		try
		{
			w.Click("MusicLower");
			Assert.True(w.RunUntil(() => GameAudioManager.MusicVolume < volume), "the volume stayed");
			Assert.Equal(volume - 0.1f, GameAudioManager.MusicVolume, 3);
		}
		finally
		{
			GameAudioManager.MusicVolume = volume;
		}
		BackHome();
	}

	// job 86: the help tab shows the guide of the OptionInfo table; its FAQ button the questions
	[Fact]
	public void HelpTabShowsGuideAndQuestions()
	{
		OpenSettingsTab(1, "FAQBtn");
		UILabel text = GameObject.Find("HelpPageContents(Clone)/Text").GetComponent<UILabel>();
		Assert.True(w.RunUntil(() => text.text.StartsWith("Guide:")), "the guide did not show");
		w.Click("FAQBtn");
		Assert.True(w.RunUntil(() => text.text.StartsWith("FAQ:")), "the questions did not show");
		BackHome();
	}

	// the settings page on a tab of its title bar (0 sound, 1 help, 2 information, 3 language); shown: an
	// object of the tab
	void OpenSettingsTab(int tab, string shown)
	{
		w.Click("OnSystemPageNew");
		Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount == 4, 5f), "the settings did not show");
		EngineLoop.RunFrames(2);
		GameObject.Find("AllBtns").transform.GetChild(tab).gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => GameObject.Find(shown) != null), "the tab did not show");
	}

	void OpenInformationTab()
	{
		OpenSettingsTab(2, "contactUsBtn");
	}

	void BackHome()
	{
		w.Click("LeftBtn");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "not back home");
	}

	// job 86: rating the app from the information tab is rewarded once (by mail: job 15, the mail button's badge
	// counts it); the second time says so
	[Fact]
	public void RatingTheAppIsRewardedOnce()
	{
		OpenInformationTab();
		w.Click("appraisalBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no answer shown");
		Assert.Contains("appraiseScore", Me.PromoClaimed);
		w.Click("MsgOkButton");
		int sent = Count("promo/getPromoReward");
		w.Click("appraisalBtn");
		Assert.True(w.RunUntil(() => Count("promo/getPromoReward") > sent && GameObject.Find("MsgOkButton") != null), "no answer shown");
		Assert.Single(Me.PromoClaimed);
		w.Click("MsgOkButton");
		BackHome();
		// the reward came by mail: the mail button's badge counts it
		Assert.Contains(Me.Mails, m => m.Kind == 4 && m.Amount == 20);
		Assert.True(w.RunUntil(() => GameObject.Find("OnMailViewerPage/BottomStater(Clone)/Background").GetComponent<UISprite>().enabled), "no badge on the mail button");
	}

	// job 86: reporting an issue from the information tab sends the player's details and opens the report page
	// the server answers with
	[Fact]
	public void ReportAnIssue()
	{
		OpenInformationTab();
		int reports = w.Server.IssueReportCount;
		w.Click("contactUsBtn");
		Assert.True(w.RunUntil(() => w.Server.IssueReportCount == reports + 1), "no report");
		var report = w.Server.Received.Last(r => r.Key == "login/reportIssue").Value;
		Assert.Equal("Homer", (string)report["userName"]);
		Assert.True(w.RunUntil(() => EngineLoop.OpenedUrls.Any(u => u.EndsWith("?report=" + (reports + 1)))), "the report page was not opened");
		BackHome();
	}

	// guild founding (job 73) with a name holding a word of Table/NameFilter: refused, the typed name cleared, nothing
	// sent to the server
	[Fact]
	public void GuildNameWithAFilteredWordIsRefused()
	{
		w.Click("OnGuildPage");
		Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > 1), "the guild page did not open");
		WaitForClickLock();
		GameObject.Find("AllBtns").transform.GetChild(1).gameObject.SendMessage("OnClick");
		StartupTests.SetInput(w, "GuildNameInput", "admin73");
		int sent = w.Requests.Count;
		w.Click("GuildNameOkBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no refusal");
		Assert.Equal(string.Empty, GameObject.Find("GuildNameInput").GetComponent<UIInput>().label.text);
		Assert.Equal(sent, w.Requests.Count);
		w.Click("MsgOkButton");
		BackHome();
	}
}

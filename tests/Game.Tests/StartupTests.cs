using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// The start-up jobs (inventory 2.A): from the first scene through login, server choice and player creation
// into the game, logging out and in again, renaming; and the refusals they rest on.
public class StartupTests
{
	// the texts of the dialogs shown now
	static string[] Dialogs()
	{
		return Object.FindObjectsOfType<UIMessageBox>().Select(b => b.infomationLabel.GetComponent<UILabel>().text).ToArray();
	}

	static bool Shows(string text)
	{
		return Dialogs().Any(d => d.Contains(text));
	}

	// the start button, then the server choice
	internal static void StartToServerChoice(GameWorld w)
	{
		w.Type("sendmsg StartPagePanelContents OnBtnClicked");
		Assert.True(w.RunUntil(() => GameObject.Find("EnterBtn") != null, 20f), "the server choice did not show");
	}

	// typing into a shown field (once its form has started)
	internal static void SetInput(GameWorld w, string objectName, string text)
	{
		Assert.True(w.RunUntil(() => GameObject.Find(objectName) != null), objectName + " is not shown");
		w.RunFor(0.1f);
		GameObject.Find(objectName).GetComponent<UIInput>().value = text;
	}

	// language and intro: the logo scene hands over to UpdatePage, the first run picks the language and the
	// StartPage shows
	[Fact]
	public void FirstRunPicksTheLanguageAndShowsTheStartPage()
	{
		using (GameWorld w = GameWorld.Start())
		{
			Assert.Null(GameObject.Find("BgBlock"));
			Assert.Equal(1, PlayerPrefs.GetInt("First_Time"));
			Assert.Equal(CommonData.Lang.EN, CommonData.lang);
			Assert.IsType<StartPage>(w.TopPage);
			Assert.Empty(w.Requests);
		}
	}

	// server status, tables, guest login: the start button asks the portal's status, loads the tables and logs
	// in as a guest of this device, then offers the portal's servers
	[Fact]
	public void StartChecksStatusLoadsTablesAndLogsInAsGuest()
	{
		using (GameWorld w = GameWorld.Start())
		{
			StartToServerChoice(w);
			Assert.Equal(new[] { "status/publicInfo", "login/login" }, w.Requests.Take(2));
			Assert.Equal("58619", (string)w.Server.Received[0].Value["svn"]);
			Assert.NotNull(CommonData.Instance.CardInfoTable.CreateCard(new CreateCardInfo { CardID = System.Guid.NewGuid().ToString(), InfoID = 200101, Level = 1 }));
			Assert.NotEqual(string.Empty, CommonData.Instance.GetRandomTip()); // the loading page's tips (Table/Tip)
			var login = w.Server.Received[1].Value;
			Assert.Equal(2, (int)login["kind"]);
			Assert.Equal(GameApp.Instance.GetMachineID(), (string)login["platform"]);
			Assert.Equal((string)login["username"], w.Server.FindAccount(LoginPage.portalAccountId).Username);
			Assert.True(LoginPage.serverList.ContainsKey(1));
			Assert.IsType<ServerEnterPage>(w.TopPage);
		}
	}

	// maintenance: the status says so, the time it ends is shown and nobody logs in
	[Fact]
	public void MaintenanceIsShownAndStopsTheLogin()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.Server.Maintain = true;
			w.Server.MaintainTime = "18:00";
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			Assert.True(w.RunUntil(() => Shows("The server is under maintenance until 18:00.")), "no maintenance notice");
			w.RunFor(1f);
			Assert.Equal(new[] { "status/publicInfo" }, w.Requests);
		}
	}

	// a banned account: the login answers "freezed" and the game says so instead of offering servers
	[Fact]
	public void FrozenAccountIsRefused()
	{
		using (GameWorld w = GameWorld.Start())
		{
			StartToServerChoice(w);
			w.Server.FindAccount(LoginPage.portalAccountId).Frozen = true;
			GameApp.Instance.BackToLogin();
			Assert.True(w.RunUntil(() => w.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null), "not back at the start");
			int before = w.Requests.Count;
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			Assert.True(w.RunUntil(() => Shows("This account is frozen.")), "no frozen notice");
			Assert.Equal("login/login", w.Requests.Last());
			Assert.Null(GameObject.Find("EnterBtn"));
		}
	}

	// errorcode 2: the client is too old; the game asks for the update instead of logging in
	[Fact]
	public void TooOldClientIsAskedToUpdate()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.Server.NewVersionRequired = true;
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			Assert.True(w.RunUntil(() => Shows("A new version is required.")), "no update notice");
			Assert.Null(GameObject.Find("EnterBtn"));
		}
	}

	// dev login: the dev button's form sends the typed account and password
	[Fact]
	public void DevLoginSendsTheTypedAccount()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.Click("DevBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("LoginOkBtn") != null), "no dev login form");
			SetInput(w, "AccInput", "tester");
			SetInput(w, "PassInput", "secret");
			w.Click("LoginOkBtn");
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/login"), 20f), "no login");
			var login = w.Server.Received.Last(r => r.Key == "login/login").Value;
			Assert.Equal(1, (int)login["kind"]);
			Assert.Equal("tester", (string)login["username"]);
			Assert.Equal("secret", (string)login["password"]);
			Assert.True(w.RunUntil(() => GameObject.Find("EnterBtn") != null), "the server choice did not show");
		}
	}

	// server choice: entering the offered server fetches its code, logs in to the game server with it and asks
	// for the player
	[Fact]
	public void EnteringAServerLogsInToIt()
	{
		using (GameWorld w = GameWorld.Start())
		{
			StartToServerChoice(w);
			w.Click("EnterBtn");
			Assert.True(w.RunUntil(() => w.Requests.Contains("player/getPlayer")), "no player asked for");
			Assert.Equal(1, (int)w.Server.Received.First(r => r.Key == "login/select_server").Value["server_id"]);
			var gameLogin = w.Server.Received.Last(r => r.Key == "login/login").Value;
			Assert.Equal(10000, (int)gameLogin["kind"]);
			Assert.Equal(LoginPage.portalAccountId, (long)gameLogin["account_id"]);
			Assert.Equal(w.Url + "game/", GameApp.Instance.GameURL);
			Assert.Equal(1, PlayerPrefs.GetInt(LoginPage.portalAccountId + "_ServerID"));
		}
	}

	// player creation and entering the game: the name is checked and the player created with the starting team,
	// then the account's data is loaded and the MainPage scene shows the home screen
	[Fact]
	public void NewPlayerIsCreatedAndEntersTheGame()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Alice");
			var create = w.Server.Received.First(r => r.Key == "player/createPlayer").Value;
			Assert.Equal("Alice", (string)create["name"]);
			Assert.Equal("PlayerInitialData", (string)create["initType"]);
			Assert.True(w.Requests.IndexOf("player/validateName") < w.Requests.IndexOf("player/createPlayer"));
			foreach (string route in new[] { "player/getCardAlbum", "player/getCardGroup", "mail/inbox", "player/getSettings", "activity/get" })
				Assert.Contains(route, w.Requests);
			Assert.Equal("Alice", PlayerData.Instance.Name);
			Assert.Equal(3, PlayerData.Instance.CardAlbum.Count);
			Assert.Equal(3, PlayerData.Instance.CardGroupDataList[0].Count(c => c != null));
			Assert.IsType<TopFrame>(w.PageManager.spritePage[1]);
			Assert.IsType<MainPage>(w.TopPage);
		}
	}

	// an empty name is refused by the page itself: the length rule is shown and nothing is sent
	[Fact]
	public void EmptyNameIsRefused()
	{
		using (GameWorld w = GameWorld.Start())
		{
			StartToServerChoice(w);
			w.Click("EnterBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("NameOkBtn") != null), "the name input did not show");
			w.Click("NameResetBtn");
			Assert.Equal("", GameObject.Find("NameInput").GetComponent<UIInput>().value);
			w.Click("NameOkBtn");
			Assert.True(w.RunUntil(() => Shows("A name is 1~14 characters long.")), "no refusal");
			w.RunFor(0.5f);
			Assert.DoesNotContain("player/validateName", w.Requests);
			Assert.DoesNotContain("player/createPlayer", w.Requests);
		}
	}

	// a name another player has is refused by the server's check
	[Fact]
	public void TakenNameIsRefused()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.Server.AddPlayer("Bob");
			StartToServerChoice(w);
			w.Click("EnterBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("NameOkBtn") != null), "the name input did not show");
			SetInput(w, "NameInput", "Bob");
			w.Click("NameOkBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null));
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => Shows("already taken")), "no refusal");
			Assert.DoesNotContain("player/createPlayer", w.Requests);
		}
	}

	// logging out goes back to the start; logging in again from the same device reaches the same player
	[Fact]
	public void LogoutAndLoginReachTheSamePlayer()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Carol");
			string account = PlayerData.Instance.AccountID;
			GameApp.Instance.BackToLogin();
			Assert.True(w.RunUntil(() => Application.loadedLevelName == "UpdatePage" && w.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "not back at the start");
			// the logout is sent as the start page comes back: its request may land a frame or two later
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/logout"), 10f), "no logout was sent");
			int created = w.Requests.Count(r => r == "player/createPlayer");
			StartToServerChoice(w);
			w.Click("EnterBtn");
			Assert.True(w.RunUntil(() => Application.loadedLevelName == "MainPage" && w.TopPage is MainPage, 30f), "the game did not show again");
			Assert.Equal(created, w.Requests.Count(r => r == "player/createPlayer"));
			Assert.Equal(account, PlayerData.Instance.AccountID);
			Assert.Equal("Carol", PlayerData.Instance.Name);
		}
	}

	// rename: the name on the top bar leads to the name input; the first rename is free
	[Fact]
	public void RenameFromTheTopBar()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Dave");
			w.Click("Name_button");
			Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no rename offer");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => GameObject.Find("NameOkBtn") != null), "the name input did not show");
			SetInput(w, "NameInput", "Davina");
			w.Click("NameOkBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null));
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => PlayerData.Instance.Name == "Davina"), "not renamed");
			Assert.Equal("Davina", (string)w.Server.Received.Last(r => r.Key == "player/rename").Value["name"]);
			Assert.Equal(1, PlayerData.Instance.RenameTimes);
			Assert.Equal("Davina", w.Server.FindPlayerNamed("Davina").Name);
		}
	}

	// rename from the settings' information tab: the player's own name is refused by the server's check; the
	// first rename is free, the second costs gold: without it the page says so, with it the gold of the reply is kept
	[Fact]
	public void RenameFromTheInformationTab()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Hal");
			w.Click("OnSystemPageNew");
			Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount == 4, 5f), "the settings did not show");
			EngineLoop.RunFrames(2);
			// the third tab of the title bar: information
			GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
			w.Click("renameBtn");
			w.Click("MsgOkButton");
			SetInput(w, "NameInput", "Hal");
			w.Click("NameOkBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => Shows("already taken")), "the same name was not refused");
			Assert.DoesNotContain("player/rename", w.Requests);
			w.Click("MsgOkButton");
			SetInput(w, "NameInput", "Hank");
			w.Click("NameOkBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => PlayerData.Instance.Name == "Hank"), "not renamed");
			Assert.Equal("Hank", w.Server.FindPlayerNamed("Hank").Name);
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => w.TopPage is SystemPageNew && GameObject.Find("renameBtn") != null), "the information tab did not show again");

			// the second costs MoreNum 200201's second price: 100 gold
			PlayerData.Instance.GoldCoin = 50;
			w.Click("renameBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => Shows(CommonData.Instance.TranslatedString(5001111))), "too little gold was not said");
			Assert.IsNotType<UIPlayerNameInput>(w.TopPage);
			w.Click("MsgCancelButton");

			// with the gold: the server takes the price and the client keeps the gold the reply gives
			GameServer.Player me = w.Server.FindPlayerNamed("Hank");
			me.Gold = 150;
			PlayerData.Instance.GoldCoin = 150;
			w.Click("renameBtn");
			w.Click("MsgOkButton");
			SetInput(w, "NameInput", "Hugo");
			w.Click("NameOkBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => PlayerData.Instance.Name == "Hugo"), "not renamed again");
			Assert.Equal(50, me.Gold);
			Assert.Equal(50, PlayerData.Instance.GoldCoin);
			Assert.Equal(2, PlayerData.Instance.RenameTimes);
		}
	}

	// the texts of the bulletins on the board (the game server's and the portal's, each once)
	static string[] BulletinTexts()
	{
		return GameObject.Find("AnnouncementPageContents(Clone)/View").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	}

	// announcements: the running bulletins of the player's language show on entering the game (the ended one and
	// another language's not; the board's are the game server's, not shown at the server choice); back goes on, the
	// marquee's (the portal's) runs along the top bar, and the home screen's notice button shows them again
	[Fact]
	public void BulletinsShowAtTheStartAndFromTheNoticeButton()
	{
		using (GameWorld w = GameWorld.Start())
		{
			long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string lang = CommonData.lang.ToString();
			w.Server.AddBulletin(lang, (int)Bulletin.Kind.Common, "new cards", now - 60, now + 3600);
			w.Server.AddBulletin(lang, (int)Bulletin.Kind.Common, "old news", now - 7200, now - 3600);
			w.Server.AddBulletin(lang == "EN" ? "TW" : "EN", (int)Bulletin.Kind.Common, "elsewhere", now - 60, now + 3600);
			w.Server.AddBulletin(lang, (int)Bulletin.Kind.Marquee, "double drops today", now - 60, now + 3600);
			w.Server.AddBulletin(lang, (int)Bulletin.Kind.Pop, "pop news", now - 60, now + 3600);
			w.Server.AddBulletin(lang, (int)Bulletin.Kind.Pop, "pop with a link", now - 60, now + 3600, "http://127.0.0.1/pop");
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			Assert.True(w.RunUntil(() => w.TopPage is ServerEnterPage && GameObject.Find("EnterBtn") != null, 20f), "no server choice");
			w.Click("EnterBtn");
			w.Click("NameOkBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => Application.loadedLevelName == "MainPage" && w.TopPage is OnlineAnnouncement && GameObject.Find("BackBtn") != null, 30f), "the bulletins did not show on entering");
			Assert.Equal(new[] { "new cards" }, BulletinTexts());
			w.Click("BackBtn");
			// then the pop-ups, one an OK; the last one's link opens with its own OK only
			int opened = EngineLoop.OpenedUrls.Count;
			Assert.True(w.RunUntil(() => w.TopPage is OnlineAnnouncement && GameObject.Find("OKBtn") != null), "the pop-ups did not show");
			w.Click("OKBtn");
			w.RunFor(0.5f);
			Assert.Equal(opened, EngineLoop.OpenedUrls.Count);
			w.Click("OKBtn");
			Assert.True(w.RunUntil(() => w.TopPage is MainPage && GameObject.Find("BackBtn") == null), "back did not return home");
			Assert.Equal(new[] { "http://127.0.0.1/pop" }, EngineLoop.OpenedUrls.Skip(opened));
			// the marquee bulletin runs along the top bar
			UILabel marquee = GameObject.Find("MostTopInfoBar/Marquee/Info").GetComponent<UILabel>();
			Assert.True(w.RunUntil(() => marquee.text == "double drops today"), "the marquee did not run");
			w.Click("PrepaidNoticeButton");
			Assert.True(w.RunUntil(() => w.TopPage is OnlineAnnouncement && GameObject.Find("BackBtn") != null), "the notice button did not show them");
			Assert.Equal(new[] { "new cards" }, BulletinTexts());
		}
	}

	// language: the settings' language tab switches the language; the home scene is loaded again in it
	[Fact]
	public void LanguageTabSwitchesTheLanguage()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Ivy");
			Main before = Main.Instance;
			w.Click("OnSystemPageNew");
			Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount == 4, 5f), "the settings did not show");
			EngineLoop.RunFrames(2);
			// the fourth tab of the title bar: language
			GameObject.Find("AllBtns").transform.GetChild(3).gameObject.SendMessage("OnClick");
			w.Click("SimplifiedBtn");
			Assert.Equal(CommonData.Lang.CN, CommonData.lang);
			Assert.True(w.RunUntil(() => Main.Instance != before && w.TopPage is MainPage, 20f), "the home scene was not loaded again");
		}
	}

	// the settings page on its first tab (sound and graphics)
	static void OpenSoundTab(GameWorld w)
	{
		w.Click("OnSystemPageNew");
		Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount == 4, 5f), "the settings did not show");
		EngineLoop.RunFrames(2);
		GameObject.Find("AllBtns").transform.GetChild(0).gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => GameObject.Find("QualityHigh") != null), "the sound tab did not show");
	}

	// graphics: a quality of the settings' sound tab sets the low-end mode and the resolution and loads the home
	// scene again (high: the device's own resolution, here 720 high; low: at most 540)
	[Fact]
	public void QualitySetsTheResolution()
	{
		int mode = GameApp.lowEndMode;
		using (GameWorld w = GameWorld.Start())
		{
			try
			{
				w.LoginNewPlayer("Jay");
				Main before = Main.Instance;
				OpenSoundTab(w);
				w.Click("QualityHigh");
				Assert.Equal(1, PlayerPrefs.GetInt("LowEndMode"));
				Assert.True(w.RunUntil(() => Main.Instance != before && w.TopPage is MainPage, 20f), "the home scene was not loaded again");
				Assert.True(Screen.height > 540, "the resolution stayed " + Screen.height);

				before = Main.Instance;
				OpenSoundTab(w);
				w.Click("QualityLow");
				Assert.Equal(3, PlayerPrefs.GetInt("LowEndMode"));
				Assert.True(Screen.height <= 540, "the resolution stayed " + Screen.height);
				Assert.True(w.RunUntil(() => Main.Instance != before && w.TopPage is MainPage, 20f), "the home scene was not loaded again");
			}
			finally
			{
				GameApp.lowEndMode = mode;
			}
		}
	}

	// a script that counts its OnEnable calls
	public class EnableCounter : MonoBehaviour
	{
		public int enables;

		void OnEnable()
		{
			enables++;
		}
	}

	// console (job 88): the inspector, open for seconds, leaves an inactive root of the scene off; its scripts are not
	// switched on and off each time the inspector's tree is refreshed
	[Fact]
	public void InspectorLeavesAnInactiveRootOff()
	{
		using (GameWorld w = GameWorld.Start())
		{
			GameObject root = new GameObject("InactiveRoot");
			root.SetActive(false);
			EnableCounter counter = root.AddComponent<EnableCounter>();
			Assert.True(w.Type("inspector"));
			try
			{
				w.RunFor(3.5f);
				Assert.False(root.activeSelf);
				Assert.True(counter.enables <= 1, "OnEnable ran " + counter.enables + " times");
			}
			finally
			{
				w.Type("inspector");
			}
		}
	}
}

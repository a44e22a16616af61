using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Game;
using UnityEngine;
using WebService;
using Xunit;

// The start-up jobs (inventory 2.A) that hang on settings of the Config or of the device: the area list, the terms
// of use and the permission check, the invite code at first entry, and binding a guest account.
public class StartupMoreTests
{
	static bool Shows(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text.Contains(text));
	}

	// the dialog that says text: its OK (or Cancel) pressed, once it has started
	static UIMessageBox Press(GameWorld w, string text, bool ok = true, string code = null)
	{
		UIMessageBox box = null;
		Assert.True(w.RunUntil(() => (box = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().LastOrDefault(b => b.infomationLabel.GetComponent<UILabel>().text.Contains(text))) != null), "no dialog \"" + text + "\"");
		w.RunFor(0.1f);
		w.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		if (code != null)
			box.InputGo.GetComponent<UIInput>().value = code;
		(ok ? box.okButton : box.cancelButton).SendMessage("OnClick");
		return box;
	}

	// the invite code box: the code typed in its field, then its OK
	static void EnterInviteCode(GameWorld w, string code)
	{
		Press(w, "invite code of the friend", true, code);
	}

	// The areas' portals' host: answers 404, the paths asked for are kept; the area table (UTF-16 text, as the
	// game's area server serves it) is a file, read by file:// as in the README's line.
	sealed class AreaHost : IDisposable
	{
		readonly HttpListener m_Listener = new HttpListener();
		public readonly List<string> Paths = new List<string>();
		public readonly string Url;
		public readonly string Table = new Uri(System.IO.Path.GetTempFileName()).AbsoluteUri;

		public AreaHost(string table)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			m_Listener.Prefixes.Add(Url);
			m_Listener.Start();
			System.IO.File.WriteAllBytes(new Uri(Table).LocalPath, Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(table.Replace("{url}", Url))).ToArray());
			new Thread(() =>
			{
				while (m_Listener.IsListening)
				{
					HttpListenerContext ctx;
					try
					{
						ctx = m_Listener.GetContext();
					}
					catch (HttpListenerException)
					{
						break;
					}
					lock (Paths)
						Paths.Add(ctx.Request.Url.AbsolutePath);
					try
					{
						ctx.Response.StatusCode = 404;
						ctx.Response.Close();
					}
					catch (Exception) when (!m_Listener.IsListening)
					{
					}
				}
			}) { IsBackground = true }.Start();
		}

		public bool Asked(string path)
		{
			lock (Paths)
				return Paths.Contains(path);
		}

		public void Dispose()
		{
			m_Listener.Stop();
			m_Listener.Close();
			System.IO.File.Delete(new Uri(Table).LocalPath);
		}
	}

	// area list: with AreaURL set the start page reads the area table, takes the first area of the default group
	// (its portal, its name on the area button); the area button lists the areas, and the one chosen becomes the
	// portal the start button asks
	[Fact]
	public void AreaListIsReadAndAnAreaIsChosen()
	{
		using (AreaHost host = new AreaHost("Table,server,name,url,areaList\r\n"
			+ "default,1,Area One,{url}one/,Asia\r\n"
			+ "default,2,Area Two,{url}two/,Europe\r\n"))
		{
			using (GameWorld w = GameWorld.Start("AreaURL = " + host.Table))
			{
				Assert.True(w.RunUntil(() => PlayerPrefs.GetString("AreaName") == "Area One"), "no area taken");
				Assert.Equal("Area One", GameObject.Find("AreaLabel").GetComponent<UILabel>().text);
				Assert.Equal("1", PlayerPrefs.GetString("lastArea"));
				Assert.Equal(host.Url + "one/", GameApp.Instance.PortalURL);

				w.Click("AreaButton");
				Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<AreaInfiOption>().Length == 2), "the areas are not listed");
				w.RunFor(0.1f);
				UnityEngine.Object.FindObjectsOfType<AreaInfiOption>().Single(o => o.Name.text == "Area Two").gameObject.SendMessage("OnClick");
				Assert.True(w.RunUntil(() => PlayerPrefs.GetString("lastArea") == "2" && GameObject.Find("AreaLabel") != null), "the area was not chosen");
				Assert.Equal("Area Two", GameObject.Find("AreaLabel").GetComponent<UILabel>().text);
				Assert.Equal("2", PlayerPrefs.GetString("lastArea"));
				Assert.Equal(host.Url + "two/", GameApp.Instance.PortalURL);

				w.Type("sendmsg StartPagePanelContents OnBtnClicked");
				Assert.True(w.RunUntil(() => host.Asked("/two/status/publicInfo")), "the chosen area's portal was not asked");
				Assert.DoesNotContain("status/publicInfo", w.Requests);
			}
		}
	}

	// terms of use: for the operator OnNet the start button first shows the terms; accepting them is kept and
	// the status check follows
	[Fact]
	public void TermsOfUseAreAcceptedBeforeTheStatusCheck()
	{
		using (GameWorld w = GameWorld.Start("Operator = OnNet"))
		{
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			Assert.True(w.RunUntil(() => GameObject.Find("BtnAgree") != null), "no terms of use");
			w.RunFor(0.5f);
			Assert.Empty(w.Requests);
			w.Click("BtnAgree");
			Assert.True(w.RunUntil(() => w.Requests.Contains("status/publicInfo")), "no status check");
			Assert.Equal(1, PlayerPrefs.GetInt("TermsOfUseAgreed"));
			Assert.True(w.RunUntil(() => GameObject.Find("BtnAgree") == null), "the terms stayed shown");
		}
	}

	// agree tapped twice quickly, while the window leaves: accepted once, a single status check
	[Fact]
	public void TermsOfUseAgreedTwiceQuicklyAreAcceptedOnce()
	{
		using (GameWorld w = GameWorld.Start("Operator = OnNet"))
		{
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			w.Click("BtnAgree");
			Assert.True(w.Type("sendmsg BtnAgree OnClick"), "sendmsg BtnAgree OnClick");
			Assert.True(w.RunUntil(() => w.Requests.Contains("status/publicInfo")), "no status check");
			w.RunFor(1f);
			Assert.Equal(1, w.Requests.Count(r => r == "status/publicInfo"));
		}
	}

	// refusing the terms once explains they are needed and shows them again; refusing twice quits the game
	[Fact]
	public void RefusingTheTermsTwiceQuits()
	{
		try
		{
			using (GameWorld w = GameWorld.Start("Operator = OnNet"))
			{
				w.Type("sendmsg StartPagePanelContents OnBtnClicked");
				w.Click("BtnDisagree");
				Assert.True(w.RunUntil(() => Shows("You must accept the terms of use to play.")), "no notice");
				Assert.False(EngineLoop.QuitRequested);
				w.Click("MsgOkButton");
				Assert.True(w.RunUntil(() => GameObject.Find("BtnDisagree") != null), "the terms were not shown again");
				w.Click("BtnDisagree");
				Assert.True(w.RunUntil(() => EngineLoop.QuitRequested), "the game did not quit");
				Assert.DoesNotContain("status/publicInfo", w.Requests);
				Assert.Equal(0, PlayerPrefs.GetInt("TermsOfUseAgreed"));
			}
		}
		finally
		{
			// the app quit: the daemon holder would refuse to make its singletons for the next world
			typeof(CDaemon).GetProperty("isQuitting").GetSetMethod(true).Invoke(null, new object[] { false });
		}
	}

	// permission check: the start page has the device check its permissions; one missing, it asks for them
	[Fact]
	public void MissingPermissionsAreAskedFor()
	{
		using (GameWorld w = GameWorld.Start())
		{
			// the device's answers to the two checks (as its plugin sends them to the daemon object)
			GameObject daemon = GameObject.Find("#Daemon");
			daemon.SendMessage("returnCode", "1|true");
			w.RunFor(0.2f);
			Assert.False(Shows("Permissions are needed."));
			daemon.SendMessage("returnCode", "1|false");
			Assert.True(w.RunUntil(() => Shows("Permissions are needed.")), "no request for the permissions");
		}
	}

	// invite code: with InviteCodeSwitch on, entering the server first fetches the player's invite data, then asks
	// for the code of the friend who invited them; a friend's code is accepted, noted by the server, and the
	// server is entered; the question is not asked again
	[Fact]
	public void InviteCodeIsEnteredAtFirstEntry()
	{
		using (GameWorld w = GameWorld.Start("InviteCodeSwitch = true"))
		{
			GameServer.Account friend = w.Server.AddAccount("friend's device");
			StartupTests.StartToServerChoice(w);
			w.Click("EnterBtn");
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/getInviteCode")));
			Assert.Equal(PlayerData.Instance.MyInviteCode, (string)w.Server.Received.Last(r => r.Key == "login/getInviteCode").Value["CodeToGet"]);
			EnterInviteCode(w, friend.InviteCode);
			Assert.True(w.RunUntil(() => Shows("The invite code was accepted.")), "the code was not accepted");
			w.RunFor(0.2f);
			var check = w.Server.Received.Last(r => r.Key == "login/checkInviteCode").Value;
			Assert.Equal(friend.InviteCode, (string)check["invite_code"]);
			Assert.Equal(PlayerData.Instance.MyInviteCode, (string)check["target_code"]);
			Assert.Equal(friend.Id, w.Server.InvitedBy(LoginPage.portalAccountId));
			Assert.DoesNotContain("login/select_server", w.Requests);
			Press(w, "The invite code was accepted.");
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/select_server")), "the server was not entered");
			Assert.False(ServerEnterPage.CanShowInviteCode);
		}
	}

	// the player's own code is refused before anything is sent, a code nobody has by the server; skipping the
	// question enters the server without a code
	[Fact]
	public void OwnOrUnknownInviteCodeIsRefused()
	{
		using (GameWorld w = GameWorld.Start("InviteCodeSwitch = true"))
		{
			StartupTests.StartToServerChoice(w);
			w.Click("EnterBtn");
			EnterInviteCode(w, PlayerData.Instance.MyInviteCode);
			Press(w, "This invite code is not valid.");
			Assert.DoesNotContain("login/checkInviteCode", w.Requests);
			EnterInviteCode(w, "NOBODY");
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/checkInviteCode")), "the code was not checked");
			Press(w, "This invite code is not valid.", false);
			Assert.Equal(0, w.Server.InvitedBy(LoginPage.portalAccountId));
			Press(w, "No invite code was entered.");
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/select_server")), "the server was not entered");
			Assert.False(ServerEnterPage.CanShowInviteCode);
		}
	}

	// invite code, in the game: with InviteCodeSwitch on, entering with news (the bulletins) fetches the invite
	// state and has the invite mail (a promotion reward) sent once; below the invite table's first level the
	// invite level is not reported
	[Fact]
	public void InviteMailIsSentOnEntering()
	{
		using (GameWorld w = GameWorld.Start("InviteCodeSwitch = true"))
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			w.Server.AddBulletin(CommonData.lang.ToString(), (int)Bulletin.Kind.Common, "news", now - 60, now + 3600);
			w.Type("sendmsg StartPagePanelContents OnBtnClicked");
			w.Click("EnterBtn");
			Press(w, "invite code of the friend", false);
			Press(w, "No invite code was entered.");
			Assert.True(w.RunUntil(() => GameObject.Find("NameInput") != null, 20f), "no name input");
			w.RunFor(0.1f);
			GameObject.Find("NameInput").GetComponent<UIInput>().value = "Jo";
			w.Click("NameOkBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => w.Requests.Contains("login/setICHasSendMail"), 30f), "the invite mail was not noted");
			GameServer.Player me = w.Server.PlayerNamed("Jo");
			Assert.Contains("InviteCode", me.PromoClaimed);
			Assert.True(w.RunUntil(() => PlayerData.Instance.HasSendMail == 1), "the client did not keep it");
			Assert.DoesNotContain("login/updateInviteCodeInputLevelComplete", w.Requests);
			Assert.DoesNotContain(LoginPage.portalAccountId, w.Server.InviteLevelComplete);
		}
	}

	// bind account: the settings' information tab's bind button asks the portal for a binding token of the
	// guest's account and opens the binding page with it in the web view
	[Fact]
	public void GuestAccountIsBoundThroughTheBindingPage()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Erin");
			w.Click("OnSystemPageNew");
			Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount == 4, 5f), "the settings did not show");
			EngineLoop.RunFrames(2);
			// the third tab of the title bar: information
			GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
			w.Click("BindUserBtn");
			Assert.True(w.RunUntil(() => EngineLoop.OpenedUrls.Any(u => u.Contains("gamebinding"))), "the binding page was not opened");
			Assert.Contains("login/bindUser", w.Requests);
			string url = EngineLoop.OpenedUrls.Last(u => u.Contains("gamebinding"));
			string token = url.Substring(url.IndexOf("token=") + "token=".Length);
			Assert.Equal(LoginPage.portalAccountId, w.Server.BindTokens[token]);
			Assert.Contains("account_id=" + LoginPage.portalAccountId, url);
		}
	}
	// the home screen's eight-trigram (shield) button shows its page with its contents; back returns home
	[Fact]
	public void ShieldButtonShowsTheShieldPage()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Fay");
			// the button is in the row the Strengthen button folds out
			w.Click("OnStrengthen");
			w.Click("OnShieldPage");
			Assert.True(w.RunUntil(() => w.TopPage is ShieldPage && GameObject.Find("ShieldPageContents") != null), "the shield page did not show");
			Assert.NotNull(GameObject.Find("ShieldPagePanel").GetComponentInChildren<ShieldPageContents>());
			w.Click("LeftBtn");
			Assert.True(w.RunUntil(() => w.TopPage is MainPage && GameObject.Find("ShieldPagePanel") == null), "back did not return home");
		}
	}

	// the page before a battle, pushed once the opponent or the helper is chosen; back returns to the choice
	[Fact]
	public void BattleCheckPageShowsWhenPushed()
	{
		using (GameWorld w = GameWorld.Start())
		{
			w.LoginNewPlayer("Gus");
			w.PageManager.PushPage("BattleCheckPage");
			Assert.True(w.RunUntil(() => w.TopPage is BattleCheckPage && GameObject.Find("BattleCheckPagePanel") != null), "the page did not show");
			w.Click("LeftBtn");
			Assert.True(w.RunUntil(() => w.TopPage is MainPage && GameObject.Find("BattleCheckPagePanel") == null), "back did not return");
		}
	}
}

// The shared test world: a fresh engine, the server stand-in in this process on a free port, the game's
// Resources in a temp folder whose Config points at that port, the host's scenes, and the game started
// up to its StartPage; the job tests drive the game through it as a user does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public sealed class GameWorld : IDisposable
{
	readonly HttpListener m_Listener;
	readonly Thread m_Serving;
	readonly string m_Folder;

	public GameServer.Server Server { get; }
	public string Url { get; }

	GameWorld(string folder, int port)
	{
		m_Folder = folder;
		Url = "http://127.0.0.1:" + port + "/";
		Server = new GameServer.Server(Path.Combine(folder, "Resources", "Table"));
		m_Listener = GameServer.Program.Listen(port);
		m_Serving = new Thread(() =>
		{
			try
			{
				GameServer.Program.Serve(m_Listener, Server);
			}
			catch (Exception) when (!m_Listener.IsListening)
			{
				// the world ended while a reply was being written
			}
		}) { IsBackground = true, Name = "game server" };
		m_Serving.Start();
	}

	// the world's settings differ from the game's Config (a world started with config lines)
	static bool s_OwnConfig;

	// config: "Key = value" lines that replace the Config's line of that key (or are added to it), e.g.
	// "Operator = OnNet", "InviteCodeSwitch = true"
	public static GameWorld Start(params string[] config)
	{
		EngineLoop.Reset();
		string folder = Path.Combine(Path.GetTempPath(), "gameworld-" + Guid.NewGuid().ToString("N"));
		CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), Path.Combine(folder, "Resources"));
		int port = FreePort();
		string configFile = Path.Combine(folder, "Resources", "Config", "Config.txt");
		string text = Regex.Replace(File.ReadAllText(configFile), @"http://127\.0\.0\.1:\d+/", "http://127.0.0.1:" + port + "/");
		foreach (string line in config)
		{
			Regex key = new Regex(@"^" + Regex.Escape(line.Split('=')[0].Trim()) + @"\s*=.*$", RegexOptions.Multiline);
			text = key.IsMatch(text) ? key.Replace(text, line.Replace("$", "$$"), 1) : text + Environment.NewLine + line;
		}
		File.WriteAllText(configFile, text);

		GameWorld world = new GameWorld(folder, port);
		EngineLoop.ResourcesPath = Path.Combine(folder, "Resources");
		EngineLoop.PlayerPrefsPath = Path.Combine(folder, "PlayerPrefs.txt");
		EngineLoop.RealTime = true;
		UnityEngine.Debug.isDebugBuild = true;
		// a new app start: what the game keeps in statics as it goes starts over
		WebService.CWebService.portalUrl = null;
		UIPlayerNameInput.nowType = UIPlayerNameInput.showType.newPlayer;
		// the buttons' click lock, which a world ended within its release (a frames' callback) leaves set
		Game.GameApp.Instance.SelfData.IsClickBtn = false;
		// the PvP mode a page or battle of the last world left on (Pvp.active, which the MainPage clears): the demo screen
		// and a new player's tutorial go to their battle without the MainPage, which then loads as a PvP battle and stalls
		PvpBattleEntryTests.ForgetBattle();
		TELRIRELMainController.pvp = TELRIRELMainController.multiplayer = false;
		// the expedition's health display (a dead card takes no tap in the pickers), left on by a world ended in an expedition
		CardButton.ShowBlood = false;
		// the game's settings are read once a process: a second world points the game at its own server
		if (Game.GameApp.Instance.Initialized)
		{
			// the game reads its Config once (GameApp.Initialize): a world with its own settings, and the
			// world after it, have the game read this world's Config again
			if (config.Length > 0 || s_OwnConfig)
			{
				Game.GameApp.Instance.Flags.Clear();
				typeof(Game.GameApp).GetMethod("_LoadConfig", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(Game.GameApp.Instance, null);
			}
			Game.GameApp.Instance.PortalURL = world.Url;
			Game.GameApp.Instance.SetGameUrl(world.Url);
		}
		s_OwnConfig = config.Length > 0;
		Host.Program.RegisterScenes();
		EngineLoop.LoadFirstScene();
		Assert.True(world.RunUntil(() => world.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "the StartPage did not show");
		return world;
	}

	public UIPageManager PageManager
	{
		get
		{
			if (Application.loadedLevelName == "MainPage")
				return Main.Instance != null ? Main.Instance.PageManager : null;
			return UpdatePage.Instance != null ? UpdatePage.Instance.PageManager : null;
		}
	}

	public UIPageManager.UIPage TopPage
	{
		get
		{
			UIPageManager manager = PageManager;
			return manager != null ? manager.Peek() : null;
		}
	}

	public List<string> Requests
	{
		get
		{
			lock (Server.Received)
				return Server.Received.Select(r => r.Key).ToList();
		}
	}

	// the waits are stretched for a loaded machine: a whole run shares one process and its frames
	const double SlowMachine = 3;

	// Frames in real time until done() holds; false when the time ran out first.
	public bool RunUntil(Func<bool> done, float seconds = 10f)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > seconds * SlowMachine)
				return false;
			EngineLoop.Step();
		}
		return true;
	}

	public void RunFor(float seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
			EngineLoop.Step();
	}

	public bool Type(string line)
	{
		return CommandLine.Execute(line);
	}

	// As a user taps what is shown: the object's scripts have started (a frame after it appeared) and the
	// game's lock against quick repeated taps (PlayerData.IsClickBtn) is off.
	public void Click(string objectName)
	{
		Assert.True(RunUntil(() => GameObject.Find(objectName) != null, 5f), objectName + " is not shown");
		EngineLoop.RunFrames(2);
		RunUntil(() => !Game.GameApp.Instance.SelfData.IsClickBtn, 2f);
		Assert.True(Type("sendmsg " + objectName + " OnClick"), "sendmsg " + objectName + " OnClick");
	}

	// Guest login, server choice and player creation, as a new user does them, into the MainPage scene.
	public void LoginNewPlayer(string name = null)
	{
		Type("sendmsg StartPagePanelContents OnBtnClicked");
		Assert.True(RunUntil(() => GameObject.Find("EnterBtn") != null, 20f), "the server choice did not show");
		Click("EnterBtn");
		Assert.True(RunUntil(() => GameObject.Find("NameOkBtn") != null), "the name input did not show");
		if (name != null)
		{
			RunFor(0.1f);
			GameObject.Find("NameInput").GetComponent<UIInput>().value = name;
		}
		Click("NameOkBtn");
		Assert.True(RunUntil(() => GameObject.Find("MsgOkButton") != null), "the name was not offered for confirmation");
		Click("MsgOkButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "MainPage" && Main.Instance != null
			&& PageManager.spritePage.Any(p => p is TopFrame) && TopPage is MainPage, 30f), "the MainPage scene did not show TopFrame and MainPage");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		m_Listener.Stop();
		m_Listener.Close();
		try
		{
			Directory.Delete(m_Folder, true);
		}
		catch (IOException)
		{
		}
	}

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static void CopyFolder(string from, string to)
	{
		foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
			Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, dir)));
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			File.Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)));
	}
}

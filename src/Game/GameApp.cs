/*
 * Holds app-wide state behind the GameApp.Instance singleton: settings read from the Config/Config
 * resource, the current player and activity data, feature flags, the message handler and static
 * display-quality settings. Initialize must run first; it loads the config and, only when a portal
 * URL is present, creates the MessageHandler from the game URL and marks the app initialized, then
 * registers debug console commands, a resume hook and controller key bindings. Setters let later
 * code replace the asset, game, appraise and bundle values, and ResetData and BackToLogin clear
 * per-session state.
 */
using System;
using System.Collections.Generic;
using GLib;
using UnityEngine;

namespace Game
{
	public class GameApp
	{
		public delegate void DownloadVersionCallback(string error);

		private bool _Initialized;
		private PlatformKind _platform;
		private OperatorKind _operator;

        private static bool _lowEnd;

        /// <summary>
        /// Raised by ResetData before the player and activity data are replaced, so subscribers can
        /// drop caches tied to the old session.
        /// </summary>
        public static event Action onReset;
        public static event Action<bool> onQualityChange;
        public static bool debugInfo = false;
        /// <summary>
        /// 0 means the mode has not been read from PlayerPrefs yet; the lowEndMode getter fills it
        /// on first use.
        /// </summary>
        private static int _lowEndMode = 0;
        /// <summary>
        /// Native screen size, captured by the first SetResolution call while still zero, so later
        /// modes always scale from it rather than from an already reduced size.
        /// </summary>
        private static UnityEngine.Vector2 _resolution = UnityEngine.Vector2.zero;

		private bool _debug;
		private bool _configDebug;
		private bool _InviteCodeSwitch = false;
		public bool BigHeadMode = true;
		public bool TemporaryCloseStoreCoinPage = true;
		public bool SendLeaveResumeMsg = true;	// KFA-5629 切換網路重發，但是如果玩家秒殺重進，就會發兩次登入。故改成只有玩家發動過遊戲內操作後，才會發送leave/resume

        private MessageHandler _msgHandler;
		private PlayerData _selfData = new PlayerData();
		private ActivityData _activityData = new ActivityData();
		private HashSet<string> _flags = new HashSet<string>();
		private string _mode = string.Empty;
		private string _language = string.Empty;

		// Sound
		private bool _soundOff = true;

		// Url
		private string _assetsURL = string.Empty;
		private string _gameURL = string.Empty;
		private string _portalURL = string.Empty;
		private string _remoteNotificationURL = string.Empty;
		private string _fanPageURL = string.Empty;
		private string _fanPageID = string.Empty;
		private string _suerveyURL = string.Empty;
		private string _reportIssue = string.Empty;
		private string _appraiseURL = string.Empty;
		private string _newBundleName = string.Empty;
		private string _areaURL = string.Empty;

        public static bool combineMesh = false;

		#region Singleton

		private GameApp()
		{
		}

		/// <summary>
		/// Created once during type initialization; the private constructor keeps this the only
		/// instance.
		/// </summary>
		private static readonly GameApp _instance = new GameApp();

		public static GameApp Instance
		{
			get
			{
				return _instance;
			}
		}

		#endregion Singleton

		public static bool IsControllerMenuShowed { get; set; }

		public bool Initialized
		{
			get
			{
				return _Initialized;
			}
		}

		public PlayerData SelfData
		{
			get
			{
				return _selfData;
			}
		}

		public ActivityData ActivityData
		{
			get
			{
				return _activityData;
			}
		}

		public HashSet<string> Flags
		{
			get
			{
				return _flags;
			}
		}

		public bool CheckFlag(string val)
		{
			return this._flags.Contains(val);
		}

		public string Mode
		{
			get
			{
				return _mode;
			}
		}

		public PlatformKind Platform
		{
			get
			{
				return _platform;
			}
		}

		public OperatorKind Operator
		{
			get
			{
				return _operator;
			}
		}

		public bool IsOnNet
		{
			get
			{
				return _operator == OperatorKind.OnNet;
			}
		}

		public bool IsQualeZa
		{
			get
			{
				return _operator == OperatorKind.QualeZa;
			}
		}

		public bool IsUnityGame
		{
			get
			{
				return _operator == OperatorKind.UnityGame;
			}
		}

		public bool IsHERO
		{
			get
			{
				return _operator == OperatorKind.HERO;
			}
		}

        public bool IsQualeZaUN
        {
            get
            {
                return _operator == OperatorKind.QualeZa_UN;
            }
        }

		public bool ShowBulletin
		{
			get;
			set;
		}

		public bool ShowPopBulletin
		{
			get;
			set;
		}

		public string Language
		{
			get
			{
				// An empty Language in the config falls back to ServerInterface.GetLanguage on
				// every read.
				return string.IsNullOrEmpty(_language) ? ServerInterface.GetLanguage() : _language;
			}
		}

        public static bool lowEnd
        {
            get
            {
                return _lowEnd;
            }

            // Raises onQualityChange with the new value on every set, even when it equals the old
            // one.
            set
            {
                _lowEnd = value;

                if (onQualityChange != null)
                {
                    onQualityChange(value);
                }
            }
        }

		public static int lowEndMode
		{
			get {
                // On first read, a stored value of 0 (or none) is replaced by 1, or by 3 when the
                // device lacks OpenGL ES 3 support; the result is cached so later reads skip
                // PlayerPrefs.
                if (_lowEndMode == 0)
                {
                    if (PlayerPrefs.GetInt("LowEndMode", 0) == 0)
                    {
                        PlayerPrefs.SetInt("LowEndMode", 1);
                        if (!AndroidCommonMethod.IsSupportOpenGLES3())
                        {
                            PlayerPrefs.SetInt("LowEndMode", 3);
                        }
                    }
                    _lowEndMode = PlayerPrefs.GetInt("LowEndMode", 0);
                }
                return _lowEndMode;
            }
			set
			{
				// Only an actual change reloads the current scene; the new mode is saved and the
				// resolution applied either way.
				if (_lowEndMode != value)
				{
					Application.LoadLevel(Application.loadedLevel);
				}
				PlayerPrefs.SetInt ("LowEndMode", value);
                _lowEndMode = value;
				SetResolution (value);
            }
		}

		/// <summary>
		/// Mode 1 restores the native size; modes 2 and 3 cap the height at 640 and 540, scaling
		/// the width to keep the aspect: native 1920x1080 gives 1137x640 in mode 2 and 960x540 in
		/// mode 3. Any other mode leaves the screen unchanged.
		/// </summary>
		public static void SetResolution(int mode)
		{
			if (_resolution == Vector2.zero)
			{
				_resolution.x = Screen.width;
				_resolution.y = Screen.height;
			}

			switch (mode)
			{
			case 1:
				Screen.SetResolution((int)_resolution.x, (int)_resolution.y, true);
				break;
			case 2:
				if (_resolution.y > 640)
				{
					Screen.SetResolution((int)(_resolution.x * 640 / _resolution.y), 640, true);
				}
				else
				{
					Screen.SetResolution((int)_resolution.x, (int)_resolution.y, true);
				}
				break;
			case 3:
				if (_resolution.y > 540)
				{
					Screen.SetResolution((int)(_resolution.x * 540 / _resolution.y), 540, true);
				}
				else
				{
					Screen.SetResolution((int)_resolution.x, (int)_resolution.y, true);
				}
				break;
			}
		}

		/// <summary>
		/// for editor用，改成可設定
		/// </summary>
		public bool IsDebug
		{
			get
			{
				return this._debug;
			}
		}

		/// <summary>
		/// for editor用，改成可設定
		/// </summary>
		public bool IsConfigDebug
		{
			get
			{
				return this._configDebug;
			}
		}

		public bool IsSoundOff
		{
			get
			{
				return _soundOff;
			}
		}

		public string AssetURL
		{
			get
			{
				return _assetsURL;
			}
		}

		public bool IsAssetBundleEnabled
		{
			get
			{
				return !string.IsNullOrEmpty(this._assetsURL);
			}
		}

		public string GameURL
		{
			get
			{
				return _gameURL;
			}
		}

		public string PortalURL
		{
			get
			{
				return _portalURL;
			}
			set
			{
				_portalURL = value;
			}
		}

		public string RemoteNotificationURL
		{
			get
			{
				return _remoteNotificationURL;
			}
		}

		public string FanPageURL
		{
			get
			{
				return _fanPageURL;
			}
		}

        public string FanPageID
        {
            get
            {
                return _fanPageID;
            }
        }

        public string SurveyURL
        {
            get {
                return _suerveyURL;
            }
        }

        public string ReportIssueURL
        {
            get {
                return _reportIssue;
            }
        }

        public string AppraiseURL
        {
            get
            {
                return _appraiseURL;
            }
        }

        public string NewBundleName
        {
            get {
                return _newBundleName;
            }
        }

        public string AreaURL
        {
            get {
                return _areaURL;
            }
        }

        // 用区域账号登陆
        public bool UseAreaLogin
        {
            get {
                return String.Empty != _areaURL;
            }
            
        }

		public bool InviteCodeSwitch
		{
			get {
				return _InviteCodeSwitch;
			}
		}

		public static float iOSVersion
		{
			// Strips the "iPhone OS " prefix and parses only the part before the first dot, so
			// "iPhone OS 9.3.2" gives 9; non-iOS platforms get -1, and an unparsable major part
			// gives 0.
			get
			{
				Debug.Log("SystemInfo.operatingSystem = " + SystemInfo.operatingSystem);
				float osVer = -1;
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					string ver = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
					float.TryParse(ver.Split('.')[0], out osVer);
				}

				return osVer;
			}
		}

		public MessageHandler MsgHandler
		{
			get
			{
				return _msgHandler;
			}
		}

		public string DataPath
		{
			get
			{
				return Application.persistentDataPath + "/";
			}
		}

		public bool Event_ACupOfCoffee{get;set;}

		public void Initialize()
		{
			// Repeat calls after a successful load do nothing; after a failed load Initialized
			// stays false, so a later call runs everything again, including the handler
			// registrations below.
			if (this._Initialized)
				return;

			// 'Escape' is reserved key.
			CommandLine.commandHandler += delegate(string[] command)
			{
				// Only the first word is checked, case-insensitively; the handler returns true for
				// commands it consumed and false otherwise, and bhm and low toggle BigHeadMode and
				// lowEnd.
				string cmd = command[0].ToLower();

				if (cmd == "?")
				{
					CommandLine.Help("bigheadmode | bhm", "Switch the \"big head mode for KF\" on or off.");
					CommandLine.Help("lowend | low", "Switch the \"low-end quality\" on or of.");
				}
				else if (cmd == "bigheadmode" || cmd == "bhm")
				{
					bool tf = !this.BigHeadMode;
					this.BigHeadMode = tf;
					Debug.Log(string.Format("big head mode: {0}", tf));
				}
				else if (cmd == "lowend" || cmd == "low")
				{
					bool tf = !GameApp.lowEnd;
					GameApp.lowEnd = tf;
					Debug.Log(string.Format("low end mode: {0}", tf));
				}
				else
				{
					return false;
				}

				return true;
			};

			// The config load counts as successful only when PortalUrl is set; the MessageHandler
			// and Initialized flag are set only in that case, so MsgHandler stays null after a
			// failure.
			if (this._LoadConfig())
			{
				#region part 1 network setting

				// setting network
				this._msgHandler = new MessageHandler(this.GameURL);
				WebService.CWebService.DebugParam = this.IsConfigDebug;

				#endregion part 1 network setting

				// The key index is the operator's enum value minus one.
				GooglePlay.SetCurrentKey((int)Instance.Operator - 1);

				CommandLine.UseName("Game");

				this._Initialized = true;
			}
			else
			{
				Debug.LogError("Failed to load config. Please check your config settings!!!");
			}

			// On resume the server time is resynced only for a logged-in player (Account above 0)
			// whose state is ready, so resumes before login send nothing.
			CDaemon.onApplicationPause += delegate(bool pause)
			{
				// resume later than startup
				if (!pause && SelfData.Account > 0 && SelfData.PlayerStateReady)
				{
					MsgHandler.Send("player/sync_time", null, null, true);
				}
			};

			GameController.Initialize();

			// Back and Pause both include Escape; Pause also takes Start.
			Dictionary<string, KeyBind> keyMap = new Dictionary<string, KeyBind>
			{
				{ "Dodge", new KeyBind(JoyKey.A, KeyCode.Space) },
				{ "Skill", new KeyBind(JoyKey.B) },
				{ "Attack", new KeyBind(JoyKey.X) },
				{ "Fever", new KeyBind(JoyKey.Y) },
				{ "Change1", new KeyBind(JoyKey.LB, JoyKey.LT) },
				{ "Change2", new KeyBind(JoyKey.RT) },
				{ "Helper", new KeyBind(JoyKey.RB) },
				{ "Back", new KeyBind(KeyCode.Escape, JoyKey.Select) },
				{ "Pause", new KeyBind(KeyCode.Escape, JoyKey.Select, JoyKey.Start) },
			};

			GameController.SetConfig(new KeyBindMap(keyMap), JoyNum.All, true, false);
		}

		private void OnApplicationPause(bool pauseStatus)
		{

		}

		/// <summary>
		/// Reads Config/Config, selects the block named by Mode, then fills the URL, debug, sound,
		/// platform, operator, language and flag settings; returns true only when PortalUrl is
		/// non-empty.
		/// </summary>
		private bool _LoadConfig()
		{
			TextAsset txtAsset = Resources.Load("Config/Config") as TextAsset;
			GLib.GUtConfiguration config = new GLib.GUtConfiguration();
			config.AppendString(txtAsset.text);

			// Flags read before the block is selected are merged with those read after it near the
			// end of this method.
			List<string> flags = config.GetParams("Flags");
			_mode = config.GetExt("Mode", string.Empty);
			config.SelectBlock(_mode);
			this._assetsURL = config.GetExt("AssetsURL", string.Empty);
			// A non-empty asset URL gets the "Android/" folder appended, the same suffix
			// SetAssetUrl adds.
			if (!string.IsNullOrEmpty(this._assetsURL))
			{
				this._assetsURL += "Android/";
			}

			this._portalURL = config.GetExt("PortalUrl", string.Empty);
			this._gameURL = config.GetExt("GameUrl", string.Empty);

			// IsDebug follows the Unity debug-build setting, while IsConfigDebug comes from the
			// config.
			_debug = Debug.isDebugBuild;
			_configDebug = config.GetExt("Debug", false);
			_soundOff = config.GetExt<bool>("SoundOff", false);
			// The platform defaults to iOS or Android according to the runtime, and the operator
			// defaults to QualeZa.
			_platform = ParseEnum<PlatformKind>(config.GetExt("Platform", string.Empty), (Application.platform == RuntimePlatform.IPhonePlayer) ? PlatformKind.iOS : PlatformKind.Android);
			_operator = ParseEnum<OperatorKind>(config.GetExt("Operator", string.Empty), OperatorKind.QualeZa);
			_fanPageURL = config.GetExt("FanPageURL", "https://www.facebook.com/KungFuAllStarsApp");
			// The fan page id is a fixed value, not read from config.
			this._fanPageID = "YOUR_FACEBOOK_PAGE_ID";
            this._suerveyURL = config.GetExt("SurveyURL", "https://docs.google.com/forms/d/YOUR_FORM_ID/viewform");
            this._reportIssue = config.GetExt("ReportIssue", "https://support.example/service-CSR.html");

			_language = config.GetExt("Language", string.Empty);
			_remoteNotificationURL = config.GetExt("RemoteNotificationURL", string.Empty);
			_appraiseURL = config.GetExt("AppraiseURL", string.Empty);

			_areaURL = config.GetExt("AreaURL", string.Empty);
			this._InviteCodeSwitch = config.GetExt("InviteCodeSwitch", false);
			flags.AddRange(config.GetParams("Flags"));

			// The Contains check skips flags already present, so a flag listed in both places is
			// stored once.
			foreach (string flag in flags)
			{
				if (!this.Flags.Contains(flag))
					this.Flags.Add(flag);
			}
			Debug.Log("TimeZone:" + ServerInterface.GetLocalTimeZoneId());
			return !string.IsNullOrEmpty(this._portalURL);
		}

		/// <summary>
		/// Always appends "Android/", matching _LoadConfig, so callers pass the base URL without
		/// it.
		/// </summary>
		public void SetAssetUrl(string asset_url)
		{
			this._assetsURL  = asset_url + "Android/";
			Debug.Log("assetsURL : " + this._assetsURL);
		}

		/// <summary>
		/// Also updates the live MessageHandler's base URL when one exists, so later requests go to
		/// the new server.
		/// </summary>
		public void SetGameUrl(string game_url)
		{
			this._gameURL = game_url;
			if (_msgHandler != null)
				_msgHandler.BaseURL = game_url;
			Debug.Log("gameURL : " + this._gameURL);
            Debug.Log("status:" + CWebCommon.IsConnectedToInternet);
		}

		public void SetAppraiseUrl(string appraise_url)
		{
			this._appraiseURL = appraise_url ;
			Debug.Log("assetsURL : " + this._appraiseURL);
		}

		/// <summary>
		/// Set new bundle name to openUrl
		/// </summary>
		/// <param name="bundleName">Bundle name.</param>
		public void SetNewBundleName(string bundleName)
		{
			this._newBundleName = bundleName ;
			Debug.Log("newBundleName : " + this._newBundleName);
		}

		/// <summary>
		/// Returns PlatformKind.None for an empty or unparsable string, logging a warning in the
		/// latter case.
		/// </summary>
		private PlatformKind ParseOperator(string format)
		{
			PlatformKind op = PlatformKind.None;

			if (!string.IsNullOrEmpty(format))
			{
				try
				{
					op = (PlatformKind)Enum.Parse(typeof(PlatformKind), format);
				}
				catch (Exception e)
				{
					Debug.LogWarning("Failed to parse \"Operator\", " + e.ToString());
				}
			}

			return op;
		}

		/// <summary>
		/// Enum.Parse is case-sensitive here; an empty or unmatched name keeps defaultValue and
		/// logs a warning, so "Android" parses but "android" falls back.
		/// </summary>
		private T ParseEnum<T>(string format, T defaultValue)
		{
			T val = defaultValue;

			if (!string.IsNullOrEmpty(format))
			{
				try
				{
					val = (T)Enum.Parse(typeof(T), format);
				}
				catch (Exception e)
				{
					Debug.LogWarning(string.Format("Failed to parse {0}, {1}", format, e.ToString()));
				}
			}

			return val;
		}

		/// <summary>
		/// Opens the store or rating page for the current platform: QuickSDK and unlisted platforms
		/// open AppraiseURL only when it is set, iOS does nothing, and a few platforms open fixed
		/// pages.
		/// </summary>
		public void ShowAppPage()
		{
			Debug.Log("ShowAppPage");
			switch (GameApp.Instance.Platform)
			{
			case PlatformKind.QuickSDK:
				if (!string.IsNullOrEmpty(GameApp.Instance.AppraiseURL))
				{
					Application.OpenURL(GameApp.Instance.AppraiseURL);
				}
				break;
			case PlatformKind.iOS:
				break;
			case PlatformKind.Hami:
				CDaemon<HamiMarket>.Instance.Initialize();
				if (CDaemon<HamiMarket>.Instance.checkUpdate() == 1)
				{
					// Perform application upgrade
					Application.OpenURL("http://apps.emome.net/plaza/softIntro.jsp?id=0300012201");
				}
				else
				{
					// 檢查Hami Market是否已安裝。未安裝則顯示Hami Market下載頁面
					Application.OpenURL("hamiapps://details?id=0300012201");
				}
				break;
			case PlatformKind.GooglePlay:
				// The market opens on this app's own package unless NewBundleName names a
				// different package, in which case that package's page opens.
				if(string.IsNullOrEmpty(GameApp.Instance.NewBundleName) || GameApp.Instance.NewBundleName == AndroidCommonMethod.GetPackageName())
				{
					AndroidCommonMethod.OpenMarket();
				}
				else
				{
					AndroidCommonMethod.OpenMarket(NewBundleName);
				}
				break;
			case PlatformKind.Tstore:
				Application.OpenURL("http://tsto.re/0000653389");
				break;
			case PlatformKind.UC:
				Application.OpenURL("http://www.9game.cn/game/detail_535480.html");
				break;
			default:
				if (!string.IsNullOrEmpty(GameApp.Instance.AppraiseURL))
				{
					Application.OpenURL(GameApp.Instance.AppraiseURL);
				}
				break;
			}
		}

		/// <summary>
		/// onReset fires first, while the old data is still in place; afterwards fresh PlayerData
		/// and ActivityData objects replace the old ones, so references taken earlier keep pointing
		/// at the old session.
		/// </summary>
		public void ResetData()
		{
            if (onReset != null)
            {
                onReset();
            }

            _selfData = new PlayerData();
			_activityData = new ActivityData();

			// Asset loads, music and sound assets are released here, before the explicit
			// GC.Collect at the end.
			ABAssetModel.CancelAll();
			GameAudioManager.StopMusic();
			GameAudioManager.UnloadSoundAssets();
			GameAudioManager.UnloadMusicAssets();

			// 清理剪刀手
			CardButton.AssetModel.UnloadAllAsset(true);

			// 播放不到两分钟就会变成52mb，清理后跌回49~52mb
			System.GC.Collect();
		}

		public void BackToLogin()
		{
			Debug.Log("BackToLogin");
			// MsgHandler exists only after a successful Initialize, so logout is sent only then.
			if (this.Initialized)
			{
				MsgHandler.Logout();
			}

			// Outside UpdatePage the session data is reset and that scene loaded; already on
			// UpdatePage, pages are popped with PopPagesTo(2) and the data is not reset.
			if (Application.loadedLevelName != "UpdatePage")
			{
				ResetData();
				Application.LoadLevel("UpdatePage");
			}
			else
			{
				UpdatePage.Instance.PageManager.PopPagesTo(2);
			}
		}

		public string PlayerInitType
		{
			get
			{
				// The PlayerInitV2 flag from config switches to the V2 key; PlayerTrainingDataKey
				// below follows the same flag.
				string tmpPlayerInitType = "PlayerInitialData";
				if(GameApp.Instance.Flags.Contains("PlayerInitV2"))
				{
					tmpPlayerInitType = "PlayerInitialDataV2";
				}
				
				return tmpPlayerInitType;
			}
		}
		
		public string PlayerTrainingDataKey
		{
			get
			{
				string tmpPlayerTrainingType = "PlayerTrainingCardData";
				if(GameApp.Instance.Flags.Contains("PlayerInitV2"))
				{
					tmpPlayerTrainingType = "PlayerTrainingCardDataV2";
				}
				
				return tmpPlayerTrainingType;
			}
		}

        /// <summary>
        /// Gets identifier之後存在PlayerPrefs, GUID
        /// </summary>
        /// <returns>The machine I.</returns>
        public string GetMachineID()
        {
            // 產生機器Guid
            string MachineID = PlayerPrefs.GetString("IdentifierID", string.Empty);
            // The GUID is created once and stored under IdentifierID, so later calls and later
            // sessions return the same id until PlayerPrefs is cleared.
            if (MachineID == string.Empty)
            {
                //產生並存檔
                MachineID = System.Guid.NewGuid().ToString();
                PlayerPrefs.SetString("IdentifierID", MachineID);
            }

            return MachineID;
        }
    }
}

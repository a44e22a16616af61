// The start: does the engine's part for the game and no more. It registers the build scenes and the root
// objects each scene starts with (the components the game starts from, with their bound fields), runs the
// frame loop in real time from the first scene, and hands each line typed on standard input to the game's
// own console (CommandLine.Execute: sendmsg, call, goto, ? ...) on the main loop, as the keyboard reaches
// CommandLineUI; the touch screen's part is typed too (press, release, tap, drag). End of input quits.
using System;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			UnityEngine.Debug.isDebugBuild = true;
			EngineLoop.RealTime = true;
			RegisterScenes();

			Thread input = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
			input.Start();

			EngineLoop.LoadFirstScene();
			CommandLine.commandHandler += Touch;
			while (!EngineLoop.QuitRequested)
				EngineLoop.Step();
			return 0;
		}

		// ConstData.scenes, in build order, and what each scene starts with.
		public static void RegisterScenes()
		{
			EngineLoop.RegisterScenes("LOGOScene", "UpdatePage", "MainPage", "FightingPage", "PvP", "RealTimeScene");
			EngineLoop.RegisterSceneBuilder("LOGOScene", BuildLogoScene);
			EngineLoop.RegisterSceneBuilder("UpdatePage", () => new GameObject("UpdatePage").AddComponent<UpdatePage>().rootPanel = UIRoot("UI Root", "Panel"));
			EngineLoop.RegisterSceneBuilder("MainPage", BuildMainPage);
			EngineLoop.RegisterSceneBuilder("FightingPage", BuildFightingPage);
			EngineLoop.RegisterSceneBuilder("RealTimeScene", BuildRealTimeScene);
		}

		// Each line goes to the game's console on the next frame.
		static void ReadInput()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string command = line.Trim();
				if (command.Length > 0)
					EngineLoop.Post(() =>
					{
						Debug.Log("> " + command);
						if (!CommandLine.Execute(command))
							Debug.LogWarning("not done: " + command);
					});
			}
			EngineLoop.Post(Application.Quit);
		}

		// ---- the touch screen ----

		// Typed touches on objects named as sendmsg names them (or t, the console's last value), handed on as NGUI's
		// UICamera hands on a real touch: the touched object and the place (UICamera.hoveredObject, currentTouch,
		// lastWorldPosition, lastTouchPosition), then OnPress(true); lifted, OnPress(false) and OnClick; dragged,
		// OnDragStart, OnDrag onto the other object, OnDragEnd, OnPress(false) and OnDrop on the object under its end.
		static bool Touch(string[] command)
		{
			string name = command[0].ToLower();
			if (name == "?")
			{
				CommandLine.Help("press", "Touch an object and hold: press <object | t> [x y] (a place in the object's own units).");
				CommandLine.Help("release", "Lift the held touch (OnPress false, OnClick).");
				CommandLine.Help("tap", "Touch an object and lift: tap <object | t> [x y].");
				CommandLine.Help("drag", "Drag an object onto another: drag <object | t> <onto object>.");
				return true;
			}
			if (name == "release")
				Release();
			else if (name != "press" && name != "tap" && name != "drag")
				return false;
			else if (command.Length < (name == "drag" ? 3 : 2) || Touched(command[1]) == null)
				Debug.Log("Usage: press | tap <object | t> [x y], drag <object | t> <onto object> (the object shown)");
			else
			{
				GameObject touched = Touched(command[1]);
				Vector3 place = command.Length > 3 && name != "drag" ? new Vector3(float.Parse(command[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(command[3], System.Globalization.CultureInfo.InvariantCulture), 0f) : Vector3.zero;
				TouchAt(touched, touched.transform.TransformPoint(place));
				UICamera.currentTouch.pressed = touched;
				UICamera.currentTouch.totalDelta = Vector2.zero;
				touched.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				if (name == "tap")
					Release();
				else if (name == "drag")
					Drag(touched, command[2]);
			}
			return true;
		}

		// The object shown of that name, or of the console's last value (t: a GameObject or a component)
		static GameObject Touched(string name)
		{
			Component component = CommandLine.target as Component;
			return name != "t" ? GameObject.Find(name) : component != null ? component.gameObject : CommandLine.target as GameObject;
		}

		// The touch over an object at a place of the world (the screen's point through the UI camera).
		static void TouchAt(GameObject go, Vector3 place)
		{
			UICamera.hoveredObject = UICamera.currentTouch.current = go;
			UICamera.lastWorldPosition = place;
			UICamera.lastTouchPosition = UICamera.currentTouch.pos = UICamera.currentCamera != null ? (Vector2)UICamera.currentCamera.WorldToScreenPoint(place) : (Vector2)place;
		}

		static void Release()
		{
			GameObject pressed = UICamera.currentTouch.pressed;
			UICamera.currentTouch.pressed = null;
			if (pressed == null)
				return;
			pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (pressed == UICamera.currentTouch.current)
				pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		// The object under the drag's end is looked up once the drag started (the pages show their places then).
		static void Drag(GameObject dragged, string ontoName)
		{
			UICamera.isDragging = true;
			dragged.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
			GameObject onto = GameObject.Find(ontoName);
			if (onto == null)
			{
				// not shown: the touch goes back onto the dragged object
				Debug.Log(string.Format("GameObjectName \"{0}\" not found", ontoName));
				onto = dragged;
			}
			Vector2 start = UICamera.currentTouch.pos;
			TouchAt(onto, onto.transform.position);
			UICamera.currentTouch.delta = UICamera.currentTouch.totalDelta = UICamera.currentTouch.pos - start;
			dragged.SendMessage("OnDrag", UICamera.currentTouch.delta, SendMessageOptions.DontRequireReceiver);
			dragged.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
			UICamera.isDragging = false;
			// a dragged copy (UIDragDropItem.cloneOnDrag) holds the touch from its start
			GameObject pressed = UICamera.currentTouch.pressed;
			UICamera.currentTouch.pressed = null;
			pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			onto.SendMessage("OnDrop", pressed, SendMessageOptions.DontRequireReceiver);
		}

		// ---- the scenes ----

		static void BuildLogoScene()
		{
			NewCamera("Main Camera").tag = "MainCamera";
			PlayLOGOScript script = new GameObject("PlayLOGOScript").AddComponent<PlayLOGOScript>();
			script.BgBlock = new GameObject("BgBlock");
			script.pelvoNoLogo = new GameObject("pelvoNoLogo");
		}

		static void BuildMainPage()
		{
			// the tutorial's manager, which the stage and battle code call without a check
			new GameObject("CourseManager").AddComponent<CourseManager>();
			global::Main main = new GameObject("Main").AddComponent<global::Main>();
			main.rootPanel = UIRoot("UI Root (2D)", "Anchor");
			main.modelRotaion = new AnimationCurve();
			// the UI fonts and the two dynamic fonts the language tab switches between (Chinese, Latin)
			UIFont font = Resources.Load("Font/NormalFont", typeof(UIFont)) as UIFont;
			main.uIFont = new System.Collections.Generic.List<UIFont> { font, font };
			main.TTF_Font = new System.Collections.Generic.List<Font> { new Font("Chinese"), new Font("Latin") };
			// the stage lists Main hands out on the way back from a battle (Main.LeaveFighting, RaidsPage)
			main.gameObject.AddComponent<BattlePageDataProvider>();
			main.gameObject.AddComponent<LegendPageDataProvider>();
			new GameObject("Background").transform.parent = main.rootPanel.transform;
			NewCamera("ModelCamera");
			// the models' names take taps through it (TopFrame.namecamera, DamageChartPage)
			NewCamera("NameCamera").AddComponent<UICamera>();
			NewCamera("InfoModelCamera");
		}

		static void BuildFightingPage()
		{
			GameObject camera = NewCamera("Main Camera");
			camera.tag = "MainCamera";
			// the battle camera's follow and its win shot (TELRIRELMainController.SetWinAni)
			camera.AddComponent<SmoothFollow>();
			// the HUD's camera, under the UI toolkit's root (the loading screen sizes itself from it; the damage
			// numbers and HP bars find it by its tag)
			GameObject hud = NewCamera("HUDCamera");
			hud.tag = "UICamera";
			hud.AddComponent<UICamera>();
			hud.transform.parent = new GameObject("UI Root (2D)").AddComponent<UIRoot>().transform;
			BuildBattleHud(hud.transform);
			BuildBattleLoadingPage(hud.transform);
			// the battle's page root (UIMain): the pages a battle opens, e.g. the gold store of a lost fight's revive
			// (HUDAskBuyGems.OnBuy), and its connecting and error boxes
			GameObject pages = new GameObject("UIMain");
			pages.transform.parent = hud.transform;
			pages.AddComponent<UIMain>().rootPanel = pages.AddComponent<UIPanel>();
			// the characters look the controller up by this name (CharAnimation, PvpNetworkView, RealTimeSelectRolePage)
			GameObject controller = new GameObject("MainController");
			controller.tag = "main_control";
			// the controller wakes first: its Awake makes the battle data that the states' Awake read
			controller.AddComponent<TELRIRELMainController>();
			// the battle's states start off: the controller turns on one at a time (loading first, after its fade-in)
			controller.AddComponent<TELRIRELLoadingState>().enabled = false;
			controller.AddComponent<TELRIRELFightingState>().enabled = false;
			TELRIRELTutorialState tutorial = controller.AddComponent<TELRIRELTutorialState>();
			tutorial.enabled = false;
			// the tutorial's arrow targets: the joystick's stick, which it watches every frame
			tutorial._Btn_Joystick = hud.transform.Find("HUD_Joystick/JoystickNGUI").gameObject;
			// the HUD parts its lines point at or hide (TELRIRELTutorialState._HUD), and the screen's tap that goes on
			tutorial._HUD_PCHead = hud.transform.Find("HUD_PlayerStats").gameObject;
			tutorial._Btn_NormalAttack = hud.transform.Find("HUD_GamePadButton/Btn1_NormalAttack").gameObject;
			tutorial._Btn_Dodge = hud.transform.Find("HUD_GamePadButton/Btn2_Dodge").gameObject;
			tutorial._Btn_MainSkill = hud.transform.Find("HUD_GamePadButton/Btn3_MainSkill").gameObject;
			tutorial._Btn_GroupSkill = hud.transform.Find("HUD_GamePadButton/Btn4_GroupSkill").gameObject;
			tutorial._Btn_Fever = hud.transform.Find("HUD_GamePadButton/Btn5_Fever").gameObject;
			tutorial._Btn_LevelOption = hud.transform.Find("HUD_LevelOption").gameObject;
			tutorial._HUD_Mission = hud.transform.Find("HUD_LevelInfo").gameObject;
			tutorial._HUD_Drop = hud.transform.Find("HUD_Rewards").gameObject;
			tutorial._Btn_AutoFight = hud.transform.Find("autofight").gameObject;
			tutorial._HUD_AutoFight = hud.transform.Find("Label_AutoFighting").gameObject;
			UIButtonMessage next = hud.transform.Find("AVG_Button").gameObject.AddComponent<UIButtonMessage>();
			next.target = controller;
			next.functionName = "NextScript";
			controller.AddComponent<ABFHUDController>();
			controller.AddComponent<TELRIRELTestMode>();
			// the auto-fight button's message to the controller
			UIButtonMessage auto = hud.transform.Find("autofight").gameObject.AddComponent<UIButtonMessage>();
			auto.target = controller;
			auto.functionName = "OnAutoFightingBtnClick";
		}

		// The battle HUD (Scene/FightingHUD): its objects, which TELRIRELMainController.Awake and the HUD's scripts
		// look up by name, go right under the HUD camera.
		static void BuildBattleHud(Transform camera)
		{
			GameObject view = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scene/FightingHUD"));
			while (view.transform.childCount > 0)
				view.transform.GetChild(0).parent = camera;
			UnityEngine.Object.Destroy(view);
			// the player states start after their slots' status panels (HUDSpecialState), which they hide at their start
			camera.Find("HUD_PlayerStats").gameObject.AddComponent<HUDPlayerState>();
		}

		// The battle's loading screen, whose widgets TELRIRELLoadingState.Awake takes from its collector by index:
		// 1 the progress slider, 12 and 20 textures, 22 and 23 sprites, 0, 2, 8, 11 and 13 plain objects, the rest labels.
		static void BuildBattleLoadingPage(Transform camera)
		{
			GameObject page = new GameObject("LoadingPage");
			page.transform.parent = camera;
			WidgetsCollector widgets = page.AddComponent<WidgetsCollector>();
			widgets.collects = new UnityEngine.Object[31];
			for (int i = 0; i < widgets.collects.Length; i++)
			{
				GameObject widget = new GameObject("Widget" + i);
				widget.transform.parent = page.transform;
				widgets.collects[i] = widget;
				if (i == 1)
				{
					widget.AddComponent<UISlider>();
					foreach (string part in new[] { "Background", "Foreground" })
					{
						GameObject sprite = new GameObject(part);
						sprite.transform.parent = widget.transform;
						sprite.AddComponent<UISprite>();
					}
				}
				else if (i == 12 || i == 20)
					widget.AddComponent<UITexture>();
				else if (i == 22 || i == 23)
					widget.AddComponent<UISprite>();
				else if (i != 0 && i != 2 && i != 8 && i != 11 && i != 13)
					widget.AddComponent<UILabel>();
			}
		}

		static void BuildRealTimeScene()
		{
			// the UI toolkit's root, which the pages look up by name (RealTimeSelectRolePage, CrossPvpSearchEnemyPage)
			UIPanel panel = UIRoot("UI Root (2D)", "Panel");
			RealTimeSceneController controller = new GameObject("RealTimeSceneController").AddComponent<RealTimeSceneController>();
			controller.RootPanel = panel;
			controller.UIRoot2D = panel.transform.root.gameObject;
			controller.GameLight1 = new GameObject("GameLight1");
			controller.GameLight1.AddComponent<Light>();
			controller.GameLight2 = new GameObject("GameLight2");
			controller.GameLight2.AddComponent<Light>();
			// the match's network: NetworkController and its message channel (PvpController), which the
			// controller's Start and the pages use at once
			new GameObject("PvpController", typeof(NetworkController), typeof(PvpController));
		}

		// The UI toolkit's root: root > Camera > panel; the panel is the scene's root panel.
		static UIPanel UIRoot(string rootName, string panelName)
		{
			GameObject root = new GameObject(rootName);
			root.AddComponent<UIRoot>();
			GameObject camera = NewCamera("Camera");
			camera.tag = "UICamera";
			camera.transform.parent = root.transform;
			camera.AddComponent<UICamera>();
			GameObject panel = new GameObject(panelName);
			panel.transform.parent = camera.transform;
			return panel.AddComponent<UIPanel>();
		}

		static GameObject NewCamera(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Camera>();
			return go;
		}
	}
}

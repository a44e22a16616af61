// The start: does the engine's part for the game and no more. It registers the build scenes and the root
// objects each scene starts with (the components the game starts from, with their bound fields), runs the
// frame loop in real time from the first scene, and hands each line typed on standard input to the game's
// own console (CommandLine.Execute: sendmsg, call, goto, ? ...) on the main loop, as the keyboard reaches
// CommandLineUI. End of input quits.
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
			new GameObject("Background").transform.parent = main.rootPanel.transform;
			NewCamera("ModelCamera");
			NewCamera("NameCamera");
			NewCamera("InfoModelCamera");
		}

		static void BuildFightingPage()
		{
			NewCamera("Main Camera").tag = "MainCamera";
			GameObject hud = NewCamera("HUDCamera");
			BuildBattleHud(hud.transform);
			GameObject controller = new GameObject("TELRIRELMainController");
			controller.tag = "main_control";
			controller.AddComponent<TELRIRELLoadingState>();
			controller.AddComponent<TELRIRELFightingState>();
			controller.AddComponent<TELRIRELTutorialState>();
			controller.AddComponent<ABFHUDController>();
			controller.AddComponent<TELRIRELTestMode>();
			controller.AddComponent<TELRIRELMainController>();
		}

		// The battle HUD's objects that TELRIRELMainController.Awake looks up by name, under the HUD camera.
		static void BuildBattleHud(Transform camera)
		{
			Func<string, GameObject> child = name =>
			{
				GameObject go = new GameObject(name);
				go.transform.parent = camera;
				return go;
			};
			foreach (string name in new[] { "HUD_Screen", "HUD_Bottom", "HUD_LevelInfo", "HUD_LevelOption", "autofight", "Label_AutoFighting",
				"HUD_DieMask", "HUD_DarkMask", "HUD_Replay", "HUD_SkillDemo", "HUD_NetworkPing" })
				child(name);
			child("HUD_PlayerStats").AddComponent<HUDPlayerState>();
			child("HUD_AlterPlayerStates").AddComponent<HUDAlterPlayerStates>();
			child("HUD_GamePadButton").AddComponent<HUDGamepadButton>();
			child("HUD_Joystick").AddComponent<HUDJoystickSizeCtrl>();
			child("HUD_ComboTip").AddComponent<HUDCombo>();
			child("HUD_Rewards").AddComponent<HUDPlayerRewards>();
			child("HUD_BossState").AddComponent<HUDBossState>();
			child("HUD_Msg").AddComponent<UIPanel>();
			GameObject autoLock = child("autofightLock");
			foreach (string name in new[] { "Label", "Lock" })
				new GameObject(name).transform.parent = autoLock.transform;
			autoLock.transform.Find("Label").gameObject.AddComponent<UILabel>();
			GameObject timeScale = child("TimeScaleBtn");
			GameObject timeScaleLabel = new GameObject("Label");
			timeScaleLabel.transform.parent = timeScale.transform;
			timeScaleLabel.AddComponent<UILabel>();
			child("autoLabel").AddComponent<UILabel>();
		}

		static void BuildRealTimeScene()
		{
			UIPanel panel = UIRoot("UI Root", "Panel");
			RealTimeSceneController controller = new GameObject("RealTimeSceneController").AddComponent<RealTimeSceneController>();
			controller.RootPanel = panel;
			controller.UIRoot2D = new GameObject("UIRoot2D");
			controller.GameLight1 = new GameObject("GameLight1");
			controller.GameLight1.AddComponent<Light>();
			controller.GameLight2 = new GameObject("GameLight2");
			controller.GameLight2.AddComponent<Light>();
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

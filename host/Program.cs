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
			EngineLoop.RegisterSceneBuilder("UpdatePage", () => new GameObject("UpdatePage").AddComponent<UpdatePage>().rootPanel = UIRoot());
			EngineLoop.RegisterSceneBuilder("MainPage", () => new GameObject("Main").AddComponent<global::Main>().rootPanel = UIRoot());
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

		static void BuildFightingPage()
		{
			NewCamera("Main Camera").tag = "MainCamera";
			NewCamera("HUDCamera");
			GameObject controller = new GameObject("TELRIRELMainController");
			controller.AddComponent<TELRIRELLoadingState>();
			controller.AddComponent<TELRIRELFightingState>();
			controller.AddComponent<TELRIRELTutorialState>();
			controller.AddComponent<ABFHUDController>();
			controller.AddComponent<TELRIRELTestMode>();
			controller.AddComponent<TELRIRELMainController>();
		}

		static void BuildRealTimeScene()
		{
			UIPanel panel = UIRoot();
			RealTimeSceneController controller = new GameObject("RealTimeSceneController").AddComponent<RealTimeSceneController>();
			controller.RootPanel = panel;
			controller.UIRoot2D = new GameObject("UIRoot2D");
			controller.GameLight1 = new GameObject("GameLight1");
			controller.GameLight1.AddComponent<Light>();
			controller.GameLight2 = new GameObject("GameLight2");
			controller.GameLight2.AddComponent<Light>();
		}

		// The UI toolkit's root: UI Root > Camera > Panel; the panel is the scene's root panel.
		static UIPanel UIRoot()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			GameObject camera = NewCamera("Camera");
			camera.tag = "UICamera";
			camera.transform.parent = root.transform;
			camera.AddComponent<UICamera>();
			GameObject panel = new GameObject("Panel");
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

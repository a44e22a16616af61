// The start: does the engine's part for the game and no more. It registers the build scenes and the root
// objects each scene starts with (the components the game starts from, with their bound fields), runs the
// frame loop in real time from the first scene, and hands each line typed on standard input to the game's
// own console (CommandLine.Execute: sendmsg, call, goto, ? ...) on the main loop, as the keyboard reaches
// CommandLineUI. The game's classes are named as the engine's scene files name them, so the host builds
// whatever part of the game is in the build. End of input quits.
using System;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		static MethodInfo s_Execute;

		public static int Main(string[] args)
		{
			Assembly game = Assembly.Load("Game");
			Type commandLine = game.GetType("CommandLine");
			s_Execute = commandLine != null ? commandLine.GetMethod("Execute", new[] { typeof(string) }) : null;

			Debug.isDebugBuild = true;
			EngineLoop.RealTime = true;
			// ConstData.scenes, in build order
			EngineLoop.RegisterScenes("LOGOScene", "UpdatePage", "MainPage", "FightingPage", "PvP", "RealTimeScene");
			EngineLoop.RegisterSceneBuilder("LOGOScene", BuildLogoScene);
			EngineLoop.RegisterSceneBuilder("UpdatePage", BuildUpdatePage);
			EngineLoop.RegisterSceneBuilder("MainPage", BuildMainPage);
			EngineLoop.RegisterSceneBuilder("FightingPage", BuildFightingPage);
			EngineLoop.RegisterSceneBuilder("RealTimeScene", BuildRealTimeScene);

			Thread input = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
			input.Start();

			EngineLoop.LoadFirstScene();
			while (!EngineLoop.QuitRequested)
				EngineLoop.Step();
			return 0;
		}

		// Each line goes to the game's console on the next frame.
		static void ReadInput()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string command = line.Trim();
				if (command.Length == 0)
					continue;
				EngineLoop.Post(() =>
				{
					if (s_Execute == null)
						Debug.LogError("the game's console (CommandLine) is not in the build");
					else if (!(bool)s_Execute.Invoke(null, new object[] { command }))
						Debug.LogWarning("not done: " + command);
				});
			}
			EngineLoop.Post(Application.Quit);
		}

		// ---- the scenes ----

		static void BuildLogoScene()
		{
			GameObject camera = NewCamera("Main Camera");
			camera.tag = "MainCamera";
			GameObject block = new GameObject("BgBlock");
			GameObject logo = new GameObject("pelvoNoLogo");
			Component script = Add(new GameObject("PlayLOGOScript"), "PlayLOGOScript");
			Bind(script, "BgBlock", block);
			Bind(script, "pelvoNoLogo", logo);
		}

		static void BuildUpdatePage()
		{
			Component page = Add(new GameObject("UpdatePage"), "UpdatePage");
			Bind(page, "rootPanel", UIRoot());
		}

		static void BuildMainPage()
		{
			Component main = Add(new GameObject("Main"), "Main");
			Bind(main, "rootPanel", UIRoot());
		}

		static void BuildFightingPage()
		{
			NewCamera("Main Camera").tag = "MainCamera";
			NewCamera("HUDCamera");
			GameObject controller = new GameObject("TELRIRELMainController");
			foreach (string state in new[] { "TELRIRELLoadingState", "TELRIRELFightingState", "TELRIRELTutorialState", "ABFHUDController", "TELRIRELTestMode" })
				Add(controller, state);
			Add(controller, "TELRIRELMainController");
		}

		static void BuildRealTimeScene()
		{
			Component panel = UIRoot();
			GameObject root2D = new GameObject("UIRoot2D");
			GameObject light1 = new GameObject("GameLight1");
			light1.AddComponent<Light>();
			GameObject light2 = new GameObject("GameLight2");
			light2.AddComponent<Light>();
			Component controller = Add(new GameObject("RealTimeSceneController"), "RealTimeSceneController");
			Bind(controller, "RootPanel", panel);
			Bind(controller, "UIRoot2D", root2D);
			Bind(controller, "GameLight1", light1);
			Bind(controller, "GameLight2", light2);
		}

		// The UI toolkit's root: UI Root > Camera > Panel; the panel is the scene's root panel.
		static Component UIRoot()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent("UIRoot");
			GameObject camera = NewCamera("Camera");
			camera.tag = "UICamera";
			camera.transform.parent = root.transform;
			camera.AddComponent("UICamera");
			GameObject panel = new GameObject("Panel");
			panel.transform.parent = camera.transform;
			return panel.AddComponent("UIPanel");
		}

		static GameObject NewCamera(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Camera>();
			return go;
		}

		static Component Add(GameObject go, string className)
		{
			return go.AddComponent(className);
		}

		// Sets a serialized field, as the scene file does.
		static void Bind(Component target, string field, object value)
		{
			if ((object)target == null)
				return;
			FieldInfo f = null;
			for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
				f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f == null)
				Debug.LogError(target.GetType().Name + " has no field " + field);
			else if (value != null && !f.FieldType.IsInstanceOfType(value))
				Debug.LogError(target.GetType().Name + "." + field + " is not a " + value.GetType().Name);
			else
				f.SetValue(target, value);
		}
	}
}

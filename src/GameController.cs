/*
 * Tracks keyboard and joystick input in Unity and answers button and axis queries by controller
 * number, raw button, abstract pad key or named action. Initialize builds the per-controller name
 * tables, loads saved key maps and hands Refresh to CDaemon to run every frame. Refresh copies the
 * current pressed set into lastButtons and rebuilds it, and the Down and Up queries compare those
 * two sets. Named actions resolve through a KeyBindMap and pad keys through a JoyKey-to-JoyButton
 * map, each picked by a name fallback chain and cached per JoyNum until ClearConfigCache runs.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using MiniJSON;
using JoyNumIndexer = System.Int32;

public class GameController {
	private static bool dumpKeys = false;
	private static bool initialized = false;
	private static float updateJoystickNamesTime = 0.0f;
	public static event Action<JoyNum, bool> OnWhichJoystickConnected;
	public static event Action<bool> OnJoystickConnected;
	
	/// <summary>
	/// Extra key codes that count as the listed key, checked by GetKey, GetKeyDown and GetKeyUp.
	/// For example, GetKey(Joystick1Button0) is also true while Keypad0 is held.
	/// </summary>
	private static Dictionary<KeyCode, KeyCode> remapping = new Dictionary<KeyCode, KeyCode> (new KeyCodeComparer ()) {
		{KeyCode.Return, (KeyCode)10},
		{KeyCode.Joystick1Button0, KeyCode.Keypad0},
		{KeyCode.Joystick1Button1, KeyCode.Keypad1},
		{KeyCode.Joystick1Button2, KeyCode.Keypad2},
		{KeyCode.Joystick1Button3, KeyCode.Keypad3},
		{KeyCode.Joystick1Button4, KeyCode.Keypad4},
		{KeyCode.Joystick1Button5, KeyCode.Keypad5},
		{KeyCode.Joystick1Button6, KeyCode.Keypad6},
		{KeyCode.Joystick1Button7, KeyCode.Keypad7},
		{KeyCode.Joystick1Button8, KeyCode.Keypad8},
		{KeyCode.Joystick1Button9, KeyCode.Keypad9},
		{KeyCode.Joystick1Button10, KeyCode.KeypadDivide},
		{KeyCode.Joystick1Button11, KeyCode.KeypadMultiply},
		{KeyCode.Joystick1Button12, KeyCode.KeypadMinus},
		{KeyCode.Joystick1Button13, KeyCode.KeypadPlus},
		{KeyCode.Joystick1Button14, KeyCode.KeypadEnter},
		{KeyCode.Joystick1Button15, KeyCode.KeypadPeriod},
	};

	/// <summary>
	/// Pad-key layout used when no stored key map matches the controller in GetKeyMap. SetKeyMap
	/// copies it when given a null map.
	/// </summary>
	private static Dictionary<JoyKey, JoyButton> defaultKeyMap = new Dictionary<JoyKey, JoyButton> (new JoyKeyComparer ()) {
		{JoyKey.A, JoyButton.Button0},
		{JoyKey.B, JoyButton.Button1},
		{JoyKey.X, JoyButton.Button2},
		{JoyKey.Y, JoyButton.Button3},
		{JoyKey.LB, JoyButton.Button4},
		{JoyKey.RB, JoyButton.Button5},
		{JoyKey.LT, JoyButton.Axis13_Plus},
		{JoyKey.RT, JoyButton.Axis12_Plus},
		{JoyKey.Select, JoyButton.Button11},
		{JoyKey.Start, JoyButton.Button10},
		{JoyKey.ThumbL, JoyButton.Button8},
		{JoyKey.ThumbR, JoyButton.Button9},
		{JoyKey.Up, JoyButton.Axis6_Minus},
		{JoyKey.Down, JoyButton.Axis6_Plus},
		{JoyKey.Left, JoyButton.Axis5_Minus},
		{JoyKey.Right, JoyButton.Axis5_Plus},
	};

	/// <summary>
	/// Stored key maps keyed by names such as "[One] Pad" or "[All] Default". LoadKeyMaps replaces
	/// this dictionary and SaveKeyMaps writes it to PlayerPrefs.
	/// </summary>
	private static Dictionary<string, Dictionary<JoyKey, JoyButton>> keyMaps = new Dictionary<string, Dictionary<JoyKey, JoyButton>> ();

	private static Dictionary<string, KeyBind> defaultKeyBinds = new Dictionary<string, KeyBind> {
		{"Horizontal", new KeyBind(JoyAxis.AxisX, KeyCode.A, true, KeyCode.D, KeyCode.LeftArrow, true, KeyCode.RightArrow, JoyKey.Left, true, JoyKey.Right)},
		{"Vertical", new KeyBind(JoyAxis.AxisY, true, KeyCode.S, true, KeyCode.W, KeyCode.DownArrow, true, KeyCode.UpArrow, JoyKey.Down, true, JoyKey.Up)},
		{"Submit", new KeyBind(KeyCode.Return, KeyCode.Space, JoyKey.A, JoyKey.Start)},
		{"Cancel", new KeyBind(KeyCode.Escape, JoyKey.Select, JoyKey.B)},
	};

	/// <summary>
	/// Final fallback for GetConfig when no stored config name matches.
	/// </summary>
	private static KeyBindMap defaultKeyBindMap = new KeyBindMap (defaultKeyBinds);

	private static KeyBindMapCollection configs = new KeyBindMapCollection ();

	/// <summary>
	/// Upper bound of the key scan that Refresh runs after Keys is read.
	/// </summary>
	public static int maxKeyCode = (int)KeyCode.Joystick4Button19;

	public static ReadOnlyCollection<string> Keys {
		// Reading this only sets a flag, so the returned list is the result of the previous scan.
		// The fresh scan runs on the next Refresh.
		get {
			dumpKeys = true;
			return keys.ToList().AsReadOnly();
		}
	}

	public static ReadOnlyCollection<Button> Buttons {
		get {
			return buttons.ToList().AsReadOnly();
		}
	}

	public static ReadOnlyCollection<string> Joysticks {
		get {
			return joysticks.ToList().AsReadOnly();
		}
	}

	public static bool Connected {
		// Reads the names cached by Refresh, not Unity directly, so it only changes once per
		// Refresh.
		get {
			for (int i = 0; i < joysticks.Length; i++)
				if (!string.IsNullOrEmpty (joysticks [i])) return true;
			return false;
		}
	}

	private static List<GameObject> focuses = new List<GameObject> ();
	private static HashSet<string> keys = new HashSet<string> ();
	private static HashSet<Button> buttons = new HashSet<Button> (new Button.Comparer ());
	private static HashSet<Button> lastButtons = new HashSet<Button> (new Button.Comparer ());
	/// <summary>
	/// Excludes one JoyNum value (All), so slot i belongs to controller JoyNum i + 1.
	/// </summary>
	private static int[] joystickIndex = new int[Enum.GetValues (typeof(JoyNum)).Length - 1];
	private static string[] joysticks = new string[Enum.GetValues (typeof(JoyNum)).Length - 1];
	/// <summary>
	/// Filled for every JoyNum value by Initialize. Lookups before Initialize throw
	/// KeyNotFoundException.
	/// </summary>
	static Dictionary<JoyNum, Dictionary<JoyButton, string>> buttonNames = new Dictionary<JoyNum, Dictionary<JoyButton, string>> (new JoyNumComparer ());
	static Dictionary<JoyNum, Dictionary<JoyAxis, string>> axisNames = new Dictionary<JoyNum, Dictionary<JoyAxis, string>> (new JoyNumComparer ());

	private static string ButtonName (JoyButton button, JoyNum joy = JoyNum.All) {
		return buttonNames [joy] [button];
	}

	private static string AxisName (JoyAxis axis, JoyNum joy = JoyNum.All) {
		return axisNames [joy] [axis];
	}

	/// <summary>
	/// Produces the axis name passed to Input.GetAxis, for example "One AxisX". Unity needs an
	/// input axis with that exact name in the project settings.
	/// </summary>
	private static string _AxisName (JoyAxis axis, JoyNum joy = JoyNum.All) {
		return string.Format ("{0} {1}", joy, axis);
	}

	public struct Button {
		private JoyNum joy;
		private JoyButton button;

		public Button (JoyNum joy, JoyButton button) {
			this.joy = joy;
			this.button = button;
		}

		public override string ToString () {
			return string.Format ("{0}_{1}", joy, button);
		}

		public struct Comparer : IEqualityComparer<Button> {
			public bool Equals (Button x, Button y) {
				return x.Equals (y);
			}

			public int GetHashCode (Button obj) {
				// Packs both fields into one number, for example joy 1 with button value 353 gives
				// 100353. Equality itself uses the struct's field-wise Equals.
				return (JoyNumIndexer)obj.joy * 100000 + (int)obj.button;
			}
		}
	}

	/// <summary>
	/// Indexed by the int value of ButtonEvent, so the order Hold, Down, Up here must match that
	/// enum.
	/// </summary>
	private static Func<KeyCode, bool>[] GetKeyHandler = new Func<KeyCode, bool>[] {
		GetKey,
		GetKeyDown,
		GetKeyUp,
	};

	private static Func<JoyButton, JoyNum, bool>[] GetButtonHandler = new Func<JoyButton, JoyNum, bool>[] {
		GetButton,
		GetButtonDown,
		GetButtonUp,
	};

	enum ButtonEvent {
		Hold,
		Down,
		Up,
	}

	public static bool isNGGamepadConnected = false;
	public static bool IsConnected {
		get {
			// Unlike Connected, this queries Unity on every call, looks only at the first name and
			// is also true when isNGGamepadConnected is set.
			return Input.GetJoystickNames ().Length > 0 && !string.IsNullOrEmpty (Input.GetJoystickNames () [0]) || isNGGamepadConnected;
		}
	}
	
	private static GameObject focus {
		get {
			// Destroyed GameObjects compare as false in Unity, so they are dropped and focus falls
			// back to the most recent living entry.
			focuses.RemoveAll (x => !x);
			return focuses.LastOrDefault ();
		}
		set {
			// Pushes only when the value differs from the current top, so setting the same object
			// twice leaves one entry.
			if (focus != value) focuses.Add(value);
		}
	}
	
	/// <summary>
	/// Takes the focus when nobody holds it or force is set, then reports whether go is now on top.
	/// </summary>
	public static bool GetFocus (GameObject go, bool force = false) {
		if (force || !focus) focus = go;
		return focus == go;
	}

	public static void Initialize () {
		// Repeated calls return at once, so handlers and the per-frame Refresh are registered only
		// once.
		if (initialized) return;
		initialized = true;

		foreach (JoyNum joy in Enum.GetValues(typeof(JoyNum))) {
			buttonNames [joy] = new Dictionary<JoyButton, string> (new JoyButtonComparer ());
			axisNames [joy] = new Dictionary<JoyAxis, string> (new JoyAxisComparer ());

			foreach (JoyButton button in Enum.GetValues(typeof(JoyButton))) {
				buttonNames [joy] [button] = string.Format ("{0}_{1}", joy, button);
			}

			foreach (JoyAxis axis in Enum.GetValues(typeof(JoyAxis))) {
				axisNames [joy] [axis] = _AxisName (axis, joy);
			}
		}

		// A controller appearing or leaving can change which named config and key map apply, so
		// both caches are cleared.
		OnWhichJoystickConnected += (joy, connect) => { ClearConfigCache (); };
		OnWhichJoystickConnected += (joy, connect) => { Debug.Log (string.Format ("OnJoystickConnected({0}, {1})", joy, connect), null); };
		// Unity's -1 keeps the screen awake while any controller is connected, and -2 restores the
		// system sleep setting.
		OnJoystickConnected += connect => { Screen.sleepTimeout = connect ? -1 : -2; };

		// Only key maps are loaded here. Named configs stay empty until LoadConfigs is called.
		LoadKeyMaps ();

		CDaemon.onApplicationQuit += () => SaveKeyMaps ();

		// The condition always returns true, so Refresh stays registered.
		CDaemon.WhileCallOnFrameEnd (() => true, Refresh);
	}

	private static readonly string[] emptyStringArray = new string[]{};
	private static string[] joystickNames = emptyStringArray;
	private static void Refresh () {
		// Runs the full key scan only on the first Refresh after Keys was read, then clears the
		// flag.
		if (dumpKeys) {
			dumpKeys = false;

			keys.Clear ();
			for (KeyCode key = 0; (int)key <= maxKeyCode; key++) {
				if (GetKey (key)) {
					keys.Add (key.ToString ());
				}
			}
		}

		// Captured before the joysticks array is updated, so the comparison at the end detects a
		// change in this call.
		bool wasConnected = Connected;

		// Keeps the previous frame's pressed set for GetButtonDown and GetButtonUp before the
		// current set is rebuilt.
		lastButtons.Clear ();
		foreach (var btn in buttons)
			lastButtons.Add (btn);
		buttons.Clear ();

		float nowTime = Time.realtimeSinceStartup;
		// Unity's joystick name list is reread at most once per second of real time, and the
		// previous array is reused in between.
		if (nowTime > updateJoystickNamesTime) {
			joystickNames = Input.GetJoystickNames ();
			bool empty = true;
			// The whole list is dropped only when every name is empty; the loop condition ends it
			// at the first non-empty name.
			for (int i = 0; i < joystickNames.Length && empty; i++) {
				empty = string.IsNullOrEmpty(joystickNames[i]);
			}
			if (empty) joystickNames = emptyStringArray;

			updateJoystickNamesTime = nowTime + 1f;
		}
		for (int i = 0; i < joysticks.Length; i++) {
			JoyNum joy = (JoyNum)(i + 1);
			
			bool wasTrue = !string.IsNullOrEmpty (joysticks [i]);
			bool isTrue = i < joystickNames.Length && !string.IsNullOrEmpty (joystickNames [i]);
			
			joysticks [i] = isTrue ? joystickNames [i] : string.Empty;
			if (isTrue != wasTrue) {
				// The events have no null check. Refresh is only registered by Initialize, which
				// always adds handlers first.
				OnWhichJoystickConnected (joy, isTrue);
			}

			// Controller One is still polled when no names are reported, so keyboard-mapped
			// joystick keys keep working.
			if (i >= joystickNames.Length && i > 0) continue;
			
			// With no controller names only the plain buttons up to Button19 are scanned. With
			// names present the axis-half buttons up to Axis20_Minus are scanned too.
			for (JoyButton button = JoyButton.Button0, end = (joystickNames.Length > 0 ? JoyButton.Axis20_Minus : JoyButton.Button19); button <= end; button++) {
				if (_GetButton (button, joy)) {
					buttons.Add (new Button (joy, button));
					// Every press is also recorded under JoyNum.All, so queries with the default
					// All mean any controller.
					buttons.Add (new Button (JoyNum.All, button));
				}
			}
		}

		if (Connected != wasConnected) {
			OnJoystickConnected (Connected);
		}
	}

	public static float GetAxis (JoyAxis axis, JoyNum joy = JoyNum.All, bool invert = false) {
		return Input.GetAxis (AxisName (axis, joy)) * (invert ? -1 : 1);
	}

	/// <summary>
	/// Sources are tried in a fixed order and the first hit wins: keyboard keys (only for All or
	/// One), raw joystick buttons, pad keys, then analog axes. A true flag on a digital source
	/// gives -1 and false gives +1. An axis is returned only when its magnitude exceeds 0.1, and 0
	/// means nothing matched.
	/// </summary>
	public static float GetAxis (string name, JoyNum joy = JoyNum.All) {
		KeyBindMap keyBindMap = GetConfig (joy);
		if (keyBindMap.ContainsKey (name)) {
			if (joy <= JoyNum.One) {
				foreach (var item in keyBindMap[name].keyCodes) {
					if (GetKey (item.Key))
						return item.Value ? -1 : 1;
				}
			}

			foreach (var item in keyBindMap[name].joyButtons) {
				if (GetButton (item.Key, joy))
					return item.Value ? -1 : 1;
			}

			foreach (var item in keyBindMap[name].joyKeys) {
				if (GetButton (item.Key, joy))
					return item.Value ? -1 : 1;
			}

			foreach (var item in keyBindMap[name].joyAxes) {
				var axis = GetAxis (item.Key, joy, item.Value);
				if (Mathf.Abs(axis) > 0.1f) {
					return axis;
				}
			}
		}

		return 0;
	}

	private static bool _GetButton (JoyButton button, JoyNum joy) {
		// Below 350 a button is read as a key code offset by 20 per controller, so Button3 on
		// controller 2 checks key code value 3 + 40. From 350 up, each axis gives two buttons: axisButtonIndex
		// = button - 350, axis = 1 + axisButtonIndex / 2, even axisButtonIndex means past +0.5, odd means past -0.5. So
		// 353 gives axisButtonIndex 3, axis 2, negative half.
		if (button < JoyButton.AxisX_Plus) {
			return GetKey ((KeyCode)((int)button + (int)joy * 20));
		} else {
			int axisButtonIndex = (int)button - (int)JoyButton.AxisX_Plus;
			float axis = Input.GetAxis (AxisName ((JoyAxis)(1 + axisButtonIndex / 2), joy));
			return axisButtonIndex % 2 == 0 ? axis > 0.5f : axis < -0.5f;
		}
	}

	/// <summary>
	/// Same source order as GetAxis(string) but without analog axes. Pad keys go through the
	/// controller's key map, and keys missing from that map are skipped.
	/// </summary>
	private static bool _GetButton (string name, JoyNum joy, ButtonEvent buttonEvent) {
		KeyBindMap keyBindMap = GetConfig (joy);
		if (keyBindMap.ContainsKey (name)) {
			if (joy <= JoyNum.One) {
				foreach (var item in keyBindMap[name].keyCodes) {
					if (GetKeyHandler [(int)buttonEvent] (item.Key)) {
						return true;
					}
				}
			}
			
			foreach (var item in keyBindMap[name].joyButtons) {
				if (GetButtonHandler [(int)buttonEvent] (item.Key, joy)) {
					return true;
				}
			}

			Dictionary<JoyKey, JoyButton> keyMap = GetKeyMap (joy);
			foreach (var item in keyBindMap[name].joyKeys) {
				if (keyMap.ContainsKey (item.Key)) {
					if (GetButtonHandler [(int)buttonEvent] (keyMap [item.Key], joy)) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reads the set Refresh built this frame, not Unity, so results stay constant between Refresh
	/// calls.
	/// </summary>
	public static bool GetButton (JoyButton button, JoyNum joy = JoyNum.All) {
		return buttons.Contains (new Button (joy, button));
	}

	public static bool GetButtonDown (JoyButton button, JoyNum joy = JoyNum.All) {
		Button target = new Button (joy, button);
		return !lastButtons.Contains (target) && buttons.Contains (target);
	}

	public static bool GetButtonUp (JoyButton button, JoyNum joy = JoyNum.All) {
		Button target = new Button (joy, button);
		return lastButtons.Contains (target) && !buttons.Contains (target);
	}
	
	public static bool GetButton (JoyKey key, JoyNum joy = JoyNum.All) {
		Dictionary<JoyKey, JoyButton> keyMap = GetKeyMap (joy);
		return keyMap.ContainsKey (key) && GetButton (keyMap [key], joy);
	}
	
	public static bool GetButtonDown (JoyKey key, JoyNum joy = JoyNum.All) {
		Dictionary<JoyKey, JoyButton> keyMap = GetKeyMap (joy);
		return keyMap.ContainsKey (key) && GetButtonDown (keyMap [key], joy);
	}
	
	public static bool GetButtonUp (JoyKey key, JoyNum joy = JoyNum.All) {
		Dictionary<JoyKey, JoyButton> keyMap = GetKeyMap (joy);
		return keyMap.ContainsKey (key) && GetButtonUp (keyMap [key], joy);
	}

	public static bool GetButton (string name, JoyNum joy = JoyNum.All) {
		return _GetButton (name, joy, ButtonEvent.Hold);
	}

	public static bool GetButtonDown (string name, JoyNum joy = JoyNum.All) {
		return _GetButton (name, joy, ButtonEvent.Down);
	}

	public static bool GetButtonUp (string name, JoyNum joy = JoyNum.All) {
		return _GetButton (name, joy, ButtonEvent.Up);
	}

	public static bool GetKey (KeyCode key) {
		return Input.GetKey(key) || (remapping.ContainsKey (key) && Input.GetKey (remapping [key]));
	}

	public static bool GetKeyDown (KeyCode key) {
		return Input.GetKeyDown (key) || (remapping.ContainsKey (key) && Input.GetKeyDown (remapping [key]));
	}

	public static bool GetKeyUp (KeyCode key) {
		return Input.GetKeyUp (key) || (remapping.ContainsKey (key) && Input.GetKeyUp (remapping [key]));
	}

	/// <summary>
	/// Gives "[joy] name" using the connected controller's cached name, or "Default" when the slot
	/// is empty or joy is All.
	/// </summary>
	public static string ConfigName (JoyNum joy = JoyNum.All) {
		string target = joy > 0 ? joysticks [(JoyNumIndexer)joy - 1] : null;
		return string.Format ("[{0}] {1}", joy, string.IsNullOrEmpty (target) ? "Default" : target);
	}

	static Dictionary<JoyNum, KeyBindMap> configCache = new Dictionary<JoyNum, KeyBindMap> (new JoyNumComparer ());

	/// <summary>
	/// Name fallback, for example joy One with "Pad" in slot 0: "[One] Pad", then "[All] Pad", then
	/// "[One] Default", then "[All] Default", then defaultKeyBindMap. The result is cached per joy
	/// until ClearConfigCache runs.
	/// </summary>
	static KeyBindMap GetConfig (JoyNum joy = JoyNum.All) {
		if (configCache.ContainsKey(joy)) {
			return configCache [joy];
		}

		// For All, the first two candidates are both built from slot 0.
		string name = joy > 0 ? ConfigName (joy) : string.Format ("[All] {0}", joysticks [0]);
		if (!configs.ContainsKey (name)) {
			name = string.Format ("[All] {0}", joysticks [Math.Max ((int)joy - 1, 0)]);
			if (!configs.ContainsKey (name)) {
				name = string.Format ("[{0}] Default", joy);
				if (!configs.ContainsKey (name)) {
					name = "[All] Default";
				}
			}
		}

		var value = (configs.ContainsKey (name)) ? configs [name] : defaultKeyBindMap;
		configCache [joy] = value;
		return value;
	}
	
	/// <summary>
	/// With merge, entries from the config currently in effect fill only names missing from
	/// keyBindMap. The passed map is modified and stored as-is. With setDefault the same instance
	/// is also stored under "[joy] Default".
	/// </summary>
	public static void SetConfig (KeyBindMap keyBindMap, JoyNum joy = JoyNum.All, bool merge = true, bool setDefault = false) {
		ClearConfigCache ();

		if (merge) {
			// The cache clear above is handed to CDaemon.CallAfterOneFrame, so this lookup can
			// still return the cached map.
			KeyBindMap value = GetConfig (joy);
			foreach (var item in value.keyBinds) {
				if (!keyBindMap.ContainsKey (item.Key))
					keyBindMap [item.Key] = item.Value;
			}
		}
		configs [ConfigName (joy)] = keyBindMap;
		if(setDefault && joy > 0) {
			configs [string.Format ("[{0}] Default", joy)] = keyBindMap;
		}
	}

	/// <summary>
	/// Stores under "[All] joystickName", which GetConfig checks for any controller slot reporting
	/// that name. Merge happens only when a map already exists under that name.
	/// </summary>
	public static void SetConfig (KeyBindMap keyBindMap, string joystickName, bool merge = true) {
		ClearConfigCache ();

		string name = string.Format("[All] {0}", joystickName);
		if (merge && configs.ContainsKey (name)) {
			KeyBindMap value = configs [name];
			foreach (var item in value.keyBinds) {
				if (!keyBindMap.ContainsKey (item.Key))
					keyBindMap [item.Key] = item.Value;
			}
		}
		configs [name] = keyBindMap;
	}

	public static void SaveConfigs (string prefix = "") {
		ClearConfigCache ();

		string key = "GameControllerConfigs";
		key = string.IsNullOrEmpty (prefix) ? key : prefix + '_' + key;
		PlayerPrefs.SetString (key, configs.ToString ());
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Any failure, including a missing or malformed string, returns false and leaves configs
	/// unchanged, because the assignment happens only after parsing succeeds.
	/// </summary>
	public static bool LoadConfigs (string prefix = "") {
		ClearConfigCache ();
		
		string key = "GameControllerConfigs";
		key = string.IsNullOrEmpty (prefix) ? key : prefix + '_' + key;

		try {
			configs = KeyBindMapCollection.FromJsonable (Json.Deserialize (PlayerPrefs.GetString (key)));
		} catch {
			return false;
		}
		return true;
	}

	static Dictionary<JoyNum, Dictionary<JoyKey, JoyButton>> keyMapConfigCache = new Dictionary<JoyNum, Dictionary<JoyKey, JoyButton>> (new JoyNumComparer ());

	/// <summary>
	/// Same fallback chain and caching as GetConfig, but over keyMaps, ending at defaultKeyMap.
	/// </summary>
	private static Dictionary<JoyKey, JoyButton> GetKeyMap (JoyNum joy = JoyNum.All) {
		if (keyMapConfigCache.ContainsKey (joy)) {
			return keyMapConfigCache [joy];
		}

		string name = joy > 0 ? ConfigName (joy) : string.Format ("[All] {0}", joysticks [0]);
		if (!keyMaps.ContainsKey(name)) {
			name = string.Format ("[All] {0}", joysticks [Math.Max ((int)joy - 1, 0)]);
			if (!keyMaps.ContainsKey(name)) {
				name = string.Format ("[{0}] Default", joy);
				if (!keyMaps.ContainsKey(name)) {
					name = "[All] Default";
				}
			}
		}

		var keyMap = keyMaps.ContainsKey (name) ? keyMaps [name] : defaultKeyMap;
		keyMapConfigCache [joy] = keyMap;
		return keyMap;
	}
	
	/// <summary>
	/// A null map becomes a copy of defaultKeyMap. With merge, the current map only fills keys the
	/// passed map lacks.
	/// </summary>
	public static void SetKeyMap (Dictionary<JoyKey, JoyButton> keyMap = null, JoyNum joy = JoyNum.All, bool merge = true, bool setDefault = false) {
		ClearConfigCache ();

		if (keyMap == null) keyMap = new Dictionary<JoyKey, JoyButton> (defaultKeyMap, new JoyKeyComparer());
		if (merge) {
			var value = GetKeyMap (joy);
			foreach (var item in value) {
				if (!keyMap.ContainsKey (item.Key))
					keyMap [item.Key] = item.Value;
			}
		}
		keyMaps [ConfigName (joy)] = keyMap;
		if(setDefault && joy > 0) {
			keyMaps [string.Format ("[{0}] Default", joy)] = keyMap;
		}
	}

	public static void SetKeyMap (Dictionary<JoyKey, JoyButton> keyMap, string joystickName, bool merge = true) {
		ClearConfigCache ();

		if (keyMap == null) keyMap = new Dictionary<JoyKey, JoyButton> (defaultKeyMap, new JoyKeyComparer());
		string name = string.Format("[All] {0}", joystickName);
		if (merge) {
			// Unlike SetConfig(string), merging here falls back to defaultKeyMap when no map is
			// stored under that name.
			var value = keyMaps.ContainsKey (name) ? keyMaps [name] : defaultKeyMap;
			foreach (var item in value) {
				if (!keyMap.ContainsKey (item.Key))
					keyMap [item.Key] = item.Value;
			}
		}
		keyMaps [name] = keyMap;
	}

	public static void SaveKeyMaps (string prefix = "") {
		ClearConfigCache ();
		
		string key = "GameControllerKeyMaps";
		key = string.IsNullOrEmpty (prefix) ? key : prefix + '_' + key;
		// Enum values are written as their names, which LoadKeyMaps parses back with
		// Util.ParseEnum.
		var data = keyMaps.ToDictionary(x => x.Key, x => x.Value.ToDictionary (y => y.Key.ToString (), y => y.Value.ToString ()));
		PlayerPrefs.SetString (key, Json.Serialize (data));
		PlayerPrefs.Save ();
	}

	public static bool LoadKeyMaps (string prefix = "") {
		ClearConfigCache ();
		
		string key = "GameControllerKeyMaps";
		key = string.IsNullOrEmpty (prefix) ? key : prefix + '_' + key;

		try {
			// A missing entry reads as "{}", which replaces keyMaps with an empty dictionary, so
			// every lookup falls back to defaultKeyMap.
			var data = Json.Deserialize (PlayerPrefs.GetString (key, "{}"));
			var value = new Dictionary<string, Dictionary<JoyKey, JoyButton>> ();
			// A non-object value gives null here, the foreach throws, and the catch returns false.
			// keyMaps is replaced only after every entry has parsed.
			foreach (var keyValue in data as Dictionary<string, object>) {
				var target = new Dictionary<JoyKey, JoyButton> (new JoyKeyComparer());
				foreach (var keyValue2 in keyValue.Value as Dictionary<string, object>) {
					target [Util.ParseEnum<JoyKey> (keyValue2.Key)] = Util.ParseEnum<JoyButton> (keyValue2.Value.ToString ());
				}
				value [keyValue.Key] = target;
			}
			keyMaps = value;
		} catch {
			return false;
		}
		return true;
	}

	private static void ClearConfigCache () {
		// Both caches are cleared inside the callback given to CDaemon.CallAfterOneFrame, not
		// during this call.
		CDaemon.CallAfterOneFrame (() => {
			configCache.Clear ();
			keyMapConfigCache.Clear ();
		});
	}
}

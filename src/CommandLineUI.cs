using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public class CommandLineUI : CDaemon<CommandLineUI> {

	bool _visible;
	public bool visible {
		get { return _visible; }
		private set { _visible = value && Debug.isDebugBuild; }
	}

	Rect guiRect = new Rect();
	[HideInInspector]
	public int guiDepth = -int.MaxValue;
	bool dragged = false;
	bool opened = false;
#if !UNITY_SILVERLINING || DEBUG
	bool drawFps = false;
	int maxInputHistoryCount = 100;
	public string input = string.Empty;
	bool autoFocus;
	bool focused;
	float dragHandleHeight = 9f;
	GUIStyle dragHandleStyle = new GUIStyle() { alignment = TextAnchor.LowerCenter };
	GUIStyle consoleStyle = new GUIStyle() { padding = new RectOffset(4, 4, 4, 4) };
	List<string> inputHistory = new List<string>();
	Vector2 scrollPosition;
	int inputHistoryIndex = 0;
	string lastLog = string.Empty;
	string lastInput = string.Empty;
	bool hasModal = false;
	bool keyboardDone = false;
	bool keyDown = false;
	bool needDrawAutoComplete;
	bool clickAutoComplete;

	Rect watchWindowRect;
	bool clickWatchWindow;
	List< string > removeWatchList = new List< string >();
	Dictionary< string, string > watchList = new Dictionary< string, string >();
	bool dragWatchWindow;

	float fps;
	float startTime;
	int frames;
	GUIStyle fpsStyle = new GUIStyle() { fontSize = 36, alignment = TextAnchor.UpperRight };

	float pressFrames = 0;
	float keyDownTime = 0;
	float displayTime = 0;
	GUIStyle playbackStyle  = new GUIStyle() { fontSize = 15, alignment = TextAnchor.UpperLeft };
	Color translucence = new Color( 1f, 1f, 1f, 0.5f );

	string playbackUsage = "<size={0}><b>\"P\"</b> : Pause/Play{1}<b>\"[\"</b> : Slow down{1}<b>\"]\"</b> : Speed up{1}<b>\"\\\"</b> : Step</size>";

	static float guiScale = 1f;
	static Matrix4x4 guiMatrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, new Vector3(guiScale, guiScale, 1) );
	public static float GuiScale {
		get { return guiScale; }
	}
	public static Matrix4x4 GuiMatrix {
		get { return guiMatrix; }
	}

	float checkNguiTime = 0;
	bool nguiInputFocused;
	FieldInfo nguiInputHasFocus = Type.GetType("UICamera") == null ? null : Type.GetType("UICamera").GetField("inputHasFocus");

	List< string > autoCompleteList = new List< string >();
	int autoCompleteIndex = 0;
	int autoCompleteStart = 0;
	Vector2 autoCompletePosition;
	Vector2 autoCompleteScroll;
	bool autoCompleteDragged;
	GUIStyle autoCompleteStyle = new GUIStyle() {
		alignment = TextAnchor.MiddleLeft, padding = new RectOffset( 0, 6, 3, 3 ),
		normal = new GUIStyleState() { textColor = new Color( 0.6f, 0.6f, 0.6f ) },
		active = new GUIStyleState() { textColor = new Color( 0.9f, 0.9f, 0.9f ), background = GUIExt.transparentPixel },
		hover = new GUIStyleState() { textColor = new Color( 0.8f, 0.8f, 0.8f ), background = GUIExt.transparentPixel },
	};

	static TouchScreenKeyboard _keyboard;
	static TouchScreenKeyboard keyboard {
		get { return _keyboard ?? (_keyboard = TouchScreenKeyboard.Open(null)); }
		set { _keyboard = value; }
	}
	public static string keyboardDebug {
		get { var k = keyboard;
			return k == null ? "null" : string.Format("\n\tactive: {0}\n\tdone: {1}\n\ttext: \"{2}\"\n\twasCanceled: {3}",
				k.active, k.done, k.text, k.wasCanceled ); }
	}

	GUIStyle boxStyle;

	public static bool DrawFPS { get { return CDaemon<CommandLineUI>.Instance.drawFps; } }
#endif

#region Static functions

	public static void SetUIScale( float scale ) {
		guiScale = scale;
		guiMatrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, new Vector3(guiScale, guiScale, 1) );
	}
#endregion
	public bool Toggle() {
#if ( UNITY_IOS || UNITY_ANDROID ) && !DEBUG
		return false;
#else
		StopAllCoroutines();
		dragged = opened = false;
		if ( !visible ) {
			CDaemon.CallAfterOneFrame(() => {
				StartCoroutine( OnOpened( 0.5f ) );
				focused = !(autoFocus = true);
			});
		} else {
			StartCoroutine( OnClosed() );
		}
		return visible;
#endif
	}
	public void Focus(string command = null) {
#if ( UNITY_IOS || UNITY_ANDROID ) && !DEBUG
		return;
#else
		if ( !visible ) Toggle();
		if ( command != null ) {
			if ( typingAnimationCoroutine != null ) {
				StopCoroutine( typingAnimationCoroutine );
				typingAnimationCoroutine = null;
			}
			typingAnimationCoroutine = StartCoroutine( TypingAnimation( command ) );
		}
		CDaemon.CallAfterOneFrame(() => {
			focused = !(autoFocus = true);
		});
#endif
	}
	Coroutine typingAnimationCoroutine;
	IEnumerator TypingAnimation(string text) {
		lastInput = input = string.Empty;
		autoCompleteList.Clear();
		if ( !string.IsNullOrEmpty( text ) ) {
			float duration = 0.3f;
			float timePassed = 0;
			while ( timePassed < duration ) {
				input = lastInput = ( keyboard.text =
					text.Substring(0, (int)Mathf.Lerp(0, text.Length, timePassed / duration))
				);
				yield return null;
				timePassed += Time.unscaledDeltaTime;
			}
			input = lastInput = (keyboard.text = text);
		}
		yield return null;
		typingAnimationCoroutine = null;
	}

	private void Awake() {
		enabled = Debug.isDebugBuild;
	}
	private void Start() {
#if ( !UNITY_IOS && !UNITY_ANDROID ) || DEBUG
		Action SetScale = () => {
			SetUIScale( guiScale = Mathf.Max( 1, (Screen.logicalDpi > 1
				&& Input.touchSupported ? Screen.logicalDpi : 132) / 132f ) );
		};
		Screen.onSetResolution += SetScale;
		SetScale();
		CDaemon<Swipe>.Instance.eventHandler += (o) => {
			float p0 = o.startPosition.y / guiScale;
			float r = guiRect.yMax;
			if ( hasModal || autoCompleteDragged || dragWatchWindow ) return;
			if ( !dragged && o.state == Swipe.states.touch_moved &&
				( ( !visible && p0 > -15 && p0 < 50 )
				|| ( visible && p0 > r - 50 && p0 < r + 50 ) ) && Mathf.Abs(o.angle) > 45 && Mathf.Abs(o.angle) < 135 ) {
				StartCoroutine( OnDragged() );
				return;
			}
			if ( o.swiped && o.swipeAngle > 30 && o.swipeAngle < 150
				&& ( dragged || ( !visible && p0 <= 50 ) ) ) {
				StartCoroutine( OnOpened() );
				return;
			}
			if ( o.swiped && o.swipeAngle < -30 && o.swipeAngle > -150
				&& ( dragged || ( visible && p0 >= r - 50 && p0 < r + 50 ) ) ) {
				StartCoroutine( OnClosed() );
				return;
			}
		};

		CommandLine.watchHandler = (cmd, output) => {
			if ( watchList.Count == 0 ) {
				watchWindowRect.x = watchWindowRect.y = 0;
				watchWindowRect.width = guiRect.width * 0.8f;
			}
			CDaemon.CallOnFrameEnd(() => {
				if ( !removeWatchList.Contains( cmd ) ) watchList[ cmd ] = output;
			});
		};

		CommandLine.commandHandler += (command) => {
			string commandL = command[0].ToLower();
			if ( commandL == "fps" ) {
				drawFps = !drawFps;
			} else if ( commandL == "bighead" ||  commandL == "dato" ) {
				Debug.Log( string.Format( "bighead {0}", (bigHead = !bigHead) ? "on" : "off" ) );
			} else if ( commandL == "watch" || commandL == "w" ) {
				if ( command.Length > 1 ) {
					Watch( string.Join( " ", command.Skip(1).ToArray() ) );
				} else {
					watchList.Clear();
				}
			} else if ( commandL == "?" ) {
				CommandLine.Help( "fps", "Show or hide FPS." );
				CommandLine.Help( "bighead | dato", @"Switch the ""big head mode"" on or off." );
				CommandLine.Help( "watch | w", @"Watch the script by reflection" );
			} else {
				return false;
			}
			return true;
		};

		CommandLine.Initialize();
#endif
	}
	bool bigHead;
	Dictionary< string, float > bigHeadScale = new Dictionary< string, float >() {
		{ "Head", 2.6f }, { "LeftHand", 1.8f }, { "RightHand", 1.8f }, { "LeftFoot", 1.5f }, { "RightFoot", 1.5f },
	};

	IEnumerator OnDragged() {
		visible = dragged = true;
		Vector2 startPos = CDaemon<Swipe>.Instance.startPosition;
		float offset = guiRect.height - startPos.y / guiScale;
		while ( CDaemon<Swipe>.Instance.state >= Swipe.states.touch_began && CDaemon<Swipe>.Instance.state <= Swipe.states.touch_moved ) {
			guiRect.height = CDaemon<Swipe>.Instance.currentPosition.y / guiScale + offset;
			if ( guiRect.height < -dragHandleHeight ) {
				guiRect.height = -dragHandleHeight;
			} else if ( guiRect.height > Screen.height / guiScale - dragHandleHeight ) {
				guiRect.height = Screen.height / guiScale - dragHandleHeight;
			}
			yield return null;
		}
		if ( guiRect.height < dragHandleHeight * 2 && !opened ) {
			guiRect.height = 0;
			visible = false;
		}
		dragged = false;
	}
	IEnumerator OnOpened( float heightRatio = 1 ) {
		heightRatio = Mathf.Clamp01( heightRatio );
		visible = opened = true;
		float duration = 0.2f;
		float startTime = Time.realtimeSinceStartup;
		float fullHeight = Screen.height / guiScale;
		float fromHeight = guiRect.height;
		float toHeight = Mathf.Min( fullHeight * heightRatio, fullHeight - dragHandleHeight );
		while ( Time.realtimeSinceStartup < startTime + duration ) {
			float p = ( Time.realtimeSinceStartup - startTime ) / duration;
			guiRect.height = Mathf.Lerp( fromHeight, toHeight, p );
			yield return null;
		}
		guiRect.height = toHeight;
		opened = false;
	}
	IEnumerator OnClosed() {
		yield return null;
		CDaemon.onGUIOnce += () => { GUI.FocusControl( string.Empty ); };
		float duration = 0.2f;
		float startTime = Time.realtimeSinceStartup;
		float fromHeight = guiRect.height;
		float toHeight = -dragHandleHeight;
		while ( Time.realtimeSinceStartup < startTime + duration ) {
			float p = ( Time.realtimeSinceStartup - startTime ) / duration;
			guiRect.height = Mathf.Lerp( fromHeight, toHeight, p );
			yield return null;
		}
		guiRect.height = 0;
		visible = false;
	}
	private void Update() {
		frames++;
		float fpsUpdateTime = Time.realtimeSinceStartup - startTime;
		if ( fpsUpdateTime >= 1 ) {
			startTime = Time.realtimeSinceStartup;
			fps = frames / fpsUpdateTime;
			frames = 0;
		}
		if ( visible ) {
			guiRect.width = Screen.width / guiScale;
			guiRect.height = Mathf.Min(guiRect.height, Screen.height / guiScale - dragHandleHeight);
		}
		if ( lastInput != input ) {
			lastInput = input;
			needDrawAutoComplete = true;
			autoCompleteScroll.y = autoCompleteIndex = 0;
			autoCompleteList = CommandLine.AutoCompleteCommand( input, ref autoCompleteStart );
		}
		if ( autoCompleteList.Count > 0 && !focused ) {
			autoCompleteList.Clear();
		}
		needDrawAutoComplete = needDrawAutoComplete && autoCompleteList.Count > (SystemInfo.deviceType == DeviceType.Desktop ? 1 : 0);
		for ( int i = 0; i < removeWatchList.Count; i++ ) {
			watchList.Remove( removeWatchList[i] );
		}
		removeWatchList.Clear();
	}
	void LateUpdate() {
		if ( bigHead ) {
			foreach ( SkinnedMeshRenderer mesh in FindObjectsOfType( typeof(SkinnedMeshRenderer) ) ) {
				foreach ( Transform bone in mesh.bones ) {
					if ( bigHeadScale.ContainsKey( bone.name ) ) {
						bone.localScale = bigHeadScale[ bone.name ] * Vector3.one;
					}
				}
			}
		}
#if !UNITY_SILVERLINING || DEBUG
		float fpsUpdateTime = Time.realtimeSinceStartup;
		if ( fpsUpdateTime > checkNguiTime ) {
			checkNguiTime = fpsUpdateTime + 1;
			nguiInputFocused = nguiInputHasFocus == null ? false : (bool)nguiInputHasFocus.GetValue(null);
		}
		if ( nguiInputFocused || focused ) return;

		if ( Input.GetKeyUp(KeyCode.P) ) CommandLine.GlobalTimeScale( Time.timeScale > 0 ? 0 : 1 );
		else if ( Input.GetKeyUp(KeyCode.LeftBracket) ) CommandLine.GlobalTimeScale( Time.timeScale - 0.01f );
		else if ( Input.GetKeyUp(KeyCode.RightBracket) ) CommandLine.GlobalTimeScale( Time.timeScale + 0.01f );
		else if ( Input.GetKeyDown(KeyCode.LeftBracket) || Input.GetKeyDown(KeyCode.RightBracket) ) {
			pressFrames = 0;
			keyDownTime = Time.realtimeSinceStartup + 0.1f;
		}
		else if ( Input.GetKey(KeyCode.LeftBracket) && Time.realtimeSinceStartup > keyDownTime )
			CommandLine.GlobalTimeScale( Time.timeScale - 0.001f * Mathf.Exp( 5 * ( ++pressFrames ) / fps ) );
		else if ( Input.GetKey(KeyCode.RightBracket) && Time.realtimeSinceStartup > keyDownTime )
			CommandLine.GlobalTimeScale( Time.timeScale + 0.001f * Mathf.Exp( 5 * ( ++pressFrames ) / fps ) );
		else if ( Input.GetKeyUp( KeyCode.Backslash ) ) {
			CommandLine.GlobalTimeScale( 1 );
			CDaemon.CallAfterOneFrame(() => { CommandLine.GlobalTimeScale( 0 );  });
		}
		else {
			pressFrames = 0;
			return;
		}
		displayTime = Time.realtimeSinceStartup + 2;
#endif
	}
	bool Watch( string command ) {
		return CommandLine.Execute( "call -w " + command );
	}
	void OnGUI() {
#if ( !UNITY_IOS && !UNITY_ANDROID ) || DEBUG
		hasModal = GUIUtility.hasModalWindow;
		keyDown = Event.current.type == EventType.KeyDown;
		if ( Event.current.type == EventType.Repaint ) {
			bool focusState = GUI.GetNameOfFocusedControl() == "CommandField";
			CDaemon.CallOnFrameEnd(() => {
				if ( focused != focusState ) {
					if ( focused = focusState ) {
						keyboard = TouchScreenKeyboard.Open( input );
					} else {
						keyboard.active = false;
					}
				}
				if ( focused && keyboard.active && typingAnimationCoroutine == null ) {
					input = keyboard.text;
				}
			});
		} else if ( Event.current.type == EventType.KeyUp ) {
			if ( Event.current.keyCode == KeyCode.F12 || Event.current.keyCode == KeyCode.F13 ) { Toggle(); }
		}
		GUI.depth = guiDepth;
		GUI.matrix = guiMatrix;

		if ( watchList.Count > 0 && GUI.Button( watchWindowRect, GUIContent.none, GUIStyle.none ) ) {
			clickWatchWindow = true;
			CDaemon.CallOnFrameEnd(() => { clickWatchWindow = false; });
		}

		if ( visible ) {
			GUI.color = new Color(0, 0, 0, 0.4f);
			GUI.DrawTexture(guiRect, GUIExt.pixel);
			Rect r = new Rect(guiRect);
			r.y = r.yMax;
			r.height = dragHandleHeight;
			GUI.color = new Color(0.4f, 0.4f, 0.4f, 0.2f);
			GUI.DrawTexture(r, GUIExt.pixel);
			r.y = r.yMax;
			r.height = 1;
			GUI.color = new Color(0, 0, 0, 0.3f);
			GUI.DrawTexture(r, GUIExt.pixel);
			GUI.color = Color.white;

			GUILayout.BeginArea(guiRect);
			OnGUI_CommandLine();
			GUILayout.EndArea();
			r.y -= 1;
			GUI.Label(r, "<color=#AAAAAAAA><b>............</b></color>", dragHandleStyle);
			r.position -= Vector2.one;
			GUI.Label(r, "<color=#000000AA><b>............</b></color>", dragHandleStyle);
			autoCompleteIndex = needDrawAutoComplete ? OnGUI_AutoComplete(autoCompletePosition, autoCompleteIndex, autoCompleteList) : 0;
			if ( Event.current.type == EventType.Repaint ) {
				autoCompleteDragged = GUILayoutExt.lastScrollView.dragged;
			}
			Rect outRect = new Rect(guiRect); outRect.height += dragHandleHeight * 2;
			GUI.Button( new Rect(outRect), GUIContent.none, GUIStyle.none );
		}
		dragWatchWindow = false;
		if ( watchList.Count > 0 ) {
			watchWindowRect = GUILayoutExt.Window( 0, watchWindowRect, (id) => {
				CommandLine.ReapplyVirtualMouse();
				GUILayout.Label( string.Empty, GUILayout.Height( 2f ) );
				foreach ( var kvp in watchList ) {
					if ( Event.current.type == EventType.Repaint && !Watch( kvp.Key ) ) removeWatchList.Add( kvp.Key );
					GUILayout.BeginHorizontal( GUI.skin.box );
					GUILayout.Label( string.Format( "<color=white>{0}</color>", kvp.Value ) );
					Rect lr = GUILayoutUtility.GetLastRect();
					Rect r = new Rect( lr.x + lr.width - 25f, lr.y, 25f, 20f );
					GUI.Button( r, "<b>x</b>" );
					if ( clickWatchWindow && Event.current.type == EventType.Repaint
						&& r.Contains( GUIUtility.ScreenToGUIPoint( CDaemon<Swipe>.Instance.currentPosition ) ) ) removeWatchList.Add( kvp.Key );
					GUILayout.EndHorizontal();
				}
				GUILayoutExt.DragWindow( true );
			}, "<b>Watch</b>");
			dragWatchWindow = GUILayoutExt.windowView.dragged;
			CommandLine.ReapplyVirtualMouse();
		}
		if ( drawFps ) {
			fpsStyle.normal.textColor = fps < 20 ?
				Color.Lerp( Color.red, Color.yellow, fps / 20 ) :
				Color.Lerp( Color.yellow, Color.green, Mathf.InverseLerp( 20, 30, fps ) );
			GUILayout.Label( string.Format("{0:F0}", fps), fpsStyle, GUILayout.Width( guiRect.width - fpsStyle.fontSize / 4) );
		}
		if ( displayTime > Time.realtimeSinceStartup || CommandLine.globalTimeScale != 1f ) {
			playbackStyle.normal.textColor = Color.green;
			GUI.Label( new Rect(), string.Format("<size=36> {0}</size>", Time.timeScale == 0 ? "❙❙" : "►"), playbackStyle );
			GUI.Label( new Rect(50, 0, 0, 0),
				string.Format("<size=36>x {0:0.00}</size>", Time.timeScale), playbackStyle );
			GUI.color = translucence;

			string playback = string.Format( playbackUsage, playbackStyle.fontSize * 0.9f, ",      " );
			if ( playbackStyle.CalcSize( new GUIContent( playback ) ).x < Screen.width / guiScale * 0.6f ) {
				GUI.Label( new Rect(190, 5, 0, 0),
					playback,
					playbackStyle );
			} else {
				GUI.Label( new Rect(20, 50, 0, 0),
					string.Format( playbackUsage, playbackStyle.fontSize * 0.9, "\n" ),
					playbackStyle );
			}
		}
#endif
	}

#if ( !UNITY_IOS && !UNITY_ANDROID ) || DEBUG
	const KeyCode LineFeed = (KeyCode)'\n';
	const KeyCode VerticalTab = (KeyCode)'\v';

	void OnGUI_CommandLine() {
		string commandFieldName = "CommandField";

		CommandLine.ReapplyVirtualMouse();
		GUILayout.BeginVertical( consoleStyle, GUILayout.MaxWidth(float.MaxValue), GUILayout.MaxHeight(float.MaxValue) );
		scrollPosition = GUILayoutExt.BeginScrollView( scrollPosition,
			GUILayout.MaxWidth(guiRect.width - 8), GUILayout.MaxHeight(float.MaxValue) );
		CommandLine.ReapplyVirtualMouse();
		GUILayout.Label( CommandLine.log, GUI.skin.label );
		GUILayoutExt.EndScrollView( true );
		if ( lastLog != CommandLine.log ) {
			lastLog = CommandLine.log;
			scrollPosition.y = GUI.skin.label.CalcHeight( new GUIContent(CommandLine.log),
				GUILayoutExt.lastScrollView.clipRect.width );
		}
		CommandLine.ReapplyVirtualMouse();

		TextEditor editor = null;
		int pos = 0;
		if ( focused ) {
			pos = (editor = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor).pos;
			if ( typingAnimationCoroutine != null ) editor.pos = editor.selectPos = input.Length;
			if ( Event.current.keyCode == KeyCode.Tab || Event.current.character == '\t' ) Event.current.Use();
		}

		GUILayout.BeginHorizontal();
		Color cc = GUI.backgroundColor;
		GUI.backgroundColor = Color.white;
			bool upPress = GUILayout.Button( "<b><</b>", GUILayout.Width(32) );
			bool downPress = GUILayout.Button( "<b>></b>", GUILayout.Width(32) );
			GUI.SetNextControlName( commandFieldName );
			input = GUILayout.TextField( input, GUILayout.MaxWidth( guiRect.width - (184) ) );
			string inputCommand = lastInput.Substring(0, Math.Min(autoCompleteStart, lastInput.Length));
			Rect rect = GUILayoutUtility.GetLastRect();
			if ( Event.current.type == EventType.Repaint ) {
				autoCompletePosition = new Vector2(rect.xMin + TextWidth( inputCommand ), rect.yMax);
			}
			string fill = autoCompleteIndex < autoCompleteList.Count ? autoCompleteList[autoCompleteIndex] : string.Empty;
			if ( !string.IsNullOrEmpty( fill ) ) {
				fill = inputCommand + fill;
			}
			string inputword = fill;
			if ( fill.Length >= lastInput.Length ) {
				fill = fill.Substring(lastInput.Length);
			}
			if ( !string.IsNullOrEmpty( fill ) ) {
				Rect inputHintRect = new Rect(rect);
				inputHintRect.x += 3 + TextWidth(lastInput);
				GUI.Label(inputHintRect, string.Format("<color=grey>{0}</color>", fill));
			}
			bool pressOrDone = GUILayout.Button( "<b>Execute</b>", GUILayout.Width(100)) | (keyboardDone && !(keyboardDone = false));
		GUI.backgroundColor = cc;
		GUILayout.EndHorizontal();
		if ( autoFocus ) {
			GUI.FocusControl(commandFieldName);
			if ( editor != null && typingAnimationCoroutine == null ) {
				autoFocus = false;
				GUI.FocusControl( commandFieldName );
				editor.pos = editor.selectPos = input.Length;
			}
		}

		if ( focused ) {
			if ( keyDown || clickAutoComplete ) {
				if ( editor != null ) {
					KeyCode keyCode = Event.current.keyCode;
					if ( keyCode == KeyCode.Return || keyCode == LineFeed ) {
						if ( Event.current.alt ) {
							input = input.Insert( editor.pos, "\n" );
							editor.selectPos = editor.pos = editor.pos + 1;
						}
					}
					bool pressEnter = (keyCode == KeyCode.Return || keyCode == LineFeed) && !Event.current.alt;
					bool periodAutoFill = keyCode == KeyCode.Period && input.Trim().Contains(" ");
					bool autoFilled = false;
					if ( pressEnter || periodAutoFill || clickAutoComplete || keyCode == KeyCode.RightArrow || keyCode == KeyCode.Tab ) {
						if ( inputword != string.Empty && input != inputword ) {
							input = lastInput = ( keyboard.text = inputword );
							editor.selectPos = editor.pos = input.Length;
							autoFilled = true;
						}
					}
					if ( !autoFilled ) pressOrDone = pressEnter;
					if ( !needDrawAutoComplete ) {
						upPress = keyCode == KeyCode.UpArrow && !input.Substring(0, pos).Contains('\n');
						downPress = keyCode == KeyCode.DownArrow && input.Substring(pos).Split('\n').Count() == 1;
					}
					if ( keyCode == KeyCode.Escape ) {
						if ( needDrawAutoComplete ) {
							CDaemon.CallOnFrameEnd(() => {
								autoCompleteList.Clear();
							});
						} else {
							GUI.FocusControl( string.Empty );
						}
					}
				}
			}
		} else if ( input == string.Empty ) {
			GUI.color = Color.Lerp( Color.white, Color.gray, ( Mathf.Sin( Time.realtimeSinceStartup * 2 ) + 1 ) / 2 );
			GUI.Label( rect, " Input command here..." );
			GUI.color = Color.white;
		}

		if ( pressOrDone && input != string.Empty ) {
			string commandString = input;
			CDaemon.CallAfterOneFrame(() => { CommandLine.Execute( commandString ); });

			if ( inputHistory.Count == 0 || inputHistory[inputHistory.Count - 1] != input ) {
				inputHistory.Add(input);
				if ( inputHistory.Count > maxInputHistoryCount ) {
					inputHistory.RemoveAt(0);
				}
			}
			inputHistoryIndex = inputHistory.Count;
			input = string.Empty;
		} else if ( upPress || downPress ) {
			inputHistoryIndex = Math.Min(inputHistory.Count, Math.Max(0, inputHistoryIndex + (downPress ? 1 : -1)));
			if ( inputHistoryIndex < inputHistory.Count ) {
				input = lastInput = ( keyboard.text = inputHistory[inputHistoryIndex] );
				if ( input != null && editor != null ) {
					editor.selectPos = editor.pos = downPress ? input.Length : 0;
					CDaemon.CallOnFrameEnd(() => {
						autoCompleteList.Clear();
					});
				}
			}
		}

		GUILayout.EndVertical();
	}

#region AutoComplete Functions
	float TextWidth(string text, GUIStyle style = null) {
		style = style ?? GUIStyle.none;
		return  style.CalcSize( new GUIContent( text + "-" ) ).x - style.CalcSize( new GUIContent( "-" ) ).x;
	}
	int OnGUI_AutoComplete(Vector2 position, int index, List< string > list) {
		if ( list == null || list.Count <= ( SystemInfo.deviceType == DeviceType.Desktop ? 1 : 0 ) ) return 0;
		if ( boxStyle == null ) {
			boxStyle = new GUIStyle( GUI.skin.box );
			boxStyle.overflow = boxStyle.padding;
			boxStyle.margin = boxStyle.padding = new RectOffset();
		}
		Rect wr = new Rect(position.x, position.y, float.MaxValue, float.MaxValue);
		GUILayout.BeginArea(wr);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical(GUI.skin.box);
		GUILayout.BeginVertical(boxStyle);
			float height = GUI.skin.button.CalcHeight(GUIContent.none, 0) + ( Application.isMobilePlatform ? 5 : 0 );
			float maxHeight = Math.Min(list.Count, 10) * height;
			float availableHeight = GUIUtility.ScreenToGUIPoint( Vector2.up * Screen.height ).y;
			if ( maxHeight > availableHeight ) maxHeight = availableHeight - (availableHeight % height);
			autoCompleteScroll = GUILayoutExt.BeginScrollView(autoCompleteScroll, GUIStyle.none, GUI.skin.verticalScrollbar,
				GUILayout.Height(maxHeight));
			autoCompleteScroll.x = 0;
			for ( int i = 0; i < list.Count; i++ ) {
				string s = string.Format( i == index ? "<color=white>{0}</color>" : "{0}", list[i] );
				if ( GUILayout.Button(s + "<color=#00000000>__</color>", autoCompleteStyle, GUILayout.Height(height)) ) {
					index = i;
					clickAutoComplete = true;
					CDaemon.CallAfterOneFrame(() => {
						clickAutoComplete = false;
						autoCompleteList.Clear();
					});
				}
			}
		GUILayoutExt.EndScrollView( true );
		GUILayout.EndVertical();
		GUILayout.EndVertical();
		GUILayout.Label( string.Empty, GUILayout.MaxWidth(float.MaxValue) );
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		if ( keyDown ) {
			switch ( Event.current.keyCode ) {
				case VerticalTab:
				case KeyCode.Clear: break;
				case KeyCode.DownArrow: autoCompleteMoved = true; index += 1; break;
				case KeyCode.UpArrow: autoCompleteMoved = true; index -= 1; break;
				case KeyCode.PageDown: autoCompleteMoved = true; index += (int)(maxHeight / height); break;
				case KeyCode.PageUp: autoCompleteMoved = true; index -= (int)(maxHeight / height); break;
				case KeyCode.RightArrow:
				case KeyCode.LeftArrow:
				case KeyCode.Tab:
				case LineFeed:
				case KeyCode.Return:
					CDaemon.CallAfterOneFrame(() => { autoCompleteList.Clear(); });
				break;
			}
		}
		index = Mathf.Clamp( index, 0, list.Count - 1 );
		if ( autoCompleteMoved && Event.current.type == EventType.Repaint ) {
			autoCompleteMoved = false;
			float p = index * height;
			if ( p + height > autoCompleteScroll.y + maxHeight ) {
				autoCompleteScroll.y = p - maxHeight + height;
			}
			else if ( p < autoCompleteScroll.y ) {
				autoCompleteScroll.y = p;
			}
		}
		return index;
	}
	bool autoCompleteMoved;
#endregion
#endif
}

/*
 * Shows an on-screen gamepad layout for remapping the buttons of one chosen joystick. OnGUI draws
 * each control and stores its current IMGUI control id under its name in guiButtonToControlId.
 * Update reads that map to move the highlight (controlId) with the stick or arrow keys along
 * guiButtonToNext, and to act on Enter. Enter on a pad button starts Detect, which binds the next
 * pressed JoyButton to that button's JoyKey through GameController.SetKeyMap; Update does nothing
 * while Detect runs. Test mode stops navigation and turns held buttons black, and SystemMsg texts
 * fade in and out on screen.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GameControllerTest : CDaemon<GameControllerTest> {
    /// <summary>
    /// Shared white, centred label style; thumbStyle copies it and dims the text for the thumbstick
    /// glyphs.
    /// </summary>
    static GUIStyle style = new GUIStyle() { alignment = TextAnchor.MiddleCenter, normal = new GUIStyleState() { textColor = Color.white } };
    GUIStyle thumbStyle = new GUIStyle(style) { normal = new GUIStyleState() { textColor = new Color(0.15f, 0.15f, 0.15f, 0.8f) } };

    /// <summary>
    /// Refilled on every OnGUI pass because IMGUI hands out ids by call order; Update searches it
    /// for controlId to learn which named control is highlighted.
    /// </summary>
    Dictionary<string, int> guiButtonToControlId = new Dictionary<string, int>();
    /// <summary>
    /// Neighbour of each control in the order up, down, left, right, matching dirIndex in Update;
    /// an entry that names no registered control leaves the highlight where it is. Left and right
    /// on JoyNames are handled in Update instead and change the joystick.
    /// </summary>
    Dictionary<string, string[]> guiButtonToNext = new Dictionary<string, string[]>() {
        { "JoyNames", new string[] { String.Empty, "Restore", String.Empty, String.Empty } },
        { "Restore",  new string[] { "JoyNames", "Test", "LT", "RT" } },
        { "Test",     new string[] { "Restore", "Select", "LT", "RT" } },
        { "LT",       new string[] { "JoyNames", "LB", String.Empty, "Restore" } },
        { "RT",       new string[] { "JoyNames", "RB", "Restore", String.Empty } },
        { "LB",       new string[] { "LT", "Up", String.Empty, "RB" } },
        { "RB",       new string[] { "RT", "Y", "LB", String.Empty } },
        { "Up",       new string[] { "LB", "Down", "Left", "Right" } },
        { "Down",     new string[] { "Up", "ThumbL", "Left", "Right" } },
        { "Left",     new string[] { "Up", "Down", String.Empty, "Right" } },
        { "Right",    new string[] { "Up", "Down", "Left", "Select" } },
        { "A",        new string[] { "Y", "ThumbR", "X", "B" } },
        { "B",        new string[] { "Y", "A", "X", String.Empty } },
        { "X",        new string[] { "Y", "A", "Start", "B" } },
        { "Y",        new string[] { "RB", "A", "X", "B" } },
        { "Select",   new string[] { "Test", "ThumbL", "Right", "Start" } },
        { "Start",    new string[] { "Test", "ThumbR", "Select", "X" } },
        { "ThumbL",   new string[] { "Select", String.Empty, "Down", "ThumbR" } },
        { "ThumbR",   new string[] { "Start", String.Empty, "ThumbL", "A" } },
    };
    /// <summary>
    /// selected indexes Input.GetJoystickNames() and picks the joystick being remapped; controlId
    /// is the id of the highlighted control.
    /// </summary>
    int selected, controlId;
    UnityEngine.Coroutine detectCortoutine;
    string systemMsg;
    /// <summary>
    /// guiButtonLocked blocks further moves until the stick drops back under half deflection, so
    /// one push moves the highlight one step.
    /// </summary>
    bool systemMsgError, guiButtonLocked, testMode;
    float systemMsgStartTime, systemMsgDuration = 2f;


    /// <summary>
    /// Polls every frame until a pad button goes down or Escape cancels. The first yield plus the
    /// one at the top of the loop put the first check at least one frame after the frame that
    /// started detection, so a button-down from that frame is not taken as the binding.
    /// </summary>
    IEnumerator Detect(JoyKey key) {
        yield return null;
        for (bool detected=false; !detected;) {
            yield return null;
            if (Input.GetKeyDown(KeyCode.Escape)) {
                break;
            } else {
                foreach (JoyButton joyButton in Enum.GetValues(typeof(JoyButton))) {
                    // Enum values whose integer lies in 350..353 are never bound.
                    if ((int)joyButton >= 350 && (int)joyButton <= 353) continue;

                    if (GameController.GetButtonDown(joyButton)) {
                        detected = true;
                        try {
                            // Binds just this one key for the selected joystick's name; any
                            // exception, including an index past the connected joysticks, shows an
                            // error message instead.
                            GameController.SetKeyMap(new Dictionary<JoyKey, JoyButton>() { { key, joyButton } }, Input.GetJoystickNames()[selected]);
                            SystemMsg(string.Format("{0} → {1}", key, joyButton));
                        } catch {
                            SystemMsg("Remap Failed", true);
                        }
                        break;
                    }
                }
            }
        }
        // Clearing the handle lets Update navigate again and turns the highlight from red back to
        // blue.
        detectCortoutine = null;
    }

    void Awake () {
        GameController.Initialize();
    }

    void Update () {
        if (detectCortoutine != null) return;

        string selectedControl = guiButtonToControlId.FirstOrDefault(x => x.Value == controlId).Key;
        // When controlId matches no registered id, as before the first OnGUI pass, the highlight
        // jumps to the first entry; an empty map gives 0.
        if (string.IsNullOrEmpty(selectedControl)) {
            controlId = guiButtonToControlId.FirstOrDefault().Value;
        } else {
            if (GameController.GetKeyDown(KeyCode.Return) ||
                GameController.GetKeyDown(KeyCode.KeypadEnter)) {
                if (selectedControl == "Restore") {
                    Restore();
                } else if (selectedControl == "Test") {
                    ToggleTestMode();
                } else if (!testMode) {
                    try {
                        // Any other control must name a JoyKey; if parsing throws, the exception
                        // is dropped and no detection starts.
                        detectCortoutine = StartCoroutine(Detect(Util.ParseEnum<JoyKey>(selectedControl)));
                    } catch {
                    }
                }
            } else if (!testMode) {
                Vector2 axisDir = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
                // Holding an arrow key stretches the axis vector to length 1, so the move passes
                // the 0.5 threshold even while the axis value is still small.
                if (Input.GetKey(KeyCode.UpArrow) ||
                    Input.GetKey(KeyCode.DownArrow) ||
                    Input.GetKey(KeyCode.LeftArrow) ||
                    Input.GetKey(KeyCode.RightArrow))
                    axisDir.Normalize();

                if (guiButtonLocked && axisDir.magnitude < 0.5f) {
                    guiButtonLocked = false;
                }

                if (!guiButtonLocked && axisDir.magnitude >= 0.5f) {
                    // The larger axis decides: 0 up, 1 down, 2 left, 3 right. For example (0.3,
                    // -0.8) gives 1, so from Up the highlight moves to Down.
                    int dirIndex = Mathf.Abs(axisDir.y) > Mathf.Abs(axisDir.x) ? 
                        (axisDir.y > 0 ? 0 : 1) : 
                        (axisDir.x < 0 ? 2 : 3);
                    // On the joystick toolbar, left and right step the joystick index; OnGUI
                    // clamps it to the list.
                    if ((selectedControl == "JoyNames" && (dirIndex == 2 || dirIndex == 3))) {
                        selected += (dirIndex == 2) ? -1 : 1;
                        guiButtonLocked = true;
                    } else {
                        string next = guiButtonToNext[selectedControl][dirIndex];
                        if (guiButtonToControlId.ContainsKey(next)) {
                            controlId = guiButtonToControlId[next];
                            guiButtonLocked = true;
                        }
                    }
                }
            }
        }
    }

    void OnGUI () {
        GUI.color = Vector4.one * 0.8f;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Util.pixel);
        GUI.color = Color.white;

        GUI.matrix = CommandLineUI.GuiMatrix;
        Vector2 usedSize = GUI.matrix.inverse.MultiplyPoint3x4(new Vector2(Screen.width, Screen.height));
        // The layout needs 580 by 450 GUI units; a smaller area scales everything down by the
        // tighter ratio, keeping z at 1. For example, 290 by 450 scales by 0.5, which makes
        // usedSize 580 by 900.
        if (usedSize.x < 580 || usedSize.y < 450) {
            GUI.matrix *= Matrix4x4.Scale(Mathf.Min(usedSize.x / 580f, usedSize.y / 450f) * new Vector3(1f, 1f, 0f) + Vector3.forward);
            usedSize = GUI.matrix.inverse.MultiplyPoint3x4(new Vector2(Screen.width, Screen.height));
        }

        GUILayout.BeginArea(new Rect(0f, 0f, usedSize.x, usedSize.y));
        // The toolbar gets its own id under JoyNames so it can be highlighted and navigated like a
        // button.
        int controlId_ = GUIUtility.GetControlID(FocusType.Passive);
        guiButtonToControlId["JoyNames"] = controlId_;
        {
            Color originalColor = GUI.backgroundColor; GUI.backgroundColor = controlId_ == this.controlId ? Color.blue : originalColor;
            string[] joystickNames = Input.GetJoystickNames();
            {
                // With no joysticks the clamp gives 0 and nothing is bolded; otherwise the
                // selected name is wrapped in bold rich text.
                selected = Mathf.Clamp(selected, 0, Math.Max(joystickNames.Length - 1, 0));
                if (selected < joystickNames.Length) {
                    joystickNames[selected] = String.Format("<b>{0}</b>", joystickNames[selected]);
                }
            }
            selected = GUILayout.Toolbar(selected, joystickNames, GUILayout.ExpandWidth(true));
            GUI.backgroundColor = originalColor;
        }
        GUILayout.EndArea();
    
        // Centre the 580-wide pad horizontally and keep its top at least 60 units down, below the
        // toolbar.
        GUI.BeginGroup(new Rect((usedSize.x - 580) / 2, Mathf.Max((usedSize.y - 380) / 2, 60), float.MaxValue, float.MaxValue));
        {
            GUI.BeginGroup(new Rect(230, 0, Screen.width, Screen.height));
                if (GUIButton("Restore", new Rect(0, 0, 120, 30), "<b>Restore</b>")) Restore();
                if (GUIButton("Test", new Rect(0, 50, 120, 30), "<b>Test</b>")) ToggleTestMode();
            GUI.EndGroup();
            
            GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
                CommandLine.ReapplyVirtualMouse();
                GUIButton("LT", new Rect(50, 0, 30, 90), "<b>LT</b>");
                GUIButton("LB", new Rect(0, 100, 130, 30), "<b>LB</b>");
            GUI.EndGroup();
            
            GUI.BeginGroup(new Rect(450, 0, Screen.width, Screen.height));
                CommandLine.ReapplyVirtualMouse();
                GUIButton("RT", new Rect(50, 0, 30, 90), "<b>RT</b>");
                GUIButton("RB", new Rect(0, 100, 130, 30), "<b>RB</b>");
            GUI.EndGroup();
            
            GUI.BeginGroup(new Rect(0, 200, Screen.width, Screen.height));
                GUI.Label(new Rect(32, 18, 65, 65), "<size=280><color=#00000030>●</color></size>", style);
                GUIButton("Up", new Rect(50, 0, 30, 50), "<b>▲</b>");
                GUIButton("Down", new Rect(50, 80, 30, 50), "<b>▼</b>");
                GUIButton("Left", new Rect(0, 50, 50, 30), "<b>◄</b>");
                GUIButton("Right", new Rect(80, 50, 50, 30), "<b>►</b>");
            GUI.EndGroup();
            
            GUI.BeginGroup(new Rect(450, 200, Screen.width, Screen.height));
                GUIButton("A", new Rect(50, 100, 30, 30), "<b><color=lime>A</color></b>");
                GUIButton("B", new Rect(100, 50, 30, 30), "<b><color=red>B</color></b>");
                GUIButton("X", new Rect(0, 50, 30, 30), "<b><color=cyan>X</color></b>");
                GUIButton("Y", new Rect(50, 0, 30, 30), "<b><color=yellow>Y</color></b>");
            GUI.EndGroup();
            
            GUI.BeginGroup(new Rect(205, 250, Screen.width, Screen.height));
                GUIButton("Select", new Rect(0, 0, 60, 30), "<b>Select</b>");
                GUIButton("Start", new Rect(110, 0, 60, 30), "<b>Start</b>");
            GUI.EndGroup();
            
            GUI.BeginGroup(new Rect(180, 300, Screen.width, Screen.height));
                GUIButton("ThumbL", new Rect(0, 0, 65, 65), "<size=150>●</size>", thumbStyle);
                GUI.Label(new Rect(0, 0, 65, 65), "\n<b>ThumbL</b>", style);
        
                GUIButton("ThumbR", new Rect(155, 0, 65, 65), "<size=150>●</size>", thumbStyle); 
                GUI.Label(new Rect(155, 0, 65, 65), "\n<b>ThumbR</b>", style);
            GUI.EndGroup();
        }
        GUI.EndGroup();

        // progress runs from 0 to 1 over systemMsgDuration seconds, and the message is drawn until
        // 1.1.
        float progress = (Time.realtimeSinceStartup - systemMsgStartTime) / systemMsgDuration;
        if (progress < 1.1f) {
            Color c = systemMsgError ? Color.red : Color.white;
            // Lerp clamps progress, so alpha is the cube root of sin over 0..π: progress 0.1 gives
            // sin 0.309 and about 0.68, 0.5 gives 1, and 1 or more gives 0. The cube root makes
            // the text fade in fast and stay near full.
            c.a = Mathf.Pow(Mathf.Sin(Mathf.Lerp(0f, Mathf.PI, progress)), 1f / 3f);
            GUI.color = c;
            GUI.Label(new Rect(-100, usedSize.y * 0.66f, usedSize.x + 200, 55), String.Format("<size=40><b>{0}</b></size>", systemMsg), GUI.skin.box);
        }
    }

    /// <summary>
    /// Draws one named button and registers its id for this pass, so the order of GUIButton calls
    /// must stay the same between passes for controlId to keep matching. Returns true on a click,
    /// which also moves the highlight here.
    /// </summary>
    bool GUIButton (string name, Rect rect, string text, GUIStyle style = null) {
        int controlId_ = GUIUtility.GetControlID(FocusType.Passive);
        guiButtonToControlId[name] = controlId_;
        
        Color originalContentColor = GUI.contentColor;
        Color originalBackgroundColor = GUI.backgroundColor;
        style = style != null ? style : GUI.skin.button;
        // A highlighted button is blue, or red while a detection runs; the Test button is red
        // while test mode is on.
        Color color = controlId_ == controlId ? (detectCortoutine == null ? Color.blue : Color.red) : Color.white;
        color = (testMode && name == "Test") ? Color.red : color;
        // In test mode, or while Test is highlighted, a button whose name parses as a JoyKey shows
        // black while held; names that fail to parse keep their colour.
        if (testMode || (guiButtonToControlId.ContainsKey("Test") && guiButtonToControlId["Test"] == controlId)) {
            try {
                color = GameController.GetButton(Util.ParseEnum<JoyKey>(name)) ? Color.black : color;
            } catch {
            }
        }
        // A style with a background image is tinted through its background; others, like
        // thumbStyle, are tinted through the text colour.
        if (style != null && style.normal.background) {
            GUI.backgroundColor = color;
        } else {
            GUI.contentColor = color;
        }

        bool result = false;
        if (result = GUI.Button(rect, text, style != null ? style : GUI.skin.button)) {
            controlId = controlId_;
        }

        GUI.contentColor = originalContentColor;
        GUI.backgroundColor = originalBackgroundColor;
        return result;
    }

    void SystemMsg (string msg, bool error=false) {
        systemMsg = msg;
        systemMsgError = error;
        systemMsgStartTime = Time.realtimeSinceStartup;
    }

    void Restore () {
        try {
            // Passes a null map for the selected joystick's name; failures, such as no joystick at
            // that index, show an error message.
            GameController.SetKeyMap(null, Input.GetJoystickNames()[selected], false);
            SystemMsg("Restore Default");
        } catch {
            SystemMsg("Restore Failed", true);
        }
    }

    void ToggleTestMode () {
        SystemMsg(String.Format("Test Mode {0}", (testMode = !testMode) ? "On" : "Off"));
    }
}

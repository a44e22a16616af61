/*
 * Holds one binding as four sets of inputs (keyboard keys, joystick buttons, joystick axes and
 * joystick keys), each input mapped to a bool flag. It converts itself to and from the nested
 * string-keyed dictionaries that MiniJSON serializes. The constructor builds the sets from a mixed
 * argument list, ToJsonable flattens them by enum name, FromJsonable rebuilds them, and ToString
 * passes ToJsonable's result to Json.Serialize.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

public class KeyBind {
    public Dictionary<KeyCode, bool> keyCodes;
    public Dictionary<JoyButton, bool> joyButtons;
    public Dictionary<JoyAxis, bool> joyAxes;
    public Dictionary<JoyKey, bool> joyKeys;

    /// <summary>
    /// Walks the arguments in order. Each input enum adds an entry with flag false and is
    /// remembered, and a bool right after it sets that entry's flag and clears the memory. A second
    /// bool, a leading bool or an argument of any other type is ignored. For (KeyCode.A, true,
    /// KeyCode.B) the result is keyCodes {A: true, B: false}.
    /// </summary>
    public KeyBind(params object[] inputs) {

        keyCodes = new Dictionary<KeyCode, bool>(new KeyCodeComparer());
        joyButtons = new Dictionary<JoyButton, bool>(new JoyButtonComparer());
        joyAxes = new Dictionary<JoyAxis, bool>(new JoyAxisComparer());
        joyKeys = new Dictionary<JoyKey, bool>(new JoyKeyComparer());

        Action<bool> lastAdded = null;
        foreach (var input in inputs) {
            if (input is KeyCode) {
                KeyCode key = (KeyCode) input;
                (lastAdded = x => keyCodes[key] = x)(false);
            } else if (input is JoyButton) {
                JoyButton key = (JoyButton) input;
                (lastAdded = x => joyButtons[key] = x)(false);
            } else if (input is JoyAxis) {
                JoyAxis key = (JoyAxis) input;
                (lastAdded = x => joyAxes[key] = x)(false);
            } else if (input is JoyKey) {
                JoyKey key = (JoyKey) input;
                (lastAdded = x => joyKeys[key] = x)(false);
            } else if (input is bool && lastAdded != null) {
                lastAdded((bool) input);
                lastAdded = null;
            }
        }
    }

    /// <summary>
    /// Each enum key becomes its ToString name, giving four fixed section names, each holding a
    /// name-to-bool dictionary.
    /// </summary>
    public object ToJsonable() {
        return new Dictionary<string, object> {
            {
                "keyCodes",
                keyCodes.ToDictionary(
                    x => x.Key.ToString(),
                    x => x.Value
                )
            },
            {
                "joyButtons",
                joyButtons.ToDictionary(
                    x => x.Key.ToString(),
                    x => x.Value
                )
            },
            {
                "joyAxes",
                joyAxes.ToDictionary(
                    x => x.Key.ToString(),
                    x => x.Value
                )
            },
            {
                "joyKeys",
                joyKeys.ToDictionary(
                    x => x.Key.ToString(),
                    x => x.Value
                )
            }
        };
    }

    public static KeyBind FromJsonable(object jsonable) {
        // Starts from an empty KeyBind, so a section missing from the input stays empty, and
        // unknown section names fall through the switch. A null or non-dictionary argument makes
        // the foreach throw, and a non-bool value makes its cast throw.
        KeyBind keyBind = new KeyBind();
        foreach (var kvp in jsonable as Dictionary<string, object>) {
            switch (kvp.Key) {
                case "keyCodes":
                    keyBind.keyCodes = (kvp.Value as Dictionary<string, object>).ToDictionary(
                        x => Util.ParseEnum<KeyCode>(x.Key),
                        x => (bool) x.Value
                    );
                    break;
                case "joyButtons":
                    keyBind.joyButtons = (kvp.Value as Dictionary<string, object>).ToDictionary(
                        x => Util.ParseEnum<JoyButton>(x.Key),
                        x => (bool) x.Value
                    );
                    break;
                case "joyAxes":
                    keyBind.joyAxes = (kvp.Value as Dictionary<string, object>).ToDictionary(
                        x => Util.ParseEnum<JoyAxis>(x.Key),
                        x => (bool) x.Value
                    );
                    break;
                case "joyKeys":
                    keyBind.joyKeys = (kvp.Value as Dictionary<string, object>).ToDictionary(
                        x => Util.ParseEnum<JoyKey>(x.Key),
                        x => (bool) x.Value
                    );
                    break;
            }
        }
        return keyBind;
    }

    public override string ToString() {
        return Json.Serialize(this.ToJsonable());
    }
}

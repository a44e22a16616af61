/*
 * Maps binding names to KeyBind objects and serializes the whole map as one JSON object keyed by
 * binding name.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

public class KeyBindMap {
    public Dictionary<string, KeyBind> keyBinds = new Dictionary<string, KeyBind>();

    /// <summary>
    /// A non-null argument becomes the backing dictionary itself, not a copy.
    /// </summary>
    public KeyBindMap(Dictionary<string, KeyBind> keyBinds = null) {
        if (keyBinds != null) {
            this.keyBinds = keyBinds;
        }
    }

    public KeyBind this[string name] {
        get {
            // A missing name yields a fresh empty KeyBind that is not stored, so changes to it are
            // lost unless it is assigned back through the setter.
            return (keyBinds.ContainsKey(name) ? keyBinds[name] : new KeyBind());
        } set {
            keyBinds[name] = (value != null ? value : new KeyBind());
        }
    }

    public bool ContainsKey(string name) {
        return keyBinds.ContainsKey(name);
    }

    public object ToJsonable() {
        return keyBinds.ToDictionary(
            x => x.Key,
            x => x.Value.ToJsonable()
        );
    }

    public static KeyBindMap FromJsonable(object jsonable) {
        return new KeyBindMap(
            (jsonable as Dictionary<string, object>).ToDictionary(
                x => x.Key,
                x => KeyBind.FromJsonable(x.Value)
            )
        );
    }

    public override string ToString() {
        return Json.Serialize(this.ToJsonable());
    }
}

/*
 * Groups KeyBindMap objects by controller name, with the same default-on-missing indexer and
 * nested JSON conversion that KeyBindMap uses.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

public class KeyBindMapCollection {
    private Dictionary<string, KeyBindMap> keyBindMaps = new Dictionary<string, KeyBindMap>();

    public KeyBindMap this[string controllerName] {
        get {
            // An unknown controller name gets an empty, unstored KeyBindMap, so the getter never
            // returns null; ContainsKey tells a stored map apart.
            return (keyBindMaps.ContainsKey(controllerName) ? keyBindMaps[controllerName] : new KeyBindMap());
        }
        set {
            keyBindMaps[controllerName] = (value != null ? value : new KeyBindMap());
        }
    }

    public bool ContainsKey(string controllerName) {
        return keyBindMaps.ContainsKey(controllerName);
    }

    public object ToJsonable() {
        return keyBindMaps.ToDictionary(
            x => x.Key,
            x => x.Value.ToJsonable()
        );
    }

    public static KeyBindMapCollection FromJsonable(object jsonable) {
        // The object initializer replaces the empty default dictionary with the converted one.
        return new KeyBindMapCollection {
            keyBindMaps = (jsonable as Dictionary<string, object>).ToDictionary(
                x => x.Key,
                x => KeyBindMap.FromJsonable(x.Value)
            )
        };
    }

    public override string ToString() {
        return Json.Serialize(this.ToJsonable());
    }
}

/*
 * Keeps typed key-value tables in a lazily created plain C# singleton. The static instance is not
 * tied to any scene object, so values stored while one scene is loaded can be read after another
 * loads.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
public class CrossSceneDataModel {
    private static CrossSceneDataModel _instance;

    public Dictionary<string, int> intTable = new Dictionary<string, int>();
    public Dictionary<string, float> floatTable = new Dictionary<string, float>();
    public Dictionary<string, string> stringTable = new Dictionary<string, string>();
    public Dictionary<string, object> objectTable = new Dictionary<string, object>();
    public Dictionary<string, List<List<float>>> ListListTable = new Dictionary<string, List<List<float>>>();
    public Dictionary<string, Card> cardTable = new Dictionary<string, Card>();

    public static CrossSceneDataModel Instance
    {
        get
        {
            // Created on first access and never replaced. Clear empties every table but keeps the
            // same instance and dictionaries.
            if (_instance == null)
            {
                _instance = new CrossSceneDataModel();
            }
            return _instance;
        }
    }

    public void Clear()
    {
        intTable.Clear();
        floatTable.Clear();
        stringTable.Clear();
        objectTable.Clear();
        ListListTable.Clear();
        cardTable.Clear();
    }
}

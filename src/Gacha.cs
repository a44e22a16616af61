/*
 * Caches the player's soul box, a list of ints fetched from the server's card/get_soul_box call,
 * together with the expiry time the server sends. GetSoulBox answers from the cache while it is
 * non-empty and unexpired, and otherwise clears it and fetches again; the first call also hooks
 * Reset to GameApp.onReset so a data reset empties the cache and forces the next fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

public class Gacha
{
    static bool initialized;
    static DateTimeOffset soulBoxExpiredTime;
    static List<int> _soulBox = new List<int>();
    /// <summary>
    /// ToArray returns a new array on each read, so callers cannot change the cached list through
    /// it.
    /// </summary>
    public static int[] soulBox { get { return _soulBox.ToArray(); } }

    static void Initialize()
    {
        if (!initialized)
        {
#pragma warning disable
            int a = 1;
#pragma warning restore
            initialized = a != 0;
            if (a != 0)
            {
                GameApp.onReset += Reset;
            }
        }
    }

    static void Reset()
    {
        soulBoxExpiredTime = DateTimeOffset.MinValue; ;
        _soulBox.Clear();
    }

    public static void GetSoulBox(System.Action<bool> callback = null)
    {
        Initialize();

        if (ServerTime.Now < soulBoxExpiredTime && _soulBox.Count > 0)
        {
            if (callback != null)
            {
                callback(true);
            }
        }
        else
        {
            _soulBox.Clear();

            GameApp.Instance.MsgHandler.Send("card/get_soul_box", null, delegate(string json)
            {
                CJsonValue json2 = new CJsonValue(json);

                // If the expiry string fails to parse, the time becomes DateTimeOffset.MinValue,
                // so the next GetSoulBox call fetches again.
                DateTimeOffset.TryParse(
                    json2.Get<string>("expired"),
                    out soulBoxExpiredTime);

                List<object> soulBox = json2.Get("soulBox") as List<object>;
                bool hasSoulBox = false;

                // An empty or missing list leaves the cache empty and reports false, which also
                // makes the next call fetch again.
                if (null != soulBox && soulBox.Count > 0)
                {
                    hasSoulBox = true;
                    _soulBox = soulBox.Select(delegate(object i)
                    {
                        return Convert.ToInt32(i);
                    }).ToList<int>();
                }

                if (callback != null)
                {
                    callback(hasSoulBox);
                }
            }, true);
        }
    }
}

/*
 * Polls a pending web request each frame and reports through a one-shot callback whether a version
 * lookup succeeded. Instance creates the component lazily on a persistent "VersionCheck" object.
 * Update waits until the request is done or 30 seconds of real time have passed, then parses the
 * JSON reply and reports true when the first entry of "results" has a "version". Clear then drops
 * the request and the callback, so polling stops.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class VersionCheck : MonoBehaviour {

    private static VersionCheck m_Instance;
    private static GameObject m_ObjAttached;
    private WWW m_pWWW;
    private float m_fStartTime;
    /// <summary>
    /// Measured with Time.realtimeSinceStartup from m_fStartTime, so pausing or slowing game time
    /// does not extend it.
    /// </summary>
    private static float m_fTimeout = 30;
    private Action<bool> m_fnOnInactivated;

    public static VersionCheck Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // The host object is reused while it exists, so a lost component reference adds a
                // new component to it instead of creating another object.
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("VersionCheck");
                    GameObject.DontDestroyOnLoad(m_ObjAttached);
                }

                m_Instance = m_ObjAttached.AddComponent<VersionCheck>();
            }

            return m_Instance;
        }
    }

    void Update()
    {
        if (m_pWWW==null) return;

        if (m_pWWW.isDone)
        {
            // A reply that is not a JSON object, or that lacks "results", counts as a failure; so
            // does an empty results list below.
            Dictionary<string, object> dict = Json.Deserialize(m_pWWW.text) as Dictionary<string, object>;
            if (dict == null || !dict.ContainsKey("results"))
            {
                Result(false);
                Clear();
                return;
            }
            //{"resultCount":1, "results":[{"version":"1.0.3"...}]}
            List<object> arr = dict["results"] as List<object>;
            if (arr.Count > 0)
            {
                Dictionary<string, object> item = arr[0] as Dictionary<string, object>;
                if (item.ContainsKey("version"))
                {
                    string app_ver = (string)item["version"];
                    Debug.Log("Last Version: " + app_ver);
                    Result(true);
                    Clear();
                }
            }
            else
            {
                Result(false);
                Clear();
            }
        }
        else if (Time.realtimeSinceStartup - m_fStartTime > m_fTimeout)
        {
            Result(false);
            Clear();
        }
    }

    void Clear()
    {
        m_pWWW = null;
        // Dropping the callback makes sure it fires only once per check.
        m_fnOnInactivated = null;
    }

    void Result(bool result)
    {
        if (m_fnOnInactivated != null) m_fnOnInactivated(result);
    }

    void PopDialog()
    {
    }

    void OnClick(bool result)
    {
    }

    public void CheckVersion(Action<bool> fnCallback)
    {
    }
}

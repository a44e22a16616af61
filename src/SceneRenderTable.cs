/*
 * Keeps one SceneRenderEntry per string key in m_mapEntry, which Data exposes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色在场景中的渲染
/// 包括打开对象的渲染
/// </summary>
public class SceneRenderTable : GUtTable
{
    public Dictionary<string, SceneRenderEntry> m_mapEntry = new Dictionary<string, SceneRenderEntry>();

    public SceneRenderTable(string fn)
        : base(fn) { }

    protected override GUtEntry _MakeEntry(string iKey)
    {
        // A repeated key returns null and leaves the first entry in place.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        SceneRenderEntry e = new SceneRenderEntry();
        m_mapEntry.Add(iKey, e);

        return e;
    }

    public Dictionary<string, SceneRenderEntry> Data
    {
        get { return m_mapEntry; }
    }
}

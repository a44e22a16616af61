/*
 * Parses rows that each give an angle ID plus position, rotation and scale vectors, and keeps one
 * entry per key. A repeated key hands back the stored entry, and the next Serialize call replaces
 * its angle data with the new row.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;

public class AVGAngleEntry : GUtEntry
{
    public class AngleMsgInfo
    {
        public int m_iAngleID;
        public Vector3 m_vPos = Vector3.zero;
        public Vector3 m_vRot = Vector3.zero;
        public Vector3 m_vScale = Vector3.one;
    }

    public AngleMsgInfo m_AVGAngleMsg;

    public override void Serialize(string[] sRow)
    {
        int index = -1;
        AngleMsgInfo angleInfo = new AngleMsgInfo();
        angleInfo.m_iAngleID = _ToInt32(sRow, ++index, 0);
        // Vector3 is a struct, so each assignment below copies temV; reusing it for rotation and
        // scale leaves the stored position untouched.
        Vector3 temV = Vector3.zero;
        temV.x = _ToFloat(sRow, ++index, 0.0f);
        temV.y = _ToFloat(sRow, ++index, 0.0f);
        temV.z = _ToFloat(sRow, ++index, 0.0f);
        angleInfo.m_vPos = temV;
        temV.x = _ToFloat(sRow, ++index, 0.0f);
        temV.y = _ToFloat(sRow, ++index, 0.0f);
        temV.z = _ToFloat(sRow, ++index, 0.0f);
        angleInfo.m_vRot = temV;
        // Scale columns pass 1.0f where position and rotation pass 0.0f, which matches the
        // Vector3.one default.
        temV.x = _ToFloat(sRow, ++index, 1.0f);
        temV.y = _ToFloat(sRow, ++index, 1.0f);
        temV.z = _ToFloat(sRow, ++index, 1.0f);
        angleInfo.m_vScale = temV;

        m_AVGAngleMsg = angleInfo;
    }
}

public class AVGAngleTable : GUtTable
{
    private Dictionary<int, AVGAngleEntry> m_mapEntry = new Dictionary<int, AVGAngleEntry>();

    public AVGAngleTable(string fn)
        : base(fn)
    {
    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return m_mapEntry[iKey];
        }
        AVGAngleEntry avg = new AVGAngleEntry();
        m_mapEntry.Add(iKey, avg);
        return avg;
    }

    public Dictionary<int, AVGAngleEntry> Data
    {
        get { return m_mapEntry; }
    }
}

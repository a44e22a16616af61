/*
 * Collects coloured line segments from any caller and draws them with immediate-mode GL after the
 * attached camera renders. AddLine and the draw step share a lock on the list. The list is emptied
 * after each draw, so a line must be added again every frame to stay visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraLineMaker : MonoBehaviour {

    private List<LineInfo> m_LineList = new List<LineInfo>();

    public struct LineInfo
    {
        public Vector3 m_Start;
        public Vector3 m_End;
        public Color   m_Coolr;
    }

    static Material s_comMaterial = null;

    static void _CreateMaterial()
    {
        if (s_comMaterial == null)
        {
            // Built from inline shader source with alpha blending, no depth writes and no culling,
            // and shared by every instance through the static field.
            s_comMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
        "SubShader { Pass {  " +
        "   Blend SrcAlpha OneMinusSrcAlpha " +
        "   ZWrite Off Cull Off Fog { Mode Off } " +
        "   BindChannels {" +
        "       Bind \"vertex\", vertex Bind \"color\", color }" +
        "} } }");
            s_comMaterial.hideFlags = HideFlags.HideAndDontSave;
            s_comMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    void Start()
    {
        _CreateMaterial();
    }

    public void AddLine(Vector3 st, Vector3 ed, Color color)
    {
        LineInfo newInfo;
        newInfo = new LineInfo();
        newInfo.m_Start = st;
        newInfo.m_End = ed;
        newInfo.m_Coolr = color;
        lock (m_LineList)
        {
            m_LineList.Add(newInfo);
        }
    }

    void _ProcessGL()
    {
        s_comMaterial.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);


        lock (m_LineList)
        {
            foreach (LineInfo info in m_LineList)
            {
                GL.Color(info.m_Coolr);
                // GL.LINES consumes vertices in pairs, so each segment adds exactly two.
                GL.Vertex3(info.m_Start.x,info.m_Start.y,info.m_Start.z);
                GL.Vertex3(info.m_End.x,info.m_End.y,info.m_End.z);
            }
            m_LineList.Clear();
        }

        GL.End();
        GL.PopMatrix();
    }

    void OnPostRender()
    {
        _ProcessGL();
    }
}

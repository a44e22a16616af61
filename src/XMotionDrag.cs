/*
 * Draws a swing trail as a ribbon mesh on a child object. Each LateUpdate turns the two reference
 * points into world positions. While m_turnOn is set, it records them as the newest section
 * whenever either end has moved more than m_minDistance. InterpolateTrailMesh smooths the sections
 * with Catmull-Rom, and GenerateTrailMesh builds one quad per smoothed gap. StartDrag arms a timer
 * whose last fadeOutTime seconds lower the alpha; when it expires, CleanDrag stops recording and
 * empties the trail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挥舞效果
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Customization/XMotionDrag")]

public class XMotionDrag : MonoBehaviour
{
    /// <summary>
    /// 0 scales the alpha of the whole trail; any other value scales it only where the trail
    /// position exceeds the current fade alpha.
    /// </summary>
    private int m_type;
    public Material m_material   = null;

    public Vector3 m_refStartPoint = Vector3.zero;
    public Vector3 m_refEndPoint = Vector3.zero;

    public bool m_turnOn         = true;
    public float m_minDistance    = 0.1f;

    public Color m_startColor    = Color.white;
    public Color m_endColor      = new Color(1, 1, 1, 0);
    public float m_trailScale    = 1.0f;

    public int m_MaxSections     = 10;
    public int m_MaxSegments     = 3;

    private Mesh _m_mesh        = null;
    private GameObject _m_GO    = null;
    private Transform _m_GO_trans = null;

    private List<XTrailSection> _m_sections  = new List<XTrailSection>();
    /// <summary>
    /// _m_sections holds recorded sections, newest first; _m_sectionsT holds smoothed ones and is
    /// reused between frames.
    /// </summary>
    private List<XTrailSection> _m_sectionsT = new List<XTrailSection>();

    /// <summary>
    /// Starts at 2, so without StartDrag the trail is cleaned after about two seconds.
    /// </summary>
    private float m_time    = 2.0f;
    private float _m_fadeAlpha = 1.0f;
    private float m_fadeOutTime;

    protected void Awake()
    {
        // The mesh lives on a child named "Trail" that follows this transform; m_material is read
        // only here, so later changes do not reach the renderer.
        _m_GO = new GameObject("Trail");
        _m_GO_trans = _m_GO.transform;
        _m_GO_trans.parent = transform;

        _m_mesh = _m_GO.AddComponent<MeshFilter>().mesh;
        MeshRenderer renderer = _m_GO.AddComponent<MeshRenderer>();
        renderer.material = m_material;
    }

    protected void LateUpdate()
    {
        Vector3 p1 = transform.TransformPoint(m_refStartPoint);
        Vector3 p2 = transform.TransformPoint(m_refEndPoint);
        float t = Time.time;

        if(m_turnOn == true)
        {
            // Squared distances are compared, so a 0.1 minimum becomes 0.01; an empty list always
            // records.
            if (_m_sections.Count == 0 ||
                ((_m_sections[0].pointS - p1).sqrMagnitude > m_minDistance * m_minDistance ||
                (_m_sections[0].pointE - p2).sqrMagnitude > m_minDistance * m_minDistance))
            {
                XTrailSection section = new XTrailSection();

                section.pointS = p1;
                section.pointE = p2;
                section.time = t;

                _m_sections.Insert(0, section);
            }
        }
        // For example, StartDrag(0.5, 0.3) sets 0.8 seconds. After 0.5 of them, the alpha falls
        // from 1 toward 0 as m_time / 0.3, and at zero CleanDrag runs.
        if (m_time>0)
        {
            m_time -= Time.deltaTime;
            if (m_time <= m_fadeOutTime)
            {
                FadeOut(m_time / m_fadeOutTime);
            }
            if (m_time <= 0)
            {
                CleanDrag();
            }
        }
       

        // Emptied every frame and rebuilt only from four or more sections.
        _m_mesh.Clear();

        if (_m_sections.Count < 4) return;

        XTrailMesh mesh = GenerateTrailMesh();
        if (null != mesh)
        {
            _m_mesh.vertices = mesh.vertices;
            _m_mesh.colors   = mesh.colors;
            _m_mesh.uv       = mesh.uv;
            _m_mesh.triangles = mesh.triangles;
        }
    }
    public void StartDrag(float stopTime ,float fadeOutTime,int type)
    {
        CleanDrag();
        m_turnOn = true;
        m_time = stopTime + fadeOutTime;
        m_fadeOutTime = fadeOutTime;
        _m_fadeAlpha = 1;
        m_type = type;
    }
    public void FadeOut (float time)
    {
        _m_fadeAlpha = time;
    }
    /// <summary>
    /// _m_sectionsT is left as is; the next interpolation trims or overwrites it.
    /// </summary>
    public void CleanDrag()
    {
        m_turnOn = false;
        _m_mesh.Clear();
        _m_sections.Clear();
    }
    protected void OnDrawGizmosSelected()
    {
        Vector3 p1 = transform.TransformPoint(m_refStartPoint);
        Vector3 p2 = transform.TransformPoint(m_refEndPoint);

        Gizmos.DrawWireSphere(p1, 0.02f);
        Gizmos.DrawWireSphere(p2, 0.02f);

        Gizmos.DrawLine(p1, p2);
    }

    private XTrailMesh GenerateTrailMesh()
    {
        List<XTrailSection> smoothSections = InterpolateTrailMesh();

        XTrailMesh trailMesh = new XTrailMesh();
        // Each smoothed section yields two vertices: start edge at even indices, end edge at odd
        // ones.
        trailMesh.vertices = new Vector3[smoothSections.Count * 2];
        trailMesh.colors = new Color[smoothSections.Count * 2];
        trailMesh.uv = new Vector2[smoothSections.Count * 2];

        XTrailSection section = smoothSections[0];

        // if the global matrix transformation is not Identity, we need to transform the vertices 
        Matrix4x4 localMatrix = _m_GO_trans.worldToLocalMatrix;

        Vector2 uv0 = Vector2.zero;
        Vector2 uv1 = Vector2.zero;

        for (int i = 0; i < smoothSections.Count; ++i)
        {
            section = smoothSections[i];

            // Calculating UV coordinates:
            float distance = 0;
            if (i != 0)
            {
                // Runs from 0 at the newest section up to (n-1)/n and never reaches 1: 10 sections
                // give 0, 0.1 ... 0.9. It drives both u and the color blend.
                distance = Mathf.Clamp01(i / (float)(smoothSections.Count)); // This will do it without normalizing.
            }

            // 控制挥舞时特效长度
            float FXScale = 1.0f;

            // Vertices
            Vector3 p = section.pointS - section.pointE;
            float magnitude = p.magnitude;
            p.Normalize();
            // Each end moves toward the other by FXScale times the section length: at 1.0 the ends
            // swap places, and at 0.5 they meet. This edits the smoothed section in place, and the
            // next interpolation replaces it.
            section.pointS += magnitude * FXScale * (-p);
            section.pointE += magnitude * FXScale * p;


            trailMesh.vertices[i * 2    ] = localMatrix.MultiplyPoint(section.pointS);
            trailMesh.vertices[i * 2 + 1] = localMatrix.MultiplyPoint(section.pointE);

            // UV_s
            uv0.x = distance;
            uv0.y = 0;
            uv1.x = distance;
            uv1.y = 1;

            trailMesh.uv[i * 2    ] = uv0;
            trailMesh.uv[i * 2 + 1] = uv1;

            // Colors
            Color lerpColor = Color.Lerp(m_startColor, m_endColor, distance);
            if (m_type == 0)
            {
                lerpColor.a *= _m_fadeAlpha;
            }
            else 
            {
                if (distance > _m_fadeAlpha)
                {
                    lerpColor.a *= _m_fadeAlpha;
                }
            }
            trailMesh.colors[i * 2]     = lerpColor;
            trailMesh.colors[i * 2 + 1] = lerpColor;
            
        }

        // n sections give n-1 quads of two triangles; quad 0 uses vertices 0,1,2 and 2,1,3.
        trailMesh.triangles = new int[(smoothSections.Count - 1) * 2 * 3]; // Two triangles per segment (1 quad)
        for (int i = 0; i < trailMesh.triangles.Length / 6; ++i)
        {
            trailMesh.triangles[i * 6] = i * 2;
            trailMesh.triangles[i * 6 + 1] = i * 2 + 1;
            trailMesh.triangles[i * 6 + 2] = i * 2 + 2;

            trailMesh.triangles[i * 6 + 3] = i * 2 + 2;
            trailMesh.triangles[i * 6 + 4] = i * 2 + 1;
            trailMesh.triangles[i * 6 + 5] = i * 2 + 3;
        }

        return trailMesh;
    }

    private List<XTrailSection> InterpolateTrailMesh()
    {
        if (m_MaxSegments <= 0) // Smooth Segment amount cannot be negative or zero. Segments are pieces of line between two adjacent vertices.
            m_MaxSegments = 1;

        // For example, 5 sections with 3 segments need 12 smoothed sections; extras are dropped
        // from the front.
        int smooth_section_amount = (_m_sections.Count - 1) * m_MaxSegments;
        while (_m_sectionsT.Count > smooth_section_amount)
        {
            _m_sectionsT.RemoveAt(0); // Remove First. Note: this operation can be heavy. There are other ways like reserving the count.
        }

        for (int i = 0; i < _m_sections.Count - 1; ++i)
        {
            // The first gap reuses section 0 as its outer control point, and section4 falls back
            // to section3 whenever i+2 reaches the last index.
            XTrailSection section1 = (i == 0) ? _m_sections[i] : _m_sections[i - 1];
            XTrailSection section2 = _m_sections[i];
            XTrailSection section3 = _m_sections[i + 1];

            XTrailSection section4 = (i + 2) >= (_m_sections.Count - 1) ? _m_sections[i + 1] : _m_sections[i + 2];

            for (int j = 0; j < m_MaxSegments; ++j)
            {
                // Three segments give rates 0, 1/3 and 2/3, so each gap starts exactly at section2
                // and the last recorded section is never emitted itself.
                float rate = j / (float) m_MaxSegments;

                int idx = i * m_MaxSegments + j;
                if (idx < _m_sectionsT.Count)
                {
                    // Entries are overwritten by index and only missing ones appended, so every
                    // entry in range becomes a fresh object.
                    _m_sectionsT[idx] = XTrailSection.Catmull_Rom(section1, section2, section3, section4, rate);
                }
                else
                {
                    _m_sectionsT.Add(XTrailSection.Catmull_Rom(section1, section2, section3, section4, rate));
                }
                
            }
        }

        return _m_sectionsT;
    }
}

class XTrailSection
{
    public Vector3 pointS;
    public Vector3 pointE;
    public float time;

    /// <summary>
    /// Uniform Catmull-Rom weights, halved at the end: t = 0 gives weights 0, 2, 0, 0 and so
    /// exactly p1, and t = 1 gives 0, 0, 2, 0 and so p2. Both ends and the time are blended alike.
    /// </summary>
    public static XTrailSection Catmull_Rom(XTrailSection p0, XTrailSection p1, XTrailSection p2, XTrailSection p3, float t)
    {
        XTrailSection section = new XTrailSection();

        float t2 = t * t;
        float t3 = t2 * t;

        float w1 = -t3 + 2 * t2 - t;
        float w2 = 3 * t3 - 5 * t2 + 2;
        float w3 = -3 * t3 + 4 * t2 + t;
        float w4 = t3 - t2;

        section.pointS = ( w1 * p0.pointS + w2 * p1.pointS + w3 * p2.pointS + w4 * p3.pointS ) * 0.50f;
        section.pointE = ( w1 * p0.pointE + w2 * p1.pointE + w3 * p2.pointE + w4 * p3.pointE ) * 0.50f;

        section.time = ( w1 * p0.time + w2 * p1.time + w3 * p2.time + w4 * p3.time ) * 0.50f; 

        return section;
    }

}

class XTrailMesh
{
    public Vector3[] vertices = null;
    public Color[]  colors    = null;
    public Vector2[] uv       = null;
    public int[] triangles    = null;
}

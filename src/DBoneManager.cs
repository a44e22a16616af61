/*
 * Drives the dynamic-bone chains and the cloth transforms of one character. Start groups each
 * tagged chain into a DBoneGroup under a shared holder object. Each frame, LateUpdate first
 * rotates the cloth transforms from leg angles, then measures the reference's speed. Only above
 * m_MaxSpeed does it clamp chain lengths. OnEnable, OnDisable and OnDestroy keep the holder in
 * step with the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class DBoneManager : MonoBehaviour
{
    /// <summary>
    /// 最大速度
    /// </summary>
    public float m_MaxSpeed = 1;
    public float m_ClothSpeed =1;
    /// <summary>
    /// Speed of m_Reference in units per second, updated each LateUpdate after the cloth steps.
    /// </summary>
    public float m_CurSpeed;
    public bool m_FixedLengthUpdate = true;
    public bool m_HitCloth = true;
    public Transform[] m_Legs;
    public float m_Angle = 15;
    public Transform m_Cloth;
    public float m_AngleY;
    public float m_AngleZ;
    public float m_AngleX = 310f;
    public Transform m_Cloth_L;
    public Transform m_Cloth_R;
    public bool m_Left;
    private bool m_bRemoveScript;
    private List<DBoneGroup> m_DBoneGroups = new List<DBoneGroup>();
    private GameObject m_DBoneObj;
    private Vector3 m_vLastPos;
    private Transform m_Reference;

    // Use this for initialization
    void Start()
    {
        Transform[] childs = this.GetComponentsInChildren<Transform>();
        // Falls back to this transform; the last descendant named "Hips" replaces it.
        m_Reference = transform;
        foreach (Transform child in childs)
        {
            if (child.tag == "dynamic_bone")
            {
                if (child.parent)
                {
                    // Only the top of a tagged chain starts a group. Tagged descendants are
                    // collected by that group's Init.
                    if (child.parent.tag == "dynamic_bone")
                    {
                        continue;
                    }
                }
                else
                {
                    // A tagged transform without a parent can only be this object's root.
                    m_bRemoveScript = true;
                }
                DBoneGroup dBoneGroup = new DBoneGroup();
                dBoneGroup.Init(child.gameObject);
                m_DBoneGroups.Add(dBoneGroup);
            }
            if (child.name == "Hips")
            {
                m_Reference = child;
            }
        }

        if (m_DBoneGroups.Count > 0)
        {
            m_DBoneObj = new GameObject(name + "_DBone");
            for (int i = 0; i < m_DBoneGroups.Count; i++)
            {
                (m_DBoneGroups[i].m_Obj.transform).parent = m_DBoneObj.transform;
            }
        }
        else
        {
            m_bRemoveScript = true;
        }
        // When the script removes itself, the flag also stops OnDisable and OnDestroy from
        // deactivating or destroying the holder.
        if (m_bRemoveScript)
            Destroy(this);
    }

    void LateUpdate()
    {
        // The cloth steps use m_CurSpeed from the previous frame, since it is recomputed below.
        HitCloth();
        HitClothLR();
        // For example, moving 0.05 units in 0.02 s gives 2.5. On the first frame m_vLastPos is
        // still the zero vector, so the distance is measured from the origin.
        m_CurSpeed = (m_Reference.position - m_vLastPos).magnitude / Time.deltaTime;
        m_vLastPos = m_Reference.position;
        if (m_CurSpeed <= m_MaxSpeed)
            return;
        if (!m_FixedLengthUpdate)
            return;
        for (int i = 0; i < m_DBoneGroups.Count; i++)
        {
            m_DBoneGroups[i].Update();
        }
    }

    /// <summary>
    /// Rotates m_Cloth. When slow, it resets to y −180 and z 0; when moving, it follows the lowest
    /// leg angle above 180 degrees. It needs at least two legs.
    /// </summary>
    private void HitCloth()
    {
        if (!m_HitCloth)
            return;
        if (m_Cloth == null || m_Legs.Length <= 1)
            return;
        float angle = 360;
        if (m_CurSpeed<= m_ClothSpeed)
        {
            Quaternion m_Quaternion = m_Cloth.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            m_Euler.z = 0f;
            m_Euler.y = -180f;
            m_Quaternion.eulerAngles = m_Euler;
            // Slerp with t = 1 returns the target, so this sets the rotation directly.
            m_Cloth.localRotation = Quaternion.Slerp(m_Cloth.localRotation, m_Quaternion, 1f);
        }
        else if ((m_Legs[0].localEulerAngles.z >180f && m_Legs[0].localEulerAngles.z<360f)|| (m_Legs[1].localEulerAngles.z > 180f && m_Legs[1].localEulerAngles.z < 360f))
        {
            // m_Left limits the search to the first leg.
            int i = 2;
            if (m_Left)
            {
                i = 1;
            }
            for (int j = 0; j < i; j++)
            {
                if (m_Legs[j].localEulerAngles.z < angle)
                {
                    if (m_Legs[j].localEulerAngles.z > 180f)
                    {
                        // Picks the smallest leg z in (180, 360). If no searched leg qualifies,
                        // angle stays 360, which makes m_Angle 0.
                        angle = m_Legs[j].localEulerAngles.z;
                    }
                }
            }
            Quaternion m_Quaternion = m_Cloth.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            // For leg z 330, m_Angle is (330 − 360) / 3 = −10, so z becomes 320 − m_AngleZ. The
            // public field is overwritten on every call.
            m_Angle= (angle- 360f) / 3f;
            m_Euler.z =  angle + m_Angle - m_AngleZ;
            if(m_Left)
            {
                m_Euler.x = m_AngleX;
                m_Euler.y = -180f+m_AngleY;
            }
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth.localRotation = Quaternion.Slerp(m_Cloth.localRotation, m_Quaternion, 1f);
        }
    }

    /// <summary>
    /// Rotates the left and right cloth pieces from their own leg's z angle. It indexes m_Legs[0]
    /// and m_Legs[1] without checking the length.
    /// </summary>
    private void HitClothLR()
    {
        if (!m_HitCloth)
            return;
        if (m_Cloth_L == null ||m_Cloth_R == null)
            return;
        if (m_CurSpeed <= m_ClothSpeed)
        {
            // Each piece is briefly placed under the leg's parent so its local rotation is set in
            // that space, then returned to the leg. Setting parent keeps its world pose.
            m_Cloth_L.parent = m_Legs[0].parent;
            Quaternion m_Quaternion = m_Cloth_L.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            m_Euler.x = 0.000188585f;
            m_Euler.y = 180f;
            m_Euler.z = 3.01279f;
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth_L.localRotation = Quaternion.Slerp(m_Cloth_L.localRotation, m_Quaternion, 1f);
            m_Cloth_L.parent = m_Legs[0];
        }
        else if ((m_Legs[0].localEulerAngles.z > 180f && m_Legs[0].localEulerAngles.z < 360f))
        {
            m_Cloth_L.parent = m_Legs[0].parent;
            float z = m_Legs[0].localEulerAngles.z;
            Quaternion m_Quaternion = m_Cloth_L.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            if (!m_Left)
            {
                // For leg z 300, this gives z 310 and x 30. The right side uses x −30. With m_Left
                // set, only the reparenting happens.
                m_Euler.z = z+(360f-z)/6;
                m_Euler.x = (360f - z) / 2;
                m_Euler.y = 180f;
            }
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth_L.localRotation = Quaternion.Slerp(m_Cloth_L.localRotation, m_Quaternion, 1f);
            m_Cloth_L.parent = m_Legs[0];
        }
        else
        {
            // Outside the (180, 360) range, the piece returns to the same fixed rest angles as
            // when slow.
            m_Cloth_L.parent = m_Legs[0].parent;
            Quaternion m_Quaternion = m_Cloth_L.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            m_Euler.x = 0.000188585f;
            m_Euler.y = 180f;
            m_Euler.z = 3.01279f;
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth_L.localRotation = Quaternion.Slerp(m_Cloth_L.localRotation, m_Quaternion, 1f);
            m_Cloth_L.parent = m_Legs[0];
        }




        if (m_CurSpeed <= m_ClothSpeed)
        {
            m_Cloth_R.parent = m_Legs[1].parent;
            Quaternion m_Quaternion = m_Cloth_R.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            m_Euler.x = 0.000188585f;
            m_Euler.y = 180f;
            m_Euler.z = 3.01279f;
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth_R.localRotation = Quaternion.Slerp(m_Cloth_R.localRotation, m_Quaternion, 1f);
            m_Cloth_R.parent = m_Legs[1];
        }
        else if ((m_Legs[1].localEulerAngles.z > 180f && m_Legs[1].localEulerAngles.z < 360f))
        {
            m_Cloth_R.parent = m_Legs[1].parent;
            float z = m_Legs[1].localEulerAngles.z;
            Quaternion m_Quaternion = m_Cloth_R.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            if (!m_Left)
            {
                m_Euler.z = z + (360f - z) / 6;
                m_Euler.x = -(360f - z) / 2;
                m_Euler.y = 180f;
            }
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth_R.localRotation = Quaternion.Slerp(m_Cloth_R.localRotation, m_Quaternion, 1f);
            m_Cloth_R.parent = m_Legs[1];
        }
        else
        {
            m_Cloth_R.parent = m_Legs[1].parent;
            Quaternion m_Quaternion = m_Cloth_R.localRotation;
            Vector3 m_Euler = m_Quaternion.eulerAngles;
            m_Euler.x = 0.000188585f;
            m_Euler.y = 180f;
            m_Euler.z = 3.01279f;
            m_Quaternion.eulerAngles = m_Euler;
            m_Cloth_R.localRotation = Quaternion.Slerp(m_Cloth_R.localRotation, m_Quaternion, 1f);
            m_Cloth_R.parent = m_Legs[1];
        }
    }

    /// <summary>
    /// On the first enable this runs before Start, while the list is still empty. Afterwards, it
    /// re-places the bones relative to the anchor before showing the holder again.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < m_DBoneGroups.Count; i++)
        {
            m_DBoneGroups[i].Reset();
        }
        if (m_DBoneObj && !m_bRemoveScript)
        {
            m_DBoneObj.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (m_DBoneObj && !m_bRemoveScript)
        {
            m_DBoneObj.SetActive(false);
        }
    }

    /// <summary>
    /// The holder sits outside this hierarchy, so it has to be destroyed explicitly.
    /// </summary>
    void OnDestroy()
    {
        if (m_DBoneObj && !m_bRemoveScript)
        {
            Destroy(m_DBoneObj);
        }
    }
}

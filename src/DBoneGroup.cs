/*
 * Holds one chain of transforms tagged "dynamic_bone", moved out of the character into a flat
 * holder object. Init records, for each bone, its original parent, its distance to that parent and
 * its world pose. Reset later moves the bones by however far the anchor has moved since Init.
 * Update pulls each bone back to its recorded distance from its original parent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 每一个的Dbone列
/// </summary>
public class DBoneGroup
{
    public GameObject m_Obj;
    public GameObject m_ConnectRigidbody;
    public Transform m_AnchorTrans;
    public Matrix4x4 m_ConnectMatrixInv = new Matrix4x4();
    public Dictionary<GameObject, Matrix4x4> m_DBonesMatrix = new Dictionary<GameObject, Matrix4x4>();
    public List<Transform> m_Bones = new List<Transform>();
    public List<Transform> m_ConnectBones = new List<Transform>();
    public List<float> m_BonesDistance = new List<float>();

    public DBoneGroup()
    {
    }

    public void Init(GameObject connectObj)
    {
        m_Obj = new GameObject(connectObj.name + "_DBone");
        if(connectObj.transform.parent)
        {
            m_AnchorTrans = connectObj.transform.parent;
        }
        else
        {
            m_AnchorTrans = connectObj.transform;
        }
        // The anchor's pose at Init. Reset uses its inverse to measure how far the anchor has
        // moved since then.
        m_ConnectMatrixInv = Matrix4x4.TRS(m_AnchorTrans.position,m_AnchorTrans.rotation,m_AnchorTrans.lossyScale).inverse;
        Transform[] trans = connectObj.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if(tran.tag == "dynamic_bone")
            {
                // Untagging keeps the manager's scan from starting another group on these bones.
                tran.tag = "Untagged";
                float dis = Vector3.Distance(tran.position, tran.parent.position);
                m_ConnectRigidbody = tran.parent.gameObject;
                m_Bones.Add(tran);
                m_ConnectBones.Add(tran.parent);
                m_BonesDistance.Add(dis);
                // The bone is moved under the holder. Its original parent is kept in
                // m_ConnectBones for Update.
                tran.parent = m_Obj.transform;
                m_DBonesMatrix.Add(tran.gameObject, Matrix4x4.TRS(tran.position, tran.rotation, tran.lossyScale));
            }
        }
    }

    public void Reset()
    {
        if (!m_AnchorTrans)
            return;
        foreach (GameObject obj in m_DBonesMatrix.Keys)
        {
            // Current anchor × inverse initial anchor × recorded pose applies the anchor's
            // movement to each bone's original pose. Scale is not reapplied.
            Matrix4x4 newMatrix = Matrix4x4.TRS(m_AnchorTrans.position, m_AnchorTrans.rotation, m_AnchorTrans.lossyScale) * m_ConnectMatrixInv * m_DBonesMatrix[obj];
            obj.transform.position = newMatrix.GetColumn(3);
            obj.transform.rotation = Quaternion.LookRotation(newMatrix.GetColumn(2), newMatrix.GetColumn(1));

            //附加刚体只有在开启Collider后。DBone才不会失效
            obj.GetComponent<Joint>().connectedBody = obj.GetComponent<Joint>().connectedBody;
        }
    }

    public void Update()
    {
        for (int i = 0; i < m_Bones.Count; i++)
        {
            Vector3 dir = m_Bones[i].position - m_ConnectBones[i].position;
            float speed = 1;
            // With a recorded distance of 0.5 and a bone now 0.8 away, the bone moves back to 0.5
            // along the same direction. speed is fixed at 1.
            dir = dir.normalized * speed * m_BonesDistance[i];
            m_Bones[i].position = m_ConnectBones[i].position + dir;
        }
    }
}

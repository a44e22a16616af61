/*
 * Records one bone's ragdoll setup (its parent, local pose, Rigidbody settings and CharacterJoint
 * settings) with SetValue, and rebuilds it later through the reset methods in the order listed
 * below. ResetTPose saves the current local pose before applying the recorded one so
 * ResetTransform can put it back, and ResetCharJoint links to the connected body's Rigidbody,
 * which ResetRigidBody recreates. SetRadollTransform captures a world pose that BlendPos and
 * BlendRot ease toward.
 */
using UnityEngine;

// 이전, 이후 서술된 순서를 지켜주세요
//resetHierarchy
//resetTPose
//resetTransform
//resetRigidBody
//resetCharJoint
public class RagdollComponent
{
	private	Transform m_ParentTrans = null;
	private	Vector3 m_vTPos = Vector3.zero;
	private	Vector3 m_vTRot = Vector3.zero;
	private	Vector3 m_vTempPos = Vector3.zero;
	private	Vector3 m_vTempRot = Vector3.zero;

	private	Vector3 m_vRagdollPos = Vector3.zero;
	private	Quaternion m_vRagdollRot;

	private	float m_fMass;
	private	float m_fDrag;
	private	float m_fAngularDrag;
	private	bool m_bCharJoint = false;
	private	GameObject m_ConectBody = null;
	private	Vector3 m_vAnchor;
	private	Vector3 m_vAxis;
	private	Vector3 m_vSwingAxis;
	private	float m_fLowTwist;
	private	float m_fHighTwist;
	private	float m_fSwing1;
	private	float m_fSwing2;

	/// <summary>
	/// Bones recorded without a CharacterJoint count as the root.
	/// </summary>
	public bool IsRoot()
	{
		return !m_bCharJoint;
	}

	public void SetValue(GameObject obj)
	{
		// The object must have a Rigidbody, since its mass and drag are read unconditionally.
		Rigidbody rb = obj.GetComponent<Rigidbody>();
		CharacterJoint cj = obj.GetComponent<CharacterJoint>();
		
		m_ParentTrans = obj.transform.parent;
		m_vTPos = obj.transform.localPosition;
		m_vTRot = obj.transform.localEulerAngles;
		
		m_fMass = rb.mass;
		m_fDrag = rb.drag;
		m_fAngularDrag = rb.angularDrag;
		
		if (!cj)
		{
			m_bCharJoint = false;
			return;
		}
		else
		{
			m_bCharJoint = true;
		}
		
		// The connected body's GameObject is kept rather than its Rigidbody, so the joint can be
		// relinked after that Rigidbody is re-added.
		m_ConectBody = cj.connectedBody.gameObject;
		m_vAnchor = cj.anchor;
		m_vAxis = cj.axis;
		m_vSwingAxis = cj.swingAxis;

		m_fLowTwist = cj.lowTwistLimit.limit;
		m_fHighTwist = cj.highTwistLimit.limit;
		m_fSwing1 = cj.swing1Limit.limit;
		m_fSwing2 = cj.swing2Limit.limit;
	}

	public void SetRadollTransform(GameObject obj)
	{
		m_vRagdollPos = obj.transform.position;
		m_vRagdollRot = obj.transform.rotation;
	}

	public void BlendPos(GameObject obj, float weight)
	{
		// Weight 0 leaves the position, 1 snaps to the recorded ragdoll position, and 0.5 moves
		// halfway.
		obj.transform.position = Vector3.Lerp(obj.transform.position, m_vRagdollPos, weight);
	}

	public void BlendRot(GameObject obj, float weight)
	{
		obj.transform.rotation = Quaternion.Slerp(obj.transform.rotation, m_vRagdollRot, weight);
	}

	public void ResetHierarchy(GameObject obj)
	{
		if (m_ParentTrans && obj.transform.parent != m_ParentTrans)
		{
			obj.transform.parent = m_ParentTrans;
		}
	}

	public void ResetTPose(GameObject obj)
	{
		// The pose being replaced is saved first; ResetTransform restores it, so it must come
		// after this call.
		m_vTempPos = obj.transform.localPosition;
		m_vTempRot = obj.transform.localEulerAngles;
		
		obj.transform.localPosition = m_vTPos;
		obj.transform.localEulerAngles = m_vTRot;
	}

	public void ResetTransform(GameObject obj)
	{
		obj.transform.localPosition = m_vTempPos;
		obj.transform.localEulerAngles = m_vTempRot;
	}

	public void ResetRigidBody(GameObject obj)
	{
		Rigidbody rb = obj.GetComponent<Rigidbody>();
		// Reuses an existing Rigidbody or adds one, then turns off kinematic so physics drives the
		// bone.
		rb = (rb) ? rb : obj.AddComponent<Rigidbody>() ;
		
		rb.mass = m_fMass;
		rb.drag = m_fDrag;
		rb.angularDrag = m_fAngularDrag;
		rb.isKinematic = false;
	}

	public void ResetCharJoint(GameObject obj)
	{
		if (!m_bCharJoint)
			return;
			
		// A new joint is added on every call, whatever joints the object already has.
		CharacterJoint cj = obj.AddComponent<CharacterJoint>();
		cj.connectedBody = m_ConectBody.GetComponent<Rigidbody>();
		cj.anchor = m_vAnchor;
		cj.axis = m_vAxis;
		cj.swingAxis = m_vSwingAxis;
		
		// SoftJointLimit is a struct, so each assignment copies it and one instance serves all
		// four limits with only limit changed.
		SoftJointLimit sjl = new SoftJointLimit();
		sjl.bounciness = 0;
		sjl.damper = 0;
		sjl.spring = 0;
		
		sjl.limit = m_fLowTwist;
		cj.lowTwistLimit = sjl;

		sjl.limit = m_fHighTwist;
		cj.highTwistLimit = sjl;
		
		sjl.limit = m_fSwing1;
		cj.swing1Limit = sjl;
		
		sjl.limit = m_fSwing2;
		cj.swing2Limit = sjl;
	}
}

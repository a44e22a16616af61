/*
 * Switches a jointed character between live ragdoll physics and its animated pose. Awake registers
 * each gravity-using rigidbody's GameObject with a RagdollComponent that can restore its physics
 * and pose, then strips the physics. StartRagdoll rebuilds the physics and pushes the root.
 * OnBlendAnimation records the fallen pose and strips physics again, and _Blend_Ragdoll_Animation
 * then eases the parts back toward animation. m_State gates these steps: stripping runs only from
 * state 1, and rebuilding runs only from any other state.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollController : MonoBehaviour 
{
	/// <summary>
	/// Parts cut loose from the body (joint destroyed, unparented) each time StartRagdoll rebuilds
	/// the ragdoll.
	/// </summary>
	public List<Transform> 	m_BreakParts = new List<Transform>();
	public float			m_BlendTime = 0.5f;
	public Transform		m_LeftFoot;
	public Transform		m_RightFoot;
	public Transform		m_Head;
	public Transform		m_Hips;

	private Dictionary<GameObject, RagdollComponent> m_RagdollPart = new Dictionary<GameObject, RagdollComponent>();
	private float			m_CurBlendTime = 0;
	private Vector3			m_FeetPos;
	private Vector3			m_HeadPos;
	private Vector3			m_HipsPos;
	/// <summary>
	/// 1 while ragdoll physics are live, 2 after OnBlendAnimation, 0 once physics are stripped or
	/// the blend ends. It starts at 1 so the cleanup called from Awake actually strips the
	/// components.
	/// </summary>
	private int 			m_State = 1;

    public bool IsBlending()
    {
        return m_CurBlendTime >= m_BlendTime;
    }

    void Awake()
    {
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		Collider[] colliders = GetComponentsInChildren<Collider>();
		if((rigidbodies.Length >0 && colliders.Length >0) || 
			m_RagdollPart.Count>0)
        {
            _InitRagdollComponents();
        }
		else
		{
			// remove controller if body has no usefull colliders or rigidbodies
			DetachRagdoll();
		}
    }

	// init ragdoll components
	void _InitRagdollComponents()
	{
		if(m_RagdollPart.Count == 0)
		{
			Rigidbody[] rigidbodies = transform.GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody rigidbody in rigidbodies) 
			{
				// Rigidbodies with gravity off stay out of the map, so nothing below resets,
				// blends or strips them.
				if(!rigidbody.useGravity)
					continue;

				GameObject go = rigidbody.gameObject;
				RagdollComponent value = new RagdollComponent();
				value.SetValue(go);
				m_RagdollPart.Add(go, value);
			}

			_InitPartsTrans();
		}
		CleanRagdollComponents();
	}

	void _InitPartsTrans()
	{
		Transform[] allTransforms = transform.GetComponentsInChildren<Transform>();
		for(int i=0; i < allTransforms.Length; i++)
		{
			// Bones already set in the inspector are kept; otherwise the first transform with
			// exactly this name is used.
			if(allTransforms[i].name == "Hips" && m_Hips == null)
			{
				m_Hips = allTransforms[i];
			}
			else if(allTransforms[i].name == "Head" && m_Head == null)
			{
				m_Head = allTransforms[i];
			}
			else if(allTransforms[i].name == "LeftFoot" && m_LeftFoot == null)
			{
				m_LeftFoot = allTransforms[i];
			}
			else if(allTransforms[i].name == "RightFoot" && m_RightFoot == null)
			{
				m_RightFoot = allTransforms[i];
			}
		}
	}

	void _Blend_Ragdoll_Animation()
	{
		m_CurBlendTime += Time.deltaTime;
		// Weight falls linearly from 1 to 0: with m_BlendTime 0.5, 0.25 s in gives 1 - 0.25/0.5 =
		// 0.5.
		float blendMuch = 1.0f - (m_CurBlendTime / m_BlendTime);
		blendMuch = Mathf.Clamp01(blendMuch);

		// Shifts the root by how far the hips are from where OnBlendAnimation recorded them,
		// pulling the hips back to that spot.
		Vector3 posDiff = m_HipsPos - m_Hips.position;
		Vector3 newPos = transform.position + posDiff;

		RaycastHit[] hits = Physics.RaycastAll(new Ray(newPos, Vector3.down));
		// Height starts at 0 and rises to the highest hit not on this character, so ground below 0
		// is ignored and the body's own colliders never count.
		newPos.y = 0.0f;
		foreach (RaycastHit hit in hits) 
		{
			if(!hit.transform.IsChildOf(transform))
			{
				newPos.y = Mathf.Max(newPos.y, hit.point.y);
			}
		}
		// At weight 0 the height settles at the ground height found above.
		newPos.y = Mathf.Lerp(newPos.y, transform.position.y, blendMuch);
		
		transform.position = newPos;

		Vector3 animDirection = m_HeadPos - m_FeetPos;
		animDirection.y = 0.0f;

		Vector3 centerFeet = (m_LeftFoot.position + m_RightFoot.position)*0.5f;
		Vector3 ragdollDirection = m_Head.position - centerFeet;
		ragdollDirection.y = 0.0f;

		// Turns the root so the current feet-to-head heading, flattened to the ground plane,
		// matches the one recorded when the blend began.
		transform.rotation *= Quaternion.FromToRotation(ragdollDirection.normalized, animDirection.normalized);

		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			// Only the hips blend position; every part, hips included, blends rotation by the same
			// weight.
			if(go.transform == m_Hips)
			{
				m_RagdollPart[go].BlendPos(go, blendMuch);
			}
			m_RagdollPart[go].BlendRot(go, blendMuch);
		}

		if(blendMuch == 0.0f)
			m_State = 0;
	}
	
	public void StartRagdoll(Vector3 force, ForceMode mode) 
	{
		_ResetRagdoll();
		foreach (GameObject go in m_RagdollPart.Keys) 
		{	
			// Force goes only to root parts; the others are linked to them by joints.
			if(m_RagdollPart[go].IsRoot())
			{
				// add sound controller to get soound when "Hips" collides with ohter object( e.g.: 벽 )
				if(go.name == "Hips" && go.GetComponent<RagdollSound>() == null)
				{
					go.AddComponent<RagdollSound>();
				}
				go.GetComponent<Rigidbody>().AddForce(force, mode);
			}
		}
		foreach (KeyValuePair<GameObject, RagdollComponent> data in m_RagdollPart)
		{
		    data.Key.layer = LayerMask.NameToLayer("Ragdoll");
		}
		m_State = 1;
	}
	
	public void OnBlendAnimation()
	{
		m_CurBlendTime	= 0;
		foreach (GameObject go in m_RagdollPart.Keys) 
		{	
			if(!go)
				continue;

			// Each part records its current, fallen transform before the physics are removed.
			m_RagdollPart[go].SetRadollTransform(go);
		}

		// Runs only from state 1; transforms stay in the fallen pose so the blend starts from it.
		_CleanRagdollComponents(false);
		
		// World positions of the feet midpoint, hips and head, used by each blend step as targets
		// for heading and root placement.
		m_FeetPos =	 (m_LeftFoot.position + m_RightFoot.position) * 0.5f;
		m_HipsPos = m_Hips.position;
		m_HeadPos = m_Head.position;
		
		m_State	  = 2;
	}

	// remove rigidbodies and character joints
	public void CleanRagdollComponents()
	{
		_CleanRagdollComponents(true);
		m_State = 0;
	}

	public void CleanRagdollComponents(bool bResetTrans)
	{
		_CleanRagdollComponents(bResetTrans);
	}

	public void DetachRagdoll()
	{
		_CleanRagdollComponents(false);

		foreach (GameObject go in m_RagdollPart.Keys) 
		{	
			if(!go)
				continue;

			// Colliders and joints go in a first pass and rigidbodies only afterwards, because a
			// CharacterJoint needs a Rigidbody on its own GameObject and may link to another
			// part's.
			if(go.GetComponent<Collider>())
			{
				Object.DestroyImmediate(go.GetComponent<Collider>());
			}

			if(go.GetComponent<CharacterJoint>())
            {
                go.GetComponent<CharacterJoint>().connectedBody = null;
                Object.DestroyImmediate(go.GetComponent<CharacterJoint>());
            }
        }

		foreach (GameObject go in m_RagdollPart.Keys) 
		{	
			if(!go)
				continue;

			if(go.GetComponent<Rigidbody>())
				Object.DestroyImmediate(go.GetComponent<Rigidbody>());
		}
		_ResetTPose();

		Destroy(this);
	}

	void _CleanRagdollComponents(bool bResetTrans)
	{
		if(m_State != 1)
			return;

		foreach (GameObject go in m_RagdollPart.Keys) 
		{	
			if(!go)
				continue;

			// All joints are removed in this first pass so none still points at a rigidbody
			// destroyed in the next.
			CharacterJoint characterJoint = go.GetComponent<CharacterJoint>();
			if(characterJoint)
			{
				characterJoint.connectedBody = null;
				Object.DestroyImmediate(characterJoint);
			}
		}

		foreach (GameObject go in m_RagdollPart.Keys) 
		{	
			if(!go)
				continue;

			// Colliders are disabled, not destroyed, so _ResetCollider can switch them back on.
			if(go.GetComponent<Collider>())
				go.GetComponent<Collider>().enabled = false;
			if(go.GetComponent<Rigidbody>())
				Object.DestroyImmediate(go.GetComponent<Rigidbody>());

			if(bResetTrans)
			{
				m_RagdollPart[go].ResetHierarchy(go);
				m_RagdollPart[go].ResetTPose(go);
			}
		}
	}

	// return to orign ragdoll states
	void _ResetRagdoll()
	{
		if(m_State == 1)
			return;

		// Bones go to the T-pose first; rigidbodies are restored before the joints that connect to
		// them, then colliders and the saved transforms.
		_ResetTPose();

		_ResetRigidBody();
		_ResetCharJoint();
		_ResetCollider();
		_ResetTransform();

		_BreakParts();
	}

	void _BreakParts()
	{
		for(int i=0;i<m_BreakParts.Count;i++)
		{
			CharacterJoint joint = m_BreakParts[i].GetComponent<CharacterJoint>();
			if(joint != null)
			{
				Destroy(joint);
			}
			m_BreakParts[i].transform.parent = null;
		}
	}

	void _ResetHierarchy()
	{
		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			m_RagdollPart[go].ResetHierarchy(go);
		}
	}

	void _ResetTPose()
	{
		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			m_RagdollPart[go].ResetTPose(go);
		}
	}
	
	void _ResetTransform()
	{
		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			m_RagdollPart[go].ResetTransform(go);
		}
	}
	
	void _ResetRigidBody()
	{
		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			m_RagdollPart[go].ResetRigidBody(go);
		}
	}
	
	void _ResetCharJoint()
	{
		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			m_RagdollPart[go].ResetCharJoint(go);
		}
	}
	
	void _ResetCollider()
	{
		foreach (GameObject go in m_RagdollPart.Keys) 
		{
			if(go.GetComponent<Collider>())
					go.GetComponent<Collider>().enabled = true;
		}
	}

    void OnDisable()
    {
        CleanRagdollComponents();
    }
}

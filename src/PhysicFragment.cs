/*
 * Turns one piece of a breakable object into a physics body on demand. It starts frozen with its
 * colliders off. Desturct frees it and gives it an impulse, Sleep freezes it again, and Recover
 * snaps it back to its saved pose. While it moves, it records the PhysicObject and PhysicFragment
 * colliders it touches. On Sleep it registers itself and those touching fragments with each
 * touched PhysicObject through AddFragment, which calls back AddRegisterObj, and Desturct undoes
 * those registrations.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicFragment : MonoBehaviour 
{
	public bool m_IsLargeFragment;

	Rigidbody m_Rigidbody;
	Collider[] m_Colliders;

	public Collider[] Colliders {
		get {
			return	m_Colliders;
		}
	}

	List<PhysicObject> m_RegisterObj = new List<PhysicObject>();
	List<PhysicObject> m_ContactObj = new List<PhysicObject> ();
	List<PhysicFragment> m_ContactFragments = new List<PhysicFragment> ();

	Transform m_OriginParent;
	Vector3 m_OriginPos;
	Quaternion m_OriginRot;

	// Use this for initialization
	void Awake () 
	{
		// The parent and local pose are kept so Recover can put the piece back exactly where it
		// sat in the intact object.
		m_OriginParent = this.transform.parent;

		m_OriginPos = this.transform.localPosition;
		m_OriginRot = this.transform.localRotation;

		m_Rigidbody = this.GetComponent<Rigidbody>();
		m_Colliders = this.GetComponentsInChildren<Collider>();

		// Pieces start frozen and non-colliding, and only Desturct turns their physics on.
		m_Rigidbody.isKinematic = true;
		for (int i = 0 ; i < m_Colliders.Length ; i ++)
		{
			m_Colliders[i].enabled = false;
		}
	}

	public void AddRegisterObj(PhysicObject obj)
	{
		m_RegisterObj.Add (obj);
	}

	public void Desturct(Vector3 dir, float force, float torque)
	{
		for (int i = 0 ; i < m_RegisterObj.Count ; i ++)
		{
			m_RegisterObj[i].RemoveFragment(this);
		}
		m_RegisterObj.Clear ();

		m_ContactObj.Clear ();
		m_ContactFragments.Clear ();
		
		// A piece that is already moving keeps its motion and gets no second impulse, though its
		// registrations and contact lists are still dropped above.
		if(m_Rigidbody.isKinematic == false)
		{
			return;
		}
		
		m_Rigidbody.isKinematic = false;
		
		for (int i = 0 ; i < m_Colliders.Length ; i ++)
		{
			m_Colliders[i].enabled = true;
		}
		
		AddForce (dir, force, torque);
	}

	public void AddForce(Vector3 dir, float force, float torque)
	{
		// The impulse always points upward. For dir (3,0,4), the normalized (0.6,0,0.8) becomes
		// (0.6,1.5,0.8) times force, and a zero dir gives a straight-up (0,1.5,0).
		dir.Normalize();
		
		this.m_Rigidbody.AddForce(new Vector3(dir.x, 1.5f , dir.z) * force , ForceMode.Impulse);
		this.m_Rigidbody.AddTorque(new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1)) * torque , ForceMode.Impulse);
	}

	public void Recover()
	{
		this.transform.parent = m_OriginParent;

		this.transform.localPosition = m_OriginPos;
		this.transform.localRotation = m_OriginRot;

		m_Rigidbody.isKinematic = true;
		for (int i = 0 ; i < m_Colliders.Length ; i ++)
		{
			m_Colliders[i].enabled = false;
		}
	}

	public void Sleep()
	{
		m_Rigidbody.isKinematic = true;
		for (int i = 0 ; i < m_Colliders.Length ; i ++)
		{
			// Large fragments are frozen but keep their colliders enabled.
			if(m_IsLargeFragment == true)
			{
				continue;
			}
			m_Colliders[i].enabled = false;
		}

		CheckContact ();
	}

	void CheckContact()
	{
		for (int i = 0 ; i < m_ContactObj.Count ; i ++)
		{
			m_ContactObj[i].AddFragment(this);

			for (int j = 0 ; j < m_ContactFragments.Count ; j ++)
			{
				m_ContactObj[i].AddFragment(m_ContactFragments[j]);
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts) 
		{
			if(contact.otherCollider.tag == "sobj")
			{
				PhysicObject objData = contact.otherCollider.GetComponent<PhysicObject>();
				if(objData != null)
				{
					m_ContactObj.Add(objData);
				}
				continue;
			}
			else
			{
				PhysicFragment objData = contact.otherCollider.GetComponent<PhysicFragment>();
				if(objData != null)
				{
					m_ContactFragments.Add(objData);
				}
				continue;
			}
		}
	}

	void OnCollisionExit(Collision collision)
	{
		foreach (Collider otherCollider in new Collider[] { collision.collider }) 
		{
			if(otherCollider.tag == "sobj")
			{
				PhysicObject objData = otherCollider.GetComponent<PhysicObject> ();
				if(objData != null && m_ContactObj.Contains(objData) == true)
				{
					// RemoveAll is used because OnCollisionEnter adds one entry per contact point,
					// so the same object can appear several times.
					m_ContactObj.RemoveAll(o => o == objData);
				}
				continue;
			}
			else
			{
				PhysicFragment objData = otherCollider.GetComponent<PhysicFragment>();
				if(objData != null && m_ContactFragments.Contains(objData) == true)
				{
					m_ContactFragments.RemoveAll(f => f == objData);
				}
				continue;
			}
		}
	}
}

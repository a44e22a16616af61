/*
 * Manages a breakable object made of child rigidbodies, each wrapped in a PhysicFragment and
 * optionally hidden behind one intact child mesh until it breaks. Destruct swaps the intact mesh
 * for the pieces and blasts its own pieces plus any foreign fragments that settled on it. It also
 * moves those pieces to the Ragdoll layer, turns off lights, requests a sound, and may schedule a
 * fade-out and destruction. Sleep freezes all those pieces, which lets each one register with the
 * objects it rests on, and Recover restores its own pieces and forgets the foreign ones. InitTrap
 * makes collisions notify a trap object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhysicObject : MonoBehaviour 
{
	Rigidbody[] m_Rigidbodys;

	List<PhysicFragment> m_Fragments = new List<PhysicFragment> ();
	List<PhysicFragment> m_OtherFragments = new List<PhysicFragment> ();
	
	public float m_fForce = 1f;
	public float m_fTorque = 1f;
	public float m_fRange = 0.2f;
	public string m_sDestroySound = string.Empty;
	public bool m_bDetactCollision;
	public bool m_bDestroyObj;
	bool m_bDesturct;
	
	float _fDeadTime = 0f;
	GameObject m_Trap;
	Renderer[] _pRenderers;
	Transform _pIntactRenderer;

	void Awake()
	{
		m_Rigidbodys = this.GetComponentsInChildren<Rigidbody>();
		
		for (int i = 0 ; i < m_Rigidbodys.Length ; i ++)
		{
			// A rigidbody whose name matches this object's name is treated as the root, not a
			// piece. Added fragments run their Awake at once and start frozen.
			if(m_Rigidbodys[i].name == this.name)
			{
				continue;
			}
			
			PhysicFragment component = m_Rigidbodys[i].GetComponent<PhysicFragment>();
			if(component == null)
			{
				component = m_Rigidbodys[i].gameObject.AddComponent<PhysicFragment>();
			}
			
			m_Fragments.Add(component);
		}
		
		// Renderers are gathered before InitIntactRenderer may hide the pieces, so hiding them
		// does not drop their renderers from this list.
		_pRenderers = GetComponentsInChildren<MeshRenderer>();	
		InitIntactRenderer();		
	}
		
	private void InitIntactRenderer()
	{
		if(_pIntactRenderer != null)
			return;
		
		string name = gameObject.name.Replace("(Clone)", string.Empty);
		// The intact-mesh child is found by this object's name without the clone suffix plus
		// _n(Clone). When it exists, the pieces stay inactive until ShowObjects.
		_pIntactRenderer = transform.FindChild(name+"_n(Clone)");
		if(_pIntactRenderer != null)
		{
			for (int i = 0; i < m_Fragments.Count; i++)
				m_Fragments[i].gameObject.SetActive(false);
		}		
	}
		
	public void AddFragment(PhysicFragment fragment)
	{
		if(m_bDesturct == true)
		{
			return;
		}

		// Own pieces are already in m_Fragments, so only foreign fragments are recorded. The
		// fragment keeps a back-reference so its Desturct can unregister it later.
		if(m_Fragments.Contains(fragment) == true)
		{
			return;
		}
		
		m_OtherFragments.Add (fragment);
		fragment.AddRegisterObj (this);
	}

	public void RemoveFragment(PhysicFragment fragment)
	{
		if(m_bDesturct == true)
		{
			return;
		}

		if(m_OtherFragments.Contains (fragment) == true)
		{
			m_OtherFragments.Remove(fragment);
		}
	}

	public void Recover()
	{
		for (int i = 0 ; i < m_Fragments.Count ; i ++)
		{
			m_Fragments[i].Recover();
		}

		m_OtherFragments.Clear ();

		m_bDesturct = false;
	}

	public void Sleep()
	{
		for (int i = 0 ; i < m_Fragments.Count ; i ++)
		{
			if(m_Fragments[i] == null)
			{
				continue;
			}

			m_Fragments[i].Sleep();
		}

		for (int i = 0 ; i < m_OtherFragments.Count ; i ++)
		{
			if(m_OtherFragments[i] == null)
			{
				continue;
			}

			m_OtherFragments[i].Sleep();
		}
	}
	
	public void ShowObjects()
	{
		if(_pIntactRenderer == null)
		{
			return;
		}

		Destroy( _pIntactRenderer.gameObject );
				
		for (int j = 0 ; j < _pRenderers.Length ; j ++)
		{
			if(_pRenderers[j] != null)
			{
				_pRenderers[j].enabled = true;
			}
		}

		for (int i = 0 ; i < m_Fragments.Count ; i ++)
		{
			m_Fragments[i].gameObject.SetActive(true);
		}
	}
	
	public void Destruct(Vector3 dir)
	{
		ShowObjects ();

		// The flag is set before the pieces are blasted, so their Desturct callbacks into
		// RemoveFragment return early and m_OtherFragments is not changed while it is being looped
		// over.
		m_bDesturct = true;

		for (int i = 0 ; i < m_Fragments.Count ; i ++)
		{
			if(m_Fragments[i] == null)
			{
				continue;
			}

			m_Fragments[i].Desturct(dir, m_fForce, m_fTorque);
			m_Fragments[i].gameObject.layer = LayerMask.NameToLayer("Ragdoll");
		}

		for (int i = 0 ; i < m_OtherFragments.Count ; i ++)
		{
			if(m_OtherFragments[i] == null)
			{
				continue;
			}

			m_OtherFragments[i].Desturct(dir, m_fForce, m_fTorque);
			m_OtherFragments[i].gameObject.layer = LayerMask.NameToLayer("Ragdoll");
		}

		Light[] lights = this.GetComponentsInChildren<Light> ();
		for (int i = 0 ; i < lights.Length ; i ++)
		{
			lights[i].gameObject.SetActive(false);
		}

		if(string.IsNullOrEmpty(m_sDestroySound) == false)
		{
			SendMessage("OnEventHitSound", m_sDestroySound, SendMessageOptions.DontRequireReceiver);
		}
		
		if(m_bDestroyObj == true)
		{
			// Three seconds later, DestroyObject starts a fade of about one second before the
			// object is removed.
			Invoke ("DestroyObject", 3.0f);
		}
	}
	
	public void Destruct()
	{
		ShowObjects();

		m_bDesturct = true;

		for (int i = 0 ; i < m_Fragments.Count ; i ++)
		{
			if(m_Fragments[i] == null)
			{
				continue;
			}

			// Each piece is pushed away from this object's centre. A piece at the same position
			// gets a zero dir, which AddForce turns into a straight-up impulse.
			Vector3 dir = m_Fragments[i].transform.position - this.transform.position;
			
			m_Fragments[i].Desturct(dir, m_fForce, m_fTorque);
			m_Fragments[i].gameObject.layer = LayerMask.NameToLayer("Ragdoll");
		}

		for (int i = 0 ; i < m_OtherFragments.Count ; i ++)
		{
			if(m_OtherFragments[i] == null)
			{
				continue;
			}

			Vector3 dir = m_OtherFragments[i].transform.position - this.transform.position;
			
			m_OtherFragments[i].Desturct(dir, m_fForce, m_fTorque);
			m_OtherFragments[i].gameObject.layer = LayerMask.NameToLayer("Ragdoll");
		}

		Light[] lights = this.GetComponentsInChildren<Light> ();
		for (int i = 0 ; i < lights.Length ; i ++)
		{
			lights[i].enabled = false;
		}

		if(string.IsNullOrEmpty(m_sDestroySound) == false)
		{
			SendMessage("OnEventHitSound", m_sDestroySound, SendMessageOptions.DontRequireReceiver);
		}

		if(m_bDestroyObj == true)
		{
			Invoke ("DestroyObject", 3.0f);
		}
	}

	public void DestroyObject()
	{
		_fDeadTime = 1f;

		for (int i = 0; i < _pRenderers.Length; i++)
		{
			if(_pRenderers[i] == null)
			{
				continue;
			}

			for (int j = 0 ; j < _pRenderers[i].materials.Length ; j ++)
			{
				// Every material gets the fade shader with _DeadAlpha at 1, the value
				// DisplayObject counts down from.
				_pRenderers[i].materials[j].shader = Shader.Find("Custom/DeadDisplay");
				_pRenderers[i].materials[j].SetFloat("_DeadAlpha", 1f);
			}
		}

		StartCoroutine( "DisplayObject" );
	}

	IEnumerator DisplayObject()
	{
		while (true)
		{
			// _DeadAlpha drops by the frame time each frame, starting at 1, until _fDeadTime goes
			// negative, and then the whole object is destroyed.
			if(_fDeadTime < 0)
				break;
			
			for (int i = 0; i < _pRenderers.Length; i++)
			{
				if(_pRenderers[i] == null)
				{
					continue;
				}
				
				for (int j = 0 ; j < _pRenderers[i].materials.Length ; j ++)
				{
					_pRenderers[i].materials[j].SetFloat("_DeadAlpha", _fDeadTime);
				}
			}

			_fDeadTime -= Time.deltaTime;
			
			yield return null;
		}
		
		Destroy( gameObject );
	}

	public void InitTrap(GameObject trapObj)
	{
		m_Trap = trapObj;
		m_bDetactCollision = true;
	}

	void OnCollisionEnter(Collision collision)
	{
		if(m_bDetactCollision == false)
		{
			return;
		}

		// Collisions are forwarded only after InitTrap has set a trap object.
		if(m_Trap)
		{
			m_Trap.SendMessage("OnCollision", SendMessageOptions.DontRequireReceiver);
		}
	}
}

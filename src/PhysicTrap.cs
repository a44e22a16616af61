/*
 * Runs a falling physics trap. Init hides the effects and makes the physics object kinematic. It
 * then schedules StartFall, which throws the object so that it lands near its parent's origin. On
 * the first OnCollision the trap plays its start effects and sound and switches its renderers to a
 * fade shader. From then on Update damages tagged targets in range every _fHitTime until
 * _fEndDamageTime. After _fLifeTime it fades the trap out, and the trap is destroyed _fLifeTime +
 * _fFadeTime seconds after the collision.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicTrap : MonoBehaviour {

	public List<GameObject>	m_StartSFX = new List<GameObject>();
	public List<GameObject>	m_AttackSFX = new List<GameObject>();
	public List<GameObject>	m_HintSFX = new List<GameObject>();
	public GameObject		m_PhysicObject;

	public float			m_Torque = 10.0f;

	public bool			m_StartSFX_Rot;
	public bool			m_AttackSFX_Rot;
	
	/// <summary>
	/// Set by Init. Update, OnCollision and the hit code read it, so Init must run before the trap
	/// collides.
	/// </summary>
	private TrapEntry		_pTrapInfo	= null;
	
	private SmoothFollow	_pCameraController;
	private float			_fTimer;
	private float			_fAtkTimer;
	private bool			_bDestructed	= false;
	/// <summary>
	/// Multiplier on both timers in Update, set through SlowAnimation. A value of 1 is normal speed
	/// and lower values stretch the damage window and the fade.
	/// </summary>
	private float			_fSlowAnimation = 1.0f;
	private Renderer[]		_pRenderers;
	
	private float			_fFadeTime		= 1.0f;
	
	public void Init( TrapEntry trap_info )
	{
		_pTrapInfo	= trap_info;
		// Starting at the hit interval makes the first frame after the collision go over it, so
		// the first attack lands at once rather than one interval later.
		_fAtkTimer  = trap_info._fHitTime;

		GameObject cameraObj	= GameObject.FindGameObjectWithTag("MainCamera");
		if( cameraObj )
		{
			_pCameraController = cameraObj.GetComponent<SmoothFollow>();
		}
		for( int i = 0 ; i < m_StartSFX.Count ; ++i )
			m_StartSFX[i].SetActive(false);
		for( int i = 0 ; i < m_AttackSFX.Count ; ++i )
			m_AttackSFX[i].SetActive(false);

		// The object stays kinematic, so it hangs in place until StartFall releases it
		// _fStartDamageTime seconds later.
		m_PhysicObject.AddComponent<PhysicObject>().InitTrap(gameObject);
		if( !m_PhysicObject.rigidbody )
			m_PhysicObject.AddComponent<Rigidbody>();
		m_PhysicObject.rigidbody.isKinematic = true;
		
		// Cached here because OnCollision and Update change the materials of these renderers.
		_pRenderers	= m_PhysicObject.GetComponentsInChildren<MeshRenderer>();
		
		Invoke("StartFall", _pTrapInfo._fStartDamageTime);
	}
	
	void StartFall()
	{
		m_PhysicObject.rigidbody.isKinematic = false;

		// Make it move forward please
		Vector3 vPos		= Vector3.Scale( m_PhysicObject.transform.localPosition, m_PhysicObject.transform.parent.lossyScale );
		Vector3 vTargetDir	= m_PhysicObject.transform.parent.TransformDirection(vPos);
		
		Vector3 force = vTargetDir;
		force.y = 0.0f;
		// The divisor is the free-fall time from height y, sqrt(2y/g), so the horizontal speed
		// covers the horizontal offset in that time. For an offset of (3, 4.905, 0) the fall takes
		// 1 s and the force is 3. This assumes the object starts above its parent (y > 0).
		force = force.normalized * force.magnitude / Mathf.Sqrt( 2.0f * vTargetDir.y / 9.81f );
		
		// Negated so the throw points back toward the parent's origin. An impulse changes velocity
		// by force divided by mass.
		m_PhysicObject.rigidbody.AddForce(-force, ForceMode.Impulse);
		// The spin axis is horizontal and perpendicular to the throw, so the object tumbles
		// forward as it falls.
		m_PhysicObject.rigidbody.AddTorque(Vector3.Cross(force, Vector3.up).normalized * m_Torque, ForceMode.Impulse);
		m_PhysicObject.rigidbody.WakeUp();
	}

	void Destroy()
	{
		_pTrapInfo = null;
		MRelease.ClearAllObjectPoint(this);
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( !_bDestructed )
			return;
		
		// Both timers count from the collision. Scaling by _fSlowAnimation slows the attacks and
		// the fade together.
		_fTimer += Time.deltaTime * _fSlowAnimation;
		if( _fTimer < _pTrapInfo._fEndDamageTime )
		{
			_fAtkTimer += Time.deltaTime * _fSlowAnimation;
			if( _fAtkTimer > _pTrapInfo._fHitTime )
			{
				// Subtracting keeps the leftover time, so hits stay on an even rhythm even when
				// frame times vary.
				_fAtkTimer -= _pTrapInfo._fHitTime;
				
				// Target type 0 hits players, 1 hits enemies and 2 hits both; any other value
				// deals no damage, but the camera can still shake.
				if( _pTrapInfo._iTargetType == 0 )
				{
					AttackTarget("player");
				}
				else if( _pTrapInfo._iTargetType == 1 )
				{
					AttackTarget("enemy");
				}
				else if( _pTrapInfo._iTargetType == 2 )
				{
					AttackTarget("player");
					AttackTarget("enemy");
				}

				if( _pCameraController && _pTrapInfo._iCameraShake > 0 )
				{
					_pCameraController.DoShake();
				}
			}
		}
		
		if( _fTimer < _pTrapInfo._fLifeTime )
			return;

		// trap fade out
		float fFadeValue = (_fTimer - _pTrapInfo._fLifeTime) / _fFadeTime;
		fFadeValue = (1.0f - fFadeValue * fFadeValue);
		for( int i = 0 ; i < _pRenderers.Length ; ++i )
		{
			for( int j = 0 ; j < _pRenderers[i].materials.Length ; ++j )
			{
				_pRenderers[i].materials[j].SetFloat("_DeadAlpha", fFadeValue);
			}
		}
	}
	
	// 碰撞時
	void OnCollision()
	{
		// Only the first collision counts. Later calls change nothing.
		if( _bDestructed )
			return;
		
		for( int i = 0 ; i < m_StartSFX.Count ; ++i )
		{
			if(!m_StartSFX_Rot)
			{
				// Without the rotate flag the effect takes its local rotation as its world
				// rotation, so it ignores how the trap is turned.
				Quaternion quat = m_StartSFX[i].transform.localRotation;
				m_StartSFX[i].transform.rotation = quat;
			}
			m_StartSFX[i].SetActive(true);
		}
		
		GameSoundManager.Instance.PlayOneShot(_pTrapInfo._sSound, transform.position);
		
		_fTimer         = 0.0f;
		_bDestructed    = true;
		
		m_PhysicObject.GetComponent<PhysicObject>().Destruct();
		// Turning off the collider and freezing the body leaves the debris where it landed, and no
		// further collisions follow.
		m_PhysicObject.GetComponent<Collider>().enabled = false;
		m_PhysicObject.GetComponent<Rigidbody>().isKinematic = true;
		
		Destroy(this.gameObject, _pTrapInfo._fLifeTime + _fFadeTime);

		for( int i = 0 ; i < _pRenderers.Length ; ++i )
		{
			for( int j = 0 ; j < _pRenderers[i].materials.Length ; ++j )
			{
				// Renderer.materials gives this renderer its own material instances, so swapping
				// the shader and starting _DeadAlpha at 1 affects only this trap. Update then
				// drives the alpha.
				_pRenderers[i].materials[j].shader = Shader.Find("Custom/DeadDisplay");
				_pRenderers[i].materials[j].SetFloat("_DeadAlpha", 1.0f);
			}
		}
	}
	
	void SlowAnimation(float speed)
	{
		_fSlowAnimation = speed;
	}
	
	void AttackTarget(string tag)
	{
		for( int i = 0 ; i < m_AttackSFX.Count ; ++i )
		{
			// The templates stay inactive; each attack spawns an active copy at the template's
			// position, under the same parent.
			GameObject newObj = Object.Instantiate(m_AttackSFX[i]) as GameObject;
			newObj.transform.position = m_AttackSFX[i].transform.position;
			newObj.transform.parent = m_AttackSFX[i].transform.parent;
			if(!m_AttackSFX_Rot)
				newObj.transform.rotation = m_AttackSFX[i].transform.localRotation;
			
			newObj.SetActive(true);
		}
		
		GameObject[] allTarget = GameObject.FindGameObjectsWithTag(tag);
		
		foreach( GameObject target in allTarget )
		{
			Vector3 vTargetPos = target.transform.position;
			
			CharAnimation pCharAnim = target.GetComponent<CharAnimation>();
			if( pCharAnim )
			{
				if( pCharAnim.Invincible )
					continue;
				// Characters are measured from their APControl point, and invincible ones are
				// skipped. Other tagged objects are measured from their own position.
				vTargetPos = pCharAnim.APControl.position;
			}
			
			// Distance is taken from the trap root, and a target at exactly _fRange is still hit.
			if( (vTargetPos-transform.position).magnitude <= _pTrapInfo._fRange )
			{
				_ExecuteHit(target);
			}
		}		
	}
	
	private void _ExecuteHit(GameObject target)
	{
		if (target == null) 
			return;
		
		CharacterAttribute target_attr  = target.GetComponent<CharacterAttribute>();
		// Objects without CharacterAttribute, and those already at 0 HP, take no hit.
		if( target_attr == null || target_attr.HP == 0)
			return;
		
		// 算受驚動作
		CHurtInfo pData = ComputerHurtPose(target_attr);
		pData.m_AttackerPos = base.transform.position;
		
		if(pData.m_HurtState == CHurtInfo.HurtState.HITFLY)
		{
			pData.m_AttackerPos = this.transform.position;
		}
		
		// 計算傷害
		int iDam = Mathf.Clamp(_pTrapInfo._iAtk - target_attr.Defence, 1, int.MaxValue);
		
		CDamageInfo info    = new CDamageInfo();
		info.killer         = this.gameObject;
		// Targets tagged player take the weak damage level; all other targets take the strong one.
		info.m_DamageLevel  = target.tag == "player" ? CDamageInfo.DamageLevel.WEAK : CDamageInfo.DamageLevel.STRONG;        
		info.m_iValue       = iDam;
		
		// DontRequireReceiver lets a target without one of these handlers just skip that message.
		target.SendMessage("OnHitWithTrap", SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnHurtWithEvent", pData, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyDamage", info, SendMessageOptions.DontRequireReceiver);
	}
	
	private CHurtInfo ComputerHurtPose(CharacterAttribute defer_attr)
	{
		CHurtInfo ret_info = new CHurtInfo();
		// A hurt pose is set only when the matching resistance is zero. Types 1 and 2 both check
		// HitUpResistace, and types 4 and 5 both check EarthShockResistace. Type 3 and any other
		// value leave the pose as a new CHurtInfo holds it.
		switch( _pTrapInfo._iHurtType)
		{
		case 0:
			if( defer_attr.HitBackResistace == 0 )
				ret_info.m_HurtState = CHurtInfo.HurtState.HITBACK;
			break;
		case 1:
			if( defer_attr.HitUpResistace == 0 )
				ret_info.m_HurtState = CHurtInfo.HurtState.AIRCOMBO;
			break;
		case 2:
			if( defer_attr.HitUpResistace == 0 )
				ret_info.m_HurtState = CHurtInfo.HurtState.HITFLY;
			break;
		case 4:
			if( defer_attr.EarthShockResistace == 0 )
				ret_info.m_HurtState = CHurtInfo.HurtState.EARTHSHOCK;
			break;
		case 5:
			if( defer_attr.EarthShockResistace == 0 )
				ret_info.m_HurtState = CHurtInfo.HurtState.NOIZE;
			break;
		}
		if(ret_info.m_HurtState != CHurtInfo.HurtState.NONE)
		{
			ret_info.m_fDistance = _pTrapInfo._fHitBack;
		}
		return ret_info;
	}
}

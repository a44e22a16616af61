using UnityEngine;

/// <summary>
/// Trap that, between its start and end damage times, hits every tagged target in range once per
/// hit interval, optionally shakes the camera and plays one sound.
/// </summary>
public class TrapComponent : MonoBehaviour {
	private TrapEntry _pTrapInfo;
	private SmoothFollow _pCameraController = null;
	private float _fTimer = 0.0f;
	private float _fAtkTimer = 0.0f;
	private float _fSlowAnimation = 1.0f;

	private bool _bPlayedSound = false;

	public void Init(TrapEntry trap_info){
		_pTrapInfo = trap_info;
		// Starting at the hit interval means the first hit lands on the first frame past the start
		// damage time rather than a full interval later.
		_fAtkTimer = trap_info._fHitTime;	// reset attack time
		if( string.IsNullOrEmpty(_pTrapInfo._sSound) ){
			// no sound specified, mask it as played.
			_bPlayedSound = true;
		}
		
		// try to find camera
		GameObject objCam = GameObject.FindGameObjectWithTag("MainCamera");
		// With no main camera the trap still works; only the shake is skipped.
		if( objCam){
			_pCameraController = objCam.GetComponent<SmoothFollow>();
		}
		
		// setup life time and die on that time
		Destroy(gameObject, _pTrapInfo._fLifeTime);
	}

	void Destroy(){
		_pTrapInfo = null;
		MRelease.ClearAllObjectPoint(this);
	}
	// Use this for initialization
	void Start(){
	}
	
	// Update is called once per frame
	void Update(){
		// time update
		_fTimer += Time.deltaTime * _fSlowAnimation;
		
		// check if it's time to do attack.
		if( _fTimer > _pTrapInfo._fStartDamageTime && _fTimer < _pTrapInfo._fEndDamageTime){
			// inside damage-time range
			_fAtkTimer += Time.deltaTime * _fSlowAnimation;
			// Subtracting instead of zeroing keeps the leftover time, so hits stay on a steady
			// cadence. Only one hit fires per frame even after a long frame.
			if(_fAtkTimer > _pTrapInfo._fHitTime){
				_fAtkTimer -= _pTrapInfo._fHitTime;
				// do attack
				if( _pTrapInfo._iTargetType == 0){
					// Target type 0 hits players, 1 enemies, 2 both; any other value deals no
					// damage but still shakes the camera.
					AttackTarget("player");
				}else if( _pTrapInfo._iTargetType == 1){
					AttackTarget("enemy");
				}else if( _pTrapInfo._iTargetType == 2){
					AttackTarget("player");
					AttackTarget("enemy");
				}
				// do camera shake
				if( _pCameraController && _pTrapInfo._iCameraShake > 0){
					_pCameraController.DoShake();
				}
			}
		}
		
		// do sound if it's not played yet	
		if( !_bPlayedSound && _fTimer > _pTrapInfo._fPlaySoundTime){
			// Set before playing so the sound fires at most once per trap.
			_bPlayedSound = true;
			GameSoundManager.Instance.PlayOneShot(_pTrapInfo._sSound, transform.position);
		}

	}
	
	/// <summary>
	/// Scales trap time, so a speed of 0.5 doubles every delay and hit interval.
	/// </summary>
	void SlowAnimation(float speed)
	{
		_fSlowAnimation = speed;
	}

	void AttackTarget(string tag){
		GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
		foreach(GameObject obj in objs){
			Vector3 targetPos = obj.transform.position;
			CharAnimation charAni = obj.GetComponent<CharAnimation>(); // we need another way to reject attack on untargetable model.
			if( charAni){
				if( charAni.Invincible)	continue;	// we skip all attack to this target.
				// Range is measured from the character's attack point when it has one, otherwise
				// from its root.
				targetPos = charAni.APControl.position;
			}
			// check range
			if( (targetPos-transform.position).magnitude <= _pTrapInfo._fRange){
				// do hit
				_ExecuteHit(obj);
			}
		}
	}
	void _ExecuteHit(GameObject target){
		if(target == null)    return;
				CharacterAttribute attr = target.GetComponent<CharacterAttribute>();
				// Dead targets are skipped so a corpse is not hit again.
				if(attr == null || attr.HP == 0)    return;
				
				// damage calculation
				CHurtInfo pHurtInfo = ComputerHurtPose(attr);
				pHurtInfo.m_AttackerPos = transform.position;
				
				if( pHurtInfo.m_HurtState == CHurtInfo.HurtState.HITFLY){
					pHurtInfo.m_AttackerPos = transform.position;
				}
				// Damage never drops below 1; atk 10 against defence 25 still deals 1.
				int iDamage = Mathf.Clamp(_pTrapInfo._iAtk - attr.Defence, 1, int.MaxValue);

				CDamageInfo pDamageInfo = new CDamageInfo();
				pDamageInfo.killer = gameObject;
				// Players take normal-level damage, every other tag special-level.
				pDamageInfo.m_DamageLevel = target.tag == "player" ? CDamageInfo.DamageLevel.NORMAL : CDamageInfo.DamageLevel.WEAK;
				pDamageInfo.m_iValue =  iDamage;
				// Receivers are optional, so targets without these handlers ignore the hit
				// silently.
				target.SendMessage("OnHitWithTrap", SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnHurtWithEvent", pHurtInfo, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnApplyDamage", pDamageInfo, SendMessageOptions.DontRequireReceiver);

				
	}
	/// <summary>
	/// Picks a reaction from the hurt type, only if the defender has zero resistance to it. Hurt
	/// type 3 and unknown values leave the state at its default.
	/// </summary>
	private CHurtInfo ComputerHurtPose(CharacterAttribute defer_attr){
        CHurtInfo pHurtInfo = new CHurtInfo();
		switch(_pTrapInfo._iHurtType)
		{
		case 0:	// 頭不移動　向後退
			if(defer_attr.HitBackResistace == 0)
				pHurtInfo.m_HurtState = CHurtInfo.HurtState.HITBACK;
			break;
		case 1:	// 架空(一段攻撃)
			if(defer_attr.HitUpResistace == 0)
				pHurtInfo.m_HurtState = CHurtInfo.HurtState.AIRCOMBO;
			break;
		case 2:	// 架空(終結攻撃)
			if(defer_attr.HitUpResistace == 0)
				pHurtInfo.m_HurtState = CHurtInfo.HurtState.HITFLY;
			break;
		case 4:	// 地震動
			if(defer_attr.EarthShockResistace == 0)
			pHurtInfo.m_HurtState = CHurtInfo.HurtState.EARTHSHOCK;
			break;
		case 5:	// 音波動
			// Sound-wave hits are blocked by the earth-shock resistance, the same as earthquake
			// hits.
			if(defer_attr.EarthShockResistace == 0)
			pHurtInfo.m_HurtState = CHurtInfo.HurtState.NOIZE;
			break;
		}	
        // Knock-back distance applies only when a reaction state was chosen.
        if(pHurtInfo.m_HurtState != CHurtInfo.HurtState.NONE)
            pHurtInfo.m_fDistance = _pTrapInfo._fHitBack;

        return pHurtInfo;
	}

}

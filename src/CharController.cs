/*
 * Runs one combat character: each frame it moves and turns it, dashes it toward a target, or
 * pushes it back after a hit, and animation events resolve its attacks. Update first replays
 * recorded frames when a replay is playing. Otherwise it runs either UpdateHit during a hit
 * animation, or UpdateCharge, UpdateSmoothedMovementDirection and UpdateMove, then ticks the dodge
 * cooldown, reads button input and records keyframes. Animation events read frame data, collect
 * targets by tag, test them with _CheckInRange and deliver damage, cure, SP, catch or summon
 * effects through SendMessage. Flags such as _bMove, _bFace, _bCharge, _bOutStage and _bDead are
 * switched by messages and gate both movement and the Do* actions.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Game.FightingRecord;
using System.Linq;

/// <summary>
/// Unity adds a CharacterController together with this component, so the GetComponent calls in
/// Start and Init find one.
/// </summary>
[RequireComponent( typeof( CharacterController ) )] 

public class CharController : MonoBehaviour, ICharController
{
	// controll
	
    public JoyNum joyNum;
	/// <summary>
	/// Animation interface used for every hit-state query; it is assigned in Start, so Move and the
	/// hurt handler need Start to have run first.
	/// </summary>
	private ICharAnimation _pCharAnimetion = null;

    /// <summary>
    /// Cleared by FreezMove; while false the target speed is forced to zero and UpdateMove skips
    /// the CharacterController move.
    /// </summary>
    bool _bMove = true;
    /// <summary>
    /// While true, UpdateMove turns the root to face _vMoveDirection; FreezFace and the Charge
    /// message clear it.
    /// </summary>
    bool _bFace = true;
    /// <summary>
    /// Set by Init; decides whether stick input is read, whether SP messages follow successful
    /// hits, and which tag set cure and SP events aim at.
    /// </summary>
    bool _bPC = false;
    /// <summary>
    /// Set by the OnDead message and cleared only by DoRevive; most Do* actions refuse while it is
    /// set.
    /// </summary>
    bool _bDead = false;
    /// <summary>
    /// Set by the Charge message; when facing is frozen, it makes UpdateMove turn the body around
    /// the APControl point instead of not turning at all.
    /// </summary>
    bool _bCharge = false;
    /// <summary>
    /// Out-of-stage flag set by DoOutStage and cleared by DoInStage, DoRevive, SwitchOut, OnEnable
    /// and OnDisable; it blocks input movement and the Do* actions.
    /// </summary>
    bool _bOutStage = false;
    /// <summary>
    /// Base top speed; the smoothed target speed is this value times the attribute's _fMoveSpeedI.
    /// </summary>
    float _fMaxSpeed = 1.2f;

    /// <summary>
    /// Horizontal facing and travel direction, shared by input smoothing, movement, charge aiming,
    /// DoCharge's angle test and hit knockback.
    /// </summary>
    Vector3 _vMoveDirection = Vector3.zero;

    CharacterController _pCharacterController = null;
    CharacterAttribute _pChar_attr = null;
	
    /// <summary>
    /// Current horizontal speed, eased toward the target speed in UpdateSmoothedMovementDirection
    /// and zeroed during hit reactions.
    /// </summary>
    float _fMoveSpeed = 0.0f;
    /// <summary>
    /// Vertical speed: reset to zero while grounded, then reduced by gravity every frame so
    /// grounded characters keep pressing into the floor.
    /// </summary>
    float _fVerticalSpeed = 0.0f;
	
    /// <summary>
    /// Taken from CollisionFlags.CollidedBelow of the last CharacterController.Move call.
    /// </summary>
    bool _bGrounded = false;
    JoystickUI _pJoystick = null;

    /// <summary>
    /// Counts down from _fChargeTime while a charge dash is active; IsCharge reads it and
    /// UpdateCharge drives the dash while it is positive.
    /// </summary>
    public float _fChargeTimer = 0.0f;
    /// <summary>
    /// DoCharge considers only enemies whose APControl lies closer than this distance.
    /// </summary>
    float _fChargeRange = 1.0f;
    /// <summary>
    /// Rate at which the speed eases toward its target, scaled by deltaTime.
    /// </summary>
    float _fSmoothSpeed = 10.0f;
    /// <summary>
    /// Turn rate factor used when blending the old direction toward new input.
    /// </summary>
    float _fSmoothDirection = 10.0f;
    /// <summary>
    /// Time scale set by the SlowAnimation message; it multiplies gravity, displacement and hit
    /// timers, and enters turning speed squared.
    /// </summary>
    float _fSlowAnimation = 1.0f;

    float _fAttackTimer = 0.0f;
    /// <summary>
    /// DoAttack accepts at most one call within this many seconds of the previous accepted call.
    /// </summary>
    float _fAttackTimerMax = 0.15f;

    /// <summary>
    /// Remaining dodge cooldown; DoDodge refuses while it is positive and Update counts it down.
    /// </summary>
    public float _fDodgeTimer = 0.0f;
    /// <summary>
    /// Static, so the value is shared by every character; each Awake rewrites it from the settings.
    /// </summary>
    public static float _fDodgeCDTime = 3.0f;
    
    /// <summary>
    /// Remaining knockback time, counted down in UpdateHit; knockback movement runs only while it
    /// is positive.
    /// </summary>
    float _fHitTime = 0.0f;
    /// <summary>
    /// Base knockback duration; hit-fly reactions use twice this value.
    /// </summary>
    float _fHitMaxTime = 0.3f;
	/// <summary>
	/// Knockback speed chosen so the character covers the hit distance within the knockback time.
	/// </summary>
	float _fHitBackSpeed = 0.0f;
	/// <summary>
	/// Horizontal unit vector toward the attacker; UpdateHit moves opposite to it and faces along
	/// it.
	/// </summary>
	Vector3 _vHitBackFace = Vector3.zero;
    /// <summary>
    /// Target held by a catch attack; set in OnAttack and cleared in AttackEnd, and _ExecuteHit
    /// still accepts it when its HP is zero.
    /// </summary>
    GameObject _pCaughtTarget = null;
	
    /// <summary>
    /// Damage summed over one attack event, reset at the start of each event and reported through
    /// OnAtkDamage.
    /// </summary>
    int _iTotalDamage = 0;
    
    /// <summary>
    /// Set when any struck target wants a hit sound, so the event plays one sound rather than one
    /// per target.
    /// </summary>
    bool _bPlayHitSound = false;
    /// <summary>
    /// Set when _ExecuteHit sends a block reaction, which switches the hit sound of the event.
    /// </summary>
    bool _bBlocked = false;
	
    /// <summary>
    /// When true, input is reduced to its x component and the direction snaps to input instead of
    /// blending.
    /// </summary>
    public bool bLockZDirection = false;
    
    /// <summary>
    /// Duration of one charge dash in seconds, also the denominator of UpdateCharge's progress
    /// fraction.
    /// </summary>
    public float _fChargeTime = 0.2f;
    /// <summary>
    /// Highest attack id DoCharge accepts; a failed search raises it to atk_id + 1 and a successful
    /// one sets it to atk_id.
    /// </summary>
    public int _iChargeID = 1;

    /// <summary>
    /// While true, LateUpdate skips the floor clamp and DoDodge refuses.
    /// </summary>
    public bool _bIsCaught = false;

    GameObject _dragAtk_trail = null;
    GameObject _dragSkill_trail = null;

    /// <summary>
    /// Lifetime in seconds of each attack-hint mark spawned by _CheckInRange.
    /// </summary>
    public static float atkHintTime = 5.0f;

    /// <summary>
    /// When true, _CheckInRange spawns a mark at each tested position and moves the tagged hint
    /// objects onto the attack shape.
    /// </summary>
    public bool _bAtkHint = false;
    GameObject _hintAtkMarkPrefab = null;
    Vector3 _vAtkHintScale = new Vector3(20, 20, 20);

    /// <summary>
    /// Loads the "AtkMark" asset on first use and reuses it; a failed load stays null and is
    /// retried on the next access.
    /// </summary>
    GameObject HintAtkMark
    {
        get
        {
            if (_hintAtkMarkPrefab == null)
            {
                _hintAtkMarkPrefab = m_pMainController.AssetModelObj.GetAsset("AtkMark") as GameObject;
            }
            return _hintAtkMarkPrefab;
        }
    }

    Transform pAPControl = null;
    /// <summary>
    /// First transform in this hierarchy named "APControl", the point attack shapes and distances
    /// are measured from; if none exists the search repeats on every access.
    /// </summary>
    public Transform transformAP
    {
        get
        {
            if (pAPControl == null)
            {
                Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
                foreach (var child in childs)
                {
                    if (child.name == "APControl")
                    {
                        pAPControl = child;
                        break;
                    }
                }
            }
            return pAPControl;
        }
    }
    Transform pTGP = null;
    /// <summary>
    /// First transform named "T_GP"; caught targets are parented under it, and any target whose
    /// parent it is counts as in range.
    /// </summary>
    Transform transformTGP
    {
        get
        {
            if (pTGP == null)
            {
                Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
                foreach (var child in childs)
                {
                    if (child.name == "T_GP")
                    {
                        pTGP = child;
                        break;
                    }
                }
            }
            return pTGP;
        }
    }

    /// <summary>
    /// Charge target set by DoCharge and cleared by StopCharge; UpdateCharge pulls the character
    /// toward it.
    /// </summary>
    public Transform pTarget = null;

    public float MoveSpeed
    {
        get { return _fMoveSpeed; }
    }

    public bool Dead
    {
        get { return _bDead; }
    }

    public bool Move
    {
        get
        {
            // Movement is possible only when not frozen and no hit reaction is playing.
            return( _bMove && _pCharAnimetion.GetHitAnimeState() == CharAnimation.HitAnimeState.NONE );
        }
    }

    float ICharController.GetMoveSpeed()
    {
        // An enabled NPCController on the same object supplies the speed; otherwise this
        // component's smoothed speed is used.
        return (npcController && npcController.enabled) ? ((ICharController)npcController).GetMoveSpeed() : MoveSpeed;
    }

    /// <summary>
    /// Chooses the knockback for a hurt: knocked-back characters slide away from the attacker,
    /// hit-fly reactions slide for twice as long, and ice and several animation states cancel
    /// knockback. Example: m_fDistance 0.6 with _fHitMaxTime 0.3 gives speed 2 for 0.3 s; for
    /// hit-fly the time is 0.6 s and the speed 1, covering the same 0.6.
    /// </summary>
    void ICharController.OnHurtAnimeWithEvent( CHurtInfo hurt_info )
    {
        if ( _bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE )
        {
            return;
        }

        CharAnimation.HitAnimeState hit_state = _pCharAnimetion.GetHitAnimeState();
        // Scene objects, daze and ice hurts do not slide even while the hit-back animation plays.
        if ( hit_state == CharAnimation.HitAnimeState.HIT_BACK && !_pChar_attr.IsSceneObj
            && hurt_info.m_HurtState != CHurtInfo.HurtState.DAZE && hurt_info.m_HurtState != CHurtInfo.HurtState.ICE )
        {
            _fHitTime = _fHitMaxTime;
            _fHitBackSpeed = hurt_info.m_fDistance / _fHitMaxTime;
            // Direction toward the attacker, flattened to the ground; UpdateHit moves along its
            // negative so the character backs away while facing the attacker.
            _vHitBackFace = hurt_info.m_AttackerPos - transformAP.position;
            _vHitBackFace.y = 0.0f;
            _vHitBackFace = _vHitBackFace.normalized;
            _vMoveDirection = _vHitBackFace;
        }
        else if ( hurt_info.m_HurtState == CHurtInfo.HurtState.ICE )
        {
            // Ice stops all knockback and clears the move direction so no sliding resumes after
            // it.
            _fHitTime = 0.0f;
            _fHitBackSpeed = 0.0f;
            _vHitBackFace = Vector3.zero;
            _vMoveDirection = Vector3.zero;
        }
        else if ( (int)hit_state >= 4 && (int)hit_state <= 8 )
        {
            if ( hurt_info.m_HurtState == CHurtInfo.HurtState.AIRCOMBO )
            {
                _fHitTime = 0.0f;
                _fHitBackSpeed = 0.0f;
                _vHitBackFace = Vector3.zero;
                _vMoveDirection = Vector3.zero;
            }
            else if ( hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY )
            {
                _fHitTime = _fHitMaxTime * 2.0f;
                _fHitBackSpeed = hurt_info.m_fDistance / _fHitTime;
                _vHitBackFace = hurt_info.m_AttackerPos - transformAP.position;
                _vHitBackFace.y = 0.0f;
                _vHitBackFace = _vHitBackFace.normalized;
                _vMoveDirection = _vHitBackFace;
            }
        }
        else if ( (int)hit_state >= 9 && (int)hit_state < 15 )
        {
            _fHitTime = 0.0f;
            _fHitBackSpeed = 0.0f;
            _vHitBackFace = Vector3.zero;
            _vMoveDirection = Vector3.zero;
        }
    }

    /// <summary>
    /// Breaks the defence shield once: repeated calls return early so the break timer is not
    /// restarted while already broken.
    /// </summary>
    void ICharController.OnBreakShieldAnime()
    {
        if ( _pChar_attr._bIsBreakDS )
        {
            return;
        }

        _pChar_attr._bIsBreakDS = true;
        _pChar_attr._iShieldResistance = 0;
        _pChar_attr._fDSBreakTimer = _pChar_attr._fDSBreakMaxTime;
    }

    void ICharController.OnResumeShieldAnime()
    {
        // Restores the shield to its maximum and its resistance from the game settings, then
        // clears the broken flag.
        _pChar_attr.DS = _pChar_attr.MaxDS;
        _pChar_attr._iShieldResistance = GameSettings.Instance.DefenseShield("Resistance");
        _pChar_attr._bIsBreakDS = false;
    }

    public bool Face
    {
        get { return _bFace; }
    }
    
    private TELRIRELMainController m_pMainController = null;
	
    public bool IsDodgeCD
    {
        get { return _fDodgeTimer > 0.0f; }
    }

    public bool IsCharge
    {
        get { return _fChargeTimer > 0.0f; }
    }

    public bool IsOutStaget
    {
        get { return _bOutStage; }
    }
	
    public bool CanMove()
    {
        return _bMove;
    }
	
    public float GetMaxSpeed()
    {
        return _fMaxSpeed;
    }

    public void SetMoveSpeed( float speed )
    {
        _fMoveSpeed = speed;
    }

    public void SetMaxSpeed( float speed )
    {
        _fMaxSpeed = speed;
    }
	
	public void SetMoveDirection( Vector3 dir )
	{
		_vMoveDirection = dir;
	}
	
	public Vector3 GetMoveDirection()
	{
		return _vMoveDirection;
	}

    private NPCController npcController;

    /// <summary>
    /// Picks the dodge cooldown for PvP except escort or for normal play; the field is static, so
    /// the last character to wake sets it for all.
    /// </summary>
    void Awake()
    {
        _fDodgeCDTime = Pvp.active && !Pvp.IsEscort
            ? GameSettings.Instance.CDTime("dodge_pvp")
            : GameSettings.Instance.CDTime("dodge");
    }

    /// <summary>
    /// Caches the components, main controller, joystick and named child transforms used every
    /// frame, and sets the capsule size. Init sets other capsule dimensions, so whichever of the
    /// two runs later decides the capsule.
    /// </summary>
    void Start () 
    {
        npcController = GetComponent<NPCController>();
        
        // May stay null; every later use of the main controller for button-state updates checks
        // for null first.
        m_pMainController = FindObjectOfType( typeof( TELRIRELMainController ) ) as TELRIRELMainController;

        // 角色管理器
        _pCharacterController = GetComponent< CharacterController >();

        // 动作播放控制
        _pCharAnimetion = GetComponent(typeof(CharAnimation)) as CharAnimation;

        // 角色属性
        _pChar_attr = GetComponent< CharacterAttribute >();

        // 初始化角色向量
        _vMoveDirection = transform.TransformDirection( Vector3.forward );

        // 虚拟摇杆
		GameObject joy = GameObject.FindGameObjectWithTag( "joystick" );
        // The on-screen joystick is optional; without one only game-controller axes move the
        // character.
        if ( joy ) _pJoystick = joy.GetComponent<JoystickUI>();

        // 局部缓存
        pAPControl = transformAP;
        pTGP = transformTGP;
		
        // Starts with both weapon trails hidden.
        HideDragAll();

        if (m_pMainController != null)
        {
            m_pMainController.UpdateGameButtonState();
        }

        // Capsule height and centre used from Start on.
        _pCharacterController.height = 0.35f;
        _pCharacterController.center = new Vector3(0, 0.2f, 0);
    }

    /// <summary>
    /// Prepares the character as player or non-player and fits a thin capsule, then places it just
    /// above the floor at the same height LateUpdate clamps to.
    /// </summary>
    public void Init(bool is_pc)
    {
        _bPC = is_pc;

        // A 5° slope limit and zero step offset keep the capsule from climbing slopes or steps
        // while moving.
        CharacterController player_col = gameObject.GetComponent<CharacterController>();
		player_col.slopeLimit = 5.0f;
		player_col.stepOffset = 0.0f;
        player_col.center = new Vector3(0, 0.25f, 0);
        player_col.radius = 0.05f;
        player_col.height = 0.75f;
		this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, 0.1f, this.gameObject.transform.position.z);
        // Repeats the child searches of transformAP and transformTGP so the caches are ready even
        // when Init runs before Start.
        if (pAPControl == null)
        {
            Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
            foreach (var child in childs)
            {
                if (child.name == "APControl")
                {
                    pAPControl = child;
                    break;
                }
            }
        }
        if (pTGP == null)
        {
            Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
            foreach (var child in childs)
            {
                if (child.name == "T_GP")
                {
                    pTGP = child;
                    break;
                }
            }
        }
    }
	
    public void SetJoystic(JoystickUI joystic)
	{
		_pJoystick = joystic;
	}

    /// <summary>
    /// Re-enabled characters start without a dodge cooldown and back on stage, and the game buttons
    /// are refreshed to match.
    /// </summary>
    void OnEnable()
    {
        _fDodgeTimer = 0.0f;
        if (m_pMainController != null)
        {
            m_pMainController.UpdateGameButtonState();
        }

        _bOutStage = false;
    }

    void OnDisable()
    {
        _bOutStage = false;    
        // When both AI components are present, disabling the character also disables them so they
        // stop driving it.
        if (GetComponent<NPCAI>() && GetComponent<NPCController>())
        {
            GetComponent<NPCAI>().enabled 
                = GetComponent<NPCController>().enabled = false;
        }
    }

    /// <summary>
    /// Frame order matters: replay sync first, then gravity, then either hit knockback, replay
    /// interpolation or input-driven movement, then dodge cooldown, buttons and recording. A remote
    /// multiplayer character returns early in the no-hit branch and skips all later steps of that
    /// frame.
    /// </summary>
    void Update () 
    {
		FightingRecordController.Instance.ReplayPlayer();
		bool isSync = false;
		if (FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng)
		{
			isSync = false;
			// Replay frame index counted from the frame playback started.
			int ft = (Time.frameCount - FightingRecordController.Instance.playStartFrame);
			// In two-time mode the frame index comes from the buffer index instead of the frame
			// count, and frames are taken from buffData.
			if (FightingRecordController.Instance.isTwoTimeMode)
			{
				ft = FightingRecordController.Instance.frameBuffIndex;
				// Only the object whose name matches the main player character applies recorded
				// data.
				if (gameObject.activeSelf && m_pMainController.MainPC.name == gameObject.name && FightingRecordController.Instance.buffData[ft] != null)
				{
					FightingRecordController.Instance.SyncReplayData (FightingRecordController.Instance.buffData [ft], this);
					isSync = true;
				}
			}
			else
			{
				// frameOffset shifts the replay index, and only frames present in recordData are
				// applied.
				ft += FightingRecordController.Instance.frameOffset;
				
				if (gameObject.activeSelf && m_pMainController.MainPC.name == gameObject.name 
				    && FightingRecordController.Instance.currentPlayRound.recordData.ContainsKey (ft))
				{
					FightingRecordController.Instance.SyncReplayData(FightingRecordController.Instance.currentPlayRound.recordData[ft], this);
					isSync = true;
				}
			}
		}

        // Zeroing the vertical speed while grounded keeps gravity from accumulating across frames
        // on the floor.
        if ( _bGrounded )
        {
            _fVerticalSpeed = 0.0f;
        }

        // Gravity of 20 units per second squared; at 60 fps one frame lowers the vertical speed by
        // about 0.33.
        _fVerticalSpeed -= 20.0f * Time.deltaTime * _fSlowAnimation;
        
        // During any hit reaction, knockback replaces all input and replay movement.
        if( _pCharAnimetion.GetHitAnimeState() != CharAnimation.HitAnimeState.NONE )
        {
            UpdateHit();
        }
        else
        {
            // Remote multiplayer characters are moved by network data, so the rest of Update,
            // including the dodge timer and recording, is skipped for them.
            if (TELRIRELMainController.multiplayer && _pChar_attr && _pChar_attr.isRemote) return;

			// During replay playback the character follows the recorded sync positions instead of
			// input.
			if (FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng)
			{
				isSync = false;
                // Fraction of the sync interval since the last sync: 0 right at a sync, 1 once
                // syncDelay has passed.
                float elapsedTime = (Time.realtimeSinceStartup - FightingRecordController.Instance.lastSyncTime) / FightingRecordController.Instance.syncDelay;
				CharAnimation temp_anim = GetComponent<CharAnimation>();
                // While a locked action or ragdoll moves the body, artMove marks that the
                // animation owns the position.
                if ((temp_anim.IsDoAction() && !this.CanMove() && !temp_anim.EmoState) || temp_anim.IsRagdoll)
				{
					FightingRecordController.Instance.artMove = true;
				}
				else
				{
                    // When the animated action ends, both sync points are reset to the current
                    // position so interpolation continues from where the animation left the body.
                    if (FightingRecordController.Instance.artMove)
                    {
                        FightingRecordController.Instance.artMove = false;
                        if (!FightingRecordController.Instance.artMove)
                        {
                            FightingRecordController.Instance.syncStartPosition = FightingRecordController.Instance.syncEndPosition = transform.position;
                        }
                    }
					else if (elapsedTime < 2f && temp_anim.EmoState)
					{
						// Linear interpolation with an unclamped fraction: values between 1 and 2
						// carry the position past syncEndPosition along the same line.
						transform.position = FightingRecordController.Instance.syncStartPosition + (FightingRecordController.Instance.syncEndPosition - FightingRecordController.Instance.syncStartPosition) * elapsedTime;
                    }
					else if (transform.position != FightingRecordController.Instance.syncEndPosition)
					{
						// Otherwise steps toward the end point at syncMoveSpeed, or 1 unit per
						// second when that is 0.1 or less, and Mathf.Min stops exactly at the
						// point.
						Vector3 dir = FightingRecordController.Instance.syncEndPosition - transform.position;
						float dist = (FightingRecordController.Instance.syncMoveSpeed > 0.1f ? FightingRecordController.Instance.syncMoveSpeed : 1f)
									 * Time.deltaTime;
						transform.position += dir.normalized * Mathf.Min (dir.magnitude, dist);
					}
				}
				
				// Facing is left alone during catch attacks and while caught, so the catch pose is
				// not disturbed.
				if (!temp_anim.IsUsingCatchSkill() && !temp_anim.IsCaught())
				{
					// With noticeable sync speed the facing blends between the recorded forwards;
					// otherwise it snaps to the end forward.
					Vector3 syncForward = (FightingRecordController.Instance.syncMoveSpeed > 0.1f) ?
							Vector3.Lerp(FightingRecordController.Instance.syncStartForward, FightingRecordController.Instance.syncEndForward, elapsedTime)
							: FightingRecordController.Instance.syncEndForward;
					// Turning the root moves the APControl child; during animated moves the root
					// is shifted back by that displacement so the APControl point stays where it
					// was.
					Vector3 beforeSetForward = temp_anim.APControl.position;
					transform.forward =  syncForward != Vector3.zero ? syncForward : FightingRecordController.Instance.syncEndForward;
					if (FightingRecordController.Instance.artMove)
					{
						transform.position -= temp_anim.APControl.position - beforeSetForward;
					}
				}
			}
			else
			{
				// The charge runs first so its direction overrides input for this frame, then
				// input smoothing, then the actual move.
				UpdateCharge();
				
				UpdateSmoothedMovementDirection();
								
				UpdateMove();
			}
        }
		
		// When the cooldown crosses zero the game buttons are refreshed so the dodge button shows
		// as ready.
		if ( _fDodgeTimer > 0.0f )
        {
            _fDodgeTimer = _fDodgeTimer - Time.deltaTime;
			if ( _fDodgeTimer <= 0.0f && m_pMainController != null )
            {
                m_pMainController.UpdateGameButtonState();
            }
        }

		// Button input is handled after movement each frame, including during hit reactions.
		UpdateGameController();

		if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
		{
			// A keyframe is written every recordRate frames after recording started; with
			// recordRate 3 that is frames 0, 3, 6 and so on.
			int ft = (Time.frameCount - FightingRecordController.Instance.recordStartFrame); 
			bool isRecord = ft % FightingRecordController.Instance.recordRate == 0 ? true : false;
			// Only the main player character is recorded, and not while auto-fighting.
			if (!m_pMainController.autoFighting && gameObject.activeSelf && m_pMainController.MainPC.name == gameObject.name && isRecord)
			{
                CharAnimation temp_anim = GetComponent<CharAnimation>();
				
				FightingRecordController.Instance.RecordKeyframeData(true, Time.frameCount, temp_anim.APControl.position, this.transform.forward, 
					_fMoveSpeed, _pChar_attr.HP, _pChar_attr.SP, _pChar_attr.DS, TELRIRELFightingState.Instance.Timer);
			}
			
		}
    }

    void LateUpdate()
    {
        // Keeps characters not held by a catch from sinking below 0.09, lifting them back to 0.1,
        // the same height Init uses.
        if (!_bIsCaught)
        {
            if (this.transform.position.y < 0.09f)
            {
                this.transform.position = new Vector3(this.transform.position.x, 0.1f, this.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Maps controller buttons to the HUD actions of the fight or tutorial state. It only acts in
    /// game states 2 and 4 with neither the game nor input paused, and state 4 sends the buttons to
    /// the tutorial.
    /// </summary>
    void UpdateGameController()
    {

        if (TELRIRELMainController.multiplayer && _pChar_attr && _pChar_attr.isRemote) return;
		
        if (m_pMainController == null
            || ((m_pMainController.GameState != 2
                    && m_pMainController.GameState != 4) 
                    || PauseController.Instance.IsPauseGame
                    || PauseController.Instance.IsPauseInput))
        {
            return;
        }

        IHUDControllerActor pController = null;
        if (m_pMainController.GameState == 4)
        {
            pController = TELRIRELTutorialState.Instance;
        }
        else
        {
            pController = TELRIRELFightingState.Instance;
        }

        // The flag keeps its previous value and becomes true only when attack, dodge, skill or
        // fever was pressed this frame; the change, helper and auto-fight buttons leave it
        // unchanged.
        bool pelvoNoButtonPressed = TELRIRELFightingState.Instance.PelvoNoButtonPressed;
        // Attack uses GetButton, so holding it fires the action every frame; the other buttons
        // fire once per press.
        if (GameController.GetButton( "Attack", joyNum ))
        {
            pelvoNoButtonPressed = true;
            pController.OnHCButton1();
        }
        if (GameController.GetButtonDown("Dodge", joyNum))
        {
            pelvoNoButtonPressed = true;
            pController.OnHCButton2();
        }

        if (GameController.GetButtonDown("Skill", joyNum))
        {
            pelvoNoButtonPressed = true;
            pController.OnHCButton3();
        }

        if (GameController.GetButtonDown("Fever", joyNum))
        {
            pelvoNoButtonPressed = true;
            pController.OnHCButton7();
        }

        if (GameController.GetButtonDown("Change1", joyNum))
        {
			pController.OnHCButton5 ();
        }

        if (GameController.GetButtonDown("Change2", joyNum))
        {
			pController.OnHCButton6 ();
        }

        if (GameController.GetButtonDown("Helper", joyNum))
        {
            pController.OnHCButton4();
        }

        if (GameController.GetButtonDown("AutoFight", joyNum))
        {
            m_pMainController.OnAutoFightingBtnClick(gameObject);
        }

        // The result is written back every frame in which input is handled.
        TELRIRELFightingState.Instance.PelvoNoButtonPressed = pelvoNoButtonPressed;
    }

    /// <summary>
    /// Turns stick input into a camera-relative direction, blends _vMoveDirection toward it and
    /// eases _fMoveSpeed toward the target speed. Dead, out-of-stage, remote or input-paused
    /// characters get speed zero, except that input pause does not stop movement while the tutorial
    /// is enabled.
    /// </summary>
    void UpdateSmoothedMovementDirection () 
    {
        if ( _bDead || _bOutStage ||
            (TELRIRELMainController.multiplayer && _pChar_attr && _pChar_attr.isRemote) ||
            (PauseController.Instance.IsPauseInput && !TELRIRELTutorialState.Instance.enabled) )
        {
            _fMoveSpeed = 0;
            return;
        }

        // The camera forward is flattened and normalised so looking down at the scene does not
        // shorten forward input.
        Transform camera_transform = Camera.main.transform;
 	    Vector3 camera_forward = camera_transform.TransformDirection( Vector3.forward );
	    camera_forward.y = 0;
        camera_forward = camera_forward.normalized;

	    // Rotates the flat forward by 90° about the up axis: a forward of (0,0,1) gives a right of
	    // (1,0,0).
	    Vector3 right = new Vector3( camera_forward.z, 0.0f, -camera_forward.x );

        Vector3 moveDirection = Vector3.zero;

        // Only the player character reads input, and not during a charge, so non-player characters
        // and charging players keep a zero input vector and their speed eases toward zero.
        if (_bPC && !this.IsCharge)
        {
            Vector2 joyInput2;
            // The on-screen joystick counts only when it is active and no game controller is
            // connected.
            if (_pJoystick && _pJoystick.gameObject.activeInHierarchy && !GameController.IsConnected)
            {
                joyInput2 = _pJoystick.GetMove();
            }
            else
            {
                joyInput2 = new Vector2(0, 0);
            }

            //Game Controller
            if (joyInput2 == Vector2.zero && _pJoystick && _pJoystick.gameObject.activeInHierarchy && !_pJoystick.mLocked)
            {
                // With no joystick movement and an unlocked active joystick, the controller axes
                // of every pad are used instead.
                joyInput2.x = GameController.GetAxis("Horizontal", JoyNum.All);
                joyInput2.y = GameController.GetAxis("Vertical", JoyNum.All);
            }

            // Input x moves along camera right and input y along camera forward.
            moveDirection = joyInput2.x * right + joyInput2.y * camera_forward;
            // Vector3.Scale with (1,0,0) keeps only the x component of the move.
            if (bLockZDirection)
                moveDirection = Vector3.Scale(moveDirection, new Vector3(1, 0, 0));

            // The crazy state reverses the input direction.
            if (_pChar_attr.IsCrazy)
            {
                moveDirection = -moveDirection;
            }
        }

 	    if ( moveDirection != Vector3.zero && !this.IsCharge )
 	    {		
            // The slow factor enters squared, so turning slows faster than movement during slow
            // motion.
            float slow_smooth = _fSlowAnimation * _fSlowAnimation;

            // 判断方向是否改变 相反方向的计数器 1 - 0 = 1 临近方向 1 - 1 = 0
            float inputRate = 1.0f - Vector3.Dot( _vMoveDirection, moveDirection );

            // 1 minus the dot product grows as input turns away from the current direction; values
            // below 1 (less than 90° of change) use 1, larger ones are squared. A full reversal
            // with unit input gives 2, squared to 4, so reversals turn four times faster.
            if( inputRate < 1.0f )
                inputRate = 1.0f;
            else
                inputRate *= inputRate;

            // 转向系数
            float lerpSpeed = inputRate * Time.deltaTime * slow_smooth;

            // With the z axis locked the direction snaps to input, since a blended direction would
            // leave the locked axis.
            if (bLockZDirection)
            {
                _vMoveDirection = moveDirection;
            }
            else
            {
                // Blend factor = 10 × inputRate × deltaTime × slow², about 0.17 per frame at 60
                // fps for a mild turn.
                _vMoveDirection = Vector3.Lerp(_vMoveDirection, moveDirection, _fSmoothDirection * lerpSpeed);
            }

		    // Normalize input if it exceeds 1 in combined length:
		    _vMoveDirection = _vMoveDirection.normalized;
        }

        // While frozen, the speed is set to zero at once instead of easing down.
        if (_bMove)
        {
            float lerpSpeed = _fSmoothSpeed * Time.deltaTime * _fSlowAnimation;

            // In the air speed eases at half rate.
            if (!_bGrounded)
            {
                lerpSpeed *= 0.5f;
            }
            // Any nonzero input counts as full magnitude, so stick tilt does not scale the target
            // speed: it is _fMaxSpeed × _fMoveSpeedI, for example 1.2 with a multiplier of 1.
            float magnitude = moveDirection.magnitude;
            if (magnitude > 0)
            {
                magnitude = 1;
            }
            _fMoveSpeed = Mathf.Lerp(_fMoveSpeed, magnitude * _fMaxSpeed * _pChar_attr._fMoveSpeedI, lerpSpeed);
        }
        else
        {
            _fMoveSpeed = 0;
        }

    }
	
	
	void UpdateMove()
	{
        // Nothing moves or turns while the legacy Animation component is disabled.
        if (!animation.enabled)
        {
            return;
        }

 		// A disabled CharacterController cannot move, so the move is skipped entirely in that
 		// case.
 		if( _bMove && _pCharacterController.enabled)
        {
 		    // Horizontal velocity plus the gravity-driven vertical speed, then scaled to this
 		    // frame and the slow factor.
 		    Vector3 vMoveDirection = _vMoveDirection * _fMoveSpeed + new Vector3( 0, _fVerticalSpeed, 0 );
           
            vMoveDirection *= Time.deltaTime * _fSlowAnimation;

            CollisionFlags collisionFlags = _pCharacterController.Move( vMoveDirection );

            // Grounded is refreshed only when a move was made, so it keeps its old value while
            // frozen.
            _bGrounded = !( ( collisionFlags & CollisionFlags.CollidedBelow ) == 0 );
        }

        if (_bFace)
        {
            if (_vMoveDirection != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(_vMoveDirection);
            }
        }
        else if (_bCharge)
        {
            // Turns around the APControl point: it saves the offset length, briefly gives
            // APControl the new rotation to read its forward, places the root that far behind it,
            // restores APControl, then turns the root. When the offset lies along the body's
            // forward, the APControl point keeps its world position.
            if (_vMoveDirection != Vector3.zero)
            {
                Transform ap = transformAP;
                
                Quaternion ap_rot = transformAP.rotation;
                Quaternion next_rot = Quaternion.LookRotation(_vMoveDirection);
                Vector3 p0 = transformAP.position - this.transform.position;

                ap.rotation = next_rot;
                this.transform.position = ap.position - ap.forward * p0.magnitude;
                ap.rotation = ap_rot;
                this.transform.rotation = next_rot;
            }
        }
	}
	
	/// <summary>
	/// Advances an active charge dash and ends it when the timer is used up; an ended charge calls
	/// StopCharge every frame, which also clears pTarget.
	/// </summary>
	void UpdateCharge()
	{
        if( _fChargeTimer <= 0.0f )
        {
            StopCharge();
        }
        else
        {
            // Clamped at zero so the final frame lands exactly at full progress.
            _fChargeTimer = Mathf.Clamp( _fChargeTimer - Time.deltaTime, 0, _fChargeTimer );

            // A charge without a target only runs its timer down.
            if( pTarget == null )
            {
                return;
            }

            // Uses the cached pAPControl directly, so it relies on Start or Init having resolved
            // it.
            Vector3 new_pos = pAPControl.position;
            // Flat unit vector from the target to this character; its negative is the charge
            // direction.
            Vector3 dest_pos = pAPControl.position - pTarget.position;

            dest_pos.y = 0.0f;
            dest_pos.Normalize();

            // 角色的方向
            _vMoveDirection = -dest_pos;
            // An NPC controller receives the same direction so its own movement agrees with the
            // charge.
            if (GetComponent<NPCController>())
            {
                GetComponent<NPCController>().MoveDirection = -dest_pos;
            }

            // The stop point is 0.4 units short of the target on this character's side, and each
            // frame APControl moves the fraction (elapsed ÷ _fChargeTime) of the remaining gap.
            // With _fChargeTime 0.2 and 0.1 s elapsed, it covers half of what is left.
            new_pos = Vector3.Lerp( new_pos, pTarget.position + dest_pos * 0.4f, ( _fChargeTime - _fChargeTimer ) / _fChargeTime );

 		    // The root is moved by the APControl displacement, because APControl is a child and
 		    // follows it.
 		    transform.position += new_pos - pAPControl.position;

            if( dest_pos != Vector3.zero )
            {
                this.transform.rotation = Quaternion.LookRotation(-dest_pos);
            }
        }
        
	}

    /// <summary>
    /// Applies one frame of knockback while the hit timer lasts, and keeps speed zero and any
    /// charge stopped for the whole hit reaction.
    /// </summary>
    void UpdateHit()
    {
		if( _fHitTime > 0.0f )
        {
			Vector3 vMoveDirection = _vHitBackFace * -1f * _fHitBackSpeed + new Vector3( 0, _fVerticalSpeed, 0 );
	
            vMoveDirection *= Time.deltaTime * _fSlowAnimation;

            // The controller is enabled just for this move and restored afterwards, so knockback
            // works even when movement had disabled it.
            bool beforeEnable = _pCharacterController.enabled;
            _pCharacterController.enabled = true;
            CollisionFlags collisionFlags = _pCharacterController.Move( vMoveDirection );
            _pCharacterController.enabled = beforeEnable;
	
            _bGrounded = !( ( collisionFlags & CollisionFlags.CollidedBelow ) == 0 );
            
            if( _vHitBackFace != Vector3.zero )
            {
			    transform.rotation = Quaternion.LookRotation( _vHitBackFace );
            }
        }

        _fMoveSpeed = 0.0f;
        
        // The timer keeps decreasing past zero, and only a positive value moves the character.
        _fHitTime -= Time.deltaTime * _fSlowAnimation;

        // Being hit cancels any charge dash every frame of the reaction.
        StopCharge();
    }

    /// <summary>
    /// Accepts a normal attack unless dead, out of stage, or within 0.15 s of the last accepted
    /// attack, then notifies the other components on this object through DidAttack.
    /// </summary>
    public bool DoAttack()
    {
        if (_bDead || _bOutStage)
        {
            return false;
        }

        if ( Time.time - _fAttackTimer < _fAttackTimerMax )
        {
            return false;
        }
				
		// The cooldown starts only for accepted attacks, so refused calls do not push it back.
		_fAttackTimer = Time.time;
		
		_ShowDragAtk();
		
        SendMessage("DidAttack", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Accepts a skill only when the animation is not busy with a skill, catch, dodge, stage exit
    /// or locked motion and the hit state value is 0 or 1, then announces it and plays the skill
    /// talk show.
    /// </summary>
    public bool DoSkill()
    {
        if (_bDead || _bOutStage)
        {
            return false;
        }

        CharAnimation anim = GetComponent<CharAnimation>();
        if (anim == null || anim.IsUsingAttackSkill() || anim.IsUsingCatchSkill() || anim.IsDodge() || anim.IsInOutStage() || anim.IsLockMotion)
        {
            return false;
        }

        if ((int)_pCharAnimetion.GetHitAnimeState() > 1)
        {
            return false;
        }

        SendMessage("DidAttackSkill", SendMessageOptions.DontRequireReceiver);

        // The talk show uses the main player character's card id and is placed at this character's
        // APControl.
        TalkShowSystem.Instance.PlayTalkShow( m_pMainController.MainPCCard.InfoID, TalkShow.Type.Skill, true, false, anim.APControl );

        return true;
    }

    /// <summary>
    /// Same checks as DoSkill for the fever skill; the quality argument is not used here.
    /// </summary>
    public bool DoFeverSkill(int quality = 2)
    {
        if (_bDead || _bOutStage)
        {
            return false;
        }

        CharAnimation anim = GetComponent<CharAnimation>();
        if (anim == null || anim.IsUsingAttackSkill() || anim.IsUsingCatchSkill() || anim.IsDodge() || anim.IsInOutStage() || anim.IsLockMotion)
        {
            return false;
        }

        if ((int)_pCharAnimetion.GetHitAnimeState() > 1)
        {
            return false;
        }

        SendMessage("DidFeverSkill", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// force skips the dead and out-of-stage checks and is passed to the DidMusoSkill receivers.
    /// </summary>
    public bool DoMusoSkill(bool force = false)
    {
        bool isNotForceAct = false;
        if (_bDead || _bOutStage)
        {
            isNotForceAct = true;
        }

        if (!force && isNotForceAct)
        {
            return false;
        }

        _ShowDragSkill();

        SendMessage("DidMusoSkill", force, SendMessageOptions.DontRequireReceiver);
        
        return true;
    }

    /// <summary>
    /// Sends the stage-exit message for the muso skill without any checks.
    /// </summary>
    public bool DoMusoOutStage()
    {
        SendMessage("DidMusoOutStage", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Accepts a dodge only when alive, on stage, not caught, off cooldown, not in a skill, catch,
    /// dodge or locked motion, and not in hit states 9 to 14. It then starts the cooldown, or none
    /// under a dodge buff, and stops any charge.
    /// </summary>
    public bool DoDodge()
    {
        if (_bDead || _bOutStage || _bIsCaught)
        {
            return false;
        }

        if ( _fDodgeTimer > 0.0f )
        {
            return false;
        }
        
        CharAnimation anim = GetComponent<CharAnimation>();
        if (anim != null)
        {
            if (anim.IsUsingAttackSkill() || anim.IsUsingCatchSkill() || anim.IsCaught() || anim.IsDodge())
            {
                return false;
            }
        }

        if ( (int)_pCharAnimetion.GetHitAnimeState() >= 9 && (int)_pCharAnimetion.GetHitAnimeState() < 15 )
        {
            return false;
        }

        // The dodge buff skips the cooldown and the on-screen cooldown timer.
        bool b_no_cd = GetComponent<BuffController>() ? GetComponent<BuffController>().IsOnDodgeBuff : false;

        if (anim.IsLockMotion )
		{
			return false;
		}
		else
		{		
			_fDodgeTimer = b_no_cd ? 0.0f : _fDodgeCDTime;
			
			// Only the main player character's button shows the cooldown countdown.
			if ( m_pMainController != null && m_pMainController.MainPC == this.gameObject && !b_no_cd )
			{		
                m_pMainController.GamePadButton.StartDodgeCDTimer(_fDodgeCDTime);
				m_pMainController.UpdateGameButtonState();
			}

			SendMessage("DidDodge", SendMessageOptions.DontRequireReceiver);
		}
        
        StopCharge();

        return true;
    }
	
    /// <summary>
    /// Starts a charge dash toward the best enemy for attack atk_id. Among living enemies nearer
    /// than _fChargeRange and within 30° of the current direction, the smallest angle wins; an
    /// enabled NPCAI's target in range overrides that. Example: enemies at 0.8 units and 20° and at
    /// 0.5 units and 10° give the second.
    /// </summary>
    public bool DoCharge(int atk_id)
    {
        if( !this.enabled )
        {
            return false;
        }

        // Attack ids above _iChargeID are refused without searching.
        if( _iChargeID < atk_id )
        {
            return false;
        }

        this.pTarget = null;

        float min_range = _fChargeRange;
        // Only the angle limit tightens as better candidates are found; the range limit stays the
        // same for every candidate.
        float min_angle = 30.0f;

        GameObject[] all_enemies = GameObject.FindGameObjectsWithTag("enemy");

        foreach( GameObject enemy in all_enemies )
        {
            CharAnimation enemy_anim = enemy.GetComponent<CharAnimation>();

            if( enemy_anim == null || enemy_anim.Dead )
            {
                continue;
            }

            float player_range = Vector3.Distance(enemy_anim.APControl.position, pAPControl.position);
            float player_angle = Vector3.Angle(_vMoveDirection, enemy_anim.APControl.position - pAPControl.position);
            if (player_range < min_range && player_angle < min_angle)
            {
                this.pTarget = enemy_anim.APControl;
                min_angle = player_angle;
            }
        }

        // 在npcai中预制好了，为了调试npc能够冲锋
        NPCAI npcai = GetComponent<NPCAI>();
        if (npcai && npcai.enabled && npcai.TargetAp != null && Vector3.Distance(npcai.TargetAp.position, pAPControl.position) < _fChargeRange)
        {
            this.pTarget = npcai.TargetAp;
        }

        if( pTarget == null )
        {
            // A failed search raises the accepted id to one above this attack.
            this._iChargeID = atk_id + 1;
            return false;
        }

        // The new facing is the flat direction from APControl to the target.
        _vMoveDirection = this.pTarget.position - transformAP.position;
        _vMoveDirection.y = 0;
        _vMoveDirection = _vMoveDirection.normalized;
        // Same pivot turn as the charge branch of UpdateMove, so the body turns around APControl
        // instead of around its root.
        Transform ap = transformAP;
        //Ap's Cached Rotation First
        Quaternion ap_rot = transformAP.rotation;
        Quaternion next_rot = Quaternion.LookRotation(_vMoveDirection);
        Vector3 p0 = transformAP.position - this.transform.position;
        
        ap.rotation = next_rot;
        this.transform.position = ap.position - ap.forward * p0.magnitude;
        ap.rotation = ap_rot;
        this.transform.rotation = next_rot;

        // Starting the timer hands the dash to UpdateCharge on the following frames.
        _fChargeTimer = _fChargeTime;
        if (GetComponent<NPCController>())
        {
            GetComponent<NPCController>().IsPCCharge = true; 
        }
        _iChargeID = atk_id;
        return true;
    }

    public void CharLookForward()
    {
        // Faces world +z and makes that the movement direction too.
        _vMoveDirection = new Vector3(0, 0, 1);
        this.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1));
    }

    public void CharLookTo(Vector3 v3)
    {
        _vMoveDirection = v3;
        this.transform.rotation = Quaternion.LookRotation(v3);
    }

    public void StopCharge()
    {
        // Ending a charge clears both the timer and the target and tells an NPC controller the
        // charge is over.
        _fChargeTimer = 0.0f;
        pTarget = null;
        if (GetComponent<NPCController>())
        {
            GetComponent<NPCController>().IsPCCharge = false;
        }
    }

    /// <summary>
    /// Enters the out-of-stage state once; further calls return false until the character is back
    /// in stage.
    /// </summary>
    public bool DoOutStage()
    {
        if (_bDead || _bOutStage )
        {
            return false;
        }

        _bOutStage = true;

        SendMessage("DidOutStage", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Returns to stage without checks and notifies the other components.
    /// </summary>
    public bool DoInStage()
    {
        _bOutStage = false;

        SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Clears both the dead and out-of-stage flags before the revive message so its receivers see a
    /// live, on-stage character.
    /// </summary>
    public bool DoRevive()
    {
        _bDead = false;
        _bOutStage = false;

        SendMessage("DidRevive", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Resolves one attack frame described by the event's frame data: an area hit against players
    /// (PvP or crazy only), enemies and scene objects, or, when IP2 exceeds 99, a catch of a single
    /// target. It then grants SP for hits, reports total damage and applies any self damage set on
    /// the attacker.
    /// </summary>
    public void OnAttack( AnimationEvent evt )
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize( evt.stringParameter );

        bool bCatchSkill = frame_data.IP2 > 99;
        int attack_execute_cnt = 0;

        // Per-event accumulators are reset first because _ExecuteHit and _ExecuteCatchHit add to
        // them.
        _iTotalDamage = 0;

        _bPlayHitSound = false;
        _bBlocked = false;

        if( !bCatchSkill )
        {
            // Pvp监狱牢笼, 状态下默认PVP行为
            if( TELRIRELMainController.multiplayer && TELRIRELMainController.pvp || _pChar_attr.IsCrazy  )
            {
                // Players are struck only in multiplayer PvP or while this character is crazy;
                // combo counting is off for IP2 values 3 and 4.
                attack_execute_cnt += _AttackRange( "player", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, frame_data.IP2 != 3 && frame_data.IP2 != 4 );
            }
            attack_execute_cnt += _AttackRange( "enemy", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, frame_data.IP2 != 3 && frame_data.IP2 != 4 );
            // Scene objects are tested without animation data, so their box collider or pivot is
            // used.
            attack_execute_cnt += _AttackRange( "sobj", 0, false, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, frame_data.IP2 != 3 && frame_data.IP2 != 4 );

            // One set of hit messages per event, sent only when some struck target asked for a hit
            // sound.
            if (_bPlayHitSound)
            {
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
                if(_pChar_attr != null)
                    SendMessage("OnEventNormalHit", _pChar_attr.HitFeedBack, SendMessageOptions.DontRequireReceiver);

                if( !_bBlocked )
				{
                    SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
                    // A blocked hit plays the fixed "def02" sound in place of the frame's own
                    // sound key.
                    SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
				}
            }
        }	
        else
        {
            // Catch branch: at most one target is taken, the nearest qualifying one.
            Vector3 pos = Vector3.zero;

            // In PvP players are searched first, and enemies only when no player is held.
            if( TELRIRELMainController.pvp )
            {
                _AttackSingleCatch( "player", true, ref _pCaughtTarget, ref pos, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5 );
            }

            // A target still held from an earlier catch event skips the enemy search and is hit
            // again.
            if( !_pCaughtTarget )
            {
                _AttackSingleCatch( "enemy", true, ref _pCaughtTarget, ref pos, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5 );
            }

             if( _pCaughtTarget != null )
             {
                attack_execute_cnt++;
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
                _ExecuteCatchHit( _pCaughtTarget, evt, frame_data );
            }

        }
        
		// SP goes only to the player character: skills grant one hit at the skill's SP rate,
		// normal attacks one hit per struck target at rate 1.
		if( _bPC && attack_execute_cnt > 0 )
		{
			if( _pCharAnimetion.IsAttackSkill() )
            {
                    SendMessage("OnAddSP_Skill", new SpHit(){ hit = 1, rate = _pCharAnimetion.UsingSkillType() == Game.SkillType.Skill0
						? CommonData.Instance.GetSkillSPRate(_pChar_attr._iSkillID) : _pCharAnimetion.UsingSkillType() == Game.SkillType.Skill1
						? CommonData.Instance.GetSkillSPRate(_pChar_attr._iSkillID1) : 1 }, SendMessageOptions.DontRequireReceiver);
            }
			else
            {
                SendMessage("OnAddSP", new SpHit() { hit = attack_execute_cnt, rate = 1 }, SendMessageOptions.DontRequireReceiver);
            }
		}
        
        if( _iTotalDamage > 0 )
        {
            SendMessage( "OnAtkDamage", _iTotalDamage, SendMessageOptions.DontRequireReceiver );
        }

        // Self damage as a fraction of maximum HP: _fHitDamage 0.05 with MaxHP 1000 sends 50
        // damage to this character.
        if( _pChar_attr._fHitDamage > 0.0f )
        {
            CDamageInfo damage_info = new CDamageInfo();
            // The fraction of MaxHP is truncated toward zero by the int cast.
            damage_info.m_iValue = (int)(_pChar_attr.MaxHP * _pChar_attr._fHitDamage );
            SendMessage( "OnApplyDamage", damage_info, SendMessageOptions.DontRequireReceiver );
        }
    }

    /// <summary>
    /// Heals from an animation event. IP2 0 heals targets in the attack shape, 1 heals this
    /// character and 2 heals every tagged ally. Player or crazy characters heal the "player" tag,
    /// others the "enemy" tag.
    /// </summary>
    public void OnCureEvent( AnimationEvent evt )
    {
        if (TELRIRELMainController.multiplayer && _pChar_attr && _pChar_attr.isRemote) return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize( evt.stringParameter );

        if (_bPC || _pChar_attr.IsCrazy)
        {
            // Area heal: execute type 1 runs _ExecuteCure, and in PvP it keeps only same-group
            // players.
            if ( frame_data.IP2 == 0 )
            {
                _AttackRange( "player", 1, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, false );
            }
            else if ( frame_data.IP2 == 1 )
            {
                _ExecuteCure( gameObject, evt, frame_data );
            }
            // 全体恢复技
            else if ( frame_data.IP2 == 2 )
            {
                // 恢复除自己外的己方角色
                GameObject[] all_targets = GameObject.FindGameObjectsWithTag("player");
                foreach ( GameObject target in all_targets )
                {
                    _ExecuteCure( target, evt, frame_data );
                }

                // 恢复主角色背包中的己方角色
                if( _bPC )
                {
                    // The main controller also heals team members held outside the scene, through
                    // the same cure routine.
                    m_pMainController.OnCureTeam( _ExecuteCure, evt, frame_data );
                }

            }
        }
        else if (!_bPC || _pChar_attr.IsCrazy)
        {
            // Non-player side: the same three modes against the "enemy" tag, and a crazy character
            // does not heal itself here.
            if (frame_data.IP2 == 0)
            {
                _AttackRange("enemy", 1, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, false );
            }
            else if (frame_data.IP2 == 1 && !_pChar_attr.IsCrazy)
            {
                _ExecuteCure(gameObject, evt, frame_data);
            }
            // 全体恢复技
            else if (frame_data.IP2 == 2)
            {
                GameObject[] all_targets = GameObject.FindGameObjectsWithTag("enemy");
                foreach (GameObject target in all_targets)
                {
                    _ExecuteCure(target, evt, frame_data);
                }
            }
        }

        // Sound and hit messages are sent even when no target was healed.
        SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Grants SP from an animation event, with the same three IP2 modes and tag choice as
    /// OnCureEvent but routed through _ExecuteAddSP.
    /// </summary>
    public void OnAddSPEvent( AnimationEvent evt )
    {
        if (TELRIRELMainController.multiplayer && _pChar_attr && _pChar_attr.isRemote) return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize( evt.stringParameter );
		
        if (_bPC || _pChar_attr.IsCrazy)
        {
			if ( frame_data.IP2 == 0 )
			{
				_AttackRange( "player", 3, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, false );
			}
			else if ( frame_data.IP2 == 1 )
			{
				_ExecuteAddSP( gameObject, evt, frame_data );
			}
			// 全体恢复技
			else if ( frame_data.IP2 == 2 )
			{
				GameObject[] all_targets = GameObject.FindGameObjectsWithTag("player");
				foreach ( GameObject target in all_targets )
				{
					_ExecuteAddSP( target, evt, frame_data );
				}
			}
        }
        else if (!_bPC || _pChar_attr.IsCrazy)
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("enemy", 3, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5, false );
            }
            else if (frame_data.IP2 == 1 && !_pChar_attr.IsCrazy)
            {
                _ExecuteAddSP(gameObject, evt, frame_data);
            }
            // 全体恢复技
            else if (frame_data.IP2 == 2)
            {
                GameObject[] all_targets = GameObject.FindGameObjectsWithTag("enemy");
                foreach (GameObject target in all_targets)
                {
                    _ExecuteAddSP(target, evt, frame_data);
                }
            }
        }

        SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Resolves a projectile hit. IP6 1 hits only the target nearest the attacker's APControl and
    /// destroys the projectile; otherwise every enemy and scene object in the shape is hit. The
    /// shape offsets are zeroed and only FP4 is passed for types 10 and 11.
    /// </summary>
    public void OnAttackByFlyItem( AnimationEvent evt, GameObject flyitem )
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);

        // Decides between a single-target projectile that is consumed and an area projectile that
        // is not.
        bool bDestroyFlyItem = (frame_data.IP6 == 1);
        int attack_execute_cnt = 0;
        float ice_fp4 = 0;
        float trap_fp4 = 0;

        _iTotalDamage = 0;
		
		_bPlayHitSound = false;
        _bBlocked = false;

        // FP4 is the arc size for type 10 and is passed in the rect's unused slot for type 11; for
        // type 11 the zero width then becomes the 0.3 default.
        if ( frame_data.IP1 == 10 )
        {
            ice_fp4 = frame_data.FP4;
        }
        else if ( frame_data.IP1 == 11 )
        {
            trap_fp4 = frame_data.FP4;
        }

        if( !bDestroyFlyItem )
        {
            attack_execute_cnt += _AttackRange( "enemy", 2, true, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, ice_fp4, trap_fp4, frame_data.FP5, frame_data.IP2 != 3 && frame_data.IP2 != 4);
			attack_execute_cnt += _AttackRange( "sobj", 2, false, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, ice_fp4, trap_fp4, frame_data.FP5, frame_data.IP2 != 3 && frame_data.IP2 != 4);
        }
        else
        {
            GameObject hit_target = null;
            Vector3 pos = Vector3.zero;

            // Both searches share hit_target, so a scene object replaces an enemy only when it is
            // nearer.
            _AttackSingleFlyItem( "enemy", flyitem, true, ref hit_target, ref pos, frame_data.IP1, 0.0f, 0.0f, ice_fp4, trap_fp4, frame_data.FP5 );
			_AttackSingleFlyItem( "sobj", flyitem, false, ref hit_target, ref pos, frame_data.IP1, 0.0f, 0.0f, ice_fp4, trap_fp4, frame_data.FP5 );
            if( hit_target )
            {
                attack_execute_cnt = 1;
                _ExecuteFlyItemHit( hit_target, evt, frame_data );
            }
        }

        if( attack_execute_cnt > 0 )
        {
            if (_bPlayHitSound)
            {
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);

                if (_bBlocked)
                {
                    SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
                }
			}

            if (_bPC)
            {
                if (_pCharAnimetion.IsAttackSkill())
                {
                        SendMessage("OnAddSP_Skill", new SpHit(){ hit = 1, rate = _pCharAnimetion.UsingSkillType() == Game.SkillType.Skill0
						    ? CommonData.Instance.GetSkillSPRate(_pChar_attr._iSkillID) : _pCharAnimetion.UsingSkillType() == Game.SkillType.Skill1
						    ? CommonData.Instance.GetSkillSPRate(_pChar_attr._iSkillID1) : 1 }, SendMessageOptions.DontRequireReceiver);
                }
                else
                    SendMessage("OnAddSP", new SpHit() { hit = attack_execute_cnt, rate = 1 }, SendMessageOptions.DontRequireReceiver);
            }

            // The projectile is destroyed only when something was hit.
            if( bDestroyFlyItem && flyitem )
            {
                Destroy( flyitem );
            }
        }

        if( _iTotalDamage > 0 )
        {
            SendMessage("OnAtkDamage", _iTotalDamage, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Tests every object with the tag against the attack shape and applies one effect per target
    /// in range: 0 hit, 1 cure, 2 projectile hit, 3 SP. It returns how many succeeded, and nothing
    /// happens in peace mode.
    /// </summary>
    int _AttackRange( string tag, int execute_type, bool have_animation, AnimationEvent evt, BscFrameData frame_data, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5, bool bCombo )
    {
        if( TELRIRELFightingState.IsPeaceMode )
        {
            return 0;
        }

        int attack_execute_cnt = 0;

        GameObject[] all_enemies = GameObject.FindGameObjectsWithTag(tag);
        for( int i = 0; i < all_enemies.Length; i ++ )
        {
            GameObject enemy = all_enemies[i];

            // The attacker is never its own target.
            if( enemy == this.gameObject )
            {
                continue;
            }
			
			NetworkView attackee = null;
            if (TELRIRELMainController.pvp) attackee = enemy.GetComponentInParent<NetworkView>();
            // In PvP against players, cures reach only the attacker's own network group and every
            // other effect only other groups.
            if( attackee != null && tag == "player" && transform.root.networkView)
            {
                if (execute_type != 1 && transform.root.networkView.group == attackee.group)
                {
                    continue;
                }
                if (execute_type == 1 && transform.root.networkView.group != attackee.group)
                {
                    continue;
                }
            }
			
			bool useBoxCollider = false;
			
            // Scene objects are tested at their pivot unless the box collider gives a nearer
            // point.
            Vector3 pos = enemy.transform.position;
			
            if( have_animation )
            {
                CharAnimation ca = enemy.GetComponent<CharAnimation>();
                if (ca)
                {
                    // Outside the money, one-by-one and real-time PvP modes, invincible targets
                    // are skipped except for cures.
                    if (!Pvp.IsMoneyMoney && !Pvp.IsOneByOne && !Pvp.IsRealTime && ca.Invincible && execute_type != 1)
                    {
                        continue;
                    }
                    else if (Pvp.IsMoneyMoney || Pvp.IsOneByOne || Pvp.IsRealTime)
                    {
                        // 进入强制伤害模式
                        if (ca.Invincible && execute_type != 1)
                        {
                            // In those PvP modes an attacking skill breaks an invincible target's
                            // skill invincibility when the attacker's PvP power is higher;
                            // otherwise the target is skipped.
                            if (_pCharAnimetion.IsAttackSkill() && ca.IsUsingAttackSkill() && _pChar_attr._iPvpPower > enemy.GetComponent<CharacterAttribute>()._iPvpPower)
                            {
                                ca.OnStopSkillInvincible();
                            }
                            else
						    {
							    continue;
						    }
                        }
				    }

                    // Tests the edge of the target's radius nearest the attacker: target APControl
                    // at (0,0,0), attacker at (2,0,0) and radius 0.3 give (0.3,0,0).
                    pos = ca.APControl.position + (transformAP.position - ca.APControl.position).normalized * ca.radius;
                }
            }
            else
            {
				BoxCollider boxCollider = enemy.GetComponent<BoxCollider>();
				if (boxCollider) 
				{
					var closest = boxCollider.ClosestPointOnBounds(pAPControl.position);
					// If the attacker's APControl is farther from the pivot than the nearest box
					// point, that point is tested; otherwise the attacker is inside or at the box
					// and it counts as hit without a shape test.
					if ((pAPControl.position - pos).magnitude > (closest - pos).magnitude)
					{
						pos = closest;
					}
					else
					{
						useBoxCollider = true;
					}
				}
            }

            // A caught target hanging under T_GP is hit regardless of the shape.
            if( _CheckInRange( pos, ip1, fp1, fp2, fp3, fp4, fp5 ) || useBoxCollider || enemy.transform.parent == transformTGP )
            {
                if( execute_type == 0 )
                {
                    if( _ExecuteHit( enemy, evt, frame_data ) )
                    {
						// Each successful hit adds one to the combo, except on remote multiplayer
						// characters.
						if (bCombo)
						{
							if (!TELRIRELMainController.multiplayer || !_pChar_attr || !_pChar_attr.isRemote)
							SendMessage ("OnCombo", 1, SendMessageOptions.DontRequireReceiver);
						}
						attack_execute_cnt++;
                    }
                }
                else if( execute_type == 1 )
                {
                    if( _ExecuteCure( enemy, evt, frame_data ) )
                    {
                        attack_execute_cnt++;
                    }
                }
                else if( execute_type == 2 )
                {
                    // 与ExecuteFlyItemHit()比较，飞行道具的攻击可以对多个目标起效。
                    if( _ExecuteFlyItemHit( enemy, evt, frame_data ) )
                    {
                        attack_execute_cnt++;
                    }
                }
                else if( execute_type == 3 )
                {
                    if( _ExecuteAddSP( enemy, evt, frame_data ) )
                    {
						attack_execute_cnt++;
                    }
                }
            }
        }
		
		return attack_execute_cnt;
    }

    /// <summary>
    /// Finds the catchable target nearest this character's APControl among tagged objects in range,
    /// writing it through the ref arguments. It returns 1 when any candidate qualified, even if the
    /// held target did not change.
    /// </summary>
    int _AttackSingleCatch( string tag, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3 , float fp4, float fp5 )
    {
        int attack_execute_cnt = 0;
			
        GameObject[] all_enemies = GameObject.FindGameObjectsWithTag(tag);
        foreach( GameObject enemy in all_enemies )
        {
            // Dead, resisting or uncatchable targets are skipped, and a resisted catch shows its
            // defence effect.
            if( !_CheckCatchTargetState( enemy ) )
            {
                continue;
            }

            Vector3 pos = enemy.transform.position;

            if( have_animation )
            {
                CharAnimation ca = enemy.GetComponent<CharAnimation>();

                if( ca )
                {
                    if( ca.Invincible )
                    {
                        continue;
                    }

                    pos = ca.APControl.position;
                }
            }

            // During replay playback a position of exactly zero counts as in range.
            bool bFirearm = FightingRecordController.mode == RecordPlayMode.Play && FightingRecordController.playState == PlayState.PlayIng && pos == Vector3.zero;

            if( _CheckInRange( pos, ip1, fp1, fp2, fp3, fp4, fp5 ) || bFirearm || enemy.transform.parent == transformTGP )
            {
                attack_execute_cnt = 1;
                // An attacker with _bBoss above 1 keeps the first target found and ignores nearer
                // ones.
                if( hit_target != null && _pChar_attr != null && _pChar_attr._bBoss > 1 )
                {
                    continue;
                }

                if( hit_target == null )
                {
                    hit_target = enemy;
                    hit_target_pos = pos;
                }
                else if( ( pos - transformAP.position ).sqrMagnitude < ( hit_target_pos - transformAP.position ).sqrMagnitude )
                {
                    hit_target = enemy;
                    hit_target_pos = pos;
                }
            }
        }

        return attack_execute_cnt;
    }

    /// <summary>
    /// Picks the in-range target nearest this character's APControl for a single-target projectile;
    /// targets without a CharAnimation are tested at the projectile's position.
    /// </summary>
    int _AttackSingleFlyItem( string tag, GameObject flyitem, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5 )
    {
        int iRet = 0;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(tag);
        foreach( GameObject enemy in enemies )
        {
            // Default test point for targets without animation data.
            Vector3 pos = flyitem.transform.position;
            // 有抖动
            if( have_animation )
            {
                CharAnimation ca = enemy.GetComponent<CharAnimation>();

                if( ca )
                {
                    if( ca.Invincible )
                    {
                        continue;
                    }

                    pos = ca.APControl.position;
                }
            }

            // A caught target under T_GP qualifies regardless of the shape.
            if( _CheckInRange( pos, ip1, fp1, fp2, fp3, fp4, fp5 ) || enemy.transform.parent == transformTGP )
            {
                iRet = 1;
                if( hit_target == null )
                {
                    hit_target = enemy;
                    hit_target_pos = pos;
                }
                else if( ( pos - transformAP.position ).sqrMagnitude < ( hit_target_pos - transformAP.position ).sqrMagnitude )
                {
                    hit_target = enemy;
                    hit_target_pos = pos;
                }
            }
        }

        return iRet;
    }

    /// <summary>
    /// Summons a monster for the first summon function of the active skill list. Parameter 0 is the
    /// lifetime, 1 the monster id and 2 a per-mille rate. The spawn point is offset FP1 forward and
    /// FP2 right, then randomised between radii FP3 and FP4.
    /// </summary>
    private void OnSummonEvent( AnimationEvent evt )
    {
        if ( TELRIRELMainController.Instance == null ) return;
        // Remote characters do not summon; the owning side spawns the monster.
        if ( _pChar_attr.isRemote ) return;
		SkillLvInfo.Function summonSkill = null;

		// Only the two skill slots have lists; any other skill type summons nothing.
		List<SkillLvInfo.Function> skillList = _pCharAnimetion.UsingSkillType() == SkillType.Skill0 ? _pChar_attr._pSkills : _pCharAnimetion.UsingSkillType() == SkillType.Skill1 ? _pChar_attr._pSkills1 : null;
		if (skillList == null) return;
		
        for (int i = 0; i < skillList.Count; i++)
        {
			if ( !skillList[i].IsSummonSkill() ) continue;
			
            BscFrameData frame_data = new BscFrameData();
            frame_data.Deserialize( evt.stringParameter );

			int time = skillList[i].parameter[0];
			int monsterID = skillList[i].parameter[1];
        	// Per-mille to fraction: 500 becomes 0.5.
        	float rate = skillList[i].parameter[2] * 0.001f; 
            string sfx = skillList[i].sParameter;

            int ai = frame_data.IP1;
            // Offset in the character's own frame, flattened onto the ground.
            Vector3 pos = frame_data.FP1 * this.transform.forward + frame_data.FP2 * this.transform.right;
			pos.y = 0;
            // The radii are passed squared to randomPos.
            pos = TELRIRELMainController.Instance.PathFinder.randomPos(this.transform.position + pos, frame_data.FP3 * frame_data.FP3, frame_data.FP4 * frame_data.FP4);
	
			// An unknown monster id stops the loop, so no later summon function is tried.
			if (!CommonData.Instance.MonsterTable.Data.ContainsKey(monsterID)) break;
			
            // Spawning waits until the end of the frame; the lambda captures pos, time, monster
            // id, rate and sfx.
            CDaemon.CallOnFrameEnd(() =>
            {
				MonsterInfo monsterinfo = CommonData.Instance.MonsterTable.Data[monsterID];
				Object file = TELRIRELMainController.Instance.AssetModelObj.GetAsset( "Model/" + monsterinfo.m_ModelName );
				// A missing model is logged and a fixed fallback model is loaded in its place.
				if( file == null )
				{
					Debug.Log( string.Format( "ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", monsterinfo.m_ModelName, monsterID ), null );
					file = Resources.Load( "Model/n_001_1g" );
       			}
				
				GameObject o = Instantiate(file) as GameObject;
				o.SetActive(true);
                CharacterMaker w = o.AddComponent<CharacterMaker>();
				// The summon takes its owner, AI type, rate, enemy side, lifetime and effect from
				// this character and the skill parameters.
				w.InitSummon(_pChar_attr, monsterinfo.m_ID, ai, 0, false, TELRIRELMainController.Instance.PathFinder, rate, 0, _pChar_attr.IsEnemy, 0, time, sfx);
				o.transform.position = pos;

				// The new monster gets the same stage-entry message as a character entering the
				// fight.
				o.SendMessage("DidInStage");
				return;
			});
			// Only one summon is made per event.
			break;
        }
    }

    public void FreezMove()
    {
        _bMove = false;
    }

    public void UnFreezMove()
    {
        _bMove = true;
    }

    /// <summary>
    /// Stops turning toward the move direction and also ends the charge pivot mode.
    /// </summary>
    public void FreezFace()
    {
        _bFace = false;
        _bCharge = false;
    }

    public void UnFreezFace()
    {
        _bFace = true;
        _bCharge = false;
    }
	
    /// <summary>
    /// Animation event at the end of an attack: releases the caught target so later hits need a new
    /// catch.
    /// </summary>
    void AttackEnd()
    {
        _pCaughtTarget = null;
        HideDragAll();
    }
	
    /// <summary>
    /// Animation message that enters charge pivot mode: facing is taken from the move direction but
    /// turns around APControl.
    /// </summary>
    void Charge()
    {
        _bFace = false;
        _bCharge = true;
    }

    void SwitchOut()
    {
        _bOutStage = false;
    }

    /// <summary>
    /// Message sent on death; sets the flag that blocks the Do* actions and input movement.
    /// </summary>
    void OnDead()
    {
        _bDead = true;
    }
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

    /// <summary>
    /// Sets the slow-motion factor used by movement, gravity, turning and hit timers.
    /// </summary>
    void SlowAnimation( float speed )
    {
        _fSlowAnimation = speed;
    }
		
	/// <summary>
	/// Multiplies the hit-range scale by each function with id 101 in the active skill list, using
	/// parameter 2 as per mille. Two such functions at 1500 and 1200 give 1.5 × 1.2 = 1.8; with
	/// none the scale stays 1.
	/// </summary>
	float _ScaleHitRange()
	{
		float range_scale = 1.0f;
        List<SkillLvInfo.Function> skillList = _pCharAnimetion.UsingSkillType() == SkillType.Skill0 ? _pChar_attr._pSkills : _pCharAnimetion.UsingSkillType() == SkillType.Skill1 ? _pChar_attr._pSkills1 : null;
        if (skillList != null)
        {
			for( int i=0; i<skillList.Count; i++)
			{
				if (skillList[i].id == 101)
				{
					range_scale *= skillList[i].parameter[2] * 0.001f;
				}
			}
		}
		
		return range_scale;
	}

    /// <summary>
    /// Tests one position against the frame's attack shape, offset from APControl by fp1 forward
    /// and fp2 right. Type 10 is a sector of radius fp5 covering angles fp3 to fp3 + fp4; type 11
    /// is a rectangle of width fp3 and length fp5 ahead of its centre. Other types never hit.
    /// </summary>
    bool _CheckInRange( Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5 )
    {
        // PCircle = 10 // 半扇形(circle)
        // PRect = 11	// 长方形(rect)

        if( _pCharAnimetion.IsAttackSkill() )
        {
			// Skill attacks scale the sector radius or rectangle length, and the rectangle width,
			// by _ScaleHitRange.
			fp5 *= _ScaleHitRange();
			if (type == 11) fp3 *= _ScaleHitRange();
        }

        Transform ap = transformAP;
        // Hint marks are destroyed after atkHintTime seconds.
        if (_bAtkHint && HintAtkMark != null)
        {
            GameObject mark = GameObject.Instantiate(HintAtkMark) as GameObject;
            mark.transform.position = positionTarget;
            GameObject.Destroy(mark, atkHintTime);
        }

        if ( type == 10 )
        {
            float dy = fp1;
            float dx = fp2;
            float bbox_area = fp4;
            float distance = fp5;

            if( bbox_area == 0 || bbox_area == 360 )
            {
                bbox_area = 180;
            }

            bbox_area *= 0.5f;

            // Sector centre: APControl shifted along the body's forward and right.
            Vector3 sector_circleCenter = ap.position;
            sector_circleCenter += transform.forward * dy;
            sector_circleCenter += transform.right * dx;
            // The hint objects are placed on the sector and scaled by its radius.
            if (_bAtkHint)
            {
                GameObject atk = GameObject.FindGameObjectWithTag("AtkCircle");
                if (atk)
                {
                    atk.transform.position = sector_circleCenter;
                    atk.transform.localScale = _vAtkHintScale * distance;
                }

                GameObject atkMark = GameObject.FindGameObjectWithTag("AtkMarkPC");
                if (atkMark)
                {
                    atkMark.transform.position = sector_circleCenter + transform.forward * 0.15f;
                    atkMark.transform.forward = transform.forward;
                }

                GameObject atkMark2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
                if (atkMark2)
                {
                    atkMark2.transform.position = sector_circleCenter;
                    atkMark2.transform.forward = transform.forward;
                }
            }

            Vector3 circleCenter2target = positionTarget - sector_circleCenter;

            // Only positions strictly inside the radius are tested for angle.
            if( circleCenter2target.magnitude < fp5 )
            {
                Vector3 normalized_circleCenter2target = circleCenter2target.normalized;
                // Angle from forward in degrees, 0 to 180, from the dot product of unit vectors.
                float angleCircle2Forward = Mathf.Acos( Vector3.Dot( normalized_circleCenter2target, transform.forward ) ) * Mathf.Rad2Deg;
                Vector3 rightLeft = transform.right * -1;
                float angleCircleCenter2RightLeftDirection = Mathf.Acos( Vector3.Dot( normalized_circleCenter2target, rightLeft ) ) * Mathf.Rad2Deg;
                float angleCircle2Right = Mathf.Acos( Vector3.Dot( normalized_circleCenter2target, transform.right ) ) * Mathf.Rad2Deg;

                // Rounding can push the dot product past ±1, where Acos returns NaN; that case is
                // treated as 0°.
                if( float.IsNaN( angleCircle2Forward ) )
                {
                    angleCircle2Forward = 0;
                }

                // Targets nearer the left side are mapped to 360 minus the angle, so angles run
                // clockwise from forward through right (90) and back (180) to left (270).
                if( angleCircleCenter2RightLeftDirection < angleCircle2Right )
                {
                    angleCircle2Forward = 360 - angleCircle2Forward;
                }

                if( fp3 + fp4 <= 360 )
                {
                    // Plain window: fp3 60 and fp4 90 accept 60° to 150°.
                    if ( angleCircle2Forward >= fp3 && angleCircle2Forward <= fp3 + fp4 )
                    {
                        return true;
                    }
                }
                else
                {
                    // Window that wraps past 360: fp3 300 and fp4 120 accept 300° to 360° and 0°
                    // to 60°.
                    if ( angleCircle2Forward >= fp3 || angleCircle2Forward <= fp4 - ( 360 - fp3 ) )
                    {
                        return true;
                    }
                }
            }
        }
        else if ( type == 11 )
        {
            float dy = fp1;
            float dx = fp2;
            // fp3 is the full width and fp5 the length measured forward from the centre.
            float rect_width = fp3;
            float rect_height = fp5;

            // 默认矩形宽度0.3米，可以在攻击帧中重设宽度(rect_width)
            if( rect_width == 0 )
            {
                // Default width of 0.3 when the frame data leaves it zero.
                rect_width = 0.30f;
            }
         
            Vector3 sector_rect_center = ap.position;
            sector_rect_center += transform.forward * dy;
            sector_rect_center += transform.right * dx;
            if (_bAtkHint)
            {
                GameObject atk = GameObject.FindGameObjectWithTag("AtkRect");
                if (atk)
                {
                    // The rectangle hint is centred halfway along the length and scaled by width
                    // and length.
                    atk.transform.position = sector_rect_center + transform.forward * rect_height * 0.5f;
                    atk.transform.localScale = new Vector3(_vAtkHintScale.x * rect_width * 0.5f, _vAtkHintScale.y * rect_height * 0.5f, _vAtkHintScale.z * rect_height * 0.5f);
                    atk.transform.forward = transform.forward;
                }

                GameObject atkMark = GameObject.FindGameObjectWithTag("AtkMarkPC");
                if (atkMark)
                {
                    atkMark.transform.position = sector_rect_center + transform.forward * 0.15f;
                    atkMark.transform.forward = transform.forward;
                }

                GameObject atkMark2 = GameObject.FindGameObjectWithTag("AtkMarkPC2");
                if (atkMark2)
                {
                    atkMark2.transform.position = sector_rect_center;
                    atkMark2.transform.forward = transform.forward;
                }
            }
            
            Vector3 sector_rect_center2target = positionTarget - sector_rect_center;

            // Forward and sideways distances are the magnitudes of the projections onto the body's
            // forward and right.
            Vector3 dif_x = Vector3.Project(sector_rect_center2target, transform.forward);
            float dis_x = dif_x.magnitude;

            Vector3 dif_y = Vector3.Project(sector_rect_center2target, transform.right);
            float dis_y = dif_y.magnitude;

            Vector2 normalized_sqrtId = new Vector2(transform.forward.x, transform.forward.z);
            Vector2 sector_rect_center2target2 = new Vector2(sector_rect_center2target.x, sector_rect_center2target.z);
            // The flat dot product with forward is positive only for points ahead of the centre,
            // since the projection magnitudes alone cannot tell front from back.
            float sqrtIddotsector_rect_center2target = Vector2.Dot(normalized_sqrtId, sector_rect_center2target2);


            // Example: width 0.3 and length 1 accept a point 0.5 ahead and 0.1 to the side but not
            // one 0.2 to the side, since the half-width is 0.15.
            if ( dis_y < rect_width * 0.5f && dis_x < rect_height && sqrtIddotsector_rect_center2target > 0 )
            {
                return true;
            }
			

        }

        return false;
	}
	
	/// <summary>
	/// Decides whether a target can be caught: it must exist, have attributes and HP above zero,
	/// pass the resistance roll and be in a catchable animation state. The muso skill ignores the
	/// animation-state rule.
	/// </summary>
	bool _CheckCatchTargetState( GameObject target )
	{
		if( target == null )
		{
			return false;
		}

		CharacterAttribute enemy_attr = target.GetComponent< CharacterAttribute >();
		if( enemy_attr == null || enemy_attr.HP == 0 )
		{
			return false;
		}

        // A positive resist buff at index 5 blocks outright; resistance index 4 blocks with
        // probability value ÷ 1000, since Random.Range(0, 1000) yields 0 to 999. A value of 250
        // blocks 25% of catches.
        if( enemy_attr._iResistBuff[5] > 0 || enemy_attr._iResistanceI[4] > UnityEngine.Random.Range(0, 1000) )
        {
            CHurtInfo hurt_info = new CHurtInfo();
            hurt_info.defenceState = CHurtInfo.DefenceState.DefCatch;
            enemy_attr.gameObject.SendMessage("OnDefenceEffect", hurt_info.defenceState, SendMessageOptions.DontRequireReceiver);
            return false;
        }

        CharAnimation enemy_anim = target.GetComponent( typeof( CharAnimation ) ) as CharAnimation;
        if( enemy_anim == null || !enemy_anim.CanCatch() )
		{
            if (!_pCharAnimetion.IsMusoSkill())
            {
                return false;
            }
		}
		
        return true;
	}
	
    /// <summary>
    /// Applies one melee hit: computes damage, shield damage and hurt pose, plays the target's hit
    /// or block reaction, sends the hurt, damage and follow-up effects, and adds to the event
    /// totals. Returns false only for a missing target or a target without HP that is not the held
    /// catch target.
    /// </summary>
    bool _ExecuteHit( GameObject target, AnimationEvent evt, BscFrameData frame_data )
	{
        if( target == null )
        {
			return false;
        }

		CharacterAttribute source_attr = _pChar_attr;
        CharAnimation source_anim = GetComponent(typeof(CharAnimation)) as CharAnimation;
        CharacterAttribute target_attr = target.GetComponent< CharacterAttribute >();
        if( target_attr == null || ( target_attr.HP == 0 && target != _pCaughtTarget ) )
        {
			return false;
        }

        // IP5 is a damage percentage: 150 scales damage by 1.5.
        float scaler = frame_data.IP5 * 0.01f;

        CDamageInfo damage_info = FightingFormula.ComputerDamage( source_attr, target_attr, scaler, _pCharAnimetion.IsAttackSkill(), _pCharAnimetion.UsingSkillType() );
        damage_info.m_iDSValue = FightingFormula.ComputerShieldDamage( source_anim, source_attr, target_attr, frame_data.IP7 );
        damage_info.m_pSender = gameObject;
		
		int execDamage = damage_info.m_iValue;

        CHurtInfo hurt_info = FightingFormula.ComputerHurtPose( source_attr, target_attr, frame_data );
        hurt_info.m_AttackerPos = transformAP.position;
        // Hit-fly hurts use the root position as the attacker position, other hurts the APControl
        // point.
        if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
            hurt_info.m_AttackerPos = this.transform.position;
        // target将自己注册到这个事件中
        if (target_attr._bPlayHitSFX)
        {
            // Full hit reactions play for damage above 1, attacker skills or dodges, and player or
            // friend targets.
            if (execDamage > 1 || source_anim.IsUsingAttackSkill() || source_anim.IsDodge() || target_attr.IsPC || target_attr.IsFriend)
            {
                target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                // For weak hits that would only knock back or not move the target, IP4 of 0 or
                // more shows a block instead of a hit.
                if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
                {
                    if (frame_data.IP4 >= 0)
                    {
                        target.SendMessage("OnBlockWithEvent", SendMessageOptions.DontRequireReceiver);
                        _bBlocked = true;
                    }
                    else
                    {
                        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                        if ( execDamage > 1 )
                        {
                            target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                else
                {
                    target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                    if (execDamage > 1)
                    {
                        target.SendMessage( "OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver );
                    }
                }
            }
        }

        if( hurt_info.defenceState != CHurtInfo.DefenceState.NONE )
        {
            target.SendMessage("OnDefenceEffect", hurt_info.defenceState, SendMessageOptions.DontRequireReceiver);
        }

        // A non-skill knock-back against an invincible target sends OnIceBreak instead of the
        // hurt.
        if ( target_attr.Invincible > 0 && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK && ( source_anim == null || !source_anim.IsUsingAttackSkill() ) )
        {
            if( hurt_info.m_HurtState != CHurtInfo.HurtState.ICE )
            {
                target.SendMessage("OnIceBreak");
            }
        }
        else
        {
            target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
        }

        // 交于cc后
        target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
        // The hit reaction is sent before damage is applied.
        target.SendMessage("OnApplyDamage", damage_info, SendMessageOptions.DontRequireReceiver);

        // Only normal attacks trigger the attacker's additional-damage receivers.
        if( !_pCharAnimetion.IsAttackSkill() )
        {
            SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
        }
        // Damage-over-time, debuffs and shield gain follow every successful hit.
        _ExecuteDOTHit( target, evt, frame_data, source_attr, target_attr, 
            _pCharAnimetion.IsAttackSkill(), _pCharAnimetion.UsingSkillType() );
        _ExcuteDeBuffHit( target, evt, frame_data, source_attr, target_attr,
    _pCharAnimetion.IsAttackSkill(), _pCharAnimetion.UsingSkillType() );
        _ExcuteShieldHit( source_attr );
        _iTotalDamage += execDamage;

        if( target_attr._bPlayHitSound )
        {
            _bPlayHitSound = true;
        }

        return true;
    }

    /// <summary>
    /// Attaches damage over time to the target from the first matching DOT function of the
    /// attacking skill's list. Normal attacks apply only when the attacker carries a poison id, and
    /// scene objects are never affected.
    /// </summary>
    void _ExecuteDOTHit( GameObject target, AnimationEvent evt, BscFrameData frame_data, 
        CharacterAttribute source_attr, CharacterAttribute target_attr, bool isSkill, SkillType skillType )
    {
        if ( !isSkill && source_attr._iPoisonID == 0)
        {
            return;
        }
        SkillLvInfo.Function skill = null ;
		List<SkillLvInfo.Function> skillList = skillType == SkillType.Skill0 ? source_attr._pSkills : skillType == SkillType.Skill1 ? source_attr._pSkills1 : null;
		if (source_attr._iPoisonID != 0 && skillList == null)
		{
			// A poison-bearing normal attack searches both skill lists, copied so the stored
			// skill lists are not modified.
			skillList = new List<SkillLvInfo.Function>(source_attr._pSkills);
			skillList.AddRange(source_attr._pSkills1);
		}
		if (skillList == null || target_attr.IsSceneObj) return;
		
        for (int i = 0; i < skillList.Count; i++)
        {

            if (skillList[i].IsDOTSkill() )
            {
                // Without a poison id any DOT function qualifies; with one, only the function with
                // that id.
                if ( source_attr._iPoisonID == 0 || skillList[i].id == source_attr._iPoisonID)
                {
                    DOTController dot = target.GetComponent<DOTController>();
                    if (!dot)
                    { 
                        // The DOT component is added to the target on its first DOT hit.
                        dot = target.AddComponent<DOTController>();
                    }
                    dot.OnHurtWithDOT(m_pMainController, skillList[i], source_attr._iSkillID, source_attr, target_attr);
                    break;
                }
            }
        }
    }


	/// <summary>
	/// Skill hits apply the active skill list's debuffs when the list holds any debuff function;
	/// the whole list is passed to the target's BuffController, added if missing.
	/// </summary>
	void _ExcuteDeBuffHit( GameObject target, AnimationEvent evt, BscFrameData frame_data, 
        CharacterAttribute source_attr, CharacterAttribute target_attr, bool isSkill, SkillType skillType )
    {
        if (!isSkill)
        {
            return;
        }
        SkillLvInfo.Function skill = null;
		List<SkillLvInfo.Function> skillList = skillType == SkillType.Skill0 ? source_attr._pSkills : skillType == SkillType.Skill1 ? source_attr._pSkills1 : null;
		if (skillList == null || target_attr.IsSceneObj) return;
		
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].IsDeBuffSkill())
            {
                BuffController buff = target.GetComponent<BuffController>();
                if (!buff)
                {
                    buff = target.AddComponent<BuffController>();
                }
                buff.OnSkillBuff(skillList, this.gameObject, true);
                break;
            }
        }
    }

    /// <summary>
    /// Gives the attacker a chance to regain shield on each hit, unless it has no shield chance, no
    /// shield capacity or a broken shield.
    /// </summary>
    void _ExcuteShieldHit(CharacterAttribute source_attr)
    {
        if ( source_attr._fHitShieldValue[0] <= 0 ) return;
        if (source_attr.MaxDS == 0) return;
        if (source_attr._bIsBreakDS) return;
        // Chance _fHitShieldValue[0], amount _fHitShieldRate × MaxDS: 0.3, 0.1 and 200 give a 30%
        // chance of +20, truncated by the int cast.
        float shield = UnityEngine.Random.Range(0f, 1f) < source_attr._fHitShieldValue[0] ? source_attr._fHitShieldRate * source_attr.MaxDS : 0;
        source_attr.DS += (int)shield;
    }

    /// <summary>
    /// Applies a catch hit: computes damage and hurt pose like _ExecuteHit, then attaches the
    /// target's root under T_GP so it follows the attacker before the hurt and damage are sent.
    /// </summary>
    bool _ExecuteCatchHit( GameObject target, AnimationEvent evt, BscFrameData frame_data ) 
	{
		CharacterAttribute source_attr = _pChar_attr;
        CharAnimation source_anim = GetComponent(typeof(CharAnimation)) as CharAnimation;
        CharacterAttribute target_attr = target.GetComponent< CharacterAttribute >();

        float scaler = frame_data.IP5 * 0.01f;

        CDamageInfo damage_info = FightingFormula.ComputerDamage( source_attr, target_attr, scaler, _pCharAnimetion.IsAttackSkill(), _pCharAnimetion.UsingSkillType() );
        damage_info.m_iDSValue = FightingFormula.ComputerShieldDamage(source_anim, source_attr, target_attr, frame_data.IP7);
        damage_info.m_pSender = gameObject;

		int execDamage = damage_info.m_iValue;

        CHurtInfo hurt_info = FightingFormula.ComputerHurtPose( source_attr, target_attr, frame_data );
        // The hurt records whether the catch came from a skill, and its animation speed follows
        // the attacker's basic animation speed.
        hurt_info.m_bMuso = _pCharAnimetion.IsAttackSkill();
        hurt_info.m_AttackerPos = gameObject.transform.position;
        hurt_info.m_fAnimeSpeed *= source_anim.GetBscAnimationSpeed();

		if( target_attr._bPlayHitSFX )
		{
            target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
            if (execDamage > 1)
            {
                target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
            }
		}

		// The target's root takes the target's world pose and the target is zeroed inside it, so
		// the root carries the target exactly.
		Transform new_parent = target.transform.root;

        new_parent.position = target.transform.position;
        new_parent.eulerAngles = target.transform.eulerAngles;

        target.transform.localPosition = target.transform.localEulerAngles = Vector3.zero;

		// The root is then fixed at T_GP's origin with a 90° tilt about x.
		new_parent.parent = transformTGP;
		new_parent.localPosition = Vector3.zero;
		new_parent.localEulerAngles = new Vector3( 90, 0, 0 );
		
		// Hurt and damage are sent only after the reparenting.
		target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyDamage", damage_info, SendMessageOptions.DontRequireReceiver);

        if( !_pCharAnimetion.IsAttackSkill() )
        {
            SendMessage("OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver);
        }

		_iTotalDamage += execDamage;

		if( target_attr._bPlayHitSound )
		{
			_bPlayHitSound = true;
		}
		
		return true;
    }
	
    /// <summary>
    /// Heals a living target by the formula amount, with IP5 as the full-HP rate, and plays its hit
    /// reaction.
    /// </summary>
    bool _ExecuteCure( GameObject target, AnimationEvent evt, BscFrameData frame_data )
    {
        if( target == null )
        {
			return false;
        }
		
		CharacterAttribute source_attr = _pChar_attr;
        CharacterAttribute target_attr = target.GetComponent< CharacterAttribute >();
        if( target_attr == null || target_attr.HP == 0 )
        {
			return false;
        }
		
		int full_hp_rate = frame_data.IP5;
		int hp = FightingFormula.ComputerCurePoint( source_attr, target_attr, _pCharAnimetion.IsAttackSkill(), full_hp_rate, _pCharAnimetion.UsingSkillType() );

        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyCure", hp, SendMessageOptions.DontRequireReceiver);
		
		return true;
    }
	
    /// <summary>
    /// Gives SP to a living target: a negative IP5 is a fixed amount (-30 gives 30), otherwise the
    /// formula computes it.
    /// </summary>
    bool _ExecuteAddSP( GameObject target, AnimationEvent evt, BscFrameData frame_data )
    {
        if( target == null )
        {
			return false;
        }
		
		CharacterAttribute source_attr = _pChar_attr;
        CharacterAttribute target_attr = target.GetComponent< CharacterAttribute >();
        if( target_attr == null || target_attr.HP == 0 )
        {
			return false;
        }
		
        int sp = frame_data.IP5 < 0 ? -frame_data.IP5
            : FightingFormula.ComputerAddSPPoint(source_attr, target_attr, _pCharAnimetion.IsAttackSkill(), frame_data.IP5, _pCharAnimetion.UsingSkillType());

        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnApplyAddSP", sp, SendMessageOptions.DontRequireReceiver);
		
		return true;
    }
	
    /// <summary>
    /// Applies a projectile hit, like _ExecuteHit but with a projectile reaction and no block. A
    /// non-skill knock-back against an invincible target, or by a non-heavy attacker against a
    /// heavy one, sends OnIceBreak instead of the hurt.
    /// </summary>
    bool _ExecuteFlyItemHit( GameObject target, AnimationEvent evt, BscFrameData frame_data )
    {
        if( target == null )
        {
			return false;
        }
		
		CharacterAttribute source_attr = _pChar_attr;
        CharAnimation source_anim = GetComponent(typeof(CharAnimation)) as CharAnimation;
        CharacterAttribute target_attr = target.GetComponent< CharacterAttribute >();
        if( target_attr == null || target_attr.HP == 0 )
        {
			return false;
        }
				
        float scaler = frame_data.IP5 * 0.01f;

        CDamageInfo damage_info = FightingFormula.ComputerDamage( source_attr, target_attr, scaler, _pCharAnimetion.IsAttackSkill(), _pCharAnimetion.UsingSkillType() );
        damage_info.m_iDSValue = FightingFormula.ComputerShieldDamage(source_anim, source_attr, target_attr, frame_data.IP7);
        damage_info.m_pSender = gameObject;

		int execDamage = damage_info.m_iValue;

        CHurtInfo hurt_info = FightingFormula.ComputerHurtPose( source_attr, target_attr, frame_data );
        hurt_info.m_AttackerPos = transformAP.position;
        if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
            hurt_info.m_AttackerPos = this.transform.position;

        if ( target_attr._bPlayHitSFX )
        {
            target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
        }

        if (((target_attr.Invincible > 0 && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK ) || ( !source_attr.IsHeavy && target_attr.IsHeavy && hurt_info.m_HurtState == CHurtInfo.HurtState.HITBACK ))
			&& (source_anim == null || !source_anim.IsUsingAttackSkill() ) )
		{
            if( hurt_info.m_HurtState != CHurtInfo.HurtState.ICE )
            {
                target.SendMessage( "OnIceBreak" );
            }
		}
		else
		{
			target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
		}
        // 交于cc后
        target.SendMessage( "OnHitReact", 0, SendMessageOptions.DontRequireReceiver );
		// Damage is applied after the hit reaction, matching the melee order.
		target.SendMessage( "OnApplyDamage", damage_info, SendMessageOptions.DontRequireReceiver );

        if( !_pCharAnimetion.IsAttackSkill() )
        {
            SendMessage( "OnAttackAdditionDmg", target, SendMessageOptions.DontRequireReceiver );
        }

		_iTotalDamage += execDamage;
		
		if( target_attr._bPlayHitSound )
		{
			_bPlayHitSound = true;
		}
		
        return true;
    }

    GameObject _FindTrailDummy( Transform transform, string tag )
    {
        // Searches this object's hierarchy, including itself, and returns the first match for the
        // tag.
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
        foreach (var child in childs)
        {
            if (child.tag == tag)
            {
                return child.gameObject;
            }
        }
        return null;
    }
    void _ShowDragSkill() { }
    void _ShowDragAtk() { }
    void HideDragAll() { }
    /// <summary>
    /// Turns the attack trail (id 0) or skill trail (id 1) on or off, finding and caching the
    /// tagged trail object on first use; other ids and objects not found change nothing.
    /// </summary>
    void _SwitchTrail( int id, bool enable )
    {
        GameObject obj = null;

        if ( id == 0 )
        {
            if ( _dragAtk_trail == null ) _dragAtk_trail = _FindTrailDummy(transform, "trail_atk");
            
            obj = _dragAtk_trail;
        }
        else if ( id == 1 )
        {
            if ( !_dragSkill_trail ) _dragSkill_trail = _FindTrailDummy( transform, "trail_skill" );

            obj = _dragSkill_trail;
        }

        // Both the TrailRenderer and an optional XMotionTrail follow the requested state.
        if( obj )
        {
            TrailRenderer drag_renderer = obj.GetComponent<TrailRenderer>();
            drag_renderer.enabled = enable;

            XMotionTrail motionTrail = obj.GetComponent<XMotionTrail>();
            if (motionTrail)
            {
                motionTrail.m_turnOn = enable;
            }
        }
    }
}

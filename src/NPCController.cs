/*
 * Drives a fighter that is not under direct input in a Unity scene. Each frame, Update either
 * applies knock-back while a hit animation runs, plays back the opponent's stored position and
 * facing from FightingRecordController, or moves the body along _vMoveDirection. Animation events
 * (OnAttack, OnCureEvent, OnAddSPEvent, OnAttackByFlyItem, OnSummonEvent) deserialize a
 * BscFrameData from the event string and pass its IP/FP fields to _AttackRange or the
 * single-target pickers. Those test each tagged object with _CheckInRange around the APControl
 * child and hand hits to the _Execute helpers, which use FightingFormula and deliver results by
 * SendMessage. Flags such as _bDead, _bFace, _bCharge, _bEmo and _pCaughtTarget are flipped by
 * messages like OnDead, Charge and AttackEnd, and both the movement path and the combat path read
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.FightingRecord;

/// <summary>
/// GetMoveSpeed and the hurt and shield callbacks are explicit interface members, so callers can
/// reach them only through an ICharController reference.
/// </summary>
internal class NPCController : MonoBehaviour, ICharController
{
    /// <summary>
    /// Found once in Start with FindObjectOfType. Update compares its MainPVPOpponent and MainPC
    /// names with this object's name to decide whose frames are replayed or recorded, so those
    /// branches need it present.
    /// </summary>
    private TELRIRELMainController m_pMainController;

    /// <summary>
    /// Fetched as the CharAnimation component in Start. Its hit-animation state decides each frame
    /// whether UpdateHit runs instead of movement.
    /// </summary>
    ICharAnimation _pCharAnimetion;
    /// <summary>
    /// Dodge cooldown in seconds. DoDodge copies this into _fDodgeTimer and refuses further dodges
    /// until Update has counted the timer down to zero or below.
    /// </summary>
    const float _fDodgeCDTime = 1;

    /// <summary>
    /// Start overwrites this with the object's own CharacterAttribute, so any earlier assignment is
    /// replaced. The combat, shield and movement checks read it throughout.
    /// </summary>
    public CharacterAttribute charAttr;
    /// <summary>
    /// UpdateHit uses it to reject knock-back steps that would land on an obstacle. OnDestroy
    /// clears it.
    /// </summary>
    public PathFinder _pPathFinder;
    /// <summary>
    /// When true outside replay, Update returns before UpdateMove or UpdateEmo, so it also skips
    /// that frame's recording step.
    /// </summary>
    public bool IsPCCharge = false;

    //  角色移动
    private bool _bMove = true;
    /// <summary>
    /// _bFace lets movement rotate the body toward _vMoveDirection. When _bFace is false and
    /// _bCharge is true, UpdateMove instead swivels the body around APControl. FreezFace,
    /// UnFreezFace and Charge always set the two flags together.
    /// </summary>
    private bool _bFace = true;
    /// <summary>
    /// Set by Init. It chooses the target tags in the attack, support and projectile handlers, and
    /// it turns on _fDamageRate scaling of outgoing damage.
    /// </summary>
    private bool _bPC = false;

    //  角色移动数据
    private float _fAtkBuff = 1f;
    /// <summary>
    /// Each buff starts at 1 and is multiplied by its Update…Buff call. For example, two calls with
    /// 1.2 give 1.44, and a call with 1/1.2 takes one of them back off. Reset returns these three
    /// to 1.
    /// </summary>
    private float _fIntBuff = 1f;
    private float _fDefBuff = 1f;
    /// <summary>
    /// Multiplier on outgoing damage, applied only when _bPC is set or the attacker is IsEnemyPC.
    /// Init sets it.
    /// </summary>
    private float _fDamageRate = 1f;
    private bool _bDead = false;
    /// <summary>
    /// Base speed. DoMove multiplies it by _fMoveSpeedBuff and charAttr._fMoveSpeedI to get
    /// _fMoveSpeed.
    /// </summary>
    private float _fMaxSpeed = 3.0f;
    /// <summary>
    /// Current speed in units per second, read by UpdateMove. It is zeroed by DoStopMove, by
    /// UpdateHit on every hit frame, and by Update while the character is dead.
    /// </summary>
    private float _fMoveSpeed = 0.0f;
    private float _fMoveSpeedBuff = 1f;
    /// <summary>
    /// Speed of the backward drift in UpdateEmo. It does not depend on _fMoveSpeed or its buffs.
    /// </summary>
    private float _fEmoSpeed = 0.15f;
    /// <summary>
    /// Scales the width and length of the IP1 type 11 box in _CheckInRange.
    /// </summary>
    private float _fBodySize = 1.0f;
    /// <summary>
    /// Shared heading. UpdateMove walks along it, UpdateEmo backs away from it, and the hurt
    /// handler points it at the attacker.
    /// </summary>
    private Vector3 _vMoveDirection = Vector3.zero;
    private bool _bCharge = false;
    /// <summary>
    /// Time multiplier set by the SlowAnimation message. It scales walking, the emotive drift,
    /// knock-back motion and the hit timer's countdown, so 0.5 halves them all and the knock-back
    /// therefore lasts twice as long.
    /// </summary>
    private float _fSlowAnimation = 1.0f;
    /// <summary>
    /// Remaining dodge cooldown. Only positive values block DoDodge.
    /// </summary>
    private float _fDodgeTimer = 0.0f;
    /// <summary>
    /// Cache for the descendant named APControl, filled on first use by transformAP.
    /// </summary>
    private Transform pAPControl;
	
	/// <summary>
	/// Cache for the descendant named T_GP. Caught targets are parented here, and anything parented
	/// here counts as in range.
	/// </summary>
	Transform pTGP;

    //  硬直
    private float _fHitMaxTime = 0.3f;
    /// <summary>
    /// Seconds of knock-back left. UpdateHit moves the body only while this is positive, but keeps
    /// subtracting after it goes below zero.
    /// </summary>
    private float _fHitTime = 0.0f;
    /// <summary>
    /// Flattened unit vector from this body toward the attacker. Knock-back moves along its
    /// negative while the body keeps facing along it.
    /// </summary>
    private Vector3 _vHitBackFace = Vector3.zero;
    /// <summary>
    /// Chosen so that the whole knock-back distance is covered within the hit time.
    /// </summary>
    private float _fHitBackSpeed = 0.0f;

    //  情緒
    private bool _bEmo = false;

    /// <summary>
    /// Target grabbed by the last catch. It is held until AttackEnd, and _ExecuteHit still accepts
    /// it at zero HP.
    /// </summary>
    private GameObject _pCaughtTarget;
    /// <summary>
    /// Per-event flags, reset at the start of OnAttack. The first is set when a struck target has
    /// _bPlayHitSound. The second is set when _ExecuteHit sends a block, which switches the event's
    /// hit sound to "def02".
    /// </summary>
    private bool _bPlayHitSound;
    private bool _bBlocked;

    #region implemented abstract members of ICharController
    float ICharController.GetMoveSpeed()
    {
        return MoveSpeed;
    }

    /// <summary>
    /// Sets up knock-back for an incoming hurt, choosing by the current hit-animation state. Dead
    /// characters, null info and NONE hurts change nothing. Every other call ends by clearing the
    /// emotive state.
    /// </summary>
    void ICharController.OnHurtAnimeWithEvent(CHurtInfo hurt_info)
    {
        if (_bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE)
            return;

        CharAnimation.HitAnimeState state = _pCharAnimetion.GetHitAnimeState();
        // Ordinary knock-back, which scene objects, DAZE and ICE never get. Speed is distance over
        // 0.3 s, so an m_fDistance of 1.5 gives 5 units/s for 0.3 s.
        if (state == CharAnimation.HitAnimeState.HIT_BACK && !charAttr.IsSceneObj &&
            hurt_info.m_HurtState != CHurtInfo.HurtState.DAZE &&
            hurt_info.m_HurtState != CHurtInfo.HurtState.ICE)
        {
            _fHitTime = _fHitMaxTime;
            _fHitBackSpeed = hurt_info.m_fDistance / _fHitMaxTime;
            // Flattened vector toward the attacker. If the attacker stands on the same ground
            // point, normalizing yields zero, and neither movement nor turning happens.
            _vHitBackFace = (hurt_info.m_AttackerPos - transformAP.position);
            _vHitBackFace.y = 0;
            _vHitBackFace = _vHitBackFace.normalized;
            _vMoveDirection = _vHitBackFace;
        }
        else if (hurt_info.m_HurtState == CHurtInfo.HurtState.ICE)
        {
            // ICE freezes the body in place by clearing all knock-back state.
            _fHitTime = 0;
            _fHitBackSpeed = 0.0f;
            _vHitBackFace = Vector3.zero;
            _vMoveDirection = Vector3.zero;
        }
        else if ((int)state >= 4 && (int)state <= 8)
        {
            // States numbered 4 to 8 react only to AIRCOMBO (stop) and HITFLY (slide). Any other
            // hurt state leaves the current knock-back running.
            if (hurt_info.m_HurtState == CHurtInfo.HurtState.AIRCOMBO)
            {
                _fHitTime = 0;
                _fHitBackSpeed = 0.0f;
                _vHitBackFace = Vector3.zero;
                _vMoveDirection = Vector3.zero;
            }
            else if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
            {
                // HITFLY stretches the slide to 3.5 × 0.3 = 1.05 s, so an m_fDistance of 2.1 gives
                // 2 units/s.
                _fHitTime = _fHitMaxTime * 3.5f;
                _fHitBackSpeed = hurt_info.m_fDistance / _fHitTime;
                _vHitBackFace = (hurt_info.m_AttackerPos - transformAP.position);
                _vHitBackFace.y = 0;
                _vHitBackFace = _vHitBackFace.normalized;
                _vMoveDirection = _vHitBackFace;
            }
        }
        else if ((int)state >= 9 && (int)state < 15)
        {
            // States numbered 9 to 14 cancel any knock-back.
            _fHitTime = 0;
            _fHitBackSpeed = 0.0f;
            _vHitBackFace = Vector3.zero;
            _vMoveDirection = Vector3.zero;
        }

        // Any accepted hurt ends the emotive back-off, so Update falls back to UpdateMove.
        UnFreeEmo();
    }

    /// <summary>
    /// Breaks the shield only once. Later calls do nothing until OnResumeShieldAnime clears
    /// _bIsBreakDS. Resistance drops to 0 and the break timer restarts from _fDSBreakMaxTime.
    /// </summary>
    void ICharController.OnBreakShieldAnime()
    {
        if (charAttr._bIsBreakDS)
            return;

        charAttr._bIsBreakDS = true;

        charAttr._iShieldResistance = 0;
        charAttr._fDSBreakTimer = charAttr._fDSBreakMaxTime;   

    }

    /// <summary>
    /// Refills DS to MaxDS and reloads resistance from GameSettings. It has no guard, so it runs in
    /// full on every call.
    /// </summary>
    void ICharController.OnResumeShieldAnime()
    {
        charAttr.DS = charAttr.MaxDS;

        charAttr._iShieldResistance = GameSettings.Instance.DefenseShield("Resistance");
        charAttr._bIsBreakDS = false;
    }

    #endregion
    /// <summary>
    /// On first use, searches this object and its active descendants for the first one named
    /// APControl and caches it. If none exists it returns null and searches again on the next call.
    /// Range tests and knock-back all measure from this point.
    /// </summary>
    private Transform transformAP
    {
        get
        {
            if( pAPControl == null )
            {
                Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach( Transform transform in transforms )
                {
                    if( transform.name == "APControl" )
                    {
                        pAPControl = transform;
                        break;
                    }
                }
            }
            return pAPControl;
        }
    }
	
	/// <summary>
	/// Same lazy lookup for T_GP. Every attack test treats a target whose parent is this transform
	/// as in range.
	/// </summary>
	private Transform transformTGP
    {
        get
        {
            if( pTGP == null )
            {
                Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach( Transform transform in transforms )
                {
                    if( transform.name == "T_GP" )
                    {
                        pTGP = transform;
                        break;
                    }
                }
            }
            return pTGP;
        }
    }

    public bool IsPC
    {
        get { return _bPC; }
    }

    public float HitTime
    {
        get { return _fHitTime; }
        set { _fHitTime = value; }
    }

    public float MoveSpeed
    {
        get { return _fMoveSpeed; }
    }

    public Vector3 MoveDirection
    {
        get { return _vMoveDirection; }
        // Writes are ignored while facing is frozen or for scene objects. SetMoveDirection below
        // skips the facing test and also works while charAttr is still null.
        set { if( _bFace && !charAttr.IsSceneObj ) { _vMoveDirection = value; } }
    }
    public void SetMoveDirection(Vector3 dir)
    {
        if (charAttr == null || !charAttr.IsSceneObj)
            _vMoveDirection = dir;
    }

    public bool Dead
    {
        get { return _bDead; }
    }

    /// <summary>
    /// True only when movement is not frozen and no hit animation is playing. CanMove reports the
    /// raw flag alone.
    /// </summary>
    public bool Move
    {
        get { return _bMove && (_pCharAnimetion.GetHitAnimeState() == CharAnimation.HitAnimeState.NONE); }
    }

    public bool Face
    {
        get { return _bFace; }
    }

    public bool CanMove()
    {
        return _bMove;
    }

    public float GetMaxSpeed()
    {
        return _fMaxSpeed;
    }

    public void SetMoveSpeed(float speed)
    {
        _fMoveSpeed = speed;
    }
    public void SetMaxSpeed(float speed)
    {
        _fMaxSpeed = speed;
    }

    /// <summary>
    /// Stacks by multiplication, so 0.5 followed by 2 returns to the starting factor. DoMove picks
    /// up the new value the next time it is called.
    /// </summary>
    public void UpdateMoveSpeedBuff(float move_speed)
    {
        _fMoveSpeedBuff *= move_speed;
    }

    public void UpdateAtkBuff(float atk_rate)
    {
        _fAtkBuff *= atk_rate;
    }

    public void UpdateIntBuff(float int_rate)
    {
        _fIntBuff *= int_rate;
    }

    public void UpdateDefBuff(float def_rate)
    {
        _fDefBuff *= def_rate;
    }

    /// <summary>
    /// Forwards the trigger value to charAttr.Invincible. It does nothing if charAttr is not yet
    /// assigned.
    /// </summary>
    public void UpdateInvincible(int iTrigger)
    {
        if (charAttr != null)
            charAttr.Invincible = iTrigger;
    }

    /// <summary>
    /// 使用乘算来叠加
    /// </summary>
    public float AtkBuff
    {
        get { return _fAtkBuff; }
    }

    /// <summary>
    /// 使用乘算来叠加
    /// </summary>
    public float IntBuff
    {
        get { return _fIntBuff; }
    }

    /// <summary>
    /// 使用乘算来叠加
    /// </summary>
    public float DefBuff
    {
        get { return _fDefBuff; }
    }

    /// <summary>
    /// Drops the path finder reference and hands this component to MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        _pPathFinder = null;
        MRelease.ClearAllObjectPoint(this);
    }


    /// <summary>
    /// Collects the main controller and the sibling components, then points _vMoveDirection along
    /// the object's current forward, so a character that has not been steered walks the way it
    /// already faces.
    /// </summary>
    void Start()
    {
        m_pMainController = FindObjectOfType(typeof(TELRIRELMainController)) as TELRIRELMainController;
        _pCharAnimetion = GetComponent<CharAnimation>();
        charAttr = GetComponent<CharacterAttribute>();

        _vMoveDirection = transform.TransformDirection(new Vector3(0, 0, 1));
    }

    /// <summary>
    /// Restores the state flags, the attack, int and def buffs, and the damage rate to their
    /// defaults. _fMoveSpeedBuff, the speeds and the timers keep their values.
    /// </summary>
    void Reset()
    {
        _bDead = false;
        _bFace = true;
        _bMove = true;
        _bCharge = false;
        _fAtkBuff = 1;
        _fIntBuff = 1;
        _fDefBuff = 1;
        _fDamageRate = 1.0f;
        _bEmo = false;
    }

    /// <summary>
    /// Places the object at height 0.1, the same height the charge swivel in UpdateMove holds, and
    /// stores the per-character tuning.
    /// </summary>
    public void Init( bool is_pc, float max_move_speed, float emo_speed, float body_size, float damage_rate )
    {
        gameObject.transform.position = new Vector3( gameObject.transform.position.x, 0.1f, gameObject.transform.position.z );

        _bPC = is_pc;
        _fMaxSpeed = max_move_speed;
        _fEmoSpeed = emo_speed;
        _fBodySize = body_size;
        _fDamageRate = damage_rate;
    }

    /// <summary>
    /// Per-frame order: advance the opponent replay, apply a stored frame, tick the dead and dodge
    /// state, then run knock-back, replay smoothing or normal movement, and finally record a
    /// keyframe. The early returns for remote characters and IsPCCharge also skip the recording
    /// step.
    /// </summary>
    void Update()
    {

        // Called on every Update of every instance, whatever the record or play state.
        FightingRecordController.Instance.ReplayOpponent();

        bool fixedPosition = false;
        if (   FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng)
        {
            // Replay key is the frames since playback began plus frameOffset, or frameBuffIndex
            // directly in two-time mode. For example, start frame 1000, current frame 1030 and
            // offset 5 give key 35.
            int playframeDelay = Time.frameCount - FightingRecordController.Instance.playStartFrame;
            if (FightingRecordController.Instance.isTwoTimeMode)
            {
                playframeDelay = FightingRecordController.Instance.frameBuffIndex;
            }
            else
            {
                playframeDelay += FightingRecordController.Instance.frameOffset;
            }
               

            // Only the object whose name matches MainPVPOpponent is driven from stored frames, and
            // only frames that have data are applied through SyncReplayData.
            if (gameObject.activeSelf
               && (m_pMainController.MainPVPOpponent).name == gameObject.name)
            {
                fixedPosition = false;

                if( FightingRecordController.Instance.isTwoTimeMode )
                {
                    // In two-time mode, a null buffer entry means this frame has nothing stored.
                    if (FightingRecordController.Instance.buffOPPData[playframeDelay] != null)
                    {
                        FightingRecordController.Instance.SyncReplayData(false, FightingRecordController.Instance.buffOPPData[playframeDelay],gameObject);
                        fixedPosition = true;
                    }

                }
                else
                {
                    // Otherwise frames come from the round's dictionary keyed by frame index, and
                    // missing keys are skipped.
                    if (FightingRecordController.Instance.currentPlayRound.opponentRecordData.ContainsKey(playframeDelay))
                    {
                        FightingRecordController.Instance.SyncReplayData(false, FightingRecordController.Instance.currentPlayRound.opponentRecordData[playframeDelay],gameObject);

                        fixedPosition = true;
                    }
                }
            }
        }
        // A dead character keeps zero speed every frame, even if SetMoveSpeed changed it.
        if (_bDead) _fMoveSpeed = 0;
        if (_fDodgeTimer > 0)
            _fDodgeTimer -= Time.deltaTime;

        // A running hit animation takes over movement entirely, including during replay.
        if(_pCharAnimetion.GetHitAnimeState() != CharAnimation.HitAnimeState.NONE )
        {
            UpdateHit();
        }
        else
        {
            // Remote multiplayer characters get no local movement. Returning here also skips this
            // frame's recording.
            if (TELRIRELMainController.multiplayer && charAttr && charAttr.isRemote) return;

            if ( FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng )
            {
                fixedPosition = false;

                // Fraction of the sync interval that has passed since the last opponent sample.
                // For example, 0.05 s after a sync with a 0.1 s delay gives 0.5, halfway between
                // the start and end points.
                float DataRate = (Time.realtimeSinceStartup - FightingRecordController.Instance.oppLastSyncTime) / FightingRecordController.Instance.oppSyncDelay;
                CharAnimation ca = GetComponent<CharAnimation>();
                // While an action that freezes movement plays outside emotive state, or the body
                // is in ragdoll, the animation owns the motion. oppArtMove is set so the sync
                // points are re-based afterwards.
                if (ca.IsDoAction() && !CanMove() && !ca.EmoState || ca.IsRagdoll)
                {

                    FightingRecordController.Instance.oppArtMove = true;

                }
                else
                {

                    // The assignment inside the condition clears oppArtMove, and the negated false
                    // is true. This branch therefore runs once after animation-driven motion and
                    // resets both sync points to the current position.
                    if (FightingRecordController.Instance.oppArtMove && !(FightingRecordController.Instance.oppArtMove = false))
                    {
                        FightingRecordController.Instance.oppSyncEndPosition = FightingRecordController.Instance.oppSyncStartPosition = transform.position;
                    }
                    else if (DataRate < 2 && ca.EmoState)
                    {
                        // In emotive state with fresh data (under two intervals), the position
                        // follows the line through the sync points without clamping. A DataRate of
                        // 1.5 places it half a segment past the end point.
                        transform.position = FightingRecordController.Instance.oppSyncStartPosition + (FightingRecordController.Instance.oppSyncEndPosition - FightingRecordController.Instance.oppSyncStartPosition) * DataRate;
                    }
                    else if (transform.position != FightingRecordController.Instance.oppSyncEndPosition)
                    {
                        // Otherwise the body steps toward the end point at oppSyncMoveSpeed per
                        // second, or 1 when that is 0.1 or less, and never overshoots. At 2 units
                        // away, speed 4 and 0.016 s it moves 0.064.
                        Vector3 distance = (FightingRecordController.Instance.oppSyncEndPosition - transform.position);
                        float speed = (FightingRecordController.Instance.oppSyncMoveSpeed > 0.1f ? FightingRecordController.Instance.oppSyncMoveSpeed : 1f) * Time.deltaTime;
                        transform.position += distance.normalized * Mathf.Min(distance.magnitude, speed);
                    }

                }

                // Facing is not replayed while a catch is in progress on either side.
                if (!ca.IsUsingCatchSkill() && !ca.IsCaught())
                {

                    // Vector3.Lerp clamps DataRate to 0..1, so the facing reaches the end value
                    // after one interval. Slow or stopped opponents take the end facing directly.
                    Vector3 strGoal = (FightingRecordController.Instance.oppSyncMoveSpeed > 0.1f)
                        ? Vector3.Lerp(
                            FightingRecordController.Instance.oppSyncStartForward,
                            FightingRecordController.Instance.oppSyncEndForward,
                            DataRate)
                        : FightingRecordController.Instance.oppSyncEndForward;

                    Vector3 posAPControl = ca.APControl.position;

                    // A zero blend falls back to the end forward. When the animation drives
                    // motion, the root is then shifted back by APControl's displacement, so the
                    // rotation turns around APControl instead of the root.
                    transform.forward = (strGoal != Vector3.zero) ? strGoal : FightingRecordController.Instance.oppSyncEndForward;
                    if (FightingRecordController.Instance.oppArtMove)
                        transform.position -= ca.APControl.position - posAPControl;
                }
            }
            else
            {

                if (IsPCCharge) return;

                // Emotive state backs the body away through UpdateEmo. Otherwise UpdateMove
                // applies ordinary walking.
                if (_bEmo)
                    UpdateEmo();
                else
                    UpdateMove();

            }

        }

        //********************************Record分析用のコード********************************************
        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {

            

            // Samples every recordRate-th frame counted from recordStartFrame. With a rate of 3,
            // frames 0, 3, 6 and so on after the start are stored.
            int recordDelta = Time.frameCount - FightingRecordController.Instance.recordStartFrame;
            bool canRecordData = recordDelta % FightingRecordController.Instance.recordRate == 0;


            // The opponent is recorded as side false. During auto fighting the main player
            // character is recorded as side true. Both store APControl position, facing, speed,
            // HP, SP, DS and the fight timer.
            if (gameObject.activeSelf
                && (m_pMainController.MainPVPOpponent).name == gameObject.name
                && canRecordData)
            {
                CharAnimation ca = GetComponent<CharAnimation>();

                FightingRecordController
                    .Instance
                    .RecordKeyframeData(false,
                                        Time.frameCount,
                                        ca.APControl.position,
                                        transform.forward,
                                        _fMoveSpeed,
                                        charAttr.HP,
                                        charAttr.SP,
                                        charAttr.DS,
                                        TELRIRELFightingState.Instance.Timer);
            }
            else
            if (m_pMainController.autoFighting
                && gameObject.activeSelf
                && (m_pMainController.MainPC).name == gameObject.name && canRecordData)
            {

                CharAnimation ca = GetComponent<CharAnimation>();

                FightingRecordController
                    .Instance
                    .RecordKeyframeData(true,
                                        Time.frameCount,
                                        ca.APControl.position,
                                        transform.forward,
                                        _fMoveSpeed,
                                        charAttr.HP,
                                        charAttr.SP,
                                        charAttr.DS,
                                        TELRIRELFightingState.Instance.Timer);

            }
        }
        //********************************分析用のコード END********************************************
    }


    /// <summary>
    /// Walks along _vMoveDirection at _fMoveSpeed, scaled by frame time and _fSlowAnimation, on the
    /// ground plane. It does nothing while the Animation component is disabled. For example, speed
    /// 3, dt 0.02 and slow 0.5 move 0.03 units.
    /// </summary>
    void UpdateMove()
    {
        if (!GetComponent<Animation>().enabled)
            return;
        if (_bMove)
        {
            Vector3 v3MoveValue = _vMoveDirection * _fMoveSpeed;
            v3MoveValue *= Time.deltaTime * _fSlowAnimation;
            v3MoveValue.y = 0;
            transform.position += v3MoveValue;
        }

        if (_bFace)
        {
            // Zero directions are skipped because LookRotation has nothing to look along.
            if (_vMoveDirection != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(_vMoveDirection);
        }
        else
        {
            // Charge turn: rotate APControl to the goal, place the root behind it at the old
            // root-to-APControl distance and at height 0.1, restore APControl's rotation, then
            // rotate the root. The character thereby swivels around APControl instead of its
            // origin.
            if (_bCharge)
            {
                Transform apControl = transformAP;
                Quaternion oldAPRotate = transformAP.rotation;
                Quaternion goal = Quaternion.LookRotation(_vMoveDirection);
                Vector3 distance = transformAP.position - transform.position;
                apControl.rotation = goal;

                Vector3 posChange = apControl.position - apControl.forward * distance.magnitude;
                posChange.y = 0.1f;
                transform.position = posChange;
                apControl.rotation = oldAPRotate;

                transform.rotation = goal;

            }
        }
    }

    /// <summary>
    /// While _fHitTime is positive, moves away from the attacker at _fHitBackSpeed and faces the
    /// attacker. Any step where the PathFinder reports an obstacle is dropped, so the body stands
    /// still that frame. Speed is zeroed on every hit frame, so walking resumes only after the
    /// speed is set again, for example by DoMove.
    /// </summary>
    void UpdateHit()
    {
        if (_fHitTime > 0)
        {
            Vector3 newPos = _vHitBackFace * -1 * _fHitBackSpeed;
            newPos *= Time.deltaTime * _fSlowAnimation;
            newPos.y = 0.0f;

            Vector3 resultMove;
            resultMove = transform.position + newPos;
            if (!_pPathFinder.CheckObstacle(resultMove))
            {
                transform.position = resultMove;
            }
			
			

            if (_vHitBackFace != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(_vHitBackFace);
        }
        _fMoveSpeed = 0;
        _fHitTime -= Time.deltaTime * _fSlowAnimation;
    }

    /// <summary>
    /// Emotive back-off: moves opposite _vMoveDirection at _fEmoSpeed (0.15 units/s by default)
    /// while still facing along _vMoveDirection.
    /// </summary>
    void UpdateEmo()
    {
        if (!GetComponent<Animation>().enabled)
            return;
        if (_bMove)
        {
            Vector3 v3MoveValue = _vMoveDirection * -1 * _fEmoSpeed;
            v3MoveValue *= Time.deltaTime * _fSlowAnimation;
            v3MoveValue.y = 0;
            transform.position += v3MoveValue;
        }

        if (_bFace)
        {
            transform.rotation = Quaternion.LookRotation(_vMoveDirection);
        }
    }

    /// <summary>
    /// Attack requests fail while dead. A successful request also ends the emotive state.
    /// </summary>
    public bool DoAttackOnce()
    {
        if (_bDead)
            return false;

        SendMessage("DidAttack", SendMessageOptions.DontRequireReceiver);
        _bEmo = false;
        return true;
    }

    public bool DoAttack()
    {
        if (_bDead)
            return false;

        // Integer Random.Range excludes the upper bound 6, so DidAttack is sent 3, 4 or 5 times in
        // one call.
        int iHitMax = UnityEngine.Random.Range(3, 6);
        for (int i = 0; i < iHitMax; ++i)
            SendMessage("DidAttack", SendMessageOptions.DontRequireReceiver);

        _bEmo = false;
        return true;
    }

    public bool DoSkill()
    {
        if (_bDead)
            return false;

        _bEmo = false;
        SendMessage("DidAttackSkill", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public bool DoFeverSkill()
    {
        if (_bDead)
            return false;

        // A character whose attribute reports IsPC delegates to its CharController when present,
        // and reports success even without one.
        if (charAttr.IsPC)
        {
            if (GetComponent<CharController>())
                GetComponent<CharController>().DoFeverSkill(2);
            return true;
        }

        SendMessage("DidFeverSkill", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// Revives unconditionally, even when the character is not dead, and announces it through
    /// DidRevive.
    /// </summary>
    public bool DoRevive()
    {
        _bDead = false;
        SendMessage("DidRevive", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// Refuses while dead, for IsPC characters, during cooldown, when caught during an attack or
    /// catch skill, or while motion is locked. On success it starts the 1 s cooldown before sending
    /// DidDodge.
    /// </summary>
    public bool DoDodge()
    {
        if (_bDead || charAttr.IsPC)
            return false;
        if (_fDodgeTimer > 0)
            return false;
        CharAnimation action = GetComponent<CharAnimation>();
        if (action != null)
        {
            if (action.IsUsingAttackSkill() || action.IsUsingCatchSkill())
            {
                if (action.IsCaught())
                    return false;
            }
        }

		if (action.IsLockMotion)
		{
			return false;
		}
		
        _fDodgeTimer = _fDodgeCDTime;
        SendMessage("DidDodge", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public bool DoEmo()
    {
        if (_bDead)
            return false;
        _bEmo = true;
        SendMessage("DidEmo", SendMessageOptions.DontRequireReceiver);
        return true;
    }
    /// <summary>
    /// Speed = max × buff × charAttr._fMoveSpeedI. For example, 3 × 1.2 × 0.9 = 3.24 units/s. It is
    /// 0 when dead.
    /// </summary>
    public void DoMove()
    {
        if (_bDead)
        {
            _fMoveSpeed = 0.0f;
        }
        else
        {
            _fMoveSpeed = _fMaxSpeed * _fMoveSpeedBuff * charAttr._fMoveSpeedI;
        }
    }

    public void DoStopMove()
    {
        _fMoveSpeed = 0.0f;
    }

    /// <summary>
    /// With facing free, the body turns at once toward the target on the ground plane. While
    /// charging, only _vMoveDirection changes, and UpdateMove performs the swivel on the next
    /// frame. A target on the same ground point changes nothing.
    /// </summary>
    public void LookTarget( Vector3 target )
    {
        if (charAttr.IsSceneObj)
            return;
        if (_bFace)
        {
            Vector3 look = target - transform.position;
            look.y = 0;
            if (look != Vector3.zero)
            {
                _vMoveDirection = look.normalized;
                transform.forward = _vMoveDirection;
            }
        }
        else if (_bCharge)
        {
            Vector3 look = target - transform.position;
            look.y = 0;
            if (look != Vector3.zero)
            {
                // A Lerp with t = 1 yields look itself, so the charge heading snaps straight to
                // the target.
                _vMoveDirection = Vector3.Lerp(_vMoveDirection, look, 1f);
                _vMoveDirection = _vMoveDirection.normalized;
            }
        }
    }

    /// <summary>
    /// Faces world +Z whatever the facing freeze says.
    /// </summary>
    public void CharLookForward()
    {
        _vMoveDirection = new Vector3(0, 0, 1);
        transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1));
    }

    /// <summary>
    /// Melee attack event, ignored by IsPC characters. IP2 above 99 runs a catch on the single
    /// closest catchable target; otherwise every in-range target of the chosen tags is struck.
    /// Afterwards, a side without _bPC earns SP in Pvp.active, and a positive _fHitDamage makes the
    /// attacker damage itself.
    /// </summary>
    public void OnAttack( AnimationEvent evt )
    {
        if (charAttr == null)
            return;

        if (charAttr.IsPC)
            return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        bool is_skill = (frame_data.IP2 > 99);
        int hit_count = 0;
        _bPlayHitSound = false;
        _bBlocked = false;
        if (!is_skill)
        {
            if (_bPC)
            {
                // Crazy characters also hit their own side. Players are hit at most once per
                // frame.
                if (TELRIRELMainController.multiplayer && TELRIRELMainController.pvp && !charAttr.IsCrazy)
                    hit_count += _AttackRange("player", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);

                // Hit counts add up across the tag scans. Objects tagged sobj are scanned without
                // the animation path, so their hit point comes from a BoxCollider.
                hit_count += _AttackRange("enemy", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
                hit_count += _AttackRange("sobj", 0, false, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
                if (charAttr.IsCrazy)
                    hit_count += _AttackRange("player", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else
            {
                hit_count += _AttackRange("player", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);

                if (charAttr.IsCrazy)
                {
                    hit_count += _AttackRange("enemy", 0, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
                }
            }

            // Hit feedback and sound go out once per event, not once per target. A block on any
            // target switches the sound to "def02".
            if (_bPlayHitSound)
            {
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
                if (!_bBlocked)
                {
                    SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    SendMessage("OnEventHitSound", "def02", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            // Catch path: the closest catchable opposing target becomes _pCaughtTarget and
            // receives the catch hit.
            Vector3 caughtHitPosition = Vector3.zero;
            if (!_bPC)
            {
                _AttackSingleCatch("player", true, ref _pCaughtTarget, ref caughtHitPosition,
                                    frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else
            {
                _AttackSingleCatch("enemy", true, ref _pCaughtTarget, ref caughtHitPosition,
                                    frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            if (_pCaughtTarget != null)
            {
                hit_count += 1;
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
                _ExecuteCatchHit(_pCaughtTarget, evt, frame_data);
                // If the caught object is the main controller's MainPC, its CharController is
                // flagged as caught until AttackEnd clears it.
                GameObject mctl = GameObject.FindGameObjectWithTag("main_control");
                if (mctl != null)
                {
                    TELRIRELMainController mcs = mctl.GetComponent<TELRIRELMainController>();
                    if (mcs != null && mcs.MainPC == _pCaughtTarget)
                    {
                        CharController ccs = _pCaughtTarget.GetComponent<CharController>();
                        if (ccs != null)
                            ccs._bIsCaught = true;
                    }
                }
            }
        }

        // SP gain for the side without _bPC in Pvp.active. A skill counts as one hit at that
        // skill's SP rate (Skill0 from _iSkillID, Skill1 from _iSkillID1, otherwise 1), and a
        // normal attack reports hit_count at rate 1.
        if (!_bPC && hit_count > 0)
        {
            if (Pvp.active)
            {
                SpHit sp;
                if (_pCharAnimetion.IsAttackSkill())
                {
                    sp.hit = 1;
                    sp.rate = (_pCharAnimetion.UsingSkillType() == SkillType.Skill0) ? CommonData.Instance.GetSkillSPRate(charAttr._iSkillID) :
                              (_pCharAnimetion.UsingSkillType() == SkillType.Skill1) ? CommonData.Instance.GetSkillSPRate(charAttr._iSkillID1) : 1.0f;
                    SendMessage("OnAddNPCSP_Skill", sp, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    sp.hit = hit_count;
                    sp.rate = 1.0f;
                    SendMessage("OnAddNPCSP", sp, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // A positive _fHitDamage costs the attacker that fraction of its MaxHP on each attack
        // event that reaches here, hit or miss. MaxHP 1000 with 0.02 sends 20.
        if (charAttr._fHitDamage > 0)
        {
            CDamageInfo dmgInfo = new CDamageInfo();
            dmgInfo.m_iValue = (int)(charAttr.MaxHP * charAttr._fHitDamage);
            SendMessage("OnApplyDamage", dmgInfo, SendMessageOptions.DontRequireReceiver);
        }

        return;
    }

    /// <summary>
    /// Support event routed by IP2. 0 cures tagged targets inside the IP1 shape, 1 cures only this
    /// character, and 2 cures every object with the tag. Characters with _bPC or IsCrazy use the
    /// "player" tag, others "enemy". Sound and OnHitTarget are sent even if nothing was cured.
    /// </summary>
    public void OnCureEvent( AnimationEvent evt )
    {
        if (charAttr.IsPC)
            return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        if (_bPC || charAttr.IsCrazy)
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("player", 1, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else if (frame_data.IP2 == 1)
            {
                _ExecuteCure(this.gameObject, evt, frame_data);
            }
            else if (frame_data.IP2 == 2)
            {
                GameObject[] player = GameObject.FindGameObjectsWithTag("player");
                foreach (GameObject p in player)
                    _ExecuteCure(p, evt, frame_data);
            }
        }
        else
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("enemy", 1, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else if (frame_data.IP2 == 1 && !charAttr.IsCrazy)
            {
                _ExecuteCure(this.gameObject, evt, frame_data);
            }
            else if (frame_data.IP2 == 2)
            {
                GameObject[] player = GameObject.FindGameObjectsWithTag("enemy");
                foreach (GameObject p in player)
                    _ExecuteCure(p, evt, frame_data);
            }
        }

        SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Same IP2 routing as the cure event, but it grants SP through _ExecuteAddSP (execute type 3).
    /// </summary>
    public void OnAddSPEvent(AnimationEvent evt)
    {
        if (charAttr.IsPC)
            return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        if (_bPC || charAttr.IsCrazy)
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("player", 3, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else if (frame_data.IP2 == 1)
            {
                _ExecuteAddSP(this.gameObject, evt, frame_data);
            }
            else if (frame_data.IP2 == 2)
            {
                GameObject[] player = GameObject.FindGameObjectsWithTag("player");
                foreach (GameObject p in player)
                    _ExecuteAddSP(p, evt, frame_data);
            }
        }
        else
        {
            if (frame_data.IP2 == 0)
            {
                _AttackRange("enemy", 3, true, evt, frame_data, frame_data.IP1, frame_data.FP1, frame_data.FP2, frame_data.FP3, frame_data.FP4, frame_data.FP5);
            }
            else if (frame_data.IP2 == 1 && !charAttr.IsCrazy)
            {
                _ExecuteAddSP(this.gameObject, evt, frame_data);
            }
            else if (frame_data.IP2 == 2)
            {
                GameObject[] player = GameObject.FindGameObjectsWithTag("enemy");
                foreach (GameObject p in player)
                    _ExecuteAddSP(p, evt, frame_data);
            }
        }

        SendMessage("OnEventHitSound", frame_data.SP3, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Projectile hit event. IP6 equal to 1 strikes only the closest target and destroys the
    /// projectile; otherwise every target in range is hit. FP1 and FP2 offsets are dropped, FP4
    /// goes into the fp3 slot for IP1 10 and the fp4 slot for IP1 11, and FP5 passes through. The
    /// shape is still measured from this character's APControl.
    /// </summary>
    public void OnAttackByFlyItem( AnimationEvent evt, GameObject flyitem )
    {
        if (charAttr.IsPC)
            return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        bool single_hit = (frame_data.IP6 == 1);
        int hit_count = 0;
        float radius = 0.0f;
        float length = 0.0f;
        if (frame_data.IP1 == 10)
            radius = frame_data.FP4;
        else if (frame_data.IP1 == 11)
            length = frame_data.FP4;
        _bPlayHitSound = false;
        if (!single_hit)
        {
            if (_bPC)
            {
                hit_count += _AttackRange("enemy", 2, true, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, radius, length, frame_data.FP5);
                hit_count += _AttackRange("sobj", 2, false, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, radius, length, frame_data.FP5);
            }
            else
            {
                hit_count += _AttackRange("player", 2, true, evt, frame_data, frame_data.IP1, 0.0f, 0.0f, radius, length, frame_data.FP5);
            }
        }
        else
        {
            // Single-hit mode: both tag scans share the refs, so a sobj replaces an enemy only
            // when it is nearer to APControl.
            GameObject hit_target = null;
            Vector3 target_pos = Vector3.zero;
            if (_bPC)
            {
                _AttackSingleFlyItem("enemy", flyitem, true, ref hit_target, ref target_pos,
                                     frame_data.IP1, 0.0f, 0.0f, radius, length, frame_data.FP5);
                _AttackSingleFlyItem("sobj", flyitem, false, ref hit_target, ref target_pos,
                                     frame_data.IP1, 0.0f, 0.0f, radius, length, frame_data.FP5);
            }
            else
            {
                _AttackSingleFlyItem("player", flyitem, true, ref hit_target, ref target_pos,
                                     frame_data.IP1, 0.0f, 0.0f, radius, length, frame_data.FP5);
            }
            if (hit_target)
            {
                hit_count = 1;
                _ExecuteFlyItemHit(hit_target, evt, frame_data);
            }
        }
        if (hit_count > 0)
        {
            if (_bPlayHitSound)
            {
                SendMessage("OnHitTarget", frame_data, SendMessageOptions.DontRequireReceiver);
            }

            if (!_bPC && hit_count > 0)
            {
                if (Pvp.active)
                {
                    SpHit sp;
                    sp.hit = hit_count;
                    sp.rate = frame_data.IP6;
                    if (_pCharAnimetion.IsAttackSkill())
                    {
                        sp.hit = 1;
                        sp.rate = (_pCharAnimetion.UsingSkillType() == SkillType.Skill0) ? CommonData.Instance.GetSkillSPRate(charAttr._iSkillID) :
                                  (_pCharAnimetion.UsingSkillType() == SkillType.Skill1) ? CommonData.Instance.GetSkillSPRate(charAttr._iSkillID1) : 1.0f;
                        SendMessage("OnAddNPCSP_Skill", sp, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        sp.hit = hit_count;
                        sp.rate = 1.0f;
                        SendMessage("OnAddNPCSP", sp, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }

            // After a single-hit strike the projectile object is destroyed. Multi-hit projectiles
            // are left alone.
            if (single_hit)
            {
                if (flyitem)
                {
                    UnityEngine.Object.Destroy(flyitem);
                }
            }
        }
    }

    /// <summary>
    /// Scans every object with the tag and skips self. It applies the PvP group and invincibility
    /// filters, picks a hit point, and runs the execute_type action (0 hit, 1 cure, 2 projectile
    /// hit, 3 add SP) on targets in range or parented to T_GP. Returns how many actions reported
    /// success; peace mode returns 0 at once.
    /// </summary>
    int _AttackRange(string tag, int execute_type, bool have_animation, AnimationEvent evt, BscFrameData frame_data, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        if (TELRIRELFightingState.IsPeaceMode)
            return 0;

        int hit_count = 0;
        GameObject[] player = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject p in player)
        {
            if (p == this.gameObject)
                continue;

            NetworkView pvp_viewp = null;
            // In PvP, a "player" target sharing this root's network group is skipped for harmful
            // actions, and one from another group is skipped for cures.
            if (TELRIRELMainController.pvp)
                pvp_viewp = p.GetComponentInParent<NetworkView>();

            //< 攻撃先が存在して操作キャラクター（プレイヤー側だけチェック）この実装だと必要を察知して勝手に動くキャラクターと戦闘できない
            if (pvp_viewp != null && tag == "player" && transform.root.networkView)
            {
                if (execute_type != 1 && transform.root.networkView.group == pvp_viewp.group)//1は回復
                {
                    continue;
                }
                if (execute_type == 1 && transform.root.networkView.group != pvp_viewp.group)//1は回復
                {
                    continue;
                }
            }
            Vector3 hitPos = p.transform.position;
            if (have_animation)
            {
                CharAnimation ca = p.GetComponent<CharAnimation>();
                if (ca)
                {
                    // Outside the OneByOne, MoneyMoney and RealTime modes, an invincible target
                    // ignores every action except cures.
                    if( !Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsRealTime && ca.Invincible && execute_type != 1)
                    {
                        continue;
                    }
                    if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
                    {
                        // 1VS1ではお互い無敵でWinならない
                        if (ca.Invincible && execute_type != 1 )
                        {
                            // In those modes an invincible target is still struck when both sides
                            // are using an attack skill and this side's _iPvpPower is higher. The
                            // target's skill invincibility is ended first.
                            if (_pCharAnimetion.IsAttackSkill() && ca.IsUsingAttackSkill() &&
                                charAttr._iPvpPower > p.GetComponent<CharacterAttribute>()._iPvpPower )
                            {
                                ca.OnStopSkillInvincible();
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }

                    // Animated targets are tested at their APControl rather than their origin.
                    hitPos = ca.APControl.position;
                }
            }
            else
            {
                // Objects without animation use their BoxCollider. When this APControl lies
                // outside the box, the nearest bound point replaces the center. When it lies
                // inside, ClosestPointOnBounds returns APControl itself, the distances tie, and
                // the center is kept.
                BoxCollider bc = p.GetComponent<BoxCollider>();
                if (bc)
                {
                    Vector3 nearPos = bc.ClosestPointOnBounds(transformAP.position);

                    Vector3 centerToApControl = transformAP.position - hitPos;
                    Vector3 centerToColider = nearPos - hitPos;
                    if(centerToApControl.magnitude > centerToColider.magnitude)
                    {
                        hitPos = nearPos;
                    }
                }
            }
			
			// Parenting to T_GP bypasses the shape test, so a held target is reached whatever its
			// position.
			if (_CheckInRange(hitPos, ip1, fp1, fp2, fp3, fp4, fp5) || p.transform.parent == transformTGP)
            {
                if (execute_type == 0)
                {
                    if (_ExecuteHit(p, evt, frame_data))
                    {
                        hit_count++;
                    }
                }
                else if (execute_type == 1)
                {
                    if (_ExecuteCure(p, evt, frame_data))
                    {
                        hit_count++;
                    }
                }
                else if (execute_type == 2)
                {
                    if (_ExecuteFlyItemHit(p, evt, frame_data))
                    {
                        hit_count++;
                    }
                }
                else if (execute_type == 3)
                {
                    if (_ExecuteAddSP(p, evt, frame_data))
                    {
                        hit_count++;
                    }
                }
            }
        }
        return hit_count;
    }

    /// <summary>
    /// Picks the catchable, non-invincible tagged target whose hit point is closest to APControl
    /// and writes it through the refs. Returns 1 when at least one candidate qualified. Squared
    /// distances are enough for the comparison.
    /// </summary>
    int _AttackSingleCatch(string tag, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        int hit_count = 0;
        GameObject[] player = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject p in player)
        {
            // _CheckCatchTargetState may roll resistance and send OnDefenceEffect, so that roll
            // happens for each tagged object before its range test.
            if (!_CheckCatchTargetState(p))
            {
                continue;
            }
            Vector3 hitPos = p.transform.position;
            if (have_animation)
            {
                CharAnimation ca = p.GetComponent<CharAnimation>();
                if (ca)
                {
                    if (ca.Invincible)
                    {
                        continue;
                    }
                    hitPos = ca.APControl.position;
                }
            }

            // During playback, a target whose hit point is exactly the world origin is accepted
            // without a range test.
            bool IsPlaying = FightingRecordController.mode == RecordPlayMode.Play
                             && FightingRecordController.playState == PlayState.PlayIng
                             && hitPos == Vector3.zero;

            if (_CheckInRange(hitPos, ip1, fp1, fp2, fp3, fp4, fp5)
                 || IsPlaying
                 || p.transform.parent == transformTGP)
            {
                hit_count = 1;
                if (hit_target == null)
                {
                    hit_target = p;
                    hit_target_pos = hitPos;
                }
                else
                {
                    Vector3 old_dist = hit_target_pos - transformAP.position;
                    Vector3 cur_dist = hitPos - transformAP.position;
                    if (cur_dist.sqrMagnitude < old_dist.sqrMagnitude)
                    {
                        hit_target = p;
                        hit_target_pos = hitPos;
                    }
                }
            }
        }
        return hit_count;
    }

    /// <summary>
    /// Same nearest-target pick for projectiles. Objects without a CharAnimation are tested at the
    /// projectile's position, animated ones at their APControl, and distances are compared from
    /// this character's APControl.
    /// </summary>
    int _AttackSingleFlyItem(string tag, GameObject flyitem, bool have_animation, ref GameObject hit_target, ref Vector3 hit_target_pos, int ip1, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        int hit_count = 0;
        GameObject[] player = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject p in player)
        {
            Vector3 hitPos = flyitem.transform.position;
            if (have_animation)
            {
                CharAnimation ca = p.GetComponent<CharAnimation>();
                if (ca)
                {
                    if (ca.Invincible)
                    {
                        continue;
                    }
                    hitPos = ca.APControl.position;
                }
            }
			
			if (_CheckInRange(hitPos, ip1, fp1, fp2, fp3, fp4, fp5) || p.transform.parent == transformTGP)
            {
                hit_count = 1;
                if (hit_target == null)
                {
                    hit_target = p;
                    hit_target_pos = hitPos;
                }
                else
                {
                    Vector3 old_dist = hit_target_pos - transformAP.position;
                    Vector3 cur_dist = hitPos - transformAP.position;
                    if (cur_dist.sqrMagnitude < old_dist.sqrMagnitude)
                    {
                        hit_target = p;
                        hit_target_pos = hitPos;
                    }
                }
            }
        }
        return hit_count;
    }
    /// <summary>
    /// Summon event: uses the first summon function of the active skill list to spawn the monster
    /// given by parameter[1] near this character. IsPC characters, remote characters, a missing
    /// main controller and an unknown monster id all produce nothing.
    /// </summary>
    void OnSummonEvent(AnimationEvent evt)
    {
        if (charAttr.IsPC)
            return;

        if (TELRIRELMainController.Instance == null)
            return;
        if (charAttr.isRemote)
            return;

        List<SkillLvInfo.Function> skills = null;

        if (_pCharAnimetion.UsingSkillType() == SkillType.Skill0)
        {
            skills = charAttr._pSkills;
        }
        else if (_pCharAnimetion.UsingSkillType() == SkillType.Skill1)
        {
            skills = charAttr._pSkills1;
        }

        if (skills == null)
            return;

        for (int i = 0; i < skills.Count; i++)
        {
            if (!skills[i].IsSummonSkill())
                continue;

            BscFrameData frame_data = new BscFrameData();
            frame_data.Deserialize(evt.stringParameter);

            // parameter[2] is in thousandths, so 1500 becomes a rate of 1.5.
            int time = skills[i].parameter[0];
            int monsterID = skills[i].parameter[1];
            float rate = skills[i].parameter[2] * 0.001f;
            string sfx = skills[i].sParameter;

            int ai = frame_data.IP1;
            // Offset of FP1 forward and FP2 right, flattened. randomPos then receives the absolute
            // point together with FP3 and FP4 squared.
            Vector3 pos = frame_data.FP1 * transform.forward + frame_data.FP2 * transform.right;
            pos.y = 0;

            pos = TELRIRELMainController.Instance.PathFinder.randomPos(transform.position + pos, frame_data.FP3 * frame_data.FP3, frame_data.FP4 * frame_data.FP4);

            // An unknown monster id ends the loop without spawning.
            if (!CommonData.Instance.MonsterTable.Data.ContainsKey(monsterID))
                break;

            
            // Spawning is deferred to the end of the frame, and the lambda captures this
            // iteration's locals. A model missing from AssetModelObj is logged and replaced with a
            // model loaded from Resources.
            CDaemon.CallOnFrameEnd(()=>{
                MonsterInfo monsterInfo = CommonData.Instance.MonsterTable.Data[monsterID];
                UnityEngine.Object model = TELRIRELMainController.Instance.AssetModelObj.GetAsset("Model/" + monsterInfo.m_ModelName);
                if (model == null)
                {
                    Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", monsterInfo.m_ModelName, monsterID));
                    model = Resources.Load("Model/n_001_1g");
                }

                GameObject model_obj = Instantiate(model) as GameObject;

                model_obj.SetActive(true);

                CharacterMaker cs = model_obj.AddComponent<CharacterMaker>();
                cs.InitSummon(charAttr, monsterInfo.m_ID, ai, 0, false, TELRIRELMainController.Instance.PathFinder, rate, 0, charAttr.IsEnemy, 0, time, sfx);

                model_obj.transform.position = pos;

                model_obj.SendMessage("DidInStage");
            });
            // Only the first summon function is used.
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
    /// Freezing or unfreezing the face also cancels charge turning. Charge has to come after
    /// FreezFace to take effect.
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

    public void UnFreeEmo()
    {
        _bEmo = false;
    }

    /// <summary>
    /// Releases the held target: sends _ResetSpeed, clears its CharController._bIsCaught when the
    /// main controller has a MainPC, then forgets the reference.
    /// </summary>
    void AttackEnd()
    {
        if (_pCaughtTarget != null)
        {
            _pCaughtTarget.SendMessage("_ResetSpeed", SendMessageOptions.DontRequireReceiver);
            GameObject mctl = GameObject.FindGameObjectWithTag("main_control");
            if (mctl != null)
            {
                TELRIRELMainController mcs = mctl.GetComponent<TELRIRELMainController>();
                if (mcs != null && mcs.MainPC != null)
                {
                    CharController ccs = _pCaughtTarget.GetComponent<CharController>();
                    if (ccs != null)
                        ccs._bIsCaught = false;
                }
            }
        }
        _pCaughtTarget = null;
    }

    /// <summary>
    /// Enters charge turning. Facing is frozen, and UpdateMove and LookTarget switch to the
    /// APControl swivel path.
    /// </summary>
    void Charge()
    {
        _bFace = false;
        _bCharge = true;
    }

    /// <summary>
    /// Set by the OnDead message. It blocks attacks, dodges and hurt reactions and zeroes speed
    /// until DoRevive.
    /// </summary>
    void OnDead()
    {
        _bDead = true;
    }

    /// <summary>
    /// Stores the multiplier read by UpdateMove, UpdateEmo and UpdateHit.
    /// </summary>
    void SlowAnimation(float speed)
    {
        _fSlowAnimation = speed;
    }

    /// <summary>
    /// Product of parameter[2]/1000 over every function with id 101 in the active skill list. One
    /// such function with 1200 gives 1.2, two give 1.44, and none gives 1.
    /// </summary>
    float _ScaleHitRange()
    {
        float rate = 1.0f;
        List<SkillLvInfo.Function> skills = null;

        if (_pCharAnimetion.UsingSkillType() == SkillType.Skill0)
        {
            skills = charAttr._pSkills;
        }
        else if (_pCharAnimetion.UsingSkillType() == SkillType.Skill1)
        {
            skills = charAttr._pSkills1;
        }

        if (skills != null)
        {
            for (int i = 0; i < skills.Count; ++i)
            {
                if (skills[i].id == 101)
                {
                    rate *= skills[i].parameter[2] * 0.001f;
                }
            }
        }

        return rate;
    }

	
    /// <summary>
    /// Shape test from APControl along this root's forward and right axes. Type 10 is a sector: fp1
    /// forward and fp2 right offsets, fp5 radius, fp3 start angle and fp4 sweep in degrees. Type 11
    /// is a forward box of width fp3 and length fp5, both scaled by _fBodySize. Other types never
    /// match. During an attack skill the radius or length, and the box width, are scaled by
    /// _ScaleHitRange.
    /// </summary>
    bool _CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        Transform apControl = transform;
        apControl = transformAP;


        if (_pCharAnimetion.IsAttackSkill())
        {
            fp5 *= _ScaleHitRange();
            if (type == 11)
            {
                fp3 *= _ScaleHitRange();
            }
        }





        if (type == 10)
        {
            float dist = fp1;
            float width = fp2;
            float startAngle = fp3;

            Vector3 apControlPosition = apControl.position;
            apControlPosition += (transform.forward * dist);
            apControlPosition += (transform.right * width);

            Vector3 toPositionTargetDir = (positionTarget - apControlPosition);

            if (toPositionTargetDir.magnitude < fp5)
            {

                Vector3 toPositionTarget = toPositionTargetDir.normalized;

                // Acos gives 0..180 from forward, and a NaN from rounding is treated as 0. Targets
                // on the left map to 360 minus that angle, so angles run clockwise seen from
                // above: straight right is 90, straight left is 270.
                float toDirAngle = Mathf.Acos(Vector3.Dot(toPositionTarget, transform.forward)) * Mathf.Rad2Deg;

                Vector3 it = transform.right * -1;

                float toliftangle = Mathf.Acos(Vector3.Dot(toPositionTarget, it)) * Mathf.Rad2Deg;
                float toRightangle = Mathf.Acos(Vector3.Dot(toPositionTarget, transform.right)) * Mathf.Rad2Deg;

                if (float.IsNaN(toDirAngle))
                {
                    toDirAngle = 0.0f;
                }
                if (toliftangle < toRightangle)
                {
                    toDirAngle = 360f - toDirAngle;
                }

                // Sector without wrap: start 30 with sweep 60 accepts 30..90.
                if (startAngle + fp4 <= 360f)
                {
                    if (startAngle <= toDirAngle && toDirAngle <= startAngle + fp4)
                    {
                        return true;
                    }
                }

                else
                {

                    // Wrapping sector: start 300 with sweep 90 accepts 300..360 or 0..30, since 90
                    // − (360 − 300) = 30.
                    if (startAngle <= toDirAngle || toDirAngle <= fp4 - (360.0f - startAngle))
                    {
                        return true;
                    }
                }
            }

        }
        else if (type == 11)
        {
            float distance = fp1;
            float width = fp2;
            float height = fp3 * _fBodySize;
            float length = fp5 * _fBodySize;
            // A zero width falls back to 0.3, giving a half-width of 0.15.
            if (height == 0)
                height = 0.3f;
            Vector3 posTemp = apControl.position;
            posTemp += transform.forward * distance;
            posTemp += transform.right * width;
            Vector3 p = positionTarget - posTemp;
            Vector3 p_forward = Vector3.Project(p, transform.forward);
            float forward_magnitude = p_forward.magnitude;
            Vector3 p_right = Vector3.Project(p, transform.right);
            float right_magnitude = p_right.magnitude;
            Vector2 f = new Vector2(transform.forward.x, transform.forward.z);
            Vector2 t = new Vector2(p.x, p.z);
            float dot = Vector2.Dot(f, t);

            // Accepts when the sideways distance is under half the width, the forward projection
            // is under the length, and the target lies ahead on the ground plane. Width 2 and
            // length 3 accept a target 1.5 ahead and 0.8 to the side.
            if (right_magnitude < height * 0.5f
                && forward_magnitude < length
                && dot > 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Null, attribute-less or zero-HP targets fail. A positive _iResistBuff[5] always resists.
    /// _iResistanceI[4] resists with per-mille odds: 250 beats Random.Range(0, 1000) for 250 of its
    /// 1000 values. A resisted catch triggers OnDefenceEffect. Finally the target's CharAnimation
    /// must report CanCatch.
    /// </summary>
    bool _CheckCatchTargetState( GameObject target )
    {
        if( target == null )
        {
            return false;
        }
        CharacterAttribute attr = target.GetComponent<CharacterAttribute>();
        if (attr == null || attr.HP == 0)
        {
            return false;
        }
        if (attr._iResistBuff[5] > 0 ||
            attr._iResistanceI[4] > UnityEngine.Random.Range(0, 1000))
        {
            CHurtInfo hurtInfo = new CHurtInfo();
            hurtInfo.defenceState = CHurtInfo.DefenceState.DefCatch;
            attr.gameObject.SendMessage("OnDefenceEffect", hurtInfo.defenceState, SendMessageOptions.DontRequireReceiver);
            return false;
        }
        CharAnimation ca = target.GetComponent<CharAnimation>();
        if (ca == null || !ca.CanCatch())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies one melee hit: damage and shield damage, the hurt pose and the hit effects are
    /// computed, then damage and hurt are delivered by SendMessage and the DOT, debuff and
    /// shield-gain effects follow. It fails only for a null or attribute-less target, or one at
    /// zero HP other than the held catch target.
    /// </summary>
    bool _ExecuteHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        if (target == null)
            return false;

        CharacterAttribute attr = charAttr;
        CharAnimation ca = GetComponent<CharAnimation>();
        CharacterAttribute target_attr = target.GetComponent<CharacterAttribute>();
        if (target_attr == null || (target_attr.HP == 0 && target != _pCaughtTarget))
        {
            return false;
        }

        // IP5 is a percentage scaled by AtkBuff: IP5 150 with an AtkBuff of 1.2 gives 1.8.
        float damage_rate = frame_data.IP5 * 0.01f * _fAtkBuff;
        // Friends and enemy PCs use ComputerDamage with the skill type. Other attackers use
        // ComputerDamageFromNPC.
        CDamageInfo damageInfo = (attr.IsFriend || attr.IsEnemyPC) ?
            FightingFormula.ComputerDamage(attr, target_attr, damage_rate, ca.IsUsingAttackSkill(), ca.UsingSkillType()) :
            FightingFormula.ComputerDamageFromNPC(attr, target_attr, damage_rate, ca.IsUsingAttackSkill());

        damageInfo.m_iDSValue = FightingFormula.ComputerShieldDamage( ca, attr, target_attr, frame_data.IP7 );

        damageInfo.m_pSender = this.gameObject;
        int dmg = damageInfo.m_iValue;
        // For _bPC or IsEnemyPC attackers, non-negative damage is scaled by _fDamageRate and
        // floored at 0, so 100 at rate 0.5 becomes 50. Negative values pass through unchanged.
        if (_bPC || attr.IsEnemyPC)
        {
            if (dmg >= 0)
            {
                dmg = (int)Mathf.Clamp(dmg * _fDamageRate, 0.0f, float.MaxValue);
            }
        }
        damageInfo.m_iValue = dmg;

        CHurtInfo hurt_info = FightingFormula.ComputerHurtPose(attr, target_attr, frame_data);
        hurt_info.m_AttackerPos = transformAP.position;
        // For HITFLY, the root position replaces APControl as the attacker point the target's hurt
        // handler builds its knock-back direction from.
        if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
            hurt_info.m_AttackerPos = this.transform.position;

        if (target_attr._bPlayHitSFX)
        {
            // Hits above 1 damage, skills, and PC or friend targets always show hit effects. Weak
            // hits with a HITBACK or NONE pose are blocked when IP4 is non-negative, which sets
            // _bBlocked. Otherwise they show as hits, with color only above 1 damage.
            if (dmg > 1 || ca.IsUsingAttackSkill() || target_attr.IsPC || target_attr.IsFriend)
            {
                target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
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
                        if (dmg > 1)
                        {
                            target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                else
                {
                    target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
                    if (dmg > 1)
                    {
                        target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        if (hurt_info.defenceState != CHurtInfo.DefenceState.NONE)
            target.SendMessage("OnDefenceEffect",hurt_info.defenceState, SendMessageOptions.DontRequireReceiver);

        CharController charCtl = target.GetComponent<CharController>();

        // Targets with a CharController get damage only while not IsOutStaget. Without one, or
        // when it is out, damage is sent only to objects carrying NPCController or SObjAnimation.
        if (charCtl != null && !charCtl.IsOutStaget)
        {
            target.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            NPCController npcCtl = target.GetComponent<NPCController>();
            SObjAnimation objCtl = target.GetComponent<SObjAnimation>();

            if (npcCtl != null || objCtl != null)
                target.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
        }

        target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
        // The hurt pose is withheld only for an invincible target hit with a HITBACK pose outside
        // an attack skill. That branch always has a HITBACK state, so the ICE test passes and
        // OnIceBreak is sent with the default option, which needs a receiver.
        if (target_attr.Invincible <= 0 || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK ||
            (ca != null && ca.IsUsingAttackSkill()))
        {
            target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            if( hurt_info.m_HurtState != CHurtInfo.HurtState.ICE )
                target.SendMessage("OnIceBreak");
        }

        if (target_attr._bPlayHitSound)
            _bPlayHitSound = true;

        // Follow-up effects run after the damage. The shield gain goes to this attacker, not to
        // the target.
        _ExecuteDOTHit(target, evt, frame_data, attr, target_attr, ca.IsUsingAttackSkill(), ca.UsingSkillType());
        _ExcuteDeBuffHit(target, evt, frame_data, attr, target_attr, ca.IsUsingAttackSkill(), ca.UsingSkillType());
        _ExcuteShieldHit(attr);

        return true;
    }

    /// <summary>
    /// Applies at most one damage-over-time function, and none to scene objects. Without a skill,
    /// only a nonzero _iPoisonID qualifies, and then both skill lists are searched through a new
    /// combined list. With a poison only the function whose id equals _iPoisonID counts; without
    /// one, the first DOT function of the active list is used. A DOTController is added when
    /// missing.
    /// </summary>
    void _ExecuteDOTHit(GameObject target, AnimationEvent evt, BscFrameData frame_data, CharacterAttribute source_attr, CharacterAttribute target_attr, bool isSkill, SkillType skillType)
    {
        if (isSkill == false && source_attr._iPoisonID == 0)
        {
            return;
        }

        List<SkillLvInfo.Function> skills = null;


        if (skillType == SkillType.Skill0)
        {
            skills = source_attr._pSkills;
        }
        else if (skillType == SkillType.Skill1)
        {
            skills = source_attr._pSkills1;
        }
        
        // skillTypeではPoisoの場合一緒にさせるため　再度検索のコード
        if (source_attr._iPoisonID != 0 && skills == null)
        {
            skills = new List<SkillLvInfo.Function>(source_attr._pSkills);
            skills.AddRange(source_attr._pSkills1);
        }

        if (skills == null || target_attr.IsSceneObj)
            return;

        for (int i = 0; i < skills.Count; ++i)
        {
            if (skills[i].IsDOTSkill())
            {
                if (source_attr._iPoisonID != 0) //状態異常
                {
                    if (skills[i].id == source_attr._iPoisonID)
                    {
                        DOTController dotC = target.GetComponent<DOTController>();
                        if (!dotC)
                        {
                            dotC = target.AddComponent<DOTController>();
                        }
                        dotC.OnHurtWithDOT(TELRIRELMainController.Instance, skills[i], source_attr._iSkillID, source_attr, target_attr);
                        break;
                    }
                }  
                else
                {
                    DOTController dotC = target.GetComponent<DOTController>();
                    if (!dotC)
                    {
                        dotC = target.AddComponent<DOTController>();
                    }
                    dotC.OnHurtWithDOT(TELRIRELMainController.Instance, skills[i], source_attr._iSkillID, source_attr, target_attr);
                    break;
                }
            }
        }
        return;
    }
    

    /// <summary>
    /// Skills only. On the first debuff function found, the whole active skill list is handed once
    /// to the target's BuffController, which is added if absent.
    /// </summary>
    void _ExcuteDeBuffHit(GameObject target, AnimationEvent evt, BscFrameData frame_data, CharacterAttribute source_attr, CharacterAttribute target_attr, bool isSkill, SkillType skillType)
    {
        if (isSkill == false)
        {
            return;
        }

        List<SkillLvInfo.Function> skills = null;


        if (skillType == SkillType.Skill0)
        {
            skills = source_attr._pSkills;
        }
        else if (skillType == SkillType.Skill1)
        {
            skills = source_attr._pSkills1;
        }

        if (skills == null || target_attr.IsSceneObj)
            return;

        for (int i = 0; i < skills.Count; ++i)
        {
            if (skills[i].IsDeBuffSkill())
            {
                BuffController dotC = target.GetComponent<BuffController>();
                if (!dotC)
                {
                    dotC = target.AddComponent<BuffController>();
                }

                dotC.OnSkillBuff(skills, base.gameObject, true);
                break;
            }
        }
        return;
    }

    /// <summary>
    /// Rolls the chance in _fHitShieldValue[0] to add _fHitShieldRate of MaxDS to the attacker's
    /// DS. A chance of 0.25 and a rate of 0.1 with MaxDS 500 give +50 a quarter of the time.
    /// Skipped for a zero chance, no shield, or a broken shield.
    /// </summary>
    void _ExcuteShieldHit(CharacterAttribute source_attr)
    {
        if (source_attr._fHitShieldValue[0] <= 0 || source_attr.MaxDS == 0 || source_attr._bIsBreakDS)
            return;

        float newShield = (UnityEngine.Random.Range(0f, 1f) < source_attr._fHitShieldValue[0]) ? source_attr._fHitShieldRate * source_attr.MaxDS : 0f;
        source_attr.DS += (int)newShield;
    }

    /// <summary>
    /// Catch hit. The target is mounted on T_GP at local zero and rotated 90° about X. The hurt
    /// carries m_bMuso and this animation's speed, and damage scaled by _fDamageRate is floored at
    /// 1. The rate is IP5 percent (120 gives 1.2) without an AtkBuff factor. Damage reaches only
    /// targets with a CharController that is not IsOutStaget.
    /// </summary>
    bool _ExecuteCatchHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        CharacterAttribute attr = charAttr;
        CharAnimation ca = GetComponent<CharAnimation>();
        CharacterAttribute target_attr = target.GetComponent<CharacterAttribute>();
        CDamageInfo damageInfo = (attr.IsFriend || attr.IsEnemyPC) ?
            FightingFormula.ComputerDamage(attr, target_attr, frame_data.IP5 * 0.01f, ca.IsUsingAttackSkill(), ca.UsingSkillType()) :
            FightingFormula.ComputerDamageFromNPC(attr, target_attr, frame_data.IP5 * 0.01f, ca.IsUsingAttackSkill());

        damageInfo.m_iDSValue = FightingFormula.ComputerShieldDamage(ca, attr, target_attr, frame_data.IP7);

        damageInfo.m_pSender = this.gameObject;
        int dmg = damageInfo.m_iValue;
        if (_bPC || attr.IsEnemyPC)
        {
            dmg = (int)Mathf.Clamp(dmg * _fDamageRate, 1.0f, float.MaxValue);
        }
        damageInfo.m_iValue = dmg;

        CHurtInfo hurt_info = FightingFormula.ComputerHurtPose(attr, target_attr, frame_data);
        hurt_info.m_AttackerPos = this.transform.position;
        hurt_info.m_bMuso = ca.IsUsingAttackSkill();
        hurt_info.m_fAnimeSpeed *= ca.GetBscAnimationSpeed();
        target.transform.parent = transformTGP;
        target.transform.localPosition = Vector3.zero;

        if (target_attr._bPlayHitSFX)
        {
            target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
            if (dmg > 1)
            {
                target.SendMessage("OnHitWithColor", evt, SendMessageOptions.DontRequireReceiver);
            }
        }

        target.transform.parent = transformTGP;
        target.transform.localPosition = Vector3.zero;
        target.transform.localEulerAngles = new Vector3(90, 0, 0);
        target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);

        CharController charCtl = target.GetComponent<CharController>();
        if (charCtl != null)
        {
            if( !charCtl.IsOutStaget )
                target.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
        }
        if (target_attr._bPlayHitSound)
            _bPlayHitSound = true;
        return true;
    }

    /// <summary>
    /// Skips null, attribute-less or zero-HP targets, so fallen targets are not healed here. The
    /// amount comes from ComputerCurePoint using IP5.
    /// </summary>
    bool _ExecuteCure(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        if (target == null)
            return false;

        CharacterAttribute attr = charAttr;
        CharacterAttribute target_attr = target.GetComponent<CharacterAttribute>();
        if (target_attr == null || target_attr.HP == 0)
            return false;

        int curingPoint = FightingFormula.ComputerCurePoint(attr, target_attr, _pCharAnimetion.IsAttackSkill(), frame_data.IP5, _pCharAnimetion.UsingSkillType());
        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnApplyCure", curingPoint, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    bool _ExecuteAddSP(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        if (target == null)
            return false;

        CharacterAttribute attr = charAttr;
        CharacterAttribute target_attr = target.GetComponent<CharacterAttribute>();
        if (target_attr == null || target_attr.HP == 0)
            return false;

        // A negative IP5 grants its absolute value directly, so −30 gives 30 SP. Otherwise the
        // formula uses IP5.
        int addSPPoint = (frame_data.IP5 < 0) ? -frame_data.IP5 :
            FightingFormula.ComputerAddSPPoint(attr, target_attr, _pCharAnimetion.IsAttackSkill(), frame_data.IP5, _pCharAnimetion.UsingSkillType());
        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnApplyAddSP", addSPPoint, SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Projectile damage always uses ComputerDamage, with _fDamageRate scaling floored at 1 for
    /// _bPC or IsEnemyPC attackers.
    /// </summary>
    bool _ExecuteFlyItemHit(GameObject target, AnimationEvent evt, BscFrameData frame_data)
    {
        if (target == null)
            return false;

        CharacterAttribute attr = charAttr;

        CharacterAttribute target_attr = target.GetComponent<CharacterAttribute>();
        CharAnimation ca = GetComponent<CharAnimation>();
        if (target_attr == null || target_attr.HP == 0)
            return false;

        float damage_rate = frame_data.IP5 * 0.01f;
        CDamageInfo damageInfo = FightingFormula.ComputerDamage(attr, target_attr, damage_rate, _pCharAnimetion.IsAttackSkill(), _pCharAnimetion.UsingSkillType());
        damageInfo.m_iDSValue = FightingFormula.ComputerShieldDamage(ca, attr, target_attr, frame_data.IP7);
        damageInfo.m_pSender = this.gameObject;
        int dmg = damageInfo.m_iValue;
        if (_bPC || attr.IsEnemyPC)
        {
            dmg = (int)Mathf.Clamp(dmg * _fDamageRate, 1.0f, float.MaxValue);
        }
        damageInfo.m_iValue = dmg;

        CHurtInfo hurt_info = FightingFormula.ComputerHurtPose(attr, target_attr, frame_data);
        hurt_info.m_AttackerPos = this.transformAP.position;
        if (hurt_info.m_HurtState == CHurtInfo.HurtState.HITFLY)
            hurt_info.m_AttackerPos = this.transform.position;

        if (target_attr._bPlayHitSFX)
        {
            target.SendMessage("OnHitWithFlyItem", evt, SendMessageOptions.DontRequireReceiver);
        }

        // The hurt pose lands whenever an attack skill is in use. Otherwise it lands unless the
        // target is an invincible one hit with HITBACK, or a light attacker hits an IsHeavy target
        // with HITBACK. A light attacker's HITBACK on a heavy target without a skill therefore
        // sends OnIceBreak instead.
        if ((target_attr.Invincible <= 0 || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK) &&
            (attr.IsHeavy || !target_attr.IsHeavy || hurt_info.m_HurtState != CHurtInfo.HurtState.HITBACK) ||
            (ca != null && ca.IsUsingAttackSkill()))
        {
            target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            if( hurt_info.m_HurtState != CHurtInfo.HurtState.ICE)
                target.SendMessage("OnIceBreak");
        }
        CharController charCtl = target.GetComponent<CharController>();
        if (charCtl != null)
        {
            if( !charCtl.IsOutStaget )
                target.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
        }
        target.SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);

        if (target_attr._bPlayHitSound)
            _bPlayHitSound = true;
        return true;
    }

    /// <summary>
    /// Sets the heading and rotation directly, ignoring facing freezes and the scene-object check.
    /// </summary>
    public void CharLookTo(Vector3 v3)
    {
        _vMoveDirection = v3;
        transform.rotation = Quaternion.LookRotation(v3);
    }
}

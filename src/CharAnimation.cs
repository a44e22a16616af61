/*
 * Drives one fighting character's legacy Animation component and keeps its clips, combat flags and
 * root position in step. Actions enter through private handlers such as DidAttack, DidAttackSkill,
 * DidDodge and OnHurtWithEvent, which Unity can reach by name through SendMessage or animation
 * events. Each handler plays a clip whose name GetAnimationName resolved for the motion id given
 * to Init, starts a companion "_event" clip at the same speed, and stores the clip name in
 * _sAction. Update ticks timers, ends attacks and hit reactions once their clips run out, and
 * falls back to daze, move, dead-wait or wait loops when no action is running; LateUpdate pushes
 * the root back from obstacles and does the same for characters held under the T_GP child. Clips
 * move the APControl child, and ProcessArtMove folds that offset into the root, limited to a
 * boundary rectangle; Init has to run before any action, and BscAnimSpeed needs a base speed for
 * every clip that gets played.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.FightingRecord;



public class CharAnimation : AnimationHandler, ICharAnimation
{
    #region PRIVATEMEMBERS
    /// <summary>
    /// Clip names for each action, resolved from the motion id in Init and empty before it. Code
    /// that tests them with string.IsNullOrEmpty treats an empty name as an action this character
    /// has no clip for. The name chains in GetCurAnimEventName and GetCurAnimNum map them back to
    /// AnimeID values.
    /// </summary>
    private string anim_wait = string.Empty;
    private string anim_move = string.Empty;
    private string anim_in = string.Empty;
    private string anim_out = string.Empty;
    private string anim_dead = string.Empty;
    private string anim_dead_wait = string.Empty;
    private string anim_dead_revive = string.Empty;
    private string anim_hit = string.Empty;
    private string anim_hit_air_01 = string.Empty;
    private string anim_hit_air_02 = string.Empty;
    private string anim_hit_air_03 = string.Empty;
    private string anim_hit_air_04 = string.Empty;
    private string anim_hit_air_05 = string.Empty;
    private string anim_hit_03 = string.Empty;
    private string anim_hit_04 = string.Empty;
    private string anim_dodge = string.Empty;
    private string anim_atk_01 = string.Empty;
    private string anim_atk_02 = string.Empty;
    private string anim_atk_03 = string.Empty;
    private string anim_atk_04 = string.Empty;
    private string anim_atk_05 = string.Empty;
    private string anim_atk_05_caught = string.Empty;
    private string anim_win = string.Empty;
    private string anim_skill2 = string.Empty;
    private string anim_skill = string.Empty;
    private string anim_skill_caught = string.Empty;
    private string anim_muso = string.Empty;
    private string anim_muso_caught = string.Empty;
    private string anim_emo = string.Empty;
    private string anim_hit_spear_skill04 = string.Empty;
    private string anim_hit_punch_attack05 = string.Empty;
    private string anim_hit_punch_skill03 = string.Empty;
    private string anim_hit_punch_skill04 = string.Empty;
    private string anim_hit_heavy_attack05 = string.Empty;
    private string anim_shield_break = string.Empty;

    /// <summary>
    /// Base playback speed per clip name. Most play paths read it with the indexer, which throws
    /// KeyNotFoundException for a missing name, so every clip this class plays needs an entry; Init
    /// is the one place that checks ContainsKey first.
    /// </summary>
    public Dictionary<string, float> BscAnimSpeed = new Dictionary<string, float>();

    /// <summary>
    /// Name of the clip that currently defines the character's action, empty while idle.
    /// IsDoAction, the speed-change helpers, GetCurAnimEventName and the attack and hit timers all
    /// read it; OnEventAttackEnd and UpdateLoopAnimation clear it.
    /// </summary>
    private string _sAction = string.Empty;

    private RenderController _pRenderController = null;

    /// <summary>
    /// Collision radius in world units, recomputed in Start and Reset as the CharacterController
    /// radius (or orgRadius when there is none) times localScale.x; for example a controller radius
    /// of 0.5 on a model scaled by 0.1 gives 0.05.
    /// </summary>
    [HideInInspector]
    private float _fCharRadius = orgRadius;

    /// <summary>
    /// Weapon trail and drag components found in Start, all switched off there, then toggled one by
    /// one by name in OnEventTrail and OnEventDrag.
    /// </summary>
    XMotionTrail[] _XMotionTrails;
    XMotionDrag[] _XMotionDrags;

    /// <summary>
    /// Set in Start only when TELRIRELMainController.Instance exists. The recording and replay
    /// branches compare MainPC and MainPVPOpponent through it to pick which side a keyframe belongs
    /// to.
    /// </summary>
    TELRIRELMainController _pTELRIRELMaincontroller = null;

    /// <summary>
    /// Set by Init. Selects player behaviour in speed resets, death handling, the pause event
    /// filter, the hit-air pause and the collision rule in CheckCollider.
    /// </summary>
    private bool _bPC = false;
    public bool IsSpecialAI = false;

    /// <summary>
    /// Drag effect objects, each created at most once by BindDragSFX and then kept attached to the
    /// character.
    /// </summary>
    private GameObject _pDragAtk = null;
    private GameObject _pDragAtk2 = null;

    private Game.SkillType _iSkillType = Game.SkillType.None;
    /// <summary>
    /// Upper bound for the queued combo step in DidAttack; it matches the five cases that
    /// _PlayAttack can play.
    /// </summary>
    private int _iAtkSeqMax = 5;
    /// <summary>
    /// Speed factors multiplied together for attacks, skills and the win pose: clip speed =
    /// _fAtkSpeed * _fAtkSpeedBuff * base speed * _fInfluSpeed, so 1.2 * 1.0 * 0.9 * 1.0 plays at
    /// 1.08. _fHitSpeed is the hit-stop multiplier used by OnEventSpeed, and _fBscSpeed keeps the
    /// base speed of the clip last started so _ResetSpeed can rebuild the full speed.
    /// </summary>
    private float _fAtkSpeed = 1f;
    private float _fAtkSpeedBuff = 1f;
    private float _fHitSpeed = 1f;
    private float _fBscSpeed = 1f;
    private float _fInfluSpeed = 1;
    /// <summary>
    /// Minimum time, in seconds, that a HIT_BACK reaction is held; UpdateHit keeps the hit state
    /// until this has counted down and the hit clip has stopped.
    /// </summary>
    private float _fHitMaxTime = 0.3f;
    /// <summary>
    /// Area on the X and Z axes inside which ProcessArtMove lets clip motion move the root. The
    /// default covers -4 up to 4 on both axes; Init replaces it.
    /// </summary>
    private Rect _rBoundary = new Rect(-4f, -4f, 8f, 8f);

    /// <summary>
    /// Margin added to the radius when probing ahead of the motion in CheckCollider; with a radius
    /// of 0.05 the probe point sits 0.13 ahead.
    /// </summary>
    private float charSkinWidth = 0.08f;


    /// <summary>
    /// CharController and NPCController found by _SetCharController, or null when the object has
    /// neither. _GetCurrentSpeed reads all entries, while hurt and shield notifications go only to
    /// the first.
    /// </summary>
    private ICharController[] charController = null;
    private CharacterAttribute charAttr = null;

    [HideInInspector]
    public CapsuleCollider capsulecollider;

    /// <summary>
    /// Cache for the APControl property; it stays null until that property is read.
    /// </summary>
    private Transform _tAPControl = null;
    /// <summary>
    /// World position of APControl at the end of the last LateUpdate. CheckCollider subtracts it
    /// from the current position to get this frame's motion, and Init and InitPos seed it so that a
    /// placement is not read as motion.
    /// </summary>
    [HideInInspector]
    public Vector3 _LastPositionAP;

    /// <summary>
    /// The T_GP child and its last checked position. _TGPCollideCheck keeps the position in step
    /// with either the held character or APControl.
    /// </summary>
    private Transform _pTGP = null;
    private Vector3 _LastPositionTGP;

    /// <summary>
    /// Fetched from the main controller on the first LateUpdate where one exists; CheckCollider
    /// does nothing while it is null.
    /// </summary>
    [HideInInspector]
    public PathFinder _pPathFinder = null;

    /// <summary>
    /// Daze effect, created on first use by ShowDazeSFX and afterwards only shown or hidden.
    /// </summary>
    private GameObject _pDaze = null;

    private GameObject iceSFX;

    /// <summary>
    /// True from OnIceFreeze until OnIceBreak. The Animation component is disabled meanwhile, and
    /// IsLockMotion reports it so attacks, skills, dodges and emotes are refused.
    /// </summary>
    public bool IsIceFreeze = false;

    public float animationDummyAttribute;

    public GameObject MarkEarth;

    /// <summary>
    /// While true, the air-hit steps in OnEventHitAirNext skip playing clips so physics keeps the
    /// pose, and the follow callback started in OnRagdoll keeps running.
    /// </summary>
    bool _bPlayRagdoll;

    /// <summary>
    /// Set by OnDead and DidPose(DEAD); cleared by Reset, ReSetDeadState and DidRevive.
    /// </summary>
    bool _bDead;

    /// <summary>
    /// Action flags. _bAtk marks normal attacks and the revive clip, _bAtkSkill the skill and
    /// _bFeverSkill the fever skill; DidMusoSkill raises _bAtkSkill, _bFeverSkill and _bMusoSkill
    /// together. OnEventAttackEnd clears all of these, while _bMusoState changes only through
    /// MusoState.
    /// </summary>
    bool _bAtk;
    bool _bAtkSkill;
    bool _bFeverSkill;
    bool _bMusoSkill;
    bool _bMusoState;
    bool _bEmo;

    /// <summary>
    /// Set by OnBreakShield and cleared by OnResumeShield, OnDead and DidRevive; it can also be
    /// written through ShieldState.
    /// </summary>
    bool _bShieldBreak;

    /// <summary>
    /// Combo counters: _iAtkSeq is the step now playing and _iAtkSeqNow the highest step requested
    /// so far. OnEventAttackNext advances the first while it stays at or below the second, and
    /// _ResetNormalAttack sets both to 0.
    /// </summary>
    int _iAtkSeqNow;
    int _iAtkSeq;
    /// <summary>
    /// Countdown in seconds for non-player corpses. When it reaches zero, Update calls
    /// OnDeadDisplay(0.5f) half a second before the Destroy scheduled in OnDead: 2.5 s against 3 s,
    /// or 3 s against 3.5 s.
    /// </summary>
    float _fDeadDelayTime;
    /// <summary>
    /// Pending request to leave the stage. UpdateLoopAnimation hands it to DidOutStage once no
    /// action is running, and DidOutStage sets it again if the character is still busy.
    /// </summary>
    bool _bOutStage;
    /// <summary>
    /// Wanted enabled state of the APControl capsule. Catches switch the capsule off, and
    /// OnEventAttackEnd, OnEventHitAirEnd and DidRevive put this value back.
    /// </summary>
    bool _bAPCollider = false;

    /// <summary>
    /// _bHit stays true while a hit reaction runs; _fHitTime is the remaining minimum hold, counted
    /// down in UpdateHit.
    /// </summary>
    bool _bHit;
    float _fHitTime;

    /// <summary>
    /// Seconds of daze left, set from the hurt info in OnHurtWithEvent and counted down in
    /// UpdateHit; IsDaze is true while it is above zero.
    /// </summary>
    float _fDazeTime;

    /// <summary>
    /// Hit reaction states, whose order matters because the code compares them. HIT_BACK through
    /// HIT_AIR_STAND_UP is what CanHurtDodge accepts. HIT_CAUGHT_SPEAR_SKILL04 up to but not
    /// including HIT_MAX is what IsCaught and DidDodge treat as caught, and HIT_DAZE lies inside
    /// that range. DidAttackSkill refuses anything past HIT_BACK. Inserting a value shifts these
    /// ranges.
    /// </summary>
    public enum HitAnimeState
    {
        NONE,
        HIT_BACK,
        HIT_EARTHSHOCK,
        HIT_NOIZE,
        HIT_AIR_UP,
        HIT_AIR_STAY,
        HIT_AIR_DOWN,
        HIT_AIR_DOWN_WAIT,
        HIT_AIR_STAND_UP,
        HIT_CAUGHT_SPEAR_SKILL04,
        HIT_CAUGHT_PUNCH_ATTACK05,
        HIT_CAUGHT_PUNCH_SKILL03,
        HIT_CAUGHT_PUNCH_SKILL04,
        HIT_CAUGHT_HEAVY_ATTACK05,
        HIT_DAZE,
        HIT_MAX,
    };

    HitAnimeState _iHitAnime;
    /// <summary>
    /// Number of air-stay loops left before the fall. AIRCOMBO sets 2 and HITFLY sets 1, and
    /// OnEventHitAirNext decrements it on each stay step.
    /// </summary>
    int _iHitRollCount;
    /// <summary>
    /// Delay, in seconds, before the follow-up entry queued by _HitFeedBackEnd calls _ResetSpeed;
    /// OnEventNormalHit sets it to 0.1.
    /// </summary>
    float _fHitFeedBackTime;

    /// <summary>
    /// Invincibility raised by dodges, skills, catches, stage entries and exits, and revives.
    /// Invincible also reports _bMusoState, and CanCatch refuses invincible targets.
    /// </summary>
    bool _bBuffInvincible;

    /// <summary>
    /// Explicit ICharAnimation members. They return the same fields as the public GetHitAnimeState,
    /// IsUsingAttackSkill, IsUsingFeverSkill and the _bMusoSkill flag, so interface callers and
    /// direct callers see one state.
    /// </summary>
    HitAnimeState ICharAnimation.GetHitAnimeState()
    {
        return _iHitAnime;
    }

    bool ICharAnimation.IsAttackSkill()
    {
        // Also true during muso, since DidMusoSkill raises _bAtkSkill and _bFeverSkill as well.
        return _bAtkSkill || _bFeverSkill;
    }
    bool ICharAnimation.IsFeverSkill()
    {
        return _bFeverSkill;
    }
    bool ICharAnimation.IsMusoSkill()
    {
        return _bMusoSkill;
    }

    #endregion

    #region READONLYMEMBERS

    /// <summary>
    /// Mask of every layer except Character, Ragdoll and Treasure. Shifts bind tighter than ^, so
    /// each 1 &lt;&lt; layer bit is flipped off in -1, which has all bits set. The APControl layer
    /// stays in, so while attacking, CheckCollider can be blocked by other characters' APControl
    /// capsules.
    /// </summary>
    private static int characterLayerMask = -1 ^ 1 << LayerMask.NameToLayer("Character")
                                                ^ (1 << LayerMask.NameToLayer("Ragdoll")
                                                ^ 1 << LayerMask.NameToLayer("Treasure"));
    /// <summary>
    /// The same mask with the APControl bit also cleared. CheckCollider uses it outside attacks,
    /// and _TGPCollideCheck always uses it.
    /// </summary>
    private static int characterLayerMaskWithAP = -1 ^ 1 << LayerMask.NameToLayer("APControl")
                                                ^ 1 << LayerMask.NameToLayer("Character")
                                                ^ (1 << LayerMask.NameToLayer("Ragdoll")
                                                ^ 1 << LayerMask.NameToLayer("Treasure"));

    /// <summary>
    /// Radius used when the object has no CharacterController, before scaling by localScale.x.
    /// </summary>
    public static float orgRadius = 0.05f;

    /// <summary>
    /// Shared by every instance. While it is set, a player's air-hit sequence stops advancing in
    /// OnEventHitAirNext, and players ignore HITBACK, NOIZE and EARTHSHOCK hurts.
    /// </summary>
    public static bool pauseHitAirDownWait = false;

    #endregion


    #region PROPERTIES
    public float radius
    {
        get { return _fCharRadius; }
    }

    public bool IsRagdoll
    {
        get
        {
            return _bPlayRagdoll;
        }
    }

    /// <summary>
    /// On first access, searches the object and its active children for a transform named APControl
    /// and caches it. If none exists it returns null, and the many callers that read .position
    /// would then throw, so each character model needs this child.
    /// </summary>
    public Transform APControl
    {
        get
        {
            if (_tAPControl == null)
            {
                Transform[] models = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform model in models)
                {
                    if (model.name == "APControl")
                    {
                        _tAPControl = model;
                        break;
                    }
                }
            }
            return _tAPControl;
        }
    }

    /// <summary>
    /// Same lookup and caching for the T_GP child, under which caught characters are held during
    /// catch skills.
    /// </summary>
    Transform transformTGP
    {
        get
        {
            if (_pTGP == null)
            {
                Transform[] models = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform model in models)
                {
                    if (model.name == "T_GP")
                    {
                        _pTGP = model;
                        break;
                    }
                }
            }
            return _pTGP;
        }
    }

    /// <summary>
    /// Returns APControl rather than the root, because clips move APControl and ProcessArtMove only
    /// later folds that motion into the root.
    /// </summary>
    protected override Vector3 GetCurrentPos()
    {
        return APControl.position;
    }

    protected override Transform GetAPControl()
    {
        return APControl;
    }

    public override bool IsPC()
    {
        return _bPC;
    }

    /// <summary>
    /// Reports the live clip speed only while a normal attack or skill runs, and 1 otherwise.
    /// OnEventFlyItem and the skill star effect pass it on to effects and projectiles.
    /// </summary>
    protected override float GetAnimaitonSpeed()
    {
        if (_bAtk || _bAtkSkill || _bFeverSkill)
        {
            return animation[_sAction].speed;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Base speed of the current clip; throws when _sAction has no entry in BscAnimSpeed.
    /// </summary>
    public float GetBscAnimationSpeed()
    {
        return BscAnimSpeed[_sAction];
    }

    public HitAnimeState GetHitAnimeState()
    {
        return _iHitAnime;
    }

    public bool IsUsingAttackSkill()
    {
        return _bAtkSkill || _bFeverSkill;
    }

    public bool IsUsingFeverSkill()
    {
        return _bFeverSkill;
    }

    public Game.SkillType UsingSkillType()
    {
        return _iSkillType;
    }

    public int MotionID
    {
        get { return _iMotionID; }
    }

    /// <summary>
    /// Highest move speed reported by any attached controller, or 0 when there are none;
    /// UpdateLoopAnimation switches to the move loop above 0.1.
    /// </summary>
    float _GetCurrentSpeed()
    {
        float currentSpeed = 0f;
        if (charController != null)
        {
            foreach (ICharController icontroller in charController)
            {
                if (icontroller.GetMoveSpeed() > currentSpeed)
                    currentSpeed = icontroller.GetMoveSpeed();
            }
        }
        return currentSpeed;
    }

    public bool EmoState
    {
        get
        {
            return _bEmo;
        }
    }

    public bool ShieldState
    {
        get { return _bShieldBreak; }
        set { _bShieldBreak = value; }
    }

    public bool AtkState
    {
        get
        {
            return _bAtk;
        }
    }

    public bool Invincible
    {
        get
        {
            return _bBuffInvincible || _bMusoState;
        }
    }

    /// <summary>
    /// Busy means the current clip is playing, any hit state is set, or the win pose is current.
    /// The win pose counts even if its clip is no longer playing, so the idle loops stay off until
    /// OnEventAttackEnd clears _sAction.
    /// </summary>
    public bool IsDoAction()
    {
        if (animation.IsPlaying(_sAction) || _iHitAnime != HitAnimeState.NONE || _sAction == anim_win)
        {
            return true;
        }
        return false;
    }

    public bool IsWalking()
    {
        return animation.IsPlaying(anim_move);
    }

    /// <summary>
    /// Returns true while standing, walking or in a normal attack. Returns false during skills, hit
    /// reactions, dodges and stage clips.
    /// </summary>
    public bool CanDOTHurt()
    {
        if (animation.IsPlaying(anim_wait) || animation.IsPlaying(anim_move) || (_bAtk && !IsUsingAttackSkill()))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True while the entry or exit clip plays; an empty name counts as no such clip.
    /// </summary>
    public bool IsInOutStage()
    {
        if (!string.IsNullOrEmpty(anim_in) && animation.IsPlaying(anim_in))
        {
            return true;
        }

        if (!string.IsNullOrEmpty(anim_out) && animation.IsPlaying(anim_out))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only raises the flag; the exit itself runs later through UpdateLoopAnimation and
    /// DidOutStage.
    /// </summary>
    public void DoOutStage()
    {
        _bOutStage = true;
    }

    /// <summary>
    /// A character can be caught only when it is neither invincible nor dead. If it has a parent,
    /// its root must also carry a networkView.
    /// </summary>
    public bool CanCatch()
    {
        if (Invincible || _bDead)
        {
            return false;
        }

        if (gameObject.transform.parent != null && transform.root.networkView == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True for any hit state from HIT_BACK through HIT_AIR_STAND_UP. False when there is no hit or
    /// when the character is caught.
    /// </summary>
    public bool CanHurtDodge()
    {
        return _iHitAnime != HitAnimeState.NONE && _iHitAnime <= HitAnimeState.HIT_AIR_STAND_UP;
    }

    /// <summary>
    /// The fifth attack counts as a catch only when the character has a catch follow-up clip; the
    /// catch clips themselves always count. An empty _sAction returns false first.
    /// </summary>
    public bool IsUsingCatchSkill()
    {
        if (string.IsNullOrEmpty(_sAction))
        {
            return false;
        }

        if (_sAction == anim_atk_05 && !string.IsNullOrEmpty(anim_atk_05_caught))
        {
            return true;
        }

        if (_sAction == anim_atk_05_caught || _sAction == anim_skill_caught)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Caught means any state from HIT_CAUGHT_SPEAR_SKILL04 up to HIT_MAX, which also covers
    /// HIT_DAZE.
    /// </summary>
    public bool IsCaught()
    {
        if (_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04 && _iHitAnime < HitAnimeState.HIT_MAX)
        {
            return true;
        }
        return false;
    }

    public bool IsDaze()
    {
        return _fDazeTime > 0f;
    }

    /// <summary>
    /// Daze or ice. DidAttack, DidAttackSkill, DidFeverSkill, DidDodge and DidEmo refuse to start
    /// while it is true.
    /// </summary>
    public bool IsLockMotion
    {
        get
        {
            return IsDaze() || IsIceFreeze;
        }
    }

    /// <summary>
    /// Current attack speed, for example 1.2 attack * 1.5 buff * 0.9 base * 1.0 influence = 1.62.
    /// Throws when _sAction has no BscAnimSpeed entry.
    /// </summary>
    public float RealAttackSpeed
    {
        get
        {
            return _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[_sAction] * _fInfluSpeed;
        }
    }

    public bool IsDodge()
    {
        if (!string.IsNullOrEmpty(anim_dodge) && animation.IsPlaying(anim_dodge))
        {
            return true;
        }
        return false;
    }

    public bool Dead
    {
        get
        {
            return _bDead;
        }
    }

    public void SetAtkSpeed(float atk_speed)
    {
        _fAtkSpeed = atk_speed;
    }

    public float InfluSpeed
    {
        get
        {
            return _fInfluSpeed;
        }
        set
        {
            _fInfluSpeed = value;
        }
    }

    /// <summary>
    /// Buffs stack by multiplying: 1.0, then 1.2, then 0.5 leaves 0.6, so removing a buff needs its
    /// reciprocal. The new factor reaches clips when the next attack starts or a speed reset runs.
    /// </summary>
    public void UpdateAtkSpeedBuff(float atk_speed)
    {
        _fAtkSpeedBuff *= atk_speed;
    }

    /// <summary>
    /// Scales the move clip's current speed, so repeated calls compound; SetMoveSpeedBuff below
    /// replaces the speed instead.
    /// </summary>
    public void UpdateMoveSpeedBuff(float move_speed)
    {
        if (!string.IsNullOrEmpty(anim_move))
        {
            animation[anim_move].speed *= move_speed;
        }
    }

    public void SetMoveSpeedBuff(float move_speed)
    {
        if (!string.IsNullOrEmpty(anim_move))
        {
            animation[anim_move].speed = move_speed;
        }
    }

    /// <summary>
    /// Name of the current attack or skill clip, or empty when none runs.
    /// </summary>
    public string GetAtkPoseName()
    {
        if (_bAtk || _bAtkSkill || _bFeverSkill)
        {
            return _sAction;
        }

        return string.Empty;
    }

    /// <summary>
    /// animation[anim_in] is null when no clip has that name, which gives 0.
    /// </summary>
    public float GetInStagePoseLength()
    {
        if (animation[anim_in])
        {
            return animation[anim_in].length;
        }

        return 0f;
    }

    /// <summary>
    /// Maps the current clip back to its event clip name by comparing it with each resolved name in
    /// turn. The first match wins, so if two actions share a clip the earlier one in this chain is
    /// reported; null comes back when nothing matches. OnEventSpeed and _ChangeAnimationSpeed
    /// append "_event" to the result.
    /// </summary>
    public string GetCurAnimEventName()
    {
        int realMotionID = _iMotionID;

        if (_sAction == anim_wait)
        {
            return GetAnimationEventName((int)AnimeID.WAIT, realMotionID);
        }
        else if (_sAction == anim_move)
        {
            return GetAnimationEventName((int)AnimeID.MOVE, realMotionID);
        }
        else if (_sAction == anim_in)
        {
            return GetAnimationEventName((int)AnimeID.IN, realMotionID);
        }
        else if (_sAction == anim_out)
        {
            return GetAnimationEventName((int)AnimeID.OUT, realMotionID);
        }
        else if (_sAction == anim_dead)
        {
            return GetAnimationEventName((int)AnimeID.DEAD, realMotionID);
        }
        else if (_sAction == anim_dead_wait)
        {
            return GetAnimationEventName((int)AnimeID.DEAD_WAIT, realMotionID);
        }
        else if (_sAction == anim_dead_revive)
        {
            return GetAnimationEventName((int)AnimeID.DEAD_REVIVE, realMotionID);
        }
        else if (_sAction == anim_hit)
        {
            return GetAnimationEventName((int)AnimeID.HIT, realMotionID);
        }
        else if (_sAction == anim_hit_air_01)
        {
            return GetAnimationEventName((int)AnimeID.HIT_AIR_01, realMotionID);
        }
        else if (_sAction == anim_hit_air_02)
        {
            return GetAnimationEventName((int)AnimeID.HIT_AIR_02, realMotionID);
        }
        else if (_sAction == anim_hit_air_03)
        {
            return GetAnimationEventName((int)AnimeID.HIT_AIR_03, realMotionID);
        }
        else if (_sAction == anim_hit_air_04)
        {
            return GetAnimationEventName((int)AnimeID.HIT_AIR_04, realMotionID);
        }
        else if (_sAction == anim_hit_air_05)
        {
            return GetAnimationEventName((int)AnimeID.HIT_AIR_05, realMotionID);
        }
        else if (_sAction == anim_hit_03)
        {
            return GetAnimationEventName((int)AnimeID.HIT_SOUND, realMotionID);
        }
        else if (_sAction == anim_hit_04)
        {
            return GetAnimationEventName((int)AnimeID.HIT_QUAKE, realMotionID);
        }
        else if (_sAction == anim_dodge)
        {
            return GetAnimationEventName((int)AnimeID.DODGE, realMotionID);
        }
        else if (_sAction == anim_atk_01)
        {
            return GetAnimationEventName((int)AnimeID.ATTACK_01, realMotionID);
        }
        else if (_sAction == anim_atk_02)
        {
            return GetAnimationEventName((int)AnimeID.ATTACK_02, realMotionID);
        }
        else if (_sAction == anim_atk_03)
        {
            return GetAnimationEventName((int)AnimeID.ATTACK_03, realMotionID);
        }
        else if (_sAction == anim_atk_04)
        {
            return GetAnimationEventName((int)AnimeID.ATTACK_04, realMotionID);
        }
        else if (_sAction == anim_atk_05)
        {
            return GetAnimationEventName((int)AnimeID.ATTACK_05, realMotionID);
        }
        else if (_sAction == anim_atk_05_caught)
        {
            return GetAnimationEventName((int)AnimeID.ATTACK_CATCH, realMotionID);
        }
        else if (_sAction == anim_skill)
        {
            return GetAnimationEventName((int)AnimeID.SKILL, realMotionID);
        }
        else if (_sAction == anim_skill_caught)
        {
            return GetAnimationEventName((int)AnimeID.SKILL_CATCH, realMotionID);
        }
        else if (_sAction == anim_muso)
        {
            return GetAnimationEventName((int)AnimeID.MUSO, realMotionID);
        }
        else if (_sAction == anim_muso_caught)
        {
            return GetAnimationEventName((int)AnimeID.MUSO_CATCH, realMotionID);
        }
        else if (_sAction == anim_emo)
        {
            return GetAnimationEventName((int)AnimeID.EMO, realMotionID);
        }
        else if (_sAction == anim_hit_spear_skill04)
        {
            return GetAnimationEventName((int)AnimeID.CAUGHT_SPEAR_SKILL_04, realMotionID);
        }
        else if (_sAction == anim_hit_punch_attack05)
        {
            return GetAnimationEventName((int)AnimeID.CAUGHT_PUNCH_ATTACK_05, realMotionID);
        }
        else if (_sAction == anim_hit_punch_skill03)
        {
            return GetAnimationEventName((int)AnimeID.CAUGHT_PUNCH_SKILL_03, realMotionID);
        }
        else if (_sAction == anim_hit_punch_skill04)
        {
            return GetAnimationEventName((int)AnimeID.CAUGHT_PUNCH_SKILL_04, realMotionID);
        }
        else if (_sAction == anim_hit_heavy_attack05)
        {
            return GetAnimationEventName((int)AnimeID.CAUGHT_HEAVY_ATTACK_05, realMotionID);
        }
        else if (_sAction == anim_win)
        {
            return GetAnimationEventName((int)AnimeID.WIN, realMotionID);
        }
        else if (_sAction == anim_skill2)
        {
            return GetAnimationEventName((int)AnimeID.SKILL2, realMotionID);
        }
        else if (_sAction == anim_shield_break)
        {
            return GetAnimationEventName((int)AnimeID.SHIELD, realMotionID);
        }

        return null;
    }

    /// <summary>
    /// Same chain as GetCurAnimEventName, but it returns the AnimeID number, or -1 when the current
    /// clip matches no resolved name.
    /// </summary>
    public int GetCurAnimNum()
    {
        int realMotionID = _iMotionID;

        if (_sAction == anim_wait)
            return (int)AnimeID.WAIT;
        else if (_sAction == anim_move)
            return (int)AnimeID.MOVE;
        else if (_sAction == anim_in)
            return (int)AnimeID.IN;
        else if (_sAction == anim_out)
            return (int)AnimeID.OUT;
        else if (_sAction == anim_dead)
            return (int)AnimeID.DEAD;
        else if (_sAction == anim_dead_wait)
            return (int)AnimeID.DEAD_WAIT;
        else if (_sAction == anim_dead_revive)
            return (int)AnimeID.DEAD_REVIVE;
        else if (_sAction == anim_hit)
            return (int)AnimeID.HIT;
        else if (_sAction == anim_hit_air_01)
            return (int)AnimeID.HIT_AIR_01;
        else if (_sAction == anim_hit_air_02)
            return (int)AnimeID.HIT_AIR_02;
        else if (_sAction == anim_hit_air_03)
            return (int)AnimeID.HIT_AIR_03;
        else if (_sAction == anim_hit_air_04)
            return (int)AnimeID.HIT_AIR_04;
        else if (_sAction == anim_hit_air_05)
            return (int)AnimeID.HIT_AIR_05;
        else if (_sAction == anim_hit_03)
            return (int)AnimeID.HIT_SOUND;
        else if (_sAction == anim_hit_04)
            return (int)AnimeID.HIT_QUAKE;
        else if (_sAction == anim_dodge)
            return (int)AnimeID.DODGE;
        else if (_sAction == anim_atk_01)
            return (int)AnimeID.ATTACK_01;
        else if (_sAction == anim_atk_02)
            return (int)AnimeID.ATTACK_02;
        else if (_sAction == anim_atk_03)
            return (int)AnimeID.ATTACK_03;
        else if (_sAction == anim_atk_04)
            return (int)AnimeID.ATTACK_04;
        else if (_sAction == anim_atk_05)
            return (int)AnimeID.ATTACK_05;
        else if (_sAction == anim_atk_05_caught)
            return (int)AnimeID.ATTACK_CATCH;
        else if (_sAction == anim_skill)
            return (int)AnimeID.SKILL;
        else if (_sAction == anim_skill_caught)
            return (int)AnimeID.SKILL_CATCH;
        else if (_sAction == anim_muso)
            return (int)AnimeID.MUSO;
        else if (_sAction == anim_muso_caught)
            return (int)AnimeID.MUSO_CATCH;
        else if (_sAction == anim_emo)
            return (int)AnimeID.EMO;
        else if (_sAction == anim_hit_spear_skill04)
            return (int)AnimeID.CAUGHT_SPEAR_SKILL_04;
        else if (_sAction == anim_hit_punch_attack05)
            return (int)AnimeID.CAUGHT_PUNCH_ATTACK_05;
        else if (_sAction == anim_hit_punch_skill03)
            return (int)AnimeID.CAUGHT_PUNCH_SKILL_03;
        else if (_sAction == anim_hit_punch_skill04)
            return (int)AnimeID.CAUGHT_PUNCH_SKILL_04;
        else if (_sAction == anim_hit_heavy_attack05)
            return (int)AnimeID.CAUGHT_HEAVY_ATTACK_05;
        else if (_sAction == anim_win)
            return (int)AnimeID.WIN;
        else if (_sAction == anim_skill2)
            return (int)AnimeID.SKILL2;
        else if (_sAction == anim_shield_break)
            return (int)AnimeID.SHIELD;

        return -1;
    }
    #endregion


    #region UNITY
    /// <summary>
    /// When a player character is destroyed, PauseController.timeScale takes Time.timeScale while
    /// CardTextureDisplay.IsOpenBox is set, and 1 otherwise. Pending Invoke calls are then
    /// cancelled and MRelease.ClearAllObjectPoint runs for this component.
    /// </summary>
    void OnDestroy()
    {
        if (IsPC())
        {
            if (CardTextureDisplay.IsOpenBox)
                PauseController.timeScale = Time.timeScale;
            else
                PauseController.timeScale = 1;
        }

        _pPathFinder = null;
        this.CancelInvoke();
        MRelease.ClearAllObjectPoint(this);
    }


    /// <summary>
    /// Puts the object and all its children, inactive ones included, on the Character layer. It
    /// makes sure a RagdollController exists and detaches the ragdoll when ragdolls are off or
    /// lowEndMode is above 2.
    /// </summary>
    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Character");
        foreach (Transform trans in gameObject.GetComponentsInChildren<Transform>(true))
            trans.gameObject.layer = gameObject.layer;

        if (!GetComponent<RagdollController>())
        {
            gameObject.AddComponent<RagdollController>();
        }
        if (!GameSettings.UseRagdoll || GameApp.lowEndMode > 2)
        {
            GetComponent<RagdollController>().DetachRagdoll();
        }

        InitCameraShake();
        // The Reference and APControl helpers lose their renderer and mesh filter, leaving bare
        // transforms that still carry position.
        Transform[] models = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < models.Length; i++)
            if (models[i].name == "Reference" || models[i].name == "APControl")
            {
                if (models[i].renderer)
                    DestroyImmediate(models[i].renderer);
                if (models[i].GetComponent<MeshFilter>())
                    DestroyImmediate(models[i].GetComponent<MeshFilter>());
            }
    }

    /// <summary>
    /// Collects whichever of CharController and NPCController exist, in that order, so
    /// charController[0] is the CharController when both are present.
    /// </summary>
    void _SetCharController()
    {
        List<ICharController> icontrollerList = new List<ICharController>();
        if (GetComponent<CharController>())
            icontrollerList.Add(GetComponent<CharController>());
        if (GetComponent<NPCController>())
            icontrollerList.Add(GetComponent<NPCController>());

        charController = icontrollerList.Count > 0 ? icontrollerList.ToArray() : null;
    }

    /// <summary>
    /// Finishes setup after the component is enabled: finds the main controller, computes the
    /// radius, wires NPC and shadow parts, detaches ragdolls for players and friends, ensures a
    /// RenderController and switches all trails and drags off.
    /// </summary>
    void Start()
    {
        if (TELRIRELMainController.Instance)
        {
            _pTELRIRELMaincontroller = GameObject.Find("MainController").GetComponent<TELRIRELMainController>();
        }

        // AlwaysAnimate keeps clips, and so their animation events, running while the character is
        // off screen.
        animation.cullingType = AnimationCullingType.AlwaysAnimate;

        // char controller
        _SetCharController();
        // character radius
        CharacterController controller = gameObject.GetComponent<CharacterController>();
        _fCharRadius = (controller ? controller.radius : orgRadius) * transform.localScale.x;

        // Non-player characters get their NPCController enabled and the Blob shadow under
        // APControl shown at APControl's origin.
        if (!_bPC)
        {
            // enable npc attitude
            if (GetComponent<NPCController>())
                GetComponent<NPCController>().enabled = true;
            // shadow setting
            if (APControl.FindChild("Blob"))
            {
                APControl.FindChild("Blob").gameObject.SetActive(true);
                APControl.FindChild("Blob").localPosition = Vector3.zero;
            }
        }

        charAttr = GetComponent<CharacterAttribute>();

        // ragdoll setting
        if (_bPC || charAttr.IsFriend)
        {
            if (GetComponent<RagdollController>())
                GetComponent<RagdollController>().DetachRagdoll();
        }

        _bPlayRagdoll = false;

        // Cancels any OnDamage call still pending through Invoke on the DOTController.
        if (GetComponent<DOTController>())
        {
            GetComponent<DOTController>().CancelInvoke("OnDamage");
        }

        // The RenderController is added when missing and set to normal display; OnEventTwinkle,
        // OnHitWithColor and OnStopSkillInvincible use it.
        if (_pRenderController == null)
        {
            _pRenderController = gameObject.AddComponent<RenderController>();
        }
        _pRenderController.OnNormalDisplay();

        _XMotionTrails = GetComponentsInChildren<XMotionTrail>();
        for (int i = 0; i < _XMotionTrails.Length; i++)
            _XMotionTrails[i].m_turnOn = false;

        _XMotionDrags = GetComponentsInChildren<XMotionDrag>();
        for (int i = 0; i < _XMotionDrags.Length; i++)
            _XMotionDrags[i].m_turnOn = false;

        _fInfluSpeed = 1f;
    }

    /// <summary>
    /// Sets the player flag, the motion id and the boundary, resolves every action's clip name for
    /// that motion id, and starts the wait clip. It has to run before any action, because until
    /// then every clip name is empty.
    /// </summary>
    public void Init(bool ispc, int motion_id, Rect boundary)
    {
        _bPC = ispc;
        _iMotionID = motion_id;
        _LastPositionAP = transform.position;
        _rBoundary = boundary;

        if (_bPC)
        {
            InitSound(3);
        }
        else
        {
            InitSound(3);
        }

        anim_wait = GetAnimationName((int)AnimeID.WAIT, motion_id);
        anim_move = GetAnimationName((int)AnimeID.MOVE, motion_id);
        anim_in = GetAnimationName((int)AnimeID.IN, motion_id);
        anim_out = GetAnimationName((int)AnimeID.OUT, motion_id);
        anim_dead = GetAnimationName((int)AnimeID.DEAD, motion_id);
        anim_dead_wait = GetAnimationName((int)AnimeID.DEAD_WAIT, motion_id);
        anim_dead_revive = GetAnimationName((int)AnimeID.DEAD_REVIVE, motion_id);
        anim_hit = GetAnimationName((int)AnimeID.HIT, motion_id);
        anim_hit_air_01 = GetAnimationName((int)AnimeID.HIT_AIR_01, motion_id);
        anim_hit_air_02 = GetAnimationName((int)AnimeID.HIT_AIR_02, motion_id);
        anim_hit_air_03 = GetAnimationName((int)AnimeID.HIT_AIR_03, motion_id);
        anim_hit_air_04 = GetAnimationName((int)AnimeID.HIT_AIR_04, motion_id);
        anim_hit_air_05 = GetAnimationName((int)AnimeID.HIT_AIR_05, motion_id);
        anim_hit_03 = GetAnimationName((int)AnimeID.HIT_SOUND, motion_id);
        anim_hit_04 = GetAnimationName((int)AnimeID.HIT_QUAKE, motion_id);
        anim_dodge = GetAnimationName((int)AnimeID.DODGE, motion_id);
        anim_atk_01 = GetAnimationName((int)AnimeID.ATTACK_01, motion_id);
        anim_atk_02 = GetAnimationName((int)AnimeID.ATTACK_02, motion_id);
        anim_atk_03 = GetAnimationName((int)AnimeID.ATTACK_03, motion_id);
        anim_atk_04 = GetAnimationName((int)AnimeID.ATTACK_04, motion_id);
        anim_atk_05 = GetAnimationName((int)AnimeID.ATTACK_05, motion_id);
        anim_atk_05_caught = GetAnimationName((int)AnimeID.ATTACK_CATCH, motion_id);
        anim_skill = GetAnimationName((int)AnimeID.SKILL, motion_id);
        anim_win = GetAnimationName((int)AnimeID.WIN, motion_id);
        anim_skill2 = GetAnimationName((int)AnimeID.SKILL2, motion_id);
        anim_skill_caught = GetAnimationName((int)AnimeID.SKILL_CATCH, motion_id);
        anim_muso = GetAnimationName((int)AnimeID.MUSO, motion_id);
        anim_muso_caught = GetAnimationName((int)AnimeID.MUSO_CATCH, motion_id);
        anim_emo = GetAnimationName((int)AnimeID.EMO, motion_id);
        anim_hit_spear_skill04 = GetAnimationName((int)AnimeID.CAUGHT_SPEAR_SKILL_04, motion_id);
        anim_hit_punch_attack05 = GetAnimationName((int)AnimeID.CAUGHT_PUNCH_ATTACK_05, motion_id);
        anim_hit_punch_skill03 = GetAnimationName((int)AnimeID.CAUGHT_PUNCH_SKILL_03, motion_id);
        anim_hit_punch_skill04 = GetAnimationName((int)AnimeID.CAUGHT_PUNCH_SKILL_04, motion_id);
        anim_hit_heavy_attack05 = GetAnimationName((int)AnimeID.CAUGHT_HEAVY_ATTACK_05, motion_id);
        anim_shield_break = GetAnimationName((int)AnimeID.SHIELD, motion_id);

        // The wait clip plays only if it exists, and its base speed is applied only when
        // BscAnimSpeed already holds it, so that dictionary should be filled before Init.
        if (animation[anim_wait])
        {
            if (BscAnimSpeed.ContainsKey(anim_wait))
            {
                animation[anim_wait].speed = BscAnimSpeed[anim_wait];
                _fBscSpeed = BscAnimSpeed[anim_wait];
            }
            _sAction = anim_wait;
            animation.Play(anim_wait);
        }
    }

    /// <summary>
    /// Moves the root and seeds _LastPositionAP together, so the next CheckCollider does not read
    /// the jump as motion to undo.
    /// </summary>
    public void InitPos(Vector3 pos)
    {
        transform.position = _LastPositionAP = pos;
    }

    /// <summary>
    /// Gives APControl a trigger capsule on the APControl layer plus a kinematic Rigidbody without
    /// gravity, since Unity needs a Rigidbody on one side for trigger contacts on moving colliders.
    /// The capsule lies along Z (direction 2), with its centre 0.15 forward, radius 0.1 and height
    /// 0.6. A second call returns at once while the capsule exists.
    /// </summary>
    public void InitAPCollider()
    {
        if (capsulecollider != null)
        {
            return;
        }

        // apcontrol layer
        APControl.gameObject.layer = LayerMask.NameToLayer("APControl");
        // rigidbody
        APControl.gameObject.AddComponent<Rigidbody>().useGravity = false;
        APControl.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        // capsule collider
        APControl.gameObject.AddComponent<CapsuleCollider>();
        CapsuleCollider cdr = APControl.GetComponent<CapsuleCollider>();
        cdr.direction = 2;
        cdr.center = new Vector3(0f, 0f, 0.15f);
        cdr.radius = 0.1f;
        cdr.height = 0.6f;
        cdr.isTrigger = true;

        capsulecollider = cdr;

        _bAPCollider = true;
    }

    /// <summary>
    /// Destroys the capsule and the Rigidbody, which takes effect at the end of the frame.
    /// _bAPCollider is cleared so later restores keep the capsule off.
    /// </summary>
    public void RemoveAPCollider()
    {
        if (capsulecollider)
        {
            Destroy(capsulecollider);
        }
        if (APControl.rigidbody)
        {
            Destroy(APControl.rigidbody);
        }

        _bAPCollider = false;
    }

    /// <summary>
    /// Records the wanted state in _bAPCollider, which later restores reuse. When enabling, it also
    /// moves the capsule's object back to the APControl layer.
    /// </summary>
    public void EnableAPCollider(bool enable)
    {
        if (capsulecollider == null)
        {
            return;
        }

        _bAPCollider = enable;
        capsulecollider.enabled = enable;

        if (enable && capsulecollider.gameObject.layer != LayerMask.NameToLayer("APControl"))
        {
            capsulecollider.gameObject.layer = LayerMask.NameToLayer("APControl");
        }
    }

    /// <summary>
    /// Returns the character to a neutral state at the end of a fight through Reset.
    /// </summary>
    public void OnFightingEnd()
    {
        Reset();
    }
    /// <summary>
    /// Clears only the dead flag, leaving hit state, clip and collider unchanged.
    /// </summary>
    public void ReSetDeadState()
    {
        _bDead = false;
    }

    /// <summary>
    /// Recomputes controllers and radius, clears dead and hit state, and ends any action through
    /// OnEventAttackEnd. Unity also calls a method named Reset in the editor when the component is
    /// added or reset.
    /// </summary>
    void Reset()
    {
        animation.cullingType = AnimationCullingType.AlwaysAnimate;

        _SetCharController();
        CharacterController controller = gameObject.GetComponent<CharacterController>();
        _fCharRadius = (controller ? controller.radius : orgRadius) * transform.localScale.x;

        _bDead = false;
        _iHitAnime = HitAnimeState.NONE;
        _bHit = false;

        OnEventAttackEnd();
    }

    /// <summary>
    /// Creates each drag effect once, only when its name is non-empty and none exists yet. The
    /// effect is attached to this character when it carries an AttachBonePosition.
    /// </summary>
    public void BindDragSFX(string weapon_sfx, string drag_sfx, string drag_sfx_2)
    {
        if (!_pDragAtk && !string.IsNullOrEmpty(drag_sfx))
        {
            _pDragAtk = CreateMySFX(drag_sfx);
            if (_pDragAtk != null)
            {
                AttachBonePosition attacher = _pDragAtk.GetComponent<AttachBonePosition>();
                if (attacher)
                {
                    attacher.Target = gameObject;
                    attacher.Attach();
                }
            }
        }

        if (!_pDragAtk2 && !string.IsNullOrEmpty(drag_sfx_2))
        {
            _pDragAtk2 = CreateMySFX(drag_sfx_2);
            if (_pDragAtk2 != null)
            {
                AttachBonePosition attacher = _pDragAtk2.GetComponent<AttachBonePosition>();
                if (attacher)
                {
                    attacher.Target = gameObject;
                    attacher.Attach();
                }
            }
        }
    }

    #endregion

    #region UPDATES
    /// <summary>
    /// Per-frame order: corpse timer, delayed calls, shield, then attack end, hit end, emote end
    /// and finally the idle loop. This way the loop sees the flags the earlier steps just cleared.
    /// </summary>
    void Update()
    {
        // Only for non-player corpses with a delay set in OnDead.
        if (_bDead && !_bPC && _fDeadDelayTime > 0f)
        {
            _fDeadDelayTime -= Time.deltaTime;
            if (_fDeadDelayTime <= 0f)
            {
                _pRenderController.OnDeadDisplay(0.5f);
            }
        }

        // Ticks the delayed calls added by hit feedback. A due entry is removed before its
        // callback runs, and i is stepped back so the next entry is not skipped. A callback may
        // add an entry (as _HitFeedBackEnd does) or clear the whole list (as _ResetSpeed does);
        // Count is read on every pass, so the loop then picks up the new entry or stops.
        for (int i = 0; i < m_listDelayFuntion.Count; i++)
        {
            CDelayFunction delayFun = m_listDelayFuntion[i];
            delayFun.fTime += Time.deltaTime;
            if (delayFun.fTime >= delayFun.fActiveTime)
            {
                if (delayFun.OnHitFeedBack != null)
                {
                    m_listDelayFuntion.RemoveAt(i);
                    i--;
                    delayFun.OnHitFeedBack();
                }
            }
        }

        // charAttr is set only in Start, so the shield is not updated before then.
        if (charAttr)
        {
            charAttr.UpdateShield();
        }

        UpdateAttack();
        UpdateHit();
        UpdateEmo();
        UpdateLoopAnimation();
    }

    /// <summary>
    /// Attack, skill and dodge clips play in ClampForever, so they hold their last frame instead of
    /// stopping. The action ends here once normalizedTime passes 1, that is after one full play at
    /// whatever speed.
    /// </summary>
    void UpdateAttack()
    {
        if (_bAtk || _bAtkSkill || _bFeverSkill)
        {
            if (animation[_sAction].normalizedTime > 1f)
            {
                OnEventAttackEnd();
            }
        }
        else if (IsDodge())
        {
            if (animation[anim_dodge].normalizedTime > 1f)
            {
                OnEventAttackEnd();
            }
        }
    }

    /// <summary>
    /// A hit reaction ends only when its clip has stopped and _fHitTime has run out. Ground hits
    /// and stand-up then release movement, facing and drags (unless an attack has started
    /// meanwhile) and clear the hit state. Air states stay until animation events advance them.
    /// </summary>
    void UpdateHit()
    {
        if (_bHit)
        {
            // _fHitTime keeps falling while the clip plays. HIT_BACK starts at 0.3, so a 0.5 s
            // clip covers the hold by itself, while a 0.2 s clip leaves 0.1 s more.
            if (animation.IsPlaying(_sAction) || _fHitTime > 0f)
            {
                _fHitTime -= Time.deltaTime;
            }
            else if (_iHitAnime == HitAnimeState.HIT_BACK || _iHitAnime == HitAnimeState.HIT_EARTHSHOCK || _iHitAnime == HitAnimeState.HIT_NOIZE || _iHitAnime == HitAnimeState.HIT_AIR_STAND_UP)
            {
                if (!_bAtk && !_bAtkSkill && !_bFeverSkill)
                {
                    SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
                    SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
                    SendMessage("HideDragAll", SendMessageOptions.DontRequireReceiver);
                }
                _iHitAnime = HitAnimeState.NONE;
                _bHit = false;
            }
        }

        // When daze runs out the effect is hidden, and if nothing else is running,
        // OnEventAttackEnd takes the character from the shield-break loop back to wait.
        if (_fDazeTime > 0f)
        {
            _fDazeTime -= Time.deltaTime;
            if (_pDaze != null && !IsDaze())
            {
                ShowDazeSFX(false);
                if (!IsDoAction() && !IsLockMotion)
                {
                    OnEventAttackEnd();
                }
            }
        }
    }

    /// <summary>
    /// Emotes play once. When the clip stops, the emote lock held by other components is released
    /// and the flag cleared.
    /// </summary>
    void UpdateEmo()
    {
        if (_bEmo)
        {
            if (!animation.IsPlaying(anim_emo))
            {
                SendMessage("UnFreeEmo", SendMessageOptions.DontRequireReceiver);
                _bEmo = false;
            }
        }
    }

    /// <summary>
    /// Runs only when no action is busy. A pending exit takes priority; otherwise it picks the idle
    /// loop in this order: shield-break while dazed, move when the controllers report speed above
    /// 0.1, dead-wait when dead, else wait.
    /// </summary>
    void UpdateLoopAnimation()
    {
        if (IsDoAction())
        {
            return;
        }

        if (_bOutStage)
        {
            _bOutStage = false;
            DidOutStage();
        }
        else
        {
            // Clearing _sAction keeps the idle loop from counting as an action, so this branch
            // runs every idle frame; the IsPlaying checks stop each crossfade from restarting.
            _sAction = string.Empty;
            if (IsDaze())
            {
                if (!string.IsNullOrEmpty(anim_shield_break) && !animation.IsPlaying(anim_shield_break))
                {
                    animation.CrossFade(anim_shield_break, 0.1f);

                    // Any running copy of the event clip is stopped first, so the new one starts
                    // from its beginning and fires its events again.
                    if (animation[GetAnimationEventName((int)AnimeID.SHIELD, _iMotionID) + "_event"])
                        animation.Stop(GetAnimationEventName((int)AnimeID.SHIELD, _iMotionID) + "_event");

                    PlayAnimationEvent((int)AnimeID.SHIELD, animation[anim_move].speed);
                }
            }
            else if (_GetCurrentSpeed() > 0.1f)
            {
                if (!string.IsNullOrEmpty(anim_move) && !animation.IsPlaying(anim_move))
                {
                    animation.CrossFade(anim_move, 0.1f);

                    if (animation[GetAnimationEventName((int)AnimeID.MOVE, _iMotionID) + "_event"])
                        animation.Stop(GetAnimationEventName((int)AnimeID.MOVE, _iMotionID) + "_event");

                    PlayAnimationEvent((int)AnimeID.MOVE, animation[anim_move].speed);
                }
            }
            else if (_bDead && !animation.IsPlaying(anim_dead_wait))
            {
                animation.CrossFade(anim_dead_wait);
            }
            else if (!animation.IsPlaying(anim_wait))
            {
                animation.CrossFade(anim_wait);

                // Switching to wait stops the move event clip so its events do not keep firing.
                if (animation[GetAnimationEventName((int)AnimeID.MOVE, _iMotionID) + "_event"])
                    animation.Stop(GetAnimationEventName((int)AnimeID.MOVE, _iMotionID) + "_event");
            }
        }
    }

    /// <summary>
    /// Runs after animation has moved APControl this frame, so CheckCollider sees the new pose.
    /// </summary>
    void LateUpdate()
    {
        CheckCollider();
    }

    /// <summary>
    /// Commits clip motion. The root moves to APControl's world position and APControl's local
    /// position is zeroed, if the new X,Z lies inside _rBoundary; otherwise APControl returns to
    /// the root and the motion is dropped. E.g. root at (0,0,0) with APControl at (1,0,2) moves the
    /// root to (1,0,2); with APControl at (5,0,0) the point is outside -4..4 and the root stays.
    /// </summary>
    void ProcessArtMove()
    {
        Transform apControl = APControl;
        Vector3 vMove_AP = apControl.position - gameObject.transform.position;
        float fMoveDis_AP = vMove_AP.magnitude;
        Vector3 vTargetPos = gameObject.transform.position + vMove_AP.normalized * fMoveDis_AP;
        Vector2 vPos2D = new Vector2(vTargetPos.x, vTargetPos.z);
        if (_rBoundary.Contains(vPos2D))
        {
            transform.position = vTargetPos;
            apControl.position = transform.position;
        }
        else
        {
            Vector3 vOldPos = gameObject.transform.position;
            apControl.position = vOldPos;
            gameObject.transform.position = vOldPos;
        }
        apControl.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Keeps clip-driven motion out of obstacles. The path finder comes from the main controller on
    /// first use; without one, nothing is checked and _LastPositionAP is not updated.
    /// </summary>
    void CheckCollider()
    {
        if (_pPathFinder == null && TELRIRELMainController.Instance)
        {
            _pPathFinder = TELRIRELMainController.Instance.PathFinder;
        }
        if (_pPathFinder == null)
        {
            return;
        }

        // The correction runs only in these cases: attacks, skills, emotes, dodges or the entry
        // clip; a player in single-player play; a busy player; special AI; and expedition mode. &&
        // binds tighter than ||, so each && pair is one case.
        if (_bAtk || _bAtkSkill || _bFeverSkill || EmoState || animation.IsPlaying(anim_dodge) || animation.IsPlaying(anim_in) || !TELRIRELMainController.multiplayer && _bPC || _bPC && IsDoAction() || IsSpecialAI || Pvp.IsExpedition)
        {
            // During attacks the mask keeps the APControl layer, so other characters' capsules
            // block the move. Otherwise only layers outside Character, Ragdoll, Treasure and
            // APControl count.
            int layerMask = _bAtk || _bAtkSkill || _bFeverSkill ? characterLayerMask : characterLayerMaskWithAP;
            bool apcollider = false;
            // The character's own capsule is switched off during the queries so they cannot hit
            // it, then restored to its earlier state below.
            if (capsulecollider != null)
            {
                apcollider = capsulecollider.enabled;
                capsulecollider.enabled = false;
            }
            Transform apControl = APControl;
            // Only horizontal motion counts.
            Vector3 vMove_AP = apControl.position - _LastPositionAP;
            vMove_AP.y = 0;
            // Any of these blocks the move: an obstacle at the new point; an obstacle radius plus
            // skin ahead; a ray from the last position along the motion, reaching radius plus skin
            // further; or a sphere of the radius centred just above the new point. bKeepRolePos
            // blocks every move. With a radius of 0.05 and 0.1 of motion, the ray covers 0.1 +
            // 0.05 + 0.08 = 0.23.
            if (_pPathFinder.CheckObstacle(apControl.position) ||
                _pPathFinder.CheckObstacle(apControl.position + vMove_AP.normalized * (_fCharRadius + charSkinWidth)) ||
                Physics.Raycast(_LastPositionAP, vMove_AP, vMove_AP.magnitude + _fCharRadius + charSkinWidth, layerMask) ||
                Physics.CheckSphere(apControl.position + Vector3.up * (_fCharRadius + 0.02f), _fCharRadius, layerMask) ||
                bKeepRolePos)
            {
                // The root is shifted back by the horizontal motion, which carries APControl back
                // to its last X,Z while keeping any vertical motion.
                Vector3 vMoveOnlyXZ = apControl.position - _LastPositionAP;
                vMoveOnlyXZ.y = 0;
                transform.position -= vMoveOnlyXZ;
            }

            // Editor-only cross of rays showing the sphere test's extent for one frame.
            if (Application.isEditor)
            {
                Vector3 traceOrigin = APControl.position + Vector3.up * (_fCharRadius + 0.02f);
                Debug.DrawRay(traceOrigin + Vector3.up * _fCharRadius, Vector3.down * _fCharRadius * 2, Color.green, 0, true);
                Debug.DrawRay(traceOrigin + Vector3.left * _fCharRadius, Vector3.right * _fCharRadius * 2, Color.red, 0, true);
                Debug.DrawRay(traceOrigin + Vector3.forward * _fCharRadius, Vector3.back * _fCharRadius * 2, Color.blue, 0, true);
            }

            if (capsulecollider != null)
            {
                capsulecollider.enabled = apcollider;
            }
        }

        // Updated every frame, even when no correction ran, so the next frame measures only its
        // own motion.
        _LastPositionAP = APControl.position;
        _TGPCollideCheck();
    }

    /// <summary>
    /// While a catch skill runs, each caught character under T_GP is tested the same way
    /// CheckCollider tests this one, and T_GP is shifted back by the held character's horizontal
    /// motion when blocked. Otherwise T_GP simply follows APControl.
    /// </summary>
    void _TGPCollideCheck()
    {
        if (IsUsingCatchSkill())
        {
            for (int i = 0; i < transformTGP.childCount; i++)
            {
                Transform trans = transformTGP.GetChild(i);
                CharAnimation caught_char = trans.GetComponent<CharAnimation>();
                if (caught_char != null)
                {
                    Transform apControl = caught_char.APControl;
                    Vector3 vMove_AP = caught_char.APControl.position - _LastPositionTGP;
                    if (_pPathFinder.CheckObstacle(apControl.position) ||
                    _pPathFinder.CheckObstacle(apControl.position + vMove_AP.normalized * (_fCharRadius + charSkinWidth)) ||
                    Physics.Raycast(_LastPositionAP, vMove_AP, vMove_AP.magnitude + _fCharRadius + charSkinWidth, characterLayerMaskWithAP) ||
                    Physics.CheckSphere(apControl.position + Vector3.up * (_fCharRadius + 0.02f), _fCharRadius, characterLayerMaskWithAP))
                    {
                        Vector3 _realmove = new Vector3(caught_char.APControl.position.x - _LastPositionTGP.x, 0, caught_char.APControl.position.z - _LastPositionTGP.z);
                        transformTGP.position -= _realmove;
                    }

                    // Recorded per held character; with several held, the last one sets it.
                    _LastPositionTGP = caught_char.APControl.position;
                }
            }
        }
        else
        {
            _LastPositionTGP = transformTGP.position = APControl.position;
        }
    }

    #endregion

    #region ANIMATION AND ATTACK
    /// <summary>
    /// Logs every field of an animation event to the console.
    /// </summary>
    void OnEventTest(AnimationEvent e)
    {
        Debug.Log(string.Format(
            "AnimationEvent fired from \"{0}\": {{time: {1}, func: {2}, int: {3}, float: {4} , string: {5}, option: {6}, state: {7}}}",
            name, e.time, e.functionName, e.intParameter, e.floatParameter, e.stringParameter, e.messageOptions, e.animationState));
    }

    /// <summary>
    /// Forwards the attack point, with the event data, to OnAttack handlers.
    /// </summary>
    void OnEventAttackPoint(AnimationEvent evt)
    {
        SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Movement and facing locks from animation events are passed on as messages; the matching
    /// unlocks come from later events or from OnEventAttackEnd.
    /// </summary>
    void OnEventAttackLockMove()
    {
        SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
    }

    void OnEventAttackUnLockMove()
    {
        SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
    }

    void OnEventAttackLockFace()
    {
        SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
    }

    void OnEventAttackUnLockFace()
    {
        SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Moves the combo on at the clip's chain point. With two presses queued (_iAtkSeqNow 2) and
    /// step 1 playing, the event raises _iAtkSeq to 2 and plays attack 2. At the next event 3
    /// exceeds 2, the counters reset, and the clip runs out in UpdateAttack.
    /// </summary>
    void OnEventAttackNext()
    {
        _iAtkSeq++;
        if (_iAtkSeq <= _iAtkSeqNow)
        {
            // Clip motion is committed first, so the next attack starts from where the last one
            // moved the body.
            ProcessArtMove();
            _PlayAttack(_iAtkSeq);
        }
        else
        {
            _ResetNormalAttack();
        }
    }

    /// <summary>
    /// Central end for any action. It frees held characters, restores the capsule, commits clip
    /// motion, cuts to wait, clears every action flag and the skill type, resets the combo, and
    /// tells other components to lift locks and end the attack. Most action starters call it first
    /// to cancel what is running.
    /// </summary>
    void OnEventAttackEnd()
    {
        if (transformTGP)
        {
            transformTGP.DetachChildren();
        }
        // Dead characters keep the capsule off.
        if (capsulecollider && !_bDead)
        {
            capsulecollider.enabled = _bAPCollider;
        }

        ProcessArtMove();

        // Stopping all clips also stops the event clips, so no stale events fire; a zero-length
        // crossfade shows wait at once.
        animation.Stop();
        if (animation[anim_wait])
        {
            animation.CrossFade(anim_wait, 0);
        }

        _sAction = string.Empty;
        // _bMusoState and the hit state are left alone.
        _bEmo = _bAtk = _bAtkSkill = _bFeverSkill = _bMusoSkill = _bBuffInvincible = false;
        _iSkillType = Game.SkillType.None;

        _ResetNormalAttack();

        // Sends SlowAnimation(1.0) to restore speed, unless the PauseController is gone or its own
        // slow animation is active.
        if (!PauseController.destroyed && !PauseController.Instance.IsSlowAnimation)
            SendMessage("SlowAnimation", 1.0f, SendMessageOptions.DontRequireReceiver);

        SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
        SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
        SendMessage("UnFreeEmo", SendMessageOptions.DontRequireReceiver);
        SendMessage("AttackEnd", SendMessageOptions.DontRequireReceiver);
        SendMessage("ChangeFirstAttack", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Advances the air-hit chain by one step per animation event: UP to STAY; STAY looping until
    /// _iHitRollCount reaches 0, then DOWN; DOWN, or any caught state, to DOWN_WAIT; DOWN_WAIT to
    /// STAND_UP. Each step plays its clip at base speed (except where ragdolling skips it), starts
    /// its event clip and keeps _bHit set so UpdateHit waits.
    /// </summary>
    void OnEventHitAirNext()
    {
        // A player's chain pauses here while the shared pause flag is set.
        if (CharAnimation.pauseHitAirDownWait && _bPC)
        {
            return;
        }

        if (_iHitAnime == HitAnimeState.HIT_AIR_UP)
        {
            _iHitAnime = HitAnimeState.HIT_AIR_STAY;
            if (!_bPlayRagdoll)
            {
                animation[anim_hit_air_02].speed = BscAnimSpeed[anim_hit_air_02];
                _fBscSpeed = BscAnimSpeed[anim_hit_air_02];
                animation.Play(anim_hit_air_02, PlayMode.StopAll);
            }
            PlayAnimationEvent((int)AnimeID.HIT_AIR_02, BscAnimSpeed[anim_hit_air_02]);

            _sAction = anim_hit_air_02;
            _bHit = true;
        }
        else if (_iHitAnime == HitAnimeState.HIT_AIR_STAY)
        {
            // HITFLY sets the count to 1, so the first stay event drops it to 0 and the fall
            // starts. AIRCOMBO sets 2, so one extra stay loop plays first.
            if (--_iHitRollCount == 0)
            {
                _iHitAnime = HitAnimeState.HIT_AIR_DOWN;
                if (!_bPlayRagdoll)
                {
                    animation[anim_hit_air_03].speed = BscAnimSpeed[anim_hit_air_03];
                    _fBscSpeed = BscAnimSpeed[anim_hit_air_03];
                    animation.Play(anim_hit_air_03, PlayMode.StopAll);
                }
                PlayAnimationEvent((int)AnimeID.HIT_AIR_03, BscAnimSpeed[anim_hit_air_03]);

                _sAction = anim_hit_air_03;
                SendMessage("OnHitReact", 1, SendMessageOptions.DontRequireReceiver);
                _bHit = true;
            }
            else
            {
                animation.Stop();
                if (!_bPlayRagdoll)
                {
                    animation[anim_hit_air_02].speed = BscAnimSpeed[anim_hit_air_02];
                    _fBscSpeed = BscAnimSpeed[anim_hit_air_02];
                    animation.Play(anim_hit_air_02, PlayMode.StopAll);
                }
                PlayAnimationEvent((int)AnimeID.HIT_AIR_02, BscAnimSpeed[anim_hit_air_02]);

                _sAction = anim_hit_air_02;
                _bHit = true;
            }
        }
        else if (_iHitAnime == HitAnimeState.HIT_AIR_DOWN || _iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
        {
            // The landing step. A living character goes to the down-wait clip even while
            // ragdolling, and a caught one also sends OnHitReact 0.
            if (!_bDead)
            {
                // Commits clip motion so the landing spot becomes the root position.
                ProcessArtMove();

                if (_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
                {
                    SendMessage("OnHitReact", 0, SendMessageOptions.DontRequireReceiver);
                }
                _iHitAnime = HitAnimeState.HIT_AIR_DOWN_WAIT;
                animation[anim_hit_air_04].speed = BscAnimSpeed[anim_hit_air_04];
                _fBscSpeed = BscAnimSpeed[anim_hit_air_04];
                animation.Play(anim_hit_air_04, PlayMode.StopAll);
                PlayAnimationEvent((int)AnimeID.HIT_AIR_04, BscAnimSpeed[anim_hit_air_04]);

                _sAction = anim_hit_air_04;
                _bHit = true;

                // For a player outside support mode, landing switches the main controller to
                // support mode 1 and tutorial state 2.
                if (charAttr != null && charAttr)
                {
                    if (charAttr.IsPC && !charAttr._bSupport)
                    {
                        var main_obj = GameObject.FindGameObjectWithTag("main_control");
                        var mainController = main_obj.GetComponent<TELRIRELMainController>();
                        mainController.SupportMode(1);
                        mainController.ChangeToTutorialState(2);
                    }
                }
            }
            else if (!IsPC())
            {
                // A dead non-player enemy or scene object is removed after landing. A pooled unit
                // returns to its pool after 0.5 s. Otherwise a local one is destroyed after 0.5 s,
                // hidden after 1 s in cross PvP, or hidden at once during replay playback.
                if (charAttr.IsEnemy || charAttr.IsSceneObj)
                {
                    PoolUnit pool = GetComponent<PoolUnit>();
                    if (pool)
                    {
                        pool._Time = 0.5f;
                        pool.enabled = true;
                    }
                    else if (!charAttr.isRemote)
                    {
                        if (!FightingRecordController.isPlayMode)
                        {
                            if (!Pvp.IsCrossPvp)
                            {
                                Destroy(gameObject, 0.5f);
                            }
                            else
                            {
                                CDaemon.DelayCall(1f, () => { gameObject.SetActive(false); });
                            }
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        else if (_iHitAnime == HitAnimeState.HIT_AIR_DOWN_WAIT)
        {
            // The stand-up clip plays once; UpdateHit then ends the hit state when it stops.
            _iHitAnime = HitAnimeState.HIT_AIR_STAND_UP;
            animation[anim_hit_air_05].wrapMode = WrapMode.Once;
            animation[anim_hit_air_05].speed = BscAnimSpeed[anim_hit_air_05];
            _fBscSpeed = BscAnimSpeed[anim_hit_air_05];
            animation.Play(anim_hit_air_05, PlayMode.StopAll);
            PlayAnimationEvent((int)AnimeID.HIT_AIR_05, BscAnimSpeed[anim_hit_air_05]);

            _sAction = anim_hit_air_05;
            _bHit = true;
        }
    }

    /// <summary>
    /// Ends an air sequence from its event. It commits clip motion, lifts locks and, if the
    /// character is alive, returns to wait and restores the capsule.
    /// </summary>
    void OnEventHitAirEnd()
    {
        ProcessArtMove();

        SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
        SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
        if (!_bDead)
        {
            animation[anim_wait].speed = BscAnimSpeed[anim_wait];
            _fBscSpeed = BscAnimSpeed[anim_wait];
            animation.Play(anim_wait);
            if (capsulecollider)
            {
                capsulecollider.enabled = _bAPCollider;
            }
        }
    }

    void OnEventAttackCharge()
    {
        SendMessage("Charge", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Leaves the field: drops invincibility, tells SwitchOut handlers, deactivates the object,
    /// then removes skill buffs and the cover registration. The steps after SetActive(false) still
    /// run, because the method keeps executing after the object is deactivated.
    /// </summary>
    void OnEventSwitchOut()
    {
        _bBuffInvincible = false;
        SendMessage("SwitchOut", SendMessageOptions.DontRequireReceiver);

        gameObject.SetActive(false);

        BuffController buf_ctrl = GetComponent<BuffController>();
        if (buf_ctrl)
        {
            buf_ctrl.RemoveSkillBuff(false);
        }

        if (BeCoverManager.Instance)
        {
            BeCoverManager.Instance.unRegister(GetComponent<BeCoverDisplay>());
        }
    }

    void OnEventCaughtCheckCollider(AnimationEvent evt)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
    }

    /// <summary>
    /// Points the main camera's SmoothFollow at the main player's APControl. It needs an object
    /// tagged main_control and a main camera.
    /// </summary>
    void OnEventSetCameraTargetToPlayer(AnimationEvent evt)
    {
        GameObject objController = GameObject.FindGameObjectWithTag("main_control");
        if (objController != null)
        {
            TELRIRELMainController TELRIRELCtrl = objController.GetComponent<TELRIRELMainController>();
            SmoothFollow cam = Camera.main.GetComponent<SmoothFollow>();
            CharAnimation charAnim = TELRIRELCtrl.MainPC.GetComponent<CharAnimation>();
            if (charAnim != null)
            {
                cam.FocusOn(charAnim.APControl, false, null, 0.5f, 1.5f);
            }
        }
    }

    /// <summary>
    /// Reads the bone name from SP1, the local position from FP1-FP3 and the Euler angles from
    /// FP4-FP6. With several bones of that name, the last one found gets them; an unknown name only
    /// logs a warning.
    /// </summary>
    void OnEventResetBonePosition(AnimationEvent evt)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        if (frame_data.SP1.Length > 0)
        {
            Transform targetTransform = null;
            Transform[] transforms = GetComponentsInChildren<Transform>();
            foreach (Transform tmpTrans in transforms)
            {
                if (tmpTrans.name == frame_data.SP1)
                {
                    targetTransform = tmpTrans;
                }
            }

            if (targetTransform != null)
            {
                targetTransform.localPosition = new Vector3(frame_data.FP1, frame_data.FP2, frame_data.FP3);
                targetTransform.localEulerAngles = new Vector3(frame_data.FP4, frame_data.FP5, frame_data.FP6);
            }
            else
            {
                Debug.LogWarning("BSC Reset Bone Position: Bone name " + frame_data.SP1 + " does not existed!");
            }
        }
    }

    /// <summary>
    /// Invincibility switched on and off by animation events.
    /// </summary>
    void OnEventBuffInvincible()
    {
        _bBuffInvincible = true;
    }

    void OnEventBuffUnInvincible()
    {
        // Invincibility is kept while the exit clip is current.
        if (_sAction != anim_out && _bBuffInvincible)
            _bBuffInvincible = false;
    }

    void OnEventBuffEnd()
    {
        if (_sAction != anim_out && _bBuffInvincible)
            _bBuffInvincible = false;
    }

    /// <summary>
    /// At the muso chain point, held characters are released from T_GP. Each gets this character's
    /// facing, is put at height 0.1 and slowed, and then the main controller is told to continue
    /// through MusoCallNext.
    /// </summary>
    void OnEventMusoCallNext()
    {
        GameObject controller = GameObject.FindGameObjectWithTag("main_control");
        if (controller)
        {
            if (transformTGP.childCount > 0)
            {
                for (int i = transformTGP.childCount - 1; i >= 0; i--)
                {
                    Transform trans = transformTGP.GetChild(i);
                    // Skips a child named T_GP. The loop walks from the last child down, so
                    // unparenting does not shift the indices still to visit.
                    if (trans.name != "T_GP")
                    {
                        trans.transform.parent = null;
                        trans.transform.localEulerAngles = transform.localEulerAngles;
                        if (trans.transform.position.y != 0.1f)
                            trans.transform.position = new Vector3(trans.transform.position.x, 0.1f, trans.transform.position.z);

                        PauseController.Instance.SlowAnimation(true, 0.3f, trans.gameObject);
                    }
                }
            }
            controller.SendMessage("MusoCallNext", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Ends muso on this side, dropping its flag and invincibility, and tells the main controller.
    /// </summary>
    void OnEventMusoOutStage()
    {
        _bMusoSkill = false;
        _bBuffInvincible = false;
        GameObject controller = GameObject.FindGameObjectWithTag("main_control");
        if (controller)
        {
            controller.SendMessage("MusoCallOutStage", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Cure and SP events are forwarded with their event data to other components.
    /// </summary>
    void OnEventCurePoint(AnimationEvent evt)
    {
        SendMessage("OnCureEvent", evt, SendMessageOptions.DontRequireReceiver);
    }

    void OnEventAddSP(AnimationEvent evt)
    {
        SendMessage("OnAddSPEvent", evt, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Spawns the projectile effect named in SP1, places it using FP3 + 2, and matches its speed to
    /// the current clip. It then hands the projectile this character, the event, that speed and
    /// whether a skill is running.
    /// </summary>
    void OnEventFlyItem(AnimationEvent evt)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);

        GameObject mySFX = CreateMySFX(frame_data.SP1);
        _SetSFXPosition(mySFX, frame_data.FP3 + 2f);
        _SetSFXSpeed(mySFX, GetAnimaitonSpeed());
        var fireObj = mySFX.GetComponent<ProjectileComponent>();
        fireObj.Initialize(gameObject, evt, GetAnimaitonSpeed(), _bAtkSkill);
    }

    void OnEventWeapon(AnimationEvent evt)
    {
    }

    /// <summary>
    /// Sets the clip speed from the event. FP1 becomes the base, multiplied by the hit-stop factor;
    /// for attacks, skill, fever skill and win pose it is also multiplied by attack speed, buff and
    /// influence. E.g. FP1 1.5, hit 1, attack 1.2, buff and influence 1 gives 1.8. The event clip
    /// gets the same speed so its events stay aligned.
    /// </summary>
    void OnEventSpeed(AnimationEvent evt)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        float atk_speed = frame_data.FP1 * _fHitSpeed;
        _fBscSpeed = frame_data.FP1;

        if (_sAction == anim_atk_01 || _sAction == anim_atk_02 || _sAction == anim_atk_03 || _sAction == anim_atk_04 || _sAction == anim_atk_05 || _sAction == anim_skill || _sAction == anim_win || _sAction == anim_skill2)
        {
            atk_speed *= _fAtkSpeed * _fAtkSpeedBuff * _fInfluSpeed;
        }

        animation[_sAction].speed = atk_speed;
        string sName = this.GetCurAnimEventName() + "_event";
        if (animation[sName])
        {
            animation[sName].speed = atk_speed;
        }
    }

    /// <summary>
    /// IP1 0 turns the named trail off, and any other value turns it on. Names match with or
    /// without the "(Clone)" suffix Unity adds to instantiated objects.
    /// </summary>
    void OnEventTrail(AnimationEvent evt)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        if (frame_data.IP1 == 0)
        {
            for (int i = 0; i < _XMotionTrails.Length; i++)
            {
                if (_XMotionTrails[i].name == frame_data.SP1 || _XMotionTrails[i].name == frame_data.SP1 + "(Clone)")
                {
                    _XMotionTrails[i].m_turnOn = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < _XMotionTrails.Length; i++)
            {
                if (_XMotionTrails[i].name == frame_data.SP1 || _XMotionTrails[i].name == frame_data.SP1 + "(Clone)")
                {
                    _XMotionTrails[i].m_turnOn = true;
                }
            }
        }
    }

    /// <summary>
    /// IP1 0 switches the named drag off; any other value starts it with FP1, FP2 and IP2.
    /// </summary>
    void OnEventDrag(AnimationEvent evt)
    {
        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        if (frame_data.IP1 == 0)
        {
            for (int i = 0; i < _XMotionDrags.Length; i++)
            {
                if (_XMotionDrags[i].name == frame_data.SP1 || _XMotionDrags[i].name == frame_data.SP1 + "(Clone)")
                {
                    _XMotionDrags[i].m_turnOn = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < _XMotionDrags.Length; i++)
            {
                if (_XMotionDrags[i].name == frame_data.SP1 || _XMotionDrags[i].name == frame_data.SP1 + "(Clone)")
                {
                    _XMotionDrags[i].StartDrag(frame_data.FP1, frame_data.FP2, frame_data.IP2);
                }
            }
        }
    }

    void OnEventGhostEffect(AnimationEvent evt)
    {
    }

    void OnEventSkillBuff(AnimationEvent evt)
    {
    }

    /// <summary>
    /// Forwards the summon event with its data to OnSummonEvent handlers.
    /// </summary>
    void OnEventSummon(AnimationEvent evt)
    {
        SendMessage("OnSummonEvent", evt, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// SP1 holds a colour as "r;g;b" in 0-255, e.g. "255;128;0" gives (1, 0.50, 0); any other shape
    /// keeps white. The flash uses the current clip's base speed and FP1-FP3.
    /// </summary>
    void OnEventTwinkle(AnimationEvent evt)
    {
        if (_pRenderController == null)
            return;

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        string[] rgbvalue = frame_data.SP1.Split(';');
        Color twinkleColor = Color.white;
        if (rgbvalue.Length == 3)
        {
            twinkleColor = new Color(int.Parse(rgbvalue[0]) / 255f, int.Parse(rgbvalue[1]) / 255f, int.Parse(rgbvalue[2]) / 255f);
        }
        _pRenderController.OnTwinkle(twinkleColor, BscAnimSpeed[_sAction], frame_data.FP1, frame_data.FP2, frame_data.FP3);
    }

    /// <summary>
    /// Hit-stop. IP1 0 applies only to the player, 1 only to others, and any other value to both.
    /// PauseController.timeScale is set to FP2 for FP1 real seconds; nothing happens during the
    /// mission-clear effect.
    /// </summary>
    void OnEventPause(AnimationEvent evt)
    {
        if (PauseController.Instance.IsMissionClearEffect)
        {
            return;
        }

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        if ((frame_data.IP1 == 0 && !IsPC()) || (frame_data.IP1 == 1 && IsPC()))
        {
            return;
        }

        PauseController.timeScale = frame_data.FP2;
        StartCoroutine("PauseTime", frame_data.FP1);
    }

    /// <summary>
    /// Waits in real time, so the lowered time scale does not stretch the wait. It then restores
    /// TimeScaleValue, unless the mission-clear effect started meanwhile.
    /// </summary>
    IEnumerator PauseTime(float pauseTime)
    {
        bool resumeTime = true;

        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - start < pauseTime)
        {
            if (PauseController.Instance.IsMissionClearEffect)
            {
                resumeTime = false;
                break;
            }
            yield return null;
        }

        if (resumeTime)
        {
            PauseController.timeScale = PauseController.Instance.TimeScaleValue;
        }

        yield break;
    }
    #endregion

    #region CHARACTER CONTROLLER
    /// <summary>
    /// Plays the eaten item's effect.
    /// </summary>
    void OnEatFood(BattleItem battleItem)
    {
        OnEventSFX(battleItem.m_sSFXName, 5f, 1f);
    }

    /// <summary>
    /// Runs on the attacker when its hit lands with a catch id in IP2. It switches to the matching
    /// catch clip, or to the muso catch clip during muso, starting at frame_data.Frame, held with
    /// ClampForever and with invincibility on. Other ids change nothing.
    /// </summary>
    void OnHitTarget(BscFrameData frame_data)
    {
        if (_bDead)
        {
            return;
        }

        switch (frame_data.IP2)
        {
            case (int)AnimeID.CAUGHT_PUNCH_ATTACK_05:
            case (int)AnimeID.CAUGHT_HEAVY_ATTACK_05:
                _bBuffInvincible = true;
                if (!_bMusoSkill)
                {
                    animation[anim_atk_05_caught].wrapMode = WrapMode.ClampForever;
                    animation[anim_atk_05_caught].speed = BscAnimSpeed[anim_atk_05_caught];
                    _fBscSpeed = BscAnimSpeed[anim_atk_05_caught];
                    animation[anim_atk_05_caught].time = frame_data.Frame;
                    animation.Play(anim_atk_05_caught, PlayMode.StopAll);
                    _sAction = anim_atk_05_caught;
                    PlayCatchAnimationEvent((int)AnimeID.ATTACK_CATCH, BscAnimSpeed[anim_atk_05_caught], frame_data.Frame);
                }
                else
                {
                    animation[anim_muso_caught].wrapMode = WrapMode.ClampForever;
                    animation[anim_muso_caught].speed = BscAnimSpeed[anim_muso_caught];
                    _fBscSpeed = BscAnimSpeed[anim_muso_caught];
                    animation[anim_muso_caught].time = frame_data.Frame;
                    animation.Play(anim_muso_caught, PlayMode.StopAll);
                    _sAction = anim_muso_caught;
                    PlayCatchAnimationEvent((int)AnimeID.MUSO_CATCH, BscAnimSpeed[anim_muso_caught], frame_data.Frame);
                }
                break;
            case (int)AnimeID.CAUGHT_SPEAR_SKILL_04:
            case (int)AnimeID.CAUGHT_PUNCH_SKILL_03:
            case (int)AnimeID.CAUGHT_PUNCH_SKILL_04:
                _bBuffInvincible = true;
                if (!_bMusoSkill)
                {
                    animation[anim_skill_caught].wrapMode = WrapMode.ClampForever;
                    animation[anim_skill_caught].speed = BscAnimSpeed[anim_skill_caught];
                    _fBscSpeed = BscAnimSpeed[anim_skill_caught];
                    animation[anim_skill_caught].time = frame_data.Frame;
                    animation.Play(anim_skill_caught, PlayMode.StopAll);
                    _sAction = anim_skill_caught;
                    PlayCatchAnimationEvent((int)AnimeID.SKILL_CATCH, BscAnimSpeed[anim_skill_caught], frame_data.Frame);
                }
                else
                {
                    animation[anim_muso_caught].wrapMode = WrapMode.ClampForever;
                    animation[anim_muso_caught].speed = BscAnimSpeed[anim_muso_caught];
                    _fBscSpeed = BscAnimSpeed[anim_muso_caught];
                    animation[anim_muso_caught].time = frame_data.Frame;
                    animation.Play(anim_muso_caught, PlayMode.StopAll);
                    _sAction = anim_muso_caught;
                    PlayCatchAnimationEvent((int)AnimeID.MUSO_CATCH, BscAnimSpeed[anim_muso_caught], frame_data.Frame);
                }
                break;
        }
    }

    /// <summary>
    /// Drops both invincibility sources and stops the flash.
    /// </summary>
    public void OnStopSkillInvincible()
    {
        _bBuffInvincible = false;
        charAttr.Invincible = 0;
        _pRenderController.StopTwinkle();
    }

    /// <summary>
    /// Dead characters still get hit effects while they are caught.
    /// </summary>
    void OnHitWithEvent(AnimationEvent evt)
    {
        if (_bDead && !IsCaught())
        {
            return;
        }

        OnEventHitSFX(evt);
    }

    /// <summary>
    /// SP5 gives the hit colour as "r;g;b". new Color() has alpha 0, while the three-value
    /// constructor gives alpha 1, so alpha 0 means SP5 held no valid colour; the default is then
    /// red for the player and white otherwise. Nothing is shown after the fight ends.
    /// </summary>
    void OnHitWithColor(AnimationEvent evt)
    {
        if (bfightingFinish)
        {
            return;
        }

        Color _HitColor = new Color();

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        string[] rgbvalue = frame_data.SP5.Split(';');
        if (rgbvalue.Length == 3)
        {
            _HitColor = new Color(int.Parse(rgbvalue[0]) / 255f, int.Parse(rgbvalue[1]) / 255f, int.Parse(rgbvalue[2]) / 255f);
        }

        if (_HitColor.a == 0)
        {
            _HitColor = IsPC() ? new Color(1f, 0f, 0f, 1f) : Color.white;
        }

        _pRenderController.OnHurt(_HitColor);
    }

    void OnHitWithTrap()
    {
        if (_bDead)
        {
            return;
        }

        OnEventHitSFX("hit_blade_s");
    }

    void OnHitWithFlyItem(AnimationEvent evt)
    {
        if (_bDead)
        {
            return;
        }

        BscFrameData frame_data = new BscFrameData();
        frame_data.Deserialize(evt.stringParameter);
        OnEventHitSFX(frame_data.SP2);
    }

    void OnBlockWithEvent()
    {
        if (_bDead)
        {
            return;
        }

        OnEventHitSFX("block");
    }

    /// <summary>
    /// Applies incoming hurt reactions, filtering first. Replay playback and remote characters take
    /// only network hurts. Dead, NONE and post-fight hurts are ignored, the fever skill shrugs off
    /// light hurts, and caught characters react only to muso. It then records the hurt for replay,
    /// cancels the current action, starts the reaction for the hurt state, and notifies the first
    /// controller last.
    /// </summary>
    void OnHurtWithEvent(CHurtInfo hurt_info)
    {
        if (FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng)
        {
            if (!hurt_info.fromNetwork)
            {
                return;
            }
        }

        if (charAttr.isRemote)
        {
            if (!hurt_info.fromNetwork)
            {
                return;
            }
        }
        // Any hurt other than ICE breaks an existing freeze, and this runs before the dead and
        // NONE checks.
        if (hurt_info.m_HurtState != CHurtInfo.HurtState.ICE)
        {
            OnIceBreak();
        }
        if (_bDead || hurt_info == null || hurt_info.m_HurtState == CHurtInfo.HurtState.NONE || bfightingFinish)
        {
            return;
        }

        // Hurt states ordered at or before EARTHSHOCK do not interrupt a fever skill.
        if (_bFeverSkill && hurt_info.m_HurtState <= CHurtInfo.HurtState.EARTHSHOCK)
        {
            return;
        }

        // A player's speed is reset, which cancels pending hit feedback.
        if (IsPC())
        {
            _ResetSpeed();
        }

        // A caught character reacts only to muso hurts, which free it: motion is committed, clips
        // stop and _sAction is cleared before the new reaction.
        if (_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
        {
            if (!hurt_info.m_bMuso)
            {
                return;
            }
            ProcessArtMove();
            animation.Stop();
            _sAction = string.Empty;
        }

        // While recording, the hurt is stored as a keyframe with HP, SP, DS and the serialized
        // hurt, for the main player (true) or the PvP opponent (false).
        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnHurtEvent, charAttr.HP, charAttr.SP, charAttr.DS, hurt_info.JsonDump());
            }
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnHurtEvent, charAttr.HP, charAttr.SP, charAttr.DS, hurt_info.JsonDump());
            }
        }

        // Any attack, skill, emote or dodge is cancelled before the reaction.
        if (_bAtk || _bAtkSkill || _bFeverSkill || EmoState || animation.IsPlaying(anim_dodge))
        {
            OnEventAttackEnd();
        }

        switch (hurt_info.m_HurtState)
        {
            // Ground reactions are skipped while rising or staying in the air, and for the player
            // while the shared pause flag is set. Only HITBACK sets the 0.3 s minimum hold.
            case CHurtInfo.HurtState.HITBACK:
                if (_iHitAnime != HitAnimeState.HIT_AIR_UP && _iHitAnime != HitAnimeState.HIT_AIR_STAY)
                {
                    if (!_bPC || !pauseHitAirDownWait)
                    {
                        _fHitTime = _fHitMaxTime;
                        _iHitAnime = HitAnimeState.HIT_BACK;
                        animation.Stop();
                        animation[anim_hit].wrapMode = WrapMode.Once;
                        animation[anim_hit].speed = BscAnimSpeed[anim_hit];
                        _fBscSpeed = BscAnimSpeed[anim_hit];
                        animation.Play(anim_hit, PlayMode.StopAll);

                        PlayAnimationEvent((int)AnimeID.HIT, BscAnimSpeed[anim_hit]);

                        _sAction = anim_hit;
                        _bHit = true;
                    }
                }
                break;
            case CHurtInfo.HurtState.NOIZE:
                if (_iHitAnime != HitAnimeState.HIT_AIR_UP && _iHitAnime != HitAnimeState.HIT_AIR_STAY)
                {
                    if (!_bPC || !pauseHitAirDownWait)
                    {
                        _iHitAnime = HitAnimeState.HIT_NOIZE;
                        animation[anim_hit_03].wrapMode = WrapMode.Once;
                        animation[anim_hit_03].speed = BscAnimSpeed[anim_hit_03];
                        _fBscSpeed = BscAnimSpeed[anim_hit_03];
                        animation.Play(anim_hit_03, PlayMode.StopAll);
                        PlayAnimationEvent((int)AnimeID.HIT_SOUND, BscAnimSpeed[anim_hit_03]);

                        _sAction = anim_hit_03;

                        _bHit = true;
                    }
                }
                break;
            case CHurtInfo.HurtState.EARTHSHOCK:
                if (_iHitAnime != HitAnimeState.HIT_AIR_UP && _iHitAnime != HitAnimeState.HIT_AIR_STAY)
                {
                    if (!_bPC || !pauseHitAirDownWait)
                    {
                        _iHitAnime = HitAnimeState.HIT_EARTHSHOCK;
                        animation[anim_hit_04].wrapMode = WrapMode.Once;
                        animation[anim_hit_04].speed = BscAnimSpeed[anim_hit_04];
                        _fBscSpeed = BscAnimSpeed[anim_hit_04];
                        animation.Play(anim_hit_04, PlayMode.StopAll);
                        PlayAnimationEvent((int)AnimeID.HIT_QUAKE, BscAnimSpeed[anim_hit_04]);

                        _sAction = anim_hit_04;

                        _bHit = true;
                    }
                }
                break;
            // For DAZE, m_fDistance is used as the daze duration in seconds.
            case CHurtInfo.HurtState.DAZE:
                _fDazeTime = hurt_info.m_fDistance;
                ShowDazeSFX(true);
                break;
            // For ICE, m_fDistance is the freeze time, and the freeze is deferred to frame end
            // through CDaemon.
            case CHurtInfo.HurtState.ICE:
                CDaemon.CallOnFrameEnd(() =>
                {
                    OnIceFreeze(hurt_info.m_fDistance);
                });
                break;
            // If already airborne, the roll count goes back to 2, keeping the character up longer.
            // Otherwise the launch clip starts with two stay loops ahead.
            case CHurtInfo.HurtState.AIRCOMBO:
                if (_iHitAnime == HitAnimeState.HIT_AIR_UP || _iHitAnime == HitAnimeState.HIT_AIR_STAY)
                {
                    _iHitRollCount = 2;
                }
                else
                {
                    _iHitAnime = HitAnimeState.HIT_AIR_UP;
                    animation[anim_hit_air_01].wrapMode = WrapMode.Once;
                    animation[anim_hit_air_01].speed = BscAnimSpeed[anim_hit_air_01];
                    _fBscSpeed = BscAnimSpeed[anim_hit_air_01];
                    animation.Play(anim_hit_air_01, PlayMode.StopAll);
                    PlayAnimationEvent((int)AnimeID.HIT_AIR_01, BscAnimSpeed[anim_hit_air_01]);

                    _sAction = anim_hit_air_01;
                    _bHit = true;

                    _iHitRollCount = 2;
                }
                break;
            // If already airborne, the stay clip restarts with one loop left. Otherwise the launch
            // starts with one stay loop ahead.
            case CHurtInfo.HurtState.HITFLY:
                if (_iHitAnime == HitAnimeState.HIT_AIR_UP || _iHitAnime == HitAnimeState.HIT_AIR_STAY)
                {
                    animation.Stop();
                    _iHitAnime = HitAnimeState.HIT_AIR_STAY;
                    animation[anim_hit_air_02].wrapMode = WrapMode.Once;
                    animation[anim_hit_air_02].speed = BscAnimSpeed[anim_hit_air_02];
                    _fBscSpeed = BscAnimSpeed[anim_hit_air_02];
                    animation.Play(anim_hit_air_02, PlayMode.StopAll);
                    PlayAnimationEvent((int)AnimeID.HIT_AIR_02, BscAnimSpeed[anim_hit_air_02]);

                    _sAction = anim_hit_air_02;
                    _bHit = true;

                    _iHitRollCount = 1;
                }
                else
                {
                    _iHitAnime = HitAnimeState.HIT_AIR_UP;
                    animation[anim_hit_air_01].wrapMode = WrapMode.Once;
                    animation[anim_hit_air_01].speed = BscAnimSpeed[anim_hit_air_01];
                    _fBscSpeed = BscAnimSpeed[anim_hit_air_01];
                    animation.Play(anim_hit_air_01, PlayMode.StopAll);
                    PlayAnimationEvent((int)AnimeID.HIT_AIR_01, BscAnimSpeed[anim_hit_air_01]);

                    _sAction = anim_hit_air_01;
                    _bHit = true;

                    _iHitRollCount = 1;
                }
                break;
            // Caught reactions snap the character to its parent's origin and start the caught clip
            // at m_fCaugthTime and speed m_fAnimeSpeed from the hurt info. They also switch the
            // capsule off; the hit state then waits for OnEventHitAirNext.
            case CHurtInfo.HurtState.CAUGHT_SPEAR_SKILL04:
                {
                    transform.localPosition = Vector3.zero;

                    _iHitAnime = HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04;
                    animation[anim_hit_spear_skill04].wrapMode = WrapMode.Once;
                    animation[anim_hit_spear_skill04].time = hurt_info.m_fCaugthTime;
                    animation[anim_hit_spear_skill04].speed = hurt_info.m_fAnimeSpeed;
                    animation.Play(anim_hit_spear_skill04, PlayMode.StopAll);

                    PlayAnimationEvent((int)AnimeID.CAUGHT_SPEAR_SKILL_04, hurt_info.m_fAnimeSpeed);

                    _sAction = anim_hit_spear_skill04;
                    _bHit = true;

                    if (capsulecollider)
                    {
                        capsulecollider.enabled = false;
                    }
                }
                break;
            case CHurtInfo.HurtState.CAUGHT_PUNCH_ATTACK05:
                {
                    transform.localPosition = Vector3.zero;

                    _iHitAnime = HitAnimeState.HIT_CAUGHT_PUNCH_ATTACK05;
                    animation[anim_hit_punch_attack05].wrapMode = WrapMode.Once;
                    animation[anim_hit_punch_attack05].time = hurt_info.m_fCaugthTime;
                    animation[anim_hit_punch_attack05].speed = hurt_info.m_fAnimeSpeed;
                    animation.Play(anim_hit_punch_attack05, PlayMode.StopAll);

                    PlayAnimationEvent((int)AnimeID.CAUGHT_PUNCH_ATTACK_05, hurt_info.m_fAnimeSpeed);

                    _sAction = anim_hit_punch_attack05;
                    _bHit = true;

                    if (capsulecollider)
                    {
                        capsulecollider.enabled = false;
                    }
                }
                break;
            case CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL03:
                {
                    transform.localPosition = Vector3.zero;

                    _iHitAnime = HitAnimeState.HIT_CAUGHT_PUNCH_SKILL03;
                    animation[anim_hit_punch_skill03].wrapMode = WrapMode.Once;
                    animation[anim_hit_punch_skill03].time = hurt_info.m_fCaugthTime;
                    animation[anim_hit_punch_skill03].speed = hurt_info.m_fAnimeSpeed;
                    animation.Play(anim_hit_punch_skill03, PlayMode.StopAll);

                    PlayAnimationEvent((int)AnimeID.CAUGHT_PUNCH_SKILL_03, hurt_info.m_fAnimeSpeed);

                    _sAction = anim_hit_punch_skill03;
                    _bHit = true;

                    if (capsulecollider)
                    {
                        capsulecollider.enabled = false;
                    }
                }
                break;
            case CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL04:
                {
                    transform.localPosition = Vector3.zero;

                    _iHitAnime = HitAnimeState.HIT_CAUGHT_PUNCH_SKILL04;
                    animation[anim_hit_punch_skill04].wrapMode = WrapMode.Once;
                    animation[anim_hit_punch_skill04].time = hurt_info.m_fCaugthTime;
                    animation[anim_hit_punch_skill04].speed = hurt_info.m_fAnimeSpeed;
                    animation.Play(anim_hit_punch_skill04, PlayMode.StopAll);

                    PlayAnimationEvent((int)AnimeID.CAUGHT_PUNCH_SKILL_04, hurt_info.m_fAnimeSpeed);

                    _sAction = anim_hit_punch_skill04;
                    _bHit = true;

                    if (capsulecollider)
                    {
                        capsulecollider.enabled = false;
                    }
                }
                break;
            case CHurtInfo.HurtState.CAUGHT_HEAVY_ATTACK05:
                {
                    transform.localPosition = Vector3.zero;

                    _iHitAnime = HitAnimeState.HIT_CAUGHT_HEAVY_ATTACK05;
                    animation[anim_hit_heavy_attack05].wrapMode = WrapMode.Once;
                    animation[anim_hit_heavy_attack05].time = hurt_info.m_fCaugthTime;
                    animation[anim_hit_heavy_attack05].speed = hurt_info.m_fAnimeSpeed;
                    animation.Play(anim_hit_heavy_attack05, PlayMode.StopAll);

                    PlayAnimationEvent((int)AnimeID.CAUGHT_HEAVY_ATTACK_05, hurt_info.m_fAnimeSpeed);

                    _sAction = anim_hit_heavy_attack05;
                    _bHit = true;

                    if (capsulecollider)
                    {
                        capsulecollider.enabled = false;
                    }
                }
                break;
        }

        // Only the first controller is notified, which is the CharController when both exist.
        if (charController != null)
        {
            charController[0].OnHurtAnimeWithEvent(hurt_info);
        }
    }

    /// <summary>
    /// On first show, creates the daze effect from SFX/daze_new and attaches it to the character,
    /// or parents it under APControl when it has no AttachBonePosition. Later calls only show or
    /// hide it.
    /// </summary>
    void ShowDazeSFX(bool show)
    {
        if (show)
        {
            if (_pDaze == null)
            {
                GameObject objEffect = assetModel.GetAsset("SFX/daze_new") as GameObject;
                if (objEffect)
                {
                    _pDaze = (GameObject)GameObject.Instantiate(objEffect);
                    AttachBonePosition attacher = _pDaze.GetComponent<AttachBonePosition>();
                    if (attacher)
                    {
                        attacher.Target = gameObject;
                        attacher.Attach();
                    }
                    else
                    {
                        _pDaze.transform.position = transform.position;
                        _pDaze.transform.parent = this.APControl;
                    }
                }
            }
            else
            {
                _pDaze.SetActive(true);
            }
        }
        else if (_pDaze != null && _pDaze.activeSelf)
        {
            _pDaze.SetActive(false);
        }
    }

    /// <summary>
    /// Breaks the shield. While recording, the break is stored. During replay it runs only when the
    /// replay has set the matching flag, which it consumes, so replayed breaks come from the
    /// recording. It then plays the break effect and sound and knocks the character into the air
    /// with a HITFLY hurt.
    /// </summary>
    void OnBreakShield()
    {
        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnBreakShield, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnBreakShield, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
        }

        if (FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                if (!FightingRecordController.Instance.replayBreakShield)
                {
                    return;
                }
                FightingRecordController.Instance.replayBreakShield = false;
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                if (!FightingRecordController.Instance.replayOppBreakShield)
                {
                    return;
                }
                FightingRecordController.Instance.replayOppBreakShield = false;
            }
        }

        if (charController != null)
        {
            charController[0].OnBreakShieldAnime();
        }
        _bShieldBreak = true;
        OnEventHitSFX("shield_break");
        PlayMySound("Shield_break");
        CHurtInfo ci = new CHurtInfo();
        ci.m_HurtState = CHurtInfo.HurtState.HITFLY;
        ci.m_AttackerPos = _tAPControl.position;
        this.OnHurtWithEvent(ci);
    }

    /// <summary>
    /// Restores the shield under the same record and replay gating, ends the shield-break clip if
    /// it is playing, and clears the flag.
    /// </summary>
    void OnResumeShield()
    {
        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnResumeShield, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnResumeShield, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
        }

        if (FightingRecordController.isPlayMode && FightingRecordController.playState == PlayState.PlayIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                if (!FightingRecordController.Instance.replayResumeShield)
                {
                    return;
                }
                FightingRecordController.Instance.replayResumeShield = false;
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                if (!FightingRecordController.Instance.replayOppResumeShield)
                {
                    return;
                }
                FightingRecordController.Instance.replayOppResumeShield = false;
            }
        }

        if (charController != null)
        {
            charController[0].OnResumeShieldAnime();
        }

        if (!string.IsNullOrEmpty(anim_shield_break) && animation.IsPlaying(anim_shield_break))
        {
            OnEventAttackEnd();
        }

        _bShieldBreak = false;
    }

    /// <summary>
    /// Freezes the pose by disabling the Animation component, shows the ice effect and schedules
    /// OnIceBreak after time seconds. Ignored when already frozen, catching or caught.
    /// </summary>
    void OnIceFreeze(float time)
    {
        if (IsIceFreeze || IsUsingCatchSkill() || IsCaught())
            return;

        if (animation.enabled)
            animation.enabled = false;

        IsIceFreeze = true;

        if (iceSFX != null)
            Destroy(iceSFX);

        iceSFX = CreateMySFX("debuff_blockskill_freeze");
        _SetSFXPosition(iceSFX, time);

        this.Invoke("OnIceBreak", time);
    }

    /// <summary>
    /// Does nothing unless frozen, so repeated calls have no effect. It re-enables animation,
    /// removes the ice effect, plays the break effect and cancels any pending timed break.
    /// </summary>
    void OnIceBreak()
    {
        if (!IsIceFreeze)
            return;

        if (!animation.enabled)
            animation.enabled = true;

        if (iceSFX != null)
            Destroy(iceSFX);

        IsIceFreeze = false;

        OnEventHitSFX("debuff_blockskill_freeze_break");

        this.CancelInvoke("OnIceBreak");
    }

    /// <summary>
    /// Damage of the last hit, used for the ragdoll force.
    /// </summary>
    int lastDamage;
    /// <summary>
    /// For a non-player target the damage is added to the main controller's TotalHitValue; for a
    /// player outside support mode it sets support mode 3.
    /// </summary>
    void OnApplyDamage(CDamageInfo damageInfo)
    {
        int iDamage = damageInfo.m_iValue;

        lastDamage = iDamage;
        if (charAttr != null && !charAttr.IsPC && charAttr.IsTarget)
        {
            GameObject main_obj = GameObject.FindGameObjectWithTag("main_control");
            TELRIRELMainController mainController = main_obj.GetComponent<TELRIRELMainController>();
            mainController.TotalHitValue += iDamage;
        }
        else if (charAttr && charAttr.IsPC && !charAttr._bSupport)
        {
            var main_obj = GameObject.FindGameObjectWithTag("main_control");
            var mainController = main_obj.GetComponent<TELRIRELMainController>();
            mainController.SupportMode(3);
        }
    }

    /// <summary>
    /// Ends the ragdoll, either by blending back to animation or by removing the ragdoll
    /// components, then hands control back to the NPC with its HitTime at 0.
    /// </summary>
    void DisRagdoll(bool bBlend)
    {
        if (_bPlayRagdoll)
        {
            _bPlayRagdoll = false;
            if (bBlend)
            {
                GetComponent<RagdollController>().OnBlendAnimation();
            }
            else
            {
                GetComponent<RagdollController>().CleanRagdollComponents();
            }
            NPCController monster_controller = GetComponent<NPCController>();
            if (monster_controller)
            {
                monster_controller.enabled = true;
                monster_controller.HitTime = 0f;
            }
        }
    }

    /// <summary>
    /// Starts ragdoll physics unless the character is caught. It disables the NPC controller and
    /// pushes the body up and back; every frame end it then moves the root under the Hips bone and
    /// drops the shadow onto the ground below. Returns false when there is no RagdollController or
    /// the character is caught.
    /// </summary>
    bool OnRagdoll()
    {
        if (GetComponent<RagdollController>() && !IsCaught())
        {
            _bPlayRagdoll = true;
            if (GetComponent<NPCController>() != null)
            {
                GetComponent<NPCController>().enabled = false;
            }

            // The damage is clamped to 3000..4000 and scaled by PauseController.orgFixedDeltaTime:
            // damage 120 uses 3000, and damage 5000 uses 4000.
            float fAddForce = Mathf.Clamp(lastDamage, 3000, 4000) * PauseController.orgFixedDeltaTime;

            // A random 0.5 to 2 units up, minus one unit forward, normalized, gives steeper or
            // flatter backward launches.
            Vector3 addFoce = Random.Range(0.5f, 2f) * transform.up.normalized - transform.forward.normalized;
            GetComponent<RagdollController>().StartRagdoll(fAddForce * addFoce.normalized, ForceMode.Impulse);

            Transform hips = APControl.parent.FindChild("Hips");
            Transform shadow = APControl.FindChild("Blob");
            // Runs while hips, shadow and ragdoll all exist. Moving the root carries the hips with
            // it, so the second line puts the hips back where physics left them.
            CDaemon.WhileCallOnFrameEnd(() => { return hips && shadow && _bPlayRagdoll; }, () =>
            {
                transform.position = new Vector3(hips.transform.position.x, transform.position.y, hips.transform.position.z);
                hips.transform.position = new Vector3(transform.position.x, hips.transform.position.y, transform.position.z);
                RaycastHit hit;
                if (Physics.Raycast(transform.position, Vector3.down, out hit, float.MaxValue, ragdollLayerMask))
                {
                    shadow.position = hit.point;
                }
                else
                {
                    shadow.gameObject.SetActive(false);
                }
            });

            return true;
        }

        return false;
    }

    /// <summary>
    /// Ground mask for the ragdoll shadow: characterLayerMask with the Boundary bit also flipped
    /// off. It is declared after characterLayerMask, and static initializers run in textual order,
    /// so that value is already set.
    /// </summary>
    static int ragdollLayerMask = characterLayerMask ^ (1 << LayerMask.NameToLayer("Boundary"));

    /// <summary>
    /// Handles death. It disables a scene object's collider, tries the ragdoll, removes the earth
    /// mark for non-players, clears shield, daze and ice, switches the capsule off and ends running
    /// actions. A death path is then picked, unless the character is caught.
    /// </summary>
    void OnDead()
    {
        if (charAttr.IsSceneObj && collider)
        {
            collider.enabled = false;
        }

        OnRagdoll();
        Transform markEarth = APControl.FindChild("mark_earth(Clone)");
        if (markEarth && !IsPC())
        {
            Destroy(markEarth.gameObject);
        }

        _bDead = true;
        _bShieldBreak = false;
        ShowDazeSFX(false);
        OnIceBreak();

        if (capsulecollider)
        {
            capsulecollider.enabled = false;
        }

        if (_bAtk || _bAtkSkill || _bFeverSkill || EmoState || animation.IsPlaying(anim_dodge))
        {
            OnEventAttackEnd();
            _bEmo = false;
        }

        if (_iHitAnime < HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04)
        {

            // Non-players, and players whose dead clip name contains npc_dead_, die by launch.
            // Without ragdoll they enter a HITFLY air sequence with one stay loop, so
            // OnEventHitAirNext removes a non-player on landing. With ragdoll only the dead event
            // clip plays: enemies and scene objects are pooled or destroyed after 3 s (display
            // call at 2.5 s), and friends are hidden after 2.5 s in cross PvP.
            if (anim_dead.IndexOf("npc_dead_") != -1 || !_bPC)
            {
                animation.Stop();
                if (!_bPlayRagdoll)
                {
                    animation[anim_hit_air_01].speed = BscAnimSpeed[anim_hit_air_01];
                    _fBscSpeed = BscAnimSpeed[anim_hit_air_01];
                    animation.Play(anim_hit_air_01, PlayMode.StopAll);
                    PlayAnimationEvent((int)AnimeID.HIT_AIR_01, BscAnimSpeed[anim_hit_air_01]);

                    _sAction = anim_hit_air_01;
                    _bHit = true;

                    _iHitRollCount = 1;
                    _iHitAnime = HitAnimeState.HIT_AIR_UP;
                    CHurtInfo ci = new CHurtInfo();
                    ci.m_HurtState = CHurtInfo.HurtState.HITFLY;
                    ci.m_fDistance = 1f;
                    ci.m_AttackerPos = transform.position + transform.forward * 0.2f;
                    if (charController != null)
                    {
                        charController[0].OnHurtAnimeWithEvent(ci);
                    }
                }
                else
                {
                    PlayAnimationEvent((int)AnimeID.DEAD, BscAnimSpeed[anim_dead]);
                    _iHitAnime = HitAnimeState.HIT_AIR_DOWN;
                    _sAction = anim_dead;

                    if (charAttr.IsEnemy || charAttr.IsSceneObj)
                    {
                        PoolUnit pool = GetComponent<PoolUnit>();
                        if (pool)
                        {
                            pool._Time = 3f;
                            pool.enabled = true;

                            _fDeadDelayTime = 2.5f;
                        }
                        else if (!charAttr.isRemote)
                        {
                            Destroy(gameObject, 3f);

                            _fDeadDelayTime = 2.5f;
                        }
                    }
                    else if (charAttr.IsFriend || charAttr.IsEnemy)
                    {
                        if (Pvp.IsCrossPvp)
                        {
                            CDaemon.DelayCall(2.5f, () => { gameObject.SetActive(false); });
                        }
                    }
                }
            }
            else
            {
                // The remaining case plays the dead clip on layer 1, held at its end. Enemies and
                // scene objects go to the pool or, when local, are destroyed after 3.5 s; players
                // and friends are hidden after 3 s in cross PvP.
                animation[anim_dead].layer = 1;
                animation[anim_dead].wrapMode = WrapMode.ClampForever;
                animation[anim_dead].speed = BscAnimSpeed[anim_dead];
                _fBscSpeed = BscAnimSpeed[anim_dead];
                animation.Play(anim_dead, PlayMode.StopAll);
                PlayAnimationEvent((int)AnimeID.DEAD, BscAnimSpeed[anim_dead]);
                if (charAttr.IsEnemy || charAttr.IsSceneObj)
                {
                    PoolUnit pool = GetComponent<PoolUnit>();
                    if (pool)
                    {
                        pool.enabled = true;
                    }
                    else if (!charAttr.isRemote)
                    {
                        Destroy(gameObject, 3.5f);

                        _fDeadDelayTime = 3f;
                    }
                }
                else if (charAttr.IsPC || charAttr.IsFriend)
                {
                    if (Pvp.IsCrossPvp)
                    {
                        CDaemon.DelayCall(3f, () => { gameObject.SetActive(false); });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the companion "_event" clip that carries this action's animation events. It plays
    /// once, on layer 2, alongside the main clip; nothing happens when the action has no event
    /// name.
    /// </summary>
    void PlayAnimationEvent(int take_id)
    {
        string take_name = GetAnimationEventName(take_id, _iMotionID);
        if (!string.IsNullOrEmpty(take_name))
        {
            take_name = take_name + "_event";
            animation[take_name].wrapMode = WrapMode.Once;
            animation[take_name].layer = 2;
            animation.Play(take_name);
        }
    }

    /// <summary>
    /// Same as above, with the event clip's speed set to match the main clip.
    /// </summary>
    void PlayAnimationEvent(int take_id, float atk_speed)
    {
        string take_name = GetAnimationEventName(take_id, _iMotionID);
        if (!string.IsNullOrEmpty(take_name))
        {
            take_name = take_name + "_event";
            animation[take_name].wrapMode = WrapMode.Once;
            animation[take_name].speed = atk_speed;
            animation[take_name].layer = 2;
            animation.Play(take_name);
        }
    }

    /// <summary>
    /// Catch variant: also starts the event clip at the given time, so its events line up with a
    /// catch clip joined midway; this one does not set the layer.
    /// </summary>
    void PlayCatchAnimationEvent(int take_id, float atk_speed, float time)
    {
        string take_name = GetAnimationEventName(take_id, _iMotionID);
        if (!string.IsNullOrEmpty(take_name))
        {
            take_name = take_name + "_event";
            animation[take_name].wrapMode = WrapMode.Once;
            animation[take_name].speed = atk_speed;
            animation[take_name].time = time;
            animation.Play(take_name);
        }
    }

    /// <summary>
    /// Queues a normal attack press, refused during skills, hits, stage clips and locks. The queued
    /// step grows by one per press, or restarts one past the playing step if it has fallen behind,
    /// and is capped at _iAtkSeqMax. Only the first press plays directly; later presses are
    /// consumed by OnEventAttackNext.
    /// </summary>
    void DidAttack()
    {
        if (_bAtkSkill || _bFeverSkill || _bHit || IsInOutStage() || IsLockMotion)
        {
            return;
        }

        if (_iAtkSeqNow >= _iAtkSeq)
        {
            _iAtkSeqNow++;
        }
        else
        {
            _iAtkSeqNow = _iAtkSeq + 1;
        }

        NPCAI ai = GetComponent<NPCAI>();
        // For a CharController whose NPCAI is disabled, and for special AI, only one press ahead
        // of the playing step is kept: with step 1 playing, a third press still leaves 2.
        if (_iAtkSeqNow > _iAtkSeq + 1 && GetComponent<CharController>() != null && ai != null && ai.enabled == false)
        {
            _iAtkSeqNow = _iAtkSeq + 1;
        }
        else if (_iAtkSeqNow > _iAtkSeq + 1 && ai != null && ai.IsSpecialAI)
        {
            _iAtkSeqNow = _iAtkSeq + 1;
        }

        if (_iAtkSeqNow > _iAtkSeqMax)
        {
            _iAtkSeqNow = _iAtkSeqMax;
        }

        if (_iAtkSeqNow == 1)
        {
            // A first press while another action holds the character is dropped, and the counters
            // reset.
            if (_bAtk || EmoState || animation.IsPlaying(anim_dodge))
            {
                _iAtkSeq = 0;
                _iAtkSeqNow = 0;
                return;
            }

            _iAtkSeq = 1;
            _bAtkSkill = false;
            _iSkillType = Game.SkillType.None;
            _bFeverSkill = false;

            if (IsPC())
            {
                _ResetSpeed();
            }

            _PlayAttack(_iAtkSeq);
        }
    }

    void _ResetNormalAttack()
    {
        _iAtkSeq = 0;
        _iAtkSeqNow = 0;
    }

    /// <summary>
    /// Plays combo step id 1-5. It records the step when recording, stops all clips, picks the
    /// clip, applies the combined speed, starts the event clip at that speed and tells listeners.
    /// The clip holds its last frame until UpdateAttack or OnEventAttackNext moves on.
    /// </summary>
    void _PlayAttack(int id)
    {
        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.DoAttack, charAttr.HP, charAttr.SP, charAttr.DS, string.Format("[{0}]", id));
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.DoAttack, charAttr.HP, charAttr.SP, charAttr.DS, string.Format("[{0}]", id));
            }
        }

        string anim_name = string.Empty;
        animation.Stop();

        int animeid = 0;
        switch (id)
        {
            case 1:
                anim_name = anim_atk_01;
                animeid = (int)AnimeID.ATTACK_01;
                break;
            case 2:
                anim_name = anim_atk_02;
                animeid = (int)AnimeID.ATTACK_02;
                break;
            case 3:
                anim_name = anim_atk_03;
                animeid = (int)AnimeID.ATTACK_03;
                break;
            case 4:
                anim_name = anim_atk_04;
                animeid = (int)AnimeID.ATTACK_04;
                break;
            case 5:
                anim_name = anim_atk_05;
                animeid = (int)AnimeID.ATTACK_05;
                break;
        }

        // A player outside support mode sets support mode 0.
        if (charAttr != null && charAttr.IsPC && !charAttr._bSupport)
        {
            var main_obj = GameObject.FindGameObjectWithTag("main_control");
            var mainController = main_obj.GetComponent<TELRIRELMainController>();
            mainController.SupportMode(0);
        }

        animation[anim_name].wrapMode = WrapMode.ClampForever;
        animation[anim_name].speed = _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_name] * _fInfluSpeed;
        _fBscSpeed = BscAnimSpeed[anim_name];
        animation.Play(anim_name, PlayMode.StopAll);

        PlayAnimationEvent(animeid, _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_name] * _fInfluSpeed);

        _sAction = anim_name;
        _bAtk = true;

        // A player charges when global charging is on or an enabled NPCController drives it.
        if (_bPC)
        {
            if (TELRIRELMainController.charge || (GetComponent<NPCController>() && GetComponent<NPCController>().enabled))
            {
                SendMessage("DoCharge", id, SendMessageOptions.DontRequireReceiver);
            }
        }

        SendMessage("PlayAttack", id, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Starts the skill. It is refused while another skill, a dodge, a stage clip, a lock, a hit
    /// beyond HIT_BACK or a catch skill runs. It records the opponent's positions when recording,
    /// cancels a normal attack, and gives invincibility to players, bosses above 1 and friends. It
    /// then clears the hit state, plays the skill at combined speed and starts the show-time camera
    /// effect.
    /// </summary>
    void DidAttackSkill()
    {
        if (_bAtkSkill || _bFeverSkill || animation.IsPlaying(anim_dodge) || IsInOutStage() || IsLockMotion)
        {
            return;
        }
        if (_iHitAnime > HitAnimeState.HIT_BACK)
        {
            return;
        }
        if (IsUsingCatchSkill())
        {
            return;
        }

        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                Vector3 oppPosition = _pTELRIRELMaincontroller.MainPVPOpponent.transform.position;
                Vector3 oppAPposition = Vector3.zero;
                CharAnimation ca = _pTELRIRELMaincontroller.MainPVPOpponent.GetComponent<CharAnimation>();
                if (ca)
                {
                    oppAPposition = ca.APControl.position;
                }
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnSkill, charAttr.HP, charAttr.SP, charAttr.DS
                    , FightingRecordController.JsonDump(oppPosition, oppAPposition));
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                Vector3 oppPosition = _pTELRIRELMaincontroller.MainPVPOpponent.transform.position;
                Vector3 oppAPposition = Vector3.zero;
                CharAnimation ca = _pTELRIRELMaincontroller.MainPVPOpponent.GetComponent<CharAnimation>();
                if (ca)
                {
                    oppAPposition = ca.APControl.position;
                }
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnSkill, charAttr.HP, charAttr.SP, charAttr.DS
                    , FightingRecordController.JsonDump(oppPosition, oppAPposition));
            }
        }

        SendMessage("OnSklllInfluence", SendMessageOptions.DontRequireReceiver);

        if (_bAtk)
        {
            OnEventAttackEnd();
            _ResetNormalAttack();
        }

        if (_bPC || charAttr != null && (charAttr._bBoss > 1 || charAttr.IsFriend))
        {
            _bBuffInvincible = true;
        }

        if (charAttr != null && charAttr.IsPC && !charAttr._bSupport)
        {
            var main_obj = GameObject.FindGameObjectWithTag("main_control");
            var mainController = main_obj.GetComponent<TELRIRELMainController>();
            mainController.SupportMode(2);
        }

        _ResetSpeed();

        if (_bHit || _iHitAnime != HitAnimeState.NONE)
        {
            _bHit = false;
            _iHitAnime = HitAnimeState.NONE;
        }

        animation[anim_skill].wrapMode = WrapMode.ClampForever;
        animation[anim_skill].speed = _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_skill] * _fInfluSpeed;
        _fBscSpeed = BscAnimSpeed[anim_skill];
        animation.Play(anim_skill, PlayMode.StopAll);

        _sAction = anim_skill;
        _bAtkSkill = true;
        _iSkillType = Game.SkillType.Skill0;

        PlayAnimationEvent((int)AnimeID.SKILL, _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_skill] * _fInfluSpeed);

        SendMessage("DidUseSkill", 0, SendMessageOptions.DontRequireReceiver);
        this._ShowTimeStart(true, true);
    }

    /// <summary>
    /// Same gates as the skill, but without the influence message, invincibility or show time; it
    /// plays the fever clip as skill type Skill1.
    /// </summary>
    void DidFeverSkill()
    {
        if (_bAtkSkill || _bFeverSkill || animation.IsPlaying(anim_dodge) || IsInOutStage() || IsLockMotion)
        {
            return;
        }
        if (_iHitAnime > HitAnimeState.HIT_BACK)
        {
            return;
        }
        if (IsUsingCatchSkill())
        {
            return;
        }

        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnFeverSkill, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.OnFeverSkill, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
        }

        if (_bAtk)
        {
            OnEventAttackEnd();
            _ResetNormalAttack();
        }

        if (charAttr != null && charAttr.IsPC && !charAttr._bSupport)
        {
            var main_obj = GameObject.FindGameObjectWithTag("main_control");
            var mainController = main_obj.GetComponent<TELRIRELMainController>();
            mainController.SupportMode(2);
        }

        _ResetSpeed();

        if (_bHit || _iHitAnime != HitAnimeState.NONE)
        {
            _bHit = false;
            _iHitAnime = HitAnimeState.NONE;
        }

        animation[anim_skill2].wrapMode = WrapMode.ClampForever;
        animation[anim_skill2].speed = _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_skill2] * _fInfluSpeed;
        _fBscSpeed = BscAnimSpeed[anim_skill2];
        animation.Play(anim_skill2, PlayMode.StopAll);

        _sAction = anim_skill2;
        _bFeverSkill = true;
        _iSkillType = Game.SkillType.Skill1;

        PlayAnimationEvent((int)AnimeID.SKILL2, _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_skill2] * _fInfluSpeed);

        SendMessage("DidUseSkill", 1, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Starts muso; force skips the dodge, stage and catch gate. Invincibility is raised before
    /// anything else, and any running action is cut. All three skill flags go up, so skill checks
    /// and UpdateAttack treat muso as a skill.
    /// </summary>
    void DidMusoSkill(bool force = false)
    {
        bool state = false;
        if (animation.IsPlaying(anim_dodge) || IsInOutStage() || IsUsingCatchSkill())
        {
            state = true;
        }

        if (!force && state)
        {
            return;
        }

        _bBuffInvincible = true;
        if (IsDoAction())
        {
            OnEventAttackEnd();
            _ResetNormalAttack();
        }

        animation[anim_muso].wrapMode = WrapMode.ClampForever;
        animation[anim_muso].speed = _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_muso] * _fInfluSpeed;
        _fBscSpeed = BscAnimSpeed[anim_muso];
        animation.Play(anim_muso, PlayMode.StopAll);

        _sAction = anim_muso;
        _bAtkSkill = true;
        _bFeverSkill = true;
        _bMusoSkill = true;
        _iSkillType = Game.SkillType.SkillMuso;

        PlayAnimationEvent((int)AnimeID.MUSO, _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_muso] * _fInfluSpeed);
        _ShowTimeMusoSkillStart();
    }

    /// <summary>
    /// Starts a dodge unless a skill, a running dodge, being caught, a lock or a catch skill
    /// prevents it; a normal attack or hit is cut short. The dodge grants invincibility until
    /// UpdateAttack ends it at the clip's end.
    /// </summary>
    void DidDodge()
    {
        if (_bAtkSkill || _bFeverSkill)
        {
            return;
        }
        if (string.IsNullOrEmpty(anim_dodge))
        {
            return;
        }
        if (animation.IsPlaying(anim_dodge))
        {
            return;
        }
        if (_iHitAnime >= HitAnimeState.HIT_CAUGHT_SPEAR_SKILL04 && _iHitAnime < HitAnimeState.HIT_MAX)
        {
            return;
        }
        if (IsLockMotion)
        {
            return;
        }
        if (IsUsingCatchSkill())
        {
            return;
        }

        if (FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng)
        {
            if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPC.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(true
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.DoDodge, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
            else if (gameObject.activeSelf && _pTELRIRELMaincontroller.MainPVPOpponent.name == gameObject.name)
            {
                FightingRecordController.Instance.RecordKeyframeAction(false
                    , Time.frameCount, transform.position, transform.forward
                    , GamePadAction.DoDodge, charAttr.HP, charAttr.SP, charAttr.DS, "[]");
            }
        }

        if (_bAtk || _bAtkSkill || _bFeverSkill)
        {
            OnEventAttackEnd();
            _ResetNormalAttack();
        }

        if (_bHit || _iHitAnime != HitAnimeState.NONE)
        {
            _bHit = false;
            _iHitAnime = HitAnimeState.NONE;
        }

        if (IsPC())
        {
            _ResetSpeed();
        }

        animation[anim_dodge].wrapMode = WrapMode.ClampForever;
        animation[anim_dodge].speed = BscAnimSpeed[anim_dodge];
        _fBscSpeed = BscAnimSpeed[anim_dodge];
        animation.Play(anim_dodge, PlayMode.StopAll);

        _sAction = anim_dodge;
        PlayAnimationEvent((int)AnimeID.DODGE, BscAnimSpeed[anim_dodge]);

        _bBuffInvincible = true;
    }

    /// <summary>
    /// When set, CheckCollider undoes every horizontal move in the cases where its correction runs.
    /// </summary>
    public bool bKeepRolePos = false;

    /// <summary>
    /// Lets DidOutStage leave even while the character is busy; the flag is cleared once used.
    /// </summary>
    public bool bForceOutStage = false;

    /// <summary>
    /// After the fight ends, hurts, hit colours and exits are ignored.
    /// </summary>
    public bool bfightingFinish = false;

    /// <summary>
    /// Leaves the stage. While the character is busy, the request stays pending in _bOutStage for
    /// UpdateLoopAnimation to retry. Without an exit clip the character switches out at once;
    /// otherwise the exit clip plays with invincibility and support mode is dropped.
    /// </summary>
    private void DidOutStage()
    {
        if (bfightingFinish)
        {
            _bOutStage = false;
            return;
        }

        if (!bForceOutStage)
        {
            if (_bAtk || _bAtkSkill || _bFeverSkill || _bHit || animation.IsPlaying(anim_dodge) ||
                animation.IsPlaying(anim_in) || animation.IsPlaying(anim_out))
            {
                _bOutStage = true;
                return;
            }
        }

        bForceOutStage = false;

        if (string.IsNullOrEmpty(anim_out))
        {
            OnEventSwitchOut();
        }
        else
        {
            _bOutStage = false;
            _bBuffInvincible = true;

            if (IsPC())
            {
                _ResetSpeed();
            }

            animation[anim_out].wrapMode = WrapMode.ClampForever;
            animation[anim_out].speed = BscAnimSpeed[anim_out];
            _fBscSpeed = BscAnimSpeed[anim_out];
            animation.Play(anim_out, PlayMode.StopAll);

            _sAction = anim_out;

            PlayAnimationEvent((int)AnimeID.OUT, BscAnimSpeed[anim_out]);
            if (charAttr != null)
            {
                charAttr._bSupport = false;
            }
        }
    }

    /// <summary>
    /// Plays the entry clip with invincibility. For players no end is scheduled here. Other
    /// non-friends end the entry through a timed OnEventAttackEnd after the clip length, plus one
    /// second for _bBoss 3 and above; the remaining case ends after the clip length without an
    /// event clip.
    /// </summary>
    void DidInStage()
    {
        if (string.IsNullOrEmpty(anim_in))
        {
            return;
        }

        if (IsPC())
        {
            _ResetSpeed();
        }

        _bBuffInvincible = true;

        animation[anim_in].wrapMode = WrapMode.ClampForever;
        animation[anim_in].speed = BscAnimSpeed[anim_in];
        _fBscSpeed = BscAnimSpeed[anim_in];
        animation.Play(anim_in, PlayMode.StopAll);

        _sAction = anim_in;

        if (IsPC())
        {
            PlayAnimationEvent((int)AnimeID.IN, BscAnimSpeed[anim_in]);
        }
        else if (charAttr && !charAttr.IsFriend)
        {
            float more = charAttr._bBoss >= 3 ? 1f : 0f;

            PlayAnimationEvent((int)AnimeID.IN, BscAnimSpeed[anim_in]);
            CancelInvoke("OnEventAttackEnd");
            Invoke("OnEventAttackEnd", animation[anim_in].length + more);
        }
        else
        {
            CancelInvoke("OnEventAttackEnd");
            Invoke("OnEventAttackEnd", animation[anim_in].length);
        }
    }

    /// <summary>
    /// Same entry without the event clip, always ended by the timed OnEventAttackEnd.
    /// </summary>
    void DidInStageWithoutEvent()
    {
        if (string.IsNullOrEmpty(anim_in))
        {
            return;
        }

        if (IsPC())
        {
            _ResetSpeed();
        }

        _bBuffInvincible = true;

        animation[anim_in].wrapMode = WrapMode.ClampForever;
        animation[anim_in].speed = BscAnimSpeed[anim_in];
        _fBscSpeed = BscAnimSpeed[anim_in];
        animation.Play(anim_in, PlayMode.StopAll);

        _sAction = anim_in;

        CancelInvoke("OnEventAttackEnd");
        Invoke("OnEventAttackEnd", animation[anim_in].length);
    }

    /// <summary>
    /// Clears death, hit, shield and daze state and ends actions. Unless this is a player in PvP,
    /// it plays the revive clip with invincibility; _bAtk is raised so UpdateAttack ends the revive
    /// like an attack.
    /// </summary>
    void DidRevive()
    {
        _bDead = false;
        _iHitAnime = HitAnimeState.NONE;
        _bHit = false;
        _bShieldBreak = false;
        _fDazeTime = 0f;
        ShowDazeSFX(false);

        OnEventAttackEnd();

        if (!string.IsNullOrEmpty(anim_dead_revive))
        {
            if (!TELRIRELMainController.pvp || !IsPC())
            {
                _bAtk = true;

                animation[anim_dead_revive].wrapMode = WrapMode.ClampForever;
                animation[anim_dead_revive].speed = BscAnimSpeed[anim_dead_revive];
                _fBscSpeed = BscAnimSpeed[anim_dead_revive];
                animation.Play(anim_dead_revive, PlayMode.StopAll);

                _sAction = anim_dead_revive;
                PlayAnimationEvent((int)AnimeID.DEAD_REVIVE, BscAnimSpeed[anim_dead_revive]);

                OnEventBuffInvincible();
            }
        }

        if (capsulecollider)
        {
            capsulecollider.enabled = _bAPCollider;
        }
    }

    /// <summary>
    /// Plays an emote once. When refused, it still sends UnFreeEmo so any emote lock set for it is
    /// lifted.
    /// </summary>
    void DidEmo()
    {
        if (_bAtk || _bAtkSkill || _bFeverSkill || _bHit || EmoState || string.IsNullOrEmpty(anim_emo) || IsLockMotion)
        {
            SendMessage("UnFreeEmo", SendMessageOptions.DontRequireReceiver);
            return;
        }

        if (IsPC())
        {
            _ResetSpeed();
        }

        animation[anim_emo].wrapMode = WrapMode.Once;
        animation[anim_emo].speed = BscAnimSpeed[anim_emo];
        _fBscSpeed = BscAnimSpeed[anim_emo];
        animation.Play(anim_emo, PlayMode.StopAll);
        PlayAnimationEvent((int)AnimeID.EMO, BscAnimSpeed[anim_emo]);

        _sAction = anim_emo;
        _bEmo = true;
    }

    /// <summary>
    /// Ends the current action and leaves: it switches out at once when there is no exit clip,
    /// otherwise it plays that clip. Unlike DidOutStage, it has no busy check.
    /// </summary>
    void DidMusoOutStage()
    {
        OnEventAttackEnd();
        if (string.IsNullOrEmpty(anim_out))
        {
            OnEventSwitchOut();
        }
        else
        {
            animation[anim_out].wrapMode = WrapMode.ClampForever;
            animation[anim_out].speed = BscAnimSpeed[anim_out];
            _fBscSpeed = BscAnimSpeed[anim_out];
            animation.Play(anim_out, PlayMode.StopAll);

            _sAction = anim_out;
            PlayAnimationEvent((int)AnimeID.OUT, BscAnimSpeed[anim_out]);
        }
    }

    /// <summary>
    /// Win pose under the same gates as the skill. It holds its last frame, and IsDoAction keeps
    /// treating it as busy.
    /// </summary>
    void DidWinPose()
    {
        if (_bAtkSkill || _bFeverSkill || animation.IsPlaying(anim_dodge) || IsInOutStage())
        {
            return;
        }

        if (_iHitAnime > HitAnimeState.HIT_BACK)
        {
            return;
        }
        if (IsUsingCatchSkill())
        {
            return;
        }

        if (_bAtk)
        {
            OnEventAttackEnd();
            _ResetNormalAttack();
        }

        if (_bPC || (charAttr != null && (charAttr._bBoss > 1 || charAttr.IsFriend)))
        {
            _bBuffInvincible = true;
        }

        _ResetSpeed();

        if (_bHit || _iHitAnime != HitAnimeState.NONE)
        {
            _bHit = false;
            _iHitAnime = HitAnimeState.NONE;
        }

        animation[anim_win].wrapMode = WrapMode.ClampForever;
        animation[anim_win].speed = _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_win] * _fInfluSpeed;
        _fBscSpeed = BscAnimSpeed[anim_win];
        animation.Play(anim_win, PlayMode.StopAll);

        _sAction = anim_win;
        PlayAnimationEvent((int)AnimeID.WIN, _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[anim_win] * _fInfluSpeed);
    }

    /// <summary>
    /// Plays any pose by AnimeID at base speed, held at its end. DEAD also marks the character
    /// dead, and a timed OnEventAttackEnd is cancelled so the pose stays.
    /// </summary>
    void DidPose(AnimeID pose)
    {
        string name = GetAnimationName((int)pose, _iMotionID);
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        animation.Stop();
        animation[name].wrapMode = WrapMode.ClampForever;
        animation[name].speed = BscAnimSpeed[name];
        _fBscSpeed = BscAnimSpeed[name];
        animation.Play(name, PlayMode.StopAll);

        _sAction = name;
        if (pose == AnimeID.DEAD)
        {
            _bDead = true;
        }

        PlayAnimationEvent((int)pose, BscAnimSpeed[name]);

        CancelInvoke("OnEventAttackEnd");
    }

    public void MusoState(bool state)
    {
        _bMusoState = state;
    }
    #endregion

    #region SFX OR CONTROLLER
    /// <summary>
    /// Skill show time for players, bosses above 1 and friends. Unless the camera is moving, it
    /// slows animation, zooms for players and, with mask, culls everything but the Character layer
    /// on a solid background. With flash it plays the star effect and sound, and _ShowTimeEnd is
    /// scheduled from the current action's speed factors.
    /// </summary>
    void _ShowTimeStart(bool mask, bool flash)
    {
        if (charAttr == null)
        {
            return;
        }

        if (IsPC() || ((charAttr && charAttr._bBoss > 1 || charAttr.IsFriend)))
        {
            SmoothFollow camera = Camera.main == null ? null : Camera.main.gameObject.GetComponent<SmoothFollow>();

            if (camera == null || !camera._isCamMovement)
            {
                PauseController.Instance.SlowAnimation(true, 0.1f);
                if (IsPC())
                {
                    PauseController.Instance.CameraZoom(0.6f, 0.2f, false);
                }
                if (mask)
                {
                    PauseController.Instance.CullingEverything();
                    PauseController.Instance.VisibleCullingMask("Character");
                    if (Camera.main)
                    {
                        Camera.main.clearFlags = CameraClearFlags.SolidColor;
                    }
                    if (BeCoverManager.Instance)
                    {
                        BeCoverManager.Instance.turnOff();
                    }
                }
            }

            if (flash)
            {
                OnEventSFX("sfx_skill_star", 0f, GetAnimaitonSpeed());
                GameSoundManager.Instance.PlayOneShot("K3_supercombo", APControl.position);
            }
            Invoke("_ShowTimeEnd", 0.8f / _fAtkSpeed * _fAtkSpeedBuff * BscAnimSpeed[_sAction] * _fInfluSpeed);
        }
        else if (charAttr.IsFriend && flash)
        {
            OnEventSFX("sfx_skill_star", 0f, GetAnimaitonSpeed());
            GameSoundManager.Instance.PlayOneShot("K3_supercombo", APControl.position);
        }
    }

    /// <summary>
    /// Undoes show time. When a boss above 1 ends it, the main player's attack speed is reset too.
    /// </summary>
    void _ShowTimeEnd()
    {
        if (IsPC() || ((charAttr && charAttr._bBoss > 1 || charAttr.IsFriend)))
        {
            PauseController.Instance.SlowAnimation(false, 1f);
        }

        SmoothFollow camera = Camera.main.gameObject.GetComponent<SmoothFollow>();
        if (camera == null || !camera._isCamMovement)
        {
            if (IsPC())
            {
                PauseController.Instance.CameraZoom(1f, 0.2f, false);
            }
            PauseController.Instance.CullingNothing();
            if (Camera.main)
            {
                Camera.main.clearFlags = CameraClearFlags.Skybox;
            }
            if (BeCoverManager.Instance)
            {
                BeCoverManager.Instance.turnOn();
            }
        }

        if (charAttr._bBoss > 1)
        {
            GameObject controller = GameObject.FindGameObjectWithTag("main_control");
            if (controller != null)
            {
                TELRIRELMainController ctrl = controller.GetComponent<TELRIRELMainController>();
                if (ctrl != null && ctrl.MainPC != null)
                {
                    CharAnimation MainPC = ctrl.MainPC.GetComponent<CharAnimation>();
                    if (MainPC != null)
                    {
                        MainPC.ResetAtkSpeed();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Muso entry show time: unless the camera is moving, it slows this character's animation and
    /// zooms for 0.8 s.
    /// </summary>
    void _ShowTimeMusoInStageStart()
    {
        SmoothFollow camera = Camera.main.gameObject.GetComponent<SmoothFollow>();
        if (camera == null || !camera._isCamMovement)
        {
            PauseController.Instance.SlowAnimation(true, 0.3f, gameObject);
            PauseController.Instance.CameraZoom(0.6f, 0.2f, false);
            Invoke("_ShowTimeMusoInSgateEnd", 0.8f);
        }
    }

    void _ShowTimeMusoInSgateEnd()
    {
        SmoothFollow camera = Camera.main.gameObject.GetComponent<SmoothFollow>();
        if (camera == null || !camera._isCamMovement)
        {
            PauseController.Instance.SlowAnimation(false, 1f, gameObject);
            PauseController.Instance.CameraZoom(1f, 0.2f, false);
        }
    }

    /// <summary>
    /// Muso skill show time for the same 0.8 s, always followed by the star effect and sound.
    /// </summary>
    void _ShowTimeMusoSkillStart()
    {
        SmoothFollow camera = Camera.main.gameObject.GetComponent<SmoothFollow>();
        if (camera == null || !camera._isCamMovement)
        {
            PauseController.Instance.CameraZoom(0.6f, 0.2f, false);
            PauseController.Instance.SlowAnimation(true, 0.3f, gameObject);
            Invoke("_ShowTimeMusoSkillEnd", 0.8f);
        }
        OnEventSFX("sfx_skill_star", 0f, GetAnimaitonSpeed());
        GameSoundManager.Instance.PlayOneShot("K3_supercombo", APControl.position);
    }

    void _ShowTimeMusoSkillEnd()
    {
        SmoothFollow camera = Camera.main.gameObject.GetComponent<SmoothFollow>();
        if (camera == null || !camera._isCamMovement)
        {
            PauseController.Instance.SlowAnimation(false, 1f, gameObject);
            PauseController.Instance.CameraZoom(1f, 0.2f, false);
        }
    }

    #endregion

    #region ANIMATION SPEED AND OTHER INFLUENCE

    /// <summary>
    /// Hit-stop for the player. On normal attacks it shakes the camera, then runs three speed
    /// stages through the delayed calls, dropping any pending stages first. With HitFeedBack 0.1
    /// and every other factor 1, the clip runs at 0.1 now, 1.2 after 0.1 s, and 1.0 after another
    /// 0.1 s.
    /// </summary>
    void OnEventNormalHit(float HitFeedBack)
    {
        if (IsPC() && !IsUsingCatchSkill())
        {
            if (Camera.main != null)
            {
                if (!IsUsingAttackSkill())
                {
                    SmoothFollow camera = Camera.main.gameObject.GetComponent<SmoothFollow>();
                    if (camera != null && !camera.bShake)
                    {
                        camera.DoShake(6, 0f, 0.1f, 0.2f, 0.008f, 0.01f);
                    }
                }
            }
            m_listDelayFuntion.Clear();
            _ChangeAnimationSpeed(HitFeedBack * _fAtkSpeedBuff * _fBscSpeed * _fInfluSpeed);
            _fHitSpeed = HitFeedBack;

            CDelayFunction delayFun = new CDelayFunction();
            delayFun.fActiveTime = 0.1f;
            delayFun.OnHitFeedBack = _HitFeedBackEnd;
            m_listDelayFuntion.Add(delayFun);
            _fHitFeedBackTime = 0.1f;
        }
    }

    /// <summary>
    /// Second hit-stop stage: 1.2 times full speed, then queues _ResetSpeed after
    /// _fHitFeedBackTime.
    /// </summary>
    void _HitFeedBackEnd()
    {
        _ChangeAnimationSpeed(1.2f * _fAtkSpeed * _fAtkSpeedBuff * _fBscSpeed * _fInfluSpeed);

        _fHitSpeed = 1.2f;

        CDelayFunction delayFun = new CDelayFunction();
        delayFun.fActiveTime = _fHitFeedBackTime;
        delayFun.OnHitFeedBack = new CDelayFunction.FnHitFeedBack(_ResetSpeed);
        m_listDelayFuntion.Add(delayFun);
    }

    /// <summary>
    /// Delayed calls, ticked in Update; _ResetSpeed and OnEventNormalHit clear them.
    /// </summary>
    List<CDelayFunction> m_listDelayFuntion = new List<CDelayFunction>();

    /// <summary>
    /// A pending call: fTime accumulates deltaTime, and the callback runs once fTime reaches
    /// fActiveTime.
    /// </summary>
    class CDelayFunction
    {
        public delegate void FnHitFeedBack();
        public FnHitFeedBack OnHitFeedBack = null;
        public float fTime = 0;
        public float fActiveTime = 0;
    }

    /// <summary>
    /// Only players reset here.
    /// </summary>
    public void ResetAtkSpeed()
    {
        if (_bPC)
        {
            _ResetSpeed();
        }
    }

    /// <summary>
    /// Drops pending feedback stages, sets the current clip back to full speed and returns the hit
    /// factor to 1.
    /// </summary>
    void _ResetSpeed()
    {
        m_listDelayFuntion.Clear();
        _ChangeAnimationSpeed(_fAtkSpeed * _fAtkSpeedBuff * _fBscSpeed * _fInfluSpeed);
        _fHitSpeed = 1f;
    }

    void _ResetCatchSFXSpeed()
    {
    }

    /// <summary>
    /// Applies a speed to the current clip and its event clip together, so events stay in step.
    /// Nothing happens when no clip has the current name, as when idle.
    /// </summary>
    void _ChangeAnimationSpeed(float speed)
    {
        if (animation.GetClip(_sAction) == null)
        {
            return;
        }

        animation[_sAction].speed = speed;
        string sName = this.GetCurAnimEventName() + "_event";
        if (animation[sName])
        {
            animation[sName].speed = speed;
        }
    }
    #endregion

    /// <summary>
    /// Motion id from Init; it selects every clip and event name.
    /// </summary>
    private int _iMotionID = 0;
}

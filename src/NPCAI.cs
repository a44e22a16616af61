/*
 * Drives a character's per-frame combat and movement decisions from table data. Init loads an AI
 * entry from CommonData, builds the condition-driven AI states, splits behaviors into every-time
 * and regular lists, and cross-registers condition targets with other "enemy" and "sobj" objects.
 * Start reads references that Init sets, so Init has to run first; Start then prepares path
 * finding. Each Update advances the scaled timers while the game is playing, applies or reverts
 * AI-state effects, and then runs either the randomized special AI or one branch of the standard
 * chain (hit reaction, stay, current behavior, follow, escape, encircle). Every movement routine
 * writes the shared targetPos field and calls _MoveToTarget, which queues asynchronous path
 * searches on the PathFinder and walks the returned waypoints once _OnPathFindFinished reports
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Game;

/* 敵人行為類，控制敵人的行為 */
public class NPCAI : MonoBehaviour
{
    public class AIStrategy
    {
        public eSpecialAIState SpecialAIState;
        public List<int> EndCondition = new List<int>();
    }

    /// <summary>
    /// The three modes UpdateSpecialAI switches between. ATTACK chases and strikes, ESCAPE backs
    /// away or sidesteps, and NONE only lets SpecialAITime run toward the next re-roll.
    /// </summary>
    public enum eSpecialAIState
    {
        NONE = 0,
        ATTACK = 1,
        ESCAPE = 2
    }

    private bool _bSpecialAI = false;
    /// <summary>
    /// When true, Update hands every frame to UpdateSpecialAI and skips the whole standard behavior
    /// chain. The setter rolls fresh AttackRate and EscapeRate only on a false-to-true change, so
    /// setting true again keeps the current rates. The flag is also copied to CharAnimation when
    /// that component is present.
    /// </summary>
    public bool IsSpecialAI
    {
        get
        {
            return _bSpecialAI;
        }
        set
        {
            if (!_bSpecialAI && value)
            {
                InitSpecialAI();
            }

            _bSpecialAI = value;
            if (_pCharAmimation != null)
            {
                _pCharAmimation.IsSpecialAI = value;
            }
        }
    }
    /// <summary>
    /// Time spent in the current special mode. Once it reaches NextAITime, UpdateSpecialAI re-rolls
    /// the mode and sets it back to 0. Both fields start at 0, so the first special frame re-rolls
    /// at once.
    /// </summary>
    public float SpecialAITime;
    /// <summary>
    /// Seconds spent escaping while the target is within 10.5 units. While it is under 2,
    /// DoAIEscape sidesteps instead of backing straight off.
    /// </summary>
    public float EscapeTime;
    public Vector3 EscapeTarget = Vector3.zero;
    /// <summary>
    /// Point that the escape sidesteps lean toward. It is also the fallback destination, with y
    /// forced to 0.1, when the chosen escape point is blocked.
    /// </summary>
    public Vector3 SceneCenter = new Vector3(-0.075f, 0.1f, 0.367f);
    /// <summary>
    /// Static, so it is shared by every NPCAI. While false, LockTarget returns at once and each AI
    /// keeps its current _pTarget.
    /// </summary>
    public static bool SearchTarget = true;
    public float NextAITime;
    /// <summary>
    /// Countdown in unscaled seconds to the next skill-scoring roll in UpdateSpecialAI. It is
    /// re-rolled to 0–1 s each time, and it only runs while this character is not already using an
    /// attack skill.
    /// </summary>
    public float SkillTime = 1;
    /// <summary>
    /// Percent chance of a dodge this frame. UpdateDodge recomputes it from zero every special
    /// frame.
    /// </summary>
    public float DodgeRate;
    /// <summary>
    /// Weight of ATTACK in the mode roll. EscapeRate is the weight of ESCAPE, and a distance-based
    /// weight stands for NONE; all three are compared in UpdateSpecialAI.
    /// </summary>
    public float AttackRate = 60;
    public float EscapeRate = 40;
    private Transform pAPControl;
    /// <summary>
    /// Finds the first transform named "APControl" in this object's hierarchy and caches it in
    /// pAPControl. While none exists it returns null and searches the hierarchy again on every
    /// read.
    /// </summary>
    private Transform transformAP
    {
        get
        {
            if (pAPControl == null)
            {
                Transform[] comps = gameObject.GetComponentsInChildren<Transform>();
                foreach(Transform comp in comps)
                {
                    if (comp.name == "APControl")
                    {
                        pAPControl = comp;
                        break;
                    }
                }
            }
            return pAPControl;
        }
    }

    /// <summary>
    /// The special AI starts in ESCAPE until the first re-roll in UpdateSpecialAI.
    /// </summary>
    public eSpecialAIState SpecialAIState = eSpecialAIState.ESCAPE;
    /// <summary>
    /// Animation and attributes of the special AI's opponent. Each is reloaded from MainPC when it
    /// is missing or its object is inactive, TargetCharAnim in UpdateSpecialAI and TargetAttr in
    /// UpdateAIRate.
    /// </summary>
    public CharAnimation TargetCharAnim;
    public CharacterAttribute TargetAttr;

    /// <summary>
    /// Multiplier on deltaTime for the AI clock, cooldowns, the stay timer and the path timer. Init
    /// resets it to 1.
    /// </summary>
    float _fSlowAnimation = 1.0f;

    CharacterAttribute _pCharAttr;

    /// <summary>
    /// Current target. Start sets it to MainPC, LockTarget replaces it when a behavior is chosen,
    /// and _StartCDTime puts MainPC back when it is null.
    /// </summary>
    public GameObject _pTarget;
    /// <summary>
    /// Countdown between behaviors; a negative value means a new behavior may be chosen. It is set
    /// from a behavior's m_fCDTime, to 2 after a behavior is chosen in _ChangeAIBehavior, or to 1
    /// when no behavior is current.
    /// </summary>
    float _fCDTime;
    /// <summary>
    /// Skill and fever-skill cooldown timers count down only while the game is in the Playing
    /// state. After a use they are set back to the table values _fSkillCDTime and
    /// _fFeverSkillCDTime.
    /// </summary>
    float _fSkillCDTimer;
    float _fSkillCDTime;
    float _fFeverSkillCDTimer;
    float _fFeverSkillCDTime;
    /// <summary>
    /// False while the current behavior is still approaching its target, true once its action has
    /// fired. UpdateBehavior then waits for the animation to finish before starting a cooldown.
    /// </summary>
    bool _bDoAction;

    /// <summary>
    /// Set by _DoNothing. When the next cooldown ends, UpdateEncircle clears it and starts another
    /// cooldown instead of choosing a behavior.
    /// </summary>
    bool _bWait;
    /// <summary>
    /// While true, UpdateEncircle walks to the retreat point in targetPos until it is within
    /// sqrt(0.2), about 0.45 units.
    /// </summary>
    bool _bGoBack;
    bool _bUseFever = true;
    bool _bPause;

    #region // AI State控制
    /// <summary>
    /// Whole seconds of AI time, truncated from _fAITime; for example 3.9 s reads as 3. The setter
    /// stores only whole seconds.
    /// </summary>
    public int AITime { get { return (int)_fAITime; } set { _fAITime = value; } }
    private float _fAITime;
    #endregion

    AIEntry _pAIEntry;
    
    AIBehaviorEntry _pCurrentBehavior;
    TELRIRELMainController _pMainController;
    CharAnimation _pCharAmimation;
    NPCController _pNpcController;

    private GameObject _pBuff;

    /// <summary>
    /// Each AIState pairs a table entry with m_bDoing, so UpdateAIState applies an effect once when
    /// its condition starts to hold and reverts it once when the condition stops holding.
    /// </summary>
    private List<AIState> _pAIStates = new List<AIState>();
    /// <summary>
    /// Behaviors checked every frame by _UpdateEveryTimeConditionBehavior. m_pAIBehave holds the
    /// regular behaviors, which _ChangeAIBehavior scans in table order, taking the first whose
    /// condition passes.
    /// </summary>
    private List<int> m_pConditionAIBehavior = new List<int>();
    private List<int> m_pAIBehave = new List<int>();

    /// <summary>
    /// While true, the standard chain in Update does nothing else until the dodge animation ends.
    /// The two rates are percentages rolled in OnHitReact for a normal hit (type 0) and a fall
    /// (type 1).
    /// </summary>
    bool _bHitReact;
    float _fHitDodgeRate;
    float _fFallDodgeRate;

    /// <summary>
    /// Attack point of the current target, or null when there is no target or it has no
    /// CharAnimation.
    /// </summary>
    public Transform TargetAp
    {
        get
        {
            if (_pTarget == null)
            {
                return null;
            }

            CharAnimation charAnim = _pTarget.GetComponent<CharAnimation>();
            if (charAnim == null)
            {
                return null;
            }
            return charAnim.APControl;
        }
    }

    /// <summary>
    /// Path-finding state. pathFindTimer counts up to pathFindTimerMax between searches.
    /// pathFindTargetIndex is the next waypoint in the machine's m_ResList, with -1 meaning no
    /// usable path. bFindingPath keeps one search outstanding at a time, and targetPos is the
    /// destination that every movement routine shares.
    /// </summary>
    PathFindMachine pathFindMachine = new PathFindMachine();
    public PathFinder _pPathFinder;
    CameraLineMaker cameraLineMaker;
    float pathFindTimer = 0;
    float pathFindTimerMax = 2;
    bool isExpandTooMuch = false;
    int pathFindTargetIndex = -1;
    PathFindState m_pPathFindState = PathFindState.OK;
    bool bFindingPath = false;
    Vector3 targetPos = Vector3.zero;
    HUDMissionInfo pMissionInfo;

    /// <summary>
    /// pAIConditionTarget holds objects whose monster ID is named by one of this AI's states; it is
    /// passed by ref to each condition check. pAIDeadTarget collects the monster IDs of such
    /// objects when they are released.
    /// </summary>
    List<GameObject> pAIConditionTarget = new List<GameObject>();
    List<int> pAIDeadTarget = new List<int>();

    //for zako risk check
    private float m_EveryTimeAITimer = 0.0f;
    /// <summary>
    /// Counts up while UpdateEscape flees. An obstacle only stops the backward probe once it
    /// exceeds 0.2 s, and it is cleared when that happens.
    /// </summary>
    private float m_EscapeTimer = 0.0f;

    /// <summary>
    /// Set when UpdateEscape is cornered. While set, Update runs the stay branch, which holds or
    /// walks for at least a second before choosing what to do next.
    /// </summary>
    private bool m_bStay = false;
    private float m_fStayTimer;

    /// <summary>
    /// Damage taken minus healing received, never below 0. It is passed by ref to every-time
    /// conditions, which may read and change it.
    /// </summary>
    private int m_iAdditiveDamage = 0;

   
    /// <summary>
    /// Loads AI entry ai_id and resets all behavior state. It returns false and changes nothing but
    /// _pCharAttr (and, on a first call, the component references) when the id is missing.
    /// Component references are fetched only while _pMainController is null, so a later re-Init
    /// from a ChangeAI state keeps them, while _pCharAttr is fetched again on every call. useFever
    /// off keeps fever-skill behaviors from being chosen or fired.
    /// </summary>
    public bool Init(int ai_id, bool useFever = true)
    {
        if (_pMainController == null)
        {
            _pCharAmimation = gameObject.GetComponent<CharAnimation>();
            _pNpcController = gameObject.GetComponent<NPCController>();
            _pMainController = GameObject.FindGameObjectWithTag("main_control").GetComponent<TELRIRELMainController>();
        }

        _pCharAttr = gameObject.GetComponent<CharacterAttribute>();

        if (!CommonData.Instance.AITable.Data.ContainsKey(ai_id))
        {
            Debug.Log("AI: Not Found AI! " + ai_id);
            return false;
        }
        _pAIEntry = CommonData.Instance.AITable.Data[ai_id];

        #region // AI State控制
        // The list is rebuilt and state IDs missing from AIStateTable are dropped. States of the
        // previous entry are discarded without running the exit branch of UpdateAIState.
        _pAIStates.Clear();
        for (int i = 0; i != _pAIEntry.m_vAIStateID.Length; i++)
        {
            if (CommonData.Instance.AIStateTable.Data.ContainsKey(_pAIEntry.m_vAIStateID[i]))
            {
                AIState state = new AIState();
                state.m_pAIStateEntry = CommonData.Instance.AIStateTable.Data[_pAIEntry.m_vAIStateID[i]];
                state.m_bDoing = false;
                _pAIStates.Add(state); 
            }
        }
        #endregion

        m_pAIBehave.Clear();
        m_pConditionAIBehavior.Clear();
        // Behavior IDs of 0 or below, or missing from the table, are skipped. The rest go to the
        // every-time list or the regular list according to IsEveryTime.
        foreach (int behaviorID in _pAIEntry.m_vBehavior)
        {
            if (behaviorID > 0)
            {
                if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(behaviorID))
                {
                    continue;
                }

                AIBehaviorEntry entry = CommonData.Instance.AIBehaviorTable.Data[behaviorID];
                if (!entry.IsEveryTime)
                {
                    m_pAIBehave.Add(behaviorID);
                }
                else
                {
                    m_pConditionAIBehavior.Add(behaviorID);
                }
            }
        }

        // Kept as percentages, because OnHitReact compares them with Random.Range(0, 100).
        _fHitDodgeRate = _pAIEntry.m_iOnHitDodgeRate;
        _fFallDodgeRate = _pAIEntry.m_iOnFailDodgeRate;

        _fCDTime = 0;
        _bDoAction = false;
        _bWait = false;
        _bGoBack = false;
        _bPause = false;
        _fSlowAnimation = 1.0f;
        _fAITime = 0;

        _fSkillCDTime = CommonData.Instance.AITable.Data[ai_id].m_fSkillCDTime;
        _fFeverSkillCDTime = CommonData.Instance.AITable.Data[ai_id].m_fFeverSkillCDTime;
        // A player-controlled character waits 5 s before its first skill and fever skill; any
        // other character may use them at once.
        _fSkillCDTimer = _pCharAttr.IsPC ? 5 : 0;
        _fFeverSkillCDTimer = _pCharAttr.IsPC ? 5 : 0;
        _bUseFever = useFever;

        // Runs after the state list is built, because linking condition targets compares each
        // state's m_iTargetMonsterID with the monster IDs of other objects.
        _SetUpAI();

        return true;
    }

    /// <summary>
    /// Before this object goes away, every other NPCAI is told to drop it from its condition
    /// targets and to record its monster ID as dead. CancelInvoke also stops a pending _Dodge.
    /// </summary>
    private void OnDestroy()
    {
        m_pAIBehave.Clear();
        m_pConditionAIBehavior.Clear();
        pAIConditionTarget.Clear();
        _BroadCastSelfWhenDestory();

        base.CancelInvoke();
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Uses _pMainController and _pCharAttr, which only Init sets. A non-player enemy that is
    /// neither a friend nor a stage-show character gets a DidInStage message, which may have no
    /// receiver.
    /// </summary>
    private void Start()
    {
        _InitPathFindMachine();
        _pCurrentBehavior = null;
        _pTarget = _pMainController.MainPC;

        if (!_pCharAttr.IsPC)
        {
            if (!_pCharAttr.IsFriend && !_pCharAttr.IsStageShow)
            {
                SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    #region // Intro Functions
    /// <summary>
    /// Timers and AI states keep running while paused; Update only stops movement and skips all
    /// behavior logic.
    /// </summary>
    public void SetPause( bool pause )
    {
        _bPause = pause;
    }
    /// <summary>
    /// Only friends with no current behavior react. Without force, a behavior is chosen only once
    /// the cooldown has gone negative.
    /// </summary>
    public void DoAttack( bool force = false )
    {
        if(_pCharAttr.IsFriend && _pCurrentBehavior == null)
        {
            if (force || _fCDTime < 0)
            {
                _ChangeAIBehavior(false);
            }
        }
    }

    public void SetNullTarget()
    {
        _pTarget = null;
    }

    #endregion

    /// <summary>
    /// Order per frame: dead or in-and-out-stage or motion-locked characters do nothing; timers
    /// advance; AI states update; pause stops movement; then the special AI or the standard chain
    /// runs. AI states are evaluated even while paused.
    /// </summary>
    void Update()
    {
        // Exactly 0 HP stops everything, timers included.
        if (_pCharAttr.HP == 0)
        {
            return;
        }

        if (_pCharAmimation && _pCharAmimation.IsInOutStage())
        {
            return;
        }

        if (_pCharAmimation.IsLockMotion)
        {
            return;
        }

        // A friend within 0.6 units of the main player tries a new behavior on every frame its
        // cooldown is negative.
        if (_pCharAttr.IsFriend )
        {
            if ((_pMainController.MainPC.transform.position - transform.position).magnitude < 0.6f)
            {
                DoAttack(false);
            }
        }

        // The AI clock and skill cooldowns advance only in the Playing state, so in any other
        // state they stay frozen.
        if (_pMainController != null
                && _pMainController.GameState == (int)TELRIRELMainController.eGameState.eGameState_Playing)
        {
            _fAITime += Time.deltaTime * _fSlowAnimation;
            m_EveryTimeAITimer += Time.deltaTime * _fSlowAnimation;

            if (_fSkillCDTimer > 0.0f)
            {
                _fSkillCDTimer -= Time.deltaTime * _fSlowAnimation;
            }

            if (_fFeverSkillCDTimer > 0.0f)
            {
                _fFeverSkillCDTimer -= Time.deltaTime * _fSlowAnimation;
            }
        }

        if (_pAIStates.Count > 0)
        {
            UpdateAIState();
        }

        if (_bPause)
        {
            _pNpcController.DoStopMove();
            return;
        }

        // Special AI excludes every-time behaviors and the whole standard chain.
        if (IsSpecialAI)
        {
            UpdateSpecialAI();
            return;
        }
        else
        {
            // May replace _pCurrentBehavior before the branch below is picked, so an every-time
            // behavior takes over from a regular one on the same frame.
            _UpdateEveryTimeConditionBehavior();

            #region // State Behavior
            // Hit reaction holds the chain until the dodge animation ends; the flag is cleared on
            // the first frame where IsDodge is false.
            if (_bHitReact)
            {
                if (_pCharAmimation != null && !_pCharAmimation.IsDodge())
                {
                    _bHitReact = false;
                }
            }
            else if (m_bStay)
            {
                // While the last path search succeeded, the stay branch walks to targetPos and
                // stops staying within 0.08 units. UpdateEscape sets PathNotExist when it starts
                // staying, so the character stands still until a newer search reports OK.
                if (m_pPathFindState == PathFindState.OK)
                {
                    _MoveToTarget(false);

                    if ((targetPos - transform.position).magnitude < 0.08f)
                    {
                        m_fStayTimer = 0.0f;
                        m_bStay = false;
                    }
                }
                else
                {
                    _pNpcController.DoStopMove();
                }

                // After a second of staying the distance to the main player decides: under 0.6
                // picks a behavior, over 2 chases the player, and otherwise the timer restarts. At
                // 1.2 units, for example, the character keeps staying and re-checks every second.
                m_fStayTimer += Time.deltaTime * _fSlowAnimation;

                if (m_fStayTimer > 1.0f)
                {
                    Vector3 direction = _pMainController.MainPC.transform.position - transform.position;
                    if (direction.magnitude < 0.6f)
                    {
                        _ChangeAIBehavior(false);
                        m_bStay = false;
                    }
                    else if (direction.magnitude > 2.0f)
                    {
                        targetPos = _pMainController.MainPC.transform.position;

                        _MoveToTarget(false);
                        m_bStay = false;
                    }
                    else
                    {
                        m_fStayTimer = 0.0f;
                    }
                }
            }
            else if (_pCurrentBehavior != null)
            {
                // Behavior priority continues: a current behavior first, then following when this
                // is FriendPC, then escaping for escape-purpose entries, and otherwise encircling.
                UpdateBehavior();
            }
            else if (gameObject == _pMainController.FriendPC)
            {
                UpdateFollow();
            }
            else if (_pAIEntry != null && _pAIEntry.m_iPurpose == (int)eAIPurpose.Escape)
            {
                UpdateEscape();
            }
            else
            {
                UpdateEncircle();
            }
            #endregion
        }
    }

    /// <summary>
    /// The integer overloads of Random.Range exclude the upper bound, so AttackRate is 40–79 and
    /// EscapeRate 10–29.
    /// </summary>
    private void InitSpecialAI()
    {
        AttackRate = UnityEngine.Random.Range(40, 80);
        EscapeRate = UnityEngine.Random.Range(10, 30);
    }

    /// <summary>
    /// Each frame it refreshes the opponent, may roll a skill or fever skill, adjusts the mode,
    /// acts in it, re-rolls the mode when its time is up, and finally rolls a dodge. The skill
    /// scores are built only on frames when SkillTime runs out; on every other frame both powers
    /// are 0 and the roll below cannot pick a skill.
    /// </summary>
    private void UpdateSpecialAI()
    {
        if( TargetCharAnim == null || TargetCharAnim.gameObject.activeInHierarchy == false )
        {
            TargetCharAnim = _pMainController.MainPC.GetComponent<CharAnimation>();

            if (TargetCharAnim == null)
            {
                return;
            }
        }

        // Distance between the two attack points, used both for the skill weights and for the mode
        // rules below.
        float distance = Vector3.Distance(transformAP.position, TargetCharAnim.APControl.position);

        float fSkillPower = 0.0f;
        float fFeverSkillPower = 0.0f;

        // Weight of "no skill" in the roll; a larger value makes skills less likely. The first
        // matching case sets it: a dazed opponent gives 500, a stronger opponent within 1 unit
        // that can use a skill gives 300, an opponent able to use a fever skill gives 300, and
        // full SP gives 10.
        float maxValue = 50.0f;
        if (!_pCharAmimation.IsUsingAttackSkill())
        {
            if ((SkillTime -= Time.deltaTime) < 0)
            {
                SkillTime = UnityEngine.Random.Range(0, 1f);

                if (TargetCharAnim.IsDaze())
                {
                    maxValue = 500;
                }
                else if (TargetAttr._iPvpPower > _pCharAttr._iPvpPower && distance < 1.0f && TargetAttr.CanUseSkill)
                {
                    maxValue = 300;
                }
                else if (TargetAttr.CanUseFeverSkill)
                {
                    maxValue = 300;
                }
                else if (_pCharAttr.SP == _pCharAttr.MaxSP)
                {
                    maxValue = 10;
                }

                // Scores each skill when skills are usable and off cooldown. Cure skills are
                // scored by this character's HP ratio, buff skills add 5, and the rest add 2
                // within 0.5 units or 1 beyond. Example: two plain skills at 0.4 units score 4,
                // while a single cure skill at 95% HP scores -10 and is clamped to 0.
                if (_pCharAttr.CanUseSkill && _fSkillCDTimer <= 0)
                {
                    for (int i = 0; i < _pCharAttr._pSkills.Count; ++i)
                    {
                        if (_pCharAttr._pSkills[i].IsCureSkill() && (float)_pCharAttr.HP / _pCharAttr.MaxHP < 0.5f)   //治癒技能
                        {
                            fSkillPower += 10;
                        }
                        else if (_pCharAttr._pSkills[i].IsCureSkill() && (float)_pCharAttr.HP / _pCharAttr.MaxHP < 0.3f)
                        {
                            fSkillPower += 50;
                        }
                        else if (_pCharAttr._pSkills[i].IsCureSkill() && (float)_pCharAttr.HP / _pCharAttr.MaxHP > 0.9f)
                        {
                            fSkillPower -= 10;
                        }
                        else if (_pCharAttr._pSkills[i].IsBuffSkill())      //Buff
                        {
                            fSkillPower += 5;
                        }
                        else if (distance < 0.5f)
                        {
                            fSkillPower += 2;
                        }
                        else
                        {
                            fSkillPower += 1;
                        }
                    }

                    fSkillPower = Mathf.Max(0, fSkillPower);
                }

                // The same scoring applied to the fever-skill list _pSkills1, gated by
                // CanUseFeverSkill and the fever cooldown.
                if (_pCharAttr.CanUseFeverSkill && _fFeverSkillCDTimer <= 0)
                {
                    for (int i = 0; i < _pCharAttr._pSkills1.Count; ++i)
                    {
                        if (_pCharAttr._pSkills1[i].IsCureSkill() && (float)_pCharAttr.HP / _pCharAttr.MaxHP < 0.5f)
                        {
                            fFeverSkillPower += 10;
                        }
                        else if (_pCharAttr._pSkills1[i].IsCureSkill() && (float)_pCharAttr.HP / _pCharAttr.MaxHP < 0.3f)
                        {
                            fFeverSkillPower += 50;
                        }
                        else if (_pCharAttr._pSkills1[i].IsCureSkill() && (float)_pCharAttr.HP / _pCharAttr.MaxHP > 0.9f)
                        {
                            fFeverSkillPower -= 10;
                        }
                        else if (_pCharAttr._pSkills1[i].IsBuffSkill())
                        {
                            fFeverSkillPower += 5;
                        }
                        else if (distance < 0.5f)
                        {
                            fFeverSkillPower += 2;
                        }
                        else
                        {
                            fFeverSkillPower += 1;
                        }
                    }
                    fFeverSkillPower = Mathf.Max(0, fFeverSkillPower);
                }
            }
        }

        // The roll covers [0, max + skill + fever) and is shifted down by max, so the "no skill"
        // band becomes negative. Example: max 50, skill 3, fever 5 gives a roll in [0, 58). A roll
        // of 51 becomes 1, inside (0, 3), so the skill fires, with a chance of about 3/58.
        float commandRand = UnityEngine.Random.Range(0, maxValue + fSkillPower + fFeverSkillPower);
        commandRand -= maxValue;
        if (commandRand > 0 && commandRand < fSkillPower)
        {
            _pNpcController.DoSkill();
            _fSkillCDTimer = _fSkillCDTime;
        }
        else if ((commandRand -= fSkillPower) > 0 && commandRand < fFeverSkillPower)
        {
            // Only reached when the skill band missed; the condition subtracts the skill band in
            // place. In the example above, a roll of 56 becomes 6 and then 3, which lies inside
            // (0, 5), so the fever skill fires.
            _pNpcController.DoFeverSkill();
            _fFeverSkillCDTimer = _fFeverSkillCDTime;
        }

        // When the opponent starts a skill while this character is not using one, Random.Range(0,
        // 6) yields 0–5, so each frame has a 1-in-6 chance of switching to ESCAPE.
        if (!_pCharAmimation.IsUsingAttackSkill() &&
            (TargetCharAnim.IsUsingAttackSkill() || TargetCharAnim.IsUsingFeverSkill()))
        {
            if (SpecialAIState != eSpecialAIState.ESCAPE && UnityEngine.Random.Range(0, 6) < 1)
            {
                SpecialAIState = eSpecialAIState.ESCAPE;
            }
        }
        else if (distance < 2.0f && SpecialAIState == eSpecialAIState.NONE || TargetCharAnim.IsDaze())
        {
            // Since && binds tighter than ||, a dazed opponent forces ATTACK at any distance and
            // in any mode, and otherwise only NONE within 2 units turns into ATTACK.
            SpecialAIState = eSpecialAIState.ATTACK;
        }

        if (SpecialAIState == eSpecialAIState.ATTACK)
        {
            DoAIAttack();
        }
        else if (SpecialAIState == eSpecialAIState.ESCAPE)
        {
            DoAIEscape();
        }
        else if (SpecialAIState == eSpecialAIState.NONE)
        {
            // NONE advances the mode clock here; ESCAPE advances it every frame inside DoAIEscape,
            // and ATTACK only while in striking range inside DoAIAttack.
            SpecialAITime += Time.deltaTime;
        }


        if (SpecialAITime >= NextAITime)
        {
            UpdateAIRate();

            // Beyond 3 units NONE weighs 20, otherwise 1. Example: attack 60, escape 20 at 4 units
            // gives a roll in [0, 100): under 60 is ATTACK for 4–6 s, under 80 is ESCAPE for 2 s,
            // and the rest is NONE for 1–2 s, with the integer Range excluding its upper bound.
            float distanceNoneRate = distance > 3 ? 20 : 1;
            float nRand = UnityEngine.Random.Range(0, AttackRate +
                                                          EscapeRate +
                                                          distanceNoneRate);

            if (nRand < AttackRate)
            {
                SpecialAIState = eSpecialAIState.ATTACK;
                NextAITime = UnityEngine.Random.Range(4, 7);
            }
            else if (nRand < AttackRate + EscapeRate)
            {
                SpecialAIState = eSpecialAIState.ESCAPE;
                NextAITime = UnityEngine.Random.Range(2, 3);
            }
            else
            {
                SpecialAIState = eSpecialAIState.NONE;
                NextAITime = UnityEngine.Random.Range(1, 3);
            }

            SpecialAITime = 0;
        }

        UpdateDodge();
    }

    /// <summary>
    /// Re-rolls the base rates, then shifts them by the HP-ratio gap. Example: opponent at 80% HP
    /// and this character at 40% gives a delta of 0.4, so attack drops by 6 and escape rises by 4.
    /// An opponent below 30% of a positive MaxDS adds 10 to attack.
    /// </summary>
    private void UpdateAIRate()
    {
        if (TargetAttr == null || !TargetAttr.gameObject.activeSelf )
        {
            TargetAttr = _pMainController.MainPC.GetComponent<CharacterAttribute>();
        }

        if (TargetAttr == null)
        {
            return;
        }

        AttackRate = UnityEngine.Random.Range(40, 80);
        EscapeRate = UnityEngine.Random.Range(10, 30);

        float delta = (float)TargetAttr.HP / TargetAttr.MaxHP -
                      (float)_pCharAttr.HP / _pCharAttr.MaxHP;
        AttackRate -= 15 * delta;
        EscapeRate += 10 * delta;

        if (TargetAttr.MaxDS > 0 && (float)TargetAttr.DS / TargetAttr.MaxDS < 0.3f)
        {
            AttackRate += 10;
        }
    }

    /// <summary>
    /// Like DoAIEscape, but for a dodge: it picks a point behind, or a one-unit sidestep, sets
    /// MoveDirection toward it without normalizing and sends DoDodge. Beyond 10.5 units the
    /// previous targetPos is kept.
    /// </summary>
    private void DoEscapeDodge()
    {
        Vector3 direction = TargetCharAnim.APControl.position - transform.position;

        if (direction.magnitude < 10.5f)
        {
            float nDistance = 0.0f;
            // Walks backwards from this character in 0.05 steps, 31 samples up to 1.5 units. At
            // the first blocked sample it restores the previous point and pushes pathFindTimer
            // past its limit so the next _MoveToTarget searches again; nDistance then equals the
            // free distance found, for example 0.3 after six free samples.
            for (int i = 0; i <= 30; i++)
            {
                Vector3 targetPos = this.targetPos;
                this.targetPos = -direction.normalized * nDistance + transform.position;

                if (_pPathFinder.CheckObstacle(this.targetPos))
                {
                    this.targetPos = targetPos;
                    pathFindTimer = pathFindTimerMax + 0.1f;
                    break;
                }

                nDistance += 0.05f;
            }

            // Blocked within 0.6 units behind: sidestep instead. r and -r are the two horizontal
            // perpendiculars to the line from the main player. When one of them lies almost along
            // the player's facing (dot above 0.8), both are replaced by the other, and otherwise
            // the one pointing more toward SceneCenter wins.
            if (nDistance <= 0.6f)
            {
                Vector3 fix = (SceneCenter - transform.position).normalized;

                Vector3 l = (transform.position - _pMainController.MainPC.transform.position).normalized;
                Vector3 r = Vector3.Cross(l, Vector3.up);
                Vector3 iR = -r;

                if (Vector3.Dot(r, _pMainController.MainPC.transform.forward) > 0.8f)
                {
                    r = iR;
                }
                else if (Vector3.Dot(iR, _pMainController.MainPC.transform.forward) > 0.8f)
                {
                    iR = r;
                }

                this.targetPos = transform.position + (Vector3.Dot(fix, r) > Vector3.Dot(fix, iR) ? r : iR);
                this.targetPos.y = 0.1f;
            }

            // A blocked escape or sidestep point is replaced by SceneCenter.
            if (_pPathFinder.CheckObstacle(this.targetPos))
            {
                this.targetPos = SceneCenter;
                this.targetPos.y = 0.1f;
            }
        }

        _pNpcController.MoveDirection = targetPos - transform.position;
        SendMessage("DoDodge", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Chases the opponent's root position and strikes once when this attack point is within 0.5
    /// units of it. The mode clock advances only while in range, so ATTACK ends sooner when in
    /// contact.
    /// </summary>
    private void DoAIAttack()
    {
        targetPos = TargetCharAnim.transform.position;

        _MoveToTarget(false);
        _pNpcController.LookTarget(targetPos);

        if (Vector3.Distance(transformAP.position, targetPos) < 0.5f)
        {
            _pNpcController.DoAttackOnce();
            SpecialAITime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Backs away from the opponent when within 10.5 units and stands still beyond that. It stops
    /// once within 0.1 of the escape point, and strikes back when nearly stopped, at least 0.5 s
    /// into the mode and with the attack points within 0.35 units.
    /// </summary>
    private void DoAIEscape()
    {
        Vector3 escapeTargetDir = TargetCharAnim.APControl.position - transform.position;
        float distance = escapeTargetDir.magnitude;

        if (distance < 10.5f)
        {
            float nDistance = 0.0f;

            EscapeTime += Time.deltaTime;

            for (int i = 0; i <= 30; i++)
            {
                Vector3 targetPos = this.targetPos;
                this.targetPos = -escapeTargetDir.normalized * nDistance + transform.position;

                if (_pPathFinder.CheckObstacle(this.targetPos))
                {
                    this.targetPos = targetPos;
                    pathFindTimer = pathFindTimerMax + 0.1f;
                    break;
                }

                nDistance += 0.05f;
            }

            // Sidesteps half a unit when cornered within 0.6 units or during the first 2 s of
            // escaping. After 2 s with room behind, EscapeTime returns to 0: that frame moves
            // toward the straight-back point, and the following frames sidestep again.
            if (nDistance <= 0.6f || EscapeTime < 2.0f)
            {
                Vector3 fix = (SceneCenter - transform.position).normalized;

                Vector3 l = (transform.position - _pMainController.MainPC.transform.position).normalized;
                Vector3 r = Vector3.Cross(l, Vector3.up);
                Vector3 iR = -r;

                if (Vector3.Dot(r, _pMainController.MainPC.transform.forward) > 0.8f)
                {
                    r = iR;
                }
                else if (Vector3.Dot(iR, _pMainController.MainPC.transform.forward) > 0.8f)
                {
                    iR = r;
                }

                this.targetPos = transform.position + (Vector3.Dot(fix, r) > Vector3.Dot(fix, iR) ? r : iR) * 0.5f;
                this.targetPos.y = 0.1f;

                _MoveToTarget(false);
            }
            else
            {
                EscapeTime = 0;
            }

            _MoveToTarget(false);
        }
        else
        {
            _pNpcController.DoStopMove();
        }

        if (Vector3.Magnitude(transform.position - targetPos) < 0.1f)
        {
            _pNpcController.DoStopMove();
        }

        if (_pNpcController.MoveSpeed <= 0.01f && SpecialAITime > 0.5f)
        {
            if (Vector3.Magnitude(transformAP.position - TargetCharAnim.APControl.position) < 0.35f)
            {
                DoAIAttack();
            }
        }

        SpecialAITime += Time.deltaTime;
    }

    /// <summary>
    /// ATTACK within 1 unit gives -10, clamped to 0, so no dodge; farther away the rate equals the
    /// distance, so 3 units gives 3%. ESCAPE gives 0.5 or 0.02, and since Random.Range(0, 100)
    /// returns integers 0–99, either value amounts to a 1% chance per frame. NONE never dodges.
    /// </summary>
    private void UpdateDodge()
    {
        Vector3 selfTarget = TargetCharAnim.APControl.position - transform.position;
        DodgeRate = 0;

        if (SpecialAIState == eSpecialAIState.ATTACK)
        {
            if (selfTarget.magnitude < 1.0f)
            {
                DodgeRate -= 10;
            }
            else
            {
                DodgeRate += selfTarget.magnitude;
            }
        }
        else if (SpecialAIState == eSpecialAIState.ESCAPE)
        {
            if (selfTarget.magnitude < 0.5f)
            {
                DodgeRate += 0.5f;
            }
            else
            {
                DodgeRate += 0.02f;
            }
        }

        DodgeRate = Mathf.Max(0, DodgeRate);
        // ATTACK dodges in the direction the character currently faces via DoDodge; ESCAPE first
        // picks an escape point through DoEscapeDodge.
        if (UnityEngine.Random.Range(0, 100) < DodgeRate)
        {
            if (SpecialAIState == eSpecialAIState.ATTACK)
            {
                SendMessage("DoDodge", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                DoEscapeDodge();
            }
            DodgeRate = 0;
        }
    }
    
    #region // Update Function
    /// <summary>
    /// Two phases. Before the action, it waits out any running action animation, then fires when
    /// within attack range on unobstructed ground, or walks toward the target otherwise. After the
    /// action, it keeps facing the target until the emo, attack or skill state ends and then starts
    /// the cooldown.
    /// </summary>
    private void UpdateBehavior()
    {
        // The target may have been destroyed; _StartCDTime clears the behavior and restores MainPC
        // as the target.
        if (!_pTarget)
        {
            _StartCDTime();
            return;
        }

        if (!_bDoAction)
        {
            if (_pCharAmimation.IsDoAction())
            {
                return;
            }

            // Compared as squared lengths from this attack point to the target's root. Example:
            // with a range of 0.5 (0.25 squared), an offset of (0.3, 0, 0.3) has a squared length
            // of 0.18, so the action fires.
            if (_ComputerTargetDistance().sqrMagnitude <= _pCurrentBehavior.m_fAttackRangeParam * _pCurrentBehavior.m_fAttackRangeParam && !_pPathFinder.CheckObstacle(transform.position))
            {
                _bDoAction = true;
                _pNpcController.LookTarget(_pTarget.transform.position);
                _pNpcController.DoStopMove();

                // If DoEmo does not leave the animation in the emo state, the behavior is dropped
                // through _DoNothing, which also sets the wait flag.
                if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Emo)
                {
                    _pNpcController.DoEmo();

                    if (_pCharAmimation && !_pCharAmimation.EmoState )
                    {
                        _DoNothing();
                    }
                }
                else if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Attack)
                {
                    _pNpcController.DoAttack();
                }
                else if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Skill && _fSkillCDTimer <= 0)
                {
                    // A skill behavior still on cooldown fires nothing, yet _bDoAction is already
                    // true, so on the next frame the after-action phase finds no attack state and
                    // starts the cooldown.
                    _ShowMessage(CommonData.Instance.AVGTextTable.GetString(_pCurrentBehavior.m_iUIContentID));

                    if (!_pCharAttr.IsPC)
                    {
                        if (_pCharAttr.CanUseSkill)
                        {
                            _pNpcController.DoSkill();
                        }
                    }
                    else
                    {
                        if (_pMainController.MainPC == gameObject)
                        {
                            _pMainController.OnSkill();
                        }
                        else if (GetComponent<CharController>() && _pCharAttr.CanUseSkill)
                        {
                            GetComponent<CharController>().DoSkill();
                        }
                    }

                    // The cooldown restarts whether or not CanUseSkill let a skill be issued
                    // above.
                    _fSkillCDTimer = _fSkillCDTime;
                }
                else if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_FSkill && _bUseFever && _fFeverSkillCDTimer <= 0)
                {
                    // The main player goes through the main controller; another player-controlled
                    // character goes through its CharController, and a non-player NPC through
                    // NPCController.
                    if (!_pCharAttr.IsPC)
                    {
                        if (_pCharAttr.CanUseFeverSkill)
                        {
                            _pNpcController.DoFeverSkill();
                        }
                    }
                    else
                    {
                        if (_pMainController.MainPC == gameObject)
                        {
                            _pMainController.OnFeverSkill();
                        }
                        else if (GetComponent<CharController>() && _pCharAttr.CanUseFeverSkill)
                        {
                            GetComponent<CharController>().DoFeverSkill(2);
                        }
                    }

                    _fFeverSkillCDTimer = _fFeverSkillCDTime;
                }
            }
            else
            {
                targetPos = _pTarget.transform.position;
                // A random offset around the target is used except in the one-by-one, money and
                // real-time PvP modes.
                _MoveToTarget(!Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsRealTime);
            }
        }
        else
        {
            if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Emo)
            {
                if (_pCharAmimation.EmoState)
                {
                    _pNpcController.LookTarget(_pTarget.transform.position);
                }
                else
                {
                    _StartCDTime();
                }
            }
            else if (_pCharAmimation.AtkState || _pCharAmimation.IsUsingAttackSkill())
            {
                _pNpcController.LookTarget(_pTarget.transform.position);
            }
            else
            {
                _StartCDTime();
            }
        }
    }

    /// <summary>
    /// Checks every state each frame with the HP percent, AI time and both target lists. A state
    /// whose condition starts to hold shows its message and dialog and applies its effect once;
    /// when it stops holding, its effect is divided back out. Parameters are thousandths, so 1500
    /// means a factor of 1.5 and the exit applies 1/1.5.
    /// </summary>
    private void UpdateAIState()
    {
        foreach (AIState state in _pAIStates)
        {
            if (state.m_pAIStateEntry.CheckCondition(_ComputerHPRate(), false, _fAITime, ref pAIConditionTarget, ref pAIDeadTarget))
            {
                if (!state.m_bDoing)
                {
                    state.m_bDoing = true;

                    _ShowMessage(CommonData.Instance.AVGTextTable.GetString(state.m_pAIStateEntry.m_iUIContentID));
                    if (state.m_pAIStateEntry.m_iDialogContentID != 0)
                    {
                        // The dialog shows for 3 s at pAPControl, which the transformAP getter
                        // fills the first time it is read.
                        TalkShowDialog.Create(CommonData.Instance.TranslatedString(state.m_pAIStateEntry.m_iDialogContentID), pAPControl, 3);
                    }
                    switch (state.m_pAIStateEntry.m_iAttr)
                    {
                        case (int)AIStateEntry.eAttrType.eAttrType_Atk:
                            {
                                _pCharAmimation.UpdateAtkSpeedBuff(state.m_pAIStateEntry.m_iParam * 0.001f);
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Mov:
                            {
                                _pCharAmimation.UpdateMoveSpeedBuff(state.m_pAIStateEntry.m_iParam * 0.001f);
                                _pNpcController.UpdateMoveSpeedBuff(state.m_pAIStateEntry.m_iParam * 0.001f);
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Power:
                            {
                                _pNpcController.UpdateAtkBuff(state.m_pAIStateEntry.m_iParam * 0.001f);
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Int:
                            {
                                _pNpcController.UpdateIntBuff(state.m_pAIStateEntry.m_iParam * 0.001f);
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_ChangeAI:
                            {
                                int aiId = state.m_pAIStateEntry.m_iParam;

                                // Deferred by one frame because Init clears _pAIStates, and
                                // changing that list inside this foreach would make the enumerator
                                // throw.
                                CDaemon.CallAfterOneFrame(() =>
                                {
                                    Init(aiId);
                                });
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_SpawnEnemy:
                            {
                                // Summons only when this character's own monster ID is in
                                // MonsterTable.
                                if (CommonData.Instance.MonsterTable.Data.ContainsKey(_pCharAttr._iMonserID))
                                {
                                    _pMainController.SummonEnemy(state.m_pAIStateEntry.m_iParam);
                                }
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Def:
                            _pNpcController.UpdateDefBuff(state.m_pAIStateEntry.m_iParam * 0.001f);
                            break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Invincible:
                            _pNpcController.UpdateInvincible(state.m_pAIStateEntry.m_iParam);
                            break;
                        case (int)AIStateEntry.eAttrType.eAttrType_DamageRate:
                            // Example: a parameter of 500 halves the AI damage rate, and the exit
                            // branch divides by 0.5 to restore it.
                            _pCharAttr._fDamageRateAI = _pCharAttr._fDamageRateAI * (state.m_pAIStateEntry.m_iParam * 0.001f);
                            break;
                    }

                    // Only enemies get the buff effect, and only once while _pBuff exists. It
                    // attaches to a bone when the prefab has AttachBonePosition, and otherwise is
                    // parented to the attack point.
                    if (_pCharAttr.IsEnemy && state.m_pAIStateEntry.m_bEffect && _pBuff == null)
                    {
                        GameObject pPrefab = _pMainController.AssetModelObj.GetAsset("SFX/buff03") as GameObject;
                        if (pPrefab)
                        {
                            _pBuff = Instantiate(pPrefab) as GameObject;
                            AttachBonePosition pAttachBonePos = _pBuff.GetComponent<AttachBonePosition>();
                            if (pAttachBonePos)
                            {
                                pAttachBonePos.Target = gameObject;
                                pAttachBonePos.Attach();
                            }
                            else
                            {
                                _pBuff.transform.position = transform.position;
                                _pBuff.transform.parent = GetComponent<CharAnimation>().APControl;
                            }
                        }
                    }

                    // A state that should show no effect hides the existing buff object.
                    if (!state.m_pAIStateEntry.m_bEffect && _pBuff != null)
                    {
                        _pBuff.SetActive(false);
                    }
                }
            }
            else
            {
                // Exit branch. Effects without a case here (ChangeAI, Def, Invincible) are not
                // reverted.
                if (state.m_bDoing)
                {
                    state.m_bDoing = false;
                    switch (state.m_pAIStateEntry.m_iAttr)
                    {
                        case (int)AIStateEntry.eAttrType.eAttrType_Atk:
                            {
                                _pCharAmimation.UpdateAtkSpeedBuff(1.0f / (state.m_pAIStateEntry.m_iParam * 0.001f));
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Mov:
                            {
                                _pCharAmimation.UpdateMoveSpeedBuff(1.0f / (state.m_pAIStateEntry.m_iParam * 0.001f));
                                _pNpcController.UpdateMoveSpeedBuff(1.0f / (state.m_pAIStateEntry.m_iParam * 0.001f));
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Power:
                            {
                                _pNpcController.UpdateAtkBuff(1.0f / (state.m_pAIStateEntry.m_iParam * 0.001f));
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_Int:
                            {
                                _pNpcController.UpdateIntBuff(1.0f / (state.m_pAIStateEntry.m_iParam * 0.001f));
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_SpawnEnemy:
                            {
                                // Setting the flag back keeps the spawn state marked as active, so
                                // the summon fires at most once per Init.
                                state.m_bDoing = true;
                            } break;
                        case (int)AIStateEntry.eAttrType.eAttrType_DamageRate:
                            _pCharAttr._fDamageRateAI = _pCharAttr._fDamageRateAI / (state.m_pAIStateEntry.m_iParam * 0.001f);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks toward the main player when more than 1 unit away and stands otherwise. The cooldown
    /// keeps running so DoAttack can trigger a behavior.
    /// </summary>
    private void UpdateFollow()
    {
        if ((_pMainController.MainPC.transform.position - transform.position).magnitude > 1)
        {
            targetPos = _pMainController.MainPC.transform.position;
            _MoveToTarget(false);
        }
        else
        {
            _pNpcController.DoStopMove();
        }

        _fCDTime -= Time.deltaTime * _fSlowAnimation;
    }

    /// <summary>
    /// Stands facing the target unless walking back to a retreat point. When the cooldown expires,
    /// a pending wait from _DoNothing buys one more cooldown, and otherwise a behavior is chosen.
    /// </summary>
    private void UpdateEncircle()
    {
        if (_bGoBack)
        {
            if ((targetPos - transform.position).sqrMagnitude < 0.2f)
            {
                _bGoBack = false;
            }
            else
            {
                _MoveToTarget(false);
            }
        }
        else
        {
            _pNpcController.DoStopMove();
            if (_pTarget)
            {
                _pNpcController.LookTarget(_pTarget.transform.position);
            }
        }


        _fCDTime -= Time.deltaTime * _fSlowAnimation;
        if (_fCDTime < 0)
        {
            if (_bWait)
            {
                _bWait = false;
                _StartCDTime();
            }
            else
            {
                _ChangeAIBehavior(false);
            }
        }
    }

    private void UpdateEscape()
    {
        Vector3 heroDirection = _pMainController.MainPC.transform.position - transform.position;

        // Bands by distance to the main player: within 0.3 with the cooldown ready a behavior is
        // chosen, under 1.5 it flees, over 2 it approaches, and between 1.5 and 2 it stands.
        if (heroDirection.magnitude < 0.3f && _fCDTime < 0)
        {
            _ChangeAIBehavior(false);
        }
        else if (heroDirection.magnitude < 1.5f)
        {
            float nDistance = 0.0f;

            m_EscapeTimer += Time.deltaTime * _fSlowAnimation;

            // The backward probe runs in 0.05 steps as in the special escape, but an obstacle only
            // stops it once m_EscapeTimer exceeds 0.2 s; before that the point may lie past the
            // obstacle.
            for (int i = 0; i <= 30; i++)
            {
                Vector3 targetPos = this.targetPos;
                this.targetPos = -heroDirection.normalized * nDistance + transform.position;

                if (_pPathFinder.CheckObstacle(this.targetPos) && m_EscapeTimer > 0.2f)
                {
                    m_EscapeTimer = 0;
                    this.targetPos = targetPos;
                    pathFindTimer = pathFindTimerMax + 0.1f;
                    break;
                }

                nDistance += 0.05f;
            }

            // Cornered within 0.2 units: unless already staying, it tries points 0.3 to 1 unit
            // away at angles between forward and right, then forward and left, taking the first
            // free one. The stay flag and PathNotExist are then set in either case.
            if (nDistance <= 0.2f)
            {
                if (!m_bStay)
                {
                    bool bMove = false;

                    for (float f = 0.3f; f <= 1f; f += 0.1f)
                    {
                        for (float l = 0.25f; l <= 0.75f; l += 0.05f)
                        {
                            Vector3 side = Vector3.Slerp(transform.forward, transform.right, l) * f + transform.position;

                            if (!_pPathFinder.CheckObstacle(side))
                            {
                                this.targetPos = side;
                                _MoveToTarget(false);
                                bMove = true;
                                break;
                            }

                            side = Vector3.Slerp(transform.forward, -transform.right, l) * f + transform.position;
                            if (!_pPathFinder.CheckObstacle(side))
                            {
                                this.targetPos = side;
                                _MoveToTarget(false);
                                bMove = true;
                                break;
                            }
                        }

                        if (bMove)
                        {
                            break;
                        }
                    }
                }

                _pNpcController.DoStopMove();
                m_pPathFindState = PathFindState.PathNotExist;
                m_bStay = true;
            }
            else
            {
                _MoveToTarget(false);
            }
        }
        else if (heroDirection.magnitude > 2)
        {
            targetPos = _pMainController.MainPC.transform.position;
            _MoveToTarget(false);
        }
        else
        {
            _pNpcController.DoStopMove();
        }

        _fCDTime -= Time.deltaTime * _fSlowAnimation;
    }
    #endregion

    /// <summary>
    /// Requests a path when the timer is due and no search is pending, then follows the current
    /// waypoint. With random set, the destination gets an offset of 0.3–1 units; its y part is
    /// later zeroed by _FindPath.
    /// </summary>
    private void _MoveToTarget(bool random)
    {
        pathFindTimer += Time.deltaTime * _fSlowAnimation;
        if (_pNpcController.Dead || !_pNpcController.Move)
        {
            return;
        }

        if (!bFindingPath && pathFindTimer >= pathFindTimerMax)
        {
            if (random)
            {
                _FindPath(targetPos + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.3f, 1f));
            }
            else
            {
                _FindPath(targetPos);
            }
        }

        Vector3 moveDirection = Vector3.zero;

        if (pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count)
        {
            moveDirection = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;
            moveDirection.y = 0;

            // Special AI turns smoothly toward the waypoint, lerping at 3 times deltaTime, unless
            // the new direction points mostly backwards (dot at or below -0.5), in which case it
            // snaps.
            if (IsSpecialAI)
            {
                float nDot = Vector3.Dot(moveDirection, _pNpcController.MoveDirection);
                _pNpcController.MoveDirection = nDot > -0.5f ? Vector3.Lerp(_pNpcController.MoveDirection, moveDirection, 3.0f * Time.deltaTime) : moveDirection;
                moveDirection = _pNpcController.MoveDirection;
            }

            // A waypoint counts as reached within 0.2 times move speed; at speed 1.5 that is 0.3
            // units. Passing the last waypoint requests a fresh path.
            if (moveDirection.magnitude < _pCharAttr._fMoveSpeed * 0.2f)
            {
                ++pathFindTargetIndex;

                if (!bFindingPath && pathFindTargetIndex >= pathFindMachine.m_ResList.Count)
                {
                    if (random)
                    {
                        _FindPath(targetPos + UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(0.3f, 1f));
                    }
                    else
                    {
                        _FindPath(targetPos);
                    }
                }
            }
        }
        else
        {
            // Without a usable path, a new search is asked for unless the last one expanded too
            // much. Standing on an obstacle heads straight for the main player's attack point, or
            // its root when it has no CharAnimation.
            if (!bFindingPath && !isExpandTooMuch)
            {
                if (random)
                {
                    _FindPath(targetPos + UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(0.3f, 1f));
                }
                else
                {
                    _FindPath(targetPos);
                }
            }

            if (_pPathFinder.CheckObstacle(transform.position))
            {
                targetPos = _pMainController.MainPC.GetComponent<CharAnimation>() ? _pMainController.MainPC.GetComponent<CharAnimation>().APControl.position : _pMainController.MainPC.transform.position;
                moveDirection = targetPos - transform.position;
            }
        }

        // Movement stays horizontal; a zero direction stops the controller.
        moveDirection.y = 0;
        if (moveDirection != Vector3.zero)
        {
            _pNpcController.MoveDirection = moveDirection.normalized;
            _pNpcController.DoMove();
        }
        else
        {
            _pNpcController.DoStopMove();
        }
    }

    /// <summary>
    /// Drops the behavior and marks a wait, so UpdateEncircle runs this behavior's cooldown plus
    /// one more before choosing again.
    /// </summary>
    private void _DoNothing()
    {
        _bWait = true;
        _fCDTime = _pCurrentBehavior.m_fCDTime;

        _pCurrentBehavior = null;
        _pNpcController.DoStopMove();
    }

    /// <summary>
    /// Ends the current action and starts its cooldown, 1 s when no behavior is current. Enemies
    /// may also pick a retreat point for UpdateEncircle.
    /// </summary>
    private void _StartCDTime()
    {
        _bDoAction = false;

        if (_pCurrentBehavior != null)
        {
            _fCDTime = _pCurrentBehavior.m_fCDTime;
        }
        else
        {
            _fCDTime = 1;
        }
        _pNpcController.DoStopMove();

        if (_pTarget == null)
        {
            _pTarget = _pMainController.MainPC;
        }

        if (_pCharAttr.IsEnemy && _pCurrentBehavior != null)
        {
            Vector3 vectorBack = _pTarget.transform.position - transform.position;

            // Goes back when a 0–100 roll falls at or under m_iGoBackRate, or always within 0.2
            // units. The point lies m_fGoBack from the target on this side: self at the origin,
            // target at (1,0,0) and m_fGoBack 0.5 give (0.5,0,0).
            if (_pCurrentBehavior.m_iGoBackRate >=UnityEngine.Random.value * 100 || vectorBack.magnitude < 0.2f)
            {
                _bGoBack = true;
                targetPos = vectorBack * (-_pCurrentBehavior.m_fGoBack / vectorBack.magnitude) + _pTarget.transform.position;
            }
            else
            {
                _bGoBack = false;
                targetPos = gameObject.transform.position;
            }
        }

        _pCurrentBehavior = null;
    }
    
    /// <summary>
    /// Without a "PathFinder"-tagged object carrying a PathFinder, the machine is left as
    /// constructed.
    /// </summary>
    void _InitPathFindMachine()
    {
        GameObject pathFinderObj = GameObject.FindGameObjectWithTag("PathFinder");
        if (pathFinderObj == null)
        {
            return;
        }

        PathFinder pRoot = pathFinderObj.GetComponent<PathFinder>();
        if (pRoot == null)
        {
            return;
        }

        pRoot.InitPathFindMachine(pathFindMachine);
    }

    /// <summary>
    /// Looks up CameraLineMaker on the "MainCamera"-tagged object once and caches it; returns null
    /// when no such camera exists.
    /// </summary>
    CameraLineMaker _GetCameraLineMaker()
    {
        if (cameraLineMaker == null)
        {
            GameObject pCamera = GameObject.FindGameObjectWithTag("MainCamera");
            if (pCamera == null)
            {
                return null;
            }

            cameraLineMaker = pCamera.GetComponent<CameraLineMaker>();
        }

        return cameraLineMaker;
    }


    /// <summary>
    /// Queues an asynchronous search from the current position to target_pos flattened to y 0.
    /// bFindingPath stays true until _OnPathFindFinished runs, which blocks further requests.
    /// </summary>
    void _FindPath(Vector3 target_pos)
    {
        pathFindMachine.m_Finder.IsExpandTooMuch = false;

        bFindingPath = true;
        target_pos.y = 0;

        CPathFindTask pThread = new CPathFindTask();
        pThread.st = transform.position;
        pThread.ed = target_pos;
        pThread.m_pMachine = pathFindMachine;
        pThread.OnPathFindState = _OnPathFindFinished;

        _pPathFinder.AddFindPathTask(pThread);
    }


    /// <summary>
    /// May run after this component is destroyed; Unity's overloaded == makes this == null true
    /// then, so nothing is touched.
    /// </summary>
    void _OnPathFindFinished(PathFindState state, Vector3 target_pos)
    {
        if (this == null || gameObject == null)
        {
            return;
        }

        bFindingPath = false;
        if (state == PathFindState.OK)
        {
            isExpandTooMuch = false;
            // Index 1 means following starts at the second point of m_ResList.
            pathFindTargetIndex = 1;

            if ((target_pos - transform.position).magnitude > 4)
            {
                pathFindTimerMax = 2;
            }
            else
            {
                pathFindTimerMax = 2;
            }
        }
        else
        {
            // After ExpandTooMuch, the no-path branch of _MoveToTarget stops asking; only the
            // timer check asks again, every pathFindTimerMax seconds, until a search succeeds.
            if (state == PathFindState.ExpandTooMuch)
            {
                isExpandTooMuch = true;
                pathFindTimerMax = 2;
            }
            pathFindTargetIndex = -1;
        }
        // Restarting the timer delays the next timed search by a full pathFindTimerMax.
        pathFindTimer = 0;

        m_pPathFindState = state;
    }

    private void _ChangeAIBehavior(bool is_first)
    {
        _pCurrentBehavior = null;
        bool canUseSkill = false;
        bool canUseFeverSkill = false;


        // Outside PvP an NPC may use skills without CanUseSkill; player-controlled characters also
        // need a CharController. The fever flags follow the same rule plus _bUseFever.
        if (_fSkillCDTimer <= 0)
        {
            if (!_pCharAttr.IsPC)
            {
                if (!Pvp.active || _pCharAttr.CanUseSkill)
                {
                    canUseSkill = true;
                }
            }
            else
            {
                if (GetComponent<CharController>() && _pCharAttr.CanUseSkill)
                {
                    canUseSkill = true;
                }
            }
        }

        if (_bUseFever && _fFeverSkillCDTimer <= 0)
        {
            if (!_pCharAttr.IsPC)
            {
                if (!Pvp.active || _pCharAttr.CanUseFeverSkill)
                {
                    canUseFeverSkill = true;
                }
            }
            else
            {
                if (GetComponent<CharController>() && _pCharAttr.CanUseFeverSkill)
                {
                    canUseFeverSkill = true;
                }
            }
        }

        // First regular behavior whose condition passes wins; table order is the priority.
        foreach (int nBehaviorID in m_pAIBehave)
        {
            if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(nBehaviorID))
            {
                continue;
            }
            AIBehaviorEntry pEntry = CommonData.Instance.AIBehaviorTable.Data[nBehaviorID];

            if (pEntry.CheckCondition(_ComputerHPRate(), is_first, _fAITime, ref pAIConditionTarget, canUseSkill, canUseFeverSkill))
            {
                _pCurrentBehavior = pEntry;
                break;
            }
        }

        // A match locks a target. A friend whose target is the main player starts straight in the
        // after-action phase, so UpdateBehavior only waits for an animation and then cools down.
        if (_pCurrentBehavior != null)
        {
            LockTarget();
            _fCDTime = _pCurrentBehavior.m_fCDTime;
            _fCDTime = 2;

            if (_pCharAttr.IsFriend && _pTarget == _pMainController.MainPC)
            {
                _bDoAction = true;
            }
            else
            {
                _bDoAction = false;
            }
        }
        else
        {
            // No match: try again after 2 s.
            _fCDTime = 2;
            _bWait = false;
            _bDoAction = false;
        }
    }


    /// <summary>
    /// Truncated percent; 37 HP of 120 gives 30.83, so 30.
    /// </summary>
    private int _ComputerHPRate()
    {
        return (int)(_pCharAttr.HP / (float)_pCharAttr.MaxHP * 100);
    }

    /// <summary>
    /// Offset from this attack point, or the root when there is none, to the target's root; zero
    /// without a target.
    /// </summary>
    private Vector3 _ComputerTargetDistance()
    {
        Vector3 distance = Vector3.zero;

        if (_pTarget)
        {
            Vector3 selfPos = transform.position;

            if (transformAP)
            {
                selfPos = transformAP.position;
            }
            distance = _pTarget.transform.position - selfPos;
        }

        return distance;
    }

    /// <summary>
    /// Clears the target and picks a new one by character type. If no candidate is found in the
    /// player-side scan, _pTarget stays null and UpdateBehavior's cooldown restores MainPC.
    /// </summary>
    void LockTarget()
    {
        if (!SearchTarget)
        {
            return;
        }

        _pTarget = null;

        float distance = 0;

        Vector3 mainPos = _pMainController.MainPC.transform.position;

        // Player-side characters scan alive, active "enemy" and "sobj" objects, plus remote
        // players in non-real-time PvP or real-time PvP over wifi. Distances are squared and
        // measured from the main player, not from this character.
        if (_pCharAttr.IsPC || _pCharAttr.IsFriend || _pCharAttr.IsCrazy)
        {
            int nMissionTargetID = _pMainController.MissionTargetID;
            bool bFoundMissionTarget = false;

            var enemyies = GameObject.FindGameObjectsWithTag("enemy").Concat(GameObject.FindGameObjectsWithTag("sobj"));
            if (TELRIRELMainController.pvp && !Pvp.IsRealTime || 
                Pvp.IsRealTime && Pvp.IsUsingWifi)
            {
                enemyies = enemyies.Concat(GameObject.FindGameObjectsWithTag("player").Where(x => !x.transform.root.networkView.isMine));
            }

            foreach (GameObject enemy in enemyies)
            {
                CharacterAttribute pAttribute = enemy.GetComponent<CharacterAttribute>();
                if (pAttribute && pAttribute.HP > 0 && enemy.activeSelf)
                {
                    bool isMissionTarget = enemy.GetComponent<CharacterAttribute>()._iMonserID == nMissionTargetID;

                    if (_pTarget)
                    {
                        // The first alive candidate is taken outright. Later ones must be closer,
                        // except that a mission target found before any other mission target
                        // replaces without a distance check. Once a mission target is held,
                        // non-mission candidates are skipped.
                        if (bFoundMissionTarget || !isMissionTarget)
                        {
                            Vector3 pos = enemy.transform.position - mainPos;
                            if (!(pos.sqrMagnitude < distance))
                            {
                                continue;
                            }
                        }
                    }

                    if (bFoundMissionTarget && !isMissionTarget)
                        continue;

                    // A non-mission "sobj" cannot replace a target that is not an "sobj".
                    if (!isMissionTarget && enemy.tag == "sobj" && _pTarget != null && _pTarget.tag != "sobj") //Not target and not monster but also can be break pot
                        continue;

                    _pTarget = enemy;

                    Vector3 dir = enemy.transform.position - mainPos;
                    distance = dir.sqrMagnitude;

                    bFoundMissionTarget = isMissionTarget;
                }
            }
        }
        else if (_pMainController != null && _pMainController.IsAttackMissionTargets && _pMainController.MissionTargets.Count > 0)
        {
            // Picks one of the mission targets uniformly.
            _pTarget = _pMainController.MissionTargets[UnityEngine.Random.Range(0, _pMainController.MissionTargets.Count)];
        }
        else if ((TELRIRELMainController.multiplayer && transform.root.networkView) || _pCharAttr.IsEnemyPC)
        {
            // Nearest living player with a HealthController, defaulting to MainPC. The assignment
            // inside the if relies on UnityEngine.Object's bool conversion, true for a live
            // object.
            _pTarget = _pMainController.MainPC;
            float range = float.MaxValue;
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("player"))
            {
                if (player.GetComponent<HealthController>() == null || player.GetComponent<HealthController>().isDead == true)
                {
                    continue;
                }
                distance = Vector3.Distance(transform.position, player.transform.position);
                if (range > distance)
                {
                    if ((_pTarget = player))
                    {
                        range = distance;
                    }
                }
            }
        }
        else if (_pMainController.FriendPC)
        {
            // One 0–100 roll splits between main player, actors and friend. Example: rates 40 and
            // 30 give under 40 the main player, under 70 the first alive active actor, and
            // otherwise the friend, with fallbacks to the friend and then the main player.
            float randomTargetRate = UnityEngine.Random.Range(0f, 100f);

            if (randomTargetRate < _pMainController._fEnemyAILockMainPCRate)
            {
                _pTarget = _pMainController.MainPC;
            }
            else if (randomTargetRate < _pMainController._fEnemyAILockMainPCRate + _pMainController._fEnemyAILockActorRate)
            {
                for (int i = 0; i < _pMainController.ActorTargets.Count; ++i)
                {
                    _pTarget = _pMainController.ActorTargets[i];
                    if (_pTarget.activeSelf && _pTarget.GetComponent<CharacterAttribute>().HP > 0)
                    {
                        break;
                    }
                }

                // The actor loop leaves the last actor in _pTarget when none is usable, hence this
                // check.
                if (_pTarget == null || _pTarget.activeSelf == false || _pTarget.GetComponent<CharacterAttribute>().HP == 0)
                {
                    _pTarget = _pMainController.FriendPC;

                    if (_pTarget.activeSelf == false || _pTarget.GetComponent<CharacterAttribute>().HP == 0)
                    {
                        _pTarget = _pMainController.MainPC;
                    }
                }
            }
            else
            {
                _pTarget = _pMainController.FriendPC;

                if (_pTarget.activeSelf == false || _pTarget.GetComponent<CharacterAttribute>().HP == 0)
                {
                    _pTarget = _pMainController.MainPC;
                }
            }
        }
        else
        {
            _pTarget = _pMainController.MainPC;
        }
    }

    /// <summary>
    /// Rolls a dodge on a hit (type 0) or a fall (type 1). Special AI ignores type 0. A pending
    /// _Dodge is cancelled first, so only the latest one is scheduled, after 0.2 s for a hit or 0.5
    /// s for a fall.
    /// </summary>
    void OnHitReact(int iReactType)
    {
        if (gameObject.GetComponent<NPCAI>().enabled == false)
        {
            return;
        }

        if (IsSpecialAI && iReactType == 0)
        {
            return ;
        }

        if (_pNpcController != null && _pNpcController.enabled)
        {
            CancelInvoke("_Dodge");

            if (_pAIEntry != null)
            {
                if (iReactType == 0)
                {
                    if (UnityEngine.Random.Range(0, 100) < _fHitDodgeRate)
                    {
                        _bHitReact = true;
                    }
                }
                else if (iReactType == 1)
                {
                    if (UnityEngine.Random.Range(0, 100) < _fFallDodgeRate)
                    {
                        _bHitReact = true;
                    }
                }
            }

            if (_bHitReact)
            {
                if (iReactType == 1)
                {
                    Invoke("_Dodge", 0.5f);	
                }
                else if (iReactType == 0)
                {
                    Invoke("_Dodge", 0.2f);
                }
            }
        }
    }

    private void _Dodge()
    {
        // Faces a random point within one unit horizontally, then dodges; the flag holds the
        // standard chain until the dodge ends.
        _bHitReact = true;

        Vector3 direction = UnityEngine.Random.insideUnitSphere + transform.position;
        direction.y = 0;
        _pNpcController.LookTarget(direction);
        SendMessage("DoDodge", SendMessageOptions.DontRequireReceiver);        
    }

    private void _ShowMessage(string sMsg)
    {
        // Empty text is skipped. The HUD object is looked up by name until it is found, and the
        // message shows for 2.5 s.
        if (!string.IsNullOrEmpty(sMsg))
        {
            if (pMissionInfo == null)
            {
                GameObject pMissionInfoObj = GameObject.Find("HUD_MissionInfo");
                if (pMissionInfoObj != null)
                {
                    pMissionInfo = pMissionInfoObj.GetComponent<HUDMissionInfo>();
                }
            }

            if (pMissionInfo != null)
            {
                pMissionInfo.ShowMission(sMsg, 2.5f, 0, false, false, false);
            }
        }
    }


    private void OnApplyDamage(CDamageInfo damageInfo)
    {
        // Adds damage to the running total that every-time conditions read.
        int damage = damageInfo.m_iValue;
        m_iAdditiveDamage += damage;
    }

    private void OnApplyCure(int cure_point)
    {
        // Healing lowers the total but never below 0; 30 damage followed by a 50 cure leaves 0.
        m_iAdditiveDamage -= cure_point;
        if (m_iAdditiveDamage < 0)
        {
            m_iAdditiveDamage = 0;
        }
    }

    /// <summary>
    /// Fires an admitted every-time behavior at once, without the range check. Friends, outside
    /// stage shows, act only when not targeting the main player; others use the same emo, skill and
    /// fever rules as UpdateBehavior.
    /// </summary>
    private void _DoAction()
    {
        if (_pCurrentBehavior != null && _pTarget != null)
        {
            _bDoAction = true;
            _pNpcController.LookTarget(_pTarget.transform.position);
            _pNpcController.DoStopMove();

            if (_pCharAttr.IsFriend && !_pCharAttr.IsStageShow)
            {
                if (_pTarget != _pMainController.MainPC)
                {
                    if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Emo)
                    {
                        _DoNothing();
                    }
                    else
                    {
                        _pNpcController.DoAttack();
                    }
                }
            }
            else
            {
                if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Emo)
                {
                    _pNpcController.DoEmo();

                    if (_pCharAmimation && !_pCharAmimation.EmoState)
                    {
                        _DoNothing();
                    }
                }
                else if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_Skill && _fSkillCDTimer <= 0)
                {
                    _ShowMessage(CommonData.Instance.AVGTextTable.GetString(_pCurrentBehavior.m_iUIContentID));

                    if (!_pCharAttr.IsPC)
                    {
                        if (_pCharAttr.CanUseSkill)
                        {
                            _pNpcController.DoSkill();
                        }
                    }
                    else
                    {
                        if (_pMainController.MainPC == gameObject)
                        {
                            _pMainController.OnSkill();
                        }
                        else if (GetComponent<CharController>() && _pCharAttr.CanUseSkill)
                        {
                            GetComponent<CharController>().DoSkill();
                        }
                    }

                    _fSkillCDTimer = _fSkillCDTime;
                }
                else if (_pCurrentBehavior.m_iSkillID == (int)AIBehaviorEntry.eSkillType.eSkillType_FSkill && _bUseFever && _fFeverSkillCDTimer <= 0)
                {
                    if (!_pCharAttr.IsPC)
                    {
                        if (_pCharAttr.CanUseFeverSkill)
                        {
                            _pNpcController.DoFeverSkill();
                        }
                    }
                    else
                    {
                        if (_pMainController.MainPC == gameObject)
                        {
                            _pMainController.OnFeverSkill();
                        }
                        else if (GetComponent<CharController>() && _pCharAttr.CanUseFeverSkill)
                        {
                            GetComponent<CharController>().DoFeverSkill(2);
                        }
                    }

                    _fFeverSkillCDTimer = _fFeverSkillCDTime;
                }
            }
        }
    }

    private void _UpdateEveryTimeConditionBehavior()
    {
        // The first every-time behavior whose condition passes replaces the current behavior and
        // ends the scan. Unlike _ChangeAIBehavior, the cooldown comes from m_fCDTime, and an
        // admitted entry acts at once through _DoAction.
        foreach (int behaviorId in m_pConditionAIBehavior)
        {
            if (!CommonData.Instance.AIBehaviorTable.Data.ContainsKey(behaviorId))
            {
                continue;
            }
            AIBehaviorEntry entry = CommonData.Instance.AIBehaviorTable.Data[behaviorId];

            bool admit = false;
            if (entry.CheckEveryTimeCondition(ref m_iAdditiveDamage, _pCharAttr.MaxHP, ref m_EveryTimeAITimer, ref admit))
            {
                _pCurrentBehavior = entry;

                if (_pCurrentBehavior != null)
                {
                    LockTarget();
                    _fCDTime = _pCurrentBehavior.m_fCDTime;

                    if (_pCharAttr.IsFriend && _pTarget == _pMainController.MainPC)
                    {
                        _bDoAction = true;
                    }
                    else
                    {
                        _bDoAction = false;
                    }

                    if (admit)
                    {
                        _DoAction();
                    }
                }
                else
                {
                    _fCDTime = 2;
                    _bWait = false;
                    _bDoAction = false;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Called by another AI's _SetUpAI. Adds source's object when any of this AI's states targets
    /// source's monster ID, without duplicates.
    /// </summary>
    public void SetUpAICondition(NPCAI source)
    {
        if (source != null)
        {
            CharacterAttribute attr = source.GetComponent<CharacterAttribute>();
            if (attr != null)
            {
                foreach (AIState state in _pAIStates)
                {
                    if (state != null && state.m_pAIStateEntry != null && 
                        state.m_pAIStateEntry.m_iTargetMonsterID == attr._iMonserID &&
                        !pAIConditionTarget.Contains(source.gameObject))
                    {
                        pAIConditionTarget.Add(source.gameObject);
                    }
                }
            }
        }
    }

    //for zako finish
    public void SetUpAIDeadCondition(NPCAI source)
    {
        // Adds the monster ID once per matching state, so two matching states record it twice.
        if (source != null)
        {
            CharacterAttribute attr = source.GetComponent<CharacterAttribute>();
            if (attr != null)
            {
                foreach (AIState state in _pAIStates)
                {
                    if (state != null && state.m_pAIStateEntry != null &&
                        state.m_pAIStateEntry.m_iTargetMonsterID == attr._iMonserID)
                    {
                        pAIDeadTarget.Add(attr._iMonserID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes source from the condition targets and records its monster ID as dead.
    /// </summary>
    public void ReleaseAITarget(NPCAI source)
    {
        if (pAIConditionTarget.Contains(source.gameObject))
        {
            pAIConditionTarget.Remove(source.gameObject);
        }

        SetUpAIDeadCondition(source);
    }

    //Remove target when be destoryed
    private void _BroadCastSelfWhenDestory()
    {
        // Every NPCAI on "enemy" or "sobj" objects is told to release this one.
        var enemyies = GameObject.FindGameObjectsWithTag("enemy").Concat(GameObject.FindGameObjectsWithTag("sobj"));
        if (enemyies != null)
        {
            foreach (GameObject enemy in enemyies)
            {
                if (enemy != null)
                {
                    NPCAI ai = enemy.GetComponent<NPCAI>();
                    if (ai != null)
                    {
                        ai.ReleaseAITarget(this);
                    }
                }
            }
        }
    }

    //set the flag for other targets
    private void _SetUpAI()
    {
        // For each non-zako "enemy" or "sobj" object, adds it to this AI's condition targets when
        // a state names its monster ID, and lets its NPCAI register this one the same way.
        var enemyies = GameObject.FindGameObjectsWithTag("enemy").Concat(GameObject.FindGameObjectsWithTag("sobj"));
        if (enemyies != null)
        {
            foreach (GameObject enemy in enemyies)
            {
                if (enemy != null)
                {
                    CharacterAttribute attr = enemy.GetComponent<CharacterAttribute>();
                    if (attr != null && _pMainController != null && 
                        !_pMainController.IsZako(attr._iMonserID))
                    {
                        foreach (AIState state in _pAIStates)
                        {
                            if (state != null && state.m_pAIStateEntry != null &&
                                state.m_pAIStateEntry.m_iTargetMonsterID == attr._iMonserID &&
                                !pAIConditionTarget.Contains(enemy))
                            {
                                pAIConditionTarget.Add(enemy);
                            }
                        }

                        NPCAI ai = enemy.GetComponent<NPCAI>();
                        if( ai != null )
                        {
                            ai.SetUpAICondition(this);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Death drops the battle item, if any.
    /// </summary>
    private void OnDead()
    {
        OnDropBattleItem();
    }
    
    /// <summary>
    /// Spawns the item prefab from Resources "Treasure/" 0.2 above this character and wires a
    /// FoodController to the camera's follow target and the item. The throw force is 5–10 along the
    /// horizontal direction from the world origin to the spawn point, plus 150 upward.
    /// </summary>
    private void OnDropBattleItem()
    {
        BattleItem pData = GetComponent<CharacterAttribute>()._BattleItem;
        if (pData == null)
        {
            return;
        }

        UnityEngine.Object prefab = Resources.Load("Treasure/" + pData.m_sModelName);
        GameObject gameObj = (prefab == null) ? null : (GameObject)Instantiate(prefab);
        if (prefab == null)
        {
            Debug.Log("Food:" + pData.m_sModelName + " doesn't esixt.");
            return;
        }

        SmoothFollow s = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow>();
        FoodController foodController = gameObj.AddComponent<FoodController>();
        foodController.m_PlayerTrans = (s == null) ? null : s.Target;
        foodController.m_MainController = _pMainController;
        foodController.m_BattleItem = pData;

        Vector3 pos = transform.position;
        pos.y += 0.2f;
        gameObj.transform.position = pos;
        Rigidbody rb = gameObj.GetComponent<Rigidbody>();
        Vector3 dir = new Vector3(pos.x, 0, pos.z);
        rb.AddForce(dir.normalized * UnityEngine.Random.Range(5f, 10f) + Vector3.up * 150f);
    }
}

/*
 * Keeps a character's HP, SP and shield (DS) in step with combat events delivered by Unity
 * SendMessage, and mirrors each change onto its HP bar, the player-state HUD and the main
 * controller. Init, run from Start, resolves the sibling CharacterAttribute and the child
 * HUDHPBar, and by role the main controller, HUD_PlayerStats and Influence; every handler after
 * that reads and writes the shared CharacterAttribute. OnApplyDamage is the main path: it filters
 * out hits that must not land, wears down the shield, scales and displays the damage, lowers HP,
 * reports deaths to the main controller and turns lost HP into SP. Skill, dodge, cure, food and
 * revive messages adjust SP or HP and refresh the HUD.
 */
using UnityEngine;

public class HealthController : MonoBehaviour {
    private CharacterAttribute _pCharAttr;
    /// <summary>
    /// Anchor for damage and defence boards: the CharAnimation's APControl when that component
    /// exists, otherwise this object's own transform; set on every Init call.
    /// </summary>
    private Transform _pAPControl;

    internal HUDHPBar   _HUDHPBar;
    internal HUDPlayerState _HUDPlayerStat;
    internal TELRIRELMainController _pMainController;

    internal Influence  _pInfluence;

    public delegate void FnOnDeadCallBack(GameObject obj);
    /// <summary>
    /// Invoked with this GameObject from OnApplyDamage when HP reaches 0, unless fighting-record
    /// playback is running; OnKillOneself does not invoke it.
    /// </summary>
    public FnOnDeadCallBack OnDeadCallBack;

    /// <summary>
    /// Also true when no CharacterAttribute has been resolved, so a character whose Init has not
    /// run yet counts as dead.
    /// </summary>
    public bool isDead {
        get { return _pCharAttr == null || (_pCharAttr.HP == 0); }
    }

    /// <summary>
    /// Finds the main controller early so handlers called before Start can use it; Init searches
    /// again for PCs, friends and scene objects if this found nothing.
    /// </summary>
    void Awake () {
        GameObject _pMainTag = GameObject.FindGameObjectWithTag("main_control");
        if (_pMainTag)
        {
            _pMainController = _pMainTag.GetComponent<TELRIRELMainController>();
        }
    }

    // Use this for initialization
    void Start () {
        // Init must run first: the lines below read _pCharAttr and _HUDHPBar, which it fills.
        Init();
        if (_HUDHPBar) {
            if (_pCharAttr.IsFriend)
            {
                // Friends' bars get an effectively endless timeout; every other character's bar
                // hides 5 seconds after it is shown.
                _HUDHPBar.HideAfterSeconds(float.MaxValue);
            }
            else 
            {
                _HUDHPBar.HideAfterSeconds(5f);
            }
            
            if (_pCharAttr)
            {
                _HUDHPBar.UpdateValue(_pCharAttr.HP, _pCharAttr.MaxHP);
                _HUDHPBar.UpdateDSValue(_pCharAttr.DS, _pCharAttr.MaxDS);
            }
            
            // In the skill demo the player starts with full SP.
            if (_pCharAttr.IsPC && CharacterSkillDemo.instance.isActive)
            {
                _pCharAttr.SP = _pCharAttr.MaxSP;
            }
        }
    }

    void Update() 
    {
        // Refreshes the shield gauge every frame, so any change to DS appears within a frame even
        // when no handler here made it.
        if (_HUDHPBar)
        {
            _HUDHPBar.UpdateDSValue(_pCharAttr.DS, _pCharAttr.MaxDS);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {
        // Each lookup runs only while its field is still null, so references assigned beforehand
        // are kept and repeated calls redo no lookup that already succeeded.
        if (_pCharAttr == null)
        {
            _pCharAttr = GetComponent<CharacterAttribute>();
        }
        if (_HUDHPBar == null)
        {
            _HUDHPBar   = GetComponentInChildren<HUDHPBar>();
        }

        // The role flags are tested in the order PC, friend, scene object, anything else; a
        // character matching several takes only the first branch.
        if (_pCharAttr.IsPC)
        {
            if (_HUDPlayerStat == null)
            {
                GameObject _pHUDPlayerStat = GameObject.Find("HUD_PlayerStats");
                if (_pHUDPlayerStat)
                {
                    _HUDPlayerStat  = _pHUDPlayerStat.GetComponent<HUDPlayerState>();
                }
            }

            if (_pMainController == null)
            {
                GameObject _pMainTag = GameObject.FindGameObjectWithTag("main_control");
                if (_pMainTag)
                {
                    _pMainController = _pMainTag.GetComponent<TELRIRELMainController>();
                }
            }

            if (_pInfluence == null)
            {
                _pInfluence = GetComponent<Influence>();
            }
        }
        else if (_pCharAttr.IsFriend)
        {
            if (_pMainController == null)
            {
                GameObject _pMainTag = GameObject.FindGameObjectWithTag("main_control");
                if (_pMainTag)
                {
                    _pMainController = _pMainTag.GetComponent<TELRIRELMainController>();
                }
            }
        }
        else if (_pCharAttr.IsSceneObj)
        {
            if (_pMainController == null)
            {
                GameObject _pMainTag = GameObject.FindGameObjectWithTag("main_control");
                if (_pMainTag)
                {
                    _pMainController = _pMainTag.GetComponent<TELRIRELMainController>();
                }
            }
        }
        else
        {
            // Other characters, enemies included, attach to the player-state HUD only in the
            // listed PvP modes.
            if (_HUDPlayerStat == null)
            {
                if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsExpedition || Pvp.IsRealTime)
                {
                    GameObject _pHUDPlayerStat = GameObject.Find("HUD_PlayerStats");
                    if (_pHUDPlayerStat)
                    {
                        _HUDPlayerStat  = _pHUDPlayerStat.GetComponent<HUDPlayerState>();
                    }
                }
            }
        }

        // Runs for every role on each call, so this anchor is refreshed even when the other fields
        // were already set.
        _pAPControl = GetComponent<CharAnimation>() ? GetComponent<CharAnimation>().APControl : transform;
        // Enemy PCs get an Influence reference here because the final else branch above does not
        // look one up.
        if (_pCharAttr.IsEnemyPC && _pInfluence == null) 
        {
            _pInfluence = GetComponent<Influence>();
        }
    }

    /// <summary>
    /// Copies HP and SP with their maxima from an earlier attribute set, leaving DS and every other
    /// field untouched; does nothing when either side is missing.
    /// </summary>
    public void UpdateAttribute(CharacterAttribute prev_char_attr)
    {
        if (_pCharAttr == null || prev_char_attr == null)
        {
            return;
        }

        _pCharAttr.HP       = prev_char_attr.HP;
        _pCharAttr.MaxHP    = prev_char_attr.MaxHP;
        _pCharAttr.SP       = prev_char_attr.SP;
        _pCharAttr.MaxSP    = prev_char_attr.MaxSP;
    }

    /// <summary>
    /// Message handler for a hit. It returns early, changing nothing, while fighting is finished or
    /// a boss camera move runs, when the target is dead or remote in multiplayer, a scene object on
    /// a network client, a PC or friend after mission clear, a non-main PC in single player or the
    /// invincible main PC, or when the main PC is dead outside cross PvP or the mission has failed.
    /// </summary>
    void OnApplyDamage(CDamageInfo damageInfo) {
        // The target is stamped before any early return, so callers see it set even for hits that
        // are ignored.
        damageInfo.target = this.gameObject;
        int _iDamage = damageInfo.m_iValue;

        if (_pMainController.bFightingFinish)
        {
            return;
        }

        if (_pMainController.BossCamMove)
        {
            return;
        }

        if (_pCharAttr == null || _pCharAttr.HP == 0)
        {
            return;
        }

        if (TELRIRELMainController.multiplayer && _pCharAttr.isRemote) 
        {
            return;
        }
        
        if (_pCharAttr.IsSceneObj && Network.isClient) 
        {
            return;
        }

        if (_pCharAttr.IsPC && _pMainController.MissionClear)
        {
            return;
        }

        if (_pCharAttr.IsFriend && _pMainController.MissionClear)
        {
            return;
        }

        if (_pMainController != null)
        {
            // && binds before ||, so this reads (main PC dead and not cross PvP) or mission
            // failed.
            if (!_pMainController.IsMainPCAlive && !Pvp.IsCrossPvp || _pMainController.MissionFailed)
            {
                return ;
            }
        }

        if (_pCharAttr.IsPC && _pMainController != null && _pMainController.MainPC != this.gameObject && !TELRIRELMainController.multiplayer)
        {
            return;
        }

        if (this.gameObject == _pMainController.MainPC && _pMainController.invincible)
        {
            return;
        }

        // The shield takes DS damage only while MaxDS is nonzero and it is not flagged broken; the
        // HP damage below is not reduced by it.
        if (_pCharAttr.MaxDS != 0 && !_pCharAttr._bIsBreakDS)
        {
            // Example: DS 40, m_iDSValue 60 and MaxDS 100 give Clamp(-20, 0, 100) = 0, which then
            // sends OnBreakShield.
            _pCharAttr.DS = Mathf.Clamp(_pCharAttr.DS - damageInfo.m_iDSValue, 0, _pCharAttr.MaxDS);
            _pCharAttr._fDSHurtTimer = _pCharAttr._fDSHurtMaxTimer;
            if (_HUDHPBar)
            {
                _HUDHPBar.UpdateDSValue(_pCharAttr.DS, _pCharAttr.MaxDS);
                _HUDHPBar.ShowBar(true, false);
            }

            if (_pCharAttr.DS <= 0)
            {
                SendMessage("OnBreakShield", SendMessageOptions.DontRequireReceiver);
            }
        }
        // The cast truncates: 99 damage at a damageRate of 0.5 becomes 49. The scaled value is
        // written back so the damage board and OnDead receivers see it.
        _iDamage = (int)(_iDamage * Pvp.damageRate);
        damageInfo.m_iValue = _iDamage;
        // Stage-show characters still take the damage, but their board gets damage level NONE.
        if (_pCharAttr.IsStageShow) {
            damageInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
        }
        // The board is created before HP changes, so it shows the full scaled hit even when
        // clamping removes less HP.
        DamageBoardManager.Instance.CreateDamageBoard(damageInfo, _pAPControl);

        // hp holds HP before the hit; after the subtraction below it is the HP actually lost.
        // Example: HP 300 and damage 120 leave HP 180 and hp 120; damage 500 leaves HP 0 and hp
        // 300.
        int hp;
        hp = _pCharAttr.HP;

        // In tutorial mode PCs and friends cannot drop below 50 HP, so the death branch never runs
        // for them.
        if ((_pCharAttr.IsPC || _pCharAttr.IsFriend) && _pMainController.IsTutorialMode) 
        {
            _pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP - _iDamage, 50, _pCharAttr.MaxHP);
        } 
        else if (!CharacterSkillDemo.instance.isActive) 
        {
            // Outside the skill demo every character loses HP normally; during the demo only
            // non-PCs do, so a PC's HP stays unchanged and hp ends at 0.
            _pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP - _iDamage, 0, _pCharAttr.MaxHP);
        } else if (!_pCharAttr.IsPC) 
        {
            _pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP - _iDamage, 0, _pCharAttr.MaxHP);
        }
        hp -= _pCharAttr.HP;

        // Influence receives the HP actually lost, not the raw damage.
        if (_pInfluence)
        {
            _pInfluence.OnDamage(hp);
        }

        if (_HUDHPBar) {
            _HUDHPBar.UpdateValue(_pCharAttr.HP, _pCharAttr.MaxHP);
            _HUDHPBar.ShowBar(true, false);
        }

        // Death path. During fighting-record playback it returns here, skipping callbacks,
        // notifications and the SP gain at the end.
        if (_pCharAttr.HP == 0) {
            if (Game.FightingRecord.FightingRecordController.playState == Game.FightingRecord.PlayState.PlayIng)
            {
                return;
            }

            if (OnDeadCallBack != null)
            {
                OnDeadCallBack(this.gameObject);
            }

            // ゲージ非表示
            if (_HUDHPBar)
            {
                _HUDHPBar.ShowBar(false, true);
            }

            // While recording, the death is stored as a keyframe for the main PC (true) or the
            // main PvP opponent (false), matched by GameObject name.
            if (Game.FightingRecord.FightingRecordController.isRecordMode && Game.FightingRecord.FightingRecordController.recordState == Game.FightingRecord.RecordState.RecordIng)
            {
                if (this.gameObject.activeSelf && TELRIRELMainController.Instance.MainPC.name == this.gameObject.name)
                {
                    Game.FightingRecord.FightingRecordController.Instance.RecordKeyframeAction(true, Time.frameCount, this.transform.position, this.transform.forward, Game.FightingRecord.GamePadAction.OnDead, _pCharAttr.HP, _pCharAttr.SP, _pCharAttr.DS, "[]");
                }
                else if (this.gameObject.activeSelf && TELRIRELMainController.Instance.MainPVPOpponent.name == this.gameObject.name)
                {
                    Game.FightingRecord.FightingRecordController.Instance.RecordKeyframeAction(false, Time.frameCount, this.transform.position, this.transform.forward, Game.FightingRecord.GamePadAction.OnDead, _pCharAttr.HP, _pCharAttr.SP, _pCharAttr.DS, "[]");
                }
            }

            // OnDead receivers on this object get the damage info carrying the scaled value.
            SendMessage("OnDead", damageInfo, SendMessageOptions.DontRequireReceiver);
            // Summons stop after OnDead: no controller notice, drop request or SP gain follows.
            if (_pCharAttr.IsSummon)
            {
                return ;
            }

            if (_pCharAttr.IsEnemy)
            {
                _pMainController.SendMessage("EnemyDead", _pCharAttr._iMonserID, SendMessageOptions.DontRequireReceiver);
            }
            else if (_pCharAttr.IsSceneObj)
            {
                if (_HUDHPBar)
                {
                    _HUDHPBar.enabled   = false;
                }

                // Scene objects carrying a DropBox, and the one object with the name checked here,
                // are not reported as SObjDead.
                if (_pCharAttr.GetComponent<DropBox>() == null && _pCharAttr.gameObject.name != "s003_miscanthus")
                {
                    _pMainController.SendMessage("SObjDead", _pCharAttr.gameObject, SendMessageOptions.DontRequireReceiver);
                }


                // If the current round's mission parameter at index 1 equals this object's monster
                // ID, the controller also gets MissionSObjDead.
                if (_pMainController != null && CommonData.Instance.RoundTable.Data.ContainsKey(_pMainController.Round)) 
                {
                    Game.RoundInfo round_info = CommonData.Instance.RoundTable.Data[_pMainController.Round];
                    if (round_info != null) 
                    {
                        if (round_info.m_MissionParams[1] == _pCharAttr._iMonserID) 
                        {
                            _pMainController.SendMessage("MissionSObjDead", _pCharAttr._iMonserID, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
            else if (_pCharAttr.IsPC)
            {
                _pMainController.SendMessage("PlayerDead", SendMessageOptions.DontRequireReceiver);
            }
            else if (_pCharAttr.IsFriend)
            {
                _pMainController.SendMessage("ActorDead", this.gameObject, SendMessageOptions.DontRequireReceiver);
            }

            // Drops are requested for any dying non-summon that has a fixed drop index or random
            // drop entries, whatever its role.
            if (_pCharAttr._DropCardIndex > -1 || _pCharAttr._liRandomDropIndex.Count > 0)
            {
                _pMainController.SendMessage("DropCard", this.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Turns lost HP into SP for non-support PCs, and for enemies and friends in PvP. This runs
        // even when hp is 0, adding nothing but still refreshing the HUD.
        if ((_pCharAttr.IsPC && !_pCharAttr._bSupport) || (Pvp.active && (_pCharAttr.IsEnemy || _pCharAttr.IsFriend)))
        {
            // Example: losing 100 HP of MaxHP 1000 gives 100 * 1000 / 1000 * 1.25 = 125 points
            // before the PvP and character rates; the 1000f keeps the division in floating point.
            float _fSpPoint = hp * 1000f / _pCharAttr.MaxHP * 1.25f;
            int _iAddCurePoint = Mathf.RoundToInt(_fSpPoint * Pvp.spDamageRate * _pCharAttr._fDamageSPRate);

            _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP + _iAddCurePoint, 0, _pCharAttr.MaxSP);
            _pMainController.UpdateHUDPlayerState(true);
        }
    }

    /// <summary>
    /// Applies SP loss with the same gates as OnApplyDamage, except that it also stops when SP is
    /// already 0, and a dead main PC blocks it even in cross PvP.
    /// </summary>
    void OnApplySPDamage(int spDamage) {
        if (_pMainController.bFightingFinish)
        {
            return;
        }

        if (_pMainController.BossCamMove)
        {
            return;
        }

        if (_pCharAttr == null || _pCharAttr.SP == 0)
        {
            return;
        }

        if (TELRIRELMainController.multiplayer && _pCharAttr.isRemote) 
        {
            return;
        }

        if (_pCharAttr.IsSceneObj && Network.isClient) 
        {
            return;
        }

        if (_pCharAttr.IsPC && _pMainController.MissionClear)
        {
            return;
        }

        if (_pCharAttr.IsFriend && _pMainController.MissionClear)
        {
            return;
        }

        if (_pMainController != null)
        {
            if (!_pMainController.IsMainPCAlive || _pMainController.MissionFailed) 
            {
                return ;
            }
        }

        if (_pCharAttr.IsPC && _pMainController != null && _pMainController.MainPC != this.gameObject && !TELRIRELMainController.multiplayer)
        {
            return;
        }

        if (this.gameObject == _pMainController.MainPC && _pMainController.invincible)
        {
            return;
        }

        // Only the characters that gain SP from damage lose it here; SP stays within 0 to MaxSP.
        if ((_pCharAttr.IsPC && !_pCharAttr._bSupport) || (Pvp.active && (_pCharAttr.IsEnemy || _pCharAttr.IsFriend)))
        {
            _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP - spDamage, 0, _pCharAttr.MaxSP);
            _pMainController.UpdateHUDPlayerState(true);
        }
    }

    /// <summary>
    /// Heals a living character; one at HP 0 must be revived first. PCs cannot be healed after
    /// mission failure.
    /// </summary>
    void OnApplyCure(int cure_point) {
        if (_pCharAttr == null || _pCharAttr.HP == 0)
        {
            return ;
        }

        if (_pCharAttr != null && _pCharAttr.IsPC && _pMainController != null && _pMainController.MissionFailed) 
        {
            return;
        }

        int _iHp;
        _iHp = _pCharAttr.HP;
        _pCharAttr.HP = Mathf.Clamp(_pCharAttr.HP + cure_point, 0, _pCharAttr.MaxHP);
        if (_pInfluence)
        {
            // Influence gets the HP actually gained: HP 900 of 1000 cured by 300 ends at 1000 and
            // reports 100.
            _pInfluence.OnCure(_pCharAttr.HP - _iHp);
        }

        if (_HUDHPBar) {
            _HUDHPBar.UpdateValue(_pCharAttr.HP, _pCharAttr.MaxHP);
            _HUDHPBar.ShowBar(true, false);
        }
        _pMainController.UpdateHUDPlayerState(true);
    }

    /// <summary>
    /// Adds SP to a living character; the gate tests HP, not SP, and the result is clamped to 0 to
    /// MaxSP.
    /// </summary>
    void OnApplyAddSP(int cure_point) {
        if (_pCharAttr == null || _pCharAttr.HP == 0)
        {
            return ;
        }

        if (_pCharAttr != null && _pCharAttr.IsPC && _pMainController != null && _pMainController.MissionFailed)
        {
            return;
        }

        int _iSP;
        _iSP = _pCharAttr.SP;

        _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP + cure_point, 0, _pCharAttr.MaxSP);
        if (_pMainController && _pCharAttr.IsPC)
        {
            _pMainController.UpdateGameButtonState();
        }
        _pMainController.UpdateHUDPlayerState(true);

    }

    void OnAddSP(SpHit sphit) 
    {
        AddSP_PC(sphit, false);
    }

    void OnAddSP_Skill(SpHit sphit) 
    {
        AddSP_PC(sphit, true);
    }

    /// <summary>
    /// Shared by OnAddSP (skill false) and OnAddSP_Skill (skill true). Only non-support PCs, or
    /// friends during PvP, gain SP, and only while alive, while the main PC lives and before the
    /// mission fails.
    /// </summary>
    void AddSP_PC(SpHit sphit, bool skill)
    {
        int _iDamage = sphit.hit;

        if (_pCharAttr == null || _pCharAttr.HP == 0) 
        {
            return ;
        }

        if ((!_pCharAttr.IsPC && (!_pCharAttr.IsFriend || !Pvp.active)) || _pCharAttr._bSupport) 
        {
            return ;
        }

        if (_pMainController != null)
        {
            if (!_pMainController.IsMainPCAlive || _pMainController.MissionFailed) 
            {
                return ;
            }
        }

        AddSPFormula(sphit.hit, sphit.rate, skill);
        _pMainController.UpdateGameButtonState();
        _pMainController.UpdateHUDPlayerState(true);
    }

    void OnAddNPCSP(SpHit sphit) 
    {
        AddNPCSP(sphit, false);    
    }

    void OnAddNPCSP_Skill(SpHit sphit) 
    {
        AddNPCSP(sphit, true);
    }

    /// <summary>
    /// NPC variant: any living character gains SP, but only during PvP, and without the
    /// button-state refresh.
    /// </summary>
    void AddNPCSP(SpHit sphit, bool skill) 
    {
        int _iDamage = sphit.hit;

        if (_pCharAttr == null || _pCharAttr.HP == 0 || !Pvp.active) 
        {
            return ;
        }

        if (_pMainController != null)
        {
            if (!_pMainController.IsMainPCAlive || _pMainController.MissionFailed)
            {
                return ;
            }
        }

        AddSPFormula(sphit.hit, sphit.rate, skill);
        _pMainController.UpdateHUDPlayerState(true);
    }

    /// <summary>
    /// Non-skill hits scale hit by Pvp.spAdditionRate and ignore rate; skill hits use hit as is and
    /// apply rate. Example for a skill with hit 2, TotalSP 300, rate 1 and _fAtkSPRate 1: 16 + 1.4
    /// + 1.2 = 18.6, rounded to 19, then capped by AttackEnergyAdd(skill) and added within 0 to
    /// MaxSP.
    /// </summary>
    void AddSPFormula(int hit, float rate, bool skill) 
    {
        float hitRate = skill ? 1f : Pvp.spAdditionRate;

        float basePoint = (hit * hitRate * 8f) + ((_pCharAttr.TotalSP / (float)300) * 1.4f) + (((_pCharAttr.TotalSP + 100) / (float)400) * 1.2f);
        rate = skill ? rate : 1f;

        int _iAddCurePoint =  Mathf.RoundToInt(basePoint * rate * _pCharAttr._fAtkSPRate);
        _iAddCurePoint = Mathf.Clamp(_iAddCurePoint, 0, GameSettings.Instance.AttackEnergyAdd(skill));

        _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP + _iAddCurePoint, 0, _pCharAttr.MaxSP);
    }

    /// <summary>
    /// Effect 1 heals a fraction of MaxHP through OnApplyCure, so its death and mission-failure
    /// checks apply: MaxHP 2000 with number 0.25 heals 500. Effect 2 adds number times 1000 SP
    /// directly, with no alive check: 0.3 gives 300. Other effects only refresh the HUD.
    /// </summary>
    void OnEatFood(Game.BattleItem battleItem) {
        int _iEffect = battleItem.m_iEffect;
        float _fNumber = battleItem.m_fNumber;

        if (_iEffect == 1)
        {
            int _iAddCurePoint = (int)(_pCharAttr.MaxHP * _fNumber);
            OnApplyCure(_iAddCurePoint);
        } else if (_iEffect == 2)
        {
            int _iAddCurePoint = Mathf.RoundToInt(_fNumber * 1000);
            _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP + _iAddCurePoint, 0, _pCharAttr.MaxSP);

            if (_pMainController)
            {
                _pMainController.UpdateGameButtonState();
            }
        }
        _pMainController.UpdateHUDPlayerState(true);
    }

    /// <summary>
    /// Shows the combo count only for a PC whose CharAnimation exists and reports IsInOutStage as
    /// false.
    /// </summary>
    void OnCombo(int combo) {
        CharAnimation _charAnimation = GetComponent<CharAnimation>();

        if (_pCharAttr.IsPC && _pMainController && _charAnimation != null && !_charAnimation.IsInOutStage())
        {
            _pMainController.ShowCombo(combo);
        }
    }

    /// <summary>
    /// Shows the defence state at the same anchor as the damage boards.
    /// </summary>
    void OnDefenceEffect(CHurtInfo.DefenceState defence_state) {
        DamageBoardManager.Instance.CreateDefenceBoard(defence_state, _pAPControl);
    }

    /// <summary>
    /// Kills a living character outright. Unlike the death path in OnApplyDamage, OnDead carries no
    /// damage info, OnDeadCallBack is not invoked, the bar is not hidden, no drop is requested, the
    /// controller is found again by tag, and only PCs and enemies are reported.
    /// </summary>
    void OnKillOneself() {
        if (_pCharAttr == null || _pCharAttr.HP == 0)
        {
            return ;
        }

        _pCharAttr.HP = 0;
        SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
        if (_pCharAttr.IsSummon)
        {
            return ;
        }

        if (_pCharAttr.IsPC)
        {
            GameObject _pMainTag = GameObject.FindGameObjectWithTag("main_control");
            if (_pMainTag)
            {
                _pMainTag.SendMessage("PlayerDead", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (_pCharAttr.IsEnemy)
        {
            GameObject _pMainTag = GameObject.FindGameObjectWithTag("main_control");
            
            if (_pMainTag)
            {
                _pMainTag.SendMessage("EnemyDead", _pCharAttr._iMonserID, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Spends SP after a skill. Non-PCs in the listed PvP modes go to DidUseNPCSkill; other
    /// non-PCs, dead PCs and supports spend nothing.
    /// </summary>
    void DidUseSkill(int skill) {
        if (!_pCharAttr.IsPC) {
            if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsExpedition || Pvp.IsRealTime) {
                DidUseNPCSkill(skill);
                return;
            }
        }

        if (_pCharAttr.HP == 0 || !_pCharAttr.IsPC || _pCharAttr._bSupport)
            return ;

        // Skill 0 is free when _bSkillSP is set and skill 1 when _bFeverSkillSP is set; Influence
        // still hears about the free use.
        if ((_pCharAttr._bSkillSP && skill == 0) || (_pCharAttr._bFeverSkillSP && skill == 1)) 
        {
            if (_pInfluence)
            {
                _pInfluence.UsingSkill1();
            }
            return;
        } 
        if (_pMainController.IsInfiniteSpRound) 
        {
            return;
        }

        // Chance to keep SP: Random.Range(0, 100) returns 0 to 99, so a _fSaveSPRate of 0.2 saves
        // on 20 of the 100 values.
        if (Random.Range(0, 100) < _pCharAttr._fSaveSPRate * 100) 
        {
            return;
        }

        if (skill == 0 && _pInfluence)
        {
            _pInfluence.UsingSkill0();
        }

        // The cost is 1000 times _fUseSPRate, rounded: 0.8 costs 800, and SP never goes below 0.
        _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP - Mathf.RoundToInt(1000 * _pCharAttr._fUseSPRate), 0, _pCharAttr.MaxSP);

        // The skill demo refills SP after the charge.
        if (CharacterSkillDemo.instance.isActive && _pCharAttr.IsPC)
        {
            _pCharAttr.SP = _pCharAttr.MaxSP;
        }

        _pMainController.UpdateGameButtonState();
        _pMainController.UpdateHUDPlayerState(true);
    }

    /// <summary>
    /// Same costing as DidUseSkill, without the infinite-SP round check, the Influence calls or the
    /// demo refill.
    /// </summary>
    void DidUseNPCSkill(int skill) {
        if (_pCharAttr == null || _pCharAttr.HP == 0 || _pCharAttr._bSupport)
            return ;

        if ((_pCharAttr._bSkillSP && skill == 0) || (_pCharAttr._bFeverSkillSP && skill == 1)) {
            return;
        } 
        if (Random.Range(0, 100) < _pCharAttr._fSaveSPRate * 100) {
            return;
        }

        _pCharAttr.SP = Mathf.Clamp(_pCharAttr.SP - Mathf.RoundToInt(1000 * _pCharAttr._fUseSPRate), 0, _pCharAttr.MaxSP);
        _pMainController.UpdateGameButtonState();
        _pMainController.UpdateHUDPlayerState(true);
    }

    /// <summary>
    /// A dodge costs nothing here; for a living non-support PC outside the tutorial it only
    /// refreshes the buttons and HUD.
    /// </summary>
    void DidDodge() {
        if (_pCharAttr == null || _pCharAttr.HP == 0 || !_pCharAttr.IsPC || _pCharAttr._bSupport)
        {
            return ;
        }

        if (_pMainController.IsTutorialMode)
        {
            return;
        }
        _pMainController.UpdateGameButtonState();
        _pMainController.UpdateHUDPlayerState(true);
    }

    /// <summary>
    /// Restores HP, SP and DS to their maxima, resets shield resistance from settings and clears
    /// the broken-shield flag, for non-support PCs and for friends; other characters only get the
    /// HUD refresh.
    /// </summary>
    void DidRevive() {
        if (_pCharAttr == null)
        {
            return ;
        }

        if (_pCharAttr.IsPC && !_pCharAttr._bSupport)
        {
            if (BeCoverManager.Instance)
            {
                BeCoverManager.Instance.register(gameObject.GetComponent<BeCoverDisplay>());                    
            }

            _pCharAttr.HP = _pCharAttr.MaxHP;
            _pCharAttr.SP = _pCharAttr.MaxSP;
            _pCharAttr.DS = _pCharAttr.MaxDS;
            _pCharAttr._iShieldResistance = GameSettings.Instance.DefenseShield("Resistance");
            _pCharAttr._bIsBreakDS = false;
            // A zero cure passes the alive check now that HP is full, and reuses OnApplyCure to
            // notify Influence with 0 and refresh the bar and HUD.
            OnApplyCure(0);
            if (_pInfluence)
            {
                _pInfluence.OnRevive();
            }

            if (_HUDHPBar) {
                _HUDHPBar.ShowBar(true, true);
            }
            _pMainController.UpdateGameButtonState();
        }
        else if (_pCharAttr.IsFriend)
        {
            // A friend is registered with BeCoverManager again only if it was dead; a PC is
            // registered on every revive.
            if (_pCharAttr.HP == 0 && BeCoverManager.Instance)
            {
                BeCoverManager.Instance.register(gameObject.GetComponent<BeCoverDisplay>());
            }

            _pCharAttr.HP = _pCharAttr.MaxHP;
            _pCharAttr.SP = _pCharAttr.MaxSP;
            _pCharAttr.DS = _pCharAttr.MaxDS;
            _pCharAttr._iShieldResistance = GameSettings.Instance.DefenseShield("Resistance");
            _pCharAttr._bIsBreakDS = false;

            CDamageInfo damageInfo = new CDamageInfo();
            damageInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
            damageInfo.m_iValue = 0;
            // A zero-value hit runs through OnApplyDamage to refresh the bar; its gates still
            // apply, so it may return before reaching the HUD.
            OnApplyDamage(damageInfo);

            _HUDHPBar.ShowBar(true, true);
        }

        _pMainController.UpdateHUDPlayerState(true);
    }
}

/*
 * Keeps one list of timed buffs per buff type on a character and turns them, every frame, into the
 * multipliers, flags and speeds held by CharacterAttribute and the animation and movement
 * controllers. Buffs arrive through animation events (OnEventSkillBuff), which route a skill list
 * to this character or to every active party member's controller; OnSkillBuff maps skill ids to a
 * type and CreateBuff adds a Buff at most once per owner. Each Update ticks and prunes the buffs,
 * recomputes attributes from what remains, and sets isBuff_King. A separate queue shows skill
 * boards at most once every half second. Death clears every buff.
 */
using UnityEngine;
using System.Collections.Generic;

//角色buff控制器

public class BuffController : MonoBehaviour {
    /// <summary>
    /// Every value here gets its own list in liBuff during Awake; a new value also needs a case in
    /// OnSkillBuff, UpdateAttr and UpdateKing.
    /// </summary>
    public enum eBUFF{ ATTACK, DAMAGE, ATK_SPEED, RESIST, CAMP, MOVE_SPEED, DODGE, REFLECT, CURE, ATK_SHIELD, DEF_SHIELD, CURE_HP, DEF_DAZE, LOCK_SKILL, HIT_RATE, HIT_DAMAGE, POISON,
        RESIST_ICE, RESIST_HIT_RATE, RESIST_DAMAGE, RESIST_WEAK, RESIST_CATCH}
    /// <summary>
    /// Scene-wide controller, found once in Awake; it supplies the party characters, the asset
    /// store and the HUD.
    /// </summary>
    private TELRIRELMainController _pMainController;
    private CharacterAttribute charAttr;
    private CharAnimation charAnim;
    private CharController charController;
    private NPCController npcController;

    /// <summary>
    /// Seconds left before the next queued skill board may be shown; Update counts it down only
    /// while it is above zero.
    /// </summary>
    private float _fBuffBoardTimer = 0.0f;
    /// <summary>
    /// Base maximum move speed, captured once in Awake. UpdateAttr overwrites the controller's max
    /// speed each frame, so reading it back every frame would compound the buff, for example 4 ×
    /// 1.5 × 1.5.
    /// </summary>
    private float _fMaxSpeed = 1.0f;

    /// <summary>
    /// Camp the character had in Awake, restored by UpdateAttr whenever no CAMP buff is active.
    /// </summary>
    private int _iCamp;

    public bool IsOnBuff
    {
        get {
            // Returns true as soon as any type's list holds a buff. The lists only exist after
            // Awake, so calling this earlier throws.
            foreach (eBUFF buffType in System.Enum.GetValues(typeof(eBUFF))) {
                if (liBuff[buffType].Count > 0) { return true; }
            }
            return false;
        }
    }

    public bool IsOnDodgeBuff
    {
        get {
            return liBuff[eBUFF.DODGE].Count > 0;
        }
    }

    /// <summary>
    /// Filled with one empty list per eBUFF in Awake, so indexing by any enum value is valid from
    /// then on; lists are appended to by CreateBuff and CreateListBuff and shrunk by UpdateChannel
    /// and DestroyBuff.
    /// </summary>
    public Dictionary<eBUFF, List<Buff>> liBuff = new Dictionary<eBUFF, List<Buff>>();       // 技能buffer信息
    /// <summary>
    /// FIFO queue of skills waiting for a buff board; CreateBuff appends, Update shows and removes
    /// the head.
    /// </summary>
    public List<Game.SkillLvInfo.Function> _liSkillInfo = new List<Game.SkillLvInfo.Function>();           // buffer了的技能list信息

    /// <summary>
    /// Rewritten every frame from UpdateKing; true while any buff meets its type's threshold there.
    /// </summary>
    public bool isBuff_King = false;
    public float King_DamageUp = 1f;

    private void Awake()
    {
        // Lists are created only for missing keys, so a second Awake-style pass would keep
        // existing buffs.
        foreach (eBUFF type in System.Enum.GetValues(typeof(eBUFF)))
        {
            if (!liBuff.ContainsKey(type))
            {
                List<Buff> value = new List<Buff>();
                liBuff.Add(type, value);
            }
        }

        _pMainController = FindObjectOfType(typeof(TELRIRELMainController)) as TELRIRELMainController;
        charAttr = GetComponent<CharacterAttribute>();
        charAnim = GetComponent<CharAnimation>();
        charController = GetComponent<CharController>();
        npcController = GetComponent<NPCController>();

        // Requires a CharacterAttribute on the same object; without one this line throws and the
        // controller stays half initialised.
        _iCamp = charAttr.Camp;

        // A CharController takes precedence over an NPCController; with neither, the base speed
        // stays at 1.
        if (charController)
            _fMaxSpeed = charController.GetMaxSpeed();
        else if (npcController)
            _fMaxSpeed = npcController.GetMaxSpeed();

    }

    void Update()
    {
        // buff 顺序为加载顺序

        // 一帧更新
        if (_fBuffBoardTimer <= 0.0f)
        {
            // Shows one board, then blocks for 0.5 s. Three queued skills are shown about 0, 0.5
            // and 1.0 s apart. While the queue is empty the timer stays at or below zero, so the
            // next board appears immediately.
            if (_liSkillInfo.Count > 0)
            {
                CreateBuffBoard(_liSkillInfo[0]);
                _liSkillInfo.RemoveAt(0);
                _fBuffBoardTimer = 0.5f;
            }
        }
        else
        {
            _fBuffBoardTimer -= Time.deltaTime;
        }

        // The order matters: expired buffs are removed first, so UpdateAttr and UpdateKing already
        // ignore a buff that ended this frame.
        UpdateBuff();
        UpdateAttr();
        isBuff_King = UpdateKing();
    }

    // 技能Buff
    void UpdateBuff()
    {
        foreach (eBUFF type in System.Enum.GetValues(typeof(eBUFF)))
        {
            UpdateChannel(liBuff[type]);
        }
    }

    void UpdateChannel(List<Buff> buff)
    {
        if (buff == null || buff.Count == 0) { return; }

        for (int i = 0; i < buff.Count; i++)
        {
            // Each buff advances by the frame time and reports isOver itself; this loop only
            // removes finished ones.
            buff[i].Update(Time.deltaTime);
            if (buff[i].isOver)
            {
                buff.RemoveAt(i);
                // Steps back after RemoveAt so the element that slid into slot i is not skipped.
                i--;
            }
        }
    }

    bool UpdateKing()
    {
        // Scans types in enum order and returns on the first one that qualifies. Multiplier-style
        // types such as ATTACK, MOVE_SPEED and REFLECT need a Value above 1, DAMAGE and ATK_SPEED
        // need a Value below 1, and RESIST, CAMP and DEF_DAZE need a Value above 0. LOCK_SKILL and
        // HIT_DAMAGE need a Value below 0. DODGE, POISON and the RESIST_* types count on mere
        // presence. Example: a lone DAMAGE buff of 0.8 returns true, and one of 1.2 does not.
        foreach (eBUFF type in System.Enum.GetValues(typeof(eBUFF)))
        {
            switch (type)
            {
                case eBUFF.ATTACK:
                    for (int i = 0; i < liBuff[eBUFF.ATTACK].Count; i++)
                    {
                        if (liBuff[eBUFF.ATTACK][i].Value > 1f)
                        {
                            // Also writes the field directly, although Update assigns the returned
                            // value to it anyway.
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.DAMAGE:
                    for (int i = 0; i < liBuff[eBUFF.DAMAGE].Count; i++)
                    {
                        if (liBuff[eBUFF.DAMAGE][i].Value < 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break; 
                case eBUFF.ATK_SPEED:
                     for (int i = 0; i < liBuff[eBUFF.ATK_SPEED].Count; i++)
                    {
                        if (liBuff[eBUFF.ATK_SPEED][i].Value < 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.RESIST:
                    for (int i = 0; i < liBuff[eBUFF.RESIST].Count; i++)
                    {
                        if (liBuff[eBUFF.RESIST][i].Value > 0f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.CAMP:
                    for (int i = 0; i < liBuff[eBUFF.CAMP].Count; i++)
                    {
                        if (liBuff[eBUFF.CAMP][i].Value > 0f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.MOVE_SPEED:
                    for (int i = 0; i < liBuff[eBUFF.MOVE_SPEED].Count; i++)
                    {
                        if (liBuff[eBUFF.MOVE_SPEED][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
               case eBUFF.DODGE:
                    if (liBuff[eBUFF.DODGE].Count>0)
                            {
                            isBuff_King = true;
                            return true;
                            }
                    break;
                case eBUFF.REFLECT:
                    for (int i = 0; i < liBuff[eBUFF.REFLECT].Count; i++)
                    {
                        if (liBuff[eBUFF.REFLECT][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.CURE:
                    for (int i = 0; i < liBuff[eBUFF.CURE].Count; i++)
                    {
                        if (liBuff[eBUFF.CURE][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.ATK_SHIELD:
                    for (int i = 0; i < liBuff[eBUFF.ATK_SHIELD].Count; i++)
                    {
                        if (liBuff[eBUFF.ATK_SHIELD][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.DEF_SHIELD:
                    for (int i = 0; i < liBuff[eBUFF.DEF_SHIELD].Count; i++)
                    {
                        if (liBuff[eBUFF.DEF_SHIELD][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                    case eBUFF.CURE_HP:
                    for (int i = 0; i < liBuff[eBUFF.CURE_HP].Count; i++)
                    {
                        if (liBuff[eBUFF.CURE_HP][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.DEF_DAZE:
                    for (int i = 0; i < liBuff[eBUFF.DEF_DAZE].Count; i++)
                    {
                        if (liBuff[eBUFF.DEF_DAZE][i].Value > 0f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.LOCK_SKILL:
                    for (int i = 0; i < liBuff[eBUFF.LOCK_SKILL].Count; i++)
                    {
                        if (liBuff[eBUFF.LOCK_SKILL][i].Value < 0f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.HIT_RATE:
                    for (int i = 0; i < liBuff[eBUFF.HIT_RATE].Count; i++)
                    {
                        if (liBuff[eBUFF.HIT_RATE][i].Value > 1f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.HIT_DAMAGE:
                    for (int i = 0; i < liBuff[eBUFF.HIT_DAMAGE].Count; i++)
                    {
                        if (liBuff[eBUFF.HIT_DAMAGE][i].Value < 0f)
                        {
                            isBuff_King = true;
                            return true;
                        }
                    }
                    break;
                case eBUFF.POISON:
                    if (liBuff[eBUFF.POISON].Count>0 )
                    {
                            isBuff_King = true;
                            return true;
                    }
                    break;
                case eBUFF.RESIST_ICE:
                    if (liBuff[eBUFF.RESIST_ICE].Count>0 )
                    {
                            isBuff_King = true;
                            return true;
                    }
                    break;
                case eBUFF.RESIST_HIT_RATE:
                    if (liBuff[eBUFF.RESIST_HIT_RATE].Count>0 )
                    {
                            isBuff_King = true;
                            return true;
                    }
                    break;
                case eBUFF.RESIST_DAMAGE:
                    if (liBuff[eBUFF.RESIST_DAMAGE].Count>0 )
                    {
                            isBuff_King = true;
                            return true;
                    }
                    break;
                case eBUFF.RESIST_WEAK:
                    if (liBuff[eBUFF.RESIST_WEAK].Count>0 )
                    {
                            isBuff_King = true;
                            return true;
                    }
                    break;
                case eBUFF.RESIST_CATCH:
                    if (liBuff[eBUFF.RESIST_CATCH].Count>0 )
                    {
                            isBuff_King = true;
                            return true;
                    }
                    break;
                default:
                    return false;
            }
        }

        return false;
    }

    /// <summary>
    /// 状态同步，每帧更新为有效buff
    /// </summary>
    void UpdateAttr()
    {
        // AddAttr yields the plain sum of Values, or the default when empty, not 1 plus the
        // bonuses. ATTACK buffs of 1.2 and 1.1 give 2.3, a single 1.2 gives 1.2, and none gives 1.
        charAttr._fAtkBuff = AddAttr(liBuff[eBUFF.ATTACK], 1f);
        // MulAttr multiplies Values, so DAMAGE buffs of 0.8 and 0.5 give 0.4.
        charAttr._fDamageBuff = MulAttr(liBuff[eBUFF.DAMAGE], 1f);
        charAttr._fAtkSpeedBuff = AddAttr(liBuff[eBUFF.ATK_SPEED], 1f);
        // Each resist slot is all or nothing: 1000 while at least one buff of that type exists,
        // else 0. OnSkillBuff reads slots 2 and 3 to block HIT_RATE and HIT_DAMAGE buffs.
        charAttr._iResistBuff[0] = boolAttr(liBuff[eBUFF.RESIST],0) ? 1000 : 0;
        charAttr._iResistBuff[1] = boolAttr(liBuff[eBUFF.RESIST_ICE],0) ? 1000 : 0;
        charAttr._iResistBuff[2] = boolAttr(liBuff[eBUFF.RESIST_HIT_RATE],0) ? 1000 : 0;
        charAttr._iResistBuff[3] = boolAttr(liBuff[eBUFF.RESIST_DAMAGE],0) ? 1000 : 0;
        charAttr._iResistBuff[4] = boolAttr(liBuff[eBUFF.RESIST_WEAK],0) ? 1000 : 0;
        charAttr._iResistBuff[5] = boolAttr(liBuff[eBUFF.RESIST_CATCH],0) ? 1000 : 0;
        charAttr._fReflectBuff = MulAttr(liBuff[eBUFF.REFLECT], 1f);
        charAttr._fCureBuff = MulAttr(liBuff[eBUFF.CURE], 1f);
        charAttr._fAtkShieldBuff = MulAttr(liBuff[eBUFF.ATK_SHIELD], 1f);
        charAttr._fDefShieldBuff = MulAttr(liBuff[eBUFF.DEF_SHIELD], 1f);
        charAttr._fCureHpBuff = MulAttr(liBuff[eBUFF.CURE_HP], 1f);
        charAttr._fDefDazeRate = AddAttr(liBuff[eBUFF.DEF_DAZE], 0f);
        // Encoded by ByteAttr as -1, 0, 1, 2 or 3; OnSkillBuff reads the previous frame's value
        // before adding a skill-314 lock.
        charAttr._iLockSkill = ByteAttr(liBuff[eBUFF.LOCK_SKILL], 0);
        charAttr._fHitRate = MulAttr(liBuff[eBUFF.HIT_RATE], 1f);
        charAttr._fHitDamage = AddAttr(liBuff[eBUFF.HIT_DAMAGE], 0f);
        // Only the first POISON buff counts; a Value of 1.5 becomes an id of 1500, and no poison
        // gives 0.
        charAttr._iPoisonID = (int)(NumAttr(liBuff[eBUFF.POISON], 0) * 1000f);
        // Any CAMP buff forces camp 5; once the last one expires, the camp saved in Awake returns.
        charAttr._iCamp = boolAttr(liBuff[eBUFF.CAMP],0) ? 5 : _iCamp;

        // The summed move-speed factor scales the base speed from Awake. One buff of 1.5 with a
        // base of 4 sets 6 on the animation and on whichever movement controllers exist; with no
        // buff the factor is 1 and the base returns.
        float moveSpeedBuff = AddAttr(liBuff[eBUFF.MOVE_SPEED], 1f);
        // Attack speed is the attribute's own rate times the ATK_SPEED sum, so an empty list
        // leaves it at its own rate.
        charAnim.SetAtkSpeed(charAttr._fAtkSpeed * charAttr._fAtkSpeedBuff);
        charAnim.SetMoveSpeedBuff(moveSpeedBuff * _fMaxSpeed);
        if (charController)
            charController.SetMaxSpeed(moveSpeedBuff * _fMaxSpeed);
        if (npcController)
            npcController.SetMaxSpeed(moveSpeedBuff * _fMaxSpeed);
    }

    #region 属性类Buff
    /// <summary>
    /// Sum of Values; returns defaul, not 0, for a null or empty list.
    /// </summary>
    float AddAttr(List<Buff> buff, float defaul = 1f)
    {
        if (buff == null || buff.Count == 0) { return defaul; }
        float res = 0f;
        for (int i = 0; i < buff.Count; i++)
        {
            res += buff[i].Value;
        }
        return res;
    }

    /// <summary>
    /// Product of Values starting from 1; returns defaul for a null or empty list.
    /// </summary>
    float MulAttr(List<Buff> buff, float defaul = 1f)
    {
        if (buff == null || buff.Count == 0) { return defaul; }
        float res = 1f;
        for (int i = 0; i < buff.Count; i++)
        {
            res *= buff[i].Value;
        }
        return res;
    }

    /// <summary>
    /// True when the list has any buff; the defaul parameter is not read.
    /// </summary>
    bool boolAttr(List<Buff> buff, int defaul = 0)
    {
        if (buff == null || buff.Count == 0) { return false; }
        return true;
    }

    /// <summary>
    /// Packs the Values into a small code. Empty gives 0. Any Value at or below 0 returns -1 at
    /// once. Otherwise bit 0 is set when any Value's integer part is odd, and bit 1 when any Value
    /// is at least 2. Values {1, 2} give 3, {2.5} gives 2, and {1.5} gives 1.
    /// </summary>
    int ByteAttr(List<Buff> buff, int defaul = 0)
    {
        bool oddFlag = false;
        bool fullFlag = false;
        if (buff == null || buff.Count == 0) { return 0; }
        for (int i= 0; i < buff.Count; i++)
        {
            if (buff[i].Value <= 0f) { return -1; }
            oddFlag |= ((int)(buff[i].Value) % 2 == 1);
            fullFlag |= (buff[i].Value >= 2f);
        }
        return 2 * (fullFlag ? 1 : 0) + (oddFlag ? 1 : 0);
    }

    /// <summary>
    /// Returns the first buff's Value, or 0 when empty; later buffs of the type are ignored.
    /// </summary>
    float NumAttr(List<Buff> buff, int defaul = 0)
    {
        if (buff == null || buff.Count == 0) { return 0f; }
        return buff[0].Value;
    }
    #endregion

    void CreateBuffBoard(Game.SkillLvInfo.Function skill)
    {
        // Without the asset store loaded no board is shown, but the caller still dequeues the
        // skill, so that board is dropped.
        if (_pMainController.AssetModelObj == null) { return; }

        GameObject bufferBoardOri = _pMainController.AssetModelObj.GetAsset("buff_board") as GameObject;
        if (bufferBoardOri != null)
        {
            GameObject bufferBoard = Instantiate(bufferBoardOri) as GameObject;
            // Reuses a BuffBoardController on the prefab instance if there is one, otherwise adds
            // one.
            BuffBoardController bufferBoardController = (bufferBoard.GetComponent<BuffBoardController>()) ? bufferBoard.GetComponent<BuffBoardController>() : bufferBoard.AddComponent<BuffBoardController>();

            // The text comes from translating the skill's parameter[2], the same field CreateBuff
            // checks before queuing the skill.
            string boardStr = CommonData.Instance.TranslatedString(skill.parameter[2]);
            bufferBoardController.CreateBuffBoard(boardStr, skill.id, gameObject);
        }
    }

    /// <summary>
    /// Animation-event entry point. The event's string is deserialized into frame data whose IP1
    /// picks the target. 0 buffs only this character, unshared. Non-zero on a remote multiplayer
    /// character buffs it shared. 1 on a PC or friend buffs every active party member, this object
    /// included if it is one. Any other case falls back to this character, unshared.
    /// </summary>
    void OnEventSkillBuff(AnimationEvent evt)
    {
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);

        // The skill list depends on the skill slot the animation is currently playing; any slot
        // other than Skill0 or Skill1 adds no buff.
        List<Game.SkillLvInfo.Function> skills = (charAnim.UsingSkillType() == Game.SkillType.Skill0) ? charAttr._pSkills : (charAnim.UsingSkillType() == Game.SkillType.Skill1) ? charAttr._pSkills1 : null;
        if (skills == null) { return; }
        if (data.IP1 == 0)
        {
            OnSkillBuff(skills, gameObject, false);
        } else
        {
            if (TELRIRELMainController.multiplayer && charAttr.isRemote)
            {
                OnSkillBuff(skills, gameObject, true);
            } else
            {
                if (charAttr.IsPC || charAttr.IsFriend)
                {
                    if (data.IP1 == 1)
                    {
                        if (_pMainController.MainPC != null && _pMainController.MainPC.activeSelf)
                        {
                            BuffController controller = _pMainController.MainPC.GetComponent<BuffController>();
                            // A party member without a BuffController gets one added here before
                            // the buff is applied.
                            controller = (controller == null) ? _pMainController.MainPC.AddComponent<BuffController>() : controller;
                            // The caster's object is passed as owner, so each party member's
                            // CreateBuff deduplicates per caster.
                            controller.OnSkillBuff(skills, gameObject, true);
                        }
                        if (_pMainController.SndPC != null && _pMainController.SndPC.activeSelf)
                        {
                            BuffController controller = _pMainController.SndPC.GetComponent<BuffController>();
                            controller = (controller == null) ? _pMainController.SndPC.AddComponent<BuffController>() : controller;
                            controller.OnSkillBuff(skills, gameObject, true);
                        }
                        if (_pMainController.TrdPC != null && _pMainController.TrdPC.activeSelf)
                        {
                            BuffController controller = _pMainController.TrdPC.GetComponent<BuffController>();
                            controller = (controller == null) ? _pMainController.TrdPC.AddComponent<BuffController>() : controller;
                            controller.OnSkillBuff(skills, gameObject, true);
                        }
                    } else
                    {
                        OnSkillBuff(skills, gameObject, false);
                    }
                } else
                {
                    OnSkillBuff(skills, gameObject, false);
                }
            }
        }
    }

    // 一阶段写法 逐个调用Buff 除了特殊效果之外没有通用性
    public void OnSkillBuff(List<Game.SkillLvInfo.Function> skills, GameObject owner, bool shared)
    { 
        // Dead characters (HP 0 or below) take no new buffs.
        if (charAttr.HP <= 0) { return; }

        for (int i = 0; i < skills.Count; i++)
        {
            Game.SkillLvInfo.Function skill = skills[i];
            // Skill ids 2xx and 3xx with the same last two digits map to the same buff type; ids
            // outside 201–222 and 301–322 are ignored.
            if (skill.id == 201 || skill.id == 301)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.ATTACK], shared);
            } else if (skill.id == 202 || skill.id == 302)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.DAMAGE], shared);
            } else if (skill.id == 203 || skill.id == 303)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.ATK_SPEED], shared);
            } else if (skill.id == 204 || skill.id == 304)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.RESIST], shared);
            } else if (skill.id == 205 || skill.id == 305)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.CAMP], shared);
            } else if (skill.id == 206 || skill.id == 306)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.MOVE_SPEED], shared);
            } else if (skill.id == 207 || skill.id == 307)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.DODGE], shared);
            } else if (skill.id == 208 || skill.id == 308)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.REFLECT], shared);
            } else if (skill.id == 209 || skill.id == 309)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.CURE], shared);
            } else if (skill.id == 210 || skill.id == 310)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.ATK_SHIELD], shared);
            } else if (skill.id == 211 || skill.id == 311)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.DEF_SHIELD], shared);
            } else if (skill.id == 212 || skill.id == 312)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.CURE_HP], shared);
            } else if (skill.id == 213 || skill.id == 313)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.DEF_DAZE], shared);
            } else if (skill.id == 214 || skill.id == 314)
            {
                // Skill 214 first removes HUD state for the first existing lock buff that has an
                // effect name, then force-clears all lock buffs, so it always replaces them.
                if (skill.id == 214)
                {
                    for (int j = 0; j < liBuff[eBUFF.LOCK_SKILL].Count; j++)
                    {
                        if (!string.IsNullOrEmpty(liBuff[eBUFF.LOCK_SKILL][j].SFXName))
                        {
                            AddHUDSpecialState(314, liBuff[eBUFF.LOCK_SKILL][j].SFXName, 1f, false);
                            break;
                        }
                    }
                    DestroyBuff(liBuff[eBUFF.LOCK_SKILL], true);
                }
                // Skill 314 is only added while the last computed lock code is not -1, meaning no
                // lock buff with a Value at or below 0 was active last frame.
                if (skill.id == 214 || charAttr._iLockSkill >= 0 )
                    CreateBuff(skill, owner, liBuff[eBUFF.LOCK_SKILL], shared);
            } else if (skill.id == 215 || skill.id == 315)
            {
                // Applied only if no RESIST_HIT_RATE buff is active and the resistance passes a
                // roll. Random.Range(0, 1000) gives 0–999, so a resistance of 300 lets the buff
                // through on 700 of 1000 rolls, 0 always lets it through, and 1000 or more never
                // does. A failed roll only triggers a defence effect.
                if (charAttr._iResistBuff[2] <= 0 && charAttr._iResistanceI[1] <= Random.Range(0, 1000))
                {
                    CreateBuff(skill, owner, liBuff[eBUFF.HIT_RATE], shared);
                } else
                {
                    CHurtInfo hurtInfoInst = new CHurtInfo();
                    hurtInfoInst.defenceState = CHurtInfo.DefenceState.DefBlind;
                    gameObject.SendMessage("OnDefenceEffect", hurtInfoInst.defenceState, SendMessageOptions.DontRequireReceiver);
                }
            } else if (skill.id == 216 || skill.id == 316)
            {
                // Same roll as above, using resist slot 3 and resistance index 2, with a different
                // defence effect on failure.
                if (charAttr._iResistBuff[3] <= 0 && charAttr._iResistanceI[2] <= Random.Range(0, 1000))
                {
                    CreateBuff(skill, owner, liBuff[eBUFF.HIT_DAMAGE], shared);
                } else
                {
                    CHurtInfo hurtInfoInst = new CHurtInfo();
                    hurtInfoInst.defenceState = CHurtInfo.DefenceState.DefAttackSelfDamage;
                    gameObject.SendMessage("OnDefenceEffect", hurtInfoInst.defenceState, SendMessageOptions.DontRequireReceiver);
                }
            } else if (skill.id == 217 || skill.id == 317)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.POISON], shared);
            } else if (skill.id == 218 || skill.id == 318)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.RESIST_ICE], shared);
            } else if (skill.id == 219 || skill.id == 319)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.RESIST_HIT_RATE], shared);
            } else if (skill.id == 220 || skill.id == 320)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.RESIST_DAMAGE], shared);
            } else if (skill.id == 221 || skill.id == 321)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.RESIST_WEAK], shared);
            } else if (skill.id == 222 || skill.id == 322)
            {
                CreateBuff(skill, owner, liBuff[eBUFF.RESIST_CATCH], shared);
            }
        }
    }

    /// <summary>
    /// Adds at most one Buff per owner to the given list. SameOwner also receives the shared flag,
    /// so that test decides what counts as the same owner. Whether or not a buff was added, the
    /// skill may be queued for a board and the HUD is always notified, with parameter[0] as the
    /// duration.
    /// </summary>
    private void CreateBuff(Game.SkillLvInfo.Function skill, GameObject owner, List<Buff> buffs, bool shared)
    {
        if (buffs == null) { return; }
        bool exist = false;
        for (int i = 0; i < buffs.Count; i++)
        {
            exist |= buffs[i].SameOwner(owner, shared);
            if (exist) { break; }
        }
        if (!exist)
        {
            Buff buffInst = new Buff();
            buffInst.Create(skill, _pMainController, gameObject, owner, shared);
            buffs.Add(buffInst);
        }

        if (skill.parameter[2] > 0)
        {
            // Only back-to-back duplicates are suppressed; skill A, then B, then A queues three
            // boards.
            if (_liSkillInfo.Count <= 0 || _liSkillInfo[_liSkillInfo.Count-1].id != skill.id)
            {
                _liSkillInfo.Add(skill);
            }
        }

        AddHUDSpecialState(skill.id, skill.sParameter, skill.parameter[0], true);
    }

    /// <summary>
    /// Picks a HUD slot from which character this is. The main PC is 0, the second and third PCs
    /// are 1 and 2 in expedition mode, the main PvP opponent is 3 while PvP is active, and the
    /// other opponents are 4 and 5 in expedition mode. Any other character in multiplayer falls
    /// back to 3. Anything else leaves the HUD unchanged. The time is passed twice.
    /// </summary>
    void AddHUDSpecialState(int id, string sfx, float time, bool add)
    {
        if (add)
        {
            if (gameObject == _pMainController.MainPC)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 0);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.SndPC)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 1);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.TrdPC)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 2);
            } else if (Pvp.active && gameObject == _pMainController.MainPVPOpponent)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 3);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.SndPVPOpponent)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 4);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.TrdPVPOpponent)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 5);
            } else if (TELRIRELMainController.multiplayer)
            {
                _pMainController.AddHUDSpecialState(id, sfx, time, time, 3);
            }
        } else 
        {
            if (gameObject == _pMainController.MainPC)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 0);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.SndPC)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 1);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.TrdPC)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 2);
            } else if (Pvp.active && gameObject == _pMainController.MainPVPOpponent)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 3);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.SndPVPOpponent)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 4);
            } else if (Pvp.IsExpedition && gameObject == _pMainController.TrdPVPOpponent)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 5);
            } else if (TELRIRELMainController.multiplayer)
            {
                _pMainController.RemoveHUDSpecialState(id, sfx, time, time, 3);
            }
        }
    }

    /// <summary>
    /// Copies every shared buff from another controller into the matching lists here, for each
    /// type. Buffs are appended without checking what this character already has.
    /// </summary>
    public void OnSkillBuff(BuffController buffController)
    {
        foreach (eBUFF type in System.Enum.GetValues(typeof(eBUFF)))
        {
            CreateListBuff(liBuff[type], buffController.liBuff[type]);
        }
    }

    void CreateListBuff(List<Buff> targetBuff, List<Buff> sourceBuff)
    {
        if (targetBuff == null || sourceBuff == null) { return; }
        for (int i = 0; i < sourceBuff.Count; i++)
        {
            if (sourceBuff[i].Shared)
            {
                Buff buffInst = new Buff();
                // Uses the Buff copy overload with this object as the target; unshared source
                // buffs are skipped.
                buffInst.Create(sourceBuff[i], _pMainController, gameObject);
                targetBuff.Add(buffInst);
            }
        }
    }

    // 有关死亡清空 buff
    public void RemoveSkillBuff(bool forceRemove)
    {
        // forceRemove true clears everything; false removes only shared buffs and keeps the
        // character's own.
        foreach (eBUFF type in System.Enum.GetValues(typeof(eBUFF)))
        {
            DestroyBuff(liBuff[type], forceRemove);
        }   
    }

    void DestroyBuff(List<Buff> buffs, bool forceRemove)
    {
        if (buffs == null || buffs.Count == 0) { return; }
        for (int i = 0; i < buffs.Count; i++)
        {
            // Each removed buff gets Destroy() before leaving the list; i-- keeps the next element
            // from being skipped.
            if (!forceRemove && !buffs[i].Shared) { continue; }
            buffs[i].Destroy();
            buffs.RemoveAt(i);
            i--;
        }
    }

    /// <summary>
    /// Damage message receiver. With a REFLECT buff and a known sender, the same damage object is
    /// scaled by the reflect multiplier and sent back. The sender is cleared first, so a receiver
    /// running this handler does not reflect it again. Example: 100 damage with reflect 0.5 returns
    /// 50.
    /// </summary>
    void OnApplyDamage(CDamageInfo damageInfo)
    {
        if (damageInfo.m_pSender != null && liBuff[eBUFF.REFLECT].Count > 0)
        {
            damageInfo.m_iValue = (int)(damageInfo.m_iValue * charAttr._fReflectBuff);
            GameObject sender = damageInfo.m_pSender;
            damageInfo.m_pSender = null;
            // The reflected hit is never level NONE, so the cure step below still runs for it.
            damageInfo.m_DamageLevel = charAttr.IsPC ? CDamageInfo.DamageLevel.NORMAL : CDamageInfo.DamageLevel.WEAK;
            sender.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
        }
        if (liBuff[eBUFF.CURE].Count > 0 && damageInfo.m_DamageLevel != CDamageInfo.DamageLevel.NONE) // DamageLevel.NONE时不加吸血
        {
            // Cure is computed from the possibly reflected value on the same object; with reflect
            // 0.5 and cure 0.2, 100 incoming damage heals 10.
            SendMessage("OnApplyCure", (int)(damageInfo.m_iValue * charAttr._fCureBuff), SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDead()
    {
        // Force-removes all buffs, shared or not, when the character dies.
        RemoveSkillBuff(true);
    }

    void OnDisable()
    {
    }
}

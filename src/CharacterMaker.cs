/*
 * Builds battle, menu and practice characters on a freshly instantiated model. The static Create
 * coroutine loads a card's model, animation and texture assets through an ABAssetModel,
 * instantiates the model, adds a CharacterMaker and passes it to a callback. The caller then runs
 * exactly one Init method, which tags the object, fills a CharacterAttribute from card or monster
 * tables, builds the Animation clips and frame events through CreateCharacter, adds controllers,
 * AI, health and HUD pieces, and ends by destroying the maker component. A static cache shares
 * built animation event lists across characters, and static events let listeners react to some of
 * the created characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.FightingRecord;
using UnityEngine;

/// <summary>
/// Short-lived builder component. It stays on the character only from Create until one Init call
/// finishes; the components it adds outlive it.
/// </summary>
public class CharacterMaker : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened maker. An
    /// older maker's OnDestroy also clears it, even when a newer maker has set it.
    /// AttachHPBarAndRader reads its assetModel for scene-object marks. Unity defers Destroy to the
    /// end of the frame, so the field stays usable for the rest of the Init call that destroys the
    /// maker.
    /// </summary>
    public static CharacterMaker Instance;
    /// <summary>
    /// Each Init method assigns this before CreateCharacter, which passes "is PC" to
    /// CharAnimation.Init. The attribute setters then copy it into CharacterAttribute.charType, so
    /// it must be set before they run.
    /// </summary>
    private CharacterAttribute.CharType charType;
    /// <summary>
    /// Monster table key used by the summon, monster, reset, scene-object and mission-point paths
    /// to look up their table rows.
    /// </summary>
    private int _iMonsterID;
    /// <summary>
    /// Backing field for the assetModel property. Create sets it directly; otherwise the getter
    /// fills it lazily from the main controller.
    /// </summary>
    private ABAssetModel _assetModel;
    public static bool combineMesh;

    /// <summary>
    /// Resolved by name once, when the class is first initialised.
    /// </summary>
    public static Shader diffuse = Shader.Find("Diffuse");

    private void Awake()
    {
        // Every new maker replaces the static reference, so code reading Instance sees the latest
        // one.
        Instance = this;
    }

    private void OnDestroy()
    {
        // Runs before the static reference is cleared, while this maker is still the one being
        // destroyed.
        MRelease.ClearAllObjectPoint(this);
        Instance = null;
    }

    /// <summary>
    /// Destroys only this builder component, not the character GameObject, so everything added
    /// before this point stays on the model. Every Init path, success or failure, ends here. A
    /// maker therefore cannot be reused for a second Init after the current frame.
    /// </summary>
    private void _Completed()
    {
        GameObject.Destroy(this);
    }

    /// <summary>
    /// Raised only at the end of InitPC, with the built object and the card's info ID. Remote,
    /// robot and friend players do not raise it.
    /// </summary>
    public static event Action<GameObject, int> onPlayerCreated;

    /// <summary>
    /// Builds a locally controlled hero from slot index of battle_data. The attribute is filled
    /// before CreateCharacter so that CreateCharacter finds it and applies the attack speed.
    /// Movement, health and AI components come after the model exists, and HP, SP and shield are
    /// set only after Influence and HealthController are added. ai is passed unchanged to
    /// NPCAI.Init.
    /// </summary>
    public void InitPC(BattleInputData battle_data, int index, bool teamAttr = true, int ai = 99991)
    {
        // Requires an object tagged main_control. If none exists, FindGameObjectWithTag returns
        // null and the GetComponent call throws, so this only works inside a battle scene.
        var main_control = GameObject.FindGameObjectWithTag("main_control");
        var fMainCtrl = main_control.GetComponent<TELRIRELMainController>();

        // Without the main controller there is no path finder, so the maker removes itself and
        // leaves a bare, unconfigured model.
        if (!fMainCtrl)
        {
            _Completed();
            return;
        }

        var pathFinder = fMainCtrl.PathFinder;

        // A null card slot aborts the same way. An index outside Characters throws instead,
        // because the check indexes the array directly.
        if (battle_data == null || battle_data.Characters[index] == null)
        {
            Debug.Log("Create Character Fail!");
            _Completed();
            return;
        }

        // Must run before anything reads transform.localScale, because NPCController.Init below
        // takes the scale's y component.
        ResetBoneScale();

        charType = CharacterAttribute.CharType.PC;
        tag = "player";

        var pc = battle_data.Characters[index];

        var pc_attr = gameObject.AddComponent<CharacterAttribute>();

        // Resets the attribute and adds HP scaled by how much of the card's State remains. For
        // example, State 30 of MaxState 60, card power Hp 4000 and HeroHpUp 1 adds 2000. The next
        // call runs ComputerPCAttribute, which calls ResetAttribute again before adding MaxHP and
        // the other stats.
        ComputerExpeditionPCHp(pc_attr, battle_data, index, teamAttr);

        _SetCharacterAttribute(pc_attr, battle_data, index, teamAttr);

        // trail is true, so CreateCharacter also builds the ghost-effect cut models for this hero.
        CreateCharacter(pc.Info.Appearance.ModelName, pc.Info.Appearance.MotionID, true);

        var ctrl = gameObject.AddComponent<CharController>();
        // The controller is told whether the attribute marks a PC and is capped at the card's move
        // speed, which _SetCharacterAttribute stores as a percentage divided by 100.
        ctrl.Init(pc_attr.IsPC);
        ctrl.SetMaxSpeed(pc_attr._fMoveSpeed);

        var npc_ctrl = gameObject.AddComponent<NPCController>();
        // The second speed argument is 15% of the move speed; a move speed of 4.0 gives 0.6. The y
        // scale passed here already includes the 1.3 applied by ResetBoneScale, when that step
        // ran.
        npc_ctrl.Init(true, pc_attr._fMoveSpeed, 0.15f * pc_attr._fMoveSpeed, gameObject.transform.localScale.y, 1);
        npc_ctrl._pPathFinder = pathFinder;
        // Stays enabled for one frame, which gives Unity the chance to call its Start before it is
        // switched off. The player's own CharController drives movement instead.
        CDaemon.CallAfterOneFrame(() => { npc_ctrl.enabled = false; });

        var influence = gameObject.AddComponent<Influence>();
        // Influence receives the whole battle data and slot index with a power factor of 1. Robot
        // heroes pass their PowerCompensation here instead.
        influence.Init(pc_attr, battle_data, index, 1f);

        if (TELRIRELMainController.multiplayer)
        {
            // Only multiplayer battles initialise influence on the attribute itself.
            pc_attr.InitInfluence();
        }

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        // Expedition battles keep the HP computed from the card's remaining State. Every other
        // mode, and demo mode even during an expedition, starts the hero at full HP.
        if (!Pvp.IsExpedition || GameSettings.IsDemoMode)
        {
            pc_attr.HP = pc_attr.MaxHP;
        }
        // MaxSP is recomputed from TotalSP; SP then starts at the shared BasicMP setting rather
        // than at MaxSP.
        pc_attr.MaxSP = FightingFormula.ComputeMaxSP(pc_attr.TotalSP);
        pc_attr.SP = GameSettings.Instance.BasicMP;

        // The shield starts full. Shield resistance and the AP collider are set up only when the
        // hero has a shield; with MaxDS 0 the resistance is forced to 0.
        pc_attr.DS = pc_attr.MaxDS;
        pc_attr._iShieldResistance = pc_attr.MaxDS != 0 ? GameSettings.Instance.DefenseShield("Resistance") : 0;
        if (pc_attr.MaxDS != 0)
        {
            GetComponent<CharAnimation>().InitAPCollider();
        }

        var npc_ai = gameObject.AddComponent<NPCAI>();
        // The fever flag comes from the card. Monsters and summons always pass true here.
        npc_ai.Init(ai, pc.Info.IsFeverCard);
        npc_ai._pPathFinder = pathFinder;
        // Disabled after one frame for the same reason as the NPCController above.
        CDaemon.CallAfterOneFrame(() => { npc_ai.enabled = false; });

        // Must follow _SetCharacterAttribute, because it scans the normal and fever skill lists
        // that method fills.
        InitBuffController(pc_attr);

        // In the skill demo the hero gets an HP bar plus ground mark and name-only display.
        // Otherwise the ground mark appears in PvP battles, name-only applies outside expeditions,
        // and _bBoss (0 from the default boss argument) is the HP bar level.
        if (CharacterSkillDemo.instance.isActive)
        {
            AttachHPBarAndRader(gameObject, pc_attr, false, false, true, true, true);
        }
        else
        {
            AttachHPBarAndRader(gameObject, pc_attr, false, false, true, Pvp.active || TELRIRELMainController.pvp, !Pvp.IsExpedition, pc_attr._bBoss);
        }
        // Looks for the HUD that AttachHPBarAndRader put on a child skinned mesh.
        var hpbar = GetComponentInChildren(typeof(HUDHPBar)) as HUDHPBar;

        if (hpbar && hpbar.m_pName)
        {
            var name = pc.BasicCardInfo().Name;

            // In every PvP-style mode the name label is emptied, so heroes show no name. Elsewhere
            // the card name is wrapped in an NGUI colour tag that closes with [-].
            if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsExpedition || Pvp.IsRealTime || Pvp.IsCrossPvp || TELRIRELMainController.pvp)
            {
                hpbar.m_pName.GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                hpbar.m_pName.GetComponent<UILabel>().text = string.Format("[37FF39]{0}[-]", name);
            }
        }

        // Fired before _Completed, so listeners receive the object while the maker is still
        // attached.
        if (onPlayerCreated != null) { onPlayerCreated(gameObject, pc.Info.ID); }

        _Completed();
    }

    /// <summary>
    /// Builds a hero controlled by another client from a card id and optional serialized
    /// attributes. Stats come from JSON instead of being computed from cards. No NPCController or
    /// NPCAI is added, and the CharacterController is disabled once CharController is set up.
    /// </summary>
    public void InitRemotePC(int cardInfoId, string pcName, string charAttrJson = null)
    {
        charType = CharacterAttribute.CharType.PC;
        tag = "player";

        // The card row supplies only appearance; all stats come from charAttrJson.
        var tbl = CommonData.Instance.CardInfoTable.Data;
        var cardInfo = tbl[cardInfoId];
        if (cardInfo == null)
        {
            Debug.Log("Create Character Fail!");
            _Completed();
            return;
        }

        ResetBoneScale();

        var pcAttr = gameObject.AddComponent<CharacterAttribute>();

        // With no JSON the attribute keeps its component defaults, and the skill lookups below see
        // whatever skillIdLv holds then.
        if (!string.IsNullOrEmpty(charAttrJson))
        {
            pcAttr.FromJson(charAttrJson);
        }

        pcAttr.isRemote = true;

        // Reads the skill ids restored by FromJson, so it must run after it and before
        // InitBuffController.
        _SetSkillFromAttr(pcAttr);

        CreateCharacter(cardInfo.Appearance.ModelName, cardInfo.Appearance.MotionID, true);

        var anim = GetComponent<CharAnimation>();

        var ctrl = gameObject.AddComponent<CharController>();
        ctrl.Init(pcAttr.IsPC);
        ctrl.SetMaxSpeed(pcAttr._fMoveSpeed);
        // Disabled right after CharController.Init, so this object does not move through its own
        // CharacterController.
        GetComponent<CharacterController>().enabled = false;

        var influence = gameObject.AddComponent<Influence>();
        // Uses the remote variant, which receives the same JSON instead of battle data.
        influence.InitRemotePC(pcAttr, cardInfoId, charAttrJson);

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        // Remote heroes always start at full HP, shield and BasicMP, whatever the JSON held for
        // current values.
        pcAttr.HP = pcAttr.MaxHP;
        pcAttr.MaxSP = FightingFormula.ComputeMaxSP(pcAttr.TotalSP);
        pcAttr.SP = GameSettings.Instance.BasicMP;

        pcAttr.DS = pcAttr.MaxDS;
        pcAttr._iShieldResistance = pcAttr.MaxDS != 0 ? GameSettings.Instance.DefenseShield("Resistance") : 0;
        if (pcAttr.MaxDS != 0)
        {
            anim.InitAPCollider();
        }

        InitBuffController(pcAttr);

        // Overwrites any name id from the JSON with a fixed content id.
        pcAttr._Name_UIContentID = 10011;
        // show_hpbar is false, so this call adds no HUD. The ground mark follows the pvp flag.
        // hpbar_level is _bBoss - 1, so a non-boss with 0 passes -1.
        AttachHPBarAndRader(gameObject, pcAttr, true, false, false, TELRIRELMainController.pvp, false, pcAttr._bBoss - 1);

        // Finds a HUDHPBar only if one is already somewhere in the hierarchy, because the call
        // above does not add one.
        var hpbar = GetComponentInChildren(typeof(HUDHPBar)) as HUDHPBar;
        if (hpbar)
        {
            hpbar.m_pName.GetComponent<UILabel>().text = string.Format("[37FF39]{0}[-]", pcName);
        }

        _Completed();
    }

    /// <summary>
    /// Builds a display-only model for menus. No attribute, controller, health or HUD is added.
    /// Twinkle and Pause events are dropped, the ragdoll is detached, and toon outlines are
    /// thinned. charType PC still makes CharAnimation.Init treat it as a player.
    /// </summary>
    public void InitUICharacter(Game.CardInfo cardInfo, AnimationHandler.AnimeID[] animationFilter = null)
    {
        charType = CharacterAttribute.CharType.PC;

        // A null card only logs; the maker still removes itself, leaving the bare model.
        if (cardInfo == null)
        {
            Debug.Log("Create UI Character Fail!");
        }
        else
        {
            ResetBoneScale();

            // Twinkle and Pause are filtered twice. ignoreEvent stops their frame events being
            // built, and ignoreName drops any events with those handler names at attach time. A
            // non-null ignoreEvent also bypasses the shared event cache, so UI models never read
            // or fill cached lists.
            List<BscDataType> ignoreEvent = new List<BscDataType>();
            List<string> ignoreName = new List<string>();

            ignoreEvent.Add(BscDataType.Twinkle);
            ignoreName.Add("OnEventTwinkle");

            ignoreEvent.Add(BscDataType.Pause);
            ignoreName.Add("OnEventPause");

            // trail is false, so no ghost cut models are built, but trail and drag effects are
            // still bound by CreateCharacter.
            CreateCharacter(cardInfo.Appearance.ModelName, cardInfo.Appearance.MotionID, false, animationFilter, ignoreEvent, ignoreName, true);

            gameObject.AddComponent<RagdollController>().DetachRagdoll();

            // Renderer.materials returns this renderer's own material instances, so halving
            // _Outline here leaves other characters untouched. For example, an outline of 0.004
            // becomes 0.002.
            var skinMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < skinMeshes.Length; i++)
            {
                for (int j = 0; j < skinMeshes[i].materials.Length; j++)
                {
                    if (skinMeshes[i].materials[j].shader.name == "Toon/Lighted Bumped Outline")
                    {
                        var outline = skinMeshes[i].materials[j].GetFloat("_Outline");
                        skinMeshes[i].materials[j].SetFloat("_Outline", outline * 0.5f);
                    }
                }

                // Light probes are turned off on every skinned mesh, outlined or not.
                skinMeshes[i].renderer.useLightProbes = false;
            }
        }

        _Completed();
    }

    /// <summary>
    /// Builds a practice dummy driven by HitWoodAnimation instead of CharAnimation, with a fixed
    /// motion id and no attribute, controllers or HUD. It follows CreateCharacter's clip and event
    /// loop but binds no texture, trail, drag or ghost effects. The pose names it used are handed
    /// back through _poseList.
    /// </summary>
    public void InitHitWoodCharacter(ref List<string> _poseList)
    {
        ResetBoneScale();
        charType = CharacterAttribute.CharType.PC;

        AnimationHandler.AnimeID[] animationFilter = null;

        var motionID = 900015;

        // Attach animation.
        var anim = gameObject.AddComponent<HitWoodAnimation>();
        // The getter falls back to the main controller's asset model when Create did not set one.
        anim.assetModel = assetModel;
        // With no filter, every pose name for the motion comes from PoseTable.
        var poseList = animationFilter != null ? new List<string>() : CommonData.Instance.PoseTable.GetPoseList(motionID);

        if (animationFilter != null)
        {
            foreach (var aniID in animationFilter) {
                poseList.Add(CommonData.Instance.PoseTable.GetPoseName((int)aniID, motionID));
            }
        }
        
        // Poses missing from BscData are skipped. Events are added only when the clip was found or
        // loaded, because _AddAnimationEvent writes into the _event clip that _AddAnimationClip
        // creates.
        foreach (var AnimeName in poseList)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(AnimeName))
                continue;

            var fullData = CommonData.Instance.BscData.mFullDataList[AnimeName];
            if (_AddAnimationClip(fullData))
            {
                _AddAnimationEvent(fullData);
            }
        }

        // The ref parameter receives the same list object used in the loop above.
        _poseList = poseList;

        // The rectangle spans -4 to 4 on both axes, the same bounds CreateCharacter passes to
        // CharAnimation.
        anim.Init(charType == CharacterAttribute.CharType.PC, motionID, new Rect(-4, -4, 8, 8));

        _Completed();
    }

    /// <summary>
    /// Friend helpers reuse the robot path and then get very high defence and resistances; the
    /// object goes inactive after its first frame until the caller enables it.
    /// </summary>
    public void InitFriendPC(BattleInputData battleData, int index, float damageRate, string friendName = "")
    {
        // enemy false makes the helper a Friend tagged "player", with boss 0 and the given AI id.
        // InitRobotPC ends with _Completed, but that only schedules the maker's destruction, so
        // the overrides below still run in this call and replace the card-derived values.
        InitRobotPC(battleData, index, false, 0, friendName, 19993, damageRate);

        var attr = gameObject.GetComponent<CharacterAttribute>();
        // These assignments overwrite the defence and every resistance that the robot path
        // computed from the card.
        attr.Defence = 100000;
        attr.HitBackResistace = 1000;
        attr.HitUpResistace = 1000;
        attr.EarthShockResistace = 1000;
        attr.NoiseResistace = 1000;
        attr.FireResistace = 1000;
        attr.SleepResistace = 1000;
        // Both skills are marked as SP-costing, whatever energy cost their table rows hold.
        attr._bSkillSP = attr._bFeverSkillSP = true;

        // Deactivated a frame later, as the reserve heroes are, so that its scripts have started
        // (CharAnimation.Start sets charAttr and the render controller) before a hit can reach it.
        var go = gameObject;
        CDaemon.CallAfterOneFrame(() => { go.SetActive(false); });
    }

    /// <summary>
    /// Wraps one default card into a four-slot BattleInputData at slot 0 and builds it through the
    /// full robot overload. The other slots stay null. Unlike the other overload, enemy defaults to
    /// false here, and boss is always 0.
    /// </summary>
    public void InitRobotPC(int cardInfoId, bool enemy = false, string pcName = null, int ai = 19992, float damageRate = 1.0f, int monsterId = 0)
    {
        var inputData = new BattleInputData
        {
            Characters = new Card[4],
            Equipments = new Card[4]
        };

        inputData.Characters[0] = MainUIGeneral.GenerateDefaultCard(cardInfoId, false);

        InitRobotPC(inputData, 0, enemy, 0, pcName, ai, damageRate, monsterId);
    }

    /// <summary>
    /// Builds an AI-controlled hero, either an enemy or a friend. Compared with InitPC, it adds no
    /// CharController, keeps NPCController and NPCAI enabled, computes stats without team
    /// attributes, may pick a battle item from the monster row, and always starts at full HP.
    /// PowerCompensation scales HP, strength, SP pool and Int, both in the attribute and in
    /// Influence.
    /// </summary>
    public void InitRobotPC(BattleInputData battleData, int index, bool enemy = true, int boss = 0, string pcName = null, int ai = 19992, float damageRate = 1.0f, int monsterId = 0, int round = -1, float PowerCompensation = 1f)
    {
        Game.CardInfo cardInfo = null;

        // Any failure reading the card, such as null data, a null slot or an index out of range,
        // is swallowed and leaves cardInfo null. The next check then turns that into an abort.
        try
        {
            cardInfo = battleData.Characters[index].Info;
        }
        catch
        {
        }

        if (cardInfo == null)
        {
            Debug.Log("Create Character Fail!");
            _Completed();
            return;
        }

        var main_control = GameObject.FindGameObjectWithTag("main_control");
        var fMainCtrl = main_control.GetComponent<TELRIRELMainController>();
        if (!fMainCtrl)
        {
            _Completed();
            return;
        }

        var pathFinder = fMainCtrl.PathFinder;

        // Decides both the attribute kind and the tag that AttachHPBarAndRader and other code
        // branch on.
        charType = enemy ? CharacterAttribute.CharType.EnemyPC : CharacterAttribute.CharType.Friend;
        tag = enemy ? "enemy" : "player";

        ResetBoneScale();

        var pc_attr = gameObject.AddComponent<CharacterAttribute>();

        // teamAttr is false for robots. With PowerCompensation 1.2 and card power Hp 3000, MaxHP
        // becomes 3000 × HeroHpUp × 1.2.
        _SetCharacterAttribute(pc_attr, battleData, index, false, boss, PowerCompensation);
        // Stored after _SetCharacterAttribute, which does not touch the monster id.
        pc_attr._iMonserID = monsterId;

        // The short name is used unless the preference exists and is not 1; a missing key counts
        // as enabled. Without it, _Name_UIContentID keeps whatever ResetAttribute left.
        if (PlayerPrefs.HasKey("FriendPCNameConfig") ? PlayerPrefs.GetInt("FriendPCNameConfig") == 1 : true)
        {
            pc_attr._Name_UIContentID = cardInfo.m_ShortNameID;
        }

        CreateCharacter(cardInfo.Appearance.ModelName, cardInfo.Appearance.MotionID, true);

        var anim = GetComponent<CharAnimation>();

        var ctrl = gameObject.AddComponent<NPCController>();
        // The first flag is true for allies. damageRate goes only to NPCController; InitFriendPC
        // passes its own value through here.
        ctrl.Init(!enemy, pc_attr._fMoveSpeed, 0.15f * pc_attr._fMoveSpeed, gameObject.transform.localScale.y, damageRate);
        ctrl._pPathFinder = pathFinder;

        var influence = gameObject.AddComponent<Influence>();
        influence.Init(pc_attr, battleData, index, PowerCompensation);

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        var npc_ai = gameObject.AddComponent<NPCAI>();
        npc_ai.Init(ai, cardInfo.IsFeverCard);
        npc_ai._pPathFinder = pathFinder;

        InitBuffController(pc_attr);

        // Monster id 0, the default, or any unknown id gives -1, which InitBattleItem ignores
        // unless the item table has key -1.
        Game.MonsterInfo monster = CommonData.Instance.MonsterTable.Data.ContainsKey(monsterId) ? CommonData.Instance.MonsterTable.Data[monsterId] : null;
        InitBattleItem(pc_attr, monster != null ? monster.m_BattleItem : -1);

        // The ground mark shows only for bosses, allies get name-only display, and hpbar_level is
        // boss - 1. With boss 2 the level is 1, which doubles the bar. With boss 3 the level is 2,
        // which also tints the bar by camp, since SetCamp needs a level above 1.
        AttachHPBarAndRader(gameObject, pc_attr, true, false, true, boss >= 1, !enemy, boss - 1);

        if (pcName != null)
        {
            var hpbar = GetComponentInChildren(typeof(HUDHPBar)) as HUDHPBar;
            if (hpbar && hpbar.m_pName)
            {
                // Enemies and allies get different NGUI colour tags. Without pcName, the label
                // keeps the translated short name set by AttachHPBarAndRader.
                hpbar.m_pName.GetComponent<UILabel>().text = string.Format(enemy ? "[FF8000]{0}[-]" : "[00F7FA]{0}[-]", pcName);
            }
        }

        // Set after the HUD exists. MaxSP is recomputed even though ComputerPCAttribute already
        // derived it.
        pc_attr.HP = pc_attr.MaxHP;
        pc_attr.MaxSP = FightingFormula.ComputeMaxSP(pc_attr.TotalSP);
        pc_attr.SP = GameSettings.Instance.BasicMP;

        pc_attr.DS = pc_attr.MaxDS;
        pc_attr._iShieldResistance = pc_attr.MaxDS != 0 ? GameSettings.Instance.DefenseShield("Resistance") : 0;
        if (pc_attr.MaxDS != 0)
        {
            anim.InitAPCollider();
        }

        _Completed();
    }

    /// <summary>
    /// Raised by InitSummon only, with every argument needed to describe the summon.
    /// InitRemoteSummon does not raise it.
    /// </summary>
    public static event InitSummonHandler onSummonCreated;

    /// <summary>
    /// Creates a monster summoned by src_attr, with HP, shield, attack and Int scaled from the
    /// summoner's (see _SetSummonAttribute). The HP bar is hidden, the name label is emptied, and a
    /// SummonController is initialised with time and sfx.
    /// </summary>
    public void InitSummon(CharacterAttribute src_attr, int monster_id, int ai_id, int boss, bool main_target,
        PathFinder pathfinder, float attr_rate, int m_Name_UIContentID, bool enemy = true, int hpBar = 0, int time = 0, string sfx = "")
    {
        _iMonsterID = monster_id;
        tag = enemy ? "enemy" : "player";

        var tbl = CommonData.Instance.MonsterTable.Data;
        // Both tables are indexed directly. monster_id must exist in MonsterTable, and its model
        // name must exist in MonsterArtTable.
        var mon_info = tbl[_iMonsterID];
        var mon_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];

        charType = enemy ? CharacterAttribute.CharType.Enemy : CharacterAttribute.CharType.Friend;

        ResetBoneScale();

        var char_attr = gameObject.AddComponent<CharacterAttribute>();


        // Names are hidden only when the preference exists and is not 1; with no key the given id
        // is kept. This default is the opposite of the robot hero's name preference.
        if (PlayerPrefs.HasKey("NPCNameConfig") ? PlayerPrefs.GetInt("NPCNameConfig") != 1 : false)
        {
            m_Name_UIContentID = 0;
        }
        _SetSummonAttribute(char_attr, src_attr, mon_info, boss, attr_rate, m_Name_UIContentID);

        // Multiplies the scale that ResetBoneScale left. With its 1.3 and a body size of 1.5, the
        // scale becomes 1.95.
        gameObject.transform.localScale *= mon_info.m_BodySize;
        // trail defaults to false, so summons and monsters get no ghost cut models.
        CreateCharacter(mon_info.m_ModelName, mon_info.m_PoseID);

        var anim = GetComponent<CharAnimation>();
        // CreateCharacter has already added CharAnimation, so this lookup succeeds once the model
        // is built.
        if (char_attr.MaxDS != 0)
        {
            anim.InitAPCollider();
        }

        var ctrl = gameObject.AddComponent<NPCController>();
        // Overwrites the raw multiplier stored by _SetSummonAttribute with the art table's base
        // speed times the monster's multiplier. For example, base 3 × 1.2 gives 3.6.
        char_attr._fMoveSpeed = mon_art.m_BaseMoveSpeed * mon_info.m_MoveSpeed;
        ctrl.Init(!enemy, char_attr._fMoveSpeed, mon_art.m_EmoMoveSpeed * mon_info.m_MoveSpeed, mon_info.m_BodySize, 1f);
        ctrl._pPathFinder = pathfinder;

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        // show_hpbar is false for a local summon, so the HUD lookup below finds a bar only if the
        // hierarchy already has one.
        AttachHPBarAndRader(gameObject, char_attr, main_target, false, false, boss >= 1, false, hpBar);

        var hpbar = GetComponentInChildren(typeof(HUDHPBar)) as HUDHPBar;
        
        if (hpbar && hpbar.m_pName)
        {
            hpbar.m_pName.GetComponent<UILabel>().text = string.Empty;
        }

        var npc_ai = gameObject.AddComponent<NPCAI>();
        npc_ai.Init(ai_id, true);
        npc_ai._pPathFinder = pathfinder;

        InitBuffController(char_attr);

        // Added last, after the AI and any buff controller exist.
        gameObject.AddComponent<SummonController>().Init(time, sfx);

        if (onSummonCreated != null)
        {
            // Fired before _Completed with the same arguments this method received, after the name
            // preference may have zeroed the name id.
            onSummonCreated(gameObject, monster_id, enemy, ai_id, boss, main_target, attr_rate, m_Name_UIContentID, time, sfx);
        }

        _Completed();
    }

    /// <summary>
    /// Mirror of InitSummon for a summon owned elsewhere. Stats come from JSON instead of the
    /// summoner, the object is flagged as a remote summon, an HP bar is shown, and no event is
    /// raised.
    /// </summary>
    public void InitRemoteSummon(int monster_id, string charAttrJson, int ai_id, int boss, bool main_target,
        PathFinder pathfinder, float attr_rate, int m_Name_UIContentID, bool enemy = true, int hpBar = 0, int time = 0, string sfx = "")
    {
        _iMonsterID = monster_id;
        tag = enemy ? "enemy" : "player";

        var tbl = CommonData.Instance.MonsterTable.Data;
        var mon_info = tbl[_iMonsterID];
        var mon_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];

        charType = enemy ? CharacterAttribute.CharType.Enemy : CharacterAttribute.CharType.Friend;

        ResetBoneScale();

        var char_attr = gameObject.AddComponent<CharacterAttribute>();

        if (PlayerPrefs.HasKey("NPCNameConfig") ? PlayerPrefs.GetInt("NPCNameConfig") != 1 : false)
        {
            m_Name_UIContentID = 0;
        }

        // FromJson runs first, so the next three assignments override whatever kind and flags the
        // JSON carried.
        char_attr.FromJson(charAttrJson);

        char_attr.charType = charType;
        char_attr.IsSummon = true;
        char_attr.isRemote = true;

        gameObject.transform.localScale *= mon_info.m_BodySize;
        CreateCharacter(mon_info.m_ModelName, mon_info.m_PoseID);

        var anim = GetComponent<CharAnimation>();
        if (char_attr.MaxDS != 0)
        {
            anim.InitAPCollider();
        }

        var ctrl = gameObject.AddComponent<NPCController>();
        char_attr._fMoveSpeed = mon_art.m_BaseMoveSpeed * mon_info.m_MoveSpeed;
        ctrl.Init(!enemy, char_attr._fMoveSpeed, mon_art.m_EmoMoveSpeed * mon_info.m_MoveSpeed, mon_info.m_BodySize, 1f);
        ctrl._pPathFinder = pathfinder;

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        // Unlike the local summon, show_hpbar is true here, so a HUD is added.
        AttachHPBarAndRader(gameObject, char_attr, main_target, false, true, boss >= 1, false, hpBar);

        var hpbar = GetComponentInChildren(typeof(HUDHPBar)) as HUDHPBar;

        if (hpbar && hpbar.m_pName)
        {
            hpbar.m_pName.GetComponent<UILabel>().text = string.Empty;
        }

        var npc_ai = gameObject.AddComponent<NPCAI>();
        npc_ai.Init(ai_id, true);
        npc_ai._pPathFinder = pathfinder;

        InitBuffController(char_attr);

        gameObject.AddComponent<SummonController>().Init(time, sfx);

        _Completed();
    }

    /// <summary>
    /// Raised at the end of InitMonster with the creation arguments after the name preference has
    /// been applied.
    /// </summary>
    public static event InitMonsterHandler onNpcCreated;
    /// <summary>
    /// Raised by ResetMonster when an existing monster object is rebuilt for another id.
    /// </summary>
    public static event ResetMonsterHandler onNpcReset;

    /// <summary>
    /// Builds a table-driven monster or allied NPC. Stats come from _SetMonsterAttribute and speed
    /// from the art table. An HP bar is shown, a ground mark appears for bosses, and a battle item
    /// may be rolled from the monster's item id.
    /// </summary>
    public void InitMonster(int monster_id, int ai_id, int boss, bool main_target, PathFinder pathfinder, float attr_rate, int m_Name_UIContentID, bool enemy = true, int hpBar = 0)
    {
        _iMonsterID = monster_id;
        tag = enemy ? "enemy" : "player";

        var tbl = CommonData.Instance.MonsterTable.Data;
        var monsterInfo = tbl[_iMonsterID];

        var artTbl = CommonData.Instance.MonsterArtTable.Data;
        var monsterArt = artTbl[monsterInfo.m_ModelName];

        charType = enemy ? CharacterAttribute.CharType.Enemy : CharacterAttribute.CharType.Friend;

        ResetBoneScale();

        var char_attr = gameObject.AddComponent<CharacterAttribute>();

        if (PlayerPrefs.HasKey("NPCNameConfig") ? PlayerPrefs.GetInt("NPCNameConfig") != 1 : false)
        {
            m_Name_UIContentID = 0;
        }

        // Writes HP, shield and other stats but leaves move speed to be replaced below from the
        // art table.
        _SetMonsterAttribute(char_attr, monsterInfo, boss, attr_rate, m_Name_UIContentID);

        gameObject.transform.localScale *= monsterInfo.m_BodySize;
        CreateCharacter(monsterInfo.m_ModelName, monsterInfo.m_PoseID);

        var anim = GetComponent<CharAnimation>();
        if (char_attr.MaxDS != 0)
        {
            anim.InitAPCollider();
        }

        var ctrl = gameObject.AddComponent<NPCController>();
        char_attr._fMoveSpeed = monsterArt.m_BaseMoveSpeed * monsterInfo.m_MoveSpeed;
        ctrl.Init(!enemy, char_attr._fMoveSpeed, monsterArt.m_EmoMoveSpeed * monsterInfo.m_MoveSpeed, monsterInfo.m_BodySize, 1f);
        ctrl._pPathFinder = pathfinder;

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        // The HP bar is always requested. Only boss >= 1 adds the ground mark, and hpBar sets the
        // bar level.
        AttachHPBarAndRader(gameObject, char_attr, main_target, false, true, boss >= 1, false, hpBar);

        var npc_ai = gameObject.AddComponent<NPCAI>();
        npc_ai.Init(ai_id, true);
        npc_ai._pPathFinder = pathfinder;

        InitBuffController(char_attr);

        // Runs after the attribute exists and overwrites _BattleItem only when the roll lands on
        // an entry.
        InitBattleItem(char_attr, monsterInfo.m_BattleItem);

        if (onNpcCreated != null)
        {
            onNpcCreated(gameObject, monster_id, ai_id, boss, main_target, attr_rate, m_Name_UIContentID);
        }

        _Completed();
    }

    /// <summary>
    /// Reuses an existing monster object for a new monster id without rebuilding the model,
    /// animations or scale. It broadcasts Reset, recomputes the attributes, then updates attack
    /// speed, move speed, HUD, AI and battle item. The monster is always an enemy with name id 0.
    /// CharacterAttribute, CharAnimation and NPCController must already be on the object; NPCAI is
    /// optional.
    /// </summary>
    public void ResetMonster(int monster_id, int ai_id, int boss, bool main_target, float attr_rate, int hpBar)
    {
        _iMonsterID = monster_id;
        tag = "enemy";

        var tbl = CommonData.Instance.MonsterTable.Data;
        var monsterInfo = tbl[_iMonsterID];

        var artTbl = CommonData.Instance.MonsterArtTable.Data;
        var monsterArt = artTbl[monsterInfo.m_ModelName];

        charType = CharacterAttribute.CharType.Enemy;

        // Sent to every script on the object before the attributes are recomputed.
        // DontRequireReceiver keeps Unity from logging an error when no script has a Reset method.
        gameObject.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);

        var char_attr = gameObject.GetComponent<CharacterAttribute>();
        _SetMonsterAttribute(char_attr, monsterInfo, boss, attr_rate, 0);

        var anim = gameObject.GetComponent<CharAnimation>();
        // CreateCharacter is not run again, so the new attack speed has to be pushed to the
        // animation here.
        anim.SetAtkSpeed(char_attr._fAtkSpeed);

        var ctrl = gameObject.GetComponent<NPCController>();
        char_attr._fMoveSpeed = monsterArt.m_BaseMoveSpeed * monsterInfo.m_MoveSpeed;
        // The first flag is false because the reset monster is always an enemy.
        ctrl.Init(false, char_attr._fMoveSpeed, monsterArt.m_EmoMoveSpeed * monsterInfo.m_MoveSpeed, monsterInfo.m_BodySize, 1f);

        // No ground mark and no name-only display. The existing HUD is reused, and any old radar
        // marker on it is removed.
        AttachHPBarAndRader(gameObject, char_attr, main_target, false, true, false, false, hpBar);

        var npc_ai = gameObject.GetComponent<NPCAI>();
        if (npc_ai)
        {
            npc_ai.Init(ai_id, true);
        }

        // Cleared first because InitBattleItem leaves the field untouched when the new id is
        // unknown or the roll misses.
        char_attr._BattleItem = null;
        InitBattleItem(char_attr, monsterInfo.m_BattleItem);

        if (onNpcReset != null)
        {
            onNpcReset(gameObject, monster_id, ai_id, boss, main_target, attr_rate);
        }

        _Completed();
    }

    /// <summary>
    /// Raised at the end of InitSceneObj with the configured object.
    /// </summary>
    public static event Action<GameObject> onSceneObjCreated;

    /// <summary>
    /// Sets up an object placed in the scene, with monster stats, a PhysicObject, an SObjAnimation
    /// and health. PhysicObject and SObjAnimation are reused when already present; the attribute
    /// and health components are always added. The scene-special row controls hit effects,
    /// destruction, sound and whether the HP bar shows.
    /// </summary>
    public void InitSceneObj(int monster_id, float attr_rate, bool main_target, bool is_drop_box, PathFinder pathfinder)
    {
        // Activated first, so the components added below and their Init calls run on an active
        // object.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        _iMonsterID = monster_id;

        charType = CharacterAttribute.CharType.SceneObj;
        tag = "sobj";

        var monsterInfo = CommonData.Instance.MonsterTable.Data[_iMonsterID];
        var monsterArt = CommonData.Instance.MonsterArtTable.Data[monsterInfo.m_ModelName];

        // Keyed by model name like the art table; a missing row makes this indexer fail.
        var sceneSpecial = CommonData.Instance.SceneSpecialTable.Data[monsterInfo.m_ModelName];

        var char_attr = gameObject.AddComponent<CharacterAttribute>();
        // Uses boss 0, rate 1 and name id 0. The raw table move speed is kept, because no
        // NPCController replaces it.
        _SetMonsterAttribute(char_attr, monsterInfo, 0, 1f, 0);

        gameObject.transform.localScale *= monsterInfo.m_BodySize;

        // A zero hit-SFX or hit-sound id turns that feedback off; non-zero values leave the
        // attribute's flags as they were.
        if (sceneSpecial.m_iHitSFX == 0)
        {
            char_attr._bPlayHitSFX = false;
        }

        if (sceneSpecial.m_iHitSound == 0)
        {
            char_attr._bPlayHitSound = false;
        }

        PhysicObject physicObject = GetComponent<PhysicObject>();
        if (!physicObject)
        {
            physicObject = gameObject.AddComponent<PhysicObject>();
        }

        physicObject.m_sDestroySound = sceneSpecial.m_sDestroySound;
        physicObject.m_bDestroyObj = true;
        // The scene-special destroy flag decides the final value; zero means the object is not
        // destroyed.
        physicObject.m_bDestroyObj = sceneSpecial.m_iDestroy == 0 ? false : true;

        // Attach animation.
        SObjAnimation motionPlay = gameObject.GetComponent<SObjAnimation>();
        if (motionPlay == null)
        {
            motionPlay = gameObject.AddComponent<SObjAnimation>();
        }

        motionPlay.Init(monsterInfo.m_PoseID);
        motionPlay.fDeadTime = monsterArt.m_DeadTime;
        motionPlay._pPathFinder = pathfinder;

        Renderer renderer = GetComponentInChildren<Renderer>();

        if (renderer != null)
        {
            // The first renderer found gets a SwitchEnable listing the animation component.
            SwitchEnable switchEnable = renderer.gameObject.AddComponent<SwitchEnable>();
            switchEnable.listComp.Add(motionPlay);
        }

        var health = gameObject.AddComponent<HealthController>();
        health.Init();

        InitBattleItem(char_attr, monsterInfo.m_BattleItem);

        // The bar shows only when the scene-special row asks for it, and is_drop_box selects a
        // yellow bar over red.
        AttachHPBarAndRader(gameObject, char_attr, main_target, is_drop_box, sceneSpecial.m_iHPBar > 0, false, false);

        if (onSceneObjCreated != null)
        {
            onSceneObjCreated(gameObject);
        }

        _Completed();
    }

    /// <summary>
    /// Sets up a mission marker. It gets an SObjAnimation and its pose clips, and a blue radar
    /// marker on the mesh under a direct child named "Plane". No tag, attribute, health or HP bar
    /// is added.
    /// </summary>
    public void InitMissionPoint(int monster_id, PathFinder pathfinder)
    {
        _iMonsterID = monster_id;

        charType = CharacterAttribute.CharType.SceneObj;

        var monsterInfo = CommonData.Instance.MonsterTable.Data[_iMonsterID];
        var monsterArt = CommonData.Instance.MonsterArtTable.Data[monsterInfo.m_ModelName];

        // Loads the clips directly instead of through CreateCharacter, because this object gets no
        // CharAnimation.
        var poseList = CommonData.Instance.PoseTable.GetPoseList(monsterInfo.m_PoseID);

        SObjAnimation motionPlay = gameObject.AddComponent<SObjAnimation>();
        // Attach animation.

        foreach (var AnimeName in poseList)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(AnimeName))
            {
                continue;
            }

            var fullData = CommonData.Instance.BscData.mFullDataList[AnimeName];

            if (_AddAnimationClip(fullData))
            {
                _AddAnimationEvent(fullData);
            }
        }

        motionPlay.Init(monsterInfo.m_PoseID);
        motionPlay.fDeadTime = monsterArt.m_DeadTime;
        motionPlay._pPathFinder = pathfinder;

        // Transform.FindChild searches direct children by name, so a deeper "Plane" is not found.
        Transform mark = gameObject.transform.FindChild("Plane");

        if (mark != null)
        {
            MeshRenderer plane = mark.gameObject.GetComponentInChildren<MeshRenderer>();
            if (plane)
            {
                HUDTargetRadar2 tarRader = plane.gameObject.AddComponent<HUDTargetRadar2>();
                tarRader.RadarType = HUDTargetRadarSprite.RadarColor.Radar_BLUE;
            }
        }

        _Completed();
    }

    /// <summary>
    /// Assigns the texture only to materials with no main texture, and resets that renderer's local
    /// scale to one. Renderers whose materials all have textures keep their scale. A missing asset
    /// changes nothing. CreateCharacter calls this when the model has a row in the art table.
    /// </summary>
    public void SetupTexture(string textureName)
    {
        var tex = assetModel.GetAsset(textureName) as Texture;

        if (tex)
        {
            var skinMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var smr in skinMeshes)
            {
                foreach (var mat in smr.materials)
                {
                    if (mat.mainTexture == null)
                    {
                        mat.mainTexture = tex;
                        smr.transform.localScale = Vector3.one;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Computes card stats, then copies appearance and card data. Speeds are stored as table
    /// percentages divided by 100; for example, m_AttackSpeed 120 becomes 1.2. Skill slot 0 fills
    /// the normal skill and slot 2 fills the fever skill; slot 1 is not read here.
    /// </summary>
    private void _SetCharacterAttribute(CharacterAttribute pc_attr, BattleInputData battle_data, int index, bool teamAttr = true, int boss = 0, float PowerCompensation = 1f)
    {
        ComputerPCAttribute(pc_attr, battle_data, index, teamAttr, PowerCompensation);

        var pc = battle_data.Characters[index];
        pc_attr._sIcon = pc.Info.Appearance.HeadIcon;
        pc_attr._sBody = pc.Info.Appearance.BodyName;
        pc_attr._iLv = pc.Level;
        pc_attr._infoID = pc.InfoID;
        // Copies the maker's charType, so the caller must set that first.
        pc_attr.charType = charType;
        pc_attr._iCamp = pc.Info.Camp;
        pc_attr._iWeaponType = pc.Info.WeaponType;
        pc_attr._fAtkSpeed = pc.Info.m_AttackSpeed * 0.01f;
        pc_attr._fMoveSpeed = pc.Info.m_MoveSpeed * 0.01f;
        pc_attr._bBoss = boss;
        pc_attr._bTeamAttr = teamAttr;

        // When the card has slot-0 skill info, the normal skill list is cleared and refilled. The
        // SP flag is true whenever the energy cost is non-zero.
        var normal = pc.GetSkillLevelInfo(0);
        if (normal != null)
        {
            pc_attr._iSkillID = normal.m_ID;
            pc_attr._bSkillSP = normal.m_EnergyCost != 0;
            pc_attr._pSkills.Clear();
            pc_attr._pSkills.AddRange(normal.m_Function);

            pc_attr.AddSkillIdLv(normal);
        }

        // Same steps for the fever skill set, which is read from slot 2.
        var fever = pc.GetSkillLevelInfo(2);
        if (fever != null)
        {
            pc_attr._iSkillID1 = fever.m_ID;
            pc_attr._bFeverSkillSP = fever.m_EnergyCost != 0;
            pc_attr._pSkills1.Clear();
            pc_attr._pSkills1.AddRange(fever.m_Function);

            pc_attr.AddSkillIdLv(fever);
        }
    }

    /// <summary>
    /// Fills monster stats from its table row, scaled by attr_rate. In escort mode, HP, attack and
    /// Int are further scaled by the player's team power. Defence is scaled by attr_rate only, and
    /// resistances, speeds and the shield are taken from the table unscaled.
    /// </summary>
    private void _SetMonsterAttribute(CharacterAttribute char_attr, Game.MonsterInfo mon_info, int boss, float attr_rate
        , int m_Name_UIContentID)
    {
        // Multipliers for HP, attack and Int, in that order; outside escort they stay 1.
        var pcPower = new float[] { 1, 1, 1 };
        if (Pvp.IsEscort)
        {
            // Builds up to three cards from the player's contingent list. A missing first or
            // second card is added as null, while a missing third card is not appended at all.
            var tempList = new List<Game.Card>();
            
            if (Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(Game.GameApp.Instance.SelfData.ContingentCardIDList[0]))
                tempList.Add(Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.ContingentCardIDList[0]]);
            else
                tempList.Add(null);

            if (Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(Game.GameApp.Instance.SelfData.ContingentCardIDList[1]))
                tempList.Add(Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.ContingentCardIDList[1]]);
            else
                tempList.Add(null);

            if (Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(Game.GameApp.Instance.SelfData.ContingentCardIDList[2]))
                tempList.Add(Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.ContingentCardIDList[2]]);

            // Two thirds of the group's power; for example, 9000 gives 6000.
            var teamPower = FightingFormula.CardGroupPower(tempList) / 3f * 2f;

            // cardPower is the sum of four base stats at the player's level. With m_HP 500, m_Int
            // 100, m_MP 100 and m_Attack 300 it is 1000. With teamPower 6000 the multipliers
            // become 500×6000/1000/100 = 30 for HP, 18 for attack and 6 for Int.
            float cardPower = CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_HP +
                            CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_Int +
                            CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_MP +
                            CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_Attack;

            pcPower[0] = CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_HP * teamPower / cardPower / 100f;
            pcPower[1] = CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_Attack * teamPower / cardPower / 100f;
            pcPower[2] = CommonData.Instance.HeroBasicTable.Data[Game.GameApp.Instance.SelfData.Level].m_Int * teamPower / cardPower / 100f;
        }

        char_attr._iMonserID = mon_info.m_ID;
        char_attr._iLv = 1;
        char_attr.charType = charType;
        char_attr._iCamp = mon_info.m_Clamp;
        char_attr._iWeaponType = mon_info.m_WeaponType;
        // The (int) casts truncate. For example, m_Health 1000 × attr_rate 1.5 × 1 gives 1500.
        char_attr.MaxHP = (int)(mon_info.m_Health * attr_rate * pcPower[0]);
        char_attr.HP = char_attr.MaxHP;
        char_attr.MaxDS = mon_info.m_DefShield;
        char_attr.DS = char_attr.MaxDS;
        char_attr._iShieldResistance = char_attr.MaxDS != 0 ? GameSettings.Instance.DefenseShield("Resistance") : 0;
        char_attr.Atk = (int)(mon_info.m_Attack * attr_rate * pcPower[1]);
        char_attr.Int = (int)(mon_info.m_Int * attr_rate * pcPower[2]);
        char_attr.Defence = (int)(mon_info.m_Defance * attr_rate);
        char_attr.HitBackResistace = mon_info.m_DefHitBack;
        char_attr.HitUpResistace = mon_info.m_DefAir;
        char_attr.EarthShockResistace = mon_info.m_DefEarthshock;
        char_attr.NoiseResistace = mon_info.m_DefNoise;
        char_attr.FireResistace = mon_info.m_DefFire;
        char_attr.SleepResistace = mon_info.m_DefSleep;
        // Speeds are taken raw, not divided by 100 as for heroes. InitMonster, ResetMonster and
        // the summon paths replace move speed afterwards.
        char_attr._fAtkSpeed = mon_info.m_AttackSpeed;
        char_attr._fMoveSpeed = mon_info.m_MoveSpeed;
        char_attr._bBoss = boss;
        char_attr._sIcon = mon_info.m_PicName;
        char_attr._Name_UIContentID = m_Name_UIContentID;

        // For one escort monster id, max and current HP come from the cross-scene table and
        // replace the values computed above.
        if (Pvp.IsEscort && mon_info.m_ID == 9040100)
        {
            char_attr.MaxHP = CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"];
            char_attr.HP = CrossSceneDataModel.Instance.intTable["EscortCarHp"];
        }

        // A null lookup leaves the normal skill fields as they were; the fever skill below is
        // handled the same way.
        var skill = CommonData.Instance.SkillLvTable.GetLvInfo(mon_info.m_SkillId, mon_info.m_SkillLv);
        if (skill != null)
        {
            char_attr._iSkillID = skill.m_ID;
            char_attr._bSkillSP = skill.m_EnergyCost != 0;
            char_attr._pSkills.Clear();
            char_attr._pSkills.AddRange(skill.m_Function);
        }

        skill = CommonData.Instance.SkillLvTable.GetLvInfo(mon_info.m_SkillId1, mon_info.m_SkillLv1);
        if (skill != null)
        {
            char_attr._iSkillID1 = skill.m_ID;
            char_attr._bFeverSkillSP = skill.m_EnergyCost != 0;
            char_attr._pSkills1.Clear();
            char_attr._pSkills1.AddRange(skill.m_Function);
        }
    }

    /// <summary>
    /// Summon stats are per-mille of the summoner's: the table values are read as thousandths. For
    /// example, summoner MaxHP 8000 with m_Health 500 and attr_rate 1 gives 8000 × 0.5 = 4000.
    /// Defence, resistances and speeds come straight from the table, unscaled by attr_rate.
    /// </summary>
    private void _SetSummonAttribute(CharacterAttribute char_attr, CharacterAttribute src_attr, Game.MonsterInfo mon_info, int boss, float attr_rate
        , int m_Name_UIContentID)
    {
        char_attr._iMonserID = mon_info.m_ID;
        char_attr._iLv = 1;
        char_attr.charType = charType;
        char_attr._iCamp = mon_info.m_Clamp;
        char_attr._iWeaponType = mon_info.m_WeaponType;
        char_attr.IsSummon = true;

        char_attr.MaxHP = (int)(src_attr.MaxHP * 0.001f * mon_info.m_Health * attr_rate);
        char_attr.HP = char_attr.MaxHP;

        // A summoner with no shield gives a summon with no shield, which also zeroes its shield
        // resistance.
        char_attr.MaxDS = (int)(src_attr.MaxDS * mon_info.m_DefShield * 0.001f * attr_rate);
        char_attr.DS = char_attr.MaxDS;
        char_attr._iShieldResistance = char_attr.MaxDS != 0 ? GameSettings.Instance.DefenseShield("Resistance") : 0;

        char_attr.Atk = (int)(src_attr.Atk * mon_info.m_Attack * 0.001f * attr_rate);
        char_attr.Int = (int)(src_attr.Int * mon_info.m_Int * 0.001f * attr_rate);
        char_attr.Defence = mon_info.m_Defance;
        char_attr.HitBackResistace = mon_info.m_DefHitBack;
        char_attr.HitUpResistace = mon_info.m_DefAir;
        char_attr.EarthShockResistace = mon_info.m_DefEarthshock;
        char_attr.NoiseResistace = mon_info.m_DefNoise;
        char_attr.FireResistace = mon_info.m_DefFire;
        char_attr.SleepResistace = mon_info.m_DefSleep;
        char_attr._fAtkSpeed = mon_info.m_AttackSpeed;
        char_attr._fMoveSpeed = mon_info.m_MoveSpeed;
        char_attr._bBoss = boss;
        char_attr._sIcon = mon_info.m_PicName;
        char_attr._Name_UIContentID = m_Name_UIContentID;

        var skill = CommonData.Instance.SkillLvTable.GetLvInfo(mon_info.m_SkillId, mon_info.m_SkillLv);
        if (skill != null)
        {
            char_attr._iSkillID = skill.m_ID;
            char_attr._bSkillSP = skill.m_EnergyCost != 0;
            char_attr._pSkills.Clear();
            char_attr._pSkills.AddRange(skill.m_Function);
        }

        skill = CommonData.Instance.SkillLvTable.GetLvInfo(mon_info.m_SkillId1, mon_info.m_SkillLv1);
        if (skill != null)
        {
            char_attr._iSkillID1 = skill.m_ID;
            char_attr._bFeverSkillSP = skill.m_EnergyCost != 0;
            char_attr._pSkills1.Clear();
            char_attr._pSkills1.AddRange(skill.m_Function);
        }
    }

    /// <summary>
    /// Reads the first two entries of skillIdLv, in the collection's enumeration order, as the
    /// normal and fever skills. A missing entry makes the lookup use id 0 and level 0.
    /// </summary>
    private void _SetSkillFromAttr(CharacterAttribute char_attr)
    {
        var skillId = 0;
        var skillLv = 0;

        if (char_attr.skillIdLv.Count > 0)
        {
            skillId = char_attr.skillIdLv.ElementAt(0).Key;
            skillLv = char_attr.skillIdLv.ElementAt(0).Value;
        }

        var skill = CommonData.Instance.SkillLvTable.GetLvInfo(skillId, skillLv);

        if (skill != null)
        {
            char_attr._iSkillID = skill.m_ID;
            char_attr._bSkillSP = skill.m_EnergyCost != 0;
            char_attr._pSkills.Clear();
            char_attr._pSkills.AddRange(skill.m_Function);
        }

        // Reset before the second lookup, so a missing second entry never reuses the first skill's
        // id and level.
        skillId = skillLv = 0;

        if (char_attr.skillIdLv.Count > 1)
        {
            skillId = char_attr.skillIdLv.ElementAt(1).Key;
            skillLv = char_attr.skillIdLv.ElementAt(1).Value;
        }

        skill = CommonData.Instance.SkillLvTable.GetLvInfo(skillId, skillLv);

        if (skill != null)
        {
            char_attr._iSkillID1 = skill.m_ID;
            char_attr._bFeverSkillSP = skill.m_EnergyCost != 0;
            char_attr._pSkills1.Clear();
            char_attr._pSkills1.AddRange(skill.m_Function);
        }
    }

    /// <summary>
    /// Makes sure the Animation has the clip named by TakeName, loading it from the asset model
    /// when absent; the first clip added also becomes the default clip. It records the frame-0
    /// Speed value as the take's base speed, then adds an empty "&lt;action&gt;_event" clip on
    /// layer 1. That clip gets a constant curve lasting as long as the take, so the events added
    /// later span the take's duration. It returns false when no clip is found, and callers then
    /// skip events.
    /// </summary>
    private bool _AddAnimationClip(BscFullData fullData)
    {
        if (string.IsNullOrEmpty(fullData.TakeName))
        {
            return false;
        }

        // Needs an Animation component on the model; every clip lookup in this method goes through
        // it.
        var clip = GetComponent<Animation>().GetClip(fullData.TakeName);

        if (clip == null)
        {
            clip = assetModel.GetAsset(fullData.TakeName) as AnimationClip;
            if (clip == null)
            {
                return false;
            }
            else
            {
                GetComponent<Animation>().AddClip(clip, fullData.TakeName);
                if (GetComponent<Animation>().clip == null)
                {
                    GetComponent<Animation>().clip = clip;
                }
            }
        }

        // Uses the value at frame 0 of Speed data as the base speed. A Speed entry at frame 0 with
        // FP1 1.5 gives 1.5. Speed entries at later frames become OnEventSpeed events instead. If
        // several Speed data items have a frame-0 entry, the last one wins.
        float fSpeed = 1.0f;
        for (int i = 0; i < fullData.mDataList.Count; i++)
        {
            if (fullData.mDataList[i].mDataType == BscDataType.Speed)
            {
                for (int j = 0; j < fullData.mDataList[i].mFrameDataList.Count; j++)
                {
                    if (fullData.mDataList[i].mFrameDataList[j].Frame == 0.0f)
                    {
                        fSpeed = fullData.mDataList[i].mFrameDataList[j].FP1;
                        break;
                    }
                }
            }
        }

        // Added only for a new take name, so a take shared by several poses keeps the speed from
        // the first pose processed.
        if (GetComponent<CharAnimation>() && !GetComponent<CharAnimation>().BscAnimSpeed.ContainsKey(fullData.TakeName))
        {
            GetComponent<CharAnimation>().BscAnimSpeed.Add(fullData.TakeName, fSpeed);
        }

        if (GetComponent<HitWoodAnimation>() && !GetComponent<HitWoodAnimation>().BscAnimSpeed.ContainsKey(fullData.TakeName))
        {
            GetComponent<HitWoodAnimation>().BscAnimSpeed.Add(fullData.TakeName, fSpeed);
        }

        var aniName = fullData.mActionName + "_event";
        // Blend mode on a separate layer, with a constant weight, lets this clip play alongside
        // the take without replacing it.
        GetComponent<Animation>().AddClip(new AnimationClip(), aniName);
        GetComponent<Animation>()[aniName].layer = 1;
        GetComponent<Animation>()[aniName].weight = 1.0f;
        GetComponent<Animation>()[aniName].blendMode = AnimationBlendMode.Blend;
        // The curve binds a CharAnimation property and runs from 0 to the take's length. That
        // gives the otherwise empty clip the same length as the take, so events placed anywhere
        // within the take fall inside the clip.
        GetComponent<Animation>()[aniName].clip.SetCurve(string.Empty
            , typeof(CharAnimation), "animationDummyAttribute"
            , AnimationCurve.Linear(0, 1.0f, clip.length, 1.0f));

        return true;
    }

    /// <summary>
    /// When true, unfiltered event lists are shared through animationEventCache.
    /// </summary>
    public static bool useCache = true;
    /// <summary>
    /// When true, CreateCharacter logs how long its clip and event loop took, marked by whether the
    /// cache was on.
    /// </summary>
    public static bool debug = false;
    /// <summary>
    /// Event lists are cached per action name, shared by every character across all motions; a
    /// filtered list built with ignoreEvent is not cached. CleanEventCache empties it.
    /// </summary>
    static Dictionary<string, List<AnimationEvent>> animationEventCache = new Dictionary<string, List<AnimationEvent>>();

    /// <summary>
    /// Must be called before the BSC data for an action name changes, or characters keep receiving
    /// the old cached events.
    /// </summary>
    public static void CleanEventCache()
    {
        animationEventCache.Clear();
    }

    /// <summary>
    /// Turns BSC frame data into AnimationEvents on the "&lt;action&gt;_event" clip, so
    /// _AddAnimationClip must have succeeded first. Each generated event carries the data type as
    /// intParameter and the serialized frame as stringParameter. functionName names the method
    /// Unity calls on the scripts attached to the animated object.
    /// </summary>
    private void _AddAnimationEvent(BscFullData fullData, List<BscDataType> ignoreEvent = null, List<string> ignoreName = null)
    {
        List<AnimationEvent> animationEventList = null;
        var cached = false;
        // A list made for a new action name is stored before it is filled, so the loop below fills
        // the cached list in place.
        if (useCache && ignoreEvent == null)
        {
            cached = animationEventCache.TryGetValue(fullData.mActionName, out animationEventList);
            if (!cached)
            {
                animationEventCache[fullData.mActionName] = animationEventList = new List<AnimationEvent>();
            }
        }
        else
        {
            animationEventList = new List<AnimationEvent>();
        }

        // Only at first run will enter this block.
        if (!cached)
        {
            foreach (var bscData in fullData.mDataList)
            {
                // Event-type data already holds AnimationEvent objects and copies them as they
                // are, even when Event is listed in ignoreEvent.
                if (bscData.mDataType == BscDataType.Event)
                {
                    foreach (var animationEvent in bscData.animationEventList)
                    {
                        animationEventList.Add(animationEvent);
                    }
                }
                else
                {
                    foreach (var frameData in bscData.mFrameDataList)
                    {
                        // Checked for every frame, so an ignored type produces no events at all.
                        if (ignoreEvent != null && ignoreEvent.Contains(bscData.mDataType))
                        {
                            continue;
                        }

                        var animEvent = new AnimationEvent();
                        // AnimationEvent.time is in seconds, so Frame values are used as seconds
                        // here.
                        animEvent.time = frameData.Frame;
                        animEvent.intParameter = (int)bscData.mDataType;
                        animEvent.stringParameter = frameData.Serialize();

                        if (bscData.mDataType == BscDataType.Hit)
                        {
                            animEvent.functionName = "OnEventAttackPoint";
                        }
                        else if (bscData.mDataType == BscDataType.SFX)
                        {
                            animEvent.functionName = "OnEventSFX";
                        }
                        else if (bscData.mDataType == BscDataType.Sound)
                        {
                            animEvent.functionName = "OnEventSound";
                        }
                        else if (bscData.mDataType == BscDataType.Hold)
                        {
                            // For Hold data, IP1 selects one of thirteen handlers, numbered 1 to
                            // 13.
                            if (frameData.IP1 == 1)
                            {
                                animEvent.functionName = "OnEventAttackLockMove";
                            }
                            else if (frameData.IP1 == 2)
                            {
                                animEvent.functionName = "OnEventAttackUnLockMove";
                            }
                            else if (frameData.IP1 == 3)
                            {
                                animEvent.functionName = "OnEventAttackLockFace";
                            }
                            else if (frameData.IP1 == 4)
                            {
                                animEvent.functionName = "OnEventAttackUnLockFace";
                            }
                            else if (frameData.IP1 == 5)
                            {
                                animEvent.functionName = "OnEventAttackNext";
                            }
                            else if (frameData.IP1 == 6)
                            {
                                animEvent.functionName = "OnEventAttackEnd";
                            }
                            else if (frameData.IP1 == 7)
                            {
                                animEvent.functionName = "OnEventHitAirNext";
                            }
                            else if (frameData.IP1 == 8)
                            {
                                animEvent.functionName = "OnEventHitAirEnd";
                            }
                            else if (frameData.IP1 == 9)
                            {
                                animEvent.functionName = "OnEventAttackCharge";
                            }
                            else if (frameData.IP1 == 10)
                            {
                                animEvent.functionName = "OnEventSwitchOut";
                            }
                            else if (frameData.IP1 == 11)
                            {
                                animEvent.functionName = "OnEventCaughtCheckCollider";
                            }
                            else if (frameData.IP1 == 12)
                            {
                                animEvent.functionName = "OnEventSetCameraTargetToPlayer";
                            }
                            else if (frameData.IP1 == 13)
                            {
                                animEvent.functionName = "OnEventResetBonePosition";
                            }
                        }
                        else if (bscData.mDataType == BscDataType.Buff)
                        {
                            // For Buff data, 1 turns invincibility on, 2 turns it off, and any
                            // other value maps to the buff-end handler.
                            if (frameData.IP1 == 1)
                            {
                                animEvent.functionName = "OnEventBuffInvincible";
                            }
                            else if (frameData.IP1 == 2)
                            {
                                animEvent.functionName = "OnEventBuffUnInvincible";
                            }
                            else
                            {
                                animEvent.functionName = "OnEventBuffEnd";
                            }
                        }
                        else if (bscData.mDataType == BscDataType.Muso)
                        {
                            if (frameData.IP1 == 1)
                            {
                                animEvent.functionName = "OnEventMusoCallNext";
                            }
                            else if (frameData.IP1 == 2)
                            {
                                animEvent.functionName = "OnEventMusoOutStage";
                            }
                        }
                        else if (bscData.mDataType == BscDataType.CameraShake)
                        {
                            animEvent.functionName = "OnEventCameraShake";
                        }
                        else if (bscData.mDataType == BscDataType.Cure)
                        {
                            animEvent.functionName = "OnEventCurePoint";
                        }
                        else if (bscData.mDataType == BscDataType.FlyItem)
                        {
                            animEvent.functionName = "OnEventFlyItem";
                        }
                        else if (bscData.mDataType == BscDataType.Weapon)
                        {
                            animEvent.functionName = "OnEventWeapon";
                        }
                        else if (bscData.mDataType == BscDataType.Speed && frameData.Frame != 0)
                        {
                            animEvent.functionName = "OnEventSpeed";
                        }
                        else if (bscData.mDataType == BscDataType.Trail)
                        {
                            animEvent.functionName = "OnEventTrail";
                        }
                        else if (bscData.mDataType == BscDataType.Drag)
                        {
                            animEvent.functionName = "OnEventDrag";
                        }
                        else if (bscData.mDataType == BscDataType.Pause)
                        {
                            animEvent.functionName = "OnEventPause";
                        }
                        else if (bscData.mDataType == BscDataType.GhostEffect)
                        {
                            animEvent.functionName = "OnEventGhostEffect";
                        }
                        else if (bscData.mDataType == BscDataType.Twinkle)
                        {
                            animEvent.functionName = "OnEventTwinkle";
                        }
                        else if (bscData.mDataType == BscDataType.SkillBuff)
                        {
                            animEvent.functionName = "OnEventSkillBuff";
                        }
                        else if (bscData.mDataType == BscDataType.AddSP)
                        {
                            animEvent.functionName = "OnEventAddSP";
                        }
                        else if (bscData.mDataType == BscDataType.Summon)
                        {
                            animEvent.functionName = "OnEventSummon";
                        }
                        else
                        {
                            // Any other data type, such as Take, produces no event.
                            continue;
                        }

                        animationEventList.Add(animEvent);
                    }
                }
            }
        }

        // Runs for cached and fresh lists alike. ignoreName also removes copied Event-type entries
        // whose handler names match, which the ignoreEvent check never reaches.
        string aniName = fullData.mActionName + "_event";
        foreach (AnimationEvent i in animationEventList)
        {
            if (ignoreName != null && ignoreName.Contains(i.functionName))
            {
                continue;
            }

            GetComponent<Animation>()[aniName].clip.AddEvent(i);      // Add frame event.
        }
    }

    /// <summary>
    /// Resets the attribute, then, for slots 0 to 2 that hold a card, adds HP equal to
    /// State/MaxState × card power Hp × HeroHpUp. For example, 30/60 × 4000 × 1 adds 2000. The team
    /// list passed to GetCardPower here includes every slot, slot 3 as well.
    /// </summary>
    public static void ComputerExpeditionPCHp(CharacterAttribute pc_attr
        , BattleInputData battle_data, int index, bool teamAttr = true)
    {
        pc_attr.ResetAttribute();

        if (battle_data.Characters[index] != null && index != 3)
        {
            var pc = battle_data.Characters[index];

            List<Game.Card> tempList = new List<Game.Card>();
            for (int i = 0; i < battle_data.Characters.Length; i++)
            {
                tempList.Add(battle_data.Characters[i]);
            }
            
            pc_attr.HP += (int)((float)pc.State / pc.MaxState * FightingFormula.GetCardPower(pc, tempList, battle_data.MilitarySaintLevel, true).Hp * GameSettings.Instance.HeroHpUp);
        }
    }

    /// <summary>
    /// Resets the attribute and adds card power scaled by PowerCompensation for slots 0 to 2, and
    /// for slot 3 in cross PvP. Otherwise slot 3 is treated as a helper, using flat card stats plus
    /// a military saint row. Finally every combat rate field is reset: multipliers to 1, additive
    /// values to 0, and lists cleared.
    /// </summary>
    public static void ComputerPCAttribute(CharacterAttribute pc_attr
        , BattleInputData battle_data, int index, bool teamAttr = true, float PowerCompensation = 1.0f)
    {
        pc_attr.ResetAttribute();

        if (battle_data.Characters[index] != null)
        {
            if (index != 3 || Pvp.IsCrossPvp)
            {
                var pc = battle_data.Characters[index];

                List<Game.Card> tempList = new List<Game.Card>();
                // The team list leaves out the last slot, so with four slots it holds slots 0 to
                // 2, including any nulls.
                for (int i = 0; i < battle_data.Characters.Length-1; i++)
                {
                    tempList.Add(battle_data.Characters[i]);
                }


                Power power = FightingFormula.GetCardPower(pc, tempList, battle_data.MilitarySaintLevel, false);
                Resistace resistace = FightingFormula.GetCardRes(pc);

                // For example, power.Hp 3000 with HeroHpUp 1 and compensation 1.2 adds 3600. The
                // shield points are added without compensation.
                pc_attr.MaxHP += (int)(power.Hp * GameSettings.Instance.HeroHpUp * PowerCompensation);
                pc_attr.Atk += (int)(power.Str * PowerCompensation);
                pc_attr.TotalSP += (int)(power.Pow * PowerCompensation);
                pc_attr.Int += (int)(power.Int * PowerCompensation);
                pc_attr.MaxDS += power.DsPoint;
                pc_attr.HitBackResistace += resistace.DefHitBack;
                pc_attr.HitUpResistace += resistace.DefAir;
                pc_attr.HitFlyResistace += resistace.DefFly;
                pc_attr.EarthShockResistace += resistace.DefEarthshock;
                pc_attr.NoiseResistace += resistace.DefNoise;
                pc_attr.FireResistace += resistace.DefFire;
                pc_attr.SleepResistace += resistace.DefSleep;
            }
        }

        if (battle_data.Characters[index] != null && index == 3 && !Pvp.IsCrossPvp)
        {
            var pc = battle_data.Characters[index];

            // Helper stats are assigned, not added. With card HealthPoint 2000, saint Hp 500 and
            // HeroHpUp 2, MaxHP becomes 5000. Resistances are left at their reset values.
            pc_attr.MaxHP = (pc.HealthPoint + CommonData.Instance.MilitarySaintTable.Data[battle_data.helperInfo.SaintLevel].Hp) * GameSettings.Instance.HeroHpUp;
            pc_attr.Atk = pc.AttackValue + CommonData.Instance.MilitarySaintTable.Data[battle_data.helperInfo.SaintLevel].Str;
            pc_attr.TotalSP = pc.SKillPoint + CommonData.Instance.MilitarySaintTable.Data[battle_data.helperInfo.SaintLevel].Sp;
            pc_attr.Int = pc.IntPoint + CommonData.Instance.MilitarySaintTable.Data[battle_data.helperInfo.SaintLevel].Int;
            pc_attr.MaxDS = pc.DSPoint;
        }

        // Callers recompute MaxSP after this as well.
        pc_attr.MaxSP = FightingFormula.ComputeMaxSP(pc_attr.TotalSP);

        // Heroes start with zero defence; InitFriendPC overrides it afterwards.
        pc_attr.Defence = 0;

        pc_attr._fAtkRate = 1;
        pc_attr._fAtkRandRate.Clear();
        pc_attr._fDamageRate = 1;

        pc_attr._fShieldAtkRate = 1;
        pc_attr._fShieldDamageRate = 1;

        pc_attr._fAtkSPRate = 1;
        pc_attr._fDamageSPRate = 1;
        pc_attr._fUseSPRate = 1;
        pc_attr._fSaveSPRate = 0;

        pc_attr._fEvade = 0;
        pc_attr._fCritical.Clear();

        pc_attr._fHitShieldRate = 0;
        pc_attr._fHitShieldValue[0] = 0;
        pc_attr._fHitShieldValue[1] = 0;

        pc_attr._fDefDazeRateI = 0;

        // Every camp multiplier is set to 1, whatever length the arrays have.
        for (int i = 0; i < pc_attr._fCampRate.Length; i++)
        {
            pc_attr._fCampRate[i] = 1;
        }

        for (int i = 0; i < pc_attr._fAtkCampRate.Length; i++)
        {
            pc_attr._fAtkCampRate[i] = 1;
        }

        pc_attr._fAtkRandCampRate.Clear();
        pc_attr._fCriticalCampRate.Clear();

        for (int i = 0; i < pc_attr._iResistanceI.Length; i++)
        {
            pc_attr._iResistanceI[i] = 0;
        }
    }

    /// <summary>
    /// Picks a skinned mesh to host the HUD, preferring the one that already carries a HUDHPBar,
    /// and removes any radar marker there. When show_hpbar is set, it ensures a HUD exists, then
    /// sets scale, colour, name and target mark according to the character kind. It registers the
    /// HUD and links the HealthController through SwitchEnable. A scene-object main target without
    /// a bar gets a zero-size HUD that carries only the destroy mark. show_mark adds a ground
    /// marker attached to the character.
    /// </summary>
    public static void AttachHPBarAndRader(GameObject obj, CharacterAttribute char_attr
        , bool main_target, bool is_drop_box, bool show_hpbar, bool show_mark = false, bool show_only_name = false, int hpbar_level = 0)
    {
        if (obj == null)
            return;

        var smRenderer = obj.GetComponentInChildren<SkinnedMeshRenderer>();
        var hubBar = obj.GetComponentInChildren<HUDHPBar>();
        if (hubBar)
        {
            // If the HUD sits on an object without a SkinnedMeshRenderer, smRenderer becomes null
            // and the whole HUD part is skipped.
            smRenderer = hubBar.GetComponent<SkinnedMeshRenderer>();
        }

        if (smRenderer)
        {
            if (smRenderer.gameObject.GetComponent<HUDTargetRadar2>())
            {
                Destroy(smRenderer.gameObject.GetComponent<HUDTargetRadar2>());
            }

            if (show_hpbar)
            {
                var hud = smRenderer.gameObject.GetComponent<HUDHPBar>();
                if (hud == null)
                {
                    // 血量bar条
                    hud = smRenderer.gameObject.AddComponent<HUDHPBar>();
                }
                // A level of 1 or more doubles the bar; for example, a robot with boss 2 passes
                // level 1. The friend and PC branches below set their own doubled scale anyway.
                if (hpbar_level >= 1)
                {
                    // boss血条
                    hud.SetBarScale(Vector2.one * 2);
                }
                else
                {
                    hud.SetBarScale(Vector2.one);
                }

                // Enemies, and players whose root networkView belongs to another client, get the
                // enemy-style HUD.
                if (char_attr.IsEnemy || (char_attr.IsPC && obj.transform.root.networkView && !obj.transform.root.networkView.isMine))
                {
                    // A name is created only once, and only for a non-zero content id; newlines in
                    // the translated text become spaces.
                    if (char_attr._Name_UIContentID != 0 && !hud.m_pName)
                    {
                        var name = CommonData.Instance.TranslatedString(char_attr._Name_UIContentID).Replace('\n',' ');
                        var nObj = Instantiate(Resources.Load("UILocal/HUD/HUD_Name")) as GameObject;
                        var nLbl = nObj.GetComponent<UILabel>();
                        nLbl.text = name;
                        hud.m_pName = nObj;
                    }

                    // The bar is red either way. The hand mark is added only for bosses or enemy
                    // heroes, and never while a fighting record is being played back.
                    if (main_target || char_attr.IsEnemyPC)
                    {
                        hud.SetBarColor(Color.red);
                        if (char_attr._bBoss > 0 || char_attr.IsEnemyPC)
                        {
                            if (!FightingRecordController.isPlayMode)
                            {
                                var main_control = GameObject.FindGameObjectWithTag("main_control");
                                var fMainCtrl = main_control.GetComponent<TELRIRELMainController>();
                                if (hud.m_pMark == null)
                                {
                                    var mark = Instantiate(fMainCtrl.AssetModelObj.GetAsset("SFX/mark_hand")) as GameObject;
                                    if (mark != null)
                                    {
                                        hud.m_pMark = mark;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        hud.SetBarColor(Color.red);
                        if (hud.m_pMark != null)
                        {
                            hud.DestoryMark();
                        }
                    }
                }
                else if (char_attr.IsSceneObj)
                {
                    // Scene objects that are drop boxes get a yellow bar; others get red.
                    if (is_drop_box)
                    {
                        hud.SetBarColor(Color.yellow);
                    }
                    else
                    {
                        hud.SetBarColor(Color.red);
                    }

                    if (main_target)
                    {
                        var main_control = GameObject.FindGameObjectWithTag("main_control");
                        var fMainCtrl = main_control.GetComponent<TELRIRELMainController>();
                        var mark = Instantiate(fMainCtrl.AssetModelObj.GetAsset("SFX/ui_object_destroy")) as GameObject;
                        if (mark != null)
                        {
                            hud.m_pMark = mark;
                        }
                    }
                    else if (hud.m_pMark != null)
                    {
                        hud.DestoryMark();
                    }
                }
                else if (char_attr.IsFriend)
                {
                    hud.SetBarColor(Color.green);
                    hud.SetBarScale(Vector2.one * 2);
                    hud.SetBarDepth(-1);
                    if (!hud.m_pName)
                    {
                        var name = CommonData.Instance.TranslatedString(char_attr._Name_UIContentID);
                        var nObj = Instantiate(Resources.Load("UILocal/HUD/HUD_Name")) as GameObject;
                        var nLbl = nObj.GetComponent<UILabel>();
                        nLbl.text = name;
                        hud.m_pName = nObj;
                    }
                }
                else if (char_attr.IsPC)
                {
                    // A local player gets a green bar and an empty name label object; callers such
                    // as InitPC fill in its text.
                    hud.SetBarColor(Color.green);
                    hud.SetBarScale(Vector2.one * 2);
                    hud.SetBarDepth(-1);
                    if (!hud.m_pName)
                    {
                        var nObj = Instantiate(Resources.Load("UILocal/HUD/HUD_Name")) as GameObject;
                        hud.m_pName = nObj;
                    }

                    if (main_target)
                    {
                        if (!FightingRecordController.isPlayMode)
                        {
                            var main_control = GameObject.FindGameObjectWithTag("main_control");
                            var fMainCtrl = main_control.GetComponent<TELRIRELMainController>();
                            if (hud.m_pMark == null)
                            {
                                var mark = Instantiate(fMainCtrl.AssetModelObj.GetAsset("SFX/mark_hand")) as GameObject;
                                if (mark != null)
                                {
                                    hud.m_pMark = mark;
                                }
                            }
                        }
                    }
                }

                // Registered after colour, scale and mark are set.
                hud.ResigtarSelf();
                // The camp tint applies only above level 1. For example, level 2 uses the
                // attribute's camp, while level 1 passes -1.
                hud.HpBarSprite.SetCamp(hpbar_level > 1 ? char_attr._iCamp : -1);

                // The HealthController is added to the renderer's SwitchEnable list at most once,
                // even across repeated calls such as ResetMonster.
                var switchEnable = smRenderer.gameObject.GetComponent<SwitchEnable>();
                var healCtrl = obj.GetComponent<HealthController>();
                if (switchEnable == null)
                {
                    switchEnable = smRenderer.gameObject.AddComponent<SwitchEnable>();
                    switchEnable.listComp.Add(healCtrl);
                }
                else if (!switchEnable.listComp.Contains(healCtrl))
                {
                    switchEnable.listComp.Add(healCtrl);
                }

                // In name-only display and in every PvP-style mode, the HP bar is hidden while the
                // name stays.
                if (show_only_name || Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsExpedition || Pvp.IsRealTime || Pvp.IsCrossPvp || TELRIRELMainController.pvp)
                {
                    hud.HideHpBar();
                }

                // Characters without a shield never show the shield bar.
                if (char_attr.MaxDS == 0)
                {
                    hud.HideDSBar();
                }
            }
            else if (char_attr.IsSceneObj && main_target && !Pvp.IsExpedition)
            {
                var hud = smRenderer.gameObject.GetComponent<HUDHPBar>();
                if (hud == null)
                {
                    hud = smRenderer.gameObject.AddComponent<HUDHPBar>();
                }

                // Reads the asset model through the static Instance, so this branch needs a live
                // maker.
                hud.m_pMark = Instantiate(Instance.assetModel.GetAsset("SFX/ui_object_destroy")) as GameObject;
                hud.SetBarScale(Vector2.zero);
                hud.ResigtarSelf();
                // Here any level above 0 applies the camp tint.
                hud.HpBarSprite.SetCamp(hpbar_level > 0 ? char_attr._iCamp : -1);
            }
        }

        if (show_mark)
        {
            // An object without a root networkView counts as local.
            var isPlayerSelf = !(obj.transform.root.networkView) || obj.transform.root.networkView.isMine;
            // Operator precedence makes the condition (IsPC and local) or IsFriend, which selects
            // "SFX/mark_earth_g"; everyone else gets "SFX/mark_earth".
            var markObj = Instantiate(Resources.Load(char_attr.IsPC && isPlayerSelf || char_attr.IsFriend ? "SFX/mark_earth_g" : "SFX/mark_earth")) as GameObject;
            // Reuses the prefab's AttachBonePosition if it has one, otherwise adds one, then
            // attaches it to the character.
            var abp = markObj.GetComponent<AttachBonePosition>() ? markObj.GetComponent<AttachBonePosition>() : markObj.AddComponent<AttachBonePosition>();
            abp.Target = obj;
            abp.Attach();
            if (obj.GetComponent<CharAnimation>())
            {
                // The mark is stored on CharAnimation when the object has one.
                obj.GetComponent<CharAnimation>().MarkEarth = markObj;
            }
        }
    }

    /// <summary>
    /// Adds a radar marker to the first skinned mesh: red for type 0, blue for any other value. It
    /// does not check for an existing marker; AttachHPBarAndRader removes one when it runs.
    /// </summary>
    public static void AddRader(GameObject obj, int type)
    {
        if (obj == null)
            return;

        var smRenderer = obj.GetComponentInChildren<SkinnedMeshRenderer>();
        if (smRenderer)
        {
            var tarRader = smRenderer.gameObject.AddComponent<HUDTargetRadar2>(); //地圖雷達標記
            if (type == 0)
            {
                tarRader.RadarType = HUDTargetRadarSprite.RadarColor.Radar_RED;
            }
            else
            {
                tarRader.RadarType = HUDTargetRadarSprite.RadarColor.Radar_BLUE;
            }
        }
    }

    public static void RemoveRader(GameObject obj)
    {
        // Removes only the first HUDTargetRadar2 found under the object.
        Destroy(obj ? obj.GetComponentInChildren<HUDTargetRadar2>() : null);
    }

    /// <summary>
    /// For every Trail or Drag frame in the poses, instantiates the SFX prefab named by SP1, at
    /// most once per name. It attaches the prefab to the character's bones when the prefab has an
    /// AttachBonePosition, and copies the character's layer to all of its transforms.
    /// </summary>
    private void _BindTrailDrag(List<string> pose_list)
    {
        var created = new List<string>();
        foreach (var fileName in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(fileName))
            {
                continue;
            }

            var fullData = CommonData.Instance.BscData.mFullDataList[fileName];

            foreach (var bscData in fullData.mDataList)
            {
                if (bscData.mDataType == BscDataType.Take)
                {
                    continue;
                }

                foreach (var bscFrameData in bscData.mFrameDataList)
                {
                    if (bscData.mDataType == BscDataType.Trail || bscData.mDataType == BscDataType.Drag)
                    {
                        // Frames from many poses often name the same effect, so each prefab is
                        // created only once per character.
                        if (created.Contains(bscFrameData.SP1))
                        {
                            continue;
                        }

                        // 生成軌跡
                        var aniObj = Instantiate(Resources.Load("SFX/" + bscFrameData.SP1)) as GameObject;
                        aniObj.name = bscFrameData.SP1;

                        var abp = aniObj.GetComponent<AttachBonePosition>();
                        if (abp)
                        {
                            abp.Target = gameObject;
                            abp.Attach();
                        }

                        Transform[] trans = aniObj.GetComponentsInChildren<Transform>();
                        for (int i = 0; i < trans.Length; i++)
                        {
                            trans[i].gameObject.layer = gameObject.layer;
                        }

                        created.Add(bscFrameData.SP1);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Collects bone names from GhostEffect frames, where SP1 is a semicolon-separated list ("a;b"
    /// gives a and b), and keeps the largest IP2. If any bones were found, it cuts a CutModel from
    /// the skinned meshes that are direct children of this object.
    /// </summary>
    private void _BindGhost(List<string> pose_list)
    {
        var created = new List<string>();
        var maxGameObjPreCached = 0;
        foreach (var fileName in pose_list)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(fileName))
            {
                continue;
            }

            var fullData = CommonData.Instance.BscData.mFullDataList[fileName];

            foreach (var bscData in fullData.mDataList)
            {
                if (bscData.mDataType == BscDataType.Take)
                {
                    continue;
                }

                foreach (var bscFrameData in bscData.mFrameDataList)
                {
                    if (bscData.mDataType == BscDataType.GhostEffect)
                    {
                        if (bscFrameData.SP1 == null) continue;
                        if (bscFrameData.SP1 == String.Empty || bscFrameData.SP1 == string.Empty) continue;

                        var boneNames = bscFrameData.SP1.Split(';');
                        for (int i = 0; i < boneNames.Length; i++)
                        {
                            if (!created.Contains(boneNames[i]))
                            {
                                created.Add(boneNames[i]);
                            }
                        }

                        if (bscFrameData.IP2 > maxGameObjPreCached)
                        {
                            maxGameObjPreCached = bscFrameData.IP2;
                        }
                    }
                }
            }
        }

        // No ghost data means no CutModel is added. A CutModel added with no skinned meshes is
        // left unconfigured.
        if (created.Count > 0)
        {
            CutModel cutModel = gameObject.AddComponent<CutModel>();
            SkinnedMeshRenderer[] skinMeshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (skinMeshes.Length > 0)
            {
                List<SkinnedMeshRenderer> sourceSkinMeshes = new List<SkinnedMeshRenderer>();
                for (int i = 0; i < skinMeshes.Length; i++)
                {
                    if (skinMeshes[i].transform.parent == transform)
                    {
                        sourceSkinMeshes.Add(skinMeshes[i]);
                    }
                }

                cutModel.SourceSkinMeshes = sourceSkinMeshes;
                cutModel.sCutBones = created;
                cutModel.MaxGameObjPreCached = maxGameObjPreCached;
                cutModel.CuttingModel();
            }
        }
    }

    /// <summary>
    /// Adds at most one BuffController when any normal or fever skill function is a buff skill. An
    /// existing controller is kept, and neither loop adds a second one.
    /// </summary>
    private void InitBuffController(CharacterAttribute char_attr)
    {
        if (!GetComponent<BuffController>())
        {
            for (int i = 0; i < char_attr._pSkills.Count; i++)
            {
                if (char_attr._pSkills[i].IsBuffSkill())
                {
                    gameObject.AddComponent<BuffController>();

                    break;
                }
            }
        }

        if (!GetComponent<BuffController>() && char_attr._pSkills1 != null)
        {
            for (int i = 0; i < char_attr._pSkills1.Count; i++)
            {
                if (char_attr._pSkills1[i].IsBuffSkill())
                {
                    gameObject.AddComponent<BuffController>();

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rolls 1 to 9999, since Random.Range with integers excludes the maximum, and walks the
    /// cumulative probabilities. For example, with entries of 3000 and 5000, a roll of 4500 picks
    /// the second entry. A roll of 9000 picks nothing and leaves _BattleItem untouched.
    /// </summary>
    private void InitBattleItem(CharacterAttribute char_attr, int itemId)
    {
        if (!CommonData.Instance.BattleItemTable.Data.ContainsKey(itemId))
        {
            return;
        }

        var data = CommonData.Instance.BattleItemTable.Data[itemId];

        if (data != null)
        {
            var number = UnityEngine.Random.Range(1, 10000);

            var probability = 0;
            for (int i = 0; i < data.Count; i++)
            {
                probability += data[i].m_iProbability;

                if (probability >= number)
                {
                    char_attr._BattleItem = data[i];

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the visible character. The order is: texture, CharAnimation, clips and events per
    /// pose, ghost cut models when trail is set, trail and drag effects always, CharAnimation.Init,
    /// attack speed when an attribute already exists, and the path finder when a main controller
    /// exists.
    /// </summary>
    private void CreateCharacter(string modelName, int motionId, bool trail = false
        , AnimationHandler.AnimeID[] animationFilter = null
        , List<BscDataType> ignoreEvent = null, List<string> ignoreName = null, bool skipCombineMesh = false)
    {
        if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(modelName))
        {
            var monsterArt = CommonData.Instance.MonsterArtTable.Data[modelName];
            SetupTexture(monsterArt.m_TextureName);
        }

        // 生成模型的額外動態屬性
        var anim = gameObject.AddComponent<CharAnimation>();
        anim.assetModel = assetModel;
        // A filter builds the pose list from only the requested animation ids; otherwise the
        // motion's full pose list is used.
        var poseList = animationFilter != null ? new List<string>() : CommonData.Instance.PoseTable.GetPoseList(motionId);

        if (animationFilter != null)
        {
            foreach (var aniID in animationFilter)
            {
                poseList.Add(CommonData.Instance.PoseTable.GetPoseName((int)aniID, motionId));
            }
        }

        var t = Time.realtimeSinceStartup;

        foreach (var AnimeName in poseList)
        {
            if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(AnimeName))
            {
                continue;
            }

            var fullData = CommonData.Instance.BscData.mFullDataList[AnimeName];
            if (_AddAnimationClip(fullData))
            {
                // ignoreEvent and ignoreName are passed through, so filtered builds bypass the
                // shared event cache.
                _AddAnimationEvent(fullData, ignoreEvent, ignoreName);
            }
        }

        if (debug)
        {
            Debug.Log((useCache ? "++++++++" : "--------") + " " + (Time.realtimeSinceStartup - t));
        }

        if (trail)
        {
            _BindGhost(poseList);
        }

        _BindTrailDrag(poseList);

        anim.Init(charType == CharacterAttribute.CharType.PC, motionId, new Rect(-4, -4, 8, 8));
        // The attribute is present for heroes and monsters because their Init methods add it
        // before calling this.
        if (GetComponent<CharacterAttribute>())
        {
            anim.SetAtkSpeed(GetComponent<CharacterAttribute>()._fAtkSpeed);
        }

        GameObject mainControl = GameObject.FindGameObjectWithTag("main_control");
        if (mainControl)
        {
            TELRIRELMainController telrirelMainController = mainControl.GetComponent<TELRIRELMainController>();
            if (telrirelMainController)
            {
                anim._pPathFinder = telrirelMainController.PathFinder;
            }
        }
    }
    
    /// <summary>
    /// Runs on CDaemon's coroutine runner because this method is static. The callback receives the
    /// new maker, or null when the card id has no row.
    /// </summary>
    public static void Create(int cardInfoId, ABAssetModel assetModel, Action<CharacterMaker> callback, AnimationHandler.AnimeID[] animationFilter = null, bool asyncLoad = false)
    {
        CDaemon.Instance.StartCoroutine(_Create(cardInfoId, assetModel, callback, animationFilter, asyncLoad));
    }

    private static IEnumerator _Create(int cardInfoId, ABAssetModel assetModel, Action<CharacterMaker> callback, AnimationHandler.AnimeID[] animationFilter, bool asyncLoad)
    {
        CharacterMaker charMaker = null;

        // Starts the data load when needed, then polls every frame until the cached data is ready.
        if (!CommonData.Instance.CachedDataLoaded)
        {
            CommonData.Instance.LoadDataFromResource();
            CommonData.Instance.LoadDataFromCache();
        }

        while (!CommonData.Instance.CachedDataLoaded)
        {
            yield return null;
        }

        CardInfo cardInfo = CommonData.Instance.CardInfoTable.Data[cardInfoId];

        if (cardInfo != null)
        {
            // The asset list names the model, the animation bundle for the body, and the texture
            // when the model has an art row.
            var assetList = new List<string> {
                    string.Format("Model/{0}", cardInfo.Appearance.ModelName),
                    string.Format("animation/{0}", cardInfo.Appearance.BodyName) };

            if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(cardInfo.Appearance.ModelName))
            {
                assetList.Add(string.Format("Texture/Model/{0}", CommonData.Instance.MonsterArtTable.Data[cardInfo.Appearance.ModelName].m_TextureName));
            }

            var poseList = animationFilter != null ? new List<string>() : CommonData.Instance.PoseTable.GetPoseList(cardInfo.Appearance.MotionID);
            if (animationFilter != null)
            {
                foreach (var aniID in animationFilter)
                {
                    poseList.Add(CommonData.Instance.PoseTable.GetPoseName((int)aniID, cardInfo.Appearance.MotionID));
                }
            }
            // Appends the animation assets the chosen poses need, so a filtered UI model loads
            // only those.
            TELRIRELMainController.GetAnimationAssetList(assetList, poseList);

            var isLoading = true;
            if (asyncLoad)
            {
                // Only asynchronous loads change this shared setting.
                GameSettings.AsyncLoadCount = 30;
            }

            assetModel.InceptTask(assetList, new ABAssetModel.Listener
            {
                onLoadError = (i, err) => {
                    isLoading = true;
                },
                onLoadComplete = (i) => {
                    // A missing model falls back to a built-in resource, so a maker is still
                    // created.
                    var res = assetModel.GetAsset(cardInfo.Appearance.ModelName);

                    if (res == null)
                    {
                        Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", cardInfo.Appearance.ModelName, cardInfo.ID));
                        res = Resources.Load("Model/n_001_1g");
                    }

                    var obj = Instantiate(res) as GameObject;
                    // Activated so that Awake runs and sets Instance before the callback.
                    if (!obj.activeSelf) obj.SetActive(true);
                    charMaker = obj.AddComponent<CharacterMaker>();
                    // Gives the maker the same asset model that loaded its assets, so later clip
                    // and texture lookups use it.
                    charMaker.assetModel = assetModel;

                    isLoading = false;
                }
            }, asyncLoad);

            // Polls every frame until the completion listener has created the maker.
            while (isLoading)
            {
                yield return null;
            }
        }

        if (callback != null)
        {
            callback(charMaker);
        }
    }

    public ABAssetModel assetModel
    {
        get
        {
            // Cached only once a main controller is found; before that, each read searches by tag
            // again.
            if (_assetModel == null && GameObject.FindGameObjectWithTag("main_control"))
            {
                _assetModel = GameObject.FindGameObjectWithTag("main_control").GetComponent<TELRIRELMainController>().AssetModelObj;
            }

            return _assetModel;
        }
        set
        {
            _assetModel = value;
        }
    }

    /// <summary>
    /// Resets every bone under "Reference 1", or else "Reference", to unit scale, skipping
    /// transforms named "Blob", then sets the root scale to 1.3. It does nothing in big-head mode
    /// or when neither reference child exists.
    /// </summary>
    private void ResetBoneScale()
    {
        if (GameApp.Instance.BigHeadMode)
        {
            return;
        }

        var reference = transform.FindChild("Reference 1") != null ? transform.FindChild("Reference 1") : transform.FindChild("Reference");
        if (reference == null)
        {
            return;
        }

        // The list also includes the reference transform itself. Children of a "Blob" transform
        // are still reset.
        var trans = reference.GetComponentsInChildren<Transform>();
        foreach (var tran in trans)
        {
            if (tran.name == "Blob")
            {
                continue;
            }

            tran.localScale = Vector3.one;
        }

        // Global scale.
        transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
    }

    /// <summary>
    /// Parameter order matches the onSummonCreated call in InitSummon.
    /// </summary>
    public delegate void InitSummonHandler(GameObject obj, int monsterId, bool enemy, int aiId, int boss, bool mainTarget
        , float attr, int nameId, int time, string sfx);

    /// <summary>
    /// Parameter order matches the onNpcCreated call in InitMonster.
    /// </summary>
    public delegate void InitMonsterHandler(GameObject obj, int monsterId, int aiId, int boss, bool mainTarget, float attr, int nameId);

    /// <summary>
    /// Same as the monster handler but without the name id, matching the onNpcReset call in
    /// ResetMonster.
    /// </summary>
    public delegate void ResetMonsterHandler(GameObject obj, int monsterId, int aiId, int boss, bool mainTarget, float attr);
}

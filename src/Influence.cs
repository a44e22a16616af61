/*
 * Builds and applies a character's conditional skill effects during battle, and keeps its computed
 * attributes in step with them. Init, or InitRemotePC for a networked opponent, collects
 * SkillLvInfo entries into groups keyed by their first condition value. Init collects them from
 * teammates, the card itself, equipment, totem, masteries, shields and guild donations. Battle
 * events such as damage, healing, combos, hits, skill use and switching characters then call the
 * matching group. Each apply adds attribute deltas from the card's upgrade calculation and runs
 * function effects such as cure, guts or extra damage. _CaculateCharacterAttr rebuilds base
 * attributes first and then reapplies every group whose HP or scene condition currently holds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Game;

/// <summary>
/// 所有角色效果的接口
/// </summary>
public class Influence : MonoBehaviour
{
	//---SkillEffect
    private enum CoditionType
    {	
		/// <summary>
		/// Condition codes matched against SkillLvInfo.m_Codition[0] and cast to
		/// SkillLvInfo.CoditionType, so each numeric value must stay equal to the one the skill
		/// data and that enum use.
		/// </summary>
		AllPass = 0,

		HP25PCBelow = 10,
		HP40PCBelow = 11,
		HP50PCBelow = 12,
		HP60PCBelow = 13,

		HP100PCOver = 20,
	    HP80PCOver = 21,
		HP60PCOver = 22,
		HP50PCOver = 23,
		HP30PCOver = 24,
		
		Combo50 = 30,
		Combo = 31,

		AtkDamage = 40,
		AtkEnemy = 41,
        HitEnemyHPBelow = 42,
        HitEnemyHPUp = 43,

		ChangePC = 50,

		Guts = 60,

		SceneDayTime = 70,
		SceneCondition = 71,
		SceneLocation = 72,

		HPBelow = 80,

		UseSkill0 = 90,
		UseSkill1 = 91,

		DoSkill0 = 100,
		DoSkill1 = 101,
	}
	
	//---Fields
	private CharacterAttribute	_pCharacterAttribute = null;
	/// <summary>
	/// Animation component of the same GameObject; its InfluSpeed is reset to 1 and then raised or
	/// lowered by attack speed upgrades.
	/// </summary>
	private CharAnimation		_pCharAnimation = null;
	/// <summary>
	/// Battle setup for a local character; null for a remote one, which is what sends attribute
	/// rebuilding through the JSON path instead.
	/// </summary>
	private BattleInputData		_pBattleData = null;
	/// <summary>
	/// Card whose CaculateSkillUpdrade turns a skill and condition into attribute deltas; when it
	/// is null, no attribute effects are applied or removed.
	/// </summary>
	private Card				_pCardData = null;
	
	//---SkillEffect
    private List<InfluenceSkillUnit>                _pInfSkills 		= new List<InfluenceSkillUnit>();
    /// <summary>
    /// Collected skills grouped by m_Codition[0]; a skill sits in exactly one group, and the same
    /// skill added twice appears twice and is applied twice.
    /// </summary>
    private Dictionary<int, List<SkillLvInfo>>      _pInfluences 		= new Dictionary<int, List<SkillLvInfo>>();
	
	/// <summary>
	/// Chooses how _CaculateCharacterAttr rebuilds the base attributes: from battle data when
	/// false, from _sCharAttrJson when true.
	/// </summary>
	private bool _bIsRemotePC = false;
	/// <summary>
	/// Serialized attribute snapshot for a remote character, reloaded on every attribute rebuild.
	/// </summary>
	private string _sCharAttrJson = string.Empty;
	/// <summary>
	/// Latch shared by the hit-enemy and use-skill triggers: once one of them applies an effect, no
	/// further effect from either applies until ChangeFirstAttack clears it.
	/// </summary>
	private bool _iSFirstAttack =false;
	//---Speed
    private float _fSlowAnimation = 1.0f;

    /// <summary>
    /// Slot of this character in battle_data.Characters, passed on to the attribute computation.
    /// </summary>
    private int _iCardIndex = 0;
	/// <summary>
	/// Scale factor passed to CharacterMaker.ComputerPCAttribute on every local rebuild; it is 1
	/// for remote characters.
	/// </summary>
	private float _powerCompensation = 1f;
	/// <summary>
	/// Starts at 1 and rises by one for each threshold that the first donation entry's experience
	/// reaches; guild effects whose OpenLevel exceeds it are not added.
	/// </summary>
	int guildLevel = 1;
	/// <summary>
	/// Donation experience for each entry of DonateIDList, in that list's order, with 0 for entries
	/// the player has not donated to.
	/// </summary>
	List<int> guild_SkillLevel = new List<int>();
	int guildExp;

    /// <summary>
    /// Exposes the live grouping itself, so changes made through it affect later applies.
    /// </summary>
    public Dictionary<int, List<SkillLvInfo>> Influences
    {
        get
        {
            return _pInfluences;
        }
    }
    /// <summary>
    /// Donation progress persisted per account in PlayerPrefs as a flat comma list alternating
    /// donate ID and experience, for example "3,120,5,40".
    /// </summary>
    public static string GuildKeysValue {
        get { 
            string str = string.Empty;

            // Returns an empty string when nothing has been stored, which Init treats as no saved
            // donation data.
            str = PlayerPrefs.GetString(GameApp.Instance.SelfData.AccountID + "_FG_GuildKeys", string.Empty);

            return str;
        }
        set
        {
            // Writes only when LoginPage.portalAccountId is nonzero; otherwise the assignment is
            // silently dropped.
            if (LoginPage.portalAccountId != 0) {
                PlayerPrefs.SetString(GameApp.Instance.SelfData.AccountID + "_FG_GuildKeys", value);
            }
        }
    }

	//---Methods
	//Install Begin
	public void 			Init( CharacterAttribute pc_attr, BattleInputData battle_data, int card_index, float powerCompensation = 1f )
	{
		// Sets up a local character and gathers every effect source into _pInfluences. The order
		// matters: the group lists keep insertion order, and apply calls walk them in that order.
		_pCharacterAttribute = pc_attr;
		_pCharAnimation = GetComponent<CharAnimation>();
		_pBattleData	= battle_data;
		_pCardData		= battle_data.Characters[card_index];
		_iCardIndex		= card_index;
		_powerCompensation = powerCompensation;

        // Only slots 0 to 2 contribute to each other; a character in slot 3 receives no teammate
        // effects.
        if (card_index != 3)
        {
            for (int i = 0; i != 3; ++i)
            {
                // Skips its own slot, which is added below with GetInfluenceSkillList(false), and
                // skips empty slots.
                if (i == card_index || battle_data.Characters[i] == null)
                    continue;
                List<SkillLvInfo> temp_list = battle_data.Characters[i].GetInfluenceSkillList(true);
                for (int j = 0; j < temp_list.Count; j++)
                    _AddInfluence(temp_list[j]);
            }
        }

        // The character's own effects; teammates above use the true flag of the same list call.
        List<SkillLvInfo> skill_list = battle_data.Characters[card_index].GetInfluenceSkillList(false);
        for( int i=0; i<skill_list.Count; ++i )
            _AddInfluence(skill_list[i]);

        // Equipment entries are IDs looked up in the album; unknown IDs give null and are skipped.
        if (battle_data.Characters[card_index].EquipmentList != null)
        {
			for (int i = 0; i < battle_data.Characters[card_index].EquipmentList.Length; i++)
			{
				Card temp_card = FightingFormula.GetCardInAlbumByID(battle_data.Characters[card_index].EquipmentList[i]);
				if (temp_card == null)
					continue;
				// Asks each equipment card for eight effect slots; slots with no effect return
				// null, which _AddInfluence ignores.
				for (int m = 0; m < 8; m++)
				{
					_AddInfluence(temp_card.GetEquipSkillLevelInfo(m, _pCardData.BaseInfoID, i));
				}
			}
        }


		_AddInfluence( battle_data.Characters[card_index].GetTotemSkillLevelInfo() );
		// Mastery effects are chosen by the character's camp.
		foreach (var item in PlayerData.Instance.getMasteriesSkillInfluence(battle_data.Characters[card_index].Info.Camp))
		{
			_AddInfluence(item);
		}
		
		List<SkillLvInfo> shield_skill_list = _pCardData.GetShieldSkillLevelInfo();
		for( int i=0; i<shield_skill_list.Count; ++i )
			_AddInfluence(shield_skill_list[i]);


        // Rebuilds donateExpDic from the saved pairs, so a non-empty saved value replaces any
        // dictionary already on the battle data.
        if (GuildKeysValue != string.Empty)
        {
			
            battle_data.donateExpDic = new Dictionary<int, int>();

			string[] str2Array = GuildKeysValue.Split(new char[] { ',' });
			// Reads two items per step. With an odd item count, the last step indexes past the
			// array and throws; a non-numeric item makes int.Parse throw; a repeated ID makes
			// Dictionary.Add throw.
			for (int i = 0; i < str2Array.Length; i += 2)
			{
				battle_data.donateExpDic.Add(int.Parse(str2Array[i]), int.Parse(str2Array[i + 1]));
			}
        }

        if (battle_data.donateExpDic != null)
        {
			
			// Lines up donation experience with DonateIDList so that guild_SkillLevel[i] belongs
			// to ids[i].
			GuildTable.GuildDonateData temp_data = new GuildTable.GuildDonateData();
			var ids = CommonData.Instance.GuildDonateDataTable.DonateIDList;
			for (int i = 0; i < ids.Count; i++)
			{
				temp_data = CommonData.Instance.GuildDonateDataTable.Data[ids[i]];
				if (battle_data.donateExpDic.ContainsKey(temp_data.ID))
				{
					guild_SkillLevel.Add(battle_data.donateExpDic[temp_data.ID]);
				}
				else
				{
					guild_SkillLevel.Add(0);
				}
			}

			// Guild level comes from the first listed donation entry only, walking the thresholds
			// in row 300101 from index 1. For example, with thresholds 100, 300 and 600 and
			// experience 350, the level rises past 100 and 300 and stops at 600, which gives 3.
			guildExp = guild_SkillLevel[0];
			for (int j = 1; j < CommonData.Instance.MoreNumTable.Data[300101].m_data.Count; j++)
			{
				if (guildExp - CommonData.Instance.MoreNumTable.Data[300101][j] < 0)
					break;
				guildLevel++;
			}


			int level = 1;
			for (int i = 0; i < ids.Count; i++)
			{
				level = 1;
				temp_data = CommonData.Instance.GuildDonateDataTable.Data[ids[i]];
				// Each unlocked donation effect gets its own level from its experience, counted
				// the same way against the same thresholds and starting again at 1.
				if (guildLevel >= temp_data.OpenLevel)
				{
					for (int j = 1; j < CommonData.Instance.MoreNumTable.Data[300101].m_data.Count; j++)
					{
						if (guild_SkillLevel[i] < CommonData.Instance.MoreNumTable.Data[300101][j])
							break;
						level++;
					}
					// In a guild battle every unlocked effect is added; otherwise only entries
					// with Type 5 or lower are added.
					if (GameApp.Instance.SelfData.IsGuildBattle)
						_AddInfluence(CommonData.Instance.SkillLvTable.GetLvInfo(temp_data.Effect, level));
					else if (temp_data.Type <= 5)
						_AddInfluence(CommonData.Instance.SkillLvTable.GetLvInfo(temp_data.Effect, level));
				}
			}
		}

		// Serializes donateExpDic back into the alternating "id,value" format, with no trailing
		// comma after the last value, and saves it through GuildKeysValue.
		string str = string.Empty;
		List<int> temp_GuildKey = new List<int>();
		if (battle_data.donateExpDic != null)
			temp_GuildKey = battle_data.donateExpDic.Keys.ToList();
		// When donateExpDic is null the key list stays empty, so an empty string is written.
		for(int i =0;i< temp_GuildKey.Count; i++)
		{
			str += temp_GuildKey[i] + ",";
			if (i == temp_GuildKey.Count - 1)
			{
				str += _pBattleData.donateExpDic[temp_GuildKey[i]];
			}
			else
				str += _pBattleData.donateExpDic[temp_GuildKey[i]] + ",";
		}
		
		// Saving happens on every Init, so a value parsed above is written back in dictionary key
		// order.
		GuildKeysValue = str;
		//HACK:提前使用含有这些条件的技能
		if (TELRIRELMainController.multiplayer && Pvp.IsUsingWifi)
		{
			// In multiplayer over WiFi the initial conditions are deferred to
			// ApplyInitInfluenceAfterRPCCreateRemotePlayer.
			return;
		}
		// Applies the always-on group and the groups for a character at full health; HP is not
		// checked here.
		_ApplyInfluence( CoditionType.AllPass );
		_ApplyInfluence( CoditionType.HP100PCOver );
		_ApplyInfluence( CoditionType.HP80PCOver );
		_ApplyInfluence( CoditionType.HP60PCOver );
	}

	/// <summary>
	/// HACK: 多人模式下，使用含有以下条件的技能
	/// </summary>
	public void ApplyInitInfluenceAfterRPCCreateRemotePlayer()
	{
		// Runs only in the multiplayer WiFi case in which Init returned early, so the initial
		// groups are applied once in either mode.
		if (!TELRIRELMainController.multiplayer || !Pvp.IsUsingWifi)
		{
			return;
		}
		_ApplyInfluence( CoditionType.AllPass );
		_ApplyInfluence( CoditionType.HP100PCOver );
		_ApplyInfluence( CoditionType.HP80PCOver );
		_ApplyInfluence( CoditionType.HP60PCOver );

		// Refills HP after the deferred applies, which may have raised MaxHP.
		_pCharacterAttribute.HP = _pCharacterAttribute.MaxHP;
	}

	/// <summary>
	/// Sets up a networked opponent. Effects come from the skill-ID-to-level map on its attributes
	/// rather than from battle data, and _CaculateCharacterAttr will reload attributes from
	/// charAttrJson.
	/// </summary>
	public void 			InitRemotePC( CharacterAttribute pc_attr, int cardinfoID, string charAttrJson )
	{
		_pCharacterAttribute = pc_attr;
		_pCharAnimation	 	 = GetComponent<CharAnimation>();
		_pBattleData        = null;
        _pCardData          = MainUIGeneral.GenerateDefaultCard(cardinfoID, false);
		_iCardIndex			= 0;
		_bIsRemotePC		= true;
		_sCharAttrJson		= charAttrJson;
		_powerCompensation  = 1f;
		//HACK: 塞影响效果	
		foreach (var dicItem in pc_attr.infIdLv)
		{
			// IDs or levels that the table cannot resolve return null and are skipped.
			SkillLvInfo skillLvInfo = CommonData.Instance.SkillLvTable.GetLvInfo(dicItem.Key, dicItem.Value);
			if (skillLvInfo!=null)
			{
				_AddInfluence(skillLvInfo);
			}
		}
		//---默认条件
		_ApplyInfluence( CoditionType.AllPass );
		_ApplyInfluence( CoditionType.HP100PCOver );
		_ApplyInfluence( CoditionType.HP80PCOver );
		_ApplyInfluence( CoditionType.HP60PCOver );
	}
	//Install End
	
	private void			_AddInfluence( SkillLvInfo skill_info )
	{
		// Null entries are ignored, which lets callers pass table lookups that may be empty
		// without checking.
		if( skill_info != null )
		{
            // Only the first condition value picks the group; later values are thresholds or
            // parameters that each trigger reads itself.
            int ctype = skill_info.m_Codition[0];
            if( _pInfluences.ContainsKey(ctype) == false )
                _pInfluences.Add(ctype, new List<SkillLvInfo>());
			_pInfluences[ctype].Add(skill_info);
		}
	}
	
	//---Speed
	private void			SlowAnimation( float speed )
	{
		// Multiplier handed to every active timed effect on each frame.
		_fSlowAnimation = speed;
	}
	//---Speed
	
	//Working Begin
	private void			Update()
	{
		//---SkillEffect
		if( _pInfSkills.Count > 0 )
		{
			// Advances each active timed effect and removes finished ones after calling their
			// Remove.
			for( int i=0; i!=_pInfSkills.Count; ++i )
            {
                _pInfSkills[i].Update(_fSlowAnimation);
                if( _pInfSkills[i].IsCompleted() == true )
				{
                    _pInfSkills[i].Remove();
                    _pInfSkills.RemoveAt(i);
					// Steps the index back so that the element shifted into slot i is not skipped.
					--i;
				}
			}
		}
	}
	
    /// <summary>
    /// Hands this component to MRelease when the GameObject is destroyed.
    /// </summary>
    private void            OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
	//Working End
	
	//Events
	//------------------------------------------
	public void 			OnDamage( int damage )
	{
		// Compares the HP ratio before and after adding damage to HP, so the amount is a signed HP
		// change: OnCure forwards negative values here.
		float percent = _pCharacterAttribute.HP / (float)_pCharacterAttribute.MaxHP;
		// Projected ratio; for example, HP 500 of 1000 with damage 200 gives percent 0.5 and
		// next_pct 0.7.
		float next_pct = (_pCharacterAttribute.HP + damage) / (float)_pCharacterAttribute.MaxHP;
		
		//---Check Influence Removed
		if( _pCharacterAttribute.HP + damage >= _pCharacterAttribute.MaxHP )
			_RemoveInfluence(CoditionType.HP100PCOver);
		// Each threshold check below fires only when the ratio moves from under the threshold to
		// at or above it.
		if( next_pct >= 0.8f && percent < 0.8f )
			_RemoveInfluence(CoditionType.HP80PCOver);
		if( next_pct >= 0.6f && percent < 0.6f )
			_RemoveInfluence(CoditionType.HP60PCOver);
		if( next_pct >= 0.5f && percent < 0.5f )
			_RemoveInfluence(CoditionType.HP50PCOver);
		if( next_pct >= 0.3f && percent < 0.3f )
			_RemoveInfluence(CoditionType.HP30PCOver);
		if( next_pct >= 0.25f && percent < 0.25f )
			_ApplyInfluence(CoditionType.HP25PCBelow);
		if( next_pct >= 0.4f && percent < 0.4f )
			_ApplyInfluence(CoditionType.HP40PCBelow);
		if( next_pct >= 0.5f && percent < 0.5f )
			_ApplyInfluence(CoditionType.HP50PCBelow);
		if( next_pct >= 0.6f && percent < 0.6f )
			_ApplyInfluence(CoditionType.HP60PCBelow);

		//---Outcome
		if( _pCharacterAttribute.HP == 0 )
			_OnPCDead();

		//---Update Attribute of PC
		_CaculateCharacterAttr();
		// Rebuilding attributes can change MaxHP and TotalSP, so HP, SP and DS are clamped again,
		// and MaxSP is derived from TotalSP, after the rebuild.
		_pCharacterAttribute.HP = Mathf.Clamp(_pCharacterAttribute.HP, 0, _pCharacterAttribute.MaxHP);
		_pCharacterAttribute.MaxSP = FightingFormula.ComputeMaxSP(_pCharacterAttribute.TotalSP);
		_pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP, 0, _pCharacterAttribute.MaxSP);
        _pCharacterAttribute.DS = Mathf.Clamp(_pCharacterAttribute.DS, 0, _pCharacterAttribute.MaxDS);
	}

	//------------------------------------------
	public void				OnAtkDamage( int atk_damage )
	{
		//---SuckBlood
		int effect_id = (int)CoditionType.AtkDamage;
		// Only effects in the AtkDamage group can drain; other function IDs in that group are not
		// run here.
		if( _pInfluences.ContainsKey(effect_id) == true )
		{
			foreach( SkillLvInfo info in _pInfluences[effect_id] )
			{
				foreach( SkillLvInfo.Function func in info.m_Function )
                {
					// Each SuckBlood function in the group heals from the same dealt damage, so
					// several drains stack.
					if( func.id == (int)SkillFunc.SuckBlood )
						_SuckBlood(func, info.m_Target, atk_damage);
                }
			}
		}
	}

	//------------------------------------------
	public void				OnCure( int add_hp )
    {
        // At 70% HP or more, Guts timers are stripped from every player, not just this one.
        float percent = _pCharacterAttribute.HP / (float)_pCharacterAttribute.MaxHP;
        if (percent >= 0.7f)
        {
            var mainGo = GameObject.FindGameObjectWithTag("main_control");
            var amc = mainGo.GetComponent<TELRIRELMainController>();
            // ProcessPlayer visits each player; the loop steps its index back after each removal
            // so no timer is skipped.
            amc.ProcessPlayer((player) => 
            {
                var ifc = player.GetComponent<Influence>();
                var skill = ifc._pInfSkills;
                for (int i = 0; i < skill.Count; i++)
			    {
				    if (skill[i].IsGuts() == true)
				    {
					    skill.RemoveAt(i);
					    --i;
				    }
			    }
            });
		    
        }
        // Zero needs no rebuild; negative changes take the damage path with its threshold checks.
        if (add_hp == 0)
            return;

        // This positive branch does not clamp DS, unlike OnDamage and OnRevive.
        if (add_hp < 0)
            OnDamage(add_hp);
        else
        {
			//---Update Attribute of PC
			_CaculateCharacterAttr();
			_pCharacterAttribute.HP = Mathf.Clamp(_pCharacterAttribute.HP, 0, _pCharacterAttribute.MaxHP);
			_pCharacterAttribute.MaxSP = FightingFormula.ComputeMaxSP(_pCharacterAttribute.TotalSP);
			_pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP, 0, _pCharacterAttribute.MaxSP);
        }
	}

	//------------------------------------------
    public void             OnRevive()
    {
		//---Update Attribute of PC
		_CaculateCharacterAttr();
		// Clamping follows the rebuild because the rebuild may have changed the maxima.
		_pCharacterAttribute.HP = Mathf.Clamp(_pCharacterAttribute.HP, 0, _pCharacterAttribute.MaxHP);
		_pCharacterAttribute.MaxSP = FightingFormula.ComputeMaxSP(_pCharacterAttribute.TotalSP);
		_pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP, 0, _pCharacterAttribute.MaxSP);
        _pCharacterAttribute.DS = Mathf.Clamp(_pCharacterAttribute.DS, 0, _pCharacterAttribute.MaxDS);
    }

	//------------------------------------------
	public void				On50Combo()
	{
		// Applies the Combo50 group with no count check; OnCombo handles the interval-based Combo
		// group.
		_ApplyInfluence( CoditionType.Combo50 );
	}



	//------------------------------------------
	public void					OnChangePC()
	{
		//---Update Attribute of PC
		_CaculateCharacterAttr();
		
		// Applied after the rebuild so that its deltas sit on top of fresh attributes rather than
		// being replaced.
		_ApplyInfluence( CoditionType.ChangePC );
		
		// HP is clamped to at least 1 here, so switching in never leaves the character at zero.
		_pCharacterAttribute.HP = Mathf.Clamp(_pCharacterAttribute.HP, 1, _pCharacterAttribute.MaxHP);
		_pCharacterAttribute.MaxSP = FightingFormula.ComputeMaxSP(_pCharacterAttribute.TotalSP);
		_pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP, 0, _pCharacterAttribute.MaxSP);
	}

	//------------------------------------------
	public void UsingSkill0()
	{
		_ApplyInfluence(CoditionType.DoSkill0);
	}

	/// <summary>
	/// Counterpart of UsingSkill0 for the second skill's condition group.
	/// </summary>
	public void UsingSkill1()
	{
		_ApplyInfluence( CoditionType.DoSkill1 );
	}
	
	//------------------------------------------
	void					_OnPCDead()
	{
        // While the game is still loading, a death is ignored completely.
        GameObject go_main = GameObject.FindGameObjectWithTag("main_control");
        TELRIRELMainController amc = null;
        if (go_main)
        {
		    amc = go_main.GetComponent<TELRIRELMainController>();
		    if (amc != null && !amc.IsLoadGameCompleted)
                return;
        }
		// The first active Guts timer found decides the outcome. If its OnGutsState reports true,
		// HP is set back to 1, and in either case no Guts groups are triggered.
		foreach( InfluenceSkillUnit inf_skill in _pInfSkills )
		{
			if( inf_skill.IsGuts() == true )
			{
				if( inf_skill.OnGutsState() == true )
					_pCharacterAttribute.HP = 1;
				return;
			}
		}

        // With no Guts timer running, every player's Guts group is applied, which may start new
        // Guts timers through _GutsInfluence.
        amc.ProcessPlayer((player)=>
        {
            player.GetComponent<Influence>()._ApplyInfluence(CoditionType.Guts);
        });
		
	}

	//------------------------------------------
	private void            _CaculateCharacterAttr()
	{
		//---HP
		bool[] hp_type = new bool[9];
		// The HP bands are read before the rebuild below, because that rebuild may replace HP and
		// MaxHP. For example, 450 of 1000 gives 0.45, which sets the 30%-over, 60%-below and
		// 50%-below flags only.
		float percent = _pCharacterAttribute.HP / (float)_pCharacterAttribute.MaxHP;
		if( _pCharacterAttribute.HP >= _pCharacterAttribute.MaxHP ) 
			hp_type[0] = true;
		if( percent >= 0.8f )
			hp_type[1] = true;
		if( percent >= 0.6f )
			hp_type[2] = true;
		if( percent <= 0.25f )
			hp_type[3] = true;
		if( percent >= 0.5f )
			hp_type[4] = true;
		if( percent >= 0.3f )
			hp_type[5] = true;
		if( percent <= 0.6f )
			hp_type[6] = true;
		if( percent <= 0.5f )
			hp_type[7] = true;
		if( percent <= 0.4f )
			hp_type[8] = true;
		
		// Local characters recompute from battle data; remote ones reset and reload their JSON
		// snapshot.
		if( _bIsRemotePC == false )
			CharacterMaker.ComputerPCAttribute(_pCharacterAttribute, _pBattleData, _iCardIndex, _pCharacterAttribute._bTeamAttr, _powerCompensation);
		else
		{
            _pCharacterAttribute.ResetAttribute();
            Debug.Log("influence: " + _sCharAttrJson);
            _pCharacterAttribute.FromJson(_sCharAttrJson);

		}

        // Friend characters get fixed high defence and resistances, except in the listed battle
        // modes.
        if (_pCharacterAttribute.IsFriend && !Pvp.IsRankBattle1 && !Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsExpedition && !Pvp.IsRealTime && !Pvp.IsEscort)
		{
			_pCharacterAttribute.Defence = 100000;
			_pCharacterAttribute.HitBackResistace = 1000;
			_pCharacterAttribute.HitUpResistace = 1000;
			_pCharacterAttribute.EarthShockResistace = 1000;
			_pCharacterAttribute.NoiseResistace = 1000;
			_pCharacterAttribute.FireResistace = 1000;
			_pCharacterAttribute.SleepResistace = 1000;
		}
		//---Speed: reset _fInfluSpeed
		_pCharAnimation.InfluSpeed = 1.0f;
		// Speed multipliers go back to 1 so that the upgrades applied next add onto a clean base
		// instead of stacking on earlier values.
		_pCharacterAttribute._fMoveSpeedI = 1;
		
		// Scene groups go first, then AllPass, then the HP bands, and HPBelow last.
		_CheckSceneCondition();
		
		//---Apply Condition
		_ApplyInfluence( CoditionType.AllPass );	//Necessery for Scene
		// Band index to condition: 0 full, 1 80% over, 2 60% over, 3 25% below, 4 50% over, 5 30%
		// over, 6 60% below, 7 50% below, 8 40% below.
		for( int i=0; i!=9; ++i )
        {
			if( hp_type[i] == false )
				continue;
			else if( i == 0 )
				_ApplyInfluence(CoditionType.HP100PCOver);
			else if( i == 1 )
				_ApplyInfluence(CoditionType.HP80PCOver);
			else if( i == 2 )
				_ApplyInfluence(CoditionType.HP60PCOver);
			else if( i == 3 )
				_ApplyInfluence(CoditionType.HP25PCBelow);
			else if( i == 4 )
				_ApplyInfluence(CoditionType.HP50PCOver);
			else if( i == 5 )
				_ApplyInfluence(CoditionType.HP30PCOver);
			else if( i == 6 )
				_ApplyInfluence(CoditionType.HP60PCBelow);
			else if( i == 7 )
				_ApplyInfluence(CoditionType.HP50PCBelow);
			else if( i == 8 )
				_ApplyInfluence(CoditionType.HP40PCBelow);
        }
		// Passes the pre-rebuild ratio so that each HPBelow skill compares it with its own
		// threshold.
		_ApplyInfluence(CoditionType.HPBelow, percent);
	}
	
    /// <summary>
    /// Runs the AtkEnemy group against the hit object, which is what lets AdditionDmg functions in
    /// it deal damage to that target.
    /// </summary>
    public void             OnAttackAdditionDmg(GameObject pTargetObj)
    {
        _ApplyInfluence(CoditionType.AtkEnemy, pTargetObj);
    }
	
	public void				OnCombo( int combo )
	{
		// Applies a Combo skill each time the count is a multiple of its m_Codition[1]; with 10,
		// counts 10, 20 and 30 trigger it. A zero interval throws DivideByZeroException.
		int ctype = (int)CoditionType.Combo;
		if( _pInfluences.ContainsKey(ctype) == true )
		{
			foreach( SkillLvInfo info in _pInfluences[ctype] )
			{
                if (info.m_Codition[0] == ctype && combo % info.m_Codition[1] == 0)
					_ApplyInfluence(info, CoditionType.Combo, null);
			}
		}
	}
	
    /// <summary>
    /// hp_percent is a 0 to 1 ratio compared with thresholds stored in thousandths; 300 means 0.3.
    /// </summary>
    public void        ApplyHitEnemyInfluence( float hp_percent )
    {
        int ctype = (int)CoditionType.HitEnemyHPBelow;
        if (_pInfluences.ContainsKey(ctype) == true)
        {
            foreach (SkillLvInfo info in _pInfluences[ctype])
            {
                // The latch is checked for every entry, so at most one hit-enemy effect applies
                // per latch cycle, whichever qualifies first.
                if (info.m_Codition[0] == ctype && hp_percent < info.m_Codition[1]*0.001f && _iSFirstAttack == false)
                {
                    _ApplyInfluence(info, CoditionType.HitEnemyHPBelow, null);
					// Setting the latch also blocks the HitEnemyHPUp loop below and
					// ApplySkillInfluence until it is cleared.
					_iSFirstAttack = true;
                }
                    
            }
        }

        // Same scheme with a strict greater-than test; equal ratios meet neither condition.
        ctype = (int)CoditionType.HitEnemyHPUp;
        if (_pInfluences.ContainsKey(ctype) == true)
        {
            foreach (SkillLvInfo info in _pInfluences[ctype])
            {
                if (info.m_Codition[0] == ctype && hp_percent > info.m_Codition[1] * 0.001f && _iSFirstAttack == false)
                {
                    _ApplyInfluence(info, CoditionType.HitEnemyHPUp, null);
					_iSFirstAttack = true;
                }
                    
            }
        }
    }

    /// <summary>
    /// Picks the UseSkill0 group for Skill0 and the UseSkill1 group for any other skill type.
    /// </summary>
    public void ApplySkillInfluence(SkillType skillType)
    {
        int ctype = ((skillType == SkillType.Skill0) ? (int)CoditionType.UseSkill0 : (int)CoditionType.UseSkill1);
        if (_pInfluences.ContainsKey(ctype) == true)
        {
            foreach (SkillLvInfo info in _pInfluences[ctype])
            {
                // Only the first entry can apply while the latch is clear; the latch is set after
                // the first iteration even when that entry applies nothing.
                if(_iSFirstAttack == false)
                    _ApplyInfluence(info, (CoditionType)ctype, null);
				_iSFirstAttack = true;
            }
        }
    }

	
	/// <summary>
	/// Rebuilds and clamps the same way as OnRevive, for callers that need attributes recomputed
	/// without an HP event.
	/// </summary>
	public void				ResetInfluence()
	{
		//---Update Attribute of PC
		_CaculateCharacterAttr();
		_pCharacterAttribute.HP = Mathf.Clamp(_pCharacterAttribute.HP, 0, _pCharacterAttribute.MaxHP);
		_pCharacterAttribute.MaxSP = FightingFormula.ComputeMaxSP(_pCharacterAttribute.TotalSP);
		_pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP, 0, _pCharacterAttribute.MaxSP);
        _pCharacterAttribute.DS = Mathf.Clamp(_pCharacterAttribute.DS, 0, _pCharacterAttribute.MaxDS);
	}
	
	//********************************
	//Apply Functions
	//********************************
	private void			_ApplyInfluence( CoditionType type )
	{
		// A missing group is a no-op; every entry of the group applies, with no target object.
		int ctype = (int)type;
        if( _pInfluences.ContainsKey(ctype) == true )
		{
            foreach( SkillLvInfo info in _pInfluences[ctype] )
				_ApplyInfluence(info, type, null);
		}
	}

	/// <summary>
	/// Compares each scene skill's m_Codition[1] with the main controller's current scene value.
	/// Nothing is applied when no main controller is found.
	/// </summary>
	private void			_CheckSceneCondition()
	{
        GameObject go_main = GameObject.FindGameObjectWithTag("main_control");
        if (go_main)
        {
            TELRIRELMainController abc = go_main.GetComponent<TELRIRELMainController>();
            if (abc != null)
            {
                // The day-time group applies skills whose m_Codition[1] equals the controller's
                // SceneDayTime.
                int ctype = (int)CoditionType.SceneDayTime;
                if (_pInfluences.ContainsKey(ctype) == true)
                {
                    foreach (SkillLvInfo info in _pInfluences[ctype])
                    {
                        // The value is compared by exact equality; skills that match no value for
                        // the current scene are not applied.
                        if (info.m_Codition[1] == abc.SceneDayTime)
                            _ApplyInfluence(info, CoditionType.SceneDayTime, null);
                    }
                }
                ctype = (int)CoditionType.SceneCondition;
                if (_pInfluences.ContainsKey(ctype) == true)
                {
                    foreach (SkillLvInfo info in _pInfluences[ctype])
                    {
                        if (info.m_Codition[1] == abc.SceneCondition)
                            _ApplyInfluence(info, CoditionType.SceneDayTime, null);
                    }
                }
                ctype = (int)CoditionType.SceneLocation;
                if (_pInfluences.ContainsKey(ctype) == true)
                {
                    foreach (SkillLvInfo info in _pInfluences[ctype])
                    {
                        if (info.m_Codition[1] == abc.SceneLocation)
                            _ApplyInfluence(info, CoditionType.SceneDayTime, null);
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// HPBelow skills hold thresholds in thousandths. A ratio of 0.45 becomes 450, which applies a
	/// skill with threshold 500 but not one with 400.
	/// </summary>
	private void			_ApplyInfluence( CoditionType type, float parameter )
	{
		int ctype = (int)type;
        if( _pInfluences.ContainsKey(ctype) == true )
		{
            foreach( SkillLvInfo info in _pInfluences[ctype] )
			{
				// The cast truncates, so 0.4999 becomes 499.
				if( info.m_Codition[0] == (int)CoditionType.HPBelow &&
                    (int)(parameter*1000) <= info.m_Codition[1] )
					_ApplyInfluence(info, type, null);
			}
		}
	}
	
	/// <summary>
	/// Passes the hit object through to every entry of the group, so AdditionDmg functions have a
	/// target.
	/// </summary>
	private void			_ApplyInfluence( CoditionType type, GameObject pTargetObj )
	{
		int ctype = (int)type;
        if (_pInfluences.ContainsKey(ctype) == true)
		{
            foreach (SkillLvInfo info in _pInfluences[ctype])
				_ApplyInfluence(info, type, pTargetObj);
		}
	}
	
	/// <summary>
	/// Attribute deltas are applied before function effects, so a cure or SP effect sees the
	/// upgraded maxima.
	/// </summary>
	private void			_ApplyInfluence( SkillLvInfo skill_info, CoditionType type, GameObject pTargetObj )
	{
		//---Attribute Influence
		_AttributeInfluence( skill_info, skill_info.m_Target, type );
		
		//---Others
        foreach (SkillLvInfo.Function func in skill_info.m_Function)
        {
            // Only these five function IDs act here; SuckBlood is run from OnAtkDamage, and other
            // IDs are ignored.
            if ((SkillFunc)func.id == SkillFunc.Cure)
                _CureInfluence(func, skill_info.m_Target);
            else if ((SkillFunc)func.id == SkillFunc.Resist)
                _DefInfluence(func, skill_info.m_Target, (int)DefType.DefMagic);
            else if ((SkillFunc)func.id == SkillFunc.Guts)
                _GutsInfluence(func, skill_info.m_Target);
            else if ((SkillFunc)func.id == SkillFunc.SPLighten)
                _SPLighten(func, skill_info.m_Target);
            else if ((SkillFunc)func.id == SkillFunc.AdditionDmg)
                _AdditionDmgInfluence(func, pTargetObj);
        }
	}

	/// <summary>
	/// Adds this skill's upgrade to the attributes. The target argument is not checked, so the
	/// deltas always land on this character.
	/// </summary>
	private void			_AttributeInfluence( SkillLvInfo skillinfo, int target, CoditionType type )
	{
		if( _pCardData != null )
		{
			Card 				card 		= _pCardData;
            // The local condition enum is cast by number, which is why the two enums' values have
            // to agree.
            SkillLvInfo.CoditionType col_type = (SkillLvInfo.CoditionType) type;

            // The same skill and condition must give the same upgrade in _RemoveAttributeInfluence
            // for that removal to undo this one exactly.
            CardDataUpgrade upgrade = card.CaculateSkillUpdrade(skillinfo, col_type);

			// MaxHP gains are scaled by the global HeroHpUp setting; the removal path scales them
			// the same way.
			_pCharacterAttribute.MaxHP 			+= upgrade.m_HealthPoint * GameSettings.Instance.HeroHpUp;
			_pCharacterAttribute.Atk 			+= upgrade.m_AttackValue;
			_pCharacterAttribute.Int 			+= upgrade.m_IntValue;
			_pCharacterAttribute.TotalSP		+= upgrade.m_SkillPoint;
			//---DS
			_pCharacterAttribute._fDSRate[0] 	+= upgrade.m_DSRate[0];
			_pCharacterAttribute._fDSRate[1] 	+= upgrade.m_DSRate[1];
            _pCharacterAttribute._fDSTimeRate   += upgrade.m_DSTimeRate;
			_pCharacterAttribute._fDSAddRate[0] += upgrade.m_DSAddRate[0];
			_pCharacterAttribute._fDSAddRate[1] += upgrade.m_DSAddRate[1];
			//---Atk
			_pCharacterAttribute._fAtkRate 		+= upgrade.m_AttackRate;
			// Random-rate entries are keyed by skill ID and only the first is kept, so reapplying
			// a skill does not stack them, while the additive fields around them do stack.
			if( _pCharacterAttribute._fAtkRandRate.ContainsKey(skillinfo.m_ID) == false )
				_pCharacterAttribute._fAtkRandRate.Add(skillinfo.m_ID, upgrade.m_AttackRandRate);
			// Damage-taken style rates are reduced by the upgrade rather than increased; the
			// removal path adds them back.
			_pCharacterAttribute._fDamageRate 	-= upgrade.m_DamageRate;
			_pCharacterAttribute._fShieldAtkRate 	+= upgrade.m_ShieldAtkRate;
			_pCharacterAttribute._fShieldDamageRate 	-= upgrade.m_ShieldDamageRate;
			_pCharacterAttribute._fAtkSPRate			+= upgrade.m_AtkSPRate;
			_pCharacterAttribute._fDamageSPRate			+= upgrade.m_HurtSPRate;
			_pCharacterAttribute._fUseSPRate			-= upgrade.m_UseSPRate;
			_pCharacterAttribute._fSaveSPRate			+= upgrade.m_SaveSPRate;
			_pCharacterAttribute._fEvade				+= upgrade.m_Evade;
			// Critical entries also keep only the first value for each skill ID.
			if( _pCharacterAttribute._fCritical.ContainsKey(skillinfo.m_ID) == false )
				_pCharacterAttribute._fCritical.Add(skillinfo.m_ID, upgrade.m_Critical);
			_pCharacterAttribute._fHitShieldRate	+= upgrade.m_HitShieldRate;
			_pCharacterAttribute._fHitShieldValue[0]	+= upgrade.m_HitShieldValue[0];

			// Each camp slot of the damage-taken rates is reduced, while attack camp rates are
			// increased.
			_pCharacterAttribute._fDefDazeRateI	+= upgrade.m_DefDazetRate;

			//---CampRate
			for( int i=0; i<_pCharacterAttribute._fCampRate.Length; ++i )
				_pCharacterAttribute._fCampRate[i] 		-= upgrade.m_CampRate[i];
			//---CampAtkRate
			for( int i=0; i<_pCharacterAttribute._fAtkCampRate.Length; ++i )
				_pCharacterAttribute._fAtkCampRate[i] 		+= upgrade.m_CampAtkRate[i];
			//---CampAtkRandRate
			for( int i=0; i<upgrade.m_CampAtkRandRate.Length; ++i )
			{
				// Per-camp random attack bonuses are created lazily and kept once for each skill
				// ID, like the single-value dictionaries.
				if( _pCharacterAttribute._fAtkRandCampRate.ContainsKey(i) == false )
					_pCharacterAttribute._fAtkRandCampRate.Add(i, new Dictionary<int, float>());
				if( _pCharacterAttribute._fAtkRandCampRate[i].ContainsKey(skillinfo.m_ID) == false )
					_pCharacterAttribute._fAtkRandCampRate[i].Add(skillinfo.m_ID, upgrade.m_CampAtkRandRate[i]);
			}
			//---CampCriticalRate
			for( int i=0; i<upgrade.m_CampCriticalRate.Length; ++i )
			{
				if( _pCharacterAttribute._fCriticalCampRate.ContainsKey(i) == false )
					_pCharacterAttribute._fCriticalCampRate.Add(i, new Dictionary<int, float>());
				if( _pCharacterAttribute._fCriticalCampRate[i].ContainsKey(skillinfo.m_ID) == false )
					_pCharacterAttribute._fCriticalCampRate[i].Add(skillinfo.m_ID, upgrade.m_CampCriticalRate[i]);
			}
			//---Resistance
			for( int i=0; i<_pCharacterAttribute._iResistanceI.Length; ++i )
				_pCharacterAttribute._iResistanceI[i] += upgrade.m_Resistance[i];
			//---Speed
			_pCharAnimation.InfluSpeed 		+= upgrade.m_AtkSpeed;
			// Attack speed goes to the animation component and move speed to the attributes; both
			// were reset to 1 in _CaculateCharacterAttr.
			_pCharacterAttribute._fMoveSpeedI 		+= upgrade.m_MovingSpeed;
		}
	}
	
	/// <summary>
	/// parameter[0] selects HP (0) or SP (1) healing; amounts are parameter[1] in thousandths plus
	/// the flat parameter[2].
	/// </summary>
	private void			_CureInfluence( SkillLvInfo.Function skill, int target )
	{
		if( IsTarget(target) == false )
			return;

        // With MaxHP 2000, parameter[1] of 100 and parameter[2] of 50, the heal is 200 plus 50,
        // which gives 250 before clamping to MaxHP.
        if (skill.parameter[0] == 0)
        {
			int temp_hp = _pCharacterAttribute.HP;
            _pCharacterAttribute.HP = Mathf.Clamp(temp_hp +
                Mathf.RoundToInt(_pCharacterAttribute.MaxHP * skill.parameter[1] * 0.001f) + skill.parameter[2], 0, _pCharacterAttribute.MaxHP);
			// Reports the gain actually applied after clamping, so OnCure may run its Guts check
			// and attribute rebuild.
			OnCure(_pCharacterAttribute.HP - temp_hp);
            //---SceneObj HP Display Change
            if (target == 0)
            {
                // For the all-members target, the main controller's player state is adjusted by an
                // amount computed from Int with the same parameters.
                var go_main = GameObject.FindGameObjectWithTag("main_control");
                if (go_main)
                {
                    var abc = go_main.GetComponent<TELRIRELMainController>();
                    if (abc != null)
                    {
                        abc.ModifyMainPlayerState(Mathf.RoundToInt(_pCharacterAttribute.Int * skill.parameter[1] * 0.001f) + skill.parameter[2], 0);
                    }
                }
            }

        }
        else if (skill.parameter[0] == 1)
        {
			// SP healing scales with Int rather than MaxSP and is clamped to MaxSP.
			_pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP +
				Mathf.RoundToInt(_pCharacterAttribute.Int * skill.parameter[1] * 0.001f) + skill.parameter[2], 0, _pCharacterAttribute.MaxSP);
            //---SceneObj SP Display Change
            {
                // The SP display update runs for every target value, unlike the HP branch.
                var go_main = GameObject.FindGameObjectWithTag("main_control");
                if (go_main)
                {
                    var abc = go_main.GetComponent<TELRIRELMainController>();
                    if (abc != null)
                    {
                        abc.ModifyMainPlayerState(0, Mathf.RoundToInt(_pCharacterAttribute.Int * skill.parameter[1] * 0.001f) + skill.parameter[2]);
                    }
                }
            }
        }
	}

	/// <summary>
	/// Restores SP on a fixed base of 30: parameter[1] of 500 gives 15, plus the flat parameter[2].
	/// Other parameter[0] values do nothing.
	/// </summary>
	private void			_SPLighten( SkillLvInfo.Function skill, int target )
	{
        if (IsTarget(target) == false)
            return;

        if (skill.parameter[0] == 0)
        {
            _pCharacterAttribute.SP = Mathf.Clamp(_pCharacterAttribute.SP +
				Mathf.RoundToInt(30 * skill.parameter[1] * 0.001f) + skill.parameter[2], 0, _pCharacterAttribute.MaxSP);
		}
    }

    /// <summary>
    /// Heals parameter[1] thousandths of the damage dealt; with 150 and 400 damage the heal is 60,
    /// clamped to MaxHP.
    /// </summary>
    private void            _SuckBlood(SkillLvInfo.Function skill, int target, int atk_damage)
    {
        if (IsTarget(target) == false)
            return;

        // Only mode 0 drains; other modes do nothing.
        if (skill.parameter[0] == 0)
        {
            int temp_hp = _pCharacterAttribute.HP;
            _pCharacterAttribute.HP = Mathf.Clamp(temp_hp +
                Mathf.RoundToInt(skill.parameter[1] * 0.001f * atk_damage), 0, _pCharacterAttribute.MaxHP);
            OnCure(_pCharacterAttribute.HP - temp_hp);
        }
    }
	
	/// <summary>
	/// Raises one resistance counter by one. Types 3 and any unlisted value change nothing, and
	/// _RemoveDefInfluence lowers the same counter.
	/// </summary>
	private void			_DefInfluence( SkillLvInfo.Function skill, int target, int def_type )
	{
		if( IsTarget(target) == false )
			return;
		
		switch( def_type )
		{
			case 0:	++_pCharacterAttribute.HitBackResistace; break;
			case 1:	++_pCharacterAttribute.HitUpResistace; break;
			case 2: ++_pCharacterAttribute.HitFlyResistace; break;
			case 4: ++_pCharacterAttribute.EarthShockResistace; break;
			case 5: ++_pCharacterAttribute.NoiseResistace; break;
			case 6: ++_pCharacterAttribute.FireResistace; break;
			case 7: ++_pCharacterAttribute.SleepResistace; break;
		}
	}
	
	/// <summary>
	/// Starts a timed Guts unit, which Update ticks and _OnPCDead consults, and leaves the
	/// character at exactly 1 HP.
	/// </summary>
	private void			_GutsInfluence( SkillLvInfo.Function skill, int target )
	{
		if( IsTarget(target) == false )
			return;
		
		InfluenceSkillUnit inf_skill = new InfluenceSkillUnit();
		inf_skill.Init(this, skill);
        _pInfSkills.Add(inf_skill);
		// HP is forced to 1 whatever its current value, including when it was higher.
		_pCharacterAttribute.HP = 1;
	}
	
	/// <summary>
	/// Computes bonus damage against the hit target and delivers it as an OnApplyDamage message
	/// naming this character as the killer.
	/// </summary>
	private void			_AdditionDmgInfluence( SkillLvInfo.Function skill, GameObject pTargetObj )
	{
        if (pTargetObj != null && _pCharacterAttribute != null)
        {
            int damage = FightingFormula.ComputeAdditionDamage(_pCharacterAttribute, pTargetObj.GetComponent<CharacterAttribute>(), skill);
            CDamageInfo info = new CDamageInfo();
            info.killer = _pCharacterAttribute.gameObject;
            info.m_iValue = damage;
            // DontRequireReceiver keeps SendMessage quiet when the target has no OnApplyDamage
            // handler.
            pTargetObj.SendMessage("OnApplyDamage", info, SendMessageOptions.DontRequireReceiver);
        }
	}
	
	//********************************
	//Remove Functions
	//********************************
	private void			_RemoveInfluence( CoditionType type )
	{
		// Mirrors _ApplyInfluence(type) for the whole group; only attribute deltas and Resist
		// counters are undone.
		int ctype = (int)type;
		if( _pInfluences.ContainsKey(ctype) == true )
		{
            foreach (SkillLvInfo info in _pInfluences[ctype] )
				_RemoveInfluence(info, type);
		}
	}

	/// <summary>
	/// Cure, Guts, SP and damage effects are one-time and are not reversed here; only attributes
	/// and Resist counters are.
	/// </summary>
	private void			_RemoveInfluence( SkillLvInfo skill_info, CoditionType type )
	{
		//---Attribute Influence
		_RemoveAttributeInfluence( skill_info, skill_info.m_Target, type );
		
		//---Others
        foreach (SkillLvInfo.Function func in skill_info.m_Function)
        {
            // Uses the same DefType as the apply path, so the same counter is lowered.
            if ((SkillFunc)func.id == SkillFunc.Resist)
                _RemoveDefInfluence(func, skill_info.m_Target, (int)DefType.DefMagic);
        }
	}

	/// <summary>
	/// Exact inverse of _AttributeInfluence: every += becomes -= and the reverse, and dictionary
	/// entries for this skill ID are removed.
	/// </summary>
	private void			_RemoveAttributeInfluence( SkillLvInfo skillinfo, int target, CoditionType type )
	{
		if( _pCardData != null )
		{
			Card 				card 		= _pCardData;
            SkillLvInfo.CoditionType col_type = (SkillLvInfo.CoditionType)type;

            // The type must match the one used when applying, otherwise the upgrade may differ and
            // the attributes drift.
            CardDataUpgrade upgrade = card.CaculateSkillUpdrade(skillinfo, col_type);

			// Uses the same HeroHpUp scale as the apply path so MaxHP returns to its previous
			// value.
			_pCharacterAttribute.MaxHP 			-= upgrade.m_HealthPoint * GameSettings.Instance.HeroHpUp;
			_pCharacterAttribute.Atk 			-= upgrade.m_AttackValue;
			_pCharacterAttribute.Int 			-= upgrade.m_IntValue;
			_pCharacterAttribute.TotalSP		-= upgrade.m_SkillPoint;
			//---DS
			_pCharacterAttribute._fDSRate[0] 	-= upgrade.m_DSRate[0];
			_pCharacterAttribute._fDSRate[1] 	-= upgrade.m_DSRate[1];
            _pCharacterAttribute._fDSTimeRate   -= upgrade.m_DSTimeRate;
			_pCharacterAttribute._fDSAddRate[0] -= upgrade.m_DSAddRate[0];
			_pCharacterAttribute._fDSAddRate[1] -= upgrade.m_DSAddRate[1];
			//---Atk
			_pCharacterAttribute._fAtkRate 		-= upgrade.m_AttackRate;
			// Removing by skill ID also drops an entry kept from an earlier apply of the same
			// skill.
			if( _pCharacterAttribute._fAtkRandRate.ContainsKey(skillinfo.m_ID) == true )
				_pCharacterAttribute._fAtkRandRate.Remove(skillinfo.m_ID);
			_pCharacterAttribute._fDamageRate 	+= upgrade.m_DamageRate;

			_pCharacterAttribute._fShieldAtkRate 	-= upgrade.m_ShieldAtkRate;
			_pCharacterAttribute._fShieldDamageRate 	+= upgrade.m_ShieldDamageRate;
			_pCharacterAttribute._fAtkSPRate			-= upgrade.m_AtkSPRate;
			_pCharacterAttribute._fDamageSPRate			-= upgrade.m_HurtSPRate;
			_pCharacterAttribute._fUseSPRate			+= upgrade.m_UseSPRate;
			_pCharacterAttribute._fSaveSPRate			-= upgrade.m_SaveSPRate;
			_pCharacterAttribute._fEvade				-= upgrade.m_Evade;
			if( _pCharacterAttribute._fCritical.ContainsKey(skillinfo.m_ID) == true )
				_pCharacterAttribute._fCritical.Remove(skillinfo.m_ID);
			_pCharacterAttribute._fHitShieldRate	-= upgrade.m_HitShieldRate;
			_pCharacterAttribute._fHitShieldValue[0]	-= upgrade.m_HitShieldValue[0];

			_pCharacterAttribute._fDefDazeRateI	-= upgrade.m_DefDazetRate;
			//---CampRate
			for( int i=0; i<_pCharacterAttribute._fCampRate.Length; ++i )
				_pCharacterAttribute._fCampRate[i] 		+= upgrade.m_CampRate[i];
			//---CampAtkRate
			for( int i=0; i<_pCharacterAttribute._fAtkCampRate.Length; ++i )
				_pCharacterAttribute._fAtkCampRate[i] 		-= upgrade.m_CampAtkRate[i];
			//---CampAtkRandRate
			for( int i=0; i<upgrade.m_CampAtkRandRate.Length; ++i )
			{
				if( _pCharacterAttribute._fAtkRandCampRate.ContainsKey(i) == true &&
					_pCharacterAttribute._fAtkRandCampRate[i].ContainsKey(skillinfo.m_ID) == true )
					_pCharacterAttribute._fAtkRandCampRate[i].Remove(skillinfo.m_ID);
			}
			//---CampCriticalRate
			for( int i=0; i<upgrade.m_CampCriticalRate.Length; ++i )
			{
				if( _pCharacterAttribute._fCriticalCampRate.ContainsKey(i) == true &&
					_pCharacterAttribute._fCriticalCampRate[i].ContainsKey(skillinfo.m_ID) == true )
					_pCharacterAttribute._fCriticalCampRate[i].Remove(skillinfo.m_ID);
			}
			//---Resistance
			for( int i=0; i<_pCharacterAttribute._iResistanceI.Length; ++i )
				_pCharacterAttribute._iResistanceI[i] -= upgrade.m_Resistance[i];
			//---Speed
			_pCharAnimation.InfluSpeed 		-= upgrade.m_AtkSpeed;
			_pCharacterAttribute._fMoveSpeedI 		-= upgrade.m_MovingSpeed;
		}
	}
	
	/// <summary>
	/// Lowers the counter that _DefInfluence raised for the same type; types 3 and unlisted values
	/// change nothing.
	/// </summary>
	private void			_RemoveDefInfluence( SkillLvInfo.Function skill, int target, int def_type )
	{
		if( IsTarget(target) == false )
			return;
		
		// The cases match _DefInfluence one for one so each raise has its matching lowering.
		switch( def_type )
		{
			case 0:	--_pCharacterAttribute.HitBackResistace; break;
			case 1:	--_pCharacterAttribute.HitUpResistace; break;
			case 2: --_pCharacterAttribute.HitFlyResistace; break;
			case 4: --_pCharacterAttribute.EarthShockResistace; break;
			case 5: --_pCharacterAttribute.NoiseResistace; break;
			case 6: --_pCharacterAttribute.FireResistace; break;
			case 7: --_pCharacterAttribute.SleepResistace; break;
		}
	}
	
	//********************************
	//Tools
	//********************************
	private bool			IsTarget( Card card, int target )
	{
		// Card-based target test: -1 and 0 match every card, 1 to 4 match camp target minus one, 5
		// equipment, 6 to 10 weapon kinds, and 11 to 13 a camp or camp 3.
		bool 	check = false;
		switch( target )
		{
			case -1:
			case 0:	check = true; break;
			case 1:
			case 2:
			case 3:
			case 4:	
				// Target 3, for example, matches a card whose camp is 2.
				if( card.Info.Camp == target-1 ) 
					check = true;
				break;
			case 5:
				if( card.Info.Type == CardType.Equipment )
					check = true;
				break;
			case 6:
				if( card.IsSpear() == true )
					check = true;
				break;
			case 7:
				if( card.IsSword() == true )
					check = true;
				break;
			case 8:
				if( card.IsPunch() == true )
					check = true;
				break;
			case 9:
				if( card.IsHeavy() == true )
					check = true;
				break;
			case 10:
				if( card.IsPair() == true )
					check = true;
				break;
			// Target 12 matches camp 1 or camp 3; any value not listed gives false.
			case 11:
				if( card.Info.Camp == 0 || card.Info.Camp == 3 )
					check = true;
				break;
			case 12:
				if( card.Info.Camp == 1 || card.Info.Camp == 3 )
					check = true;
				break;
			case 13:
				if( card.Info.Camp == 2 || card.Info.Camp == 3 )
					check = true;
				break;
		}
		return check;
	}
	
	/// <summary>
	/// Attribute-based target test used by every function effect here. -1 and 0 always pass, 1 to
	/// 10 test the character's camp and weapon flags, and anything else fails.
	/// </summary>
	private bool			IsTarget( int target )
	{
		switch( target )
		{
			case -1:
			case 0:	return true;
			case 1: if( _pCharacterAttribute.IsWei == true ) return true;
					break;
			case 2: if( _pCharacterAttribute.IsShu == true ) return true;
					break;
			case 3: if( _pCharacterAttribute.IsWu == true ) return true;
					break;
			case 4: if( _pCharacterAttribute.IsHan == true ) return true;
					break;
			case 5: if( _pCharacterAttribute.IsEquip == true ) return true;
					break;
			case 6: if( _pCharacterAttribute.IsSpear == true ) return true;
					break;
			case 7: if( _pCharacterAttribute.IsSword == true ) return true;
					break;
			case 8: if( _pCharacterAttribute.IsPunch == true ) return true;
					break;
			case 9: if( _pCharacterAttribute.IsHeavy == true ) return true;
					break;
			case 10: if( _pCharacterAttribute.IsPair == true ) return true;
					break;
		}
		// Values 11 and above fall through to false here, unlike the card-based overload.
		return false;
	}
	
	/// <summary>
	/// Clears the latch so that one more hit-enemy or use-skill effect can apply.
	/// </summary>
	private void ChangeFirstAttack()
	{
		_iSFirstAttack = false;
	}
}

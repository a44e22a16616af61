/*
 * Holds a character's combat stats on a Unity component, keeping the integer stats named by Kind
 * in specialValues in the form returned by SimpleCrypt, and flagging changes made to them outside
 * the class's own write paths. Every stat setter runs CheckCheat, writes through
 * SetAntiCheatValue, then records the decrypted result with UpdateCheckValue, so lastValues holds
 * the value from the last write made through the class. Awake seeds lastValues with -1, clears
 * stats through ResetAttribute and loads shield timings from GameSettings. UpdateShield
 * regenerates DS from frame timers and rate arrays. ToJson and FromJson copy the stats and the
 * skill and influence level maps to and from a flat JSON object with indexed keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterAttribute : MonoBehaviour
{
	public enum CharType
	{
		PC = 0
		,Friend
		,EnemyPC
		,Enemy
		,SceneObj
		,
	}
	public enum CampType
	{
		None = 0,
		Water,
		Fire,
		Thunder,
		Wind,
		Special,
	}
	/// <summary>
	/// Each member except Max indexes one slot of specialValues and lastValues; Max is the member
	/// count and sizes both arrays.
	/// </summary>
	public enum Kind
	{
		HP = 0,
		MaxHP,
		TotalSP,
		SP,
		MaxSP,
		DS,
		MaxDS,
		Atk,
		Int,
		Defence,
		HitBackResistace,
		HitUpResistace,
		HitFlyResistace,
		EarthShockResistace,
		NoiseResistace,
		FireResistace,
		SleepResistace,
		Invincible,
		Max,
	}
	public string _sIcon = string.Empty;
	public string _sBody = string.Empty;
	
	public int cheatAtk = 0;
	
	private TELRIRELMainController m_pMainController = null;
	
	public void Awake()
	{
		// Check values start at -1 so that no kind is compared until a value has been recorded
		// for it.
		for(int i = 0; i < (int)Kind.Max; i++)
		{
			lastValues[i] = -1;
		}
		// ResetAttribute writes through SetAntiCheatValue and records the check values of the kinds it clears.
		ResetAttribute();
		
		// These four settings overwrite the field defaults declared further down, and they are
		// read only here, once per component.
		_fDSBreakMaxTime = GameSettings.Instance.DefenseShield("BreakTime");
		_fDSHurtMaxTimer = GameSettings.Instance.DefenseShield("HurtTime");
		_fDSMaxTime = GameSettings.Instance.DefenseShield("AddTime");
		_fDSAddPoint = GameSettings.Instance.DefenseShield("AddPoint");		
	}

	public int _Name_UIContentID;
	public int _bBoss;
	public int _infoID;
	public int _iMonserID;
	public int _iLv;
	public bool isRemote = false;
    public CharType charType;
	public int _iCamp;
	public int _iWeaponType;

	public bool IsPC { get { return charType == CharType.PC; } }

	public bool IsFriend { get {return charType == CharType.Friend;} }

	/// <summary>
	/// True for both Enemy and EnemyPC, so IsEnemy and IsEnemyPC can both be true at once.
	/// </summary>
	public bool IsEnemy { get{return charType == CharType.Enemy || charType == CharType.EnemyPC;} }

	public bool IsEnemyPC { get{return charType == CharType.EnemyPC;} }

	public bool IsSceneObj { get {return charType == CharType.SceneObj;} }

	/// <summary>
	/// These checks compare _iCamp with the CampType values; Special has no check of its own.
	/// </summary>
	public bool IsNoCamp{get{return _iCamp == (int)CampType.None;}}
	public bool IsWei{get{return _iCamp == (int)CampType.Water;}}
	public bool IsShu{get{return _iCamp == (int)CampType.Fire;}}
	public bool IsWu{get{return _iCamp == (int)CampType.Thunder;}}
	public bool IsHan{get{return _iCamp == (int)CampType.Wind;}}

	/// <summary>
	/// Weapon types group in threes: 0 is IsEquip, 1–3, 4–6, 7–9, 10–12 and 13–15 each match one
	/// check, and a negative value or one of 16 or more matches none.
	/// </summary>
	public bool IsEquip { get{return _iWeaponType == 0;} }
	public bool IsSpear { get{return 0<_iWeaponType && _iWeaponType<4;} }
	public bool IsSword { get{return 3<_iWeaponType && _iWeaponType<7;} }
	public bool IsPunch { get{return 6<_iWeaponType && _iWeaponType<10;} }
	public bool IsHeavy { get{return 9<_iWeaponType && _iWeaponType<13;} }
	public bool IsPair { get{return 12<_iWeaponType && _iWeaponType<16;} }

	//======================== 常规属性========================
	[ExposeProperty]
	public int HP
	{
		get { return GetAntiCheatValue(Kind.HP); }
		// The order matters: CheckCheat must compare the stored slot with the recorded value
		// before the write, because after SetAntiCheatValue and UpdateCheckValue the two would
		// always match. Every stat setter below repeats this sequence.
		set 
		{ 
			CheckCheat(Kind.HP);
			SetAntiCheatValue(Kind.HP, value);
			UpdateCheckValue(Kind.HP);
		}
	}
	
	[ExposeProperty]
	public int MaxHP
	{
		get { return GetAntiCheatValue(Kind.MaxHP); }
		set 
		{ 
			CheckCheat(Kind.MaxHP);
			SetAntiCheatValue(Kind.MaxHP, value);			
			UpdateCheckValue(Kind.MaxHP);
		}
	}
	
	[ExposeProperty]
	public int SP
	{
		get { return GetAntiCheatValue(Kind.SP); }
		set 
		{
			CheckCheat(Kind.SP);
			SetAntiCheatValue(Kind.SP, value);
			UpdateCheckValue(Kind.SP);
		}
	}
	public int Camp
	{
		get { return _iCamp; }
	}
	
	[ExposeProperty]
	public int MaxSP
	{
		get { return GetAntiCheatValue(Kind.MaxSP); }
		set 
		{
			CheckCheat(Kind.MaxSP);
			SetAntiCheatValue(Kind.MaxSP, value);
			UpdateCheckValue(Kind.MaxSP);
		}
	}
	
	[ExposeProperty]
	public int TotalSP
	{
		get { return GetAntiCheatValue(Kind.TotalSP); }
		set {
			CheckCheat(Kind.TotalSP);
			SetAntiCheatValue(Kind.TotalSP, value);
			UpdateCheckValue(Kind.TotalSP);
		}
	}
	
	[ExposeProperty]
	public int DS
	{
		get { return GetAntiCheatValue(Kind.DS); }
		set 
		{
			CheckCheat(Kind.DS);
			SetAntiCheatValue(Kind.DS, value);
			UpdateCheckValue(Kind.DS);
		}
	}
	
	[ExposeProperty]
	public int MaxDS
	{
		// Only the read is scaled; the stored value stays raw. With a stored 100 and _fDSRate
		// {1.5, 20.7}, this gives (int)150 + (int)20.7 = 170.
		get { return (int)(GetAntiCheatValue(Kind.MaxDS)*_fDSRate[0]) + (int)_fDSRate[1]; }
		set 
		{
			CheckCheat(Kind.MaxDS);
			SetAntiCheatValue(Kind.MaxDS, value);
			UpdateCheckValue(Kind.MaxDS);
		}
	}
	
	[ExposeProperty]
	public int Atk
	{
		// cheatAtk is added on read only; it is kept as a plain int outside specialValues and is
		// never compared by CheckCheat.
		get { return GetAntiCheatValue(Kind.Atk) + cheatAtk; }
		set 
		{
			CheckCheat(Kind.Atk);
			SetAntiCheatValue(Kind.Atk, value);
			UpdateCheckValue(Kind.Atk);
		}
	}
	
	[ExposeProperty]
	public int Int
	{
		get { return GetAntiCheatValue(Kind.Int); }
		set 
		{
			CheckCheat(Kind.Int);
			SetAntiCheatValue(Kind.Int, value);
			UpdateCheckValue(Kind.Int);
		}
	}
	
	[ExposeProperty]
	public int Defence
	{
		get { return GetAntiCheatValue(Kind.Defence); }
		set 
		{
			CheckCheat(Kind.Defence);
			SetAntiCheatValue(Kind.Defence, value);
			UpdateCheckValue(Kind.Defence);
		}
	}
	
	//======================== 其它属性========================
	public int HitBackResistace
	{
		get { return GetAntiCheatValue(Kind.HitBackResistace); }
		set 
		{
			CheckCheat(Kind.HitBackResistace);
			SetAntiCheatValue(Kind.HitBackResistace, value);
			UpdateCheckValue(Kind.HitBackResistace);
		}
	}
	
	public int HitUpResistace
	{
		get { return GetAntiCheatValue(Kind.HitUpResistace); }
		set 
		{
			CheckCheat(Kind.HitUpResistace);
			SetAntiCheatValue(Kind.HitUpResistace, value);
			UpdateCheckValue(Kind.HitUpResistace);
		}
	}
	
	public int HitFlyResistace
	{
		get { return GetAntiCheatValue(Kind.HitFlyResistace); }
		set 
		{
			CheckCheat(Kind.HitFlyResistace);
			SetAntiCheatValue(Kind.HitFlyResistace, value);
			UpdateCheckValue(Kind.HitFlyResistace);
		}
	}
	
	public int EarthShockResistace
	{
		get { return GetAntiCheatValue(Kind.EarthShockResistace); }
		set 
		{
			CheckCheat(Kind.EarthShockResistace);
			SetAntiCheatValue(Kind.EarthShockResistace, value);
			UpdateCheckValue(Kind.EarthShockResistace);
		}
	}
	
	public int NoiseResistace
	{
		get { return GetAntiCheatValue(Kind.NoiseResistace); }
		set 
		{
			CheckCheat(Kind.NoiseResistace);
			SetAntiCheatValue(Kind.NoiseResistace, value);
			UpdateCheckValue(Kind.NoiseResistace);
		}
	}
	
	public int FireResistace
	{
		get { return GetAntiCheatValue(Kind.FireResistace); }
		set 
		{
			CheckCheat(Kind.FireResistace);
			SetAntiCheatValue(Kind.FireResistace, value);
			UpdateCheckValue(Kind.FireResistace);
		}
	}
	
	public int SleepResistace
	{
		get { return GetAntiCheatValue(Kind.SleepResistace); }
		set 
		{
			CheckCheat(Kind.SleepResistace);
			SetAntiCheatValue(Kind.SleepResistace, value);
			UpdateCheckValue(Kind.SleepResistace);
		}
	}
	
	[ExposeProperty]
	public int Invincible
	{
		get { return GetAntiCheatValue(Kind.Invincible); }
		set 
		{
			CheckCheat(Kind.Invincible);
			SetAntiCheatValue(Kind.Invincible, value);
			UpdateCheckValue(Kind.Invincible);
		}
	}
	
	//==========
	public int _iPvpPower;
	public float _fAtkSpeed = 1f;
	public float _fDamageRateAI = 1f;

	public float _fSaveSPRate;

	public float _fMoveSpeed = 1.2f;
	public float _fMoveSpeedI = 1.0f;

	public float _fAtkRate = 1f;
	public Dictionary<int, float> _fAtkRandRate = new Dictionary<int, float>(); // 攻击随机系数(Rand时)

	public float _fDamageRate = 1f;
	public float _fShieldAtkRate = 1f;
	public float _fShieldDamageRate = 1f;

	public float _fAtkSPRate = 1f;
	public float _fDamageSPRate = 1f;
    public float _fUseSPRate = 1f;

	public float _fEvade = 0f;
    public Dictionary<int, float> _fCritical = new Dictionary<int, float>();

	public float[] _fHitShieldValue = new float[2]{0f, 0f}; // HitDamage时减少对方的值 的范围[MIN, MAX] MAX不能大于HitShieldRate
	public float _fDefDazeRateI = 0f;
	public float _fHitShieldRate = 0f; //防御崩溃时减少对方的值
	public float _fDefDazeRate;

	public int _iLockSkill;
	public float _fHitDamage;

	public float[] _fCampRate = new float[6] {1f, 1f, 1f, 1f, 1f, 1f};
	public float[] _fAtkCampRate = new float[6] {1f, 1f, 1f, 1f, 1f, 1f};
	public Dictionary<int, Dictionary<int, float>> _fAtkRandCampRate = new Dictionary<int, Dictionary<int, float>>();
	public Dictionary<int, Dictionary<int, float>> _fCriticalCampRate = new Dictionary<int, Dictionary<int, float>>();


	public int[] _iResistanceI = new int[5];

	public float _fAtkBuff = 1f;
	public float _fAtkSpeedBuff = 1f;
	public float _fDamageBuff = 1f;
	public int[] _iResistBuff = new int[6];

	public float _fReflectBuff = 1f;
	public float _fCureBuff = 1f;

	public float _fAtkShieldBuff = 1f;
	public float _fDefShieldBuff = 1f;

	public float _fCureHpBuff = 1f;

	public float _fHitRate = 1f;

	public int _iPoisonID;
	public int _iShieldResistance;

	//======================== 团队属性========================
	public bool _bTeamAttr = true;
	
	//======================== 防御属性========================
	public bool _bIsBreakDS;
	public float _fDSBreakTimer;
	public float _fDSTimer;
	public float _fDSHurtTimer;

	public float _fDSBreakMaxTime = 10f;
	public float _fDSMaxTime = 1f;
	public float _fDSHurtMaxTimer = 3f;
	public float _fDSAddPoint = 1f;
	
	public float[] _fDSRate = new float[2]{1f,0f};//ds最大值影响系数
	public float[] _fDSAddRate = new float[2]{1f,0f};//ds增长影响系数
	public float _fDSTimeRate = 1f;//ds增长时间影响系数

	public bool IsTarget = false;

	public Game.BattleItem _BattleItem;
	
	public List<Game.SkillLvInfo.Function> _pSkills = new List<Game.SkillLvInfo.Function>();
	public List<Game.SkillLvInfo.Function> _pSkills1 = new List<Game.SkillLvInfo.Function>();
	
	public int _iSkillID;
	public int _iSkillID1;
	public bool _bSkillSP;
	public bool _bFeverSkillSP;
	public bool _bSupport;

	private void OnDestroy()
	{
		_pSkills.Clear();
		_pSkills1.Clear();
		
		MRelease.ClearAllObjectPoint(this);
	}

	public bool _bPlayHitSFX = true;
	public bool _bPlayHitSound = true;

	public List<GameObject> RadarList;

	public bool IsStageShow = false;
	public bool IsCrazy = false;
	public bool IsSummon = false;

	//=============================反破解
	[SerializeField]
	private int[] specialValues = new int[(int)Kind.Max];
	
	/// <summary>
	/// The slot holds whatever SimpleCrypt.Crypt returns for val, not the plain number.
	/// </summary>
	private void SetAntiCheatValue(Kind k, int val)
	{
		specialValues[(int)k] = SimpleCrypt.Crypt(val);
	}
	
	private int GetAntiCheatValue(Kind k)
	{
		// A slot of 0, which is how the array starts, is returned as 0 without going through
		// Decrypt.
		if(specialValues[(int)k] == 0)
		{
			return specialValues[(int)k];
		}
		else
		{
			return SimpleCrypt.Decrypt(specialValues[(int)k]);
		}
	}
	
	/// <summary>
	/// Holds the decrypted value recorded after each write made through the class, or -1 before any
	/// write, which CheckCheat reads as "not yet recorded".
	/// </summary>
	private int[] lastValues = new int[(int)Kind.Max];
	
	public void ResetAttribute()
	{
		// Each write is followed by UpdateCheckValue, so the next set through a property sees no
		// difference.
		for(Kind i = Kind.HP; i < Kind.Max; i++)
		{
			// HP, SP and DS keep their current values, and their check values stay as last
			// recorded.
			if(i != Kind.HP && i != Kind.SP && i != Kind.DS)
			{
				SetAntiCheatValue(i, 0);
				UpdateCheckValue(i);
			}
		}
		
		// Multipliers return to 1 and additive bonuses to 0, and the rate dictionaries are
		// emptied; the _f...Buff fields and _iResistBuff are left as they are.
		_fAtkRate = 1f;
		_fAtkRandRate.Clear();
		_fDamageRate = 1f;
		_fShieldAtkRate = 1f;
		_fShieldDamageRate = 1f;
		_fAtkSPRate = 1f;
		_fDamageSPRate = 1f;
		_fUseSPRate = 1f;
		_fSaveSPRate = 0f;
		_fEvade = 0f;
        _fCritical.Clear();
		_fDSRate[0] = 1f;
		_fDSRate[1] = 0f;
		_fDSTimeRate = 1f;
		_fDSAddRate[0] = 1f;
		_fDSAddRate[1] = 0f;
		_fHitShieldRate = 0f;
		_fHitShieldValue[0] = 0f;
		_fHitShieldValue[1] = 0f;
		_fDefDazeRateI = 0f;
		for(int i = 0; i < _fCampRate.Length; i++)
			_fCampRate[i] = 1f;

		for(int i = 0; i < _fAtkCampRate.Length; i++)
			_fAtkCampRate[i] = 1f;

		
		_fAtkRandCampRate.Clear();
		_fCriticalCampRate.Clear();

		for(int i = 0; i < _iResistanceI.Length; i++)
			_iResistanceI[i] = 0;
	}
	
	public void ResetDefrence()
	{
		// Clears Defence and every kind after it in the enum, Invincible included, and
		// records the new check values.
		for(Kind i = Kind.Defence; i < Kind.Max; i++)
		{
			SetAntiCheatValue(i, 0);
			UpdateCheckValue(i);
		}
	}
	
	/// <summary>
	/// Compares the decrypted value with the one recorded after the last property set; a difference
	/// means the slot changed outside the setters and the kind is flagged on the main controller. A
	/// last value of -1 means nothing has been recorded yet, so the kind is not compared until a
	/// value has been recorded.
	/// </summary>
	private void CheckCheat(Kind kind)
	{
		if(lastValues[(int)kind] > -1)
		{
			if(lastValues[(int)kind] != GetAntiCheatValue(kind))
			{
				// The main controller is looked up by the "main_control" tag only on the first
				// mismatch and cached; if no such object or component exists, the mismatch is not
				// flagged anywhere.
				if(m_pMainController==null)
				{
					GameObject playerMainObj=GameObject.FindGameObjectWithTag("main_control");
					if(playerMainObj)
					{
						m_pMainController=playerMainObj.GetComponent<TELRIRELMainController>();
					}
				}
				
				if(m_pMainController!=null)
				{
					m_pMainController.AttrCheats[(int)kind]=true;
				}
			}
		}
	}
	
	private void UpdateCheckValue(Kind kind)
	{
		lastValues[(int)kind] = GetAntiCheatValue(kind);
	}
	//=============================反破解	
	
	//击打后的停顿时间
	public float HitFeedBack
	{
		get
		{
			// Every weapon range from 1 to 15 gives the same short pause, 0.15 times _fAtkSpeed;
			// with _fAtkSpeed 1.2 that is 0.18. Any other weapon type, 0 included, falls through
			// to the full _fAtkSpeed.
			if(IsSpear)
			{
				return 0.15f * _fAtkSpeed;
			}
			if(IsSword)
			{
				return 0.15f * _fAtkSpeed;
			}
			if(IsPunch)
			{
				return 0.15f * _fAtkSpeed;
			}
			if(IsHeavy)
			{
				return 0.15f * _fAtkSpeed;
			}
			if(IsPair)
			{
				return 0.15f * _fAtkSpeed;
			}
			
			return 1f * _fAtkSpeed;
		}
	}
	
	//攻击LAG的时间
	public float HitFeedBackTime
	{
		get
		{
			return 0.1f;
		}
	}
	
	//能否使用技能
	public bool CanUseSkill
	{
		get
		{
			// An odd _iLockSkill blocks this even when SP allows it: 1 or 3 blocks, 0 or 2 does
			// not. In C# a negative odd value gives -1 from % 2, so it does not block.
			return (MaxSP == 0 || SP >= 1000 || _bSkillSP) && !(_iLockSkill % 2 == 1);
		}
	}
	
	//能否使用技能
	public bool CanUseFeverSkill
	{
		get
		{
			// Here the lock is a threshold instead: _iLockSkill 0 or 1 allows the fever skill and
			// 2 or more blocks it. So 1 blocks only the normal skill, 2 only the fever skill, and
			// 3 both.
			return (MaxSP == 0 || SP >= 1000 || _bFeverSkillSP) && _iLockSkill < 2;
		}
	}

	//角色自行更新
	public void UpdateShield()
	{
		// In multiplayer, only the copy whose root network view is owned locally runs the shield
		// logic; other copies return at once.
		if (TELRIRELMainController.multiplayer && transform.root.networkView && !transform.root.networkView.isMine){
			return;
		}
		
		// This uses the scaled MaxDS, so a character whose scaled maximum comes to 0 runs no
		// shield timers at all.
		if(MaxDS == 0)
		{
			return;
		}
		
		if(_bIsBreakDS == false)
		{
			// While the hurt timer is above zero, only it counts down and regeneration is paused.
			if(_fDSHurtTimer > 0)
			{
				_fDSHurtTimer -= Time.deltaTime;
				return;
			}
			else
			{
				_fDSTimer -= Time.deltaTime;
				if(_fDSTimer <= 0)
				{
					// The DS setter runs CheckCheat, so each tick is checked like any other write.
					// Example: DS 95, _fDSAddPoint 1, _fDSAddRate {2, 3}, MaxDS 100 gives 95 + 2 +
					// 3 = 100, clamped to 100. The tick timer then restarts at _fDSMaxTime times
					// _fDSTimeRate.
					DS = (int)Mathf.Clamp(DS + _fDSAddPoint*_fDSAddRate[0]+ _fDSAddRate[1], 0, MaxDS);
					_fDSTimer = _fDSMaxTime*_fDSTimeRate;
				}
			}
		}
		else
		{
			_fDSBreakTimer -= Time.deltaTime;
			if(_fDSBreakTimer <= 0)
			{
				// This method never clears _bIsBreakDS, so the message is sent on every call while
				// the break timer stays at or below zero.
				SendMessage("OnResumeShield", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public Dictionary<int,int> skillIdLv = new Dictionary<int,int>();
	public Dictionary<int,int> infIdLv = new Dictionary<int,int>();

	public void AddSkillIdLv(Game.SkillLvInfo lvInfo)
	{
		if(null == lvInfo){
			return;
		}
		// Dictionary.Add throws on a key that is already present, so each skill ID can be added
		// only once per character.
		skillIdLv.Add(lvInfo.m_ID, lvInfo.m_Level);
	}
	public void InitInfluence()
	{
		var influence = this.GetComponent<Influence>();
		if(null == influence){
			return;
		}

		// Every influence list on the component is flattened into one map keyed by ID; an ID that
		// appears twice throws from Add.
		foreach(var lst in influence.Influences.Values){
			for(int i=0; i<lst.Count; ++i){
				infIdLv.Add(lst[i].m_ID, lst[i].m_Level);	
			}
		}
	}

	#region 属性同步
	public string ToJson()
	{
		var jobj = new JSONObject();

		// Writes the decrypted value of every stat under its enum name, HP, SP and DS included,
		// and skips Max because it is only a count.
		foreach(var kind in (Kind[])System.Enum.GetValues(typeof(Kind))){
			if(kind == Kind.Max){
				continue;
			}
			jobj.AddField(kind.ToString(), this.GetAntiCheatValue(kind));
		}

		// The counts written here tell FromJson how many indexed pairs to read back.
		jobj.AddField("skillIdLv", skillIdLv.Count);
		jobj.AddField("infIdLv", infIdLv.Count);
		jobj.AddField("Camp", _iCamp);

		// Pairs are numbered from 0 in dictionary enumeration order, so two skills give
		// skillId0/skillLv0 and skillId1/skillLv1.
		int cid = 0;
		foreach(var ip in skillIdLv){
			jobj.AddField("skillId"+cid, ip.Key);
			jobj.AddField("skillLv"+cid, ip.Value);
			cid++;
		}
		cid = 0;
		foreach(var ip in infIdLv){
			jobj.AddField("infId"+cid, ip.Key);
			jobj.AddField("infLv"+cid, ip.Value);
			cid++;
		}

		return jobj.ToString();
	}
	public void FromJson(string json)
	{
		int iv = 0;
		var js = new GLib.GUtJsSerializeRead(new JSONObject(json));
		foreach(var kind in (Kind[])System.Enum.GetValues(typeof(Kind))){
			if(js.Serialize(kind.ToString(), ref iv)){
				// HP, SP and DS are read but never applied, so the receiver keeps its own current
				// values for them.
				if(kind == Kind.HP || kind == Kind.SP || kind == Kind.DS)
				{
					continue;
				}
				// This writes the slot directly and then records it, skipping CheckCheat, so
				// values arriving from another copy are not flagged.
				this.SetAntiCheatValue(kind, iv);
				this.UpdateCheckValue(kind);
			}
		}

		int ival = 0;
		if(js.Serialize("Camp", ref ival)){
			_iCamp = ival;	
		}

		int cnt = 0;
		int id = 0;
		int lv = 0;
		// The map is cleared only when the count key exists; if it is missing, cnt stays 0 and the
		// existing entries are kept unchanged.
		if(js.Serialize("skillIdLv", ref cnt)){
				skillIdLv.Clear();
		}
		for(int i=0; i<cnt; ++i){
			// An entry is added only when both its ID and level keys are read, so an incomplete
			// pair is skipped without stopping the loop.
			if(js.Serialize("skillId"+i, ref id) && js.Serialize("skillLv"+i, ref lv)){
				skillIdLv.Add(id, lv);	
			}
		}
		cnt = 0;
		if(js.Serialize("infIdLv", ref cnt)){
			infIdLv.Clear();
		}
		for(int i=0; i<cnt; ++i){
			if(js.Serialize("infId"+i, ref id) && js.Serialize("infLv"+i, ref lv)){
				infIdLv.Add(id, lv);
			}
		}
	}

	#endregion
	public int _DropCardIndex = -1;
	public List<int> _liRandomDropIndex = new List<int>();
	
}

/**
 * @file Card.cs
 * @brief 卡片實體類別
 * @date 2014/5/23
 *
 * 這個類別是手機遊戲上的卡片實體類別
 * 此類別包含了伺服器上的卡片資料結構並應用
 * 於資料實體化上
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/**
 * 遊戲物件命名空間
 *
 * 此為所有遊戲物件所依附的命名空間 其包含了
 * 遊戲物件的基本資料和行為
 */
namespace Game
{
	/// <summary>
	/// Runtime card instance. It holds per-card progress next to a CardInfo static row: level,
	/// experience, ten skill level and experience slots, surpass and wake-up counts, and equipment,
	/// totem and shield slot IDs. From these it derives stats, skill bonuses, feed costs and JSON
	/// forms by looking values up in the CommonData tables. Derived values such as Level, stats and
	/// skill lookups read Info, so Info must be set before they are used; a freshly constructed
	/// card has it null.
	/// </summary>
	public sealed class Card
	{
		/// <summary>
		/// The value "-1" marks the card as a fragment entry (see IsFragment); any other value,
		/// empty included, is a normal card.
		/// </summary>
		string	m_ID = string.Empty;	/// @brief 內部屬性變數 - 卡片唯一識別單碼
		CardInfo	m_Info;				/// @brief 內部屬性變數 - 卡片對應的靜態表格資訊
		/// <summary>
		/// Raw stored level. The Level getter clamps it into the Info range, but IsMaxLevel
		/// compares this raw value.
		/// </summary>
		int		m_Level;				/// @brief 內部屬性變數 - 目前的強化等級

		int		m_Exp;					/// @brief 內部屬性變數 - 目前累積的經驗值
		/// <summary>
		/// Ten entries, allocated in the constructor. Slots 0-4 map to the Info skills and slots 5
		/// and up to star skills (see GetSkillLevelInfo).
		/// </summary>
		int[]	m_SkillLevelList;		/// @brief 內部屬性變數 - 技能的强化等级内容
		bool	m_Valuable;				/// @brief 內部屬性變數 - 是否已經標誌為貴重物
		bool	m_NewGot;				/// @brief 內部屬性變數 - 是否已經被檢視過
		int[]	m_SkillExpList;			/// @brief 內部屬性變數 - 技能欄位目前累積的經驗值
		/// <summary>
		/// Read only through GotDateTime, where zero or a negative value means no recorded time.
		/// </summary>
		long	m_GotTime;				/// @brief 內部屬性變數 - 卡片的取得時間
		int		m_SurpassTimes;			/// @brief 内部屬性變數 - 卡片超越次數
		int		m_Wakeup;				/// @brief 内部屬性變數 - 卡片覺醒次數
		/// <summary>
		/// Filled from the "fragment" field in jsObjToCardUseTotem.
		/// </summary>
		public int		fragment;				/// @brief 內部屬性變數 - 这张卡需要的碎片数量
		/// <summary>
		/// Length fixed by EQUIPMENT_SLOT_COUNT at construction; TotemList and ShieldList use the
		/// totem and shield counts the same way.
		/// </summary>
		string[] m_EquipmentList;		/// @brief 装备列表
		string[] m_TotemList;			/// @brief 图腾列表
		string[] m_ShieldList;			/// @brief 守护神列表
		int m_TotemSkillID;				/// @brief 图腾技能ID
		int m_TotemSkillLv;				/// @brief 图腾技能Lv
		/// <summary>
		/// Used only in the constructor to seed the encrypted storage in specialValues; the
		/// EquipEnchantValue property reads and writes specialValues, not this array.
		/// </summary>
		int[] m_EquipEnchantValue;		/// @brief 卡片藉由装备获得的属性值
		int[] m_EquipEnchantValuePlus;	/// @brief 卡片藉由装备获得的额外属性值
		/// <summary>
		/// The constructor does not create this list, so it stays null until assigned.
		/// </summary>
		List<int> m_FriendSkill;		/// @brief 好友技能强化等级内容
		public int		m_Amount = 1;			/// @brief 卡片數量
		/// <summary>
		/// Starts at 0, so a new card reports IsDead until this is set above zero.
		/// </summary>
		public float		BloodValue;				/// @brief 当前卡片生命值
		public float		MaxBlood = 100;			/// @brief 卡片最大生命值
		public string		m_OwnerID = string.Empty;		/// @brief 目前正在裝備攜帶的卡片， EF:equip 、 TM:totem ID
		public float		SizeSpace = 1;					/// @brief 圖騰占用空間大小
		public int		State;							/// @brief 卡牌死亡计数
		public int		MaxState;						/// @brief 计数上限

		/// <summary>
		/// Indices 0-3 in the order attack, heal, skill, int, which differs from the order of
		/// EquipEnchantType.
		/// </summary>
		enum AttributeType
		{
			AttackValue = 0,
			HealPoint,
			SkillPoint,
			IntPoint,
		}
		/// <summary>
		/// Numeric values follow declaration order from AccountID = 0, so inserting a member shifts
		/// every later value; new members belong at the end.
		/// </summary>
		public enum CardAttr
		{
			AccountID = 0,
			ID,						//卡片編號
			InfoID,					//卡片種類
			Level,						//等級
			Exp,						//目前累積的經驗值
			Skill_Level_1,					//技能等級
			Skill_Level_2,					//技能等級
			Skill_Level_3,					//技能等級
			Skill_Level_4,					//技能等級
			Valuable,					//貴重物
			New_Got,					//是否已經被檢視過
			Skill_Exp_1,					//技能欄位目前累積的經驗值
			Skill_Exp_2,					//技能欄位目前累積的經驗值
			Got_Time,					//取得時間
			Surpass_Times,				//卡片超越時間
			Fragment,					//碎片数量
			Amount,					//数量
			Equipment_1,				//装备1
			Equipment_2,				//装备2
			Equipment_3,				//装备3
			Totem_1,					//图腾1
			Totem_2,					//图腾2
			Totem_3,					//图腾3
			OwnerID,					// 攜帶装备的卡片ID (EF:equip ,TM:totem)
			Totem_4,					//图腾4
			Totem_5,					//图腾5
			Totem_6,					//图腾6
			Totem_SkillID,				//大图腾技能ID
			Totem_SkillLv,				//大图腾技能Lv
			Temp_Totem_SkillID,			//大图腾技能ID预览用
			Temp_Totem_SkillLv,			//大图腾技能Lv预览用
			Equip_Enchant_Value,		//卡片藉由装备获得的属性值
			Temp_Equip_Enchant_Value,	//预览用属性值
			Totem_Skill_Value,			//卡片藉由图腾获得的属性值
			Temp_Totem_Skill_Value,		//预览用属性值
			Friend_Skill,				//卡片藉由好友技能的属性值
			Skill_Level_5,					//第五技能等級
			Skill_Level_6,					//第六技能等級
			Skill_Level_7,					//第七技能等級
			Skill_Level_8,					//第八技能等級
			Skill_Level_9,					//第九技能等級
			Skill_Level_10,					//第十技能等級
			Shield_1,					//护盾1
			Shield_2,					//护盾2
			Shield_3,					//护盾3
			Shield_4,					//护盾4
			Shield_5,					//护盾5
			Shield_6,					//护盾6
			Shield_7,					//护盾7
			Shield_8,					//护盾8
			Wake_Up						//卡片覺醒
		}

		/// <summary>
		/// Sets up fixed-size storage so getters can index without null checks: ten skill slots,
		/// three equipment, six totem and eight shield slots filled with empty strings, and zeroed
		/// enchant values.
		/// </summary>
		public Card()
		{
			//技能
			m_SkillLevelList = new int[10];
			m_SkillExpList = new int[10];
			
			for (int i = 0; i < m_SkillLevelList.Length; i ++)
			{
				m_SkillLevelList[i] = 0;
				m_SkillExpList[i] = 0;
			}
			m_EquipmentList = new string[EQUIPMENT_SLOT_COUNT];
			m_TotemList = new string[TOTEM_SLOT_COUNT];
			m_ShieldList = new string[SHIELD_SLOT_COUNT];
			for (int i = 0; i < EQUIPMENT_SLOT_COUNT; i ++)
			{
				m_EquipmentList[i] = string.Empty;
			}
			for (int i = 0; i < TOTEM_SLOT_COUNT; i ++)
			{
				m_TotemList[i] = string.Empty;
			}
			for (int i = 0; i < SHIELD_SLOT_COUNT; i ++)
			{
				m_ShieldList[i] = string.Empty;
			}
			m_EquipEnchantValue = new int[(int)EquipEnchantType.MAX];
			m_EquipEnchantValuePlus = new int[(int)EquipEnchantType.MAX];
			for (int i = 0; i < (int)EquipEnchantType.MAX; i ++)
			{
				m_EquipEnchantValue[i] = 0;
				m_EquipEnchantValuePlus[i] = 0;
			}
			// Field initializers run before this body, so specialValues already exists when these
			// setters encrypt the zeroed arrays into both rows; both rows hold the encrypted form
			// of zero before any read.
			EquipEnchantValue = m_EquipEnchantValue;
			EquipEnchantValuePlus = m_EquipEnchantValuePlus;
		}
		public bool IsDead
		{
			// Zero or negative blood counts as dead.
			get { return (BloodValue <= 0); }
		}

		public Card Clone()
		{
			// MemberwiseClone is shallow. The arrays, lists and the encrypted specialValues grid
			// stay shared with the original, so changing a skill level or enchant value through
			// the clone also changes the source.
			return (Card) this.MemberwiseClone();
		}

		/**
		* @brief 屬性 卡片資訊 - 記錄卡片對應的靜態表格資訊
		*
		* @return	不另外判斷，如果設定為null可能會引發錯誤。
		*/
		public CardInfo	Info
		{
			get { return m_Info; }
			set { m_Info = value; }
		}
		public CardInfo BasicCardInfo()
		{
			int tmpInfoID;
			// Integer division clears the last two digits to find the base entry, so ID 12345
			// becomes 12300. If the table has no base row, the card's own Info is returned.
			tmpInfoID = m_Info.ID / 100 * 100;
			if (CommonData.Instance.CardInfoTable.Data.ContainsKey(tmpInfoID))
				return CommonData.Instance.CardInfoTable.Data[tmpInfoID];
			else
				return m_Info;
		}

		/**
		* @brief 屬性 卡片編號 - 記錄卡片實體的編號資料
		*/
		public string		ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public bool			IsFragment
		{
			get { return (m_ID == "-1"); }
		}

		/**
		* @brief 屬性 卡片等級 - 記錄卡片實體的等級資料，並加以安全檢查
		*
		* @return	依照靜態表格所設定的數值為基礎做法。
		*			其中最低為靜態表格所設定的最低(初始)等級。
		*			其中最高為靜態表格所設定的最高等級。
		*/
		public int Level
		{
			// With MinLevel 1 and MaxLevel 50, a stored 60 reads as 50 and a stored 0 reads as 1.
			// The setter stores the value unchecked.
			get { return Mathf.Max(Info.MinLevel, Mathf.Min(m_Level, Info.MaxLevel)); }
			set {  m_Level = value; }
		}
		/// @brief 記錄卡片實體是否已經無法再繼續強化
		public bool IsMaxLevel
		{
			// Compares the unclamped stored level with Info.MaxLevel, while IsBasicMaxLevel
			// compares the clamped Level.
			get { return MaxLV <= m_Level; }
		}
		/// @brief 記錄卡片實體是否已經無法再繼續強化
		public bool IsBasicMaxLevel
		{
			get { return (Info.MaxLevel <= this.Level); }
		}

		/**
		* @brief 屬性 卡片累積經驗 - 記錄卡片實體目前累積的經驗值
		*
		* @return	請注意：不另外判斷，如果設定為負值可能會引發錯誤。
		*/
		public int Exp
		{
			get { return m_Exp; }
			set { m_Exp = value; }
		}
		/**
		* @brief 屬性 卡片帳號 - 記錄卡片實體所歸屬的帳號
		*
		* @return	請注意：這裡的帳號名稱，其實是對應到帳號表格的uid。
		*/
		long m_Account;
		public long Account
		{
			get { return m_Account; }
			set { m_Account = value; }
		}
		public int Amount
		{
			get
			{
				// Backed by the public field m_Amount, which defaults to 1 and can also be written
				// directly.
				return m_Amount;
			}
			set
			{
				m_Amount = value;
			}
		}

		/**
		* @brief 屬性 技能等級 - 技能的等級保存在此陣列，並可以藉此做存取/設定
		*
		* @return	依照靜態表格的設定指定技能的等級陣列。
		*/
		public int[] SkillLevelList
		{
			get
			{
				return m_SkillLevelList;
			}
			set
			{
				m_SkillLevelList=value;
			}
		}

		/**
		* @brief 屬性 技能經驗 - 技能的經驗值，可以藉由此陣列屬性做存取/設定
		*
		* @return	依照靜態表格的設定指定技能的經驗值陣列。
		*/
		public int[] SkillExpList
		{
			get
			{
				return m_SkillExpList;
			}
			set
			{
				m_SkillExpList=value;
			}
		}

		/**
		* @brief 屬性 装备列表 - 装备列表，可以藉由這個屬性讀取/設定
		*
		* @return	装备列表陣列。
		*/
		public string[] EquipmentList
		{
			get
			{
				return m_EquipmentList;
			}
			set
			{
				m_EquipmentList= value;
			}
		}
		/**
		* @brief 屬性 图腾列表 - 图腾列表，可以藉由這個屬性讀取/設定
		*
		* @return	图腾列表陣列。
		*/
		public string[] TotemList
		{
			get
			{
				return m_TotemList;
			}
			set
			{
				m_TotemList= value;
			}
		}
		/**
		* @brief 屬性 守护神列表 - 守护神列表，可以藉由這個屬性讀取/設定
		*
		* @return	守护神列表陣列。
		*/
		public string[] ShieldList
		{
			get
			{
				return m_ShieldList;
			}
			set
			{
				m_ShieldList= value;
			}
		}
		/**
		* @brief 屬性 攜帶装备的卡片ID - 由某Card卡片所持有装备的卡片ID，可以藉由這個屬性讀取/設定
		*
		* @return	持有装备的卡片ID。
		*/
		public string OwnerID
		{
			get
			{
				return m_OwnerID;
			}
			set
			{
				m_OwnerID= value;
			}
		}
		/**
		* @brief 屬性 图腾SkillID - 装备的图腾SkillLvInfoID，可以藉由這個屬性讀取/設定
		*
		* @return	持有装备的卡片ID。
		*/
		public int TotemSkillID
		{
			get
			{
				return m_TotemSkillID;
			}
			set
			{
				m_TotemSkillID= value;
			}
		}
		/**
		* @brief 屬性 图腾SkillLv - 装备的图腾SkillLvInfoID等级，可以藉由這個屬性讀取/設定
		*
		* @return	持有装备的卡片ID。
		*/
		public int TotemSkillLv
		{
			get
			{
				return m_TotemSkillLv;
			}
			set
			{
				m_TotemSkillLv= value;
			}
		}

		/// <summary>
		/// Encrypts each entry with SimpleCrypt into row k of specialValues. val may have at most
		/// EquipEnchantType.MAX (4) entries; with fewer, the remaining entries keep their previous
		/// encrypted values.
		/// </summary>
		void SetAntiCheatValue(Kind k ,int[] val)
		{
			for (int i = 0; i < val.Length; i ++)
				specialValues[(int)k , i] = SimpleCrypt.BasicValueCrypt(val[i]);
		}
		int[] GetAntiCheatValue(Kind k)
		{
			// Returns a fresh array of four decrypted values each call, so editing the returned
			// array does not change the card. Write it back through the property, as JsObjToCard
			// does.
			int[] ret = new int[(int)EquipEnchantType.MAX];
			for (int i = 0; i < (int)EquipEnchantType.MAX; i ++)
				ret[i] = SimpleCrypt.BasicValueDecrypt(specialValues[(int)k , i]);
			return ret;
		}
		public int[] EquipEnchantValue
		{
			get
			{
				return GetAntiCheatValue(Kind.EquipEnchantValue);
			}
			set
			{
				SetAntiCheatValue(Kind.EquipEnchantValue, value);
			}
		}
		public int[] EquipEnchantValuePlus
		{
			get
			{
				return GetAntiCheatValue(Kind.EquipEnchantValuePlus);
			}
			set
			{
				SetAntiCheatValue(Kind.EquipEnchantValuePlus, value);
			}
		}
		public int GetEquipEnchantValue(EquipEnchantType attrType)
		{
			// Out-of-range types return 0 instead of throwing. Each call decrypts all four values
			// to read one.
			if (attrType < EquipEnchantType.HP || attrType >= EquipEnchantType.MAX)
				return 0;
			
			return EquipEnchantValue[(int)attrType];
		}
		public List<int> FriendSkill
		{
			get
			{
				return m_FriendSkill;
			}
			set
			{
				m_FriendSkill=value;
			}
		}

		public int GetSkillLevel(int n)
		{
			// Out-of-range slots read as 0, which the skill lookups treat as level 0.
			return (n >= 0 && n < m_SkillLevelList.Length) ? m_SkillLevelList[n] : 0;
		}

		public int GetSkillExp(int n)
		{
			return (n >= 0 && n < m_SkillExpList.Length) ? m_SkillExpList[n] : 0;
		}

		public bool IsSelfSkill(int n)
		{
			// A slot with no level info counts as a self skill; otherwise only target -1 does. The
			// lookup runs twice.
			if(GetSkillLevelInfo(n) == null)
				return true;
			else
				return (GetSkillLevelInfo(n).m_Target == -1); 
		}

		public string GetWeapon(int WeaponIndex)
		{
			// Takes a combined 1-based index. 1 up to the equipment count maps to EquipmentList
			// and higher values map to TotemList, so with three equipment slots index 4 is totem 0
			// and index 9 is totem 5. Below 1 returns "0"; callers must stay within the equipment
			// plus totem count.
			if(WeaponIndex < 1)
				return "0";
			if(WeaponIndex <= m_EquipmentList.Length)
				return EquipmentList[WeaponIndex-1];
			else
				return TotemList[WeaponIndex-m_EquipmentList.Length-1];
		}
		public void SetWeapon(string WeaponID, int WeaponIndex)
		{
			// Same index mapping as GetWeapon; indexes below 1 are ignored.
			if(WeaponIndex < 1)
				return;
			if(WeaponIndex <= m_EquipmentList.Length)
				EquipmentList[WeaponIndex-1] = WeaponID;
			else
				TotemList[WeaponIndex-m_EquipmentList.Length-1] = WeaponID;
		}

		public SkillLvInfo GetSkillLevelInfo(int n)
		{
			// Slots 0-4 come from the card's own skill IDs. Slot 5 and above come from the star
			// skill table, keyed by BaseInfoID and the slot number.
			int skillID = n < 5 ? Info.GetSkillID(n) : CommonData.Instance.StarSkillTable.GetStarSkillID(BaseInfoID, n);
			// While the character skill demo is active, every skill is looked up at level 1
			// regardless of the card's progress.
			int level = CharacterSkillDemo.instance.isActive ? 1 : GetSkillLevel(n);
			SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(skillID, level);
			return info;
		}

		public SkillLvInfo GetEquipSkillLevelInfo(int n, int baseID, int type)
		{
			// The skill ID is keyed by baseID + type and slot n, but the level comes from this
			// card's own skill level list.
			int skillID = CommonData.Instance.EquipSkillTable.GetSkillID(baseID + type, n);
			int level = GetSkillLevel(n);
			SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(skillID, level);
			return info;
		}
		public SkillLvInfo GetTotemSkillLevelInfo() {
			// Uses the stored totem skill pair as is; both are 0 until set.
			SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(m_TotemSkillID, m_TotemSkillLv);
			return info;
		}
		public List<SkillLvInfo> GetShieldSkillLevelInfo()
		{
			// infoCount maps a shield InfoID to how many slots hold a card of that kind; infoSkill
			// maps an InfoID to the chosen skill ID.
			var infoCount	= new Dictionary<int, int> ();
			var infoSkill	= new Dictionary<int, int> ();
			for (int i = 0; i < ShieldList.Length; i++) {
				// Empty strings and "0" both mean an empty shield slot.
				if ( ShieldList[i] != string.Empty && ShieldList[i] != "0") {
					var card		= FightingFormula.GetCardInAlbumByID (ShieldList[i]);
					// A shield card missing from every album is skipped, as in GetShieldPower.
					if (card == null)
						continue;
					if ( infoCount.ContainsKey (card.InfoID)) {
						infoCount[card.InfoID]++;
					}
					else {
						infoCount.Add (card.InfoID, 1);
					}
				}
			}
			foreach (var i in infoCount) {
				// Picks the entry with the largest m_Combo the count reaches, and ties go to the
				// later entry because of <=. Example: three shields of one kind with entries at
				// combo 2 and 3 pick the combo-3 skill. A single shield with the same entries
				// picks nothing, and that kind is left out of the result.
				int maxCombo = -1;
				foreach (var skill in CommonData.Instance.BGSkillTable.Data[i.Key]) {
					if ( i.Value >= skill.m_Combo && maxCombo <= skill.m_Combo ) {
						maxCombo = skill.m_Combo;
						infoSkill[i.Key] = skill.m_SkillID;
					}
				}
			}
			List<SkillLvInfo> returnListSkill = new List<SkillLvInfo>();
			foreach (var i in infoSkill) {
				// Each chosen skill is reported at its maximum level, not a stored level.
				returnListSkill.Add( CommonData.Instance.SkillLvTable.GetMaxLvInfo( i.Value));
			}
			return returnListSkill;
		}
		public int GetMaxSkillLevel(int n)
		{
			int skillID = n < 5 ? Info.GetSkillID(n) : CommonData.Instance.StarSkillTable.GetStarSkillID(BaseInfoID, n);
			SkillLvInfo target = CommonData.Instance.SkillLvTable.GetMaxLvInfo(skillID);
			// A slot with no skill gives 0, so IsSkillMaxLevel reports such a slot as maxed (0 >=
			// 0).
			return target != null ? target.m_Level : 0;
		}

		public bool IsSkillMaxLevel(int n)
		{
			int curLv = GetSkillLevel(n);
			int maxLv = GetMaxSkillLevel(n);
			
			return (curLv >= maxLv);
		}

		public List<SkillLvInfo> GetInfluenceSkillList(bool excludeSelf)
		{
			List<SkillLvInfo> list = new List<SkillLvInfo>();
			
			// Walks all ten slots but skips 0 and 2. Missing info is dropped, and with excludeSelf
			// so are self-targeted skills.
			for (int i = 0; i < 10; i++)
			{
				if( i==0 || i==2) continue;
				SkillLvInfo info = GetSkillLevelInfo(i);
				
				if (info == null || (excludeSelf && info.IsSelfSkill)) continue;
				
				list.Add(info);
			}
			
			return list;
		}

		public int GetSkillPower(Card cardSrc)
		{
			int power = 0;
			SkillLvInfo skill = null;
			
			for (int i = 0; i < 10; i++)
			{
				skill = GetSkillLevelInfo(i);
				// Slots without a skill, or whose skill has no max-level entry, add nothing.
				if (skill == null || GetMaxSkillLevel(i) == 0) 
				{
					continue;
				}
				
				power +=  CommonData.Instance.GetSkillPower(skill.m_ID, skill.m_Level, cardSrc);
			}
			
			return power;
		}
		public int GetEquipSkillPower(Card cardSrc, int type)
		{
			int power = 0;
			SkillLvInfo skill = null;

			// Only slots 0-7 are summed. The skill comes from cardSrc's BaseInfoID plus type,
			// while the level comes from this card.
			for (int i = 0; i < 8; i++)
			{
				skill = GetEquipSkillLevelInfo(i, cardSrc.BaseInfoID, type);
				
				if (skill == null)
				{
					continue;
				}
				
				power +=  CommonData.Instance.GetSkillPower(skill.m_ID, skill.m_Level, cardSrc);
			}
			
			return power;
		}
		/**
		* @brief 屬性 貴重物 - 貴重物作為不會被吃掉的保護，可以藉由此屬性做存取/設定
		*/
		public bool Valuable
		{
			get
			{
				return m_Valuable;
			}
			set
			{
				m_Valuable = value;
			}
		}

		/**
		* @brief 屬性 已經被檢視過 - 是否被檢視過，可以藉由此屬性做存取/設定
		*/
		public bool NewGot
		{
			get
			{
				return m_NewGot;
			}
			set
			{
				m_NewGot = value;
			}
		}

		/** 屬性 卡片種類 INFOID
		 * 使用來作為卡片定義資料的連結對應
		 */
		public int InfoID
		{
			get { return m_Info.m_ID; }
		}
		/** 屬性 卡片基礎種類 BASEINFOID
		 * 扣除階段 1、2 部分的基礎屬性，後兩碼為 0
		 * 使用來作為卡片定義資料的連結對應
		 */
		public int BaseInfoID
		{
			// Clears the last two digits, for example 12345 to 12300; star skill lookups use this
			// value.
			get { return m_Info.ID / 100 * 100; }
		}

		/** 屬性 卡片時戳 INFOID
		 * 使用來作為記錄卡片的取得時間
		 */
		public long GotTime
		{
			set { m_GotTime = value; }

		}

		/** 屬性 卡片得到時間 DateTime
		 * 使用來作為記錄卡片的取得時間
		 */
		public System.DateTime GotDateTime
		{
			// A timestamp of 0 or below yields the current local time on each read.
			get { return (m_GotTime > 0) ? GLib.GUtTime.TimeStampToLocalTime(m_GotTime) : System.DateTime.Now ; }
		}

		/** 屬性 卡片超越時間 ST
		 * 使用來記錄卡片的超越時間
		 */
		public int SurpassTimes
		{
			get { return m_SurpassTimes; }
			set { m_SurpassTimes = value; }
		}

		public int SurpassLevel
		{
			// Example: 5 levels per surpass and 3 surpasses give 15.
			get { return CommonData.Instance.GameSettings.GetSurpassLevelPerTimes() * SurpassTimes; }
		}

		public int Star 
		{
			// Rank plus surpass count, capped at the player's wake-up star limit; a null Info
			// counts as rank 0. Example: rank 4, 2 surpasses and limit 5 give 5.
			get { return Mathf.Min(GameApp.Instance.SelfData.WakeupStarLimit, (m_Info != null ? m_Info.Rank : 0) + m_SurpassTimes); }
		}

		public int Wakeup
		{
			get { return m_Wakeup; }
			set { m_Wakeup = value; }
		}

		/** 屬性 最高等級 MaxLV
		 * 使用來判斷是否可以吸收卡片的條件
		 */
		public int MaxLV
		{
			// The table maximum, without any surpass levels added.
			get {return Info.MaxLevel;}
		}
		/** 檢查武器類別 */
		public bool IsSpear()
		{
			// Weapon type ranges: 1-3 spear, 4-6 sword, 7-9 punch, 10-12 heavy, 13-15 pair. Types
			// 0 and 16 or above match none of these.
			return (m_Info.WeaponType > 0 && m_Info.WeaponType < 4 ) ? true : false;
		}
		public bool IsSword()
		{
			return (m_Info.WeaponType > 3 && m_Info.WeaponType < 7 ) ? true : false;
		}
		public bool IsPunch()
		{
			return (m_Info.WeaponType > 6 && m_Info.WeaponType < 10 ) ? true : false;
		}
		public bool IsHeavy()
		{
			return (m_Info.WeaponType > 9 && m_Info.WeaponType < 13 ) ? true : false;
		}
		public bool IsPair()
		{
			return (m_Info.WeaponType > 12 && m_Info.WeaponType < 16 ) ? true : false;
		}
		/**
		 * @brief 靜態函數 - 計算強化的手續費
		 *
		 * 這個靜態函數用來計算，以目前強化中的主卡和強化素材之間所需要付出的手續費
		 *
		 * @param	target		強化中的主卡
		 * @param	materials	強化中的素材
		 *
		 * @return	針對主卡、素材所有搭配計算後，所需支付的最高手續費
		 *
		 * @remark	
		 * 強化素材的系統定義分兩種，等級素材與技能素材。
		 * 不同的強化素材會得到的經驗值不同，同時也會加成到技能的經驗值分配，以達到技能強化的目的。
		 */
		public static int CalculateFeedFee(Card target, List<Card> materials)
		{
			float rk = target.Info.Rank;
			float ql = target.Info.Quality;
			float lv = target.Level;
			// FeedCostFactor must hold at least three numbers, a, b and c.
			float[] param = GameSettings.Instance.Get("FeedCostFactor").list.ToArray().Select(i=> i.n).ToArray();
			float a = param[0];
			float b = param[1];
			float c = param[2];
			
			// The cast truncates toward zero, and Level is the clamped value. Example: rank 3,
			// quality 1, level 10, a 10, b 5, c 1 give (30 + 10) × 10 × 1 = 400.
			int fee = (int)((rk*a + (ql+1)*b)*lv*c);
			
			int count = 0;
			// The fee is charged per material. Null entries are not counted, so two materials give
			// 800 in that example.
			foreach (Card card in materials) {
				if (card != null) {
					count++;
				}
			}
			
			return fee * count;
		}

		/**
		 * @brief 靜態函數 - 計算強化所後可以得到的經驗值
		 *
		 * 這個靜態函數用來計算，將主卡強化後可以得到的經驗值
		 *
		 * @param	target		強化中的主卡
		 * @param	materials	強化中的素材
		 *
		 * @return	主卡強化後，所得到的經驗值
		 *
		 * @remark	
		 * 強化素材的系統定義分兩種，等級素材與技能素材。
		 * 不同的強化素材會得到的經驗值不同，同時也會加成到技能的經驗值分配，以達到技能強化的目的。
		 */
		public static int CalculateFeedExp(Card target, List<Card> materials)
		{
			int totalExp = 0;
			foreach (Card card in materials)
			{
				if (card != null)
				{
					// Type 0 targets use the material's general feed experience; other targets use
					// its equipment feed experience.
					int exp = (target.Info.Type == 0) ? 
                        card.Info.m_FedGeneralExp : card.Info.m_FedEquipmentExp;
					// Multiplied as int before conversion, then boosted by 1.5 for a camp match.
					// Example: 5 exp at material level 3 gives 15, and 22.5 with a camp match;
					// Convert.ToInt32 rounds half to even, so 22 is added.
					double totalTmpExp = System.Convert.ToDouble(exp * card.Level);
					totalTmpExp *= (target.Info.Camp == card.Info.Camp) ? 1.5 : 1;
					
					totalExp += System.Convert.ToInt32(totalTmpExp);
				}
			}
			
			return totalExp;
		}

		/**
		 * @brief 靜態函數 - 計算強化所後可以得到的技能經驗值
		 *
		 * 這個靜態函數用來計算，將主卡強化後可以得到的技能經驗值
		 * 技能的經驗值分配如遊戲設計圖，目前包含四個技能(第五技能隨著星數增加開放)
		 *
		 * @param	target		強化中的主卡
		 * @param	materials	強化中的素材
		 *
		 * @return	主卡強化後，所得到的技能經驗值陣列
		 *
		 * @remark	
		 * 強化素材的系統定義分兩種，等級素材與技能素材。
		 * 不同的強化素材會得到的經驗值不同，同時也會加成到技能的經驗值分配，以達到技能強化的目的。
		 */
		public static List<int> CalculateFeedSkExp(Card target, List<Card> materials)
		{
			// Only the first two skill slots receive feed experience. The list always has two
			// entries, with 0 for slots the target lacks.
			int MAX_SKILL_COUNT = 2;
			List<int> infoList = new List<int>();

			for (int i = 0; i < MAX_SKILL_COUNT; i++) infoList.Add(0);

			for (int i = 0; i < MAX_SKILL_COUNT; i++)
			{
				int targetSkillID = target.Info.GetSkillID(i);

				if (targetSkillID <= 0)
				{
					continue;
				}

				foreach (Card card in materials)
				{
					if (card == null || card.Info == null)
					{
						continue;
					}

					int materialSkillID = card.Info.GetUpgradeSkillID(i);

					// A material counts when its upgrade skill in the same slot matches the
					// target's skill, or when it is an all-purpose skill book.
					if (targetSkillID != materialSkillID && !card.Info.IsAllPurposeSkillBook)
					{
						continue;
					}

					// An all-purpose book without its own skill ID uses the target's skill ID. A
					// material with skill level 0 uses its Info upgrade skill level to look up
					// m_FeedExp.
					materialSkillID = (materialSkillID <= 0) ? targetSkillID : materialSkillID;
					int materialSkillLevel = (card.GetSkillLevel(i) == 0) ? card.Info.GetUpgradeSkillLevel(i) : card.GetSkillLevel(i);
					
					SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(materialSkillID, materialSkillLevel);
					if (info != null)
					{
						infoList[i] += info.m_FeedExp;
					}
				}
			}
			return infoList;
		}

		public int AccumulatedExp
		{
			get
			{
				int exp = Exp;
				// Adds the requirement for levels 1 through Level-1 to the current Exp. Example:
				// at level 3 this is Exp + RequiredExp(1) + RequiredExp(2). The loop starts at 1,
				// not Info.MinLevel.
				for(int i=1; i<Level; i++)
				{
					exp += CommonData.Instance.CardLevelTable.RequiredExp(i,m_Info.m_ExpType);
				}
				return exp;
			}
		}

		public int SalePrice
		{
			get
			{
				// Scales with the clamped level.
				return Info.m_SalePrice*Level;
			}
		}

		/** 屬性 升級所需經驗 */
		public int RequiredExp
		{
			get { return CommonData.Instance.CardLevelTable.RequiredExp(Level,m_Info.m_ExpType); }
		}

		/** 距離升級還需要 */
		public int ExpToNextLV
		{
			// Never negative.
			get { return ( (RequiredExp - Exp) >= 0 ) ? RequiredExp - Exp : 0; }
		}

		public int RequiredExpByLevel(int mLevel)
		{
			return CommonData.Instance.CardLevelTable.RequiredExp(mLevel,m_Info.m_ExpType); 
		}

		public int RequiredExpFromNowToMax
		{
			get
			{
				int totalExp = 0;
				// Sums requirements from MinLevel until the level table returns 0, so the table
				// must return 0 past its last level for the loop to end. Experience already
				// accumulated is then subtracted.
				for (int i = m_Info.MinLevel; CommonData.Instance.CardLevelTable.RequiredExp(i,m_Info.m_ExpType) != 0; i++)
				{
					totalExp += CommonData.Instance.CardLevelTable.RequiredExp(i,m_Info.m_ExpType);
				}
				return totalExp - AccumulatedExp;
			}
		}

		/** 屬性 生命	血量*/
		public int HealthPoint
		{
			get
			{
				// Type 0 cards use SurpassRatio and other types use EquipSurpassRatio, both at the
				// current Star.
				float surpassRate = 0;
				if( Info == null)
					surpassRate = 1;
				else if(Info.Type == 0)
					surpassRate = CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
				else
					surpassRate = CommonData.Instance.GameSettings.EquipSurpassRatio(1, this.Star);
				// Takes the table base at the clamped level, scales it by the card's percentage
				// and the surpass rate, truncates, then adds the wake-up bonus. Example: base
				// 1000, m_HPMin 120 and rate 1.1 give 1000 × 120 / 100 = 1200, then 1320.
				return (int)(CommonData.Instance.HeroBasicTable.Data[this.Level].m_HP * Info.m_HPMin / 100 * surpassRate) + HealthPointWakeBonus();
			}
		}
		/** 屬性 攻擊力*/
		public int AttackValue
		{
			get
			{
				float surpassRate = 0;
				if( Info == null)
					surpassRate = 1;
				else if(Info.Type == 0)
					surpassRate = CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
				else
					surpassRate = CommonData.Instance.GameSettings.EquipSurpassRatio(1, this.Star);
				return (int)(CommonData.Instance.HeroBasicTable.Data[this.Level].m_Attack * Info.m_AtkMin / 100 * surpassRate) + AttackValueWakeBonus();
			}
		}
		/** 屬性 IntPoint
		 * use for get/set Int value
		 */
		/** 屬性 智力*/
		public int IntPoint
		{
			get
			{
				float surpassRate = 0;
				if( Info == null)
					surpassRate = 1;
				else if(Info.Type == 0)
					surpassRate = CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
				else
					surpassRate = CommonData.Instance.GameSettings.EquipSurpassRatio(1, this.Star);
				return (int)(CommonData.Instance.HeroBasicTable.Data[this.Level].m_Int * Info.m_IntMin / 100 * surpassRate) + IntPointWakeBonus();
			}
		}
		/** 屬性 魔法值*/
		public int SKillPoint
		{
			get
			{
				float surpassRate = 0;
				if( Info == null)
					surpassRate = 1;
				else if(Info.Type == 0)
					surpassRate = CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
				else
					surpassRate = CommonData.Instance.GameSettings.EquipSurpassRatio(1, this.Star);
				return (int)(CommonData.Instance.HeroBasicTable.Data[this.Level].m_MP * Info.m_SPMin / 100 * surpassRate) + SKillPointWakeBonus();
			}
		}
		/** 屬性 Get Value By Level Lv*/
		public int HealthPointByLevel(int lv)
		{
			// Unlike HealthPoint, this uses SurpassRatio for every card type and reads the table
			// at lv instead of the clamped Level. The other ByLevel methods do the same.
			float surpassRate = Info==null? 1: CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
			return (int)(CommonData.Instance.HeroBasicTable.Data[lv].m_HP * Info.m_HPMin / 100 * surpassRate) + HealthPointWakeBonus();
		}
		public int AttackValueByLevel(int lv)
		{
			float surpassRate = Info==null? 1: CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
			return (int)(CommonData.Instance.HeroBasicTable.Data[lv].m_Attack * Info.m_AtkMin / 100 * surpassRate) + AttackValueWakeBonus();
		}
		public int IntPointByLevel(int lv)
		{
			float surpassRate = Info==null? 1: CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
			return (int)(CommonData.Instance.HeroBasicTable.Data[lv].m_Int * Info.m_IntMin / 100 * surpassRate) + IntPointWakeBonus();
		}
		public int SKillPointByLevel(int lv)
		{
			float surpassRate = Info==null? 1: CommonData.Instance.GameSettings.SurpassRatio(1, this.Star);
			return (int)(CommonData.Instance.HeroBasicTable.Data[lv].m_MP * Info.m_SPMin / 100 * surpassRate) + SKillPointWakeBonus();
		}
		private int HealthPointWakeBonus(){
			int bonus = 0;
			// Only type 0 cards with at least one wake-up get a bonus. It sums entries from the
			// base ID through base + Wakeup - 1 whose StatusType is 3, so base 12300 with Wakeup 2
			// checks 12300 and 12301. The other bonus methods use types 2 (attack), 1 (int) and 4
			// (skill point).
			if(this.Wakeup > 0 && Info.Type == 0) {// is card
				for ( int i = Info.ID/100*100; i <= Info.ID/100*100+Wakeup-1; i++) {
					if ( CommonData.Instance.WakeupDataTable.GetWakeupData(i).StatusType == 3) {
						bonus += CommonData.Instance.WakeupDataTable.GetWakeupData(i).m_StatusAdd;
					}
				}
			}
			return bonus;
		}
		private int AttackValueWakeBonus(){
			int bonus = 0;
			if(this.Wakeup > 0 && Info.Type == 0) {// is card
				for ( int i = Info.ID/100*100; i <= Info.ID/100*100+Wakeup-1; i++) {
					if ( CommonData.Instance.WakeupDataTable.GetWakeupData(i).StatusType == 2) {
						bonus += CommonData.Instance.WakeupDataTable.GetWakeupData(i).m_StatusAdd;
					}
				}
			}
			return bonus;
		}
		private int IntPointWakeBonus(){
			int bonus = 0;
			if(this.Wakeup > 0 && Info.Type == 0) {// is card
				for ( int i = Info.ID/100*100; i <= Info.ID/100*100+Wakeup-1; i++) {
					if ( CommonData.Instance.WakeupDataTable.GetWakeupData(i).StatusType == 1) {
						bonus += CommonData.Instance.WakeupDataTable.GetWakeupData(i).m_StatusAdd;
					}
				}
			}
			return bonus;
		}
		private int SKillPointWakeBonus(){
			int bonus = 0;
			if(this.Wakeup > 0 && Info.Type == 0) {// is card
				for ( int i = Info.ID/100*100; i <= Info.ID/100*100+Wakeup-1; i++) {
					if ( CommonData.Instance.WakeupDataTable.GetWakeupData(i).StatusType == 4) {
						bonus += CommonData.Instance.WakeupDataTable.GetWakeupData(i).m_StatusAdd;
					}
				}
			}
			return bonus;
		}
		/** 屬性 防護盾*/
		public int DSPoint
		{
			get { return Info.m_DefShield; }
		}

		/** 屬性 武器SFX ID */
		public string GetCardSFX()
		{
			return m_Info.m_SFXname;
		}

		/** 屬性 技能說明 ID
		 * 使用來取得目前技能正確的說明ID
		 * 此API 不但用來判斷是否為正常的技能
		 * 如果此ID無效是技能還未解開，會採用技能解開資訊格
		 * 子的說明ID。
		 */
		public int GetSkillDescriptionID(int i)
		{
			// Indexes outside 0 to MAX_SKILL_NUM-1 return 0. A slot with skill ID 0 falls back to
			// its upgrade skill ID.
			if( i < 0 || i >= CardInfo.MAX_SKILL_NUM )
				return 0;
			return Info.m_SkillIDs[i] != 0 ? Info.m_SkillIDs[i] : Info.m_UpgradeSkillIDs[i];
		}

		/**
		 * @brief 技能強化所需求的經驗值
		 *
		 */
		public int GetSkillRequiredExp(int i)
		{
			int id = Info.GetSkillID(i);
			int lv = GetSkillLevel(i);
			
			// Returns 0 for no skill, level 0, or a skill already at max level, so
			// GetSkillExpToNextLV reports 0 too.
			if (lv <= 0 || id <= 0 || lv >= CommonData.Instance.SkillLvTable.GetSkillMaxLv(id))
			{
				return 0;
			}

			SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(id, lv);
			
			return (info != null) ? info.m_LvUpExp : 0;
		}

		public int GetSkillExpToNextLV(int i)
		{
			int skillMaxExp = GetSkillRequiredExp(i);
			int skillExp = GetSkillExp(i);
			// Never negative.
			return ( skillMaxExp - skillExp > 0 ) ? (skillMaxExp - skillExp) : 0;
		}
		
		public CardDataUpgrade CaculateSkillUpdrade(SkillLvInfo skillInfo, SkillLvInfo.CoditionType type = SkillLvInfo.CoditionType.AllPass)
		{
			CardDataUpgrade tmpCardUpgrade = new CardDataUpgrade();
			// Bonuses are computed only when the skill's target matches this card and its first
			// condition is AllPass or equals type. Otherwise every field stays at the CardDataUpgrade
			// defaults.
			if( skillInfo != null
			   && CompareSkillTarget(this, skillInfo)
			   && CompareSkillCodition((SkillLvInfo.CoditionType)skillInfo.m_Codition[0], type)
			   )
			{
				// Base stats are read once, in the order HP, attack, int, skill point. Codes 0-3
				// and the two-digit codes index this array.
				int[] baseValue = {
					this.HealthPoint,
					this.AttackValue,
					this.IntPoint,
					this.SKillPoint
				};
				int[] finalValue = new int[4];
				// rateFactor slots: 0 attack rate, 1 damage, 2-5 the skill point rates, 6 evade, 7
				// critical, 8 random attack rate.
				float[] rateFactor = new float[9];
				float attackRate = 0f, shieldAtkRate = 0f, shieldDamageRate = 0f;
				float critical = 0f;
				float[] hitShield = new float[2] { 0, 0};
				float[] battleCampRate = new float[6] { 0,0,0,0,0,0}; // 支線
				float[] battleCampAtkRate = new float[6] { 0,0,0,0,0,0}; // 支線
				float[] battleCampAtkRandRate = new float[6] { 0,0,0,0,0,0}; // 支線
				float[] battleCampCriticalRate = new float[6] { 0,0,0,0,0,0}; // 支線
				int[] resistance = new int[5] { 0, 0, 0, 0, 0 };
				float AtkSpeed = 0;
				float DSTimeRate = 0;
				float MovingSpeedRate = 0;
				float[] DSRate = new float[2] {0 , 0};
				float[] DSAddRate = new float[2] {0 , 0};
				float DefDazetRate = 0;

				for (int i = 0; i < skillInfo.m_Function.Length; i++) 
				{
					if (skillInfo.m_Function[i].id == 0) continue;

					// Only function id 1 contributes; any other id is ignored.
					switch(skillInfo.m_Function[i].id)
					{
					case 1:
						// Cards whose Type is not 0 get no bonuses from function 1.
						if(Info.Type != 0)
							break;
						// Codes 0-3 add round(base × p1 / 1000 + p2) to that stat. Example: attack
						// 500 with p1 200 and p2 10 adds 110.
						if(skillInfo.m_Function[i].parameter[0] < 4)
						{

							float tmp = baseValue[skillInfo.m_Function[i].parameter[0]];
							finalValue[skillInfo.m_Function[i].parameter[0]] += Mathf.RoundToInt((tmp * skillInfo.m_Function[i].parameter[1] * 0.001f) + skillInfo.m_Function[i].parameter[2] );
						}
						else if(skillInfo.m_Function[i].parameter[0] >= 4 && skillInfo.m_Function[i].parameter[0] < 10)
						{
							if(skillInfo.m_Function[i].parameter[0] == 4)
							{
								// For code 4, a p2 of 1000 or more adds (p1 - 1000) / 1000 to the
								// attack rate, so p1 1200 adds 0.2. Otherwise p1 goes to the
								// random attack rate and p2 to critical.
								if(skillInfo.m_Function[i].parameter[2]>=1000)
								{
									rateFactor[0] += (skillInfo.m_Function[i].parameter[1] - 1000) * 0.001f;
								}
								else
								{
									rateFactor[0+8] += skillInfo.m_Function[i].parameter[1] * 0.001f;
									attackRate = skillInfo.m_Function[i].parameter[1] * 0.001f;
									rateFactor[0+7] += skillInfo.m_Function[i].parameter[2] * 0.001f;
									critical = skillInfo.m_Function[i].parameter[2] * 0.001f;
								}
							}
							else
							{
								// Codes 5-9 map to rateFactor[1] through [5].
								rateFactor[skillInfo.m_Function[i].parameter[0]-4] += skillInfo.m_Function[i].parameter[1] * 0.001f;
							}
						}
						else if(skillInfo.m_Function[i].parameter[0] == 99) // Shield defense rate
						{
							// Code 99 lands in slot 6, which is copied to m_Evade.
							rateFactor[0+6] += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] == 98) // saber defense rate
						{
							DefDazetRate += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] >=80 && skillInfo.m_Function[i].parameter[0] < 85) // use in battle calculation
						{
							// Codes 80-84 fill camp slots 0-4. Codes 90-95 below fill slots 0-5 of
							// the camp attack arrays, split by the same p2 >= 1000 test as code 4.
							battleCampRate[skillInfo.m_Function[i].parameter[0] % 80] += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] >=90 && skillInfo.m_Function[i].parameter[0] <= 95) // use in battle calculation
						{
							if(skillInfo.m_Function[i].parameter[2]>=1000)
							{
								battleCampAtkRate[skillInfo.m_Function[i].parameter[0] % 90] += skillInfo.m_Function[i].parameter[1] * 0.001f;
							}
							else
							{
								battleCampAtkRandRate[skillInfo.m_Function[i].parameter[0] % 90] += skillInfo.m_Function[i].parameter[1] * 0.001f;
								battleCampCriticalRate[skillInfo.m_Function[i].parameter[0] % 90] += skillInfo.m_Function[i].parameter[2] * 0.001f;
							}
						}
						else if(skillInfo.m_Function[i].parameter[0] == 10) // CD time
						{
							AtkSpeed += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] == 100) // moving speed
						{
							MovingSpeedRate += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] == 50) // defend shild 1
						{
							DSRate[0] += skillInfo.m_Function[i].parameter[1] * 0.001f;
							DSRate[1] += skillInfo.m_Function[i].parameter[2];
						}
						else if(skillInfo.m_Function[i].parameter[0] == 51) // defend shield time
						{
							DSTimeRate += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] == 52) // defend shild 2
						{
							DSAddRate[0] += skillInfo.m_Function[i].parameter[1] * 0.001f;
							DSAddRate[1] += skillInfo.m_Function[i].parameter[2];
						}
						else if(skillInfo.m_Function[i].parameter[0] == 53) // hit shield rate
						{
							hitShield[0] += skillInfo.m_Function[i].parameter[1] * 0.001f;
							hitShield[1] += skillInfo.m_Function[i].parameter[2] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] == 54) // shield attack rate
						{
							shieldAtkRate += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] == 55) // shield damage rate
						{
							shieldDamageRate += skillInfo.m_Function[i].parameter[1] * 0.001f;
						}
						else if(skillInfo.m_Function[i].parameter[0] >= 60 && skillInfo.m_Function[i].parameter[0] <= 64)
						{
							// Codes 60-64 add p1 unscaled to resistance slots 0-4; DSRate[1] and
							// DSAddRate[1] likewise take p2 unscaled.
							resistance[skillInfo.m_Function[i].parameter[0] - 60] += skillInfo.m_Function[i].parameter[1];
						}
						else
						{
							// Any other code is read as two digits: tens minus 1 picks the source
							// stat and units minus 1 the stat that receives the bonus. Example: 23
							// adds round(attack × p1 / 1000) to int. Both digits must be 1-4 for
							// the indexes to stay inside the four-entry arrays.
							int statusIdx = Mathf.FloorToInt(skillInfo.m_Function[i].parameter[0] / 10f) - 1;
							int bonus = skillInfo.m_Function[i].parameter[0] % 10  - 1;

							float tmp = baseValue[statusIdx];
							finalValue[bonus] += Mathf.RoundToInt(tmp * skillInfo.m_Function[i].parameter[1] * 0.001f );
						}
						break;
					default:
						break;
					}
				}
				tmpCardUpgrade.m_HealthPoint = finalValue[0];
				tmpCardUpgrade.m_AttackValue = finalValue[1];
				tmpCardUpgrade.m_IntValue = finalValue[2];
				tmpCardUpgrade.m_SkillPoint = finalValue[3];
				tmpCardUpgrade.m_AttackRate = rateFactor[0];
				tmpCardUpgrade.m_AttackRandRate = rateFactor[0 + 8];
				tmpCardUpgrade.m_DamageRate = rateFactor[1];
				tmpCardUpgrade.m_ShieldAtkRate = shieldAtkRate;
				tmpCardUpgrade.m_ShieldDamageRate = shieldDamageRate;
				tmpCardUpgrade.m_AtkSPRate = rateFactor[2];
				tmpCardUpgrade.m_HurtSPRate = rateFactor[3];
				tmpCardUpgrade.m_UseSPRate = rateFactor[4];
				tmpCardUpgrade.m_SaveSPRate = rateFactor[5];
				tmpCardUpgrade.m_Evade = rateFactor[6];
				tmpCardUpgrade.m_Critical  = rateFactor[7];
				tmpCardUpgrade.m_AtkSpeed = AtkSpeed;
				tmpCardUpgrade.m_MovingSpeed = MovingSpeedRate;
				tmpCardUpgrade.m_DSRate[0] = DSRate[0];
				tmpCardUpgrade.m_DSRate[1] = DSRate[1];
				tmpCardUpgrade.m_DSTimeRate = DSTimeRate;
				tmpCardUpgrade.m_DSAddRate[0] = DSAddRate[0];
				tmpCardUpgrade.m_DSAddRate[1] = DSAddRate[1];
				tmpCardUpgrade.m_HitShieldRate = hitShield[0];
				tmpCardUpgrade.m_HitShieldValue[0] = hitShield[1];
				tmpCardUpgrade.m_DefDazetRate = DefDazetRate; 
				// The copy loops use the destination lengths, so each camp array in
				// CardDataUpgrade must have at most six entries and m_Resistance at most five.
				for (int i =0 ; i < tmpCardUpgrade.m_CampRate.Length;i++)
				{
					tmpCardUpgrade.m_CampRate[i] = battleCampRate[i];
				}
				for (int i =0 ; i < tmpCardUpgrade.m_CampAtkRate.Length;i++)
				{
					tmpCardUpgrade.m_CampAtkRate[i] = battleCampAtkRate[i];
				}
				for (int i =0 ; i < tmpCardUpgrade.m_CampAtkRandRate.Length;i++)
				{
					tmpCardUpgrade.m_CampAtkRandRate[i] = battleCampAtkRandRate[i];
				}
				for (int i =0 ; i < tmpCardUpgrade.m_CampCriticalRate.Length;i++)
				{
					tmpCardUpgrade.m_CampCriticalRate[i] = battleCampCriticalRate[i];
				}
				for (int i = 0; i < tmpCardUpgrade.m_Resistance.Length; i ++)
				{
					tmpCardUpgrade.m_Resistance[i] = resistance[i];
				}
			}
			
			return tmpCardUpgrade;
		}
		public static bool CompareSkillCodition(SkillLvInfo.CoditionType skillType, SkillLvInfo.CoditionType currentType)
		{
			// An AllPass skill condition matches every current type. Otherwise the types must be
			// equal, so an AllPass current type does not match a specific skill condition.
			if( skillType == SkillLvInfo.CoditionType.AllPass)
			{
				return true;
			}
			else if ( skillType == currentType)
			{
				return true;
			}
			return false;
		}

		public static bool CompareSkillTarget(Card card, SkillLvInfo skill) {
			bool ret = false;
			if(card != null && skill != null)
			{
				// Targets -1 and 0 match any card, 1-4 a matching camp, 5 equipment, 6-10 the
				// weapon classes, and 11-13 camps 1-3 while also accepting camp 4. Unknown targets
				// and null arguments give false.
				switch(skill.m_Target)
				{
				case -1:
				case 0:
					ret = true;
					break;
				case 1:
				case 2:
				case 3:
				case 4:
					if (card.Info.Camp == skill.m_Target)
					{
						ret = true;
					}
					break;
				case 5:
					if (card.Info.Type == CardType.Equipment)
					{
						ret = true;
					}
					break;
				case 6:
					if (card.IsSpear())
					{
						ret = true;
					}
					break;
				case 7:
					if (card.IsSword())
					{
						ret = true;
					}
					break;
				case 8:
					if (card.IsPunch())
					{
						ret = true;
					}
					break;
				case 9:
					if (card.IsHeavy())
					{
						ret = true;
					}
					break;
				case 10:
					if (card.IsPair())
					{
						ret = true;
					}
					break;
				case 11:
					if (card.Info.Camp == 1 || card.Info.Camp == 4)
					{
						ret = true;
					}
					break;
				case 12:
					if (card.Info.Camp == 2 || card.Info.Camp == 4)
					{
						ret = true;
					}
					break;
				case 13:
					if (card.Info.Camp == 3 || card.Info.Camp == 4)
					{
						ret = true;
					}
					break;
				}
			}
			return ret;
		}

		/**
		* @brief 成員函數 複製自目前的卡片並以新的卡片作為回傳値。
		*
		*/
		public void CopyTo(ref Card targetCard)
		{
			// The ref argument is replaced by a new card, so the object it referenced before is
			// left untouched.
			targetCard									= new Card ();
			targetCard.m_Level							= m_Level;
			targetCard.m_Info							= m_Info;
			targetCard.m_ID								= m_ID;
			targetCard.m_Exp							= m_Exp;
			// Skill levels and experience are copied element by element. FriendSkill and
			// EquipmentList below are assigned by reference and so are shared with this card.
			targetCard.m_SkillLevelList					= new int[m_SkillLevelList.Length];
			for (int i = 0; i < m_SkillLevelList.Length; i++)
			{
				targetCard.m_SkillLevelList[i]			= m_SkillLevelList[i];
			}
			targetCard.m_Valuable						= m_Valuable;
			targetCard.m_NewGot							= m_NewGot;
			targetCard.SkillExpList						= new int[SkillExpList.Length];
			for (int i = 0; i < SkillExpList.Length; i++)
			{
				targetCard.SkillExpList[i]			    = SkillExpList[i];
			}
			targetCard.m_GotTime						= m_GotTime;
			targetCard.SurpassTimes						= SurpassTimes;
			targetCard.State							= State;
			targetCard.MaxState							= MaxState;
			targetCard.MaxBlood							= MaxBlood;
			targetCard.BloodValue						= BloodValue;
			targetCard.FriendSkill						= FriendSkill;
			targetCard.EquipmentList					= EquipmentList;
			// Goes through the property, so the values are decrypted here and re-encrypted into
			// the new card's own storage. Totems, shields, totem skill, EquipEnchantValuePlus,
			// Account, Amount, fragment, OwnerID and SizeSpace keep the constructor defaults.
			targetCard.EquipEnchantValue				= EquipEnchantValue;
			targetCard.Wakeup							= Wakeup;
		}
	

		/**
		* @brief 成員函數 傳入JSON物件後，轉換為卡片物件並以卡片物件做為反向的回傳值。
		*
		*/
		public Card jsObjToCardUseTotem(JSONObject jsObj)
		{
			// Does not read this card's state; it builds a new card from the long-form keys. A
			// null or empty object gives a default card.
			if(jsObj != null && jsObj.list.Count > 0){
				Card targetCard = new Card();
				targetCard.ID								=	jsObj.GetField("id").str;
				// The table is indexed directly, so the infoID must exist in it.
				targetCard.Info								=	CommonData.Instance.CardInfoTable.Data[(int)jsObj.GetField("infoID").l];
				targetCard.Level							=	(int)jsObj.GetField("level").l;
				targetCard.Exp								=	(int)jsObj.GetField("experience").l;
				// Only the first two skill levels and experience values are read.
				targetCard.SkillLevelList[0]				=	(int)jsObj.GetField("skillLevel1").l;
				targetCard.SkillLevelList[1]				=	(int)jsObj.GetField("skillLevel2").l;				
				targetCard.Valuable							=	jsObj.GetField("valuable").b;
				targetCard.NewGot							=	jsObj.GetField("newGot").b;
				targetCard.SkillExpList[0]					=	(int)jsObj.GetField("skillExp1").l;
				targetCard.SkillExpList[1]					=	(int)jsObj.GetField("skillExp2").l;
				targetCard.m_GotTime						=	jsObj.GetField("gotTime").l;
				targetCard.m_SurpassTimes					=	(int)jsObj.GetField("surpassTimes").l;
				targetCard.m_Wakeup							=	(int)jsObj.GetField("wakeup").l;
				int tmpFragment = 0;
				string tmpEquip1 = string.Empty; 
				string tmpEquip2 = string.Empty;
				string tmpEquip3 = string.Empty; 
				string tmpTotem1 = string.Empty; 
				string tmpTotem2 = string.Empty;
				string tmpTotem3 = string.Empty;
				string tmpTotem4 = string.Empty;
				string tmpTotem5 = string.Empty;
				string tmpTotem6 = string.Empty;
				string tmpShield1 = string.Empty;
				string tmpShield2 = string.Empty;
				string tmpShield3 = string.Empty;
				string tmpShield4 = string.Empty;
				string tmpShield5 = string.Empty;
				string tmpShield6 = string.Empty;
				string tmpShield7 = string.Empty;
				string tmpShield8 = string.Empty;
				int tmpTotemSkillID = 0;
				int tmpTotemSkillLv = 0;
				string[] tmpEquipmentList = new string[]{};
				string[] tmpTotemList = new string[]{};
				string[] tmpShieldList = new string[]{};
				int tmpLevel = 0;
				// int.Parse of the long's text throws when the value lies outside the int range.
				tmpFragment = int.Parse (jsObj.GetField("fragment").l.ToString());
				tmpEquip1      = jsObj.GetField("equipment1").str;
				tmpEquip2      = jsObj.GetField("equipment2").str;
				tmpEquip3      = jsObj.GetField("equipment3").str;
				tmpTotem1      = jsObj.GetField("totem1").str;
				tmpTotem2      = jsObj.GetField("totem2").str;
				tmpTotem3      = jsObj.GetField("totem3").str;
				tmpTotem4      = jsObj.GetField("totem4").str;
				tmpTotem5      = jsObj.GetField("totem5").str;
				tmpTotem6      = jsObj.GetField("totem6").str;
				tmpShield1     = jsObj.GetField("shield1").str;
				tmpShield2     = jsObj.GetField("shield2").str;
				tmpShield3     = jsObj.GetField("shield3").str;
				tmpShield4     = jsObj.GetField("shield4").str;
				tmpShield5     = jsObj.GetField("shield5").str;
				tmpShield6     = jsObj.GetField("shield6").str;
				tmpShield7     = jsObj.GetField("shield7").str;
				tmpShield8     = jsObj.GetField("shield8").str;
				tmpTotemSkillID = int.Parse (jsObj.GetField("totemSkillID").l.ToString());
				tmpTotemSkillLv = int.Parse (jsObj.GetField("totemSkillLv").l.ToString());
				tmpLevel		= int.Parse (jsObj.GetField("level").l.ToString());
				// Fresh arrays of three, six and eight entries replace the constructor's slot
				// arrays.
				tmpEquipmentList = new string[]{tmpEquip1, tmpEquip2, tmpEquip3 };
				tmpTotemList = new string[]{tmpTotem1,tmpTotem2,tmpTotem3,tmpTotem4,tmpTotem5,tmpTotem6 };
				tmpShieldList = new string[]{tmpShield1,tmpShield2,tmpShield3,tmpShield4,tmpShield5,tmpShield6,tmpShield7,tmpShield8};
				targetCard.EquipmentList						=	tmpEquipmentList;
				targetCard.TotemList						=	tmpTotemList;
				targetCard.TotemSkillID						=	tmpTotemSkillID;
				targetCard.TotemSkillLv						=	tmpTotemSkillLv;
				targetCard.fragment 						=	tmpFragment;
				targetCard.ShieldList						=	tmpShieldList;
				return targetCard;
			}
			return new Card();
		}

		/**
		* @brief 成員函數 轉換成為JSON物件
		*
		* @return	內部的JSONObject物件。
		*/
		public JSONObject ToJSONObject ()
		{
			JSONObject jsobj = new JSONObject(JSONObject.Type.OBJECT);
			// The short keys written here are the ones JsObjToCard reads back. Totems, shields,
			// fragment and totem skill are not written.
			jsobj.AddField("id", ID);
			jsobj.AddField("iId", (long)InfoID);
			// Writes the clamped Level, so a stored level outside the Info range comes back
			// normalized after a round trip.
			jsobj.AddField("lv", (long)Level);
			jsobj.AddField("exp", (long)Exp);
			JSONObject SkillLv = new JSONObject(JSONObject.Type.ARRAY);
			for(int i=0; i<SkillLevelList.Length; i++)
			{
				SkillLv.AddField(SkillLevelList[i]);
			}
			jsobj.AddField("skillLv", SkillLv);
			jsobj.AddField("valuable", Valuable);
			jsobj.AddField("newGot", NewGot);
			JSONObject skExp = new JSONObject(JSONObject.Type.ARRAY);
			for(int i=0; i<SkillExpList.Length; i++)
			{
				skExp.AddField(SkillExpList[i]);
			}
			jsobj.AddField("skillExp", skExp);
			jsobj.AddField("gotTime", m_GotTime);
			jsobj.AddField("surpassTimes", (long)m_SurpassTimes);
			jsobj.AddField("wakeup", (long)m_Wakeup);
			JSONObject eList = new JSONObject(JSONObject.Type.ARRAY);
			for(int i=0; i<EquipmentList.Length; i++)
			{
				eList.AddField(EquipmentList[i]);
			}
			jsobj.AddField("EList", eList);
			JSONObject ench = new JSONObject(JSONObject.Type.ARRAY);
			for(int i=0; i<EquipEnchantValue.Length; i++)
			{
				// The decrypted values are written.
				ench.AddField(EquipEnchantValue[i]);
			}
			jsobj.AddField("Enchant", ench);

			return jsobj;
		}
		/**
		* @brief 成員函數 傳入JSON物件後，轉換為卡片物件並以卡片物件做為反向的回傳值。
		*
		*/
		
		public Card JsObjToCard(JSONObject jsObj)
		{
			if(jsObj != null && jsObj.list.Count > 0){
				Card targetCard = new Card();
				targetCard.ID								=	jsObj.GetField("id").str;
				targetCard.Info								=	CommonData.Instance.CardInfoTable.Data[(int)jsObj.GetField("iId").l];
				targetCard.Level							=	(int)jsObj.GetField("lv").l;
				targetCard.Exp								=	(int)jsObj.GetField("exp").l;
				// The JSON arrays must not be longer than the card's arrays: ten skill entries,
				// three equipment entries and four enchant entries.
				for(int i = 0; i<jsObj.GetField("skillLv").list.Count; i++)
					targetCard.SkillLevelList[i]			=	(int)jsObj.GetField("skillLv").list[i].l;				
				targetCard.Valuable							=	jsObj.GetField("valuable").b;
				targetCard.NewGot							=	jsObj.GetField("newGot").b;
				for(int i = 0; i<jsObj.GetField("skillExp").list.Count; i++)
					targetCard.SkillExpList[i]				=	(int)jsObj.GetField("skillExp").list[i].l;
				targetCard.m_GotTime						=	jsObj.GetField("gotTime").l;
				targetCard.m_SurpassTimes					=	(int)jsObj.GetField("surpassTimes").l;
				targetCard.m_Wakeup							=	(int)jsObj.GetField("wakeup").l;
				for(int i=0; i<jsObj.GetField("EList").list.Count; i++)
				{
					targetCard.EquipmentList[i]				=	jsObj.GetField("EList").list[i].str;
				}
				// Works on a decrypted copy and writes it back, since changes made only to the
				// returned array would be lost.
				int[] enchant = targetCard.EquipEnchantValue;
				for(int i=0; i<jsObj.GetField("Enchant").list.Count; i++)
				{
					enchant[i]								=	(int)jsObj.GetField("Enchant").list[i].l;
				}
				targetCard.EquipEnchantValue				=	enchant;
				return targetCard;
			}
			return new Card();
		}

		/**
		* @brief 成員函數 轉換成為字串
		*
		* @return	內部的JSONObject物件，並經由print()轉換成字串。
		*/
		public override string ToString ()
		{
			// Returns the JSON text produced by ToJSONObject.
			return ToJSONObject().print();
		}

		/// <summary>
		/// Index order of the enchant arrays. MAX is the entry count and the upper bound checked in
		/// GetEquipEnchantValue.
		/// </summary>
		public enum EquipEnchantType
		{
			HP = 0,
			SKILL = 1,
			ATK = 2,
			INT = 3,
			MAX = 4
		};

		/// <summary>
		/// Row selector for specialValues; Max equals the number of rows.
		/// </summary>
		public enum Kind
		{
			EquipEnchantValue = 0,
			EquipEnchantValuePlus = 1,
			Max = 2
		};
		/// <summary>
		/// Encrypted enchant values, one row per Kind, read and written only through
		/// GetAntiCheatValue and SetAntiCheatValue.
		/// </summary>
		int[, ] specialValues = new int[2, (int)EquipEnchantType.MAX];

				/// <summary>
				/// Slot counts used by the constructor. With these values GetWeapon's combined
				/// index runs 1-3 for equipment and 4-9 for totems.
				/// </summary>
				public const int EQUIPMENT_SLOT_COUNT = 3;
				public const int TOTEM_SLOT_COUNT = 6;
				public const int SHIELD_SLOT_COUNT = 8;
			
	}

}

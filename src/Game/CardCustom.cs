/*
 * Loads card data from table rows and shapes it into objects. CardAppearanceTable keeps each
 * appearance row as raw strings that CardAppearance reads by column position. CardTable either
 * builds a CardInfo for each row as the file is read, or, in fast-load mode, records where each
 * row sits and parses it later through _MakeEntryOne, which also attaches the matching appearance.
 * CardInfo.Serialize walks the columns in a fixed order and passes most numeric stats through an
 * encrypt/decrypt pair. CardTable.CreateCard turns a loaded CardInfo into a Card, and
 * CardDataUpgrade adds up stat modifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Holds stat modifiers for a card. The array fields have fixed lengths of 6, 2 and 5, so any
    /// code that indexes them must stay inside those sizes.
    /// </summary>
    public class CardDataUpgrade
    {
        public int m_AttackValue;//攻击力修正值
        public int m_SkillPoint;//技巧修正值
        public int m_HealthPoint;//体力修正值
        public int m_IntValue;//智力修正值
        public float m_AttackRate;//攻击力提高插槽修正率
        public float m_AttackRandRate;//攻击力振幅提高插槽修正率
        public float m_DamageRate;//武卡受到伤害减少提高插槽修正率
        public float m_ShieldAtkRate;//护盾护甲防御加成提高插槽修正率
        public float m_ShieldDamageRate;//护盾受到伤害减少提高插槽修正率
        public float m_AtkSPRate;//攻击附加SP提高插槽修正率
        public float[] m_CampRate = new float[6];//兵种气息修正(提高)
        public float[] m_CampAtkRate = new float[6];//兵种攻击力修正(提高)
        public float[] m_CampAtkRandRate = new float[6];//兵种攻击力修正(提高)
        public float[] m_CampCriticalRate = new float[6];//兵种CRITICAL修正(提高)

        public float[] m_DSRate = new float[2];//直接状态异常类型倍化
        public float[] m_DSAddRate = new float[2];//直接状态异常类型增加

        public int[] m_Resistance = new int[5];//状态异常tindi
        public float m_SaveSPRate;//抗SP减低提高插槽修正值
        public float m_Evade;
        public float m_Critical;
        public float m_AtkSpeed;//攻击速度插槽调正
        public float m_MovingSpeed;//移动速度插槽调正
        public float m_HurtSPRate;//受到伤害SP增加提高插槽修正值
        public float m_UseSPRate;//消耗SP提高插槽修正值
        public float m_DSTimeRate;//状态异常时间率增长

        public float m_HitShieldRate;//击中护盾采威继续减少率
        public float[] m_HitShieldValue = new float[2];//击中护盾采威继续数固定值
        public float m_DefDazetRate;//减慢异常衰减系数

        /// <summary>
        /// Adds only the four integer stats of data into this instance; none of the rate, array or
        /// speed fields change. Returns this, so calls can be chained, for example a.Add(b).Add(c).
        /// </summary>
        public CardDataUpgrade Add(CardDataUpgrade data)
        {
            m_AttackValue += data.m_AttackValue;                         //攻击力修正值
            m_SkillPoint += data.m_SkillPoint;                           //技能修正值
            m_HealthPoint += data.m_HealthPoint;                         //体力修正值
            m_IntValue += data.m_IntValue;                               //智力修正值
            return this;
        }

        /// <summary>
        /// The same four-stat sum as the overload above, but from separate values. For example, (5,
        /// 0, 10, 0) added to an attack of 20 and health of 30 gives 25 and 40.
        /// </summary>
        public CardDataUpgrade Add(int attackValue, int skillPoint, int healthPoint, int intValue)
        {
            m_AttackValue += attackValue;                         //攻击力修正值
            m_SkillPoint += skillPoint;                           //技能修正值
            m_HealthPoint += healthPoint;                         //体力修正值
            m_IntValue += intValue;                               //智力修正值
            return this;
        }
    }

    /// <summary>
    /// Table of appearance rows keyed by the int key that the base table passes to _MakeEntry.
    /// </summary>
    public class CardAppearanceTable : GUtTable
    {
        private Dictionary<int, CardAppearance> m_Data = new Dictionary<int, CardAppearance>();
        public CardAppearanceTable(string fn) :base(fn)
        {

        }

        /// <summary>
        /// When a key repeats, null is returned and the first CardAppearance stays in m_Data.
        /// Otherwise a new, empty entry is stored before the base table fills it through Serialize.
        /// </summary>
        protected override GUtEntry _MakeEntry(int key)
        {
            if (m_Data.ContainsKey(key))
            {
                return null;
            }

            var cardAppearance = new CardAppearance();
            m_Data.Add(key, cardAppearance);
            return cardAppearance;
        }

        public Dictionary<int, CardAppearance> Data
        {
            get
            {
                return m_Data;
            }
        }
    }

    /// <summary>
    /// Keeps a whole row of strings, with column n at index n. Each getter reads one fixed column,
    /// and any getter throws if the row is shorter than the index it reads.
    /// </summary>
    public class CardAppearance : GUtEntry
    {
        private List<string> m_Data = new List<string>();

        public CardAppearance()
        { }

        public string HeadIcon
        {
            get
            {
                return m_Data[1];
            }
        }
        public string BodyName
        {
            get
            {
                return m_Data[2];
            }
        }
        public string ModelName
        {
            get
            {
                return m_Data[3];
            }
        }
        /// <summary>
        /// Returns 0 when column 4 is empty or not an integer, so 0 cannot be told apart from a
        /// missing value.
        /// </summary>
        public int MotionID
        {
            get
            {
                int result;
                return Int32.TryParse(m_Data[4], out result) ? result : 0;
            }
        }
        public int Aptitude
        {
            get
            {
                int result;
                return Int32.TryParse(m_Data[5], out result) ? result : 0;
            }
        }
        public string WeaponSfx
        {
            get
            {
                return m_Data[6];
            }
        }
        public string DragSfx
        {
            get
            {
                return m_Data[7];
            }
        }
        public string SkillDragSfx
        {
            get
            {
                return m_Data[8];
            }
        }
        /// <summary>
        /// Reads column 11 and skips columns 9 and 10. Non-numeric text gives 0.
        /// </summary>
        public int Introduction
        {
            get
            {
                int result;
                return Int32.TryParse(m_Data[11], out result) ? result : 0;
            }
        }

        public string HUDHeadIcon { get { return HeadIcon; } }

        #region GUtTable
        /// <summary>
        /// Sets the capacity to the row length and then appends the row. Each column therefore
        /// lands at its own index, provided the list was empty before.
        /// </summary>
        public override void Serialize(string[] row)
        {
            m_Data.Capacity = row.Length;
            m_Data.AddRange(row);
        }
        #endregion

        public List<string> Data
        {
            get
            {
                return m_Data;
            }
        }
    }

    /// <summary>
    /// Static data for one card type, filled from a single table row by Serialize.
    /// </summary>
    public sealed class CardInfo : GUtEntry
    {
        private string m_Name = string.Empty;
        public int m_ShortNameID;
        private string m_ShortName = string.Empty;

        /// <summary>
        /// Looks up the translation again on every call and overwrites m_Name each time. With
        /// GameApp.debugInfo on, the ID is put in front, for example "(1001)" before the translated
        /// name.
        /// </summary>
        public string Name
        {
            get
            {
                m_Name = CommonData.Instance.TranslatedString(m_NameID);
                return GameApp.debugInfo ? string.Format("({0}){1}", m_ID, m_Name) : m_Name;
            }
        }
        /// <summary>
        /// Rounds the name ID down to a multiple of 100 before the lookup, so 123456 becomes
        /// 123400. The result is cached once it is non-empty, but an empty translation is looked up
        /// again on the next read.
        /// </summary>
        public string ShortName
        {
            get
            {
                if (string.IsNullOrEmpty(m_ShortName))
                {
                    m_ShortName = CommonData.Instance.TranslatedString(m_NameID / 100 * 100);
                }
                return m_ShortName;
            }
        }
        /// <summary>
        /// Any ID above 999900 counts, so 999901 is true and 999900 is false.
        /// </summary>
        public bool IsAllPurposeSkillBook { get { return m_ID > 999900; } }

        #region Card Info
        /// <summary>
        /// Each member is one slot in specialValues; Max is only the array length and not a stat.
        /// </summary>
        public enum Kind
        {
            HPMin,
            AtkMin,
            IntMin,
            SPMin,
            Enchanting,
            AtkMax,
            IntMax,
            SPMax,
            Refine,
            AtkFactor,
            DefShield,
            MoveSpeed,
            Cost,
            AttackSpeed,
            FedGeneralExp,
            FedEquipmentExp,
            SalePrice,
            Max
        }

        /// <summary>
        /// Holds the encrypted form of every stat in Kind. Slots start at 0 until a setter runs.
        /// </summary>
        private int[] specialValues = new int[(int)Kind.Max];

        void SetAntiCheatValue(Kind k, int val)
        {
            specialValues[(int)k] = SimpleCrypt.BasicValueCrypt(val);
        }
        /// <summary>
        /// A slot that still holds 0, as every slot does before its setter runs, reads back as 0
        /// without going through the decrypt call.
        /// </summary>
        int GetAntiCheatValue(Kind k)
        {
            if (specialValues[(int)k] == 0)
                return specialValues[(int)k];
            return SimpleCrypt.BasicValueDecrypt(specialValues[(int)k]);
        }

        public int m_HPMin
        {
            get { return GetAntiCheatValue(Kind.HPMin); }
            set { SetAntiCheatValue(Kind.HPMin, value); }
        }
        public int m_AtkMin
        {
            get { return GetAntiCheatValue(Kind.AtkMin); }
            set { SetAntiCheatValue(Kind.AtkMin, value); }
        }
        public int m_IntMin
        {
            get { return GetAntiCheatValue(Kind.IntMin); }
            set { SetAntiCheatValue(Kind.IntMin, value); }
        }
        public int m_SPMin
        {
            get { return GetAntiCheatValue(Kind.SPMin); }
            set { SetAntiCheatValue(Kind.SPMin, value); }
        }
        public int m_Enchanting
        {
            get { return GetAntiCheatValue(Kind.Enchanting); }
            set { SetAntiCheatValue(Kind.Enchanting, value); }
        }
        public int m_AtkMax
        {
            get { return GetAntiCheatValue(Kind.AtkMax); }
            set { SetAntiCheatValue(Kind.AtkMax, value); }
        }
        public int m_IntMax
        {
            get { return GetAntiCheatValue(Kind.IntMax); }
            set { SetAntiCheatValue(Kind.IntMax, value); }
        }
        public int m_SPMax
        {
            get { return GetAntiCheatValue(Kind.SPMax); }
            set { SetAntiCheatValue(Kind.SPMax, value); }
        }
        public int m_Refine
        {
            get { return GetAntiCheatValue(Kind.Refine); }
            set { SetAntiCheatValue(Kind.Refine, value); }
        }
        public int m_AtkFactor
        {
            get { return GetAntiCheatValue(Kind.AtkFactor); }
            set { SetAntiCheatValue(Kind.AtkFactor, value); }
        }
        public int m_DefShield
        {
            get { return GetAntiCheatValue(Kind.DefShield); }
            set { SetAntiCheatValue(Kind.DefShield, value); }
        }
        public int m_MoveSpeed
        {
            get { return GetAntiCheatValue(Kind.MoveSpeed); }
            set { SetAntiCheatValue(Kind.MoveSpeed, value); }
        }
        /// <summary>
        /// The setter is private, so only Serialize writes the cost; other code reads it through
        /// Cost.
        /// </summary>
        private int m_Cost
        {
            get { return GetAntiCheatValue(Kind.Cost); }
            set { SetAntiCheatValue(Kind.Cost, value); }
        }
        public int m_AttackSpeed
        {
            get { return GetAntiCheatValue(Kind.AttackSpeed); }
            set { SetAntiCheatValue(Kind.AttackSpeed, value); }
        }
        public int m_FedGeneralExp
        {
            get { return GetAntiCheatValue(Kind.FedGeneralExp); }
            set { SetAntiCheatValue(Kind.FedGeneralExp, value); }
        }
        public int m_FedEquipmentExp
        {
            get { return GetAntiCheatValue(Kind.FedEquipmentExp); }
            set { SetAntiCheatValue(Kind.FedEquipmentExp, value); }
        }
        public int m_SalePrice
        {
            get { return GetAntiCheatValue(Kind.SalePrice); }
            set { SetAntiCheatValue(Kind.SalePrice, value); }
        }

        public int m_ID;
        private int m_NameID;
        private CardType m_Type = CardType.None;
        private int m_Camp;
        private int m_WeaponType;
        private int m_Usage;
        private int m_Rank;
        public CardAppearance Appearance { get; set; }
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
        public int Cost
        {
            get
            {
                return m_Cost;
            }
        }
        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int No
        {
            get
            {
                return 0;
            }
        }
        public string m_SFXname = string.Empty;

        public CardType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        public int Camp
        {
            get
            {
                return m_Camp;
            }
            set
            {
                m_Camp = value;
            }
        }
        public int WeaponType
        {
            get
            {
                return m_WeaponType;
            }
            set
            {
                m_WeaponType = value;
            }
        }
        public int Usage
        {
            get
            {
                return m_Usage;
            }
            set
            {
                m_Usage = value;
            }
        }
        public int Rank
        {
            get
            {
                return m_Rank;
            }
            set
            {
                m_Rank = value;
            }
        }

        /// <summary>
        /// Values below 10 are used as they are; from 10 up, only the tens digit counts. For
        /// example, 7 gives 7 and 35 gives 3.
        /// </summary>
        public int Quality
        {
            get
            {
                return QualityValue < 10 ? QualityValue : (QualityValue / 10);
            }
        }

        public int QualityValue { get; private set; }
        /// <summary>
        /// True from quality 2 upward, so a QualityValue of 25 (quality 2) counts and 19 (quality
        /// 1) does not.
        /// </summary>
        public bool IsFeverCard
        {
            get
            {
                return Quality >= 2;
            }
        }
        public int MinLevel { get; private set; }
        private int m_MaxLevel;
        public int MaxLevel
        {
            get
            {
                return m_MaxLevel;
            }
            set
            {
                m_MaxLevel = value;
            }
        }


        public int m_FeverSkillID;
        public int[] m_SkillIDs;
        public int[] m_SkillLvs;
        /// <summary>
        /// Public and not readonly. Its value at the moment a CardInfo is built sets the length of
        /// both upgrade arrays.
        /// </summary>
        public static int MAX_SKILL_NUM = 2;
        public int[] m_UpgradeSkillIDs;
        public int[] m_UpgradeSkillLevels;
        public int m_ExpType;
        public int m_FedType;
        public int m_DefHitBack;
        public int m_DefAir;
        public int m_DefFly;
        public int m_DefEarthshock;
        public int m_DefNoise;
        public int m_DefFire;
        public int m_DefSleep;
        public int m_ItemSource;            // 武器来源。（id对应表格ItemSource.tsv）
        public int m_CardInfo;
        public int m_Angle;

        /// <summary>
        /// An index outside the array returns 0, the same value as an empty skill slot.
        /// </summary>
        public int GetSkillID(int n)
        {
            return n >= 0 && n < m_SkillIDs.Length ? m_SkillIDs[n] : 0;
        }
        public int GetUpgradeSkillID(int n)
        {
            return n >= 0 && n < m_UpgradeSkillIDs.Length ? m_UpgradeSkillIDs[n] : 0;
        }
        public int GetUpgradeSkillLevel(int n)
        {
            return n >= 0 && n < m_UpgradeSkillLevels.Length ? m_UpgradeSkillLevels[n] : 0;
        }

        /// <summary>
        /// Five skill slots: four basic skills and one specific skill, filled in that order by
        /// Serialize. The two upgrade arrays take MAX_SKILL_NUM entries.
        /// </summary>
        public CardInfo()
        {
            m_SkillIDs = new int[5];
            m_SkillLvs = new int[5];
            m_UpgradeSkillIDs = new int[CardInfo.MAX_SKILL_NUM];
            m_UpgradeSkillLevels = new int[CardInfo.MAX_SKILL_NUM];
        }
        /// <summary>
        /// True only when all five skill IDs are 0 and at least one upgrade skill ID is not 0.
        /// </summary>
        public bool IsSkillBook { get { return !HasSkill && HasUpgradeSkill; } }
        /// <summary>
        /// True if any of the skill ID slots is non-zero; the loop checks every slot and does not
        /// stop early.
        /// </summary>
        public bool HasSkill
        {
            get
            {
                bool contains = false;
                foreach (var v in m_SkillIDs)
                {
                    if (v != 0)
                        contains = true;
                }
                return contains;
            }
        }
        public bool HasUpgradeSkill
        {
            get
            {
                bool contains = false;
                foreach (var v in m_UpgradeSkillIDs)
                {
                    if (v != 0)
                        contains = true;
                }
                return contains;
            }
        }
        #endregion

        #region GUtTable
        /// <summary>
        /// Starts the index at -1 and pre-increments before each read, so the first read is column
        /// 0 and each later field takes the next column. Reordering these lines shifts every field
        /// after the change.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int index = -1;
            m_ID = _ToInt32(row, ++index, 0);
            m_NameID = _ToInt32(row, ++index, 0);
            m_ShortNameID = _ToInt32(row, ++index, 0);
            m_Type = (CardType)_ToInt32(row, ++index);
            m_Camp = _ToInt32(row, ++index);
            m_WeaponType = _ToInt32(row, ++index);
            m_Usage = _ToInt32(row, ++index);
            m_Rank = _ToInt32(row, ++index);
            QualityValue = _ToInt32(row, ++index);
            // A row with fewer than 47 columns has no MinLevel column. MinLevel becomes 1 and the
            // index does not move, so MaxLevel takes the next column.
            MinLevel = row.Length < 47 ? 1 : _ToInt32(row, ++index);
            m_MaxLevel = _ToInt32(row, ++index); // limit level
            m_HPMin = _ToInt32(row, ++index);
            m_AtkMin = _ToInt32(row, ++index);
            m_IntMin = _ToInt32(row, ++index);
            m_SPMin = _ToInt32(row, ++index);
            m_Enchanting = _ToInt32(row, ++index);

            m_AtkMax = _ToInt32(row, ++index);
            m_IntMax = _ToInt32(row, ++index);
            m_SPMax = _ToInt32(row, ++index);
            m_Refine = _ToInt32(row, ++index);

            m_AtkFactor = _ToInt32(row, ++index);
            m_DefShield = _ToInt32(row, ++index);
            m_MoveSpeed = _ToInt32(row, ++index);
            // A move speed of 0 in the table is replaced with 120.
            m_MoveSpeed = m_MoveSpeed != 0 ? m_MoveSpeed : 120;
            m_Cost = _ToInt32(row, ++index);
            m_AttackSpeed = _ToInt32(row, ++index);


            {
                // Reads four basic skill IDs, then their four levels, then the specific skill ID
                // and its level into slot 4.
                for (int i = 0; i < 4; i++)                //初期基本技能能力
                {
                    m_SkillIDs[i] = _ToInt32(row, ++index);
                }
                for (int i = 0; i < 4; i++)                //初期基本技能の等級
                {
                    m_SkillLvs[i] = _ToInt32(row, ++index);
                }
                m_SkillIDs[4] = _ToInt32(row, ++index);       //特定技能
                m_SkillLvs[4] = _ToInt32(row, ++index);       //特定技能の等級
            }
            {
                // Upgrade skill IDs are set to 0 here and not read from the row. Only their levels
                // take columns: two by default, one for each MAX_SKILL_NUM.
                for (int j = 0; j < m_UpgradeSkillIDs.Length; ++j)
                {
                    m_UpgradeSkillIDs[j] = 0;
                }
                for (int j = 0; j < m_UpgradeSkillLevels.Length; j++)      //最初の継承可能技能リスト
                {
                    m_UpgradeSkillLevels[j] = _ToInt32(row, ++index);
                }
            }
            m_ExpType = _ToInt32(row, ++index);
            m_FedType = _ToInt32(row, ++index);
            m_FedGeneralExp = _ToInt32(row, ++index);
            m_FedEquipmentExp = _ToInt32(row, ++index);
            m_SalePrice = _ToInt32(row, ++index);
            m_DefHitBack = _ToInt32(row, ++index);
            m_DefAir = _ToInt32(row, ++index);
            m_DefFly = _ToInt32(row, ++index);
            m_DefEarthshock = _ToInt32(row, ++index);
            m_DefNoise = _ToInt32(row, ++index);
            m_DefFire = _ToInt32(row, ++index);
            m_DefSleep = _ToInt32(row, ++index);

            m_ItemSource = _ToInt32(row, ++index);
            m_FeverSkillID = _ToInt32(row, ++index);
            m_CardInfo = _ToInt32(row, ++index);
            m_Angle = _ToInt32(row, ++index);

            // With the MinLevel column present, the reads end at index 52, so the check expects a
            // 53-column row. Any column added or removed without a matching read trips it.
            Assert.Test(index == (row.Length - 1), string.Empty);
        }
        #endregion
    }


    /// <summary>
    /// Card table keyed by card ID. In fast-load mode it stores row positions and builds a CardInfo
    /// only when _MakeEntryOne runs.
    /// </summary>
    public class CardTable : GUtTable
    {
        private TableContainer<int, CardInfo> m_Data = new TableContainer<int, CardInfo>();

        public CardTable(string fileName)
            : base(fileName)
        {
            // Fast loading is chosen once, at construction, from GameSettings. _MakeEntryOne is
            // then registered as the factory that TableContainer uses for recorded lines.
            if (GameSettings.FastLoadTable)
            {
                _fastLoad = true;
                m_Data.MakeEntryFun = _MakeEntryOne;
            }
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (_fastLoad)
            {
                // Only the line number and its start and end offsets are stored, and null is
                // returned, so no CardInfo is built during loading.
                m_Data.RegLine(iKey, _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd);
                return null;
            }
            else
            {
                // In normal mode a repeated key returns null and keeps the first CardInfo, as
                // CardAppearanceTable does.
                if (m_Data.ContainsKey(iKey))
                {
                    return null;
                }

                var cardInfo = new CardInfo();
                m_Data.Add(iKey, cardInfo);
                return cardInfo;
            }
        }

        public TableContainer<int, CardInfo> Data
        {
            get
            {
                return m_Data;
            }
        }

        /// <summary>
        /// Builds one CardInfo from the recorded line. lineno[0] goes to parseLine as the line
        /// number, and lineno[1] and lineno[2] give the start and end offsets in the table text.
        /// </summary>
        protected CardInfo _MakeEntryOne(int key, int[] lineno)
        {
            String str = CommonData.Instance.tabelAsset(FileName);
            CardInfo cardInfo = new CardInfo();
            // The length is end minus start minus 2, so the last two characters before the end
            // offset are cut off. For example, start 100 and end 150 give 48 characters.
            String sub = str.Substring(lineno[1], lineno[2] - lineno[1] - 2);
            parseLine(lineno[0], sub, cardInfo);

            CardAppearance ci;
            // CardAppearanceTable must already be loaded, because the appearance is looked up by
            // the same key as the card.
            if (CommonData.Instance.CardAppearanceTable.Data.TryGetValue(key, out ci) == false)
            {
                // With no matching appearance, the fallback row holds m_iColumn empty strings.
                // Indexed getters up to that column count then do not throw, and numeric getters
                // return 0.
                CardAppearance tmp = new CardAppearance();
                tmp.Data.AddRange(Enumerable.Repeat(string.Empty, CommonData.Instance.CardAppearanceTable.m_iColumn));

                cardInfo.Appearance = tmp;
                Debug.LogError("CardApperacnce not found: " + key);
            }
            else
            {
                cardInfo.Appearance = ci;
            }

            return cardInfo;
        }

        /// <summary>
        /// Returns null in two cases: when the card ID is not the length of a Guid's default string
        /// form (36 characters), or when InfoID has no CardInfo. Only the length is checked, not
        /// the format.
        /// </summary>
        public Card CreateCard(CreateCardInfo createInfo)
        {
            if (createInfo.CardID.Length != Guid.Empty.ToString().Length)
                return null;
  
            CardInfo cardInfo = null;
            if (m_Data.TryGetValue(createInfo.InfoID, out cardInfo))
            {
                // The new Card shares the table's CardInfo instance; the level comes from the
                // request and experience starts at 0.
                Card newCard = new Card
                {
                    ID = createInfo.CardID,
                    Info = cardInfo,
                    Level = createInfo.Level,
                    Exp = 0,
                };
                return newCard;
            }
            return null;
        }
    }
}

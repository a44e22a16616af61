/*
 * Fills three label objects with the name, level and description of one skill slot of a card, or
 * with placeholder text when the slot has no usable skill. Both display methods resolve the slot
 * the same way: read the card's level for the slot, look up level data by skill ID, then override
 * the type and, for skill books, the skill ID and level. The resolved type picks a title format
 * string from skillTypeStrs. Text is written only to objects that are assigned and carry a
 * UILabel.
 */
using UnityEngine;

public class SkillInfoBar : MonoBehaviour
{
    public GameObject skillName;
    public GameObject skillLV;
    public GameObject skillDesc;

    /// <summary>
    /// Field initializer, so it runs when the component is constructed: CommonData.Instance must
    /// exist by then, and the text is fetched once and kept for the component's lifetime.
    /// </summary>
    string lvStr = CommonData.Instance.TranslatedString(5000214);//"LV."

    /// <summary>
    /// Title format string IDs indexed by the integer value of Game.SkillType, so the enum values
    /// must match these four positions.
    /// </summary>
    private int[] skillTypeStrs = new int[] { 5000221, 5000219, 5000220, 5000225 };//主动技能, 领袖技能, 被动技能, 技能书

    /// <summary>
    /// Fetched on every read rather than cached; shown as the description of a slot with no skill.
    /// </summary>
    public string NonSkillStr { get { return CommonData.Instance.TranslatedString(5000224); } }//无

    void Start()
    {

    }

    /// <summary>
    /// Adds the standard content outline to each label object, skipping any that is unassigned or
    /// has no UILabel.
    /// </summary>
    void AddLabelEffect()
    {
        if (skillName != null && skillName.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(skillName);
        }
        if (skillLV != null && skillLV.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(skillLV);
        }
        if (skillDesc != null && skillDesc.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(skillDesc);
        }
    }

    /// <summary>
    /// 根据卡片与技能格子编号显示卡片技能的信息
    /// </summary>
    /// <param name="card"></param>
    /// <param name="skillIndex"></param>
    public void ShowSkillInfomation(Game.Card card, int skillIndex)
    {
        int typeTitleID = 0;
        Game.SkillType skillType = Game.SkillType.Active;
        int skillLv = 0;
        Game.SkillLvInfo skillLvInfo = null;

        // With a null card every lookup is skipped, skillLvInfo stays null and the slot falls
        // through to the placeholder branch with the Active title.
        if (card != null)
        {
            // 1. 卡片技能
            skillLv = card.GetSkillLevel(skillIndex);
            skillLvInfo = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.GetSkillID(skillIndex), skillLv);//技能格子1~3为卡片配置的技能/格子4~5为星级技能
            // Equipment is tested before skillLvInfo, so its type is forced even when the normal
            // lookup found level data.
            if(card.Info.Type == Game.CardType.Equipment)
            {
                // 2. 装备类型的卡片
                if (card.Info.IsSkillBook)
                {
                    //2.1 技能书
                    skillType = Game.SkillType.SkillBook;
                    skillLv = card.Info.m_UpgradeSkillLevels[skillIndex];//技能书技能等级由技能书卡片配置决定
                    // Skill books discard the earlier card-skill result and look up the upgrade
                    // skill of the same slot instead.
                    skillLvInfo = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.GetUpgradeSkillID(skillIndex), skillLv);
                }
                else
                {
                    //2.2 装备
                    skillType = Game.SkillType.Passive;//装备触发属性格按被动技能处理
                }
            }
            else if (skillLvInfo != null)
            {
                // 3. 普通类型的卡片
                skillType = (Game.SkillType)skillLvInfo.m_Type;
            }
            else
            {
                // 4. 没有配置技能
                skillType = (Game.SkillType)(skillIndex + 1);
            }
        }

        // Example: a non-equipment card with no level data at slot 1 gets type value 2 from the
        // fallback above, so the third title ID is used.
        typeTitleID = skillTypeStrs[(int)skillType];

        // A level of 0 counts as no skill even when level data exists. Reaching this branch means
        // card is non-null, which the card accesses below rely on.
        if (skillLvInfo != null && skillLv != 0)
        {
            // 1. 显示技能名和tip说明
            if (skillName != null && skillName.GetComponent<UILabel>() != null)
            {
                skillName.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(typeTitleID), CommonData.Instance.TranslatedString(skillLvInfo.m_NameID));
            }
            if (skillLV != null && skillLV.GetComponent<UILabel>() != null)
            {
                string skillLvStr = card.IsSkillMaxLevel(skillIndex) ? CommonData.Instance.TranslatedString(5000215) : skillLv.ToString();//"MAX"
                // Empty for skill books, slot 0 and Active skills; otherwise, e.g. a Passive skill
                // at level 3 that is not maxed shows lvStr followed by 3.
                string lvLabelStr = card.Info.IsSkillBook || skillIndex == 0 || skillType == Game.SkillType.Active ? string.Empty : lvStr + skillLvStr;
                skillLV.GetComponent<UILabel>().text = lvLabelStr;
            }
            if (skillDesc != null && skillDesc.GetComponent<UILabel>() != null)
            {
                if (card.Info.IsSkillBook)
                    skillDesc.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(skillLvInfo.m_TipID2);//技能书技能tip替代使用m_TipID2
                else
                    skillDesc.GetComponent<UILabel>().text = CommonData.Instance.TranslatedSkillTip(skillLvInfo);
            }
        }
        else
        {
            // 2. 显示装备未配置信息
            if (skillName != null && skillName.GetComponent<UILabel>() != null)
            {
                skillName.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(typeTitleID), string.Empty);
            }
            if (skillLV != null && skillLV.GetComponent<UILabel>() != null)
            {
                skillLV.GetComponent<UILabel>().text = string.Empty;
            }
            if (skillDesc != null && skillDesc.GetComponent<UILabel>() != null)
            {
                skillDesc.GetComponent<UILabel>().text = NonSkillStr;
            }
        }
    }

    /// <summary>
    /// 根据卡片与技能格子编号显示卡片技能的信息, 素材显示
    /// </summary>
    /// <param name="card"></param>
    /// <param name="skillIndex"></param>
    public void ShowFeedCardSkillInfomation(Game.Card card, int skillIndex)
    {
        int typeTitleID = 0;
        Game.SkillType skillType = Game.SkillType.Active;
        int skillLv = 0;
        Game.SkillLvInfo skillLvInfo = null;

        if (card != null)
        {
            // 1. 卡片技能
            skillLv = card.GetSkillLevel(skillIndex);
            skillLvInfo = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.GetSkillID(skillIndex), skillLv);//技能格子1~3为卡片配置的技能/格子4~5为星级技能
            if (card.Info.Type == Game.CardType.Equipment)
            {
                // 2. 装备类型的卡片
                if (card.Info.IsSkillBook)
                {
                    //2.1 技能书
                    skillType = Game.SkillType.SkillBook;
                    // Unlike ShowSkillInfomation, a skill book's level is fixed at 1 here instead
                    // of read from its upgrade levels.
                    skillLv = 1;
                    skillLvInfo = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.GetUpgradeSkillID(skillIndex), skillLv);
                }
                else
                {
                    //2.2 装备
                    skillType = Game.SkillType.Passive;//装备触发属性格按被动技能处理
                }
            }
            else if (skillLvInfo != null)
            {
                // 3. 普通类型的卡片
                skillType = (Game.SkillType)skillLvInfo.m_Type;
            }
            else
            {
                // 4. 没有配置技能
                skillType = (Game.SkillType)(skillIndex + 1);
            }
        }

        typeTitleID = skillTypeStrs[(int)skillType];

        // Only the name label is written here; the level and description labels keep whatever text
        // they already had.
        if (skillLvInfo != null && skillLv != 0)
        {
            // 1. 显示技能名和tip说明
            if (skillName != null && skillName.GetComponent<UILabel>() != null)
            {
                skillName.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(typeTitleID), CommonData.Instance.TranslatedString(skillLvInfo.m_NameID));
            }
        }
        else
        {
            // 2. 显示装备未配置信息
            if (skillName != null && skillName.GetComponent<UILabel>() != null)
            {
                skillName.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(typeTitleID), string.Empty);
            }
        }
    }
}

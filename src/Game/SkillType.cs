namespace Game
{
	/// <summary>
	/// Skill kind. A skill's table type (SkillLvInfo.m_Type) is Active, Capton (leader), Passive or
	/// SkillBook, in the order of their titles; a character in battle uses Skill0, Skill1 or its muso
	/// skill, or None (CharAnimation.UsingSkillType).
	/// </summary>
	public enum SkillType
	{
		None = -1,
		Active = 0,
		Capton = 1,
		Passive = 2,
		SkillBook = 3,
		Skill0 = 4,
		Skill1 = 5,
		SkillMuso = 6,
	}
}

namespace Game
{
	/// <summary>
	/// Kind of a server activity (ActivityInfo.m_Type). The card bonus kinds are 7 to 11 in this
	/// order (ListButtonProperty picks its text by type - 7).
	/// </summary>
	public enum ActivityType
	{
		LevelGroup = 1,
		Gacha = 2,
		PvP = 3,
		LevelStaminaCost = 4,
		LegendPVE = 5,
		Recommend = 6,
		CardExp = 7,
		CardSkill = 8,
		CardFeedFee = 9,
		CardRankupFee = 10,
		CardSalePrice = 11,
		ActivityQuest = 12,
		NewServerGift = 13,
		GrowthFund = 14,
		IAPGiftBag = 15,
		Qhongbao_New = 16,
	}
}

namespace Game
{
	/// <summary>
	/// Gacha kind; the names match the "Type" strings of the "GachaSetting" game setting, the values
	/// the server's gacha ids (card/getGacha "gachatype"; gachaCooldown is kept under them).
	/// </summary>
	public enum GachaType
	{
		Friendship = 0,
		General = 1,
		Equipment = 2,
		Roulette = 4,
		SilverCoin = 6,
	}
}

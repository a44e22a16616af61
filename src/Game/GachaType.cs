namespace Game
{
	/// <summary>
	/// Gacha kind; the names match the "Type" strings of the "GachaSetting" game setting.
	/// </summary>
	public enum GachaType
	{
		General = 0,
		Equipment = 1,
		Friendship = 2,
		SilverCoin = 3,
		Roulette = 4,
	}
}

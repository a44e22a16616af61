namespace Game
{
	/// <summary>
	/// Key of a milk (stamina gift) kind in the player's Milk attribute.
	/// </summary>
	public enum eMilk
	{
		newbronze = 10,
	}
}

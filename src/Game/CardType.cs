namespace Game
{
	/// <summary>
	/// Kind of a card, the third column of Table/CardData (CardInfo.Type). 0 is a general (character)
	/// card and 1 equipment; only general cards do not count against the card capacity.
	/// </summary>
	public enum CardType
	{
		None = -1,
		General = 0,
		Equipment = 1,
		Fragment = 2,
		Item = 3,
		Ticket = 4,
	}
}

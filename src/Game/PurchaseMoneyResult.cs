namespace Game
{
	/// <summary>
	/// The "result" int of a money purchase reply.
	/// </summary>
	public enum PurchaseMoneyResult
	{
		Error = -1,
		OK = 0,
		NotEnoughtCoin = 1,
		MaxCapacity = 2,
	}
}

namespace Game
{
	/// <summary>
	/// The "result" int of a product purchase reply.
	/// </summary>
	public enum PurchaseProductResult
	{
		Error = -1,
		OK = 0,
		NotEnoughtCoin = 1,
		MaxCapacity = 2,
		CostError = 3,
	}
}

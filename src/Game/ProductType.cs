namespace Game
{
	/// <summary>
	/// Product bought with PurchaseProduct. Kinds before VIPGift go through store/purchaseProduct;
	/// later ones are bought in the normal shop with the value as item id.
	/// </summary>
	public enum ProductType
	{
		None = 0,
		RecoverAllStamina = 1,
		ExtendCardCapacity = 2,
		ExtendFriendNum = 3,
		Revive = 4,
		ResetLevel = 5,
		ResetShop = 6,
		ResetShop_Vip = 7,
		VIPGift = 8,
	}
}

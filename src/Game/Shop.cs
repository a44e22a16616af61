namespace Game
{
	/// <summary>
	/// Shop a purchase is made in; sent as the "type" of store/purchase.
	/// </summary>
	public enum Shop
	{
		Normal = 0,
		Freedom = 1,
		VipShop = 2,
	}
}

namespace Game
{
	/// <summary>
	/// Payment channel of a product; the product list's "type" int. Names are also read from the
	/// "OperatorPayments" game setting (case ignored).
	/// </summary>
	public enum PaymentKind
	{
		None = 0,
		AppStore = 1,
		Google = 2,
		Hami = 3,
		TWM = 4,
		UC = 5,
		Tstore = 6,
		TWIAP = 7,
		Gateway = 8,
		QuickSDK = 9,
		OneSDK = 10,
	}
}

namespace Game
{
	/// <summary>
	/// Which friend gifts contact/recvGift takes: one contact's or all.
	/// </summary>
	public enum GetGlegType
	{
		Normal = 0,
		All = 1,
	}
}

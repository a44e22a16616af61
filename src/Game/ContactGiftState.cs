namespace Game
{
	/// <summary>
	/// Whether a friend's gift was taken today; Received and above mean no gift can be taken.
	/// </summary>
	public enum ContactGiftState
	{
		None = 0,
		Received = 1,
		Prohibited = 2,
	}
}

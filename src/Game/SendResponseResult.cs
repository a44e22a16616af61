namespace Game
{
	/// <summary>
	/// The "result" int of answering a pvp battle invitation.
	/// </summary>
	public enum SendResponseResult
	{
		Error = -1,
		OK = 0,
	}
}

namespace Game
{
	/// <summary>
	/// The "result" int of saving a card group.
	/// </summary>
	public enum FormCardGroupResult
	{
		Unknown = -1,
		OK = 0,
	}
}

namespace Game
{
	/// <summary>
	/// Outcome of the leave-level reply.
	/// </summary>
	public enum LeaveLevelResult
	{
		Unknown = -1,
		OK = 0,
		Failed = 1,
	}
}

namespace Game
{
	/// <summary>
	/// Whether a level or level group can be played now.
	/// </summary>
	public enum LevelStatus
	{
		Disabled = 0,
		Enabled = 1,
	}
}

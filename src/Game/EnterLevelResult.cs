namespace Game
{
	/// <summary>
	/// Whether a level or level group may be entered now (PlayerData.EnterLevelGroupCheck, EnterLevelCheck).
	/// </summary>
	public enum EnterLevelResult
	{
		OK = 0,
		UnknownFault = 1,
		LevelNotCompleted = 2,
		SpeciialLevelNotComplete = 3,
		LevelRequiredNotMeet = 4,
	}
}

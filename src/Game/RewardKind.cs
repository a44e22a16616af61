namespace Game
{
	/// <summary>
	/// Reward kind of a level (Table/LevelGroup); 0 is no reward.
	/// </summary>
	public enum RewardKind
	{
		None = 0,
	}
}

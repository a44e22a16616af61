namespace Game.FightingRecord
{
	/// <summary>
	/// Whether a battle is recorded, played back, or neither.
	/// </summary>
	public enum RecordPlayMode
	{
		None,
		Record,
		Play,
	}
}

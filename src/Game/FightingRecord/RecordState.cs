namespace Game.FightingRecord
{
	/// <summary>
	/// State of replay recording.
	/// </summary>
	public enum RecordState
	{
		None,
		RecordReady,
		RecordIng,
		RecordStop,
	}
}

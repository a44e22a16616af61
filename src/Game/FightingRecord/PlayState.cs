namespace Game.FightingRecord
{
	/// <summary>
	/// State of replay playing.
	/// </summary>
	public enum PlayState
	{
		None,
		PlayReady,
		PlayIng,
		PlayStop,
	}
}

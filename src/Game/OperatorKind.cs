namespace Game
{
	/// <summary>
	/// Publisher of this build, read by name from the config's "Operator" entry. The order matters:
	/// the value minus one is the Google Play key index.
	/// </summary>
	public enum OperatorKind
	{
		QualeZa = 1,
		OnNet = 2,
		UnityGame = 3,
		HERO = 4,
		QualeZa_UN = 5,
	}
}

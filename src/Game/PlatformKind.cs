namespace Game
{
	/// <summary>
	/// Store platform, read by name from the config's "Platform" entry. None stands for all
	/// platforms.
	/// </summary>
	public enum PlatformKind
	{
		None = 0,
		iOS = 1,
		Android = 2,
		GooglePlay = 3,
		Hami = 4,
		Tstore = 5,
		UC = 6,
		QuickSDK = 7,
	}
}

namespace Game
{
	/// <summary>
	/// How contact/getInfo looks a player up (GetContactInfoMsg.Type).
	/// </summary>
	public static class GetContactInfoType
	{
		public const int NameOrId = 0;
	}
}

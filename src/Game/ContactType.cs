namespace Game
{
	/// <summary>
	/// Relation of a contact; the "TypeID" of a contact list pack and the contact's "ContactType".
	/// </summary>
	public enum ContactType
	{
		undefined = -1,
		None = 0,
		Friend = 1,
		Inviter = 2,
		Stranger = 3,
		System = 4,
	}
}

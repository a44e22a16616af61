namespace Game
{
	/// <summary>
	/// The "result" int of a friend invitation reply.
	/// </summary>
	public enum InviteResult
	{
		Failed = -1,
		Success = 0,
		IsFriend = 1,
		InviterTooManyFriend = 2,
		InviteeTooManyFriend = 3,
		InviterTooManyInvitation = 4,
		InviteeTooManyInvitation = 5,
	}
}

namespace Game
{
	/// <summary>
	/// The "result" int of the reply to a friend invitation (accept or refuse).
	/// </summary>
	public enum ReplyResult
	{
		Failed = -1,
		Success = 0,
		InviterFriendTooMany = 1,
		InviteeFriendTooMany = 2,
	}
}

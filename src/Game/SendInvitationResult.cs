namespace Game
{
	/// <summary>
	/// The "result" int of sending a pvp battle invitation.
	/// </summary>
	public enum SendInvitationResult
	{
		Error = -1,
		Success = 0,
		Invited = 1,
		Block = 2,
	}
}

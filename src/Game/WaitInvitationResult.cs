namespace Game
{
	/// <summary>
	/// The "result" int while waiting for the answer to a pvp battle invitation.
	/// </summary>
	public enum WaitInvitationResult
	{
		Error = -1,
		Success = 0,
		Wait = 1,
		Reject = 2,
	}
}

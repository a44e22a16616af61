namespace Game
{
	/// <summary>
	/// The "result" int of a mail attachment claim reply.
	/// </summary>
	public enum AttachmentResult
	{
		OK = 0,
		OtherFault = 1,
	}
}

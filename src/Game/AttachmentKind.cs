namespace Game
{
	/// <summary>
	/// Kind of a mail or gift attachment (Mail.Attachment.m_Type); 0 is no attachment.
	/// </summary>
	public enum AttachmentKind
	{
		None = 0,
		Card = 1,
		FriendshipValue = 2,
		SilverCoin = 3,
		GoldCoin = 4,
		Ticket = 5,
		GiftPack = 6,
		GuildPoint = 7,
		Money = 8,
		ExpeditionPoint = 9,
		PVPPoint = 10,
		RealtimePoint = 11,
		SilverEscortPoint = 12,
		GoldEscortPoint = 13,
	}
}

namespace Game.FightingRecord
{
	/// <summary>
	/// Input or event recorded for a replay.
	/// </summary>
	public enum GamePadAction
	{
		DoAttack,
		DoDodge,
		OnSkill,
		OnFeverSkill,
		OnHurtEvent,
		OnBreakShield,
		OnResumeShield,
		OnDead,
	}
}

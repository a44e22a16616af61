/// <summary>
/// What a character's animation asks of the component that moves it (CharController for players,
/// NPCController for the rest).
/// </summary>
public interface ICharController
{
    float GetMoveSpeed();
    void SetMoveSpeed(float speed);
    bool CanMove();
    void OnHurtAnimeWithEvent(CHurtInfo hurt_info);
    void OnBreakShieldAnime();
    void OnResumeShieldAnime();
}

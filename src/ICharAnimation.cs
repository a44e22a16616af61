/// <summary>
/// What the controllers ask of a character's animation.
/// </summary>
public interface ICharAnimation
{
    CharAnimation.HitAnimeState GetHitAnimeState();
    bool IsAttackSkill();
    bool IsFeverSkill();
    bool IsMusoSkill();
    Game.SkillType UsingSkillType();
}

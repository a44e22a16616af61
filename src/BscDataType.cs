/// <summary>
/// Kind of a frame event of a battle script (BSC); the names are the script's keys.
/// </summary>
public enum BscDataType
{
    None = 0,
    Hit,
    Take,
    Cure,
    Drag,
    FlyItem,
    GhostEffect,
    Pause,
    SFX,
    Sound,
    Speed,
    Trail,
    Twinkle,
    AddSP,
    Buff,
    SkillBuff,
    CameraShake,
    Event,
    Hold,
    Muso,
    Summon,
    Weapon,
}

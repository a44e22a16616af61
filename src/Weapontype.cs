/// <summary>
/// Weapon types (CardInfo.WeaponType) named by the start-up hints.
/// </summary>
public static class Weapontype
{
    public const int Weapon = 0;
}

/// <summary>
/// Kind of defence a skill raises or removes.
/// </summary>
public enum DefType
{
    DefMagic = 1,
}

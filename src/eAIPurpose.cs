/// <summary>
/// Purpose of an AI entry (AIEntry.m_iPurpose): 0 attack, 1 protect, 2 fight.
/// </summary>
public enum eAIPurpose
{
    Escape = 3,
}

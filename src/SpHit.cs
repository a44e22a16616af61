/// <summary>
/// SP gained from one hit, sent with OnAddSP/OnAddSP_Skill: hit count and the skill's SP rate.
/// </summary>
public struct SpHit
{
    public int hit;
    public float rate;
}

using UnityEngine;

/// <summary>
/// Moves the object's local position along a Hermite curve from `from` to `to`, leaving with
/// fromNormal and arriving with toNormal as the end tangents.
/// </summary>
public class TweenHermitePosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public Vector3 fromNormal;
    public Vector3 toNormal;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float t = factor;
        float t2 = t * t;
        float t3 = t2 * t;
        float h00 = 2f * t3 - 3f * t2 + 1f;
        float h10 = t3 - 2f * t2 + t;
        float h01 = -2f * t3 + 3f * t2;
        float h11 = t3 - t2;
        transform.localPosition = from * h00 + fromNormal * h10 + to * h01 + toNormal * h11;
    }
}

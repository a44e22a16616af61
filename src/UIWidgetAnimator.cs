using UnityEngine;

/// <summary>
/// Lets an animation fade a set of widgets: the animated alpha is handed to every widget in
/// Widgets whenever it changes.
/// </summary>
public class UIWidgetAnimator : MonoBehaviour
{
    public UIWidget[] Widgets;
    public float alpha = 1f;

    private float _lastAlpha = -1f;

    void LateUpdate()
    {
        if (Widgets == null || alpha == _lastAlpha)
        {
            return;
        }
        _lastAlpha = alpha;
        foreach (UIWidget widget in Widgets)
        {
            if (widget != null)
            {
                widget.alpha = alpha;
            }
        }
    }
}

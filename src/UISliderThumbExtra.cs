using UnityEngine;

/// <summary>
/// Keeps an effect on the fill edge of a slider while its value changes. The axis says which
/// coordinates follow: x moves with the fill edge, y keeps to the bar's middle line.
/// </summary>
public class UISliderThumbExtra : MonoBehaviour
{
    private UISlider _slider;
    private Vector2 _axis = Vector2.one;

    public void Initialize(UISlider slider, Vector2 axis)
    {
        _slider = slider;
        _axis = axis;
        Follow();
    }

    void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (_slider == null || _slider.foregroundWidget == null)
        {
            return;
        }
        UIWidget fg = _slider.foregroundWidget;
        // Corners: 0 bottom-left, 2 top-right, in the widget's own space.
        Vector3[] corners = fg.localCorners;
        Vector3 edge = new Vector3(
            Mathf.Lerp(corners[0].x, corners[2].x, _slider.value),
            (corners[0].y + corners[2].y) * 0.5f,
            0f);
        Vector3 world = fg.transform.TransformPoint(edge);
        Vector3 local = transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
        Vector3 pos = transform.localPosition;
        if (_axis.x != 0f)
        {
            pos.x = local.x;
        }
        if (_axis.y != 0f)
        {
            pos.y = local.y;
        }
        transform.localPosition = pos;
    }
}

using UnityEngine;

/// <summary>
/// UIButtonMessage with a long press, a drag cancel and a user value. On its trigger it sends
/// functionName to target (or to itself): with the pressed object as argument, or with
/// { pressed object, userData } when userData is set, so a handler can read the value last.
/// </summary>
public class UIButtonMessageEx : UIButtonMessage
{
    /// <summary>
    /// OnPress and OnLongPress fire once the press has lasted longPressDuration (at once when it is
    /// 0); OnPressOrClick fires on that long press, or on the click when no long press fired.
    /// </summary>
    public new enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
        OnLongPress,
        OnPressOrClick,
    }

    public new Trigger trigger = Trigger.OnClick;
    public float longPressDuration = 0f;
    /// <summary>
    /// A drag during the press cancels the pending press, long press, release and click.
    /// </summary>
    public bool cancelPressWhenDragging = false;
    public object userData = null;

    private bool _pressed = false;
    private bool _cancelled = false;
    private bool _pressSent = false;
    private float _pressTime = 0f;

    private bool WaitsForHold
    {
        get { return trigger == Trigger.OnPress || trigger == Trigger.OnLongPress || trigger == Trigger.OnPressOrClick; }
    }

    void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
        {
            Send();
        }
    }

    void OnPress(bool isPressed)
    {
        if (!enabled)
        {
            return;
        }
        if (isPressed)
        {
            _pressed = true;
            _cancelled = false;
            _pressSent = false;
            _pressTime = RealTime.time;
            if (WaitsForHold && longPressDuration <= 0f)
            {
                _pressSent = true;
                Send();
            }
        }
        else
        {
            _pressed = false;
            if (trigger == Trigger.OnRelease && !_cancelled)
            {
                Send();
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (_pressed && cancelPressWhenDragging)
        {
            _cancelled = true;
        }
    }

    void OnClick()
    {
        if (!enabled || _cancelled)
        {
            return;
        }
        if (trigger == Trigger.OnClick || (trigger == Trigger.OnPressOrClick && !_pressSent))
        {
            Send();
        }
    }

    void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick)
        {
            Send();
        }
    }

    void Update()
    {
        if (_pressed && !_cancelled && !_pressSent && WaitsForHold && RealTime.time - _pressTime >= longPressDuration)
        {
            _pressSent = true;
            Send();
        }
    }

    void OnDisable()
    {
        _pressed = false;
    }

    private void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        object value = userData != null ? (new object[] { gameObject, userData }) : gameObject;
        if (includeChildren)
        {
            foreach (Transform t in receiver.GetComponentsInChildren<Transform>())
            {
                t.gameObject.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            receiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}

using UnityEngine;

/// <summary>
/// Lets a key work the button it sits on: the key going down presses it, and coming up releases
/// and clicks it, through the same messages a touch sends.
/// </summary>
public class UIButtonKeyBinding : MonoBehaviour
{
    public KeyCode keyCode = KeyCode.None;

    private bool _isPressed = false;

    void Update()
    {
        if (keyCode == KeyCode.None || UICamera.inputHasFocus)
        {
            return;
        }
        if (!_isPressed && Input.GetKeyDown(keyCode))
        {
            _isPressed = true;
            gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
        else if (_isPressed && Input.GetKeyUp(keyCode))
        {
            _isPressed = false;
            gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDisable()
    {
        _isPressed = false;
    }
}

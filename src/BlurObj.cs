using UnityEngine;

/// <summary>
/// Marks the object whose view is blurred behind a page or message box. A message box sets
/// IsMessageBox so the blur stays behind the box only; UpdateRQ asks for the blurred picture to
/// be taken again, and is served (cleared) on the next frame.
/// </summary>
public class BlurObj : MonoBehaviour
{
    public bool _bMessageBox = false;
    private bool _bUpdateRQ = false;

    public bool IsMessageBox
    {
        get { return _bMessageBox; }
        set { _bMessageBox = value; }
    }

    public bool UpdateRQ
    {
        get { return _bUpdateRQ; }
        set { _bUpdateRQ = value; }
    }

    void LateUpdate()
    {
        if (_bUpdateRQ)
        {
            _bUpdateRQ = false;
        }
    }
}

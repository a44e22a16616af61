using UnityEngine;

/// <summary>
/// The speech bubble on the main page; Info holds its text.
/// </summary>
public class UIDialogBox : MonoBehaviour
{
    public UILabel Info;
}

using Game;
using UnityEngine;

/// <summary>
/// Holds the icon and label references for a system info button.
/// </summary>
public class SystemInfoBtn : MonoBehaviour {
    public UISprite icon;
    public UILabel label;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}

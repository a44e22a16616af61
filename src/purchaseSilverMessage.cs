using UnityEngine;

/// <summary>
/// Plain view holder for one line in the purchase log.
/// </summary>
public class purchaseSilverMessage : MonoBehaviour
{
    public UILabel label;
    public UISprite gold_icon;
    public UISprite silver_icon;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}

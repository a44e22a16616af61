using UnityEngine;

/// <summary>
/// Plain view holder for an item's description and price, with no logic of its own.
/// </summary>
public class itemDetail : MonoBehaviour
{
    public UILabel detailLabel;
    public UILabel priceLabel;
    public UISprite coinSprite;
    public GameObject Price;
    public GameObject Background;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}

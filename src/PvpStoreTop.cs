using UnityEngine;
using Game;

/// <summary>
/// Header component for the PvP store page; it only holds Inspector references to its widgets and
/// does no work of its own in Start or Update.
/// </summary>
public class PvpStoreTop : MonoBehaviour
{
    public GameObject cardButton;
    public GameObject cardPos;
    public UILabel info;
    public GameObject integration;
    public UILabel integrationLabel;
    public UILabel integrationValue;
    public UISprite infoSprite;
    public GameObject resetBtn;
    public UILabel resetCost;
    public UISprite resetCostSprite;

    // Use this for initialization
    void Start()
    {
  
    }
	
    // Update is called once per frame
    void Update()
    {
 
    }
}

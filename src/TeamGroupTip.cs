/*
 * Shows a tip with text, optional feed text and an optional price, and destroys its own object 1.5
 * seconds after Start.
 */
using UnityEngine;



public class TeamGroupTip : MonoBehaviour {

    public UILabel infoLabel;
    
    public UILabel FeedUpLabel;
    public UILabel Price;

    
    public UISprite back;
    
    public void ShowTip(string info,string feedinfo = "",int price = 0)
    {
        infoLabel.text = info;
        if(FeedUpLabel != null)
        FeedUpLabel.text = feedinfo;
        if(Price != null)
        {
            // A price of 0 or less leaves the price label and background untouched; a positive
            // price enlarges the background to height 100.
            if(price > 0)
            {
                back.height = 100;

                Price.text = CommonData.Instance.TranslatedString(5063106) + price.ToString();
            }
        }

    }
	// Use this for initialization
	void Start () {
        // Invoke finds the method by its name string, so renaming DestoryTip stops the tip from
        // being destroyed.
        Invoke("DestoryTip", 1.5f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void DestoryTip()
    {
        Object.Destroy(gameObject);
    }
}

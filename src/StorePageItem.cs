/*
 * Displays one store list entry and holds its data. Setting Data or Sprite (StorePage.ItemData),
 * or Data1 or Sprite1 (VIPMoneyBuy.ExpandItemData), fills the widgets. Data and Sprite share one
 * field, as do Data1 and Sprite1, and StorePage.MakeItem sets both members of a pair with the same
 * object. The Data setters fill the label and show an event banner only for dictionary userData
 * holding a non-null "eventData".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StorePageItem : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
	}
	
    /// <summary>
    /// Puts the entry's texture on the background, then MakePixelPerfect resizes it to the sprite's
    /// native pixel size.
    /// </summary>
    public StorePage.ItemData Sprite
    {
        get 
        { 
            return itemData; 

        }
        set 
        { 
            itemData = value;

            backSprite.spriteName = itemData.textureName;
            backSprite.MakePixelPerfect();
        }
    }

    public VIPMoneyBuy.ExpandItemData Sprite1
    {
        get 
        { 
            return expandItemData; 

        }
        set 
        { 
            expandItemData = value;

            backSprite.spriteName = expandItemData.textureName;
            backSprite.MakePixelPerfect();
        }
    }

    private void DisplayStoreActivity(bool show)
    {
        activityLabel.enabled = show;
        activityBG.enabled    = show;
        activityTime.enabled  = show;
    }

    public UIImageButton Button
    {
        get { return button; }
        set { button = value; }
    }

    public StorePage.ItemData Data
    {
        get 
        { 
            return itemData; 
        }
        set 
        { 
            itemData = value;

            label.text              = CommonData.Instance.TranslatedString(itemData.labelID);
            // Non-dictionary data hides the banner, and so does a dictionary whose "eventData" is
            // null. A dictionary without that key leaves the banner as it was.
            if(!(itemData.userData is Dictionary<string, object>))
            {
                DisplayStoreActivity(false);
            }
            else
            {
                var dict = itemData.userData as Dictionary<string, object>;
                object obj;
                if (dict.TryGetValue("eventData", out obj))
                {
                    if (obj != null)
                    {
                        DisplayStoreActivity(true);
                        var storeEvent = obj as StoreEvent;
                        var startDate = storeEvent.startTime.ToString("M/d");
                        var endDate   = storeEvent.endTime.ToString("M/d");
                        activityLabel.text = MainUIGeneral.FormatString(5010001);

                        // Convert.ToInt32 rounds ratio*100 to the nearest integer, with ties going
                        // to even, and "+#;-#" adds the sign. Ratio 0.25 gives "+25%" and -0.1
                        // gives "-10%"; 0 gives "+%" because # prints no digit for zero. The dates
                        // are month/day without leading zeros, and the event kind picks one of two
                        // text ids.
                        int ratioBonus = Convert.ToInt32(storeEvent.ratio * 100d);
                        string bonus = System.String.Format("{0:+#;-#}%", ratioBonus);
                        int typecontent = (storeEvent.kind == StoreEvent.Kind.GoldCoinBonus ? 5010006 : 5010007);                                       
                        activityTime.text = MainUIGeneral.FormatString(typecontent) + bonus + string.Format("({0}~{1})", startDate, endDate);
                    }
                    else
                    {
                        DisplayStoreActivity(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the same steps as Data, for VIPMoneyBuy entries kept in expandItemData.
    /// </summary>
    public VIPMoneyBuy.ExpandItemData Data1
    {
        get 
        { 
            return expandItemData; 
        }
        set 
        { 
            expandItemData = value;

            label.text              = CommonData.Instance.TranslatedString(expandItemData.labelID);
            if (!(expandItemData.userData is Dictionary<string, object>))
            {
                DisplayStoreActivity(false);
            }
            else
            {
                var dict = expandItemData.userData as Dictionary<string, object>;
                object obj;
                    if (dict.TryGetValue("eventData", out obj))
                    {
                        if (obj != null)
                        {
                            DisplayStoreActivity(true);
                            var storeEvent = obj as StoreEvent;
                            var startDate = storeEvent.startTime.ToString("M/d");
                            var endDate = storeEvent.endTime.ToString("M/d");
                            activityLabel.text = MainUIGeneral.FormatString(5010001);
                            int ratioBonus = Convert.ToInt32(storeEvent.ratio * 100d);
                            string bonus = System.String.Format("{0:+#;-#}%", ratioBonus);
                            int typecontent = (storeEvent.kind == StoreEvent.Kind.GoldCoinBonus ? 5010006 : 5010007);
                            activityTime.text = MainUIGeneral.FormatString(typecontent) + bonus + string.Format("({0}~{1})", startDate, endDate);
                        }
                        else
                        {
                            DisplayStoreActivity(false);
                        }
                    }
            }
        }
    }

    void OnDestroy()
    {
        itemData       = null;
        label          = null;
        button         = null;
        activityLabel  = null;
        activityBG     = null;
        activityTime   = null;
    }

                                         /// <summary>
                                         /// itemData backs Data and Sprite; expandItemData backs
                                         /// Data1 and Sprite1.
                                         /// </summary>
                                         StorePage.ItemData   itemData;
                                         VIPMoneyBuy.ExpandItemData   expandItemData;

    [SerializeField]                     UILabel              label;
    [SerializeField]                     UIImageButton        button;
    [SerializeField]                     UILabel              activityLabel;
    [SerializeField]                     UISprite             activityBG;
    [SerializeField]                     UILabel              activityTime;

    [SerializeField]                     UISprite             backSprite;
}

/*
 * Displays one contact row, filled by one of four Make methods. Battle select shows the level and
 * value gain, friend select shows the time since last seen, friend request disables the button,
 * and friend check is a friend select with the button disabled. Each method reads contactInfo, so
 * it must be set first.
 */
using System;
using UnityEngine;
using Game;

public class StoreSelectItem : MonoBehaviour 
{
    [SerializeField]
    UILabel                     labelTopRight;
    [SerializeField]
    UILabel                     labelBottomLeft;
    [SerializeField]      
    UIImageButton               button;
    [SerializeField]
    UIImageButton               acceptButton;
    [SerializeField]            
    UIImageButton               declineButton;

    public ContactInfo ContactInfo
    {
        get { return contactInfo; }
        set { contactInfo = value; }
    }

    public bool IsFriend
    {
        get{ return ContactInfo.IsFriend; }
    }

    void MakeBattleSelect()
    {
        labelTopRight.text      = CommonData.Instance.TranslatedString(5000322) + contactInfo.Level.ToString();
        // Friends get a yellow label and 10, others a white label and 5, and either value becomes
        // 0 once IsValueGotToday is set. [rrggbb] starts an NGUI colour and [-] ends it.
        if (IsFriend)
        {
            var content = string.Format(MainUIGeneral.FormatString(5000325),
                                     contactInfo.IsValueGotToday ? "0" : "10");
            labelBottomLeft.text = "[ffff00]" + CommonData.Instance.TranslatedString(5000323) + "[-]" + " " + content;
        }
        else
        {
            var content = string.Format(MainUIGeneral.FormatString(5000325),
                                     contactInfo.IsValueGotToday ? "0" : "5");
            labelBottomLeft.text = "[ffffff]" + CommonData.Instance.TranslatedString(5000324) + "[-]" + " " + content;
        }
        
        acceptButton.gameObject.SetActive(false);
        declineButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Text ids for days, hours and minutes, which MakeFriendSelect indexes in that order.
    /// </summary>
    static int[] timeFormat = new int[]
    {
        5000821, // 日 前
        5000822, // 時間 前
        5000823, // 分 前
    };

    void MakeFriendSelect()
    {
        labelTopRight.text      = CommonData.Instance.TranslatedString(5000322) + contactInfo.Level.ToString();
        // The elapsed seconds pick the unit, and the division truncates. 90000 gives 1 day and
        // 7200 gives 2 hours. Exactly 3600 is not above the hour bound, so it shows 60 minutes,
        // and anything under 60 shows 0.
        long aliveTime = ServerTime.TimeStamp - contactInfo.LastAliveTime;
        if(aliveTime > 24*3600)
        {
            aliveTime /= 24*3600;
            labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[0]), aliveTime);
        }
        else if(aliveTime > 3600)
        {
            aliveTime /= 3600;
            labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[1]), aliveTime);
        }
        else
        {
            aliveTime /= 60;
            labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(timeFormat[2]), aliveTime);
        }
        acceptButton.gameObject.SetActive(false);
        declineButton.gameObject.SetActive(false);
        
    }

    void MakeFriendRequest()
    {
        labelBottomLeft.text    = CommonData.Instance.TranslatedString(5000931);
        // Moves the label to x = -78 and clears the top-right text; the row can't be pressed.
        labelBottomLeft.transform.localPosition = new Vector3(-78.0f, labelBottomLeft.transform.localPosition.y, -1);
        labelTopRight.text      = System.String.Empty;
        button.isEnabled        = false;
    }

    void MakeFriendCheck()
    {
        MakeFriendSelect();
        button.isEnabled = false;
    }

	void Start () 
    {
	}
	
    void OnDestroy()
    {
        labelTopRight  = null;
        labelBottomLeft= null;
        button         = null;
        acceptButton   = null;
        declineButton  = null;
        contactInfo    = null;
    }

    ContactInfo                 contactInfo;
}

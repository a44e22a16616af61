/*
 * Fills one row of the inviter list from an inviter record. The record is kept in Data so the box
 * can read GameID, FBID and name, and the tick icon starts hidden. The last-active label is built
 * from the time elapsed since AliveTime.
 */
using UnityEngine;
using System;
using Game;

public class FBInviterItem : MonoBehaviour
{
    public FBInviter Data;
    public Game.Card LeaderCard;
    public GameObject TickIcon;
    public UITexture FBIcon;
    public UILabel FBName;


    public GameObject GameIconPos;
    public UILabel GameName;
    public UILabel GameLv;
    public UILabel GamePower;
    public UILabel GameLastTime;

    public UIButton TickBtn;

    public void Init(FBInviter data)
    {
        Data = data;
        GameName.text = Data.Name;
        GameLv.text = CommonData.Instance.TranslatedString(5000214) + Data.Lv.ToString();
        GamePower.text = Data.Pow.ToString(); 
        GameLastTime.text = DateTimeToLastTimeStr(Data.AliveTime);
        TickIcon.SetActive(false);
    }

    /// <summary>
    /// Uses only the largest non-zero unit of the elapsed time, with no rounding up. For example, 1
    /// day 5 hours gives the day text with 1, 3 hours 40 minutes gives the hour text with 3, and 45
    /// seconds gives the minute text with 0. A future AliveTime gives a negative span, which also
    /// falls through to 0.
    /// </summary>
    string DateTimeToLastTimeStr(DateTime dateTime)
    {
        TimeSpan tt = ServerTime.Now.DateTime - dateTime;
        string str = (tt.Days > 0) ? CommonData.Instance.TranslatedString(5000821).Replace("<$t>", tt.Days.ToString()) // if day is over than dth day
                      : (tt.Hours > 0) ? CommonData.Instance.TranslatedString(5000822).Replace("<$t>", tt.Hours.ToString()) //if hour is over than dth hour
                      : (tt.Minutes > 0) ? CommonData.Instance.TranslatedString(5000823).Replace("<$t>", tt.Minutes.ToString()) //if min is over than dth min
                      : CommonData.Instance.TranslatedString(5000823).Replace("<$t>", "0"); //default 0min
        return str;
    }
}

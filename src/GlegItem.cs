/*
 * Fills one row of a daily timed-reward list from CommonData.Instance.GlegTable[ID] and sets its
 * claim state from PlayerData.Instance.dailyGlegCount[ID]. Show writes the title, amount and time
 * window. The caller then applies GetType, NowType or OutTimeType. Each toggles the status sprite
 * and label, the claim button, the effect object and which of the two gLegTexture entries is
 * shown: index 0 for a claimable row, 1 otherwise.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class GlegItem : MonoBehaviour {

    public UISprite iconName;
    public UISprite blackBack;
    public UILabel titleName;
    public UILabel amount;
    public UILabel totletime;
    public UISprite typeSprite;
    public UILabel typeLabel;
    public UILabel getBtnLabel;

    public List<Texture2D> gLegTexture;
    public UITexture gLegIcon;
    public GameObject sfx;
    public GameObject getbtn;

    public void Show(int ID)
    {
        // Hours and minutes are zero-padded, so a start of 9:05 becomes "09 : 05"; the two strings
        // fill localized format 5040005.
        string sMinute = CommonData.Instance.GlegTable[ID].startTime.Hours.ToString("00") + " : " + CommonData.Instance.GlegTable[ID].startTime.Minutes.ToString("00");
        string eMinute = CommonData.Instance.GlegTable[ID].endTime.Hours.ToString("00") + " : " + CommonData.Instance.GlegTable[ID].endTime.Minutes.ToString("00");

        titleName.text = CommonData.Instance.TranslatedString(CommonData.Instance.GlegTable[ID].title);
        getBtnLabel.text = CommonData.Instance.TranslatedString(5001250);
        amount.text = "X" + CommonData.Instance.GlegTable[ID].amount;
        totletime.text = string.Format(MainUIGeneral.FormatString(5040005), sMinute, eMinute);
    }

    /// <summary>
    /// Shows the claimed state without reading ID or the claim count.
    /// </summary>
    public void  GetType(int ID)
    {
        typeSprite.enabled = true;
        typeSprite.spriteName = "kf_title_p14";
        typeLabel.enabled = true;
        typeLabel.text = CommonData.Instance.TranslatedString(5001257);
        getbtn.SetActive(false);
        gLegIcon.mainTexture = gLegTexture[1];
        sfx.SetActive(false);
    }

    public void NowType(int ID)
    {
        // Count 0 means not yet claimed, so the button and effect are shown; count 1 shows the
        // claimed state; any other count leaves the row as it was.
        if (PlayerData.Instance.dailyGlegCount[ID] == 0)
        {
            typeSprite.enabled = false;
            typeLabel.enabled = false;
            getbtn.SetActive(true);
            gLegIcon.mainTexture = gLegTexture[0];
            sfx.SetActive(true);
        }
        else if (PlayerData.Instance.dailyGlegCount[ID] == 1)
        {
            typeSprite.enabled = true;
            typeSprite.spriteName = "kf_title_p14";
            typeLabel.enabled = true;
            typeLabel.text = CommonData.Instance.TranslatedString(5001257); 
            getbtn.SetActive(false);
            gLegIcon.mainTexture = gLegTexture[1];
            sfx.SetActive(false);
        }
    }

    public void OutTimeType(int ID)
    {
        // Compares today's server time of day with the entry's end time. Past the end and
        // unclaimed shows the grey sprite variant with text 5040009. Unclaimed before the end
        // hides every status element and the button, so the row offers no claim in this mode.
        if ((ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[ID].endTime) && PlayerData.Instance.dailyGlegCount[ID] == 0)
        {
            typeSprite.enabled = true;
            typeSprite.spriteName = "kf_title_p14_g";
            typeLabel.enabled = true;
            typeLabel.text = CommonData.Instance.TranslatedString(5040009);
            getbtn.SetActive(false);
            gLegIcon.mainTexture = gLegTexture[1];
            sfx.SetActive(false);
        }
        else if (PlayerData.Instance.dailyGlegCount[ID] == 0)
        {
            typeSprite.enabled = false;
            typeLabel.enabled = false;
            getbtn.SetActive(false);
            gLegIcon.mainTexture = gLegTexture[1];
            sfx.SetActive(false);
        }
        else if (PlayerData.Instance.dailyGlegCount[ID] == 1)
        {
            typeSprite.enabled = true;
            typeSprite.spriteName = "kf_title_p14";
            typeLabel.enabled = true;
            typeLabel.text = CommonData.Instance.TranslatedString(5001257); ;
            getbtn.SetActive(false);
            gLegIcon.mainTexture = gLegTexture[1];
            sfx.SetActive(false);
        }
    }

    // Use this for initialization
    void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
}

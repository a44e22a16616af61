/*
 * Displays one bounty challenge record as a list row. Assigning Record fills every label from the
 * record: opponent name and power, a win or loss sprite with a tinted label, how long ago the
 * fight was, the rank, and the money won or lost. On the first assignment the row also spawns a
 * card button from CardButtonPref that shows the opponent's first card. Half a second later
 * RunChangeCardBtnMessage points that button's click at parent's "OnCardBtnClick", so parent must
 * be set by then. Assigning null hides the row instead.
 */
using System;
using UnityEngine;
using Game;

public class BountyChallengeRecordItems : MonoBehaviour
{
    public GameObject CardButtonPref = null;
    [SerializeField] private UILabel playerName;
    [SerializeField] private UISprite victorySprite;
	[SerializeField] private UILabel victoryLabel;
    [SerializeField] private UILabel time;
    [SerializeField] private UILabel playerLevel;
    [SerializeField] private UILabel playerPower;
	public UIImageButton button;
    GameObject CardBtn;
    private PvpRankBattle.BountyChallengeRecord _record;

    public GameObject parent;
    [SerializeField] private UILabel playerMoney;

	public UIImageButton Button
	{
		get { return button; }
		set { button = value; }
	}
	
	public PvpRankBattle.BountyChallengeRecord Record
	{
		get { return _record; }
		set 
		{
			
			_record = value;
			// A null record hides the whole row and returns early, so the labels keep whatever
			// text they had before.
			if(_record == null)
			{
				gameObject.SetActive(false);
				return;
			}
            // When player data is missing, the name label is left untouched and the power label is
            // disabled. An empty name also leaves the name label unchanged.
            if (_record.player != null)
            {
                if (_record.player.name != string.Empty)
                {
                    playerName.text = _record.player.name;
                }
                playerPower.text = CommonData.Instance.TranslatedString(5000261) + _record.player.power.ToString();
            }
            else
            {
                playerPower.enabled = false;
            }
                

			// A win uses a green label effect colour (0, 100/255, 0) and a loss uses red (100/255,
			// 0, 0), each with its own sprite and translated text.
			if(_record.victory)
			{
                victorySprite.spriteName = @"kf_k08_p26";
				victoryLabel.text = CommonData.Instance.TranslatedString(8503001);
                victoryLabel.effectColor = new Color(0f, 100f / 255f, 0f, 1f);
			}	
			else
			{
                victorySprite.spriteName = @"kf_k08_p25";
				victoryLabel.text = CommonData.Instance.TranslatedString(8503002);
                victoryLabel.effectColor = new Color(100f / 255f, 0f, 0f, 1f);
			}
					
			// Elapsed time is bucketed: over 30 days shows "> 30" in the day format, then whole
			// days, hours or minutes rounded by "F0". For example, 100 minutes gives TotalHours
			// 1.67, which shows as "2". Anything under a minute shows "< 1" in the minute format.
			var timespan = _record.TimeSpan;
		
            if (timespan.TotalDays > 30)
            {
                time.text = CommonData.Instance.TranslatedString(5000226) + " " + string.Format(MainUIGeneral.FormatString(5000816), "> 30");
            }
            else if (timespan.TotalDays >= 1)
                time.text = CommonData.Instance.TranslatedString(5000226) + " " + string.Format(MainUIGeneral.FormatString(5000816), timespan.TotalDays.ToString("F0"));
            else if (timespan.TotalHours >= 1)
                time.text = CommonData.Instance.TranslatedString(5000226) + " " + string.Format(MainUIGeneral.FormatString(5000817), timespan.TotalHours.ToString("F0"));
            else if (timespan.TotalMinutes >= 1)
                time.text = CommonData.Instance.TranslatedString(5000226) + " " + string.Format(MainUIGeneral.FormatString(5000818), timespan.TotalMinutes.ToString("F0"));
            else if (timespan.TotalSeconds < 60)
                time.text = CommonData.Instance.TranslatedString(5000226) + " " + string.Format(MainUIGeneral.FormatString(5000818), @"< 1");

            playerLevel.text = CommonData.Instance.TranslatedString(5000071) + " " + _record.TargetRank;
            // A win shows the amount with a leading "+" in yellow, and a loss shows the raw amount
            // in a pink-red.
            if (_record.victory)
            {
                playerMoney.text = "+" + _record.Money.ToString();
                playerMoney.color = new Color(1f, 0.96f, 0.41f, 1f);
            }
            else
            {
                playerMoney.text = _record.Money.ToString();
                playerMoney.color = new Color(1f, 0.14f, 0.44f, 1f);
            }

            // The card button is created only while CardBtn is null, so it is built on the first
            // assignment. Later assignments keep the existing button and card.
            if (CardButtonPref != null) 
            {
                if (CardBtn == null) 
                {	// Create Card
                    GameObject obj = NGUITools.AddChild(gameObject, CardButtonPref);
                    CardBtn = obj;
                    CardBtn.transform.localPosition = new Vector3(-310f, 4f, -1f);
                    CardButton script = obj.GetComponent<CardButton>();
                    if (script != null) 
                    {
                        if (_record.player != null) 
                        {
                            // Only the opponent's first card is shown. If that slot is null, the
                            // button object is deactivated and its surpass point is turned off.
                            if (_record.player.cards[0] != null)
                            {
                                CardButton.Property property = new CardButton.Property();
                                property.card = _record.player.cards[0];
                                property.enableState = CardEnable.Normal;
                                property.isUsing = false;
                                property.sortType = SortType.Rank;
                                property.isLockShow = false;
                                script.ShowCardButton(property, false);
                            }
                            else
                            {
                                script.gameObject.SetActive(false);
                                script.EnableSurpassPoint(false);
                            }

                        }
                        // Invoke schedules the method by name, so renaming RunChangeCardBtnMessage
                        // silently breaks the click rewiring.
                        Invoke("RunChangeCardBtnMessage", 0.5f);

                    }
                    obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                }
            }
		}
	}

    /// <summary>
    /// Redirects the spawned card button's click to the "OnCardBtnClick" method on parent. It does
    /// nothing if no card button was created.
    /// </summary>
    public void RunChangeCardBtnMessage()
    {
        if (CardBtn != null) 
        {
            CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
        }
    }


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

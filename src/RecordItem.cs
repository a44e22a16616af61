/*
 * Fills one record row from a PvpRankBattle.Record when the Record setter runs: name, power, win
 * or loss look, elapsed time, rank and rank change, then the opponent's first card as a thumbnail.
 * The thumbnail is made only the first time a record is assigned while CardButtonPref is set.
 * Later assignments update the labels but keep the first thumbnail. Its click target is wired half
 * a second later by RunChangeCardBtnMessage, which reads parent at that moment.
 */
using System;
using UnityEngine;
using Game;

/// <summary>
/// One row of the ranked battle record list; assigning Record fills every label and builds the
/// opponent's card thumbnail once. A click on the thumbnail goes to parent.OnCardBtnClick.
/// </summary>
public class RecordItem : MonoBehaviour
{
    public GameObject CardButtonPref = null;
    [SerializeField] private UILabel playerName;
    [SerializeField] private UISprite victorySprite;
    [SerializeField] private UILabel victoryLabel;
    [SerializeField] private UILabel time;
    [SerializeField] private UILabel playerLevel;
    [SerializeField] private UILabel playerPower;
    [SerializeField] private UILabel rankChange;
    public UIImageButton button;
    /// <summary>
    /// The thumbnail, made once; while it is null, the setter builds it.
    /// </summary>
    GameObject CardBtn;
    private PvpRankBattle.Record _record;

    public GameObject parent;

    public UIImageButton Button
    {
        get { return button; }
        set { button = value; }
    }

    public PvpRankBattle.Record Record
    {
        get { return _record; }
        set
        {
            // A null record hides the row.
            _record = value;
            // Nothing in the setter reactivates the row, so a row hidden by a null record stays
            // hidden after a later non-null one.
            if (_record == null)
            {
                gameObject.SetActive(false);
                return;
            }
            if (_record.player != null)
            {
                // An empty name leaves the label's previous text in place.
                if (_record.player.name != string.Empty)
                {
                    playerName.text = _record.player.name;
                }
                playerPower.text = CommonData.Instance.TranslatedString(5000261) + _record.player.power.ToString();
            }
            else
            {
                // Disabled when player is null and not enabled again by a later record that has a
                // player.
                playerPower.enabled = false;
            }

            // Green outline for a win, red for a loss.
            if (_record.victory)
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

            // The largest whole unit: "> 30" days, days, hours, minutes, "< 1" minute.
            TimeSpan timespan = _record.TimeSpan;
            string ago = CommonData.Instance.TranslatedString(5000226) + " ";
            // F0 rounds the value; for example, 90 minutes has TotalDays 0.0625 and TotalHours
            // 1.5, so the hours string shows 2, and 36 hours shows 2 days.
            if (timespan.TotalDays > 30)
                time.text = ago + string.Format(MainUIGeneral.FormatString(5000816), "> 30");
            else if (timespan.TotalDays >= 1)
                time.text = ago + string.Format(MainUIGeneral.FormatString(5000816), timespan.TotalDays.ToString("F0"));
            else if (timespan.TotalHours >= 1)
                time.text = ago + string.Format(MainUIGeneral.FormatString(5000817), timespan.TotalHours.ToString("F0"));
            else if (timespan.TotalMinutes >= 1)
                time.text = ago + string.Format(MainUIGeneral.FormatString(5000818), timespan.TotalMinutes.ToString("F0"));
            else
                time.text = ago + string.Format(MainUIGeneral.FormatString(5000818), @"< 1");

            // The rank the player holds after the fight, and how far it moved (up is positive).
            playerLevel.text = CommonData.Instance.TranslatedString(5000071) + " " + _record.newRank;
            if (rankChange != null)
            {
                int delta = _record.deltaRank;
                // Zero shows as "0" with no sign and takes the same yellow as a rise; -3 shows
                // "-3" in the second colour.
                rankChange.text = delta > 0 ? "+" + delta.ToString() : delta.ToString();
                rankChange.color = delta >= 0 ? new Color(1f, 0.96f, 0.41f, 1f) : new Color(1f, 0.14f, 0.44f, 1f);
            }

            if (CardButtonPref != null && CardBtn == null)
            {
                GameObject obj = NGUITools.AddChild(gameObject, CardButtonPref);
                CardBtn = obj;
                CardBtn.transform.localPosition = new Vector3(-310f, 4f, -1f);
                CardButton script = obj.GetComponent<CardButton>();
                if (script != null)
                {
                    script.parent = gameObject;
                    // cards[0] is read with no length check, so player.cards must hold at least
                    // one entry whenever player is set.
                    if (_record.player != null && _record.player.cards[0] != null)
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
                        // The thumbnail is hidden but kept as CardBtn, so later records will not
                        // rebuild it or show their cards.
                        script.gameObject.SetActive(false);
                        script.EnableSurpassPoint(false);
                    }
                    // The click target is set after the button's own setup has run.
                    Invoke("RunChangeCardBtnMessage", 0.5f);
                }
                // Scaled down after the card is shown.
                obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }
    }

    public void RunChangeCardBtnMessage()
    {
        // parent is read when this runs, not when the record was set, so it can still be assigned
        // during the half-second delay.
        if (CardBtn != null)
        {
            CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
        }
    }
}

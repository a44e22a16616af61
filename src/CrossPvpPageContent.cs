/*
 * Fills a cross-server PvP summary panel from a CrossPvpPage with text labels, per-card and team
 * power, a daily-activity slider with its reward chest icons, and a row of read-only card buttons.
 * Initialize and RefreshContent run the same five steps in the same order. Each reads the forward
 * and rearguard teams once and passes both lists to the power step and the card step. Cards are
 * addressed by slot: slots 0 to 2 take the forward team, and slot 3 onward takes the rearguard
 * team at index minus three. Spawned card buttons are kept in spawnedCardButtons, so a refresh
 * replaces them instead of adding more.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class CrossPvpPageContent : MonoBehaviour
{
    [SerializeField]
    private UISprite[] cardSprite;
    [SerializeField]
    private UIButton[] onClickButton;
    [SerializeField]
    private UILabel[] valueLabel;
    [SerializeField]
    private UILabel[] powerLabel;
    [SerializeField]
    private TweenPosition[] fadeInTweenPos;
    [SerializeField]
    private UISlider dailyActiveSlider;
    [SerializeField]
    private GameObject[] dailyRewardState;
    /// <summary>
    /// Holds one spawned button per cardSprite slot, each placed beside its sprite. SetCardButton
    /// destroys the old entry before placing a new one.
    /// </summary>
    private GameObject[] spawnedCardButtons;

    /// <summary>
    /// Sum of every forward and rearguard card power, rewritten by SetTeamPower whenever the power
    /// labels are set.
    /// </summary>
    public int totalPower;
    public void Initialize(CrossPvpPage page)
    {
        // A null page leaves every widget as it was; RefreshContent has no such check.
        if (page == null)
            return;
        List<Game.Card> f = page.GetForwardTeam();
        List<Game.Card> r = page.GetRearguardTeam();
        SetLabel(page.GetLabelArray());
        SetPowerLabel(f, r);
        SetDailyRewardSliderBar(page.GetDailyCount());
        SetDailyRewardIcon(page.GetDailyActiveReward(), page.GetDailyCount());
        SetCardButtonList(f,r);
    }

    public void PlayFadeOut()
    {
        // PlayReverse runs each position tween backwards, toward its start point.
        for (int i = 0; i < fadeInTweenPos.Length; ++i)
            fadeInTweenPos[i].PlayReverse();
    }

    public UIButton[] GetUIButtons()
    {
        return onClickButton;
    }

    void SetLabel(string[] intArray)
    {
        if (valueLabel == null)
            return;
        // Labels are filled by position, so the page's array needs at least as many entries as
        // valueLabel.
        for (int i = 0; i < valueLabel.Length; ++i)
            valueLabel[i].text = intArray[i];
    }

    void SetCardButtonList(List<Game.Card> forwardTeam,List<Game.Card> rearguardTeam)
    {
        if (cardSprite == null)
            return;
        for (int i = 0; i < cardSprite.Length; ++i)
        {
            // Example with six sprites: slot 4 takes rearguardTeam[1], so each team list needs
            // three entries.
            if (i < 3)
                SetCardButton(i,forwardTeam[i]);
            if (i >= 3)
                SetCardButton(i,rearguardTeam[i - 3]);
        }
    }

    void SetCardButton(int index,Game.Card card)
    {
        // The array is rebuilt only when it is missing or the sprite count has changed, and a
        // rebuild drops any buttons it tracked.
        if (spawnedCardButtons == null || spawnedCardButtons.Length != cardSprite.Length)
            spawnedCardButtons = new GameObject[cardSprite.Length];
        // Clearing the slot first keeps repeated refreshes from stacking buttons, and a null card
        // then leaves the slot empty.
        if (spawnedCardButtons[index] != null)
        {
            Destroy(spawnedCardButtons[index]);
            spawnedCardButtons[index] = null;
        }
        if (card == null)
            return;
        GameObject go = NGUITools.AddChild(cardSprite[index].transform.parent.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
        spawnedCardButtons[index] = go;
        // The button goes under the sprite's parent rather than the sprite itself, at a small
        // fixed upward offset.
        go.transform.localPosition = new Vector3(0f, 2.5f, 0);
        CardButton c = go.GetComponent<CardButton>();
        if (c == null)
            return;
        CardButton.Property p = new CardButton.Property();
        p.card = card;
        p.enableState = CardEnable.Normal;
        p.sortType = SortType.Camp;
        p.isUsing = false;
        p.isLockShow = false;
        p.isBottomShow = false;
        c.ShowCardButton(p);
        c.cardLV.gameObject.SetActive(true);
        c.cardLVBackGround.gameObject.SetActive(true);
        // Switching off the button and its collider makes the card display-only, so it takes no
        // clicks.
        c.GetComponent<UIButton>().enabled = false;
        c.GetComponent<BoxCollider>().enabled = false;
    }

    void SetPowerLabel(List<Game.Card> foward,List<Game.Card> rearguard)
    {
        // The last three power labels hold team totals, so only the first Length minus three take
        // per-card values; with nine labels that is slots 0 to 5.
        for (int i = 0; i < (powerLabel.Length - 3); ++i)
        {
            if (i < 3)
                SetMemberPowerLabel(i, foward[i]);
            else if (i >= 3)
                SetMemberPowerLabel(i, rearguard[i - 3]);
        }
        SetTeamPower(foward, rearguard);
    }

    private void SetMemberPowerLabel(int index,Game.Card card)
    {
        // Uses the local player's MilitarySaintLevel for every card on both teams.
        powerLabel[index].text = FightingFormula.CardPower(card, Game.PlayerData.Instance.MilitarySaintLevel).ToString();
    }

    private void SetTeamPower(List<Game.Card> forwardTeam,List<Game.Card> rearguardTeam)
    {
        int ftp = 0;
        int rtp = 0;
        totalPower = 0;
        for (int i = 0; i < forwardTeam.Count; ++i)
        {
           ftp += FightingFormula.CardPower(forwardTeam[i],Game.PlayerData.Instance.MilitarySaintLevel);
        }
        for (int j = 0; j < rearguardTeam.Count; ++j)
        {
            rtp += FightingFormula.CardPower(rearguardTeam[j], Game.PlayerData.Instance.MilitarySaintLevel);
        }
        totalPower = ftp + rtp;
        // Indices 6, 7 and 8 are fixed, so powerLabel needs at least nine labels. Example: forward
        // 1200 and rearguard 900 show 1200, 900 and 2100.
        powerLabel[6].text = ftp.ToString();
        powerLabel[7].text = rtp.ToString();
        powerLabel[8].text = totalPower.ToString();
    }

    private void SetDailyRewardSliderBar(int dailyCount)
    {
        // Counts of 0 and 1 both give an empty bar.
        if (dailyCount == 0)
        {
            dailyActiveSlider.value = 0;
        }
        else
        {
            // The bar spans counts 1 to 5: a count of 3 gives 2/4 = 0.5, and a count of 5 gives
            // 1.0.
            dailyActiveSlider.value = (float)(dailyCount - 1) / 4;
        }
    }

    private void SetDailyRewardIcon(int[] rewardValue, int dailyCount)
    {
        for (int i = 0; i < rewardValue.Length; ++i)
        {
            // Value 0 means not yet claimed, and the chest's effect shows only once dailyCount
            // reaches its position. Value 1 means claimed and shows the Already child. Other
            // values leave the chest untouched. Example: count 2 with rewards {1,0,0} marks chest
            // 1 claimed, lights chest 2 and leaves chest 3 as it was.
            if (rewardValue[i] == 0)
            {
                if (dailyCount >= (i + 1))
                {
                    // Child names use the 1-based chest number, so chest i looks up sfx_{i+1} and
                    // Treasure_{i+1}_Already.
                    dailyRewardState[i].transform.FindChild(string.Format("sfx_{0}", i + 1)).gameObject.SetActive(true);
                    dailyRewardState[i].transform.FindChild(string.Format("Treasure_{0}_Already", i + 1)).gameObject.SetActive(false);
                }
            }
            else if (rewardValue[i] == 1)
            {
                dailyRewardState[i].transform.FindChild(string.Format("Treasure_{0}_Already", i + 1)).gameObject.SetActive(true);
                dailyRewardState[i].transform.FindChild(string.Format("sfx_{0}", i + 1)).gameObject.SetActive(false);
            }
        }
    }

    public void SetCountDownLabel(TimeSpan diff)
    {
        // Label 5 is reserved for the countdown and is overwritten on every call.
        valueLabel[5].text = string.Empty;
        string d = string.Empty;
        string h = string.Empty;
        string m = string.Empty;
        string s = string.Empty;

        // Each unit appears only when it is positive. So 0 days, 3 hours and 0 minutes shows just
        // the hours text, and a span with no whole minute leaves the label empty.
        if (diff.Days > 0)
            d = string.Format(MainUIGeneral.FormatString(5062023), diff.Days);
        if (diff.Hours > 0)
            h = string.Format(MainUIGeneral.FormatString(5062024), diff.Hours);
        if (diff.Minutes > 0)
            m = string.Format(MainUIGeneral.FormatString(5000818), diff.Minutes);
        valueLabel[5].text = d + h + m;
    }

    public void RefreshContent(CrossPvpPage page)
    {
        // Same steps as Initialize but without the null check, so page must not be null here.
        List<Game.Card> f = page.GetForwardTeam();
        List<Game.Card> r = page.GetRearguardTeam();
        SetLabel(page.GetLabelArray());
        SetPowerLabel(f, r);
        SetDailyRewardSliderBar(page.GetDailyCount());
        SetDailyRewardIcon(page.GetDailyActiveReward(), page.GetDailyCount());
        SetCardButtonList(f, r);
    }
}

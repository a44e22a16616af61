/*
 * Shows the result panel after a guild boss fight, then leaves the battle. Init fills the labels
 * and works out this fight's share of total boss HP, using a shared per-round HP table and the
 * bosses still alive in the scene. It then shows the personal reward, animates the guild reward
 * cards one after another, wires the two buttons and starts a 30-second timer. Both exits, the map
 * exit (from its button or the timer) and the home button, record the back type in
 * CrossSceneDataModel and set FightingFinish.LeaveBattleStageID. Each then stops the timer, raises
 * OnLeaveBattle and destroys the panel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Game;

public class GuildFightingFinish : MonoBehaviour {
    public delegate void LeaveBattle();

    public UILabel Title;
	public GameObject FinishText;
	public UILabel ProgerssRateLabel;
    public UILabel AddRateLabel;
	public UISlider RateBar;
	public UILabel RateLabel;
	public UILabel DamageLabel;
	public UILabel DamageValue;
    public UILabel SelfLabel;
    public UILabel SelfRewardCoinLabel;
    public UILabel SelfRewardCardLabel;
    public GameObject SelfRewardCard;
    public GameObject cardButton;
    public GameObject Rewardsfx;
    public UILabel GuildRewardLabel;
    public GameObject GuildRewardPanel;
    public UIButton HomeBtn;
    public UILabel HomeLabel;
    public UIButton MapBtn;
    public UILabel MapLabel;

    private List<CardInfo> rewardData; 
    private bool isFinishReward;
    private int RewardCards;
    public LeaveBattle OnLeaveBattle;
    
    private Coroutine BackToMapCor;

	/// <summary>
	/// BackToMapCor is assigned only here, at the end, and both exits stop it. SetProgressRate runs
	/// before ShowReward starts scheduling the reward cards.
	/// </summary>
	public void Init (int _round,LevelInfo info, int totalDamage, List<CardInfo> GuildReward)
	{
        rewardData = GuildReward;
        Title.text = info.Name;
        ProgerssRateLabel.text = CommonData.Instance.TranslatedString(5090012);
		SetProgressRate (_round,info);
		DamageLabel.text = CommonData.Instance.TranslatedString(5090013);
		SelfLabel.text = CommonData.Instance.TranslatedString(5090014);
        GuildRewardLabel.text = CommonData.Instance.TranslatedString(5090015);
        ShowReward();
        MapLabel.text = CommonData.Instance.TranslatedString(5000301);
        HomeLabel.text = CommonData.Instance.TranslatedString(5030002);
        EventDelegate.Add(MapBtn.onClick, BackToMap);
        EventDelegate.Add(HomeBtn.onClick, BackToMainPage);
        BackToMapCor = StartCoroutine(AutoBackToMap());
	}

	private void SetProgressRate (int _iRound,LevelInfo info)
	{
        // Index of the round being fought, taken from the last two digits of _iRound and clamped
        // to the last round. For example, with 5 rounds, 203 gives 3 - 1 = 2, and 207 gives 7 > 5,
        // so 4.
        int finishedRoundCount = (_iRound % 100) > info.m_Rounds.Count ? info.m_Rounds.Count-1 : _iRound % 100 - 1;
        float totalHP = 0f;
        float totalReduceHP = 0f;
        float currentHP = 0f;
        List<List<float>> bossHPList = new List<List<float>>();
        for (int i = 0; i < info.m_Rounds.Count; i++)
        {
            // For each round, multiplies the health of the monster keyed by mission parameter 1 by
            // mission parameter 2, and sums the results over all rounds.
            totalHP += CommonData.Instance.MonsterTable.Data[info.m_Rounds[i].m_MissionParams[1]].m_Health * info.m_Rounds[i].m_MissionParams[2];
        }
        // Copies the stored per-round boss HP into a new list and sums it as currentHP, the HP
        // left before this fight's result is applied.
        for (int i = 0; i < CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"].Count; i++)
        {
            List<float> tmpHPList = new List<float>();
            for (int j = 0; j < CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"][i].Count; j++)
            {
                tmpHPList.Add(CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"][i][j]);
                currentHP += CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"][i][j];
            }
            bossHPList.Add(tmpHPList);
        }
        // A living boss is an enemy with _bBoss of at least 2 and HP above 0. Their HP values are
        // collected in the order FindGameObjectsWithTag returns them.
        GameObject[] monsterList = GameObject.FindGameObjectsWithTag("enemy");
        int alreadyActiveBossNumber = 0;
        List<int> bossList = new List<int>();
        foreach (GameObject monster in monsterList)
        {
            CharacterAttribute attr = monster.GetComponent<CharacterAttribute>();
            if (attr && attr._bBoss >= 2 && attr.HP > 0)
            {
                bossList.Add(attr.HP);
                alreadyActiveBossNumber += 1;

            }
        }
        // Rounds before the current one count as cleared, so their stored HP becomes 0.
        for (int i = 0; i < finishedRoundCount; i++)
        {
            for (int j = 0; j < bossHPList[i].Count; j++)
            {
                bossHPList[i][j] = 0f;
            }
        }
        for (int i = 0; i < bossHPList[finishedRoundCount].Count; i++)
        {
            // The current round's slots take the live boss HPs in order. Slots beyond the live
            // boss count become 0, and live bosses beyond the slot count are not stored.
            bossHPList[finishedRoundCount][i] = alreadyActiveBossNumber > i ? bossList[i] : 0;
        }
        // After this loop, totalReduceHP holds the HP still remaining across all rounds.
        for (int i = 0; i < bossHPList.Count; i++)
        {
            for (int j = 0; j < bossHPList[i].Count; j++)
            {
                totalReduceHP += bossHPList[i][j];
            }
        }
        // Writes the updated table back, so the next result panel starts from this fight's
        // remaining HP.
        CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"] = bossHPList;
        
        // For example, totalHP 1000 with 600 left before the fight and 450 left now gives +15.00%
        // added, 55.00% overall progress, a damage value of 150 and a bar value of 0.55.
        AddRateLabel.text = "+" + ((currentHP - totalReduceHP) / totalHP * 100f).ToString("0.00") + "%"; 
        RateLabel.text = ((totalHP - totalReduceHP) / totalHP * 100f).ToString("0.00") + "%";
        DamageValue.text = ((long)(currentHP - totalReduceHP)).ToString();
        RateBar.value = (totalHP - totalReduceHP) / totalHP;
        // The personal reward scales with this fight's share of total HP and is looked up by the
        // current round's LevelID.
        ShowSelfReward((currentHP - totalReduceHP) / totalHP, info.m_Rounds[finishedRoundCount].LevelID);
        // The finish text shows only on the last round when no living boss is left.
        FinishText.SetActive((finishedRoundCount == info.m_Rounds.Count - 1) && alreadyActiveBossNumber == 0 ? true : false);
        FinishText.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5061122);
    }

    private void ShowSelfReward(float contributeRate, int level)
    {
        // Truncates the scaled amount and then adds a base. With MoneyReward 2000 and a rate of
        // 0.15, the coin label shows 300 + 100 = 400; the card count gets +1 the same way.
        SelfRewardCoinLabel.text = ((int)(CommonData.Instance.GuildInstanceRewardDataTable.Data[level].MoneyReward * contributeRate) + 100).ToString();
        SelfRewardCardLabel.text = ((int)(CommonData.Instance.GuildInstanceRewardDataTable.Data[level].ItemRewardValues * contributeRate) + 1).ToString();
        // Replaces SelfRewardCard with the spawned card button child, so from here on the field
        // points at that child.
        SelfRewardCard = NGUITools.AddChild(SelfRewardCard, (Resources.Load("UILocal/Prefabs/CardButton")) as GameObject);
        SelfRewardCard.GetComponent<CardButton>().ShowCardButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.GuildInstanceRewardDataTable.Data[level].ItemIDReward, false));
    }
     
    private void ShowReward()
    {
        GameSoundManager.Instance.StopBGM();
        // After 5 frames, schedules every reward card. LaterReward(i) adds its own delay, which
        // spaces the cards 5 frames apart.
        CDaemon.CallAfterFrames(5, () => {
            for (int i = 0; i < rewardData.Count; i++)
            {
                LaterReward(i);
            }
        });
    }

    private void LaterReward(int datanumber)
    {
        // Waits 5 * datanumber + 2 frames, so card 0 appears 2 frames after scheduling and card 3
        // after 17.
        CDaemon.CallAfterFrames(5 * datanumber + 2, () => {
            // Counts the cards shown so far. The check below compares this count with
            // rewardData.Count to mark the animation finished.
            RewardCards += 1;
            GameSoundManager.Instance.StopBGM();
            GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_getcard2", Vector3.zero);
            GameObject rewardCards = NGUITools.AddChild(GuildRewardPanel, cardButton);
            rewardCards.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(rewardCards, 0.1f, Vector3.one * 0.8f);
            rewardCards.AddComponent<UIDragScrollView>();
            CardButton cb = rewardCards.GetComponent<CardButton>();
            if(cb != null)
            {
                CardButton.Property property = new CardButton.Property();
                property.card = MainUIGeneral.GenerateDefaultCard(rewardData[datanumber].ID, false);
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = SortType.Rank;
                property.isLockShow = false;
                cb.ShowCardButton(property, false);
                cb.EnableSurpassPoint(false);
                cb.dontAddCardButtonEvent = true;

                // A long press sends the message OnCardButtonLongPress to this panel's GameObject,
                // and a press is cancelled when the user drags.
                UIButtonMessageEx buttonMessageEx = rewardCards.AddComponent<UIButtonMessageEx>();
                MainUIGeneral.AddDoubleClickPreventer(rewardCards);
                buttonMessageEx.trigger = UIButtonMessageEx.Trigger.OnRelease;
                buttonMessageEx.cancelPressWhenDragging = true;
                buttonMessageEx.target = this.gameObject;
                buttonMessageEx.longPressDuration = 0.5f;
                buttonMessageEx.functionName = "OnCardButtonLongPress";

                MainUIGeneral.AddCourseButton(rewardCards, "FightingPage", "Reward");

                MainUIGeneral.AddUIButtonSoundPlayer(rewardCards, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddDoubleClickPreventer(rewardCards);
            }
            // Re-lays out the grid after each added card, so the cards stay arranged as they
            // appear.
            GuildRewardPanel.GetComponent<UIGrid>().repositionNow = true;
            // Attaches the reward effect under the card 3 frames later.
            CDaemon.CallAfterFrames(3, () => {
                GameObject fx = NGUITools.AddChild(rewardCards, Rewardsfx);
            });
            // Five frames after the card that brings the count up to rewardData.Count,
            // isFinishReward becomes true. With no rewards it is never set here.
            CDaemon.CallAfterFrames(5, () =>
            {
                if (RewardCards >= rewardData.Count)
                {
                    isFinishReward = true;
                }
            });
        });
    }

    private IEnumerator AutoBackToMap()
    {
        // Leaves for the map on its own after 30 seconds unless a button exit stops this coroutine
        // first.
        yield return new WaitForSeconds(30f);
        BackToMap();
    }

    /// <summary>
    /// The map exit marks "BackToMap" with stage ID 1; BackToMainPage does the same with
    /// "BackToMainPage" and 0.
    /// </summary>
    private void BackToMap()
    {
        CrossSceneDataModel.Instance.stringTable["GuildBackType"] = "BackToMap";
        FightingFinish.LeaveBattleStageID = 1;
        // Stops the timer so it cannot trigger a second exit. When this runs from the timer
        // itself, it stops the coroutine that is running.
        StopCoroutine(BackToMapCor);
        if (OnLeaveBattle != null)
            OnLeaveBattle();
        // OnLeaveBattle is raised before the panel is destroyed, so its handlers still see the
        // panel alive.
        Destroy(this.gameObject);
    }

    private void BackToMainPage()
    {
        CrossSceneDataModel.Instance.stringTable["GuildBackType"] = "BackToMainPage";
        FightingFinish.LeaveBattleStageID = 0;
        StopCoroutine(BackToMapCor);
        if (OnLeaveBattle != null)
            OnLeaveBattle();
        Destroy(this.gameObject);
    }
}

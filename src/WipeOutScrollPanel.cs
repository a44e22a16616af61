/*
 * Fills a reward panel with a header label, optional coin, friend and exp values, and a horizontal
 * scroll list of reward cards. Either ShowWipeOut overload asks the ScrollPanel on this object to
 * create one item per reward. ShowReward then sets up each item a few frames later, grows it in
 * with a scale tween, and resets the scroll view when the tween ends. Rewards and DropCard are
 * shared between these calls and the delayed callbacks. A long press on a card stores it in
 * tmpCard and, for fragments, items and equipment, opens a detail box.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class WipeOutScrollPanel : MonoBehaviour
{
    public GameObject cardButton;
    public UILabel moneyvalue;
    public UILabel friendvalue;
    public UILabel expvalue;
    public UILabel timeLabel;
    public GameObject panel;
    private bool isScrolling = false;
    /// <summary>
    /// Item objects returned by ScrollPanel.init, indexed in the same order as Rewards.
    /// </summary>
    private List<GameObject> RewardDatas;
    private List<Card> Rewards;
    private Card tmpCard;
    /// <summary>
    /// Card passed to the first overload; any reward with the same InfoID gets a tinted marker.
    /// </summary>
    private Card DropCard;
    private int Number;
	// Use this for initialization
	void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ShowWipeOut(Instance instance, int levelID, Card dropCard, List<Card> rewards, int times, bool isLastReward = false, bool isDisposable=false) 
    {
        // Only Info.Name of this level is read, for the single-use header.
        var level = new Level()
        {
            Info = CommonData.Instance.LevelTable.FindLevelInfo(levelID),
            Status = LevelStatus.Enabled
        };

        DropCard = dropCard;
        Rewards = rewards;
        // Header choice: a last reward shows a fixed translated string. Otherwise a single-use run
        // shows the level name, and a repeated run shows the format string filled with times.
        if (isLastReward)
        {
            if (isDisposable)
            {
                timeLabel.text = CommonData.Instance.TranslatedString(5110013);;
            }
            else
            {
                timeLabel.text = CommonData.Instance.TranslatedString(5110013);
            }
        }
        else
        {
            if (isDisposable)
            {
                timeLabel.text = level.Info.Name;
            }
            else
            {
                timeLabel.text = string.Format(MainUIGeneral.FormatString(5000344), times);
            }
        }

        // Coin and exp come from the instance's level row scaled by its ratios and truncated by
        // the int cast, e.g. 150 money at ratio 1.5 gives 225; the friend value is fixed.
        if (!isLastReward)
        {
            moneyvalue.text = ((int)(CommonData.Instance.LevelTable.Data[instance.m_InfoID].m_Money * instance.m_coinRatio)).ToString();
            friendvalue.text = "10";
            expvalue.text = ((int)(CommonData.Instance.LevelTable.Data[instance.m_InfoID].m_Exp * instance.m_expRatio)).ToString();
        }
        // No items are created for an empty list; a null list throws on Count.
        if (rewards.Count > 0)
        {
            RewardDatas = gameObject.GetComponent<ScrollPanel>().init(rewards.Count, cardButton, UIScrollView.Movement.Horizontal,true,false);
            for (int i = 0; i < rewards.Count; i++)
            {
                ShowReward(i);
            }
        }
    }
    public void ShowWipeOut( List<Card> rewards, int times,string Content, int SilverCoin = 0 ,int FriendPoint = 0,int EXP = 0)
    {
        // Only the header group stays visible; the coin, friend and exp groups are hidden.
        SettingShowHide(true, false, false, false);

        timeLabel.text = Content;

        if (rewards.Count > 0)
        {
            Rewards = rewards;
            RewardDatas = gameObject.GetComponent<ScrollPanel>().init(Rewards.Count, cardButton, UIScrollView.Movement.Horizontal, true, false);
            for (int i = 0; i < Rewards.Count; i++)
            {
                ShowReward(i);
            }
        }
    }
    /// <summary>
    /// Shows or hides the parent object of each label, so the whole group around a value appears or
    /// vanishes with it.
    /// </summary>
    void SettingShowHide(bool Content, bool SilverCoin, bool Friend,bool EXP)
    {
        timeLabel.gameObject.transform.parent.gameObject.SetActive(Content);
        moneyvalue.gameObject.transform.parent.gameObject.SetActive(SilverCoin);
        friendvalue.gameObject.transform.parent.gameObject.SetActive(Friend);
        expvalue.gameObject.transform.parent.gameObject.SetActive(EXP);
    }

    void ShowReward(int i)
    {
        // Items start almost invisible until their delayed setup scales them up.
        RewardDatas[i].transform.localScale = Vector3.one * 0.01f;
        // Item i is set up after 2 + i frames, so item 0 appears on frame 2 and item 3 on frame 5.
        // Since i is this call's own parameter, each callback keeps its own index.
        CDaemon.CallAfterFrames(2 + i,()=>{
            Number = i;
            if (RewardDatas[i] != null)
            {
                // Lets drags that start on an item move the scroll view.
                RewardDatas[i].AddComponent<UIDragScrollView>();
            }
            var cb = RewardDatas[i].GetComponent<CardButton>();
            if (null != cb)
            {
                CardButton.Property property = new CardButton.Property();
                property.isAmountShow = true;
                property.card = Rewards[i];
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = SortType.Rank;
                property.isLockShow = false;
                cb.ShowCardButton(property, false);
                cb.EnableSurpassPoint(false);
                if (DropCard != null && DropCard.InfoID == Rewards[i].InfoID)
                {
                    cb.EnableStater(true);
                    cb.stater.GetComponent<UISprite>().color = new Color(0, 1f, 192f / 255f, 1);
                }
                // A long press of 0.5 s sends OnCardButtonLongPress to this object, unless the
                // press turned into a drag.
                UIButtonMessageEx ft = cb.gameObject.AddComponent<UIButtonMessageEx>();
                ft.trigger = UIButtonMessageEx.Trigger.OnLongPress;
                ft.cancelPressWhenDragging = true;
                ft.target = this.gameObject;
                ft.longPressDuration = 0.5f;
                ft.functionName = "OnCardButtonLongPress";
                MainUIGeneral.AddCourseButton(RewardDatas[i], "RaidsPage", "WipeOut");
                MainUIGeneral.AddUIButtonSoundPlayer(RewardDatas[i], MainUIGeneral.SoundAgree);

                TweenScale.Begin(RewardDatas[i], 0.15f, Vector3.one * 0.8f);
                TweenScale scale = RewardDatas[i].GetComponent<TweenScale>();
                // Clearing first leaves OnFinish as the tween's only finish handler.
                scale.onFinished.Clear();
                EventDelegate.Add(scale.onFinished, OnFinish);
            }
        });
    }
    private void OnFinish()
    {
        // Runs at the end of each item's tween, so the scroll view is repositioned after every
        // item finishes growing.
        gameObject.GetComponent<ScrollPanel>().ScrollView.ResetPosition();
    }
    void OnCardButtonLongPress(GameObject go)
    {
        CardButton cb = go.GetComponent<CardButton>();
        // While isScrolling is set, no info box opens; it is cleared after every long press.
        if (cb.ButtonCard != null && !isScrolling)
        {
            tmpCard = cb.ButtonCard;
            pushUICardInfoPage();
        }
        isScrolling = false;
    }

    void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }
        // Only fragments, items and equipment open a detail box. The introduction text is looked
        // up by the card's InfoID in the appearance table, and both box callbacks do nothing.
        if (tmpCard.Info.Type == Game.CardType.Fragment || tmpCard.Info.Type == Game.CardType.Item || tmpCard.Info.Type == Game.CardType.Equipment)
        {
            UIMessageBoxInfo uimb = new UIMessageBoxInfo();
            uimb.title = CommonData.Instance.TranslatedString(5110022);
            uimb.infomation = tmpCard.Info.Name;

            string str = null;

            str = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);

            UIMessageBox.ShowCardDetail(uimb, panel.GetComponent<UIPanel>(), str, tmpCard.InfoID, () =>
            {
            }, () =>
            {
            });
        }

        // Cleared on every path, so each info box needs a fresh long press.
        tmpCard = null;
    }
}

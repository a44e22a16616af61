/*
 * Lists a level's reward cards in a scroll panel and offers the buy button only once the level is
 * cleared. Show fills the labels, builds one item per card and keeps the level ID;
 * OnEnterButtonClick passes that ID to OnClickBuyButton and destroys the box.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using System;

public class LegendRewardBox : MonoBehaviour
{
    public UIButton CloseButton;
    public GameObject Button;
    public UILabel ButtonLabel;
    public UILabel TitleLabel;
    public UILabel ContentLabel;
    public ScrollPanel _Scrollpanel;
    public List<GameObject> ScrollPanelViewItem;
    private int _LevelID;
    public delegate void BuyLegendReward(int LevelID);
    public BuyLegendReward OnClickBuyButton;

    public void Show(List<Card> ShowCardList,int LevelID)
    {
        _LevelID = LevelID;
        SetUILabel();
        bool isClear = GameApp.Instance.SelfData.IsLevelClear(LevelID);
        Button.SetActive(isClear);

        // For each item index, the callback adds a CardButton under collects[0] and writes the
        // card name into collects[1].
        ScrollPanelViewItem = _Scrollpanel.backpackinit(ShowCardList.Count, Resources.Load("UILocal/Prefabs/LegendRewardBoxItem") as GameObject, UIScrollView.Movement.Vertical, UIWidget.Pivot.TopLeft, true, (index) =>
        {
            var collector = ScrollPanelViewItem[index].GetComponent<WidgetsCollector>();
            GameObject CardBtn = NGUITools.AddChild((collector.collects[0] as GameObject), Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
            CardBtn.AddComponent<UIDragScrollView>();
            CardBtn.GetComponent<CardButton>().ShowCardButton(ShowCardList[index]);
            (collector.collects[1] as GameObject).GetComponent<UILabel>().text = ShowCardList[index].Info.Name;
        });
    }

    public void ScrollPanelInputData(int index)
    {

    }


    public void OnEnterButtonClick()
    {
        // Without a subscriber, the box stays open and nothing is bought.
        if (OnClickBuyButton != null)
        {
            OnClickBuyButton(_LevelID);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Closing destroys the box without calling OnClickBuyButton.
    /// </summary>
    public void OnCloseButtonClick()
    {
        Destroy(gameObject);
    }

    private void SetUILabel()
    {
        TitleLabel.text = CommonData.Instance.TranslatedString(5066523);
        ContentLabel.text = CommonData.Instance.TranslatedString(5066536);
        ButtonLabel.text = CommonData.Instance.TranslatedString(5066537);
    }
}

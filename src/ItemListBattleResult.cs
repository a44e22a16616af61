/*
 * Builds the escort-car battle result panel from the damage dealt. Show instantiates the prefab
 * under a parent and init fills it. The base reward comes from the damage percentage and is
 * multiplied by a car-type factor, a level-difference factor and a capped buff factor. init reads
 * EscortCarMaxHp, EscortCarType, EscortPlayerLevel and EscortBuffCount from the cross-scene int
 * table, so they must be set beforehand. Each reward card is shown in the bonus grid, and the two
 * buttons run the callbacks passed in.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemListBattleResult : MonoBehaviour
{    
    public UILabel   pTitleLabel;

    public UILabel   pSubTitleLabel;
    public UILabel   []pItemNameLabel;
    public UILabel   []pItemCountLabel;
    public GameObject []pItem;

    public UILabel   pTotalItemLabel;
    public UILabel   pTotalCount;
    public GameObject pTotalItem;

    public UILabel   pSubTitle2Label;
    public UIButton  pHomeBtn;
    public UILabel   pHomeLabel;
    public UIButton  pLevelBtn;
    public UILabel   pLevelLabel;
    public UIGrid    pBonusGrid;

    public static void Show(GameObject parent, List<Game.Card> cardList, EventDelegate.Callback hBtnClick, EventDelegate.Callback mBtnClick, int damageValue)
    {
        ItemListBattleResult itemListBattleResult = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ItemListBattleResult") as GameObject).GetComponent<ItemListBattleResult>();
        itemListBattleResult.init(cardList,hBtnClick,mBtnClick,damageValue);
    }

    public void init(List<Game.Card> cardList, EventDelegate.Callback hBtnClick, EventDelegate.Callback mBtnClick, int damageValue)
    {
        pTitleLabel.text=CommonData.Instance.TranslatedString(5067108);
        EventDelegate.Add(pHomeBtn.onClick,hBtnClick);
        EventDelegate.Add(pLevelBtn.onClick,mBtnClick);
        // Format ".00" drops the leading zero, so 0.5 would read ".50". The branch below
        // re-formats with "0.00", which keeps it.
        string percent = ((float)damageValue / CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"] * 100).ToString(".00") + "%";
        if (((damageValue / CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"] * 100)) < 0.1f)
                percent = ((float)damageValue / CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"] * 100).ToString("0.00") + "%";
        pSubTitleLabel.text = CommonData.Instance.TranslatedString(5067101).Replace("<$t>", percent);
        float HP = GameSettings.Instance.CarRewardHP(0);
        float RHP = GameSettings.Instance.CarRewardHP(1);
        float DHP = GameSettings.Instance.CarRewardHP(2);
        float X = ((float)damageValue / CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"]) * 100;
        // X is clamped to at least 0.1, so zero damage still yields HP*0.01 + RHP*0.1 + DHP.
        X = X > 0.1f ? X : 0.1f;
        // Quadratic in percent damage: with HP 1, RHP 2, DHP 3 and X 10, baseReward is 100 + 20 + 3 =
        // 123.
        int baseReward = (int)(HP * X * X + RHP * X + DHP);

        pItemNameLabel[0].text = CommonData.Instance.TranslatedString(5067102);
        pItemCountLabel[0].text = baseReward.ToString();
            // 1 
        float[] CarRewardType = System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Select(GameSettings.Instance.Get("CarRewardType").list.ToArray(),
                    i => i.n
                    )
                );
        // The car type indexes both the reward-type factor and the offset of the translated car
        // name.
        float T = CarRewardType[CrossSceneDataModel.Instance.intTable["EscortCarType"]];
        pItemNameLabel[1].text =CommonData.Instance.TranslatedString(5067103).Replace("<$t>",CommonData.Instance.TranslatedString(5067022 + CrossSceneDataModel.Instance.intTable["EscortCarType"]));
        pItemCountLabel[1].text = "x" + T;
            // 2
        float[] CarRewardRK = System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Select(GameSettings.Instance.Get("CarRewardRK").list.ToArray(),
                    i => i.n
                    )
                );
        float T1 = CarRewardRK[0];
        float T2 = CarRewardRK[1];
        float T3 = CarRewardRK[2];
        float LV = CrossSceneDataModel.Instance.intTable["EscortPlayerLevel"] - Game.GameApp.Instance.SelfData.Level;
        // The label shows the raw level difference before LV is turned into a multiplier.
        pItemNameLabel[2].text = CommonData.Instance.TranslatedString(5067104).Replace("<$t>", LV.ToString());
        // Only an escort player above the own level gives a bonus: with T1 0.01, T2 0.1, T3 1 and
        // LV 5 it is 0.25 + 0.5 + 1 = 1.75. Otherwise it is 1 and the row is hidden.
        LV = LV > 0 ? T1 * LV * LV + T2 * LV + T3 : 1;
        if(LV > 1)
            pItemCountLabel[2].text = "x" + LV;
        else
        {
            pItem[2].SetActive(false);
        }
        // 3
        int BufferCount = CrossSceneDataModel.Instance.intTable["EscortBuffCount"];
        // The buff count is capped at CarGodLimit: limit 5, bonus 0.1 and 8 buffs give 1.5.
        float Buffer = 1 + ((BufferCount > GameSettings.Instance.CarGodLimit) ? GameSettings.Instance.CarGodLimit : BufferCount) * GameSettings.Instance.CarGodBonus;
        if(BufferCount > 0)
        {
            pItemNameLabel[3].text = CommonData.Instance.TranslatedString(5067105);
            pItemCountLabel[3].text = "x" + Buffer;
        }
        else
        {
            pItem[3].SetActive(false);
        }

        pTotalItemLabel.text = CommonData.Instance.TranslatedString(5067106);
        // Hidden rows still enter the product with their value, and the total is rounded to a
        // whole number.
        pTotalCount.text = (baseReward * T * LV * Buffer).ToString("0");
        for (int i = 0; i < cardList.Count; i++)
        {
            // Each card gets a drag-scroll component so dragging it scrolls the panel. The grid is
            // repositioned once, after all cards are added.
            CardButton new_item = NGUITools.AddChild(pBonusGrid.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            new_item.ShowCardButton(MainUIGeneral.GenerateDefaultCard(cardList[i].InfoID));
            new_item.gameObject.AddComponent<UIDragScrollView>();
            new_item.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        pBonusGrid.Reposition();

        pSubTitle2Label.text=CommonData.Instance.TranslatedString(5067107);
        pHomeLabel.text=CommonData.Instance.TranslatedString(5067111);
       pLevelLabel.text=CommonData.Instance.TranslatedString(5067112);
    }
}

/*
 * Fills one reward row of a ranking reward list from either arena reward data or roulette rank
 * data. Type 0 shows a rank-range win layout with two currency slots, and type 1 shows a class
 * layout with three. Both overloads read six currency amounts in one fixed order, map each
 * position to the sprite name at the same index, and lay out up to five reward items as card
 * buttons under the given panel. They differ in the sprite set used and in how the type 1 info
 * text is built.
 */
using UnityEngine;
using System;
using Debug = UnityEngine.Debug;

public class RankRewardItem : MonoBehaviour {

    public UITexture MainText;
    public GameObject WinType;
    public GameObject ThreeCoinType;
    public UILabel WinCount;//胜利范围
    public UISprite[] WinCoinSprite;//胜利勋章图片
    public UILabel[] WinCoinCountLabel;//胜利勋章数量label/
    public UISprite[] CoinSprite;//货币图
    public UILabel[] CoinLabel;//货币数量
    public GameObject[] RewrdPos;//奖励位置
    public UILabel[] RewardCountLabel;//道具数量
    public UILabel InfoLabel;//段位信息

    /// <summary>
    /// Indexed in step with the currency array built in SetItemInfo, so both lists must keep the
    /// same order for icons to match amounts.
    /// </summary>
    private string[] CoinSpriteName = new string[] { "kf_n1_p037_2", "kf_n1_p037", "kf_n1_p057", "kf_n1_p005", "kf_n1_p006","kf_n1_p095" };
    /// <summary>
    /// Same as CoinSpriteName except for the first entry; used by the roulette overload.
    /// </summary>
    private string[] CoinSpriteNameRoulette = new string[] { "kf_n1_p117", "kf_n1_p037", "kf_n1_p057", "kf_n1_p005", "kf_n1_p006","kf_n1_p095" };

    /// <summary>
    /// Any type other than 0 or 1 hides the three-coin group and fills nothing else.
    /// </summary>
    public void SetItemInfo(BigPvpRewardInfo info,GameObject panelObj,int type)//type=0胜利，type=1失败
    {
        if(type == 0)
            WinType.SetActive(true);

        // WinType is only ever turned on, while ThreeCoinType is set on or off on every call.
        ThreeCoinType.SetActive(type == 1);
        int count = 0;

        // Only positive amounts are shown, packed into consecutive slots. The win layout has 2
        // slots and the lose layout has 3; nonzero currencies beyond those slots are not shown.
        int[] tmpCoin = new int[] { info.OneByOneCoin, info.ExpeditionCoin, info.MoneyMoneyCoin, info.Coin, info.Gold, info.RealTimeCoin };
        if(type == 0)
        {
            WinCount.text = CommonData.Instance.TranslatedString(5120102).Replace("<$t>", info.RankMin.ToString());
            // Both win slots are hidden first, so any slot without a positive amount stays hidden.
            for(int j = 0; j < 2; j++)
            {
                WinCoinSprite[j].enabled = false;
                WinCoinCountLabel[j].enabled = false;
            }
            
            // Amounts {0, 50, 0, 100, 0, 0} fill slot 0 with index 1's icon and "x50", and slot 1
            // with index 3's icon and "x100".
            for(int k = 0; k < 6; k++)
            {
                if(tmpCoin[k]> 0 && count < 2)
                {
                    WinCoinSprite[count].enabled = true;
                    WinCoinCountLabel[count].enabled = true;
                    WinCoinSprite[count].spriteName = CoinSpriteName[k];
                    WinCoinCountLabel[count].text = "x" + tmpCoin[k];
                    count++;
                }
            }
            // RankMin 0 loads pvp_box06; otherwise the suffix is 7 minus RankMin, so RankMin 3
            // loads pvp_box04. A RankMin above 7 gives a negative suffix such as pvp_box0-1, and
            // the cast yields null when no texture is found.
            MainText.mainTexture = Resources.Load("Texture/UI/pvp_box0" + (info.RankMin == 0 ? "6" : (7 - info.RankMin).ToString())) as Texture2D;

            // ItemID and ItemCount must each hold at least five entries. A zero ID hides its slot
            // instead of adding a card.
            for(int j = 0; j < 5; j++) //5个排位的物品
            {
                if(info.ItemID[j] != 0)
                {
                    GameObject itemObj = NGUITools.AddChild(RewrdPos[j], Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
                    CardButton card = itemObj.GetComponent<CardButton>();
                    card.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[j], false));

                    // Cards are shrunk to 0.8 and given UIDragScrollView, so a drag that starts on
                    // a card still scrolls the surrounding NGUI scroll view.
                    card.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
                    card.parent = panelObj;
                    RewardCountLabel[j].text = "x" + info.ItemCount[j];
                    card.gameObject.AddComponent<UIDragScrollView>();
                }
                else
                    RewrdPos[j].SetActive(false);
            }
        }else if(type == 1)
        {
            // A PvpClass below 10 is zero-padded: 5 loads pvp_rank05 and 12 loads pvp_rank12.
            MainText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (info.PvpClass < 10 ? "0" : string.Empty) + info.PvpClass) as Texture2D; // 贴图
            // The text ID counts down from 8531111 as PvpClass rises, so class 1 reads ID 8531110
            // and class 2 reads 8531109.
            InfoLabel.text = CommonData.Instance.TranslatedString(8531111 - info.PvpClass);

            for(int j = 0; j < 3; j++)
            {
                CoinSprite[j].enabled = false;
                CoinLabel[j].enabled = false;
            }

            // Same packing as the win layout, but across three slots.
            for(int n = 0; n < 6; n++)
            {
                if(tmpCoin[n] > 0 && count < 3)
                {
                    CoinSprite[count].enabled = true;
                    CoinLabel[count].enabled = true;
                    CoinSprite[count].spriteName = CoinSpriteName[n];
                    CoinLabel[count].text = "x" + tmpCoin[n];
                    count++;
                }
            }

            for(int k = 0; k < 5; k++) //5个排位的物品
            {
                if(info.ItemID[k] != 0)
                {
                    GameObject itemObj = NGUITools.AddChild(RewrdPos[k], Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
                    CardButton card = itemObj.GetComponent<CardButton>();
                    card.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[k], false));
                    card.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
                    card.parent = panelObj;
                    RewardCountLabel[k].text = "x" + info.ItemCount[k];
                    card.gameObject.AddComponent<UIDragScrollView>();
                }
                else
                    RewrdPos[k].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirrors the arena overload but takes icons from CoinSpriteNameRoulette and builds the type 1
    /// text from a format string.
    /// </summary>
    public void SetItemInfo(RouletteRankInfo info, GameObject panelObj, int type)//type=0胜利，type=1失败
    {
        if (type == 0)
            WinType.SetActive(true);

        ThreeCoinType.SetActive(type == 1);
        int count = 0;

        int[] tmpCoin = new int[] { info.OneByOneCoin, info.ExpeditionCoin, info.MoneyMoneyCoin, info.Coin, info.Gold, info.RealTimeCoin };
        if (type == 0)
        {
            WinCount.text = CommonData.Instance.TranslatedString(5120102).Replace("<$t>", info.RankMin.ToString());
            for (int j = 0; j < 2; j++)
            {
                WinCoinSprite[j].enabled = false;
                WinCoinCountLabel[j].enabled = false;
            }

            for (int k = 0; k < 6; k++)
            {
                if (tmpCoin[k] > 0 && count < 2)
                {
                    WinCoinSprite[count].enabled = true;
                    WinCoinCountLabel[count].enabled = true;
                    WinCoinSprite[count].spriteName = CoinSpriteNameRoulette[k];
                    WinCoinCountLabel[count].text = "x" + tmpCoin[k];
                    count++;
                }
            }
            // Same texture rule as the arena overload: RankMin 0 maps to pvp_box06, otherwise to 7
            // minus RankMin.
            MainText.mainTexture = Resources.Load("Texture/UI/pvp_box0" + (info.RankMin == 0 ? "6" : (7 - info.RankMin).ToString())) as Texture2D;

            for (int j = 0; j < 5; j++) //5个排位的物品
            {
                if (info.ItemID[j] != 0)
                {
                    GameObject itemObj = NGUITools.AddChild(RewrdPos[j], Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
                    CardButton card = itemObj.GetComponent<CardButton>();
                    card.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[j], false));

                    card.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    card.parent = panelObj;
                    RewardCountLabel[j].text = "x" + info.ItemCount[j];
                    card.gameObject.AddComponent<UIDragScrollView>();
                }
                else
                    RewrdPos[j].SetActive(false);
            }
        }
        else if (type == 1)
        {
            MainText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (info.PvpClass < 10 ? "0" : string.Empty) + info.PvpClass) as Texture2D; // 贴图
            // With RankMax 0 the format receives only the lose score. Otherwise the score fills
            // {0} and RankMax fills {1}.
            if (info.RankMax == 0)
            {
                InfoLabel.text = string.Format(MainUIGeneral.FormatString(info.RouletteRankUID), info.LoseScore.ToString());
            }
            else
            {
                InfoLabel.text = string.Format(MainUIGeneral.FormatString(info.RouletteRankUID), info.LoseScore.ToString(), info.RankMax.ToString());
            }

            for (int j = 0; j < 3; j++)
            {
                CoinSprite[j].enabled = false;
                CoinLabel[j].enabled = false;
            }

            for (int n = 0; n < 6; n++)
            {
                if (tmpCoin[n] > 0 && count < 3)
                {
                    CoinSprite[count].enabled = true;
                    CoinLabel[count].enabled = true;
                    CoinSprite[count].spriteName = CoinSpriteNameRoulette[n];
                    CoinLabel[count].text = "x" + tmpCoin[n];
                    count++;
                }
            }

            for (int k = 0; k < 5; k++) //5个排位的物品
            {
                if (info.ItemID[k] != 0)
                {
                    GameObject itemObj = NGUITools.AddChild(RewrdPos[k], Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
                    CardButton card = itemObj.GetComponent<CardButton>();
                    card.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[k], false));
                    card.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    card.parent = panelObj;
                    RewardCountLabel[k].text = "x" + info.ItemCount[k];
                    card.gameObject.AddComponent<UIDragScrollView>();
                }
                else
                    RewrdPos[k].SetActive(false);
            }
        }
    }
}

/*
 * Fills one reward row for a cross-server PvP class: a translated class text, up to three currency
 * icons with amounts, and up to five item card buttons. Currency amounts are read in a fixed order
 * that matches CoinSpriteName. Only positive amounts are shown, packed into slots from 0 upward.
 */
using UnityEngine;

public class CrossPvpRewardItem : MonoBehaviour
{
    public UISprite[] CoinSprite;
    public UILabel[] CoinLabel;
    public GameObject[] RewrdPos;
    public UILabel[] RewardCountLabel;
    public UILabel InfoLabel;
    string[] CoinSpriteName = new string[] { "kf_n1_p037_2", "kf_n1_p037", "kf_n1_p057", "kf_n1_p005", "kf_n1_p006", "kf_n1_p095" };
    string[] CoinSpriteNameRoulette = new string[] { "kf_n1_p117", "kf_n1_p037", "kf_n1_p057", "kf_n1_p005", "kf_n1_p006", "kf_n1_p095" };

    public void SetItemInfo(BigPvpRewardInfo info, GameObject panelObj)
    {
        int coinValue = 0;
        // The order here must match CoinSpriteName index by index.
        int[] coinReward = new int[] { info.OneByOneCoin, info.ExpeditionCoin, info.MoneyMoneyCoin, info.Coin, info.Gold, info.RealTimeCoin };

        // The text id counts down from a fixed base by PvpClass, so class 2 reads the id two below
        // the one for class 0.
        InfoLabel.text = CommonData.Instance.TranslatedString(8531111 - info.PvpClass);
        for (int j = 0; j < 3; ++j)
        {
            CoinSprite[j].enabled = false;
            CoinLabel[j].enabled = false;
        }

        // Example: amounts {0,5,0,20,0,0} fill slot 0 with the second sprite and X5, fill slot 1
        // with the fourth sprite and X20, and leave slot 2 hidden.
        for (int i = 0; i < 6; ++i) 
        {
            if (coinReward[i] > 0)
            {
                CoinSprite[coinValue].enabled = true;
                CoinLabel[coinValue].enabled = true;
                CoinSprite[coinValue].spriteName = CoinSpriteName[i];
                CoinLabel[coinValue].text = "X" + coinReward[i].ToString();
                ++coinValue;
            }
        }

        for (int i = 0; i < 5; ++i)
        {
            // An item id of 0 marks an empty reward, and its position object is hidden.
            if (info.ItemID[i] != 0)
            {
                CardButton c = NGUITools.AddChild(RewrdPos[i], Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
                c.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[i], false));
                c.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                c.parent = panelObj;
                RewardCountLabel[i].text = "X" + info.ItemCount[i].ToString();
                // UIDragScrollView lets drags that start on the card scroll the surrounding NGUI
                // scroll view.
                c.gameObject.AddComponent<UIDragScrollView>();
            }
            else 
            {
                RewrdPos[i].SetActive(false);
            }
        }
    }
}

/*
 * Fills a reward popup from a BigPvpRewardInfo. It sets three translated texts, and for type 0 it
 * also shows the coin amount and up to five item cards. It also wires the button to run the
 * caller's callback and then destroy the popup.
 */
using UnityEngine;

public class RealTimeRewardBox : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UISprite[] CoinSprite;
    public UILabel[] CoinLabel;
    public GameObject[] Pos;
    public UILabel[] ItemCount;
    public UIButton btn;
    public UILabel BtnLabel;
    public GameObject[] ItmeBg;
    public void SetRewardInfo(BigPvpRewardInfo info, GameObject panel, int type, EventDelegate.Callback cb)
    {
        TitleLabel.text = CommonData.Instance.TranslatedString(5120105);
        InfoLabel.text = CommonData.Instance.TranslatedString(5120104);
        BtnLabel.text = CommonData.Instance.TranslatedString(5120105);
        // Any other type only gets the three texts above, so the slots and the button are left
        // untouched.
        if (type == 0)
        {
            CoinSprite[0].spriteName = "kf_n1_p005";
            CoinLabel[0].text = "X" + info.Coin;
            CoinSprite[1].gameObject.SetActive(false);
            CoinLabel[1].text = string.Empty;
            CoinSprite[2].gameObject.SetActive(false);
            CoinLabel[2].text = string.Empty;
            int itemTemp = 0;
            // Expects info.ItemID, info.ItemCount, Pos and the ItemCount labels to have at least
            // five entries, and an ID of 0 marks an empty slot. Example: IDs 7,0,0,0,0 give one
            // card at Pos[0], itemTemp ends at 1, and Pos[1] to Pos[4] are hidden.
            for (int i = 0; i < 5; i++)
            {
                if (info.ItemID[i] != 0)
                {
                    CardButton card = NGUITools.AddChild(Pos[i], Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
                    card.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[i], false));
                    card.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    card.parent = panel;
                    ItemCount[i].text = "X" + info.ItemCount[i];
                    itemTemp++;
                }
                else
                {
                    Pos[i].SetActive(false);
                }
            }
            // When every ID is 0, ItmeBg[1] is hidden as well.
            if (itemTemp == 0)
            {
                ItmeBg[1].SetActive(false);
            }
            EventDelegate.Add(btn.onClick, cb);
            // It is added after cb, so the caller's callback runs before the popup removes itself.
            EventDelegate.Add(btn.onClick, selfDestroy);

        }

    }
    public void selfDestroy()
    {
        Destroy(this.gameObject);
    }
}

/*
 * Fills one escort car entry from a row of a JsonTable and turns its clicks into callbacks for the
 * page that owns it. Init or InitSelfCar must run first, since they store the parent box, the row
 * and the car values that the click handlers read later. An enemy entry shows name, guild, power,
 * a coin reward, an HP bar and a card button; that button opens a card info page and hides the
 * parent box until the page is left. A self entry shows only the car icon and the player's name.
 */
using UnityEngine;
using System;
using System.Linq;

public class EscortItem : MonoBehaviour
{
    public GameObject HeadIconPos;
    public UITexture Icon;
    public GameObject InfoObj;
    public UILabel NameLabel;
    public UILabel GuildNameLabel;
    public UILabel PowerLabel;
    public UILabel CoinLabel;
    public UILabel PowerValueLabel;
    public UILabel CoinValueLabel;
    public UILabel HpLabel;
    public UILabel HPBarLabel;
    public UIPanel HpBarPanel;
    public GameObject TipObj;
    public UIButton Btn;
    public UIButton InfoBtn;

    private GameObject parent;
    public delegate void BtnClickDel();
    public BtnClickDel OnShowRecord;
    /// <summary>
    /// Gets the values stored by Init; for a self entry all of them except carLevel keep their
    /// default of 0.
    /// </summary>
    public delegate void ChallengeBtnClick(int id, int maxHp, int hp, int playerLevel, int carLevel);
    public ChallengeBtnClick OnChallengeBtnClick;

    public enum Type
    {
        None,
        Self,
        Enemy,
    }

    private Type CarType = Type.None;
    private JsonTable jTable;

    private int Idx;

    private int itemID;
    private int playerLevel;
    private int carMaxHp;
    private int carHp;
    private int carLevel;
    private Game.Card card;

    /// <summary>
    /// Enemy entries read row idx, while a self entry always reads row 0 whatever idx is. Listeners
    /// are added, not replaced, so each call on the same item adds one more to each button.
    /// </summary>
    public void Init(GameObject boxParent, Type type, JsonTable infoJTable, int idx = 0)
    {
        parent = boxParent;
        CarType = type;
        jTable = infoJTable;
        Idx = idx;

        if (CarType == Type.Enemy)
        {
            NameLabel.text = infoJTable.Get<string>(idx, "Name");
            GuildNameLabel.text = infoJTable.Get<string>(idx, "GuildName");
            TipObj.SetActive(false);

            itemID = infoJTable.Get<int>(idx, "AccountID");
            playerLevel = infoJTable.Get<int>(idx, "Plyerlevel");
            carLevel = infoJTable.Get<int>(idx, "CarType");
            carMaxHp = infoJTable.Get<int>(idx, "MaxHP");
            carHp = infoJTable.Get<int>(idx, "CarHP");
            // An HP of 300 out of 400 gives 0.75; a max of 0 counts as full HP instead of dividing
            // by zero.
            float carHPRate = carMaxHp != 0 ? carHp / (float)carMaxHp : 1;
            int carType = infoJTable.Get<int>(idx, "CarType");
            // The coin formula below reads entries 0 and 1, so this setting needs at least two
            // numbers.
            float[] carMoneyPara = GameSettings.Instance.Get("CarHPMoneyReward").list.Select(i => i.n).ToArray();

            CardButton cardBtn = NGUITools.AddChild(HeadIconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();

            card = MainUIGeneral.GenerateDefaultCard(infoJTable.Get<int>(idx, "InfoID"), false);
            card.Level = infoJTable.Get<int>(idx, "CardLevel");
            card.ID = infoJTable.Get<string>(idx, "CardID");
            card.SurpassTimes = infoJTable.Get<int>(idx, "SurpassTimes");
            SetCard(cardBtn, card);

            PowerLabel.text = CommonData.Instance.TranslatedString(5067052);
            PowerValueLabel.text = infoJTable.Get<int>(idx, "power").ToString();
            CoinLabel.text = CommonData.Instance.TranslatedString(5067055);
            // The reward is a part scaled by remaining HP plus a fixed part, truncated to int:
            // CarMoney 1000, parameters 0.5 and 0.2 and rate 0.75 give 375 + 200 = 575.
            CoinValueLabel.text = ((int)(GameSettings.Instance.CarMoney(carType) * carMoneyPara[0] * carHPRate + GameSettings.Instance.CarMoney(carType) * carMoneyPara[1])).ToString();

            HpLabel.text = CommonData.Instance.TranslatedString(5067053);
            HPBarLabel.text = (carHPRate * 100).ToString("0.00") + "%";
            // The offset slides the bar left by the missing share of 163 units: rate 1 gives 0,
            // 0.75 gives -40.75 and 0 gives -163, matching the 75.00% text above.
            HpBarPanel.clipOffset = new Vector2(-163 + carHPRate * 163, 0);

            // carLevel + 1 is appended to the name, so carLevel 0 loads icon_car_01.
            Icon.mainTexture = Resources.Load("Texture/UI/icon_car_0" + (carLevel + 1).ToString()) as Texture2D;
        }
        else if (CarType == Type.Self)
        {
            InfoObj.SetActive(false);
            carLevel = infoJTable.Get<int>(0, "CarType");
            Icon.mainTexture = Resources.Load("Texture/UI/icon_car_0" + (carLevel + 1).ToString()) as Texture2D;
            NameLabel.text = Game.GameApp.Instance.SelfData.Name;
        }

        EventDelegate.Add(Btn.onClick, () =>
        {
            OnBtnClick();
        });

        EventDelegate.Add(InfoBtn.onClick, () =>
        {
            OnBtnClick();
        });
    }

    /// <summary>
    /// Sets up a self entry from a car level passed in rather than read from the table; unlike
    /// Init, only Btn gets a listener.
    /// </summary>
    public void InitSelfCar(GameObject boxParent, JsonTable infoJTable, int selfCarTypeIdx)
    {
        parent = boxParent;
        CarType = Type.Self;
        jTable = infoJTable;
        Idx = 0;

        InfoObj.SetActive(false);
        carLevel = selfCarTypeIdx;
        Icon.mainTexture = Resources.Load("Texture/UI/icon_car_0" + (carLevel + 1).ToString()) as Texture2D;
        NameLabel.text = Game.GameApp.Instance.SelfData.Name;

        EventDelegate.Add(Btn.onClick, () =>
        {
            OnBtnClick();
        });
    }

    /// <summary>
    /// Shows the card with no lock or surpass markers and clears the button's own click listeners,
    /// so OnInfoCardClick is the only handler left.
    /// </summary>
    private void SetCard(CardButton cardBtn, Game.Card card)
    {
        if (cardBtn != null)
        {
            CardButton.Property property = new CardButton.Property();
            property.card = card;
            property.enableState = CardEnable.Normal;
            property.isUsing = false;
            property.sortType = SortType.Rank;
            property.isLockShow = false;
            cardBtn.ShowCardButton(property, false);
            cardBtn.EnableSurpassPoint(false);
            cardBtn.dontAddCardButtonEvent = true;

            UIButton btn = cardBtn.GetComponent<UIButton>();
            btn.onClick.Clear();
            EventDelegate.Add(btn.onClick, OnInfoCardClick);
        }
    }

    private void OnBtnClick()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);

        if (OnChallengeBtnClick != null)
        {
            OnChallengeBtnClick(itemID, carMaxHp, carHp, playerLevel, carLevel);
        }
    }

    /// <summary>
    /// Opens the stored card with itemID as the owner's id and hides the parent box;
    /// OnCardInfoLeave shows the box again when that page is left.
    /// </summary>
    private void OnInfoCardClick()
    {
        var cardInfopage = Main.Instance.PageManager.PushPage("UICardInfoPage");
        cardInfopage.GetComponent<UICardInfoPage>().FriendCardInfo(itemID.ToString(), card);
        cardInfopage.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
        parent.SetActive(false);
    }

    void OnCardInfoLeave()
    {
        parent.SetActive(true);
    }

    private void BtnEventCB()
    {
        if (OnShowRecord != null)
        {
            OnShowRecord();
        }

        if (OnChallengeBtnClick != null)
        {
            OnChallengeBtnClick(itemID, carMaxHp, carHp, playerLevel, carLevel);
        }
    }
}

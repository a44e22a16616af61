/*
 * Fills a confirmation dialog that compares a new card with an old one. Awake resolves labels,
 * buttons and two card anchors from fixed positions in GameObj and instantiates a CardButton
 * prefab under each anchor. Init then writes the translated texts, fills both card buttons, writes
 * four stats per card and attaches the caller's Enter and Cancel callbacks, so it only works after
 * Awake has run. Stat values use NGUI color markup and are green with a plus sign when positive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeWeaponEnterPage : MonoBehaviour
{
    /// <summary>
    /// Must hold at least 16 entries in this order: 0 title, 1 warning, 2 old card anchor, 3–6 old
    /// HP, SP, ATK and skill labels, 7 new card anchor, 8–11 new stat labels, 12 cancel button, 13
    /// its label, 14 enter button, 15 its label.
    /// </summary>
    public List<GameObject> GameObj = new List<GameObject>();

    private UILabel Title;
    private UILabel Worring;

    private UILabel OldHPLabel;
    private UILabel OldSPLabel;
    private UILabel OldATKLabel;
    private UILabel OldSKILLLabel;
    private UILabel NewHPLabel;
    private UILabel NewSPLabel;
    private UILabel NewATKLabel;
    private UILabel NewSKILLLabel;

    private UILabel EnterButtonLabel;
    private UILabel CancelButtonLabel;

    private UIButton EnterButton;
    private UIButton CancelButton;

    private GameObject OldCardButtonPoint;
    private GameObject NewCardButtonPoint;

    private CardButton OldCardButton;
    private CardButton NewCardButton;

    void Awake()
    {
        //Title
        Title = GameObj[0].GetComponent<UILabel>();
        Worring = GameObj[1].GetComponent<UILabel>();

        OldHPLabel = GameObj[3].GetComponent<UILabel>();
        OldSPLabel = GameObj[4].GetComponent<UILabel>();
        OldATKLabel = GameObj[5].GetComponent<UILabel>();
        OldSKILLLabel = GameObj[6].GetComponent<UILabel>();
        
        NewHPLabel = GameObj[8].GetComponent<UILabel>();
        NewSPLabel = GameObj[9].GetComponent<UILabel>();
        NewATKLabel = GameObj[10].GetComponent<UILabel>();
        NewSKILLLabel = GameObj[11].GetComponent<UILabel>();

        EnterButtonLabel = GameObj[15].GetComponent<UILabel>();
        CancelButtonLabel = GameObj[13].GetComponent<UILabel>();

        EnterButton = GameObj[14].GetComponent<UIButton>();
        CancelButton = GameObj[12].GetComponent<UIButton>();

        OldCardButtonPoint = GameObj[2];
        NewCardButtonPoint = GameObj[7];

        // Each anchor gets its own CardButton instance, which InputData fills later.
        OldCardButton = NGUITools.AddChild(OldCardButtonPoint, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        NewCardButton = NGUITools.AddChild(NewCardButtonPoint, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
    }
    
    // Use this for initialization
    void Start() 
    {
    }

    /// <summary>
    /// Init
    /// </summary>
    public void Init(Game.Card NewCard , Game.Card OldCard  ,EventDelegate.Callback Enter, EventDelegate.Callback Cancel)
    {
        Title.text = CommonData.Instance.TranslatedString(5130005);
        Worring.text = CommonData.Instance.TranslatedString(5130006);

        EnterButtonLabel.text = CommonData.Instance.TranslatedString(5040219);
        CancelButtonLabel.text = CommonData.Instance.TranslatedString(5040277);

        //兩邊都不要有詳細訊息
        InputData(OldCardButton, OldCard);
        InputData(NewCardButton,NewCard);
        // The new card's stats go to the New labels and the old card's stats to the Old labels,
        // chosen by the isNew flag.
        SetCardValue(NewCard, true);
        SetCardValue(OldCard, false);

        // Existing onClick handlers are not cleared before the caller's callbacks are added.
        EventDelegate.Add(EnterButton.onClick, Enter);
        EventDelegate.Add(CancelButton.onClick, Cancel);
    }

    private void SetCardValue(Game.Card Card, bool isNew)
    {
        if (isNew)
        {
            NewHPLabel.text = SetColorOnValue( Card.HealthPoint);
            NewSPLabel.text = SetColorOnValue( Card.SKillPoint);
            NewATKLabel.text = SetColorOnValue( Card.AttackValue);
            NewSKILLLabel.text = SetColorOnValue( Card.IntPoint);
        }
        else
        {
            OldHPLabel.text = SetColorOnValue(Card.HealthPoint);
            OldSPLabel.text = SetColorOnValue(Card.SKillPoint);
            OldATKLabel.text = SetColorOnValue(Card.AttackValue);
            OldSKILLLabel.text = SetColorOnValue(Card.IntPoint);
        }
    }

    /// <summary>
    /// Does the same setup as the CardButton overload, but first activates the object and takes its
    /// CardButton component.
    /// </summary>
    private void InputData(GameObject item, Game.Card Data, bool isbtn = false)
    {
        if (item.activeSelf == false)
        {
            item.SetActive(true);
        }

        CardButton cardButton = item.GetComponent<CardButton>();
        CardButton.Property cardProperty = new CardButton.Property();
        cardProperty.card = Data;

        // isUsing is true only when the card has an owner (OwnerID neither empty nor "0") and
        // isbtn is true; Init omits isbtn, so both buttons show as not in use.
        if (Data.OwnerID == string.Empty || Data.OwnerID == "0")
        {
            cardProperty.isUsing = false;
        }
        else if (!isbtn)
        {
            cardProperty.isUsing = false;
        }
        else
        {
            cardProperty.isUsing = true;
        }

        // Lock, amount, surpass points and the star icon are hidden, so only the card itself is
        // drawn.
        cardProperty.isLockShow = false;
        cardProperty.isAmountShow = false;
        cardProperty.enableState = CardEnable.Normal;
        cardProperty.sortType = SortType.Camp;
        cardButton.ShowCardButton(cardProperty, false);
        cardButton.EnableSurpassPoint(false);
        cardButton.starIcon.SetActive(false);
    }

    private void InputData(CardButton cmpCardButton, Game.Card Data, bool isbtn = false)
    {
        CardButton.Property cardProperty = new CardButton.Property();
        cardProperty.card = Data;

        // Same owner rule as the other overload: with isbtn left false, isUsing always ends false.
        if (Data.OwnerID == string.Empty || Data.OwnerID == "0")
        {
            cardProperty.isUsing = false;
        }
        else if (!isbtn)
        {
            cardProperty.isUsing = false;
        }
        else
        {
            cardProperty.isUsing = true;
        }

        cardProperty.isLockShow = false;
        cardProperty.isAmountShow = false;
        cardProperty.enableState = CardEnable.Normal;
        cardProperty.sortType = SortType.Camp;
        cmpCardButton.ShowCardButton(cardProperty, false);
        cmpCardButton.EnableSurpassPoint(false);
        cmpCardButton.starIcon.SetActive(false);
    }

    /// <summary>
    /// Positive values get a green prefix and a plus sign; zero and negative values get a black
    /// prefix. For example, 25 gives "[00ff00] +25[-]", 0 gives "[000000] [-]" with no digits, and
    /// -5 gives "[000000] -5[-]".
    /// </summary>
    private string SetColorOnValue(int value)
    {
        string strplus = (value > 0) ? "[00ff00] +" : "[000000] ";
        return string.Format("{0}{1}{2}", strplus, (value != 0) ? value.ToString() : string.Empty, "[-]");
    }
}

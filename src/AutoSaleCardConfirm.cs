/*
 * Shows a confirmation page for selling a chosen set of cards: a grid of card buttons, an amount
 * label per card, the total sale price, and back, confirm and cancel buttons. Clicks on those
 * buttons are forwarded to the caller's OnBackFunction, OnConfirmFunction and OnCancelFunction.
 * The caller fills the page through ShowSaleCardConfirm, which builds the buttons, queues the
 * amount labels for the next frame and stores the price in salePrice. Start then sets the texts,
 * button hooks, sounds and page animation, writes salePrice into the info label and plays the
 * page-in clip. The price text is written only in Start, so ShowSaleCardConfirm has to run before
 * Start for the total to show instead of 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game;

public class AutoSaleCardConfirm : UIPageControl
{
    private UIGridEx _uiGridEx;
    private List<Game.Card> _cardsOnSelect;
    /// <summary>
    /// Amount for each shown card; entry i labels the i-th button added to the grid.
    /// </summary>
    private List<int> _totle;

    public GameObject cardButtonPref;
    public GameObject saleLabel;
    public GameObject uiGridObj;
    public GameObject cardAmound;
    public GameObject titleLabel;
    public GameObject infoLabel;
    public GameObject backbtn;
    public GameObject okBtn;
    public GameObject cancelBtn;

    /// <summary>
    /// Click handlers supplied by the caller; each one is called only if it is set, so a null
    /// handler makes its button do nothing.
    /// </summary>
    public Action OnConfirmFunction;
    public Action OnCancelFunction;
    public Action OnBackFunction;

    public AnimationClip pageIn;
    public AnimationClip pageOut;

    /// <summary>
    /// Translated text template, read when the component is created; UpdateSalePriceInfo turns each
    /// &lt;br&gt; into a newline and each &lt;$t&gt; into the price.
    /// </summary>
    string infoStr = CommonData.Instance.TranslatedString(5000287);

    string catagory = "CardSaleConfirm";
    /// <summary>
    /// Course-button names for back, confirm and cancel, in that order; AddButtonMessage reads them
    /// by index 0, 1 and 2.
    /// </summary>
    string[] names = new string[] { "Back", "Confirm", "Camcel" };

    /// <summary>
    /// Looks up the UIGridEx on uiGridObj on first read and caches it; while uiGridObj is null or
    /// has no such component the result is null and the lookup is retried on the next read.
    /// </summary>
    private UIGridEx UiGridEx
    {
        get
        {
            if (_uiGridEx == null && uiGridObj != null)
            {
                _uiGridEx = uiGridObj.GetComponent<UIGridEx>();
            }
            return _uiGridEx;
        }
        set
        {
            _uiGridEx = value;
        }
    }
    private List<Game.Card> CardsOnSelect
    {
        get
        {
            return _cardsOnSelect;
        }
        set
        {
            _cardsOnSelect = value;
        }
    }

    private List<int> CardTotle
    {
        get
        {
            return _totle;
        }
        set
        {
            _totle = value;
        }
    }

    /// <summary>
    /// Clip names used both when AddPageAnimation registers the clips and when StartFunction and
    /// LeaveFunction play them, so the strings must match in all three places.
    /// </summary>
    string pageInName = "PageIn";
    string pageOutName = "PageOut";
    /// <summary>
    /// Seconds passed to the base page transitions by Start and by the one-argument LeaveFunction.
    /// </summary>
    float animationDuration = 0.25f;
    /// <summary>
    /// Card buttons in the order they were added; AddLabelAmount reads their positions by the same
    /// index as the amounts.
    /// </summary>
    List<GameObject> CardPos = new List<GameObject>();

    /// <summary>
    /// The Animation component is added before StartFunction runs at the end, so the PageIn clip
    /// exists when it is played.
    /// </summary>
    private void Start()
    {
        ShowStringContent();
        AddButtonMessage();
        AddButtonSoundPlayer();
        AddPageAnimation();
        UpdateSalePriceInfo(salePrice);
        StartFunction(null, animationDuration);
    }

    /// <summary>
    /// Sets the translated title and button texts and empties the info label; UpdateSalePriceInfo
    /// fills the info label right after, in Start.
    /// </summary>
    private void ShowStringContent()
    {
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
        {
            titleLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000286);
        }

        if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null)
        {
            infoLabel.GetComponent<UILabel>().text = string.Empty;
        }

        if (backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null)
        {
            backbtn.GetComponentInChildren<UILabel>().text = 	CommonData.Instance.TranslatedString(5000011);
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000014);
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            cancelBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
        }
    }

    private void AddButtonMessage()
    {
        if (backbtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(backbtn, gameObject, "OnBackClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(backbtn, catagory, names[0]);
            MainUIGeneral.AddDoubleClickPreventer(backbtn);
            // Back and cancel both get an Escape key binding that targets this page.
            KeyBindButton bindButton = backbtn.AddComponent<KeyBindButton>();
            bindButton.Initialize(gameObject, KeyCode.Escape);
        }
        if (okBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(okBtn, gameObject, "OnConfirmClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(okBtn, catagory, names[1]);
            MainUIGeneral.AddDoubleClickPreventer(okBtn);
        }
        if (cancelBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(cancelBtn, gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[2]);
            MainUIGeneral.AddDoubleClickPreventer(cancelBtn);
            KeyBindButton bindButton = cancelBtn.AddComponent<KeyBindButton>();
            bindButton.Initialize(gameObject, KeyCode.Escape);
        }
    }

    /// <summary>
    /// Back and cancel play the cancel sound; confirm plays the agree sound.
    /// </summary>
    private void AddButtonSoundPlayer()
    {
        if (backbtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(backbtn, MainUIGeneral.SoundCancel);
        }
        if (okBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
        }
        if (cancelBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn, MainUIGeneral.SoundCancel);
        }
    }

    /// <summary>
    /// Applies the shared title and content colors to the labels that exist; the back label gets
    /// ButtonColor, while the confirm and cancel labels get NormalBtnColor.
    /// </summary>
    private void InitializeLabelColor()
    {
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
        {
            titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null)
        {
            infoLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        if (backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null)
        {
            backbtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.ButtonColor;
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
    }

    /// <summary>
    /// Adds the common outline effect to the title, the info label and each button's child label,
    /// where present.
    /// </summary>
    private void AddLabelEffect()
    {
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(titleLabel);
        }

        if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(infoLabel);
        }

        if (backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(backbtn.GetComponentInChildren<UILabel>().gameObject);
        }
        if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
        }
        if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
        }
    }

    private void AddPageAnimation()
    {
        // Clips are added only when the object has no Animation yet and both clips are assigned;
        // an existing Animation is used as it is, so it must already hold clips named PageIn and
        // PageOut for the later Play calls.
        if (gameObject.animation == null && pageIn != null && pageOut != null)
        {
            Animation anim = gameObject.AddComponent<Animation>();
            anim.AddClip(pageIn, pageInName);
            anim.AddClip(pageOut, pageOutName);
        }
    }


    public void ShowSaleCardConfirm(List<Game.Card> titleCard, List<Game.Card> cardOnSelect, List<int> totle)
    {
        CardsOnSelect = cardOnSelect;
        CardTotle = totle;
        // Buttons come from titleCard and the amounts from totle, while the price below is summed
        // over cardOnSelect; the lists are used independently.
        AddCardButtonIntoGrid(titleCard);
        // Asks the grid to lay out the new card buttons. The amount labels are placed a frame later,
        // at each button's position after the grid has moved the buttons.
        UiGridEx.repositionNow = true;
        StartCoroutine(AddLabelAmountAfterLayout(totle));

        // Example: selected cards priced 100 and 50 with a CardPriceBonus of 1.25 give 150 * 1.25
        // = 187.5, which the int cast truncates to 187.
        int perSalePrice = 0;
        foreach (var card in CardsOnSelect)
        {
            perSalePrice += card.SalePrice;
        }
        salePrice = (int)(perSalePrice * GameApp.Instance.ActivityData.CardPriceBonus);
    }

    /// <summary>
    /// Each button is parented under the grid at z -0.01 and shows its card with no label text; the
    /// grid moves it into place when it is repositioned.
    /// </summary>
    void AddCardButtonIntoGrid(List<Game.Card> cards)
    {
        foreach (var card in cards)
        {
            GameObject chd = NGUITools.AddChild(uiGridObj, cardButtonPref);
            chd.transform.localPosition = new Vector3(0, 0, -0.01f);
            chd.GetComponent<CardButton>().ShowNonLabelButton(card, string.Empty, false, 0);

            CardPos.Add(chd);

        }
    }

    /// <summary>
    /// Waits one frame so the grid has repositioned the buttons before their positions are copied.
    /// </summary>
    private IEnumerator AddLabelAmountAfterLayout(List<int> totle)
    {
        yield return null;
        AddLabelAmount(totle);
    }

    void AddLabelAmount(List<int> totle)
    {
        // totle.Count must not exceed the number of buttons in CardPos. Example: an amount of 3
        // produces the text " X 3" at the matching button's position.
        for (int i = 0; i < totle.Count; i++)
        {

            GameObject label = NGUITools.AddChild(cardAmound, saleLabel);
            label.transform.localScale = Vector3.one * 24;
            label.GetComponent<UILabel>().text = " X " + totle[i];
            // The button's local position is copied as the label's local position, so the label
            // sits on the button only while cardAmound and uiGridObj share the same local frame.
            label.transform.localPosition = CardPos[i].transform.localPosition;
        }
    }

    /// <summary>
    /// Sets isEnabled on the UIImageButton of each of the three buttons that exists; buttons or
    /// components that are missing are skipped.
    /// </summary>
    public void EnableAllBtnState(bool enable)
    {
        if (backbtn != null && backbtn.GetComponent<UIImageButton>() != null)
        {
            backbtn.GetComponent<UIImageButton>().isEnabled = enable;
        }
        if (okBtn != null && okBtn.GetComponent<UIImageButton>() != null)
        {
            okBtn.GetComponent<UIImageButton>().isEnabled = enable;
        }
        if (cancelBtn != null && cancelBtn.GetComponent<UIImageButton>() != null)
        {
            cancelBtn.GetComponent<UIImageButton>().isEnabled = enable;
        }
    }

    /// <summary>
    /// Total price computed by ShowSaleCardConfirm; it stays 0 until that method runs.
    /// </summary>
    int salePrice = 0;
    void UpdateSalePriceInfo(int price)
    {
        // Example: a template "Total <$t><br>" with a price of 187 becomes "Total 187" followed by
        // a newline.
        string str = infoStr;

        str = str.Replace("<br>", "\n");
        str = str.Replace("<$t>", price.ToString()); ;

        if (infoLabel != null && infoLabel.GetComponent<UILabel>() != null)
        {
            infoLabel.GetComponent<UILabel>().text = str;
        }
    }

    /// <summary>
    /// Plays the PageIn clip when an Animation exists, then leaves the timing and the callback to
    /// the base page class.
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (gameObject.animation != null)
        {
            gameObject.animation.Play(pageInName);
        }
        base.StartFunction(fn, durationTime);
       
    }

    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (gameObject.animation != null)
        {
            gameObject.animation.Play(pageOutName);
        }
        base.LeaveFunction(fn, durationTime);
    }

    /// <summary>
    /// The one-argument form uses this page's own 0.25 second duration.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn)
    {
        LeaveFunction(fn, animationDuration);
    }

    /// <summary>
    /// These three handlers are reached by name through the UIButtonMessage components added in
    /// AddButtonMessage, so their names must match those strings.
    /// </summary>
    void OnConfirmClick()
    {
        if (OnConfirmFunction != null)
        {
            OnConfirmFunction();
        }
    }

    void OnCancelClick()
    {
        if (OnCancelFunction != null)
        {
            OnCancelFunction();
        }
    }

    void OnBackClick()
    {
        if (OnBackFunction != null)
        {
            OnBackFunction();
        }
    }

    /// <summary>
    /// Passes this component to MRelease.ClearAllObjectPoint when the page is destroyed.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

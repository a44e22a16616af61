/*
 * Shows a popup for buying the VIP gift pack of a given level. bagList loads the prefab from
 * Resources under a parent, adds the page animation and calls Initialize. Initialize lists the
 * pack's items, wires the OK and back buttons to OnBtnClicked, plays the page-in clip and stores
 * the two callbacks. OK runs BuyGift after the animation delay; BuyGift checks VIP level, gold and
 * card capacity, then shows a message box. Back, or a successful purchase, plays the page-out clip
 * and destroys the popup 0.3 seconds later.
 */
using Game;
using UnityEngine;
using System;
using System.Collections.Generic;

public class BagList : MonoBehaviour
{

    public UILabel titleName;
    public UILabel infoTitle;
    public UILabel infoLable;

    public GameObject okBtn;
    public GameObject backBtn;
    public GameObject Bag;
    public AnimationClip pageIn;
    public AnimationClip pageOut;

    /// <summary>
    /// VIP level whose gift pack and price this popup uses; set by Initialize.
    /// </summary>
    int vipLv = 0;

    /// <summary>
    /// Callbacks handed to the message boxes: GiftBagBuy to the box shown when gold is short, and
    /// FullBag to the box shown when the album is full.
    /// </summary>
    public Action GiftBagBuy = null;
    public Action FullBag = null;

    string pageInName = "PageIn";
    string pageOutName = "PageOut";
    float animationDuration = 0.3f;

    /// <summary>
    /// Creates the popup under parent at local (0, -30, -70). AddPageAnimation runs before
    /// Initialize so that the PageIn clip exists when Initialize plays it.
    /// </summary>
    public static BagList bagList(GameObject parent, int lv, Action giftbuy, Action fullbag)
    {
        GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/BagList") as GameObject);

        BagList bl = go.GetComponent<BagList>();

        bl.transform.localPosition = new Vector3(0, -30, -70);

        bl.AddPageAnimation();
        bl.Initialize(lv, giftbuy, fullbag);

        return bl;
    }

    public void Initialize(int lv, Action giftbuy, Action fullbag)
    {
        vipLv = lv;
        titleName.text = CommonData.Instance.TranslatedString(8000022);

        // Requires that the level exists in VipTable and that its gift pack exists in
        // GiftPackTable.
        GiftPack gift = CommonData.Instance.GiftPackTable[CommonData.Instance.VipTable[lv].giftPack];


        int i = 0;
        i = CommonData.Instance.GiftPackTable[CommonData.Instance.VipTable[lv].giftPack].items.Count;
        infoLable.text = string.Empty;
        // Each item becomes one line: types 1, 2 and 3 use fixed translated names, and any other
        // type is itself used as the translation ID. Example: a type 2 item with amount 500 adds
        // that name, "x500" and a newline.
        for (int j = 0; j < i; j++)
        {
            if (gift.items[j].type == 1)
            {
                infoLable.text += CommonData.Instance.TranslatedString(8000018) + "x" + gift.items[j].amount;
            }
            else if (gift.items[j].type == 2)
            {
                infoLable.text += CommonData.Instance.TranslatedString(8000017) + "x" + gift.items[j].amount;
            }
            else if (gift.items[j].type == 3)
            {
                infoLable.text += CommonData.Instance.TranslatedString(8000019) + "x" + gift.items[j].amount;
            }
            else
            {
                infoLable.text += CommonData.Instance.TranslatedString(gift.items[j].type) + "x" + gift.items[j].amount;
            }
            infoLable.text += "\n";

        }

        SetupBtn(okBtn, 5040288, "ok");
        SetupBtn(backBtn, 5000023, "back");
        
        if (Bag.animation != null)
        {
            Bag.animation.Play(pageInName);
        }
        GiftBagBuy = giftbuy;
        FullBag = fullbag;
        
    }


    /// <summary>
    /// Shared setup for both buttons: translated text on the child label, a course entry under
    /// VIPGiftLable, a click routed to OnBtnClicked, the agree sound and a double-click guard.
    /// </summary>
    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddCourseButton(button, "VIPGiftLable", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    public void AddPageAnimation()
    {
        if (Bag.animation == null && pageIn != null && pageOut != null)
        {
            Animation anim = Bag.AddComponent<Animation>();
            anim.AddClip(pageIn, pageInName);
            anim.AddClip(pageOut, pageOutName);
        }
    }

    /// <summary>
    /// UIButtonMessage passes the clicked button, so src tells OK from back. OK delays BuyGift by
    /// the animation time without closing the popup; back plays page-out and destroys the popup
    /// after the same delay. Both use Invoke by method name, so renaming BuyGift or Destory breaks
    /// them.
    /// </summary>
    void OnBtnClicked(GameObject src)
    {
        if (src == okBtn)
        {
            this.Invoke("BuyGift", animationDuration);
        }
        else if (src == backBtn)
        {
            if (Bag.animation != null)
            {
                Bag.animation.Play(pageOutName);
            }
            this.Invoke("Destory", animationDuration);
        }
    }

    void Destory()
    {
        Destroy(gameObject);
    }

    void BuyGift()
    {
        // Collects General cards, which the capacity check below leaves out of the album count.
        List<Card> cards = new List<Card>();
        foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (card.Info.Type == CardType.General)
            {
                cards.Add(card);
            }
        }

        // Checks run in order, and only the first failing one shows its box: VIP level below
        // vipLv, then gold below the pack price, then a full album.
        if (GameApp.Instance.SelfData.vipLevel < vipLv)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(8000016);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            // Message boxes are parented to the UIPanel two levels above this popup, so that
            // hierarchy is required.
            UIMessageBox.Show(info, gameObject.transform.parent.parent.GetComponent<UIPanel>(), (Action)null);
        }
        else if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.VipTable[vipLv].giftPackPrice)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5000624);
            info.okString = CommonData.Instance.TranslatedString(8000001);
            info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
            UIMessageBox.Show(info, gameObject.transform.parent.parent.GetComponent<UIPanel>(), GiftBagBuy, null);
        }
        else if (GameApp.Instance.SelfData.CardAlbum.Count - cards.Count >= GameApp.Instance.SelfData.CardCapacity)
        {
            // Example: 60 cards of which 10 are General, with a capacity of 50, gives 50 >= 50, so
            // the full-album box is shown.
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5000032);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, gameObject.transform.parent.parent.GetComponent<UIPanel>(), FullBag);
        }
        else
        {
            // On success the popup plays page-out and is destroyed after the delay while the
            // result box opens.
            if (Bag.animation != null)
            {
                Bag.animation.Play(pageOutName);
            }
            this.Invoke("Destory", animationDuration);
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(8000003);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, gameObject.transform.parent.parent.GetComponent<UIPanel>(), (Action)null);
        }
    }

    void BuyCoin()
    {
        // Runs GiftBagBuy only if it is set.
        if (GiftBagBuy != null)
        {
            GiftBagBuy();
        }
    }

	// Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {


    }

}

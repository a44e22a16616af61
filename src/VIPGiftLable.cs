/*
 * Fills a VIP gift card for one level: level digits as sprites, the description, and the gift
 * price from the VIP table. GiftLable reuses a component already under the parent, destroying the
 * objects in its GiftCard list before reinitializing. Otherwise it instantiates the prefab.
 * Clicking InfoBtn opens the bag list with the stored level and the two callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class VIPGiftLable : MonoBehaviour
{
    public UISprite VIPLevel_1;
    public UISprite VIPLevel_10;
    public UISprite GiftLevel_1;
    public UISprite GiftLevel_10;

    public UILabel VIPTitle;
    public UILabel GiftTitle;

    public UISprite GiftSprite;

    public UILabel GiftinfoLabel;
    public UILabel VIPinfoLabel;
    public UILabel price;

    public GameObject CardButtonPref;
    public GameObject InfoBtn;
    public GameObject GiftPage;

    public List<object> GiftCard;

    /// <summary>
    /// Sprite names indexed by digit value, 0 to 9.
    /// </summary>
    private string[] NumberID = new string[] { "kf_title_p65_0", // 0
                                               "kf_title_p65_1", // 1
                                               "kf_title_p65_2", // 2
                                               "kf_title_p65_3", // 3
                                               "kf_title_p65_4", // 4
                                               "kf_title_p65_5", // 5
                                               "kf_title_p65_6", // 6
                                               "kf_title_p65_7", // 7
                                               "kf_title_p65_8", // 8
                                               "kf_title_p65_9", // 9
                                               };
    /// <summary>
    /// Stored by Initialize and passed on when the bag list opens.
    /// </summary>
    private int LV;

    public System.Action buyCoin;
    public System.Action fullBag;

    public static VIPGiftLable GiftLable(GameObject parent, int lv)
    {
        // Each GetComponentInChildren call repeats the search, and the first match found under the
        // parent is the one reused.
        if (parent.GetComponentInChildren<VIPGiftLable>() != null)
        {
            if (parent.GetComponentInChildren<VIPGiftLable>().GiftCard != null)
            {
                int card = parent.GetComponentInChildren<VIPGiftLable>().GiftCard.Count;
                for (int i = 0; i < card; i++)
                {
                    // Entries are cast to GameObject, so anything else in the list is passed to
                    // Destroy as null.
                    Destroy(parent.GetComponentInChildren<VIPGiftLable>().GiftCard[i] as GameObject);
                }
            }
            parent.GetComponentInChildren<VIPGiftLable>().Initialize(lv);
            return parent.GetComponentInChildren<VIPGiftLable>();
        }
        else
        {
            VIPGiftLable giftLable = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/VIPInfoPref") as GameObject).GetComponent<VIPGiftLable>();
            giftLable.transform.localPosition = new Vector3(0, 0, 0);
            giftLable.Initialize(lv);
            return giftLable;
        }

    }

    public void Initialize(int lv)
    {
        LV = lv;
        // For level 12, the ones digit is 2 and the tens digit is 1. For level 7, the tens digit
        // is 0 and its sprite is hidden. The tens digit indexes NumberID, so levels must stay
        // below 100.
        int lvPlus_1 = lv % 10;
        int lvPlus_10 = lv / 10;
        if (lvPlus_10 > 0)
        {
            VIPLevel_10.enabled = true;
            VIPLevel_10.spriteName = NumberID[lvPlus_10];
        }
        else
            VIPLevel_10.enabled = false;
        VIPLevel_1.spriteName = NumberID[lvPlus_1];

        // VipTable is indexed by level, and the entry gives both the description text id and the
        // price.
        VIPinfoLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.VipTable[lv].contentId);
        VIPTitle.text = CommonData.Instance.TranslatedString(8001100);
        price.text = CommonData.Instance.VipTable[lv].giftPackPrice.ToString();
    }

    /// <summary>
    /// Sets the button caption from a text id and routes clicks to OnBtnClicked by message name,
    /// with sound and double-click blocking.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddCourseButton(button, "VIPGiftLable", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked");
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnClicked(GameObject src)
    {
        // Only InfoBtn reacts, and any other source is ignored.
        if (src == InfoBtn)
            CheckBuy();
    }

    void CheckBuy()
    {
        // Opens the bag list under the grandparent object, passing the level and both callbacks so
        // the list can trigger buy or full-bag handling.
        BagList.bagList(gameObject.transform.parent.parent.gameObject, LV, buyCoin, fullBag);
    }


    void BuyCoin()
    {
        if (buyCoin != null)
            buyCoin();
    }


    void Start()
    {

    }
    void Update()
    {

    }
}

/*
 * Holds shared state for the legend PvE mode in a single instance: the list of used cards fetched
 * from the server, and the flow for buying level rewards. GetUsedCard fills _UsedCard through
 * OnGetUsedCard and then runs the caller's callback; isUsedCardInGroup and CheckLegendUsedCard
 * read that list. BuyReward sends the purchase and updates local coins, counts and cards. On its
 * first success it opens a ShowItemListPanel whose two buttons lead to GoldBuyLegendReward, which
 * buys again for the cached level, and ContinueBuyLegendReward, which leaves and clears the cache.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class LegendPVEManager
{
    private LegendPVEManager() { }

    private static readonly LegendPVEManager _instance = new LegendPVEManager();
    public static LegendPVEManager Instance { get { return LegendPVEManager._instance; } }
    public RoleSelector roleSelector = null;
    public int PriceMoreNumID = 100012;

    /// <summary>
    /// Index of the card group checked by isUsedCardInGroup.
    /// </summary>
    public int LEGEND_GROUP_INDEX = 9;
    public bool isUsedCardChange = true;
    public LegendContingentPage legendContingentPage = null;
    public ShowItemListPanel showItemListPanel = null;
    public List<string> _UsedCard = new List<string>();
    private GameObject LegendRewardPanel;
    private System.Action _Get_Used_card_CallBack;
    private int pos_Y;
    private bool _isLegendPVE = false;
    public bool isLegendPVE
    {
        set
        {
            _isLegendPVE = value;
        }
        get
        {
            return _isLegendPVE;
        }
    }
    /// <summary>
    /// True when any of the first three cards of group LEGEND_GROUP_INDEX is in _UsedCard; that
    /// group must hold at least three entries.
    /// </summary>
    public bool isUsedCardInGroup
    {
        get
        {
            for (int i = 0; i < 3; i++)
            {
                if (_UsedCard.Contains(GameApp.Instance.SelfData.CardGroupList[LEGEND_GROUP_INDEX][i]))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// When isUsedCardChange is true, asks the server and runs callback from OnGetUsedCard;
    /// otherwise runs it at once over the current list. Only the last stored callback runs, so a
    /// second call before the reply replaces the first.
    /// </summary>
    public void GetUsedCard(System.Action callback)
    {
        if (isUsedCardChange)
        {
            _Get_Used_card_CallBack = callback;
            GameApp.Instance.MsgHandler.Listener.Onget_legendpve_used_card = OnGetUsedCard;
            GameApp.Instance.MsgHandler.get_legendpve_used_card();
        }
        else
        {
            _Get_Used_card_CallBack = callback;

            if (_Get_Used_card_CallBack != null)
            {
                _Get_Used_card_CallBack();
            }
        }
    }
    /// <summary>
    /// Replaces the used-card list with the server's list rather than merging, then calls back.
    /// </summary>
    public void OnGetUsedCard(WebMsg msg)
    {
        _UsedCard.Clear();
        Game.get_legendpve_used_card Msg = msg as Game.get_legendpve_used_card;
        _UsedCard.AddRange(Msg._cardlist);

        if (_Get_Used_card_CallBack != null)
        {
            _Get_Used_card_CallBack();
        }
    }
    /// <summary>
    /// For a used card, the center label is moved to the button's center and set to a translated
    /// notice.
    /// </summary>
    public void CheckLegendUsedCard(CardButton CardBtn)
    {
        if (_UsedCard.Contains(CardBtn.ButtonCard.ID))
        {
            CardBtn.centerInfo.transform.localPosition = Vector3.zero;
            CardBtn.centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066532);
        }
    }

    /// <summary>
    /// Group IDs 3000 to 3999 inclusive count as legend groups.
    /// </summary>
    public bool isLegendGroup(int GroupID)
    {
        if (GroupID >= 3000 && GroupID < 4000)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The group ID is the level ID without its last two digits: 300512 gives group 3005, a legend
    /// group, while 12345 gives 123, which is not.
    /// </summary>
    public bool isLegendLevel(int LevelID)
    {
        int GroupID = LevelID / 100;
        return isLegendGroup(GroupID);
    }

    /// <summary>
    /// A successful reply deducts the price, raises the level's daily count and adds the cards
    /// locally; a nonzero ErrorCode only shows an error box and skips the callback.
    /// </summary>
    public void BuyReward(GameObject panel, int levelid, System.Action<WebMsg> callback = null)
    {
        MessageHandler msgHandle = GameApp.Instance.MsgHandler;
        msgHandle.buy_LegendReward(levelid, (msg) =>
        {
            Game.buy_LegendReward obj = msg as Game.buy_LegendReward;
            if (obj.ErrorCode == 0)
            {
                GameSoundManager.Instance.PlayOneShot("Sound/SE/battle_cry", Vector3.zero);
                GameApp.Instance.SelfData.GoldCoin -= obj._price;
              
                Main.Instance.topFrame.Refresh();
                
                GameApp.Instance.SelfData.dailyMiscCount[obj._levelid]++;
                // Price of the next purchase, read from MoreNum row 100015 at the new count; after
                // the first buy the count is 1, so entry 1 is shown.
                string BuyNum = CommonData.Instance.MoreNumTable.GetMoreNumData(100015)[GameApp.Instance.SelfData.dailyMiscCount[obj._levelid]].ToString();

                // Panel and buttons are set up once; the cached panel, level and callback are what
                // GoldBuyLegendReward buys again with.
                if (showItemListPanel == null)
                {
                    showItemListPanel = ShowItemListPanel.Show(panel);
                    showItemListPanel.Btn1Label.text = CommonData.Instance.TranslatedString(5066511);
                    showItemListPanel.Btn2Label.text = CommonData.Instance.TranslatedString(5066524);
                    showItemListPanel.OnBtn1Click = ContinueBuyLegendReward;
                    showItemListPanel.OnBtn2Click = GoldBuyLegendReward;
                    cache_panel = panel;
                    cache_levelid = levelid;
                    cache_callback = callback;
                }



                // From the second buy on, the message shows the count minus one, so the second
                // purchase shows 1.
                if (GameApp.Instance.SelfData.dailyMiscCount[obj._levelid] > 1)
                {
                    showItemListPanel.ShowCard(obj._cards, CommonData.Instance.TranslatedString(5066527).Replace("<$t>", (GameApp.Instance.SelfData.dailyMiscCount[obj._levelid] - 1).ToString()), BuyNum);
                }
                else
                {
                    showItemListPanel.ShowCard(obj._cards, CommonData.Instance.TranslatedString(5066530), BuyNum);
                }
              
        
                showItemListPanel.scrollPanel.ObjGride.repositionNow = true;
                GameApp.Instance.SelfData.AddCards(obj._cards);
                if (callback != null)
                {
                    callback(msg);
                }
            }
            else
            {
                UIMessageBox.Show(new UIMessageBoxInfo() { title = CommonData.Instance.TranslatedString(5000031), infomation = CommonData.Instance.TranslatedString(5000081), okString = CommonData.Instance.TranslatedString(5000014) }, panel, (System.Action)null);
            }
        });
    }
   private int cache_levelid=0;
   private GameObject cache_panel = null;
   private System.Action<WebMsg> cache_callback = null;

    /// <summary>
    /// IsClickBtn and BtnClickCD guard against repeated taps. The price shown is the same table
    /// entry as BuyNum, and the purchase goes ahead only when coins are strictly greater than it;
    /// with equal coins the tip is shown.
    /// </summary>
    public void GoldBuyLegendReward()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            int price = CommonData.Instance.MoreNumTable.GetMoreNumData(100015)[GameApp.Instance.SelfData.dailyMiscCount[cache_levelid]];
            UIMessageBox.Show(cache_panel.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5066510), CommonData.Instance.TranslatedString(5066525).Replace("<$t>", price.ToString()), CommonData.Instance.TranslatedString(5066511), () =>
            {
                if (GameApp.Instance.SelfData.GoldCoin > price)
                {
                    BuyReward(cache_panel, cache_levelid, cache_callback);
                }
                else
                {
                    // The tip is added under the cached panel and moved to the Default layer.
                    GameObject tipAddsPanel = NGUITools.AddChild(cache_panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                    tipAddsPanel.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5066534));
                    tipAddsPanel.layer = LayerMask.NameToLayer("Default");
                }
            }, CommonData.Instance.TranslatedString(5066513), () => { });
        }
    }
    /// <summary>
    /// When the panel's warning flag is 1, leaving needs confirmation in a box with a check box
    /// bound to the panel; otherwise it leaves at once. Both paths clear the cached level, panel
    /// and callback before OnLeave.
    /// </summary>
    public void ContinueBuyLegendReward()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (showItemListPanel.IsShowLeaveLegendRewardWorring == 1)
            {
                showItemListPanel.isCanClickCheckBox = false;
                UIMessageBox.Show
                    (cache_panel.GetComponent<UIPanel>(),
                    CommonData.Instance.TranslatedString(5066510),
                    CommonData.Instance.TranslatedString(5066538),
                CommonData.Instance.TranslatedString(5066539),
                CommonData.Instance.TranslatedString(5066511),
                    () =>
                    {

                        cache_levelid = 0;
                        cache_panel = null;
                        cache_callback = null;

                        showItemListPanel.OnLeave();
                    }
                , CommonData.Instance.TranslatedString(5066513), () => { }, showItemListPanel.gameObject, "EnterCheckBox");
            }
            else
            {

                cache_levelid = 0;
                cache_panel = null;
                cache_callback = null;

                showItemListPanel.OnLeave();
            }
        }
    }
    /// <summary>
    /// Pushes the battle round page and marks it not to pop itself.
    /// </summary>
    public void OnFighttingFinsh(WebMsg msg)
    {
        BattleRoundPage batlleRoundPage = Main.Instance.PageManager.PushPage("BattleRoundPage") as BattleRoundPage;
        batlleRoundPage.IsPopPage = false;
    }
}

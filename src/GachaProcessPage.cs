using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

/// <summary>
/// Runs the draw its caller picked. The page below (GachaPage, or TopFrame when the main page
/// opens it) hands over a GachaEngine through GachaCaller.Engine; the engine knows the kind of
/// draw, its fees and what pays for it. A draw sends card/getGacha (MessageHandler.BuyGacha) and
/// the cards that come back are shown in a ReceiveCardDialog.
/// </summary>
public class GachaProcessPage : UIPageManager.UIPage
{
    /// <summary>
    /// A page that can open this one with a chosen engine.
    /// </summary>
    public interface GachaCaller
    {
        GachaEngine Engine { get; }
    }

    /// <summary>
    /// One kind of draw. Fees come from the "GachaSetting" game setting (one entry per draw
    /// count); the server is sent the setting's GachaID as the draw type. A single draw is free
    /// while the kind's cooldown has run out.
    /// </summary>
    public abstract class GachaEngine
    {
        public abstract GachaType Type { get; }

        /// <summary>
        /// What the player has of the currency this kind is paid with.
        /// </summary>
        protected abstract long Wallet { get; }

        /// <summary>
        /// Draws this kind can make without paying (tickets).
        /// </summary>
        protected virtual int Tickets
        {
            get { return 0; }
        }

        public GachaItemData Data
        {
            get { return CommonData.Instance.GetGachaData(Type); }
        }

        public bool IsFree(GachaItemData.FeeData fee)
        {
            return fee.num == 1 && PlayerData.Instance.gachaCooldown[Type] <= TimeSpan.Zero;
        }

        public bool CanPay(GachaItemData.FeeData fee)
        {
            return IsFree(fee) || Tickets >= fee.num || Wallet >= fee.price;
        }

        public void Draw(GachaItemData.FeeData fee)
        {
            GameApp.Instance.MsgHandler.BuyGacha((GachaType)Data.gachaID, fee.num, IsFree(fee));
        }
    }

    /// <summary>
    /// Paid with friendship points.
    /// </summary>
    public class FriendEngine : GachaEngine
    {
        public override GachaType Type { get { return GachaType.Friendship; } }
        protected override long Wallet { get { return GameApp.Instance.SelfData.FriendshipValue; } }
    }

    /// <summary>
    /// Generals, paid with gold or general tickets.
    /// </summary>
    public class GeneralEngine : GachaEngine
    {
        public override GachaType Type { get { return GachaType.General; } }
        protected override long Wallet { get { return GameApp.Instance.SelfData.GoldCoin; } }
        protected override int Tickets { get { return GameApp.Instance.SelfData.FreeGeneralTicket; } }
    }

    /// <summary>
    /// Equipment, paid with gold or equipment tickets.
    /// </summary>
    public class EquipmentEngine : GachaEngine
    {
        public override GachaType Type { get { return GachaType.Equipment; } }
        protected override long Wallet { get { return GameApp.Instance.SelfData.GoldCoin; } }
        protected override int Tickets { get { return GameApp.Instance.SelfData.FreeEquipmentTicket; } }
    }

    /// <summary>
    /// Paid with silver coins.
    /// </summary>
    public class SilverEngine : GachaEngine
    {
        public override GachaType Type { get { return GachaType.SilverCoin; } }
        protected override long Wallet { get { return GameApp.Instance.SelfData.SilverCoin; } }
    }

    #region Interface Variables
    public GameObject drawOneBtn, drawTenBtn, backBtn;
    public UILabel priceOneLabel, priceTenLabel;
    #endregion

    private UIPageManager manager;
    private GachaEngine engine;
    private ReceiveCardDialog receiveDialog;
    private bool drawing = false;

    public override string Name
    {
        get { return "GachaProcessPage"; }
    }

    public override UIPanel PagePanel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
        AddButton(drawOneBtn, "OnDrawClick");
        AddButton(drawTenBtn, "OnDrawClick");
        AddButton(backBtn, "OnBackClick");
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        GachaCaller caller = topPage as GachaCaller;
        engine = caller != null && caller.Engine != null ? caller.Engine : Main.Instance.topFrame.Engine;

        transform.parent = topPage.PagePanel.transform;
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        drawing = false;
        GameApp.Instance.MsgHandler.Listener.OnBuyGacha = OnBuyGacha;
        Refresh();
    }

    public override void Hide()
    {
        GameApp.Instance.MsgHandler.Listener.OnBuyGacha = (msg) => { };
        CloseDialog();
        gameObject.SetActive(false);
        // The manager keeps this page for the next visit: out of the draw page's panel, which its
        // Hide destroys.
        transform.parent = null;
    }

    /// <summary>
    /// Prices of the first fee (one draw) and the last fee (the multi draw); the multi-draw button
    /// is hidden when the kind has a single fee.
    /// </summary>
    private void Refresh()
    {
        GachaItemData data = engine != null ? engine.Data : null;
        if (data == null || data.fees.Count == 0)
        {
            SetActive(drawOneBtn, false);
            SetActive(drawTenBtn, false);
            return;
        }
        GachaItemData.FeeData one = data.fees[0];
        SetActive(drawOneBtn, true);
        if (priceOneLabel != null)
        {
            priceOneLabel.text = engine.IsFree(one) ? "0" : one.price.ToString();
        }
        bool hasMulti = data.fees.Count > 1;
        SetActive(drawTenBtn, hasMulti);
        if (hasMulti && priceTenLabel != null)
        {
            priceTenLabel.text = data.fees[data.fees.Count - 1].price.ToString();
        }
    }

    private void OnDrawClick(GameObject go)
    {
        if (drawing || engine == null || engine.Data == null || engine.Data.fees.Count == 0)
        {
            return;
        }
        List<GachaItemData.FeeData> fees = engine.Data.fees;
        GachaItemData.FeeData fee = go == drawTenBtn ? fees[fees.Count - 1] : fees[0];
        if (!engine.CanPay(fee))
        {
            GameAudioManager.PlaySound("Sound/UI/UI_fail");
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5006005), MainUIGeneral.FormatString(5006006), MainUIGeneral.FormatString(5000014), null);
            return;
        }
        drawing = true;
        GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
        engine.Draw(fee);
    }

    private void OnBuyGacha(WebMsg msg)
    {
        drawing = false;
        BuyGachaMsg gachaMsg = msg as BuyGachaMsg;
        if (gachaMsg == null || msg.ErrorCode != ErrorCode.None)
        {
            GameAudioManager.PlaySound("Sound/UI/UI_fail");
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5000201), MainUIGeneral.FormatString(5006006), MainUIGeneral.FormatString(5000014), null);
            return;
        }
        List<Card> cards = new List<Card>();
        if (gachaMsg.m_CardList != null)
        {
            cards.AddRange(gachaMsg.m_CardList);
        }
        if (gachaMsg.m_EquipCardList != null)
        {
            cards.AddRange(gachaMsg.m_EquipCardList);
        }
        Main.Instance.RefreshUserInfo();
        Refresh();
        CloseDialog();
        receiveDialog = ReceiveCardDialog.Show(gameObject, gameObject, cards.ToArray(), OnReceiveOK, engine.Type);
    }

    private void OnReceiveOK()
    {
        CloseDialog();
    }

    private void OnBackClick(GameObject go)
    {
        if (!drawing)
        {
            manager.PopPage();
        }
    }

    private void CloseDialog()
    {
        if (receiveDialog != null)
        {
            Destroy(receiveDialog.gameObject);
            receiveDialog = null;
        }
    }

    private void AddButton(GameObject button, string functionName)
    {
        if (button != null)
        {
            MainUIGeneral.AddUIButtonMessage(button, gameObject, functionName, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(button);
        }
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }
}

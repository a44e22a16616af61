/*
 * Confirmation dialog for creating a guild. Init reads the name and the chosen flag, background
 * and frame indices from GuildPage, shows them with the cost, wires the OK button to send a create
 * request and registers OnCreateNewGuild for the server's reply. Init must run before any widget
 * is used, because every widget property returns null until widgetCollector is set. On success the
 * dialog marks the page as having a guild, updates gold and replaces its page with GuildMainPage.
 * Error 2 opens a message box whose action calls ShowNoMoney.
 */
using UnityEngine;
using Game;

public class GuildBuildingCheckBox : MonoBehaviour {

    public GuildPage gPage;
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Each property reads a fixed slot in collects: 0 name, 1 to 3 the three icons, 4 tip, 5 and 6
    /// cancel, 7 and 8 OK, 9 cost.
    /// </summary>
    private GameObject GuildName { get { return (widgetCollector ? widgetCollector.collects[0] as GameObject : null); } }
    private GameObject MainIcon { get { return (widgetCollector ? widgetCollector.collects[1] as GameObject : null); } }
    private GameObject BGIcon { get { return (widgetCollector ? widgetCollector.collects[2] as GameObject : null); } }
    private GameObject FrameIcon { get { return (widgetCollector ? widgetCollector.collects[3] as GameObject : null); } }
    private GameObject Tip { get { return (widgetCollector ? widgetCollector.collects[4] as GameObject : null); } }
    private GameObject CancelBtn { get { return (widgetCollector ? widgetCollector.collects[5] as GameObject : null); } }
    private GameObject CancelLabel { get { return (widgetCollector ? widgetCollector.collects[6] as GameObject : null); } }
    private GameObject OKBtn { get { return (widgetCollector ? widgetCollector.collects[7] as GameObject : null); } }
    private GameObject OKLabel { get { return (widgetCollector ? widgetCollector.collects[8] as GameObject : null); } }
    private GameObject NumLabel { get { return (widgetCollector ? widgetCollector.collects[9] as GameObject : null); } }

    public void Init() 
    {
        widgetCollector = this.GetComponent<WidgetsCollector>();

        // EventDelegate.Add appends, so calling Init more than once stacks extra OK and cancel
        // handlers.
        EventDelegate.Add( OKBtn.GetComponent<UIButton>().onClick, OnOkClick);

        // Cancel returns to the guild page when a guild exists. Otherwise it goes back through the
        // page's build-button handler.
        if (gPage.IsHaveGuild)
        {
            EventDelegate.Add(CancelBtn.GetComponent<UIButton>().onClick, gPage.BackToGuildPage);
        }
        else
        {
            EventDelegate.Add(CancelBtn.GetComponent<UIButton>().onClick, gPage.OnBuildBtnClick);
        }

        GuildName.GetComponent<UILabel>().text = gPage.GuildName;
        // flagIdx[0] selects the flag, flagIdx[1] the background and flagIdx[2] the frame.
        // OnOkClick uses the same mapping.
        MainIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/UI/" + gPage.flagString[gPage.flagIdx[0]]) as Texture2D;
        BGIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/UI/" + gPage.BgString[gPage.flagIdx[1]]) as Texture2D;
        FrameIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/UI/" + gPage.FrameString[gPage.flagIdx[2]]) as Texture2D;
        Tip.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5060015);
        // The cost is prefixed with an NGUI color tag.
        NumLabel.GetComponent<UILabel>().text = "[ffff00]" + GameSettings.Instance.GenerateGuild.ToString();
        CancelLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
        OKLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001259);
        // Assignment replaces any earlier create-guild listener rather than adding to it.
        GameApp.Instance.MsgHandler.Listener.OnCreateNewGuild = OnCreateNewGuild;
    }

    void OnOkClick()
    {
        // Arguments go as name, frame, flag and background, which is a different order from the
        // flagIdx slots.
        GameApp.Instance.MsgHandler.CreateNewGuild(gPage.GuildName, gPage.FrameString[gPage.flagIdx[2]],
                gPage.flagString[gPage.flagIdx[0]], gPage.BgString[gPage.flagIdx[1]]);
    }

    void OnCreateNewGuild(WebMsg msg)
    {
        CreateGuild msgCreateGuild = msg as CreateGuild;
        if (msgCreateGuild._result)
        {
            gPage.IsHaveGuild = true;
            // The gold value returned by the server replaces the local one, and the top frame is
            // refreshed to show it.
            GameApp.Instance.SelfData.GoldCoin = msgCreateGuild._goldcoin;
            Main.Instance.topFrame.Refresh();
            // This dialog's page is popped before GuildMainPage is pushed, and the new page gets
            // the same GuildPage.
            Main.Instance.PageManager.PopPage();       

            GuildMainPage guildMainPage = Main.Instance.PageManager.PushPage("GuildMainPage").GetComponent<GuildMainPage>();
            guildMainPage.guildPage = gPage;
        }
        else if (msgCreateGuild._error == 2) 
        {
            UIMessageBox.Show(gPage.PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5000624), MainUIGeneral.FormatString(5000014), 
                new System.Action(gPage.ShowNoMoney)
            );
        }
    }
}

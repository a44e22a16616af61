/*
 * Fills in the end-of-battle result panel for the arena modes and wires up its buttons. A caller
 * first shows one result: the Expedition reward looked up in the arena reward table, the OneByOne
 * old and new ranks drawn as digit sprites, or the CrossPvp score. It then calls SetBtnCallBack,
 * which reads the static Pvp mode flags to choose between the icon row and the RealTime button
 * row. In RealTime mode the Next button also opens a helper page offering to befriend the helper;
 * confirming sends a friend invite, and the reply restores the hidden buttons.
 */
using System.Diagnostics;
using UnityEngine;
using Game;

public class PvpWinResult : MonoBehaviour {

    public GameObject ExpeditionInfo;
    public GameObject OneByOneInfo;
    public GameObject CrossPvpInfo;
    public GameObject OneByOneOldNum;
    public GameObject OneByOneNewNum;
    public UILabel ExpeditionTitleLabel;
    public UILabel ExpeditionMoneyLabel;
    public UILabel ExpeditionPointLabel;
    public UILabel OneByOneTitleLabel;
    public UILabel CrossPvpScoreLabel;
    public UIGrid IconGrid;
    public UIGrid BtnGrid;
    public GameObject LeaveIcon; //第一关的时候显示的
    public UIButton HomeIcon;
    public UIButton MapIcon;
    public UIButton NextIcon;
    public UILabel  HomeIconLabel;
    public UILabel  MapIconLabel;
    public UILabel  NextIconLabel;

    //竞技场
    public GameObject LeaveBtn ;//第一关的时候显示的
    public UIButton HomeBtn;
    public UIButton MapBtn ;
    public UIButton NextBtn;
    public UILabel  HomeBtnLabel;
    public UILabel  MapBtnLabel;
    public UILabel  NextBtnLabel;

    public GameObject RewardBg;
    public GameObject RewardBlock;// 奖杯后的排名区
    /// <summary>
    /// Set by SetCrossPvpResult and read by SetBtnCallBack for the Next label, so the result must
    /// be set before the buttons.
    /// </summary>
    private int crossPvpDailyCount = 0;//跨服比武每日场次
    public UITexture textureTitleWin;
    public UITexture textureTitleLose;

    /// <summary>
    /// GetReward can return null for a rank of zero or less, or below the first Expedition
    /// threshold, and zero silver and points are then shown.
    /// </summary>
    public void SetExpeditionResult(int level)
    {
        ExpeditionInfo.SetActive(true);
        var reward = CommonData.Instance.PvpRewardTable.GetReward(Pvp.PvpType.Expedition, level);
        int silverNum = reward != null ? reward.silver : 0;
        int pointNum = reward != null ? reward.point : 0;
        ExpeditionTitleLabel.text = CommonData.Instance.TranslatedString(506019);
        ExpeditionMoneyLabel.text = silverNum.ToString();
        ExpeditionPointLabel.text = pointNum.ToString();

    }

    /// <summary>
    /// Draws each rank as digit sprites, least significant digit first, starting at x = 67.5 and
    /// placing each digit 45 units left of the previous one. A rank of zero or less adds no digits.
    /// </summary>
    public void SetOneByOneResult(int oldRank, int newRank)
    {
        int OldNum = oldRank;
        int NewNum = newRank;
        int Draw = 10;
        OneByOneInfo.SetActive(true);
        OneByOneTitleLabel.text = CommonData.Instance.TranslatedString(5000296);
        int orderNun = 0;
        while (OldNum > 0 || Draw < 0) 
        {
            GameObject GoldNum = NGUITools.AddChild(OneByOneOldNum, Resources.Load("UILocal/Prefabs/MainNum") as GameObject);
            int digit = 0;
            digit = OldNum % 10;
            UnityEngine.Debug.Log("checkOnum:" + digit);
            GoldNum.GetComponent<UISprite>().spriteName = digit.ToString();
            // For rank 123 the digits 3, 2 and 1 land at x = 67.5, 22.5 and -22.5, so the number
            // reads left to right.
            GoldNum.transform.localPosition = new Vector3(67.5f - orderNun * 45, 0, 0);
            GoldNum.name = digit.ToString();
            Draw = Draw - 1;
            orderNun = orderNun + 1;
            OldNum = OldNum / 10;
        }
        orderNun = 0;
        Draw = 10;
        while (NewNum > 0 || Draw < 0)
        {
            GameObject GoldNum = NGUITools.AddChild(OneByOneNewNum, Resources.Load("UILocal/Prefabs/MainNum") as GameObject);
            int digit = 0;
            digit = NewNum % 10;
            UnityEngine.Debug.Log("checkNnum:" + digit);
            GoldNum.GetComponent<UISprite>().spriteName = digit.ToString();
            GoldNum.transform.localPosition = new Vector3(67.5f - orderNun * 45, 0, 0);
            GoldNum.name = digit.ToString();
            Draw = Draw - 1;
            orderNun = orderNun + 1;
            NewNum = NewNum / 10;
        }
    }

    /// <summary>
    /// Only the lose case changes the title textures; a win keeps whatever state the prefab has.
    /// </summary>
    public void SetCrossPvpResult(bool win, int score, int dailyCount)
    {
        if(!win)
        {
            textureTitleWin.enabled = false;
            textureTitleLose.enabled = true;
        }

        CrossPvpInfo.SetActive(true);
        CrossPvpScoreLabel.text = score.ToString();
        crossPvpDailyCount = dailyCount;
       
    }

    /// <summary>
    /// Callbacks passed as null are not attached, and a null Next callback hides that button
    /// instead. The row that gets configured depends on the Pvp mode flags, and no row is set up
    /// when none of them is set.
    /// </summary>
    public void  SetBtnCallBack(EventDelegate.Callback hBtnClick, EventDelegate.Callback mBtnClick, EventDelegate.Callback nBtnClick)
    {
        if(Pvp.IsExpedition || Pvp.IsOneByOne || Pvp.IsCrossPvp)
        {
            LeaveBtn.SetActive(false);
            if(hBtnClick != null)
                EventDelegate.Add(HomeIcon.onClick, hBtnClick);

            if(mBtnClick != null)
                EventDelegate.Add(MapIcon.onClick, mBtnClick);

            if(nBtnClick != null)
                EventDelegate.Add(NextIcon.onClick, nBtnClick);
            else
            {
                NextIcon.gameObject.SetActive(false);
                IconGrid.enabled = true;
            }

            HomeIconLabel.text = CommonData.Instance.TranslatedString(5030002);

            if(Pvp.IsExpedition)
                MapIconLabel.text =  CommonData.Instance.TranslatedString(5120902);
            else if(Pvp.IsOneByOne)
                MapIconLabel.text =  CommonData.Instance.TranslatedString(5120901);
            else if(Pvp.IsCrossPvp)
                MapIconLabel.text =  CommonData.Instance.TranslatedString(5120050);

            if(Pvp.IsCrossPvp)
                NextIconLabel.text = CommonData.Instance.TranslatedString(5120101) + " " + crossPvpDailyCount.ToString()+"/"+ 2.ToString();
            else
                NextIconLabel.text = CommonData.Instance.TranslatedString(5003015);
        }else if(Pvp.IsRealTime)
        {
            LeaveIcon.SetActive(false);
            RewardBg.SetActive(false);
            RewardBlock.SetActive(false);
            if(hBtnClick != null)
                EventDelegate.Add(HomeBtn.onClick, hBtnClick);

            if(mBtnClick != null)
                EventDelegate.Add(MapBtn.onClick, mBtnClick);

            if(nBtnClick != null)
            {
                EventDelegate.Add(NextBtn.onClick, nBtnClick);
                // Both delegates run on click in the order added: the caller's callback first,
                // then the helper page.
                EventDelegate.Add(NextBtn.onClick, ShowFriendValueResult);
            }
            else
            {
                NextBtn.gameObject.SetActive(false);
                BtnGrid.enabled = true;
            }

            HomeBtnLabel.text = CommonData.Instance.TranslatedString(5030002);
            MapBtnLabel.text =  CommonData.Instance.TranslatedString(5120050);
            NextBtnLabel.text = CommonData.Instance.TranslatedString(5000061);

        }
    }

    private int FriendCount
    {
        get{
            // Copies the friend sequence to a list only to count it.
            return GameApp.Instance.SelfData.Friends.ToList().Count;
        }
    }

    private int MaxFriendNum
    {
        get{
            return GameApp.Instance.SelfData.MaxFriendNum;
        }
    }

    /// <summary>
    /// Opens the helper page at most once while the stored page object is alive. Unity treats a
    /// destroyed GameObject as equal to null, so the page can open again after it is destroyed.
    /// </summary>
    private void ShowFriendValueResult()
    {
        if(_battleHelperPage == null)
        {
            GameObject page = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/BattleHelperPage") as GameObject);
            BattleHelperPage battleHelperPage = page.GetComponent<BattleHelperPage>();
            // The page is handed the helper's contact and two callbacks. Confirming leads to the
            // invite, and the other callback destroys the page.
            battleHelperPage.ShowAddFriendPage(helperInfo, OnConfirmToAddHelper, OnHelperResult);
            _battleHelperPage = page;
        }
    }

    private void OnHelperResult(BattleHelperPage page)
    {
        if(page != null)
            GameObject.Destroy(page.gameObject);
    }

    /// <summary>
    /// The contact the invite goes to. It must be set before Next is clicked in RealTime mode,
    /// because its ID is read when the invite is sent.
    /// </summary>
    public ContactInfo helperInfo;
    private GameObject _battleHelperPage; //好友助战界面
    /// <summary>
    /// Page kept between sending the invite and receiving its reply, so onInviteFriend can destroy
    /// it.
    /// </summary>
    private BattleHelperPage _battleHelper;

    /// <summary>
    /// When the friend list is full, the page is closed and a notice box is shown. Otherwise the
    /// invite is sent and the page's buttons stay disabled until the reply arrives. Either way Next
    /// is hidden afterwards, so the helper offer is made only once.
    /// </summary>
    private void OnConfirmToAddHelper(BattleHelperPage page)
    {
        if(FriendCount >= MaxFriendNum)
        {
            if(page != null)
            {
                GameObject.Destroy(page.gameObject);
                ShowPlayerFriendFullBox(null);
            }else
                ShowPlayerFriendFullBox(null);
        }
        else
        {
            _battleHelper = page;
            if(page != null)
                page.EnableAllButton(false);

            if(Pvp.IsRealTime)
            {
                HomeBtn.gameObject.SetActive(false);
                MapBtn.gameObject.SetActive(false);
            }

            // The listener is set before sending so the reply is routed to onInviteFriend.
            GameApp.Instance.MsgHandler.Listener.OnInviteFriend = onInviteFriend;
            GameApp.Instance.MsgHandler.InviteFriend(helperInfo.ID);
        }

        NextBtn.gameObject.SetActive(false);
        BtnGrid.enabled = true;
    }

    private GameObject _uiMsgBox;
    private void ShowPlayerFriendFullBox(UIPageAnimation uiPageAnimation)
    {
        // Only one notice box exists at a time; OnMessageBoxOK destroys it.
        if(_uiMsgBox == null)
        {
            UIMessageBoxInfo uiMsgBoxInfo = new UIMessageBoxInfo();
            uiMsgBoxInfo.title = CommonData.Instance.TranslatedString(5000924);
            uiMsgBoxInfo.infomation = CommonData.Instance.TranslatedString(5000929);
            uiMsgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);

            GameObject boxObj = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
            boxObj.transform.localPosition = new Vector3(0,0,-0.2f);
            UIMessageBox uiBox = boxObj.GetComponent<UIMessageBox>();
            uiBox.ShowSingleBtnMesageBox(uiMsgBoxInfo, OnMessageBoxOK);
            _uiMsgBox = boxObj;
        }
    }

    /// <summary>
    /// Restores the buttons hidden while the invite was pending and closes the helper page. The
    /// response content is not checked.
    /// </summary>
    private void onInviteFriend(WebMsg msg)
    {
        // Destroys the page kept by OnConfirmToAddHelper; OnHelperResult does nothing when that
        // page is null.
        OnHelperResult(_battleHelper);
        _battleHelper = null;
        if(Pvp.IsRealTime)
        {
            HomeBtn.gameObject.SetActive(true);
            MapBtn.gameObject.SetActive(true);
            BtnGrid.enabled = true;
        }
    }

    /// <summary>
    /// Closing the notice also hides Next, matching the state after an invite has been sent.
    /// </summary>
    private void OnMessageBoxOK()
    {
        if(_uiMsgBox != null)
            GameObject.Destroy(_uiMsgBox);

        NextBtn.gameObject.SetActive(false);
        BtnGrid.enabled = true;
    }
}

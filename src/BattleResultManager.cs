/*
 * Runs the screens shown after a battle and hands control back when they close. Start reads the
 * battle instance from CrossSceneDataModel and opens the result page. Confirming that page leads
 * to BattleResultPageEnd. During training it leaves at once; otherwise it shows a helper page (a
 * point result for a friend, an add-friend offer for anyone else) or goes straight to
 * BattleResultEnd. Cancel, the point-result close and the OK of the friend and invite boxes all
 * call BattleResultEnd, which clears the battle entries and calls LeavePageWork. That method may
 * show card-count tips before passing GotoPage to OnPageLeaveFunction.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

public class BattleResultManager : MonoBehaviour
{
    /// <summary>
    /// Callback type for leaving; the int is the page choice the result page reported, kept in
    /// GotoPage.
    /// </summary>
    public delegate void BattleResultCallBack(int go);

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened manager
    /// until that one is destroyed.
    /// </summary>
    public static BattleResultManager Instance;

    /// <summary>
    /// The helper page whose invite is waiting for a reply; kept so OnHelperInviteMsgRecive can
    /// destroy it when the answer arrives.
    /// </summary>
    private BattleHelperPage _battleHelper;
    /// <summary>
    /// Each of these holds the object created by its Show method. Those methods create an object
    /// only while the field is null, so each exists at most once. ShowAddBattleFriend and
    /// ShowFriendValueResult share _battleHelperPage, so only one of those two pages can open.
    /// </summary>
    private GameObject _battleResultPage;
    private GameObject _battleHelperPage;
    private GameObject _uiMsgBox;
    /// <summary>
    /// Page choice from the result page, passed unchanged to OnPageLeaveFunction on every leave
    /// path.
    /// </summary>
    private int GotoPage;

    public GameObject battleResultPagePref;
    public GameObject BattleHelperPref;
    public GameObject uiMsgBoxPref;
    public UIPageManager manager;
    /// <summary>
    /// Receives GotoPage when the manager hands control back; every call site checks it for null
    /// first.
    /// </summary>
    public BattleResultCallBack OnPageLeaveFunction;
    public BattleResultCallBack OnPageLeaveInVIP;
    public BattleResultCallBack OnOutOfBag;

    /// <summary>
    /// Per-box choices, separate from the stored SkipGTip and SkipETip preferences. Each is set
    /// true when its tip box opens and flipped by SkipTip. A box callback copies a true value into
    /// the stored preference.
    /// </summary>
    private bool IsSkipGTip;
    private bool IsSkipETip;
    /// <summary>
    /// Set when OnPageLeave begins; nothing in this class clears it.
    /// </summary>
    public bool IsLeaving;

    /// <summary>
    /// Read from objectTable on every access; BattleResultEnd removes the entry it reads.
    /// </summary>
    private Game.Instance LevelInstance
    {
        get { return (Game.Instance) CrossSceneDataModel.Instance.objectTable["BattleInstance"]; }
    }

    private float pageAnimationTime
    {
        get { return 0.25f; }
    }

    /// <summary>
    /// Null when there is no battle instance or the battle had no helper; BattleResultPageEnd
    /// branches on this.
    /// </summary>
    private Game.ContactInfo HelperInfo
    {
        get
        {
            Game.ContactInfo info = null;
            if (LevelInstance != null)
                info = LevelInstance.m_Helper;
            return info;
        }
    }

    /// <summary>
    /// Builds a list of the friends on each read and returns its length; compared with MaxFriendNum
    /// in OnConfirmToAddHelper.
    /// </summary>
    private int FriendCount
    {
        get { return Game.GameApp.Instance.SelfData.Friends.ToList().Count; }
    }

    private int MaxFriendNum
    {
        get { return Game.GameApp.Instance.SelfData.MaxFriendNum; }
    }

    private int TrainingLevelID
    {
        get
        {
            return CommonData.Instance.GameSettings.GetTrainingLevelID(Game.GameApp.Instance.PlayerTrainingDataKey);
        }
    }

    /// <summary>
    /// Stored per account in PlayerPrefs under the key "&lt;AccountID&gt;_SkipGTip". Any stored
    /// value above zero reads as true, and a missing key reads as false. SkipETip below works the
    /// same way with its own key.
    /// </summary>
    bool SkipGTip
    {
        get { return PlayerPrefs.GetInt(string.Format("{0}_SkipGTip", Game.PlayerData.Instance.AccountID), 0) > 0; }
        set { PlayerPrefs.SetInt(string.Format("{0}_SkipGTip", Game.PlayerData.Instance.AccountID), value ? 1 : 0); }
    }

    bool SkipETip
    {
        get { return PlayerPrefs.GetInt(string.Format("{0}_SkipETip", Game.PlayerData.Instance.AccountID), 0) > 0; }
        set { PlayerPrefs.SetInt(string.Format("{0}_SkipETip", Game.PlayerData.Instance.AccountID), value ? 1 : 0); }
    }

    #region 生命周期
    void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
        // Both session flags start true; each tip box sets its flag to true again before it opens.
        IsSkipGTip = true;
        IsSkipETip = true;

        // Registers the reply handler here, before the helper page can send an invite through
        // OnConfirmToAddHelper.
        Game.GameApp.Instance.MsgHandler.Listener.OnInviteFriend = OnHelperInviteMsgRecive;

        // For a training level the stored battle data loses its helper. The key is removed before
        // Add so that Add never meets an existing entry.
        if (CommonData.Instance.GameSettings.IsTrainingLevelID(LevelInstance.m_InfoID))
        {
            BattleInputData data = (BattleInputData) (CrossSceneDataModel.Instance.objectTable.ContainsKey("BattleData") ? CrossSceneDataModel.Instance.objectTable["BattleData"] : null);
            if (data != null)
            {
                data.helperInfo = null;
                CrossSceneDataModel.Instance.objectTable.Remove("BattleData");
                CrossSceneDataModel.Instance.objectTable.Add("BattleData", data);
            }
        }

        ShowBattleResult(LevelInstance);
	}
    #endregion

    #region 弹出页面

    private void ShowBattleResult(Game.Instance levelInstance)
    {
        if (_battleResultPage == null)
        {
            GameObject child = NGUITools.AddChild(gameObject, battleResultPagePref);
            child.transform.localPosition = new Vector3(0, 0, -0.2f);

            // The page's confirm is routed to OnBattleResultPageBack, which starts the rest of the
            // flow.
            BattleResultPage brPage = child.GetComponent<BattleResultPage>();
            brPage.OnPageConfirm = OnBattleResultPageBack;
            brPage.ShowBattleResultPage(levelInstance);
            brPage.manager = manager;

            _battleResultPage = child;
        }

        // The sound plays on each call, even when the page already exists.
        GameAudioManager.PlayMultiSound("Sound/bgm/bgm_exp");
    }

    /// <summary>
    /// Offers to add a helper who is not yet a friend. Confirm goes to OnConfirmToAddHelper and
    /// cancel goes to OnAddHelperCancel.
    /// </summary>
    private void ShowAddBattleFriend(Game.ContactInfo helperInfo)
    {
        if (_battleHelperPage == null)
        {
            GameObject child = NGUITools.AddChild(gameObject, BattleHelperPref);
            BattleHelperPage page = child.GetComponent<BattleHelperPage>();
            page.ShowAddFriendPage(helperInfo, OnConfirmToAddHelper, OnAddHelperCancel);

            _battleHelperPage = child;
        }
    }

    /// <summary>
    /// Shows the point result for a helper who is already a friend; closing it goes to
    /// OnHelperResult.
    /// </summary>
    private void ShowFriendValueResult(Game.ContactInfo helperInfo)
    {
        if (_battleHelperPage == null)
        {
            GameObject child = NGUITools.AddChild(gameObject, BattleHelperPref);
            BattleHelperPage page = child.GetComponent<BattleHelperPage>();
            page.ShowPointResultPage(helperInfo, OnHelperResult);

            _battleHelperPage = child;
        }
    }

    /// <summary>
    /// Builds a one-button box from translated strings and tracks it in _uiMsgBox so OnMessageBoxOK
    /// can destroy it; the animation argument is not read.
    /// </summary>
    private void ShowInviteOkMessageBox(UIPageAnimation uiPageAnimation)
    {
        if (_uiMsgBox == null)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000924);
            info.infomation = CommonData.Instance.TranslatedString(5000927);
            info.okString = CommonData.Instance.TranslatedString(5000014);

            GameObject child = NGUITools.AddChild(gameObject, uiMsgBoxPref);
            child.transform.localPosition = new Vector3(0, 0, -0.2f);
            UIMessageBox uiMsgBox = child.GetComponent<UIMessageBox>();
            uiMsgBox.ShowSingleBtnMesageBox(info, OnMessageBoxOK);

            _uiMsgBox = child;
        }
    }

    /// <summary>
    /// Same box as ShowInviteOkMessageBox with a different body text. OnConfirmToAddHelper opens it
    /// when the friend list has reached MaxFriendNum.
    /// </summary>
    private void ShowPlayerFriendFullBox(UIPageAnimation uiPageAnimation)
    {
        if (_uiMsgBox == null)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000924);
            info.infomation = CommonData.Instance.TranslatedString(5000929);
            info.okString = CommonData.Instance.TranslatedString(5000014);

            GameObject child = NGUITools.AddChild(gameObject, uiMsgBoxPref);
            child.transform.localPosition = new Vector3(0, 0, -0.2f);
            UIMessageBox uiMsgBox = child.GetComponent<UIMessageBox>();
            uiMsgBox.ShowSingleBtnMesageBox(info, OnMessageBoxOK);

            _uiMsgBox = child;
        }
    }
    #endregion

    #region 离开界面

    /// <summary>
    /// Sets IsLeaving before the leave work, so it is already true while tip boxes or the leave
    /// callback run.
    /// </summary>
    private void OnPageLeave()
    {
        IsLeaving = true;
        LeavePageWork();
    }

    /// <summary>
    /// Decides how control is handed back. If StartLesson returns true, the tips are skipped and
    /// GotoPage goes straight to OnPageLeaveFunction. Otherwise CheckCardState picks a tip. States
    /// 1 and 2 show the same box, and only state 1 chains into the E tip. State 3 shows the E tip,
    /// and state 0 leaves at once. The confirm button of any tip jumps to another page instead of
    /// calling OnPageLeaveFunction.
    /// </summary>
    private void LeavePageWork()
    {
        if (_battleResultPage != null && _battleResultPage.GetComponent<UIPageControl>() != null)
        {
            _battleResultPage.GetComponent<UIPageControl>().CancelDestroy();
        }

        if (_battleHelperPage != null && _battleHelperPage.GetComponent<UIPageControl>() != null)
        {
            _battleHelperPage.GetComponent<UIPageControl>().CancelDestroy();
        }
        if (CommonData.Instance.LessonTable.StartLesson())
        {
            if (OnPageLeaveFunction != null)
            {
                OnPageLeaveFunction(GotoPage);
            }
        }
        else
        {
            // CheckCardState runs again in each condition, rescanning the album each time.
            if (CheckCardState() == 1 && !SkipGTip)
            {
                // Reset to true so the skip preference is stored unless SkipTip flips it off while
                // the box is open.
                IsSkipGTip = true;

                // The box receives this object and the name "SkipTip", which matches the private
                // method that flips both session flags.
                UIMessageBox.Show(this.gameObject.GetComponent<UIPanel>(),
                                  CommonData.Instance.TranslatedString(5000031),
                                  MainUIGeneral.FormatString(5002301),
                                  MainUIGeneral.FormatString(5002302),
                                  CommonData.Instance.TranslatedString(5001090),
                                  () =>
                                  {
                                      if (IsSkipGTip)
                                      {
                                          SkipGTip = true;
                                      }

                                      // Confirm abandons the normal leave. The top frame, found by
                                      // its instantiated name, has VIPCheck cleared, and the page
                                      // stack is cut back to its root with SurpassPage pushed on
                                      // top.
                                      TopFrame mainTopFrame = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
                                      mainTopFrame.VIPCheck = false;
                                      Main.Instance.PageManager.PopPagesTo(0);
                                      Main.Instance.PageManager.PushPage("SurpassPage");
                                  },
                                  CommonData.Instance.TranslatedString(5000023),
                                  () =>
                                  {
                                      if (IsSkipGTip)
                                      {
                                          SkipGTip = true;
                                      }

                                      // Only the state-1 box goes on to the E tip, because state 1
                                      // means both counts reached the limit; the stored SkipETip
                                      // still suppresses it.
                                      if (!SkipETip)
                                      {
                                          IsSkipETip = true;
                                          ShowETipMsgBox();
                                      }
                                      else
                                      {
                                          if (OnPageLeaveFunction != null)
                                          {
                                              OnPageLeaveFunction(GotoPage);
                                          }
                                      }
                                  }
                                  , gameObject, "SkipTip");
            }
            else if (CheckCardState() == 2 && !SkipGTip)
            {
                IsSkipGTip = true;

                UIMessageBox.Show(this.gameObject.GetComponent<UIPanel>(),
                                  CommonData.Instance.TranslatedString(5000031),
                                  MainUIGeneral.FormatString(5002301),
                                  MainUIGeneral.FormatString(5002302),
                                  CommonData.Instance.TranslatedString(5001090),
                                  () =>
                                  {
                                      if (IsSkipGTip)
                                      {
                                          SkipGTip = true;
                                      }

                                      TopFrame mainTopFrame = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
                                      mainTopFrame.VIPCheck = false;
                                      Main.Instance.PageManager.PopPagesTo(0);
                                      Main.Instance.PageManager.PushPage("SurpassPage");
                                  },
                                  CommonData.Instance.TranslatedString(5000023),
                                  () =>
                                  {
                                      if (IsSkipGTip)
                                      {
                                          SkipGTip = true;
                                      }

                                      if (OnPageLeaveFunction != null)
                                      {
                                          OnPageLeaveFunction(GotoPage);
                                      }
                                  }
                                  , gameObject, "SkipTip");
            }
            else if (CheckCardState() == 3 && !SkipETip)
            {
                IsSkipETip = true;
                ShowETipMsgBox();
            }
            else
            {
                if (OnPageLeaveFunction != null)
                {
                    OnPageLeaveFunction(GotoPage);
                }
            }
        }

        // These button changes run at the end of every path, including those that only opened a
        // tip box and leave later.
        Main.Instance.DisabelBottomButton(false);
        if (CourseManager.Instance.TrainingEnable)
            Main.Instance.DisabelBuyButtons(true);
    }

    /// <summary>
    /// Scans the album once. Cards whose Info.Usage is 900001 are counted in lv5count, and cards
    /// whose Info.WeaponType is 22 are counted in lv1count. Both counts are compared with
    /// TooManyLevelUP. The result is 1 when both reach it and SkipGTip is off, and 2 when only
    /// lv5count does and SkipGTip is off. It is 3 when lv1count reaches it, including the case
    /// where SkipGTip is on, and 0 otherwise.
    /// </summary>
    private int CheckCardState()
    {
        List<Game.Card> cards = MainUIGeneral.GetCardAlbumList();
        int lv5count = 0;
        int lv1count = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].Info.Usage == 900001)
                lv5count++;
            if (cards[i].Info.WeaponType == 22)
                lv1count++;
        }

        // With TooManyLevelUP at 10: 12 and 4 give 2, 12 and 10 give 1, and with SkipGTip on, 12
        // and 10 give 3.
        if (lv5count >= CommonData.Instance.GameSettings.TooManyLevelUP 
            && lv1count >= CommonData.Instance.GameSettings.TooManyLevelUP
            && !SkipGTip)
        {
            return 1;
        }

        if (lv5count >= CommonData.Instance.GameSettings.TooManyLevelUP && !SkipGTip)
        {
            return 2;
        }


        if (lv1count >= CommonData.Instance.GameSettings.TooManyLevelUP )
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Shows the E tip. Confirm resets CardSelector.LastBagPageID to 0, clears VIPCheck and jumps
    /// from the root page to UICardBag. The other button leaves with GotoPage. Either button stores
    /// SkipETip when IsSkipETip is still true.
    /// </summary>
    void ShowETipMsgBox()
    {
        UIMessageBox.Show(this.gameObject.GetComponent<UIPanel>(),
                                                          CommonData.Instance.TranslatedString(5000031),
                                                          MainUIGeneral.FormatString(5002304),
                                                          MainUIGeneral.FormatString(5002302),
                                                          CommonData.Instance.TranslatedString(5001090),
                                                          () =>
                                                          {
                                                              CardSelector.LastBagPageID = 0;
                                                              if (IsSkipETip)
                                                              {
                                                                  SkipETip = true;
                                                              }
                                                              TopFrame mainTopFrame =
                                                                  GameObject.Find("TopFrame(Clone)").
                                                                      GetComponent<TopFrame>();
                                                              mainTopFrame.VIPCheck = false;
                                                              Main.Instance.PageManager.PopPagesTo(0);
                                                              Main.Instance.PageManager.PushPage("UICardBag");
                                                          },
                                                          CommonData.Instance.TranslatedString(5000023),
                                                          () =>
                                                          {
                                                              if (IsSkipETip)
                                                              {
                                                                  SkipETip = true;
                                                              }

                                                              if (OnPageLeaveFunction != null)
                                                              {
                                                                  OnPageLeaveFunction(GotoPage);
                                                              }
                                                          }
                                                          , gameObject, "SkipTip");
    }

    /// <summary>
    /// Flips both session flags together, although each tip callback reads only its own flag.
    /// </summary>
    private void SkipTip()
    {
        IsSkipGTip = !IsSkipGTip;
        IsSkipETip = !IsSkipETip;
    }
    #endregion

    #region 事件回调—页面流程
    /// <summary>
    /// Ends the result-page stage. While CourseManager reports training, it leaves directly,
    /// skipping the helper pages and the clearing done by BattleResultEnd. Otherwise the helper
    /// decides between the point result and the add-friend offer. With no helper, the flow ends at
    /// once.
    /// </summary>
    private void BattleResultPageEnd(UIPageAnimation uiPageAnimation)
    {
        if (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable)
        {
            OnPageLeave();
            return;
        }

        if (HelperInfo != null)
        {
            if (HelperInfo.IsFriend)
            {
                ShowFriendValueResult(HelperInfo);
            }
            else
            {
                ShowAddBattleFriend(HelperInfo);
            }
        }
        else
        {
            BattleResultEnd(null);
        }
    }

    /// <summary>
    /// Removes the battle instance, drop lists and drop money from CrossSceneDataModel, then
    /// leaves. After this, LevelInstance and HelperInfo no longer find their entry, so the helper
    /// steps have to run first.
    /// </summary>
    private void BattleResultEnd(UIPageAnimation uiPageAnimation)
    {
        CrossSceneDataModel.Instance.objectTable.Remove("BattleInstance");
        CrossSceneDataModel.Instance.objectTable.Remove("BattleDropCards");
        CrossSceneDataModel.Instance.objectTable.Remove("BattleDrop");
        CrossSceneDataModel.Instance.intTable.Remove("DropMoney");

        OnPageLeave();
    }

    private void OnResultPageBack()
    {
        if (OnPageLeaveFunction != null)
        {
            OnPageLeaveFunction(GotoPage);
        }
    }

    private void OnVIPPageBack(BattleResultPage page)
    {
    }

    private void OnOutBag(BattleResultPage page)
    {
    }
    #endregion

    #region 事件回调—操作处理
    /// <summary>
    /// Records the page choice and uses Unity's Invoke to schedule ReleaseAsset by name 0.3 seconds
    /// later. The page argument does not change the path taken.
    /// </summary>
    private void OnBattleResultPageBack(BattleResultPage page, int go)
    {
        GotoPage = go;
        Invoke("ReleaseAsset", 0.3f);
        if (page != null)
        {
            BattleResultPageEnd(null);
        }
        else
        {
            BattleResultPageEnd(null);
        }
    }

    /// <summary>
    /// When the friend list is full, the helper page is destroyed and the full box shown, and its
    /// OK ends the flow. Otherwise the page is kept with its buttons disabled and an invite is
    /// sent; the reply arrives in OnHelperInviteMsgRecive. Example: FriendCount 50 with
    /// MaxFriendNum 50 takes the full branch.
    /// </summary>
    private void OnConfirmToAddHelper(BattleHelperPage page)
    {
        if (FriendCount >= MaxFriendNum)
        {
            if (page != null)
            {
                Destroy(page.gameObject);
                ShowPlayerFriendFullBox(null);
            }
            else
            {
                ShowPlayerFriendFullBox(null);
            }
        }
        else
        {
            _battleHelper = page;
            if (page != null)
            {
                page.EnableAllButton(false);
            }

            Game.GameApp.Instance.MsgHandler.InviteFriend(HelperInfo.ID);
        }
    }

    /// <summary>
    /// Destroys the page if one is given, then ends the flow through BattleResultEnd.
    /// </summary>
    private void OnAddHelperCancel(BattleHelperPage page)
    {
        if (page != null)
        {
            Destroy(page.gameObject);
            BattleResultEnd(null);
        }
        else
        {
            BattleResultEnd(null);
        }
    }

    /// <summary>
    /// Same ending as OnAddHelperCancel, used when the point-result page closes.
    /// </summary>
    private void OnHelperResult(BattleHelperPage page)
    {
        if (page != null)
        {
            Destroy(page.gameObject);
            BattleResultEnd(null);
        }
        else
        {
            BattleResultEnd(null);
        }
    }

    /// <summary>
    /// Handles the answer to the invite. It removes the waiting helper page and shows a one-button
    /// box whose text depends on the result code; any unlisted code gets the default text. The
    /// box's OK goes to OnMessageBoxOK, which ends the flow. If this object has no UIPanel, no box
    /// is shown.
    /// </summary>
    private void OnHelperInviteMsgRecive(WebMsg msg)
    {
        Game.InviteFriendMsg resultMsg = (Game.InviteFriendMsg) msg;

        if (_battleHelper != null)
        {
            Destroy(_battleHelper.gameObject);
        }

        UIPanel parentPanel = gameObject.GetComponent<UIPanel>();
        if (parentPanel != null)
        {
            switch (resultMsg.m_Result)
            {
                case Game.InviteResult.Success:
                    UIMessageBox.Show(parentPanel, 5000924, 5000927,
                                      5000014, OnMessageBoxOK);
                    break;
                case Game.InviteResult.InviterTooManyFriend:
                    UIMessageBox.Show(parentPanel, 5000924, 5000929,
                                      5000014, OnMessageBoxOK);
                    break;
                case Game.InviteResult.InviteeTooManyFriend:
                    UIMessageBox.Show(parentPanel, 5000924, 5000928,
                                      5000014, OnMessageBoxOK);
                    break;
                case Game.InviteResult.InviterTooManyInvitation:
                    UIMessageBox.Show(parentPanel, 5000924, 5000941,
                                      5000014, OnMessageBoxOK);
                    break;
                case Game.InviteResult.InviteeTooManyInvitation:
                    UIMessageBox.Show(parentPanel, 5000924, 5000942,
                                      5000014, OnMessageBoxOK);
                    break;
                case Game.InviteResult.IsFriend:
                    UIMessageBox.Show(parentPanel, 5000924, 5000930,
                                      5000014, OnMessageBoxOK);
                    break;
                default:
                    UIMessageBox.Show(parentPanel, 5000924, 5000943,
                                      5000014, OnMessageBoxOK);
                    break;
            }
        }
    }

    /// <summary>
    /// Destroys the box tracked in _uiMsgBox if there is one. Boxes opened with UIMessageBox.Show
    /// are not tracked, so for them only BattleResultEnd runs.
    /// </summary>
    private void OnMessageBoxOK()
    {
        if (_uiMsgBox != null)
        {
            Destroy(_uiMsgBox);
            BattleResultEnd(null);
        }
        else
        {
            BattleResultEnd(null);
        }
    }
    #endregion

    void ReleaseAsset()
    {
    }

    void OnDestroy()
    {
        Instance = null;
    }
}

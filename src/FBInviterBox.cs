/*
 * Opens a dialog listing possible inviters and lets the player pick exactly one. Show instantiates
 * the prefab under a parent and Init builds one row per inviter, each with a leader card and the
 * Facebook name and icon. TickDic maps each row's GameID to the row, and SelectTickIdx holds the
 * ticked GameID or -1. The OK button is enabled only while a row is ticked. OK asks for
 * confirmation, sends the choice to the server and, on success, updates the player data, calls the
 * owner's callbacks and closes. Closing plays the scale tween in reverse and destroys the box when
 * the tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using System;

public class FBInviterBox : MonoBehaviour
{
    public GameObject Panel;
    public UILabel Title;
    public UILabel Info;
    public UIGrid uiGrid;
    public UIButton CloseBtn;
    public UIButton CancelBtn;
    public UIButton OKBtn;
    public UILabel CancelBtnLabel;
    public UILabel OKBtnLabel;
    public TweenScale ts;
    public GameObject Blur;


    /// <summary>
    /// Holds the GameID of the ticked row, used as a key into TickDic, not a row position. -1 means
    /// nothing is ticked.
    /// </summary>
    int SelectTickIdx = -1;


    /// <summary>
    /// Overwritten for each row in Init, and SetCard reads it, so it must be set before SetCard is
    /// called for that row.
    /// </summary>
    private Card card = null;

    /// <summary>
    /// Called by SelfDestory just before the box is destroyed.
    /// </summary>
    EventDelegate.Callback CloseBtnCallBack = null;
    public EventDelegate.Callback MsgBoxTweenScaleCallBack = null;
    /// <summary>
    /// The handler currently bound to the tween's finish event. MsgBoxTweenScale and CloseMsgBox
    /// each replace it.
    /// </summary>
    EventDelegate.Callback OntsFinishCB = null;


    public delegate void SetInviterItem(GameObject panel, FBInviter data, Card card);
    /// <summary>
    /// FBInvitePageContents assigns these so a successful choice fills its friend state item and
    /// switches its inviter button.
    /// </summary>
    public SetInviterItem OnSetInviterItem = null;
    public delegate void UpdateMainInviterBtn();
    public UpdateMainInviterBtn OnUpdateMainInviterBtn = null;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so the inviter list must not repeat a GameID.
    /// </summary>
    public Dictionary<int, FBInviterItem> TickDic;
    
    public static FBInviterBox Show(GameObject parent, GameObject panel, Game.GetFBInviter getMsg, EventDelegate.Callback cb = null)
    {
        FBInviterBox mBox = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FBInviterBox") as GameObject).GetComponent<FBInviterBox>();
        mBox.Init(panel, getMsg, cb);
        return mBox;
    }
    
    public void Init(GameObject panel, Game.GetFBInviter getMsg, EventDelegate.Callback cb = null)
    {
        Title.text = CommonData.Instance.TranslatedString(5069201);
        // The <$t> token in the text is replaced with the configured friend level.
        Info.text = CommonData.Instance.TranslatedString(5069202).Replace("<$t>", GameSettings.Instance.FBfriendLV.ToString());

        CancelBtnLabel.text = CommonData.Instance.TranslatedString(5000661);
        OKBtnLabel.text = CommonData.Instance.TranslatedString(5000660);

        Panel = panel;
        CloseBtnCallBack = cb;

        
        // Close and Cancel share CloseMsgBox, so both dismiss the box without sending anything.
        EventDelegate.Add(CloseBtn.onClick, CloseMsgBox);
        EventDelegate.Add(OKBtn.onClick, OnOKBtnClick);
        EventDelegate.Add(CancelBtn.onClick, CloseMsgBox);

        // OK starts disabled with a grey label effect until OnTickBtnClick ticks a row.
        OKBtn.isEnabled = false;
        OKBtnLabel.effectColor = new Color(81.0f / 255.0f, 81.0f / 255.0f, 81.0f / 255.0f);

        TickDic = new Dictionary<int, FBInviterItem>();

        for (int i = 0; i < getMsg._inviterList.Count; i++)
        {
            FBInviterItem mTextItem = NGUITools.AddChild(uiGrid.gameObject, Resources.Load("UILocal/Prefabs/FBInviterItem") as GameObject).GetComponent<FBInviterItem>();
            mTextItem.Init(getMsg._inviterList[i]);
            EventDelegate.Add(mTextItem.TickBtn.onClick, OnTickBtnClick);

            CardButton btn = NGUITools.AddChild(mTextItem.GameIconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            // Every inviter's GameID must exist in _LeaderCardDic, and further down every FBID
            // must exist in the loaded friend info. A missing key throws KeyNotFoundException.
            card = MainUIGeneral.GenerateDefaultCard(getMsg._LeaderCardDic[getMsg._inviterList[i].GameID].InfoID, false);
            card.Level = getMsg._LeaderCardDic[getMsg._inviterList[i].GameID].Level;
            card.ID = getMsg._LeaderCardDic[getMsg._inviterList[i].GameID].CardID;
            card.SurpassTimes = getMsg._LeaderCardDic[getMsg._inviterList[i].GameID].SurpassTimes;
            mTextItem.LeaderCard = card;
            SetCard(btn, getMsg._LeaderCardDic[getMsg._inviterList[i].GameID].AccountID);


            mTextItem.FBName.text = CDaemon<FacebookMediator>.Instance.FBFriendInfoDic[getMsg._inviterList[i].FBID].Name;
            mTextItem.FBIcon.mainTexture = CDaemon<FacebookMediator>.Instance.FBFriendInfoDic[getMsg._inviterList[i].FBID].HeadIcon;

            TickDic.Add(getMsg._inviterList[i].GameID, mTextItem);

        }

        uiGrid.arrangement = UIGrid.Arrangement.Vertical;
        uiGrid.Reposition();

    }


    /// <summary>
    /// The row is the parent of the clicked tick button. Example: nothing ticked, click row 7, and
    /// 7 becomes selected with OK enabled. Click row 9 while 7 is ticked, and 7's tick is cleared
    /// and 9 is selected. Click 9 again, and its tick is cleared, the selection goes back to -1 and
    /// OK stays disabled.
    /// </summary>
    void OnTickBtnClick()
    {
        FBInviterItem tmpInviterItem = UIButton.current.gameObject.transform.parent.gameObject.GetComponent<FBInviterItem>();

        if (SelectTickIdx >= 0 || tmpInviterItem.Data.GameID == SelectTickIdx)
        {
            TickDic[SelectTickIdx].TickIcon.SetActive(false);
            OKBtn.isEnabled = false;
            OKBtnLabel.effectColor = new Color(81.0f / 255.0f, 81.0f / 255.0f, 81.0f / 255.0f);
        }

        if (tmpInviterItem.Data.GameID == SelectTickIdx)
        {
            SelectTickIdx = -1;
        }
        else
        {
            OKBtn.isEnabled = true;
            // A ticked row restores the active (33,69,3) label effect colour on OK.
            OKBtnLabel.effectColor = new Color(33.0f / 255.0f, 69.0f / 255.0f, 3.0f / 255.0f);
            tmpInviterItem.TickIcon.SetActive(true);
            SelectTickIdx = tmpInviterItem.Data.GameID;
        }
    }

    /// <summary>
    /// Shows the shared card field on the button and replaces the default card click with
    /// OnInfoCardClick.
    /// </summary>
    void SetCard(CardButton cardBtn, int accountID)
    {
        if (cardBtn != null)
        {
            CardButton.Property cp = new CardButton.Property();
            cp.card = card;
            cp.enableState = CardEnable.Normal;
            cp.isUsing = false;
            cp.sortType = SortType.Rank;
            cp.accountID = accountID;
            cp.isLockShow = false;
            cardBtn.ShowCardButton(cp, false);
            cardBtn.EnableSurpassPoint(false);
            cardBtn.dontAddCardButtonEvent = true;


            UIButton mCardBtnUIBtn = cardBtn.GetComponent<UIButton>();
            mCardBtnUIBtn.onClick.Clear();
            EventDelegate.Add(mCardBtnUIBtn.onClick, OnInfoCardClick);
        }
    }


    /// <summary>
    /// Opens the card info page for the clicked leader card and hides Panel. OnCardInfoLeave shows
    /// Panel again when that page closes.
    /// </summary>
    void OnInfoCardClick()
    {
        Card card = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;
        int accountID = (int)UIButton.current.gameObject.GetComponent<CardButton>().AccountID;
        UIPageManager.UIPage mUICardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage");
        mUICardInfoPage.GetComponent<UICardInfoPage>().FriendCardInfo(accountID.ToString(), card);
        mUICardInfoPage.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
        Panel.SetActive(false);


    }

    void OnCardInfoLeave()
    {
        Panel.SetActive(true);
    }

    /// <summary>
    /// Rebinds the tween's finish event to OnMsgTSCB and plays forward or in reverse. This replaces
    /// a pending close handler if one is bound.
    /// </summary>
    public void MsgBoxTweenScale(bool b)
    {
        OntsFinishCB = OnMsgTSCB;
        EventDelegate.Set(ts.onFinished, OntsFinishCB);
        if (b)
        {
            ts.PlayForward();
        }
        else
        {
            ts.PlayReverse();
        }
    }

    /// <summary>
    /// Two steps: a confirmation box first, and only its confirm callback registers the reply
    /// handler and sends the chosen GameID and FBID.
    /// </summary>
    private void OnOKBtnClick()
    {
        UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5069203)),
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)), delegate()
            {

                // The ticked row is taken when the user confirms, so the reply handler uses it
                // even if the selection changes while the request is pending.
                FBInviterItem selItem = TickDic[SelectTickIdx];
                GameApp.Instance.MsgHandler.Listener.OnSetFBRespondingInvitations = delegate(WebMsg msg)
                {
                    Game.SetFBRespondingInvitations m = msg as Game.SetFBRespondingInvitations;
                    if (m._result)
                    {                        
                        UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                            CommonData.Instance.TranslatedString(5069205).Replace("<$t>", selItem.Data.Name),
                            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)), delegate()
                            {

                            });

                        if (OnSetInviterItem != null)
                        {
                            OnSetInviterItem(Panel, selItem.Data, selItem.LeaderCard);
                        }

                        Game.GameApp.Instance.SelfData.InviteFBId = selItem.Data.FBID;
                        Game.GameApp.Instance.SelfData.InviteId = selItem.Data.GameID;
                        if (OnUpdateMainInviterBtn != null)
                        {
                            OnUpdateMainInviterBtn();
                        }

                        CloseMsgBox();

                    }
                    else
                    {
                        // Result number 2 gets its own message and every other failure a general
                        // one. The box stays open either way.
                        if (m._resultNum == 2)
                        {
                            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                            CommonData.Instance.TranslatedString(5069108),
                            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)), delegate()
                            {

                            });
                        }
                        else
                        {
                            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                            CommonData.Instance.TranslatedString(5000075),
                            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)), delegate()
                            {

                            });
                        }
                        
                    }
                };

                Game.GameApp.Instance.MsgHandler.SetFBRespondingInvitations(selItem.Data.GameID, selItem.Data.FBID);
            },
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5002114)), delegate()
            {

            }
        );
    }
    /// <summary>
    /// EventDelegate.Set replaces any earlier finish handler, so this reverse tween ends in
    /// SelfDestory and not in OnMsgTSCB.
    /// </summary>
    void CloseMsgBox()
    {
        OntsFinishCB = SelfDestory;
        EventDelegate.Set(ts.onFinished, OntsFinishCB);
        ts.PlayReverse();
    }
    void SelfDestory()
    {
        if (CloseBtnCallBack != null)
        {
            CloseBtnCallBack();
        }
        Destroy(gameObject);
    }
    /// <summary>
    /// Clears the stored handler after the optional callback runs.
    /// </summary>
    void OnMsgTSCB()
    {
        if (MsgBoxTweenScaleCallBack != null)
        {
            MsgBoxTweenScaleCallBack();
        }
        OntsFinishCB = null;
    }
}

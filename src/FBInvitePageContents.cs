/*
 * Fills the Facebook invite panel and routes all four of its buttons to one click handler.
 * Initialize decides the top area from whether the player already has an inviter. If there is
 * none, the friend state item is hidden, and at level 10 or above the inviter button is also
 * disabled. If there is one, the inviter button is hidden and the inviter's card is requested from
 * the server. The inviter flow chains Facebook login, loading the friend list and a server
 * request, then opens FBInviterBox. That box writes back through UpdateMainInviterStater and the
 * friend state item's SetItem. The reward button lists the friend invite table, and the friend
 * state button opens a status box.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;


public class FBInvitePageContents : MonoBehaviour 
{
    /// <summary>
    /// Set by FBInvitePage right after the prefab is added. It is passed on to the friend state
    /// item, FBInviterBox and FBFriendStateBox.
    /// </summary>
    public GameObject Panel;
    public GameObject FBFriendStateItem;

    public GameObject InviterBtn;
    public GameObject InviteBtn;
    public GameObject RewardBtn;
    public GameObject FriendStateBtn;

    public UILabel InfoLabel;
    public UILabel InviteTitleLabel;

    void Start()
    {
        // Start runs after the code that created this object finishes, so Panel has already been
        // assigned when Initialize uses it.
        Initialize();
    }

    void Initialize()
    {
        InfoLabel.text = CommonData.Instance.TranslatedString(5069001);
        InviteTitleLabel.text = CommonData.Instance.TranslatedString(5069002);

        // An empty InviteFBId means the player has not chosen an inviter yet.
        if (Game.GameApp.Instance.SelfData.InviteFBId == string.Empty || Game.GameApp.Instance.SelfData.InviteFBId == string.Empty)
        {
            // Below level 10 the inviter button stays usable. From level 10 it is disabled and its
            // label gets a grey (81,81,81) effect colour.
            if (Game.GameApp.Instance.SelfData.Level >= 10)
            {
                InviteTitleLabel.text = CommonData.Instance.TranslatedString(5069009);
                InviterBtn.GetComponent<UIButton>().isEnabled = false;
                InviterBtn.transform.FindChild("Label").GetComponent<UILabel>().effectColor = new Color(81.0f / 255.0f, 81.0f / 255.0f, 81.0f / 255.0f);

            }
            FBFriendStateItem.SetActive(false);
        }
        else
        {
            InviterBtn.SetActive(false);
            // The reply handler is stored on the shared listener before the request goes out, and
            // it replaces any handler assigned earlier.
            Game.GameApp.Instance.MsgHandler.Listener.OnGetFBMainInviter = delegate(WebMsg msg)
            {
                Game.GetFBMainInviter GetMainInviterMsg = msg as Game.GetFBMainInviter;

                // Builds a default card from the reply's InfoID, then copies level, card ID and
                // surpass count onto it before it is shown in the friend state item.
                Game.Card card = MainUIGeneral.GenerateDefaultCard(GetMainInviterMsg._card.InfoID, false);
                card.Level = GetMainInviterMsg._card.Level;
                card.ID = GetMainInviterMsg._card.CardID;
                card.SurpassTimes = GetMainInviterMsg._card.SurpassTimes;
                FBFriendStateItem.GetComponent<FBFriendStateItem>().SetItem(Panel, GetMainInviterMsg._inviterValue, card);
            };
            Game.GameApp.Instance.MsgHandler.GetFBMainInviter();
        }

        // The first two buttons show different texts when Facebook is logged in with a stored FBId
        // than when it is not. The course keys stay the same.
        if (CDaemon<FacebookMediator>.Instance.IsFBLogin
            && (Game.GameApp.Instance.SelfData.FBId != string.Empty || Game.GameApp.Instance.SelfData.FBId != string.Empty))
        {
            SetupBtn(InviterBtn, 5069006, "FBInviter");
            SetupBtn(InviteBtn, 5069003, "FBInvite");
        }
        else
        {
            SetupBtn(InviterBtn, 5069012, "FBInviter");
            SetupBtn(InviteBtn, 5069011, "FBInvite");
        }
        SetupBtn(RewardBtn, 5069004, "FBInviteReward");
        SetupBtn(FriendStateBtn, 5069005, "FBFriendState");
    }

    /// <summary>
    /// Switches between the inviter button and the friend state item, using the same
    /// empty-InviteFBId test as Initialize. FBInviterBox calls this after it stores a new inviter.
    /// </summary>
    public void UpdateMainInviterStater()
    {
        if (Game.GameApp.Instance.SelfData.InviteFBId == string.Empty || Game.GameApp.Instance.SelfData.InviteFBId == string.Empty)
        {
            InviterBtn.SetActive(true);
            FBFriendStateItem.SetActive(false);
        }
        else
        {
            InviterBtn.SetActive(false);
            FBFriendStateItem.SetActive(true);
        }
    }

    public void OnBtnClicked()
    {
        // SetupBtn binds every button to this handler, and UIButton.current tells which button was
        // clicked.
        GameObject source = UIButton.current.gameObject;
        if (source == InviterBtn)
        {
            // The reply handler is registered first, because both the logged-in path and the login
            // path below end in GetFBInviter.
            Game.GameApp.Instance.MsgHandler.Listener.OnGetFBInviter = delegate(WebMsg msg)
            {
                Game.GetFBInviter GetInviterMsg = msg as Game.GetFBInviter;
                if (GetInviterMsg._result)
                {
                    // The box opens only when the stored FBId matches the Facebook user who is
                    // logged in now. Any other case starts a new Facebook login.
                    if (Game.GameApp.Instance.SelfData.FBId != string.Empty || Game.GameApp.Instance.SelfData.FBId != string.Empty)
                    {
                        if (CDaemon<FacebookMediator>.Instance.IsFBLogin 
                            && Game.GameApp.Instance.SelfData.FBId == CDaemon<FacebookMediator>.Instance.userID)
                        {
                            
                            FBInviterBox mFBInviterBox = FBInviterBox.Show(this.gameObject, Panel, GetInviterMsg);
                            mFBInviterBox.OnSetInviterItem = FBFriendStateItem.GetComponent<FBFriendStateItem>().SetItem;
                            mFBInviterBox.OnUpdateMainInviterBtn = UpdateMainInviterStater;
                        }
                        else
                        {
                            CDaemon<FacebookMediator>.Instance.CallFBLogin(true);
                        }
                    }
                    else
                    {
                        CDaemon<FacebookMediator>.Instance.CallFBLogin(true);
                    }
                    
                }
                else
                {
                    // If the server reports failure, a notice box with a single button is shown
                    // and nothing else changes.
                    UIMessageBox.Show(
                    Main.Instance.topFrame.PagePanel,
                    MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                    CommonData.Instance.TranslatedString(5069204),
                    MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
                    delegate()
                    {
                    });
                }
            };

            if (CDaemon<FacebookMediator>.Instance.IsFBLogin)
            {
                // The friend list is loaded before the inviter list is requested, because
                // FBInviterBox reads each inviter's name and icon from the loaded friend info.
                CDaemon<FacebookMediator>.Instance.OnLoadingFriendInfo = delegate()
                {
                    Game.GameApp.Instance.MsgHandler.GetFBInviter();
                };
                CDaemon<FacebookMediator>.Instance.GetFriendInfo();
            }
            else
            {
                // When not logged in, the flow logs in first. Only a success state relabels the
                // buttons and continues with the same friend-info-then-request chain. Other states
                // do nothing.
                CDaemon<FacebookMediator>.Instance.OnLoginCallBack = delegate (FacebookMediator.LoginState state, string msg)
                {
                    if (state == FacebookMediator.LoginState.success)
                    {
                        SetupBtn(InviterBtn, 5069006, "FBInviter");
                        SetupBtn(InviteBtn, 5069003, "FBInvite");
                        CDaemon<FacebookMediator>.Instance.OnLoadingFriendInfo = delegate()
                        {
                            Game.GameApp.Instance.MsgHandler.GetFBInviter();
                        };
                        CDaemon<FacebookMediator>.Instance.GetFriendInfo();
                    }
                };
                CDaemon<FacebookMediator>.Instance.CallFBLogin(true);
            }
        }
        else if (source == InviteBtn)
        {
            Invite();
        }
        else if (source == RewardBtn)
        {
            UIDragMsgBox mInviteRewardMsgBox = UIDragMsgBox.Show(this.gameObject, CommonData.Instance.TranslatedString(5069004));

            // Adds one row per entry in FriendInviteTable, in the order its Keys are enumerated.
            List<int> keys = new List<int>(CommonData.Instance.FriendInviteTable.Data.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                FBInviteRewardItem mTextItem = NGUITools.AddChild(mInviteRewardMsgBox.uiGrid.gameObject, Resources.Load("UILocal/Prefabs/FBInviteRewardItem") as GameObject).GetComponent<FBInviteRewardItem>();
                mTextItem.Title.text = CommonData.Instance.TranslatedString(CommonData.Instance.FriendInviteTable.Data[keys[i]].m_Content);
                for (int j = 0; j < CommonData.Instance.FriendInviteTable.Data[keys[i]].rewardCount; j++)
                {
                    // A slot whose reward type is 0 gets an empty count and no texture. Other
                    // slots show the count and the reward's texture.
                    if (CommonData.Instance.FriendInviteTable.Data[keys[i]].m_RewardType[j] != 0)
                    {
                        mTextItem.ItemCount[j].text = CommonData.Instance.FriendInviteTable.Data[keys[i]].m_RewardCount[j].ToString();
                        CommonData.Instance.RewardToTexture(mTextItem.ItemPos[j], (CommonData.RewardType)CommonData.Instance.FriendInviteTable.Data[keys[i]].m_RewardType[j], CommonData.Instance.FriendInviteTable.Data[keys[i]].m_RewardID[j]);
                    }
                    else
                    {
                        mTextItem.ItemCount[j].text = string.Empty;
                    }
                }

            }


            mInviteRewardMsgBox.uiGrid.arrangement = UIGrid.Arrangement.Vertical;
            // In NGUI a maxPerLine of 0 means no limit per line, so the rows form one vertical
            // column.
            mInviteRewardMsgBox.uiGrid.maxPerLine = 0; 
            mInviteRewardMsgBox.uiGrid.Reposition();

        }
        else if (source == FriendStateBtn)
        {
            FBFriendStateBox.Show(this.gameObject, Panel);
        }
    }

    private void Invite()
    {
        // Only the exact string "success" reports the invited friend IDs to the server. Any other
        // result is ignored.
        CDaemon<FacebookMediator>.Instance.OnFriendAppRequest = delegate(string errorLog)
        {
            if (errorLog == "success")
            {
                Game.GameApp.Instance.MsgHandler.CallFBFriend(CDaemon<FacebookMediator>.Instance.GetInviteFriendID);
            }
            else
            {
            }
        };
        // Uses the same login-and-FBId test as Initialize. Otherwise it logs in first and opens
        // the friend selector only after a successful login.
        if (CDaemon<FacebookMediator>.Instance.IsFBLogin
            && (Game.GameApp.Instance.SelfData.FBId != string.Empty || Game.GameApp.Instance.SelfData.FBId != string.Empty))
        {
            CDaemon<FacebookMediator>.Instance.CallAppRequestAsFriendSelector();
        }
        else
        {
            CDaemon<FacebookMediator>.Instance.OnLoginCallBack = delegate(FacebookMediator.LoginState state, string msg)
            {
                if (state == FacebookMediator.LoginState.success)
                {
                    SetupBtn(InviterBtn, 5069006, "FBInviter");
                    SetupBtn(InviteBtn, 5069003, "FBInvite");
                    CDaemon<FacebookMediator>.Instance.CallAppRequestAsFriendSelector();
                }
            };
            CDaemon<FacebookMediator>.Instance.CallFBLogin(true);
        }
    }



    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
    }
    /// <summary>
    /// Clearing onClick before adding OnBtnClicked keeps the handler from being added twice when
    /// buttons are set up again after login.
    /// </summary>
    private void SetupBtn(GameObject button, string text, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
        MainUIGeneral.AddCourseButton(button, "NotifyConfig", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);

        UIButton mBtn = button.GetComponent<UIButton>();
        mBtn.onClick.Clear();
        EventDelegate.Add(mBtn.onClick, OnBtnClicked);
    }
}

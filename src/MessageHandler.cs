/*
 * Wraps one game web API so callers can send request messages and get their parsed replies, and
 * turns server error codes into dialogs. Every request passes through _SendMsg, which stamps a
 * serial number and stores the reply handler on the message, then through SendMsg to the UI or
 * non-UI request path of the web API. Each reply goes through _ProcessReceiveMsg, which fills the
 * message and its ErrorCode; the per-request handler then either updates player data and notifies
 * the listener or hands the message to HandleErrors. Network and logical failures are held in a
 * shared resend list that one dialog can replay. The constructor must run first, because every
 * request and every property that forwards to the web API uses the instance it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MiniJSON;

public partial class MessageHandler
{
    /// <summary>
    /// Receives the parsed replies from the per-request handlers below. The constructor assigns a
    /// new instance again, so this initializer's object is replaced.
    /// </summary>
    MsgListener _Listener = new MsgListener();

    /// <summary>
    /// Created and initialized in the constructor; the request methods and the forwarding
    /// properties below all depend on it.
    /// </summary>
    WebAPI _WebAPI;
    /// <summary>
    /// Messages waiting for the user to choose resend. Shared by the Network and Logical/Unknown
    /// branches of HandleErrors; it is emptied only when resend runs.
    /// </summary>
    List<WebMsg> _resend_msg_list = new List<WebMsg>();

    /// <summary>
    /// Incremented before each use, so the first message sent gets serial number 1.
    /// </summary>
    long _SerialCount = 0;
    public bool HandleErrorByCallback = false; ///如果该interrupt错误，处理自定义的事件。

    public static List<int> OpenTimeLevelGroupList = new List<int>();

    private MessageHandler.ErrorDialogDelegate _ShowErrorDialog;
    /// <summary>
    /// Resolved through the game app rather than a static field, so it returns whichever handler
    /// the app currently holds.
    /// </summary>
    public static MessageHandler Instance
    {
        get { return Game.GameApp.Instance.MsgHandler; }
    }
    public MsgListener Listener
    {
        get { return _Listener; }
    }

    /// <summary>
    /// Set only by handleQueryTimes, which the constructor registers with the web API.
    /// </summary>
    public double QueryTimes { get; private set; }

    public WebAPI.ConnectionAction ShowConnectingDialog
    {
        get { return _WebAPI.ShowConnectingDialog; }
        set { _WebAPI.ShowConnectingDialog = value; }
    }
    public WebAPI.ConnectionAction HideConnectingDialog
    {
        get { return _WebAPI.HideConnectingDialog; }
        set { _WebAPI.HideConnectingDialog = value; }
    }
    public ErrorDialogDelegate ShowErrorDialog
    {
        get { return _ShowErrorDialog; }
        set { _ShowErrorDialog = value; }
    }
    public string BaseURL
    {
        get { return _WebAPI.BaseURL; }
        set { _WebAPI.BaseURL = value; }
    }
    
    /// <summary>
    /// double.Parse throws a FormatException on text that is not a number and an
    /// ArgumentNullException on null, so the web API's callback sees any malformed value as an
    /// exception.
    /// </summary>
    private void handleQueryTimes(string times)
    {
        this.QueryTimes = double.Parse(times);
    }
    
    ///<summary>参数postData不够时，可通过WebMsg(postData)方法加数据</summary>
    public void Send(string action, object postData = null, Action<string> callback = null, bool useUI = true)
    {
        // A string is taken as ready-made JSON. A dictionary is serialized directly. Anything
        // else, such as an anonymous object, is first turned into a dictionary. A null postData
        // falls into the last branch.
        string postJson = postData is string ? postData.ToString() :
                          postData is IDictionary ? Json.Serialize(postData) :
                          Json.Serialize(ObjectHelper.ObjectToDictionary(postData));
        // Wraps the caller's string callback in a WebMsg callback. The outer Send calls it on
        // failure only when HandleErrorByCallback is set, and then a null caller callback means
        // the error is dropped. For example, ResumeGameLog passes no callback: with
        // HandleErrorByCallback true its errors vanish, and with it false the outer Send calls
        // HandleErrors.
        Action<WebMsg> webCallback = msg =>
        {
            if (callback == null) return;
            if (msg.ErrorCode != ErrorCode.None)
            {
                HandleErrors(msg);
                return;
            }
            callback(msg.resultJson);
        };
        Send(new WebMsg(action, postJson), webCallback, useUI);
    }
    /// <summary>
    /// On failure the callback gets the message only when HandleErrorByCallback is set. Otherwise
    /// HandleErrors runs, except for the "response_check" action, whose failures are left
    /// unreported.
    /// </summary>
    public void Send(WebMsg msg, Action<WebMsg> callback = null, bool useUI = true)
    {
        _SendMsg(msg, (webServiceResult) =>
                        {
                            WebMsg resultMsg = _ProcessReceiveMsg(webServiceResult);
                            if (resultMsg.ErrorCode == ErrorCode.None)
                            {
                                if (callback != null)
                                    callback(resultMsg);
                            }
                            else if (HandleErrorByCallback && callback != null)
                                callback(resultMsg);
                            else if (msg.ActionUrl != "response_check") 
                                HandleErrors(resultMsg);
                        }, useUI);
    }
    
    /// <summary>
    /// Public, and leaves the serial number alone, so the resend action can replay a queued message
    /// without renumbering it.
    /// </summary>
    public void SendMsg(WebMsg msg, Action<WebService.CWebServiceResult> callback, bool useUI = true)
    {
        if (useUI)
            _WebAPI.RequestWithUI(msg, callback);
        else
            _WebAPI.Request(msg, callback);
    }
    /// <summary>
    /// Storing the callback on the message is what lets HandleErrors resend it later with the same
    /// reply handler.
    /// </summary>
    private void _SendMsg(WebMsg msg, Action<WebService.CWebServiceResult> callback, bool useUI = true)
    {
        msg.SerialNo = ++_SerialCount;
        msg.Callback = callback;

        SendMsg(msg, callback, useUI);
    }
    
    /// <summary>
    /// The reply is matched back to its request through userData[0], which has to be the WebMsg
    /// that was sent. resultJson is filled before the error check, so even a network failure
    /// carries the raw text.
    /// </summary>
    private WebMsg _ProcessReceiveMsg(WebService.CWebServiceResult rslt)
    {
        WebMsg msg = rslt.userData[0] as WebMsg;
        msg.resultJson = rslt.jsonValue.ToString();
        if (rslt.IsError)
        {
            msg.ErrorCode = ErrorCode.Network;
        }
        else if (msg.UseJsonValue)
        {
            // JSON-value messages read themselves from the parsed value, and a missing "errorcode"
            // key counts as 0.
            msg.Read(rslt.jsonValue);
            int intErrorCode = rslt.jsonValue.Get<int>("errorcode", 0);
            msg.ErrorCode = (ErrorCode)intErrorCode;
        }
        else
        {
            // Other messages are filled through the serializer over the JSON object. The error
            // code starts at 0 before the serializer reads it.
            GLib.GUtJsSerializeRead serializer = new GLib.GUtJsSerializeRead(rslt.jsonObject);
            msg.Serialize(serializer);
            int intErrorCode = 0;
            serializer.Serialize("errorcode", ref intErrorCode);
            msg.ErrorCode = (ErrorCode)intErrorCode;
        }
        Console.Write("...\n");
        return msg;
    }
    
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void TestErrorDialog()
    {

    }

    /// <summary>
    /// Only the Session, Logical/Unknown, Version and Network codes do anything here. Any other
    /// code, including None, returns silently, and no branch does anything when ShowErrorDialog is
    /// null.
    /// </summary>
    public void HandleErrors(WebMsg msg)
    {
        ErrorCode ecode = msg.ErrorCode;

        // Copies the queue and clears it before sending. A resent message that fails again
        // therefore starts a fresh queue, finds the count back at 1, and opens a new dialog.
        Action resend = () =>
        {
            WebMsg[] resend_list_arr = new WebMsg[_resend_msg_list.Count];
            _resend_msg_list.CopyTo(resend_list_arr);
            _resend_msg_list.Clear();
            foreach (WebMsg each_msg in resend_list_arr)
            {
                SendMsg(each_msg, each_msg.Callback, true);
            }
        };
        // Session failures offer only the way back to login and are never queued for resend.
        if (ecode == ErrorCode.Session)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5000073);
            info.okString = CommonData.Instance.TranslatedString(5000014);

            if (this.ShowErrorDialog != null)
                this.ShowErrorDialog(info, Game.GameApp.Instance.BackToLogin);
        }
        else if (ecode == ErrorCode.Logical || ecode == ErrorCode.Unknown)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5000075);
            info.okString = CommonData.Instance.TranslatedString(5000024);
            info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

            // Every failed message is queued, but only the first one opens the dialog. Later
            // failures during the same outage wait in the queue, and resend replays them all
            // together. The message is queued only when a dialog can be shown.
            if (this.ShowErrorDialog != null)
            {
                _resend_msg_list.Add(msg);
                if (_resend_msg_list.Count == 1)
                    this.ShowErrorDialog(info, resend, Game.GameApp.Instance.BackToLogin);
            }
        }
        else if (ecode == ErrorCode.Version)
        {
            // Version texts come from TranslatedLocalString rather than TranslatedString, and
            // confirming opens the app page before returning to login.
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedLocalString(14);
            info.infomation = CommonData.Instance.TranslatedLocalString(15);
            info.okString = CommonData.Instance.TranslatedLocalString(16);
            if (this.ShowErrorDialog != null)
                this.ShowErrorDialog(info, ShowAppPageAndBackToLogin);
        }
        else if (ecode == ErrorCode.Network)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5000076);
            info.infoPivot = UIWidget.Pivot.Left; ;
            info.okString = CommonData.Instance.TranslatedString(5000024);
            info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

            // Same queueing as the Logical branch: when a second network failure arrives while the
            // dialog is open, the count reaches 2, so no new dialog opens and the message is
            // replayed with the first.
            if (this.ShowErrorDialog != null)
            {
                _resend_msg_list.Add(msg);
                if (_resend_msg_list.Count == 1)
                    this.ShowErrorDialog(info, resend, Game.GameApp.Instance.BackToLogin);
            }
        }
    }

    private void ShowAppPageAndBackToLogin() //version failed show app page
    {
        Game.GameApp.Instance.ShowAppPage();
        Game.GameApp.Instance.BackToLogin();
    }

    #region Login

    /// <summary>
    /// The online-time sync is sent before the logout request and before the cookies are cleared,
    /// and it is skipped while the app is quitting. The logout request goes straight to
    /// CWebService, so it gets no serial number and no error handling.
    /// </summary>
    public void Logout()
    {
        if (!CDaemon.isQuitting)
        {
            OnSyncOnlineTimes(null);
        }
        WebService.CWebService.Request("login/logout", string.Empty, string.Empty, null);
        CWebCommon.ClearCookies();
        Pvp.type = Pvp.PvpType.None;
        Pvp.LeaveType = 0;
    }

    public void LeaveGameLog()
    {
        WebService.CWebService.Request("login/leavegamelog", string.Empty, string.Empty, null);
    }

    public void ResumeGameLog()
    {
        // Sent without a callback and without the connecting UI.
        MessageHandler.Instance.Send("login/resumeGameLog",new { ip = UnityEngine.Network.player.ipAddress, mid = Game.GameApp.Instance.GetMachineID() } ,null, false);
    }
    #endregion

    #region Character

    public void GetPlayer(int detail)
    {
        Game.GetPlayerMsg msg = new Game.GetPlayerMsg();
        msg.detail = detail;
        msg.ip = UnityEngine.Network.player.ipAddress;
        msg.mid = Game.GameApp.Instance.GetMachineID();
        _SendMsg(msg, _GetPlayerResponse);
    }
    /// <summary>
    /// Handler for GetPlayer and for a successful CreatePlayer. An existing player loads its data
    /// with the requested detail level, loads its guild only when the guild list is not empty, and
    /// always loads its member data. A new account only has its ID stored. The listener is told in
    /// both cases.
    /// </summary>
    private void _GetPlayerResponse(WebService.CWebServiceResult rslt)
    {
        Game.GetPlayerMsg msg = _ProcessReceiveMsg(rslt) as Game.GetPlayerMsg;
        if (msg.ErrorCode == ErrorCode.None)
        {
            if (msg.m_Exists)
            {
                Game.GameApp.Instance.SelfData.DeserializeFromJson(msg.m_Data, msg.detail);

                if (msg.m_Guild.list.Count > 0)
                {
                    Game.GameApp.Instance.SelfData.DeserializeGuildFromJson(msg.m_Guild);
                }
                Game.GameApp.Instance.SelfData.DeserializeGuildMemberFromJson(msg.m_Member);
            }
            else
                Game.GameApp.Instance.SelfData.Account = msg.m_ID;

            Listener.OnPlayerEnter(msg);
        }
        else if (HandleErrorByCallback)
            Listener.OnPlayerEnter(msg);

        else
            HandleErrors(msg);

    }

    public void CreatePlayer(string name, int type,string initType)
    {
        Game.CreatePlayerMsg msg = new Game.CreatePlayerMsg();
        msg.m_Username = name;
        msg.m_Type = type;
        msg.m_InitType = initType;
        _SendMsg(msg, _CreatePlayerResponse);
    }

    /// <summary>
    /// A successful creation is followed at once by GetPlayer(0), so the listener learns of it
    /// through OnPlayerEnter. OnCreatePlayerResult is called only for failures when
    /// HandleErrorByCallback is set.
    /// </summary>
    private void _CreatePlayerResponse(WebService.CWebServiceResult rslt)
    {
        Game.CreatePlayerMsg msg = _ProcessReceiveMsg(rslt) as Game.CreatePlayerMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            GetPlayer(0);
        }
        else if (HandleErrorByCallback)
            Listener.OnCreatePlayerResult(msg);
        else
            HandleErrors(msg);
    }

    public void PlayerRename(string newName)
    {
        Game.PlayerRenameMsg msg = new Game.PlayerRenameMsg();
        msg.m_inName = newName;

        _SendMsg(msg, _PlayerRenameResponse);
    }

    /// <summary>
    /// An empty name and negative gold or counter values in the reply are treated as "unchanged"
    /// and skipped. The listener is called in every branch, and HandleErrors is never used here.
    /// </summary>
    private void _PlayerRenameResponse(WebService.CWebServiceResult rslt)
    {
        Game.PlayerRenameMsg msg = _ProcessReceiveMsg(rslt) as Game.PlayerRenameMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            if (string.Empty != msg.m_outName) {
                Game.PlayerData.Instance.Name = msg.m_outName;
            }
            if (0 <= msg.m_GoldCoin) {
                Game.PlayerData.Instance.GoldCoin = msg.m_GoldCoin;
            }
            if (0 <= msg.m_Times) {
                Game.PlayerData.Instance.miscCount[0] = msg.m_Times;
            }

            Listener.OnPlayerRename(msg);
        }
        else if (HandleErrorByCallback)
            Listener.OnPlayerRename(msg);

        else
            Listener.OnPlayerRename(msg);

    }

    #endregion
    #region Expedition

    public void SendExpeditionUseBuff(int BuffID, string CardID)
    {
        Game.ExpeditionUseBuff msg = new Game.ExpeditionUseBuff();
        msg.m_buff_id = BuffID;
        msg.m_TargetCardID = CardID;
        _SendMsg(msg, _SendExpeditionUseBuff);
    }
    /// <summary>
    /// Only a successful reply reaches the listener. A failed reply goes neither to the listener
    /// nor to HandleErrors, whatever HandleErrorByCallback is set to.
    /// </summary>
    public void _SendExpeditionUseBuff(WebService.CWebServiceResult rslt)
    {
        Game.ExpeditionUseBuff msg = _ProcessReceiveMsg(rslt) as Game.ExpeditionUseBuff;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnSendExpeditionUseBuff(msg);
        }
    }

    public void SendExpeditionCardState(List<string> cardID, List<int> cardInfoID, List<int> cardState, List<int> cardMaxState, List<string> opponentsID, List<int> opponentsHp, int level, int killCount, int maxCombo)
    {
        Game.SendExpeditionCardStateMsg msg = new Game.SendExpeditionCardStateMsg();
        msg.m_CardID = cardID;
        msg.m_CardInfoID = cardInfoID;
        msg.m_State = cardState;
        msg.m_MaxState = cardMaxState;
        msg.m_OpponentsID = opponentsID;
        msg.m_OpponentsHp = opponentsHp;
        msg.m_Level = level;
        msg.m_killCount = killCount;
        msg.m_maxCombo = maxCombo;
        _SendMsg(msg, _SendExpeditionCardStateResponse);
    }
    /// <summary>
    /// Failures always go to HandleErrors, whatever HandleErrorByCallback is set to.
    /// </summary>
    private void _SendExpeditionCardStateResponse(WebService.CWebServiceResult rslt)
    {
        Game.SendExpeditionCardStateMsg msg = _ProcessReceiveMsg(rslt) as Game.SendExpeditionCardStateMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnSendExpeditionCardState(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }
    #endregion

    public void GetStamina()
    {
        Game.GetStaminaMsg msg = new Game.GetStaminaMsg();
        _SendMsg(msg, _GetStamina);
    }

    private void _GetStamina(WebService.CWebServiceResult rslt)
    {
        Game.GetStaminaMsg msg = _ProcessReceiveMsg(rslt) as Game.GetStaminaMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnGetStamina(msg);
        }
        else if (HandleErrorByCallback)
            Listener.OnGetStamina(msg);
        else
            HandleErrors(msg);
    }

    public void BindFbUser(string userId, string accessToken, Action<WebMsg> callback)
    {
        Game.BindFbUserMsg msg = new Game.BindFbUserMsg();
        msg.userId = userId;
        msg.accessToken = accessToken;
        // The caller's callback is invoked without a null check, so it must be supplied.
        _SendMsg(msg, (rslt) =>
        {
            Game.BindFbUserMsg faceBookLogin_msg = _ProcessReceiveMsg(rslt) as Game.BindFbUserMsg;
            if (faceBookLogin_msg.ErrorCode == ErrorCode.None)
                callback(faceBookLogin_msg);
            else if (HandleErrorByCallback)
                callback(faceBookLogin_msg);
            else
                HandleErrors(faceBookLogin_msg);
        });
    }

    public void BindGameCenterUserMsg(string GameCenterID)
    {
        Game.BindGameCenterUserMsg msg = new Game.BindGameCenterUserMsg();
        msg.gameCenterID = GameCenterID;
        _SendMsg(msg, _BindGameCenterUserMsg);
    }
    private void _BindGameCenterUserMsg(WebService.CWebServiceResult rslt)
    {
        Game.BindGameCenterUserMsg msg = _ProcessReceiveMsg(rslt) as Game.BindGameCenterUserMsg;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnBindGameCenterUserMsg(msg);
        }
        else if (HandleErrorByCallback)
            Listener.OnBindGameCenterUserMsg(msg);
        else
            HandleErrors(msg);
    }

    public void ShareToFB(int questID, Action<WebMsg> callback)
    {
        Game.ShareToFBMsg msg = new Game.ShareToFBMsg();
        msg.questID = questID;
        // As in BindFbUser, callback is required and is invoked without a null check.
        _SendMsg(msg, (rslt) =>
        {
            Game.ShareToFBMsg shareToFB_msg = _ProcessReceiveMsg(rslt) as Game.ShareToFBMsg;
            if (shareToFB_msg.ErrorCode == ErrorCode.None)
                callback(shareToFB_msg);
            else if (HandleErrorByCallback)
                callback(shareToFB_msg);
            else
                HandleErrors(shareToFB_msg);
        });
    }

    public void ValidateName(string username, Action<WebMsg> callback)
    {
        Game.ValidateNameMsg msg = new Game.ValidateNameMsg();
        msg.m_Username = username;
        // Any exception thrown while processing the reply or inside the callback is caught and
        // only written to the console.
        _SendMsg(msg, (rslt) =>
        {
            try
            {
                Game.ValidateNameMsg validateName_msg = _ProcessReceiveMsg(rslt) as Game.ValidateNameMsg;
                if (validateName_msg.ErrorCode == ErrorCode.None)
                    callback(validateName_msg);
                else if (HandleErrorByCallback)
                    callback(validateName_msg);
                else
                    HandleErrors(validateName_msg);
            }
            catch { Console.Write("hello"); }
        });
    }

    /// <summary>
    /// Sent without the connecting UI. Failures are only logged and never reach HandleErrors, so
    /// Logout can call this without risking an error dialog.
    /// </summary>
    public void OnSyncOnlineTimes(Action<WebMsg> callback = null)
    {
        Game.SyncOnlineTimesMsg msg = new Game.SyncOnlineTimesMsg();
        msg.m_start = Game.PlayerData.Instance.CumulativeStart;
        _SendMsg(msg, (rslt) =>
        {
            Game.SyncOnlineTimesMsg syncOnlineTimes_msg = _ProcessReceiveMsg(rslt) as Game.SyncOnlineTimesMsg;

            if (syncOnlineTimes_msg.ErrorCode == ErrorCode.None) {
                Game.PlayerData.Instance.CumulativeStart = msg.m_start;
                Game.PlayerData.Instance.CumulativeTimes = msg.m_total;

                if (callback != null)
                    callback(syncOnlineTimes_msg);
            }
            else if (HandleErrorByCallback) {
                if (callback != null)
                    callback(syncOnlineTimes_msg);
            }
            else
                Debug.Log(string.Format("SyncOnlineTimes error {0}!!", syncOnlineTimes_msg.ErrorCode.ToString()));

        }, false);
    }

    public void GetChatID(Action<WebMsg> callback = null)
    {
        Game.GetChatSidMsg msg = new Game.GetChatSidMsg();
        _SendMsg(msg, (rslt) =>
        {
            Game.GetChatSidMsg getChatID_msg = _ProcessReceiveMsg(rslt) as Game.GetChatSidMsg;

            if (getChatID_msg.ErrorCode == ErrorCode.None)
            {
                // Stores the serial ID that GetChatInfo and SendChatInfo later send as their
                // starting point.
                Game.PlayerData.Instance.LastChatSerialID = getChatID_msg.m_serialID;

                if (callback != null)
                    callback(getChatID_msg);
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                    callback(getChatID_msg);
            }
            else
                HandleErrors(getChatID_msg);

        });
    }

    /// <summary>
    /// Sent without the connecting UI, and failures are only logged. Each call asks for chat
    /// entries starting from the stored LastChatSerialID.
    /// </summary>
    public void GetChatInfo()
    {
        Game.GetChatMsg msg = new Game.GetChatMsg();
        msg.m_serialID = Game.PlayerData.Instance.LastChatSerialID;
        _SendMsg(msg, (rslt) =>
        {
            Game.GetChatMsg getChatInfo_msg = _ProcessReceiveMsg(rslt) as Game.GetChatMsg;
            
            if (getChatInfo_msg.ErrorCode == ErrorCode.None) {
                if (Game.PlayerData.Instance.ChatBox == null)
                    Game.PlayerData.Instance.ChatBox = new Dictionary<long, List<ChatInfo>>();
                Dictionary<long, List<ChatInfo>> chatBox = Game.PlayerData.Instance.ChatBox;

                // Each channel's entries are added to that channel's list. Entries from any
                // channel other than world are also copied into the world list, so the world list
                // holds the merged feed.
                foreach (KeyValuePair<int, List<ChatInfo>> pair in msg.m_AllChatInfo) {
                    if (!chatBox.ContainsKey(pair.Key))
                        chatBox.Add(pair.Key, new List<ChatInfo>());
                    chatBox[pair.Key].AddRange(pair.Value);

                    if (pair.Key != (int)ChatInfo.ChannelType.Channel_World) {
                        if (!chatBox.ContainsKey((long)ChatInfo.ChannelType.Channel_World))
                            chatBox.Add((long)(ChatInfo.ChannelType.Channel_World), new List<ChatInfo>());
                        chatBox[(long)ChatInfo.ChannelType.Channel_World].AddRange(pair.Value);
                    }
                }

                // Only chat types 0 and 1 are cleaned. Each list has repeated entries removed
                // using ChatInfo equality, is sorted by serialID, and then loses its oldest
                // entries. For example, with MaxChatCount 50 and 60 entries, RemoveRange removes
                // 60 - 50 - 1 = 9 entries and leaves 51.
                for (int chatType = 0; chatType <= 1;chatType++)
                {
                    if (!chatBox.ContainsKey(chatType))
                        chatBox.Add(chatType, new List<ChatInfo>());
                    List<ChatInfo> chatInfoList = chatBox[chatType].Distinct().OrderBy(x => x.serialID).ToList();

                    if (Game.PlayerData.Instance.MaxChatCount < chatInfoList.Count)
                        chatInfoList.RemoveRange(0, chatInfoList.Count - Game.PlayerData.Instance.MaxChatCount - 1);

                    chatBox[chatType].Clear();
                    chatBox[chatType].AddRange(chatInfoList);
                }

                // The last world entry, the one with the highest serialID after sorting, becomes
                // the new LastChatInfo only when it is newer than the stored serial ID, so the
                // stored value never moves backward.
                if (0 < chatBox[(long)ChatInfo.ChannelType.Channel_World].Count && chatBox[(long)ChatInfo.ChannelType.Channel_World].Last().serialID > Game.PlayerData.Instance.LastChatSerialID)
                {
                    Game.PlayerData.Instance.LastChatInfo = chatBox[(long)ChatInfo.ChannelType.Channel_World].Last();
                    Game.PlayerData.Instance.LastChatSerialID = Game.PlayerData.Instance.LastChatInfo.serialID;
                }

                Listener.OnGetChat(getChatInfo_msg);
            }
            else if (HandleErrorByCallback)
                Listener.OnGetChat(getChatInfo_msg);
            else
                Debug.Log(string.Format("GetChatInfo error {0}!!", getChatInfo_msg.ErrorCode.ToString()));
        }, false);
    }

    public void SendChatInfo(string content, ChatInfo.ChannelType type, Action<WebMsg> callback = null)
    {
        Game.SendChatMsg msg = new Game.SendChatMsg();
        msg.m_serialID = Game.PlayerData.Instance.LastChatSerialID;
        msg.m_type = (int)type;
        msg.m_content = content;
        _SendMsg(msg, (rslt) =>
        {
            Game.SendChatMsg sendChat_msg = _ProcessReceiveMsg(rslt) as Game.SendChatMsg;

            // Requires both a success code and a true m_result. If the code is None but m_result
            // is false and HandleErrorByCallback is unset, HandleErrors receives ErrorCode.None,
            // which matches no branch, so nothing is shown.
            if (sendChat_msg.ErrorCode == ErrorCode.None && sendChat_msg.m_result) {
                MessageHandler.Instance.sendResponse(true);

                if (Game.PlayerData.Instance.ChatBox == null)
                    Game.PlayerData.Instance.ChatBox = new Dictionary<long, List<ChatInfo>>();
                Dictionary<long, List<ChatInfo>> chatBox = Game.PlayerData.Instance.ChatBox;
                // The world list is created before the loop because the loop appends non-world
                // entries to it unconditionally.
                if (!chatBox.ContainsKey((long)ChatInfo.ChannelType.Channel_World))
                    chatBox.Add((long)ChatInfo.ChannelType.Channel_World, new List<ChatInfo>());
                foreach (KeyValuePair<int, List<ChatInfo>> pair in msg.m_AllChatInfo) {
                    if (!chatBox.ContainsKey(pair.Key))
                        chatBox.Add(pair.Key, new List<ChatInfo>());
                    chatBox[pair.Key].AddRange(pair.Value);

                    if (pair.Key != (int)ChatInfo.ChannelType.Channel_World)
                        chatBox[(long)ChatInfo.ChannelType.Channel_World].AddRange(pair.Value);
                }

                // Same cleanup as GetChatInfo: entries are made unique, sorted by serialID and
                // trimmed to MaxChatCount + 1 for types 0 and 1.
                for (int chatType = 0; chatType <= 1; chatType++) {
                    if (!chatBox.ContainsKey(chatType))
                        chatBox.Add(chatType, new List<ChatInfo>());
                    List<ChatInfo> chatInfoList = chatBox[chatType].Distinct().OrderBy(x => x.serialID).ToList();

                    if (Game.PlayerData.Instance.MaxChatCount < chatInfoList.Count)
                        chatInfoList.RemoveRange(0, chatInfoList.Count - Game.PlayerData.Instance.MaxChatCount - 1);

                    chatBox[chatType].Clear();
                    chatBox[chatType].AddRange(chatInfoList);
                }

                if (0 < chatBox[(long)ChatInfo.ChannelType.Channel_World].Count && chatBox[(long)ChatInfo.ChannelType.Channel_World].Last().serialID > Game.PlayerData.Instance.LastChatSerialID) {
                    Game.PlayerData.Instance.LastChatInfo = chatBox[(long)ChatInfo.ChannelType.Channel_World].Last();
                    Game.PlayerData.Instance.LastChatSerialID = Game.PlayerData.Instance.LastChatInfo.serialID;
                }

                if (callback != null)
                    callback(sendChat_msg);
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                    callback(sendChat_msg);
            }
            else
                HandleErrors(sendChat_msg);
        }, true);
    }

	#region 挑战赛
	public Dictionary<int, long> challengeOpenDic = new Dictionary<int, long>(); 
	public Dictionary<int, int> challengeTimeDic = new Dictionary<int, int>();  

	#endregion

    #region Expedition
    public Dictionary<int, List<LevelData>> levelDataDic = new Dictionary<int, List<LevelData>>();  //副本开放时间
    public List<KingData> kingList = new List<KingData>(); //攻城战国王

    #endregion

    #region Constructor

    /// <summary>
    /// url is passed to the web API, and the query-times callback is registered, before any request
    /// can be sent. Each instance gets its own fresh listener and web API.
    /// </summary>
    public MessageHandler(string url)
    {
        _Listener = new MsgListener();
        _WebAPI = new WebAPI();
        _WebAPI.Initialize(url);
        _WebAPI.SetQueryTimes = handleQueryTimes;
    }
    #endregion

    public static Dictionary<int, KingData> OpenTimeDic = new Dictionary<int, KingData>();
}

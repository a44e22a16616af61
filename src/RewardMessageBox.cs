/*
 * Shows a reward popup for a finished quest or daily reward. When the player's level is above the
 * level passed in, it also runs a level-up sequence after the popup. ShowQuestMessage clones and
 * sizes the popup, and QuestMessage fills it and wires the OK button. Pressing OK shrinks the
 * popup and, through Finish, notifies the InviteRewardPage on QuestPage. The level-up path shows
 * an effect, then a stat summary box, then possibly a one-time unlock box; Invoke timers drive
 * each step, and clicks cancel them with CancelInvoke. The static target and the static flags on
 * FightingFinish are shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class RewardMessageBox : MonoBehaviour
{
    public UILabel title;
    public List<UILabel> infoLabel;
    public List<GameObject> rewardPos;
    public GameObject BtnOk;
    public UISprite backGround;
    public UISprite Floor;
    /// <summary>
    /// Translation IDs passed to TranslatedString. Each index 0–3 pairs with the same index in
    /// RewordIcons, matching the Silver, Gold, Exp and Ticket cases of ShowRewordSprite.
    /// </summary>
    private int[] RewordNames = new int[] { 8000017, 8000018, 5003011, 5040123 };
    public delegate void OnClick();
    public OnClick OnBtnOk;
    public List<Texture> RewordIcons;
    //内部管理数据
    private int questID = 0;
    private int Level = 1;
    private GameObject card;
    private GameObject other;

    // 升级界面初始化
    // 时间相关
    private float lvUpEnableClickTime = 1f; // 点击 LvUp 后，提示框可以点击的时间
    private float lvUpSoundDelay = 0.2f;    // 播放声音的 delay
    private float lvUpLabelSoundDelay = 0f; // 播放礼花乱入的时间点
    /// <summary>
    /// Also sets the unlock-box delay, which is lvUpStayTime - 1, so 2 seconds with the default 3.
    /// </summary>
    private float lvUpStayTime = 3f; // 提示框在界面上的存在时间
    // 不同类型的界面相对应的名称
    private string catagory = "BattleResult";
    private string lvUpBtnName { get { return "LVUp"; } }
    private string lvUpMsgBoxName { get { return "LVUpMsg"; } }
    // 升级界面资源路径
    private string lvUpSFX { get { return "UILocal/SFX/rank_up_in"; } }
    private string lvUpSound { get { return MainUIGeneral.SoundQuest; } }
    private string lvUpLabelSound { get { return "Sound/UI/UI_lv_up"; } } // 先都用战斗内奖励界面的升级
    private GameObject _lvUpSFX;    // 升级提示界面引用
    private UIMessageBox _msgBox;   // 升级详情提示框引用
    private int startLV;    // 升级特效前的等级
    /// <summary>
    /// Filled in Awake with three translated templates. GenerateLVUpString uses index 0 for leading
    /// capacity, 1 for max stamina and 2 for friend count.
    /// </summary>
    private string[] lvUpInfoStr;
    private string staminaRecoverStr;

    private void onLoadComplete(int index)
    {

    }

    private void onLoadError(int index, string error)
    {

    }

    [HideInInspector]
    public GameObject QuestPage;
    /// <summary>
    /// Caches the prefabs and translated templates that QuestMessage and GenerateLVUpString read
    /// later.
    /// </summary>
    private void Awake()
    {
        card = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
        other = Resources.Load("UILocal/Prefabs/QuestRewardBox") as GameObject;
        lvUpInfoStr = new string[] {
            CommonData.Instance.TranslatedString(5000055),//0
            CommonData.Instance.TranslatedString(5000054),//1
            CommonData.Instance.TranslatedString(5000056) //2
        };
        staminaRecoverStr = MainUIGeneral.FormatString(5000057);
    }

    private ABAssetModel assetModel;

    /// <summary>
    /// Static, so it holds the sendTarget from the most recent ShowQuestMessage call. SetUpIcon
    /// reads its RewardItem, so calling QuestMessage directly uses whatever target was set last.
    /// </summary>
    static GameObject target;

    /// <summary>
    /// seq starts at -1 and is raised once to 0, so the popup sits at (0, -40, -250). With baseSize
    /// 80 and seq 0, the background is 480x260, the floor is 440x100 and the OK button sits at y
    /// -65. The popup starts at scale 0.05 so that the tween in QuestMessage can grow it to 1.
    /// </summary>
    public static RewardMessageBox ShowQuestMessage(UIPanel parentPanel, int ID, GameObject page, int Lv, GameObject sendTarget)
    {
        int seq = -1;
        int baseSize = 80;
        target = sendTarget;
        GameObject go = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/RewardMessageBox") as GameObject);
        seq = seq + 1;
        go.transform.localPosition = new Vector3(0, -40 + 40 * (seq), -250);
        go.transform.localScale = Vector3.one * 0.05f;
        RewardMessageBox message = go.GetComponent<RewardMessageBox>();
        message.backGround.transform.localScale = new Vector3(480, 260 + (baseSize * seq), 1);
        message.Floor.transform.localScale = new Vector3(440, 100 + (baseSize * seq), 1);
        message.BtnOk.transform.localPosition = new Vector3(0, -65 - (baseSize * seq), 0);
        message.QuestPage = page;
        message.QuestMessage(ID, Lv);
        return message;
    }

    /// <summary>
    /// Expects QuestPage and the static target to be set already, as ShowQuestMessage does. The
    /// level-up sequence runs only when the current level is strictly greater than Lv: with Lv 4,
    /// level 5 plays it and level 4 does not.
    /// </summary>
    public void QuestMessage(int ID, int Lv)
    {
        questID = ID;   // 用于将此条任务的完成信息发给服务器（每日奖励相当于一条任务）
        Level = Lv;
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        title.text = CommonData.Instance.TranslatedString(506019);

        // 点击每日奖励条后，此界面速度消失
        SetupBtn(BtnOk, "DailyMessage");

        SetUpIcon();

        // 播放升级界面
        if (Game.GameApp.Instance.SelfData.Level > Lv)
        {
            DisplayLVUpSFX();
        }
    }

    //奖励图标实时显示
    void SetUpIcon()
    {
        // Shows one reward using name and icon index 1, the Gold slot in ShowRewordSprite. The
        // amount is copied from the first IconAmounts label of target's RewardItem, and label
        // slots 1 and 2 are cleared.
        GameObject go = NGUITools.AddChild(gameObject, other);
        go.transform.FindChild("titleTexture").transform.localPosition = new Vector3(0, 0, -10);
        UITexture tex = go.transform.FindChild("titleTexture").GetComponent<UITexture>();
        infoLabel[0].text = CommonData.Instance.TranslatedString(RewordNames[1]) + " X " + target.GetComponent<RewardItem>().IconAmounts[0].text;
        tex.mainTexture = RewordIcons[1];
        go.gameObject.transform.parent = rewardPos[0].transform;
        go.gameObject.transform.localPosition = Vector3.zero;
        go.gameObject.transform.localScale = Vector3.one * 0.7f;
        infoLabel[1].text = string.Empty;         //奖励多个物品
        infoLabel[2].text = string.Empty;         //奖励多个物品
    }

    /// <summary>
    /// Does nothing when CardButton is null. order indexes both infoLabel and rewardPos, so it must
    /// be valid in both lists. The clone sends OnCardButtonLongPress to QuestPage after a 0.3
    /// second hold and ends up under rewardPos[order] at scale 0.68.
    /// </summary>
    void ShowRewordCard(GameObject CardButton, int cardID, int order, int amount)
    {
        if (null != CardButton)
        {
            GameObject go = NGUITools.AddChild(gameObject, CardButton);
            infoLabel[order].text = MainUIGeneral.GenerateDefaultCard(cardID, false).Info.Name + " X " + amount;
            UIButtonMessageEx btMsg = go.AddComponent<UIButtonMessageEx>();
            MainUIGeneral.AddDoubleClickPreventer(go);
            btMsg.trigger = UIButtonMessageEx.Trigger.OnRelease;
            btMsg.cancelPressWhenDragging = true;
            btMsg.target = QuestPage;
            btMsg.longPressDuration = 0.3f;
            btMsg.functionName = "OnCardButtonLongPress";
            CardButton card = go.GetComponent<CardButton>();
            CardButton.Property pro = new CardButton.Property();
            pro.card = MainUIGeneral.GenerateDefaultCard(cardID, false);
            pro.enableState = CardEnable.Normal;
            pro.isUsing = false;
            pro.sortType = SortType.Rank;
            pro.isLockShow = false;
            card.ShowCardButton(pro, false);
            card.dontAddCardButtonEvent = true;
            card.cardLV.enabled = false;
            card.cardLVBackGround.enabled = false;
            go.transform.localScale = Vector3.one * 0.68f;
            go.gameObject.transform.parent = rewardPos[order].transform;
            go.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// type picks the index into RewordNames and RewordIcons: Silver 0, Gold 1, Exp 2, Ticket 3.
    /// Ticket is scaled to 0.8 and the others to 0.7. Any other type leaves the clone under this
    /// object with no label, no icon and no new parent.
    /// </summary>
    void ShowRewordSprite(GameObject RewardSprite, Quest.Reward type, int order, int amount)
    {
        GameObject go = NGUITools.AddChild(gameObject, RewardSprite);
        UITexture tex = go.transform.FindChild("titleTexture").GetComponent<UITexture>();
        switch (type)
        {
            case Quest.Reward.Silver:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[0]) + " X " + amount;
                tex.mainTexture = RewordIcons[0];
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;
            case Quest.Reward.Gold:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[1]) + " X " + amount;
                tex.mainTexture = RewordIcons[1];
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;
            case Quest.Reward.Exp:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[2]) + " X " + amount;
                tex.mainTexture = RewordIcons[2];
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;
            case Quest.Reward.Ticket:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[3]) + " X " + amount;
                tex.mainTexture = RewordIcons[3];
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.8f;
                break;
        }
    }

    // 升级特效 ++++++++++++++++
    private void DisplayLVUpSFX()
    {
        string _path = Main.Instance.SFXLanguage(lvUpSFX);
        GameObject sfx = Resources.Load(_path) as GameObject;
        GameObject upSFX = NGUITools.AddChild(gameObject, sfx);
        upSFX.transform.position = Main.Instance.GetBottomPanelPostion();
        Vector3 pos = Vector3.zero;
        pos.z -= 700;
        upSFX.transform.localPosition = pos;

        _lvUpSFX = upSFX;
        // Starts three timers: the label sound at 0 s, the quest sound at 0.2 s, and the click
        // handler at 1 s, so the effect cannot be dismissed at once.
        Invoke("PlayLVUpSound", lvUpSoundDelay);
        Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
        Invoke("AddLVUpUIButtonMessage", lvUpEnableClickTime);
    }
    private void AddLVUpUIButtonMessage()
    {
        // Covers the case where the effect was destroyed before this one-second timer fired.
        if (_lvUpSFX != null)
        {
            MainUIGeneral.AddUIButtonMessage(_lvUpSFX, gameObject, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(_lvUpSFX, catagory, lvUpBtnName);
            MainUIGeneral.AddDoubleClickPreventer(_lvUpSFX);
        }
    }

    private void PlayLVUpSound()
    {
        GameAudioManager.PlaySound(lvUpSound);
    }

    private void PlayLVUpLabelSound() 
    {
        GameAudioManager.PlayMultiSound(lvUpLabelSound);
    }

    // UIButtonMessage - clicked or time ended
    private void OnLVUpSFXClick(GameObject go)
    {
        // 移除 UIButtonMessage
        UIButtonMessage btnMsg = go.GetComponent<UIButtonMessage>();    // 此处是 btn_base
        if (btnMsg != null)
        {
            UnityEngine.Object.Destroy(btnMsg);
        }
        // CancelInvoke with no arguments drops every pending Invoke on this component, including
        // the sound timers if the click comes early.
        CancelInvoke(); // 清除 delay 的函数调用
        // Advances the course using the CourseButton added in AddLVUpUIButtonMessage, before the
        // effect object is destroyed.
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        
        OnLvUpSFXFinish();
    }

    private void OnLvUpSFXFinish( )
    {
        if (_lvUpSFX != null)
        {
            UnityEngine.Object.Destroy(_lvUpSFX);
            _lvUpSFX = null;
        }
        ShowLVUpInfoMessageBox();
    }

    /// <summary>
    /// Shows the stat summary under the popup's parent panel, then picks one follow-up. Thresholds
    /// are checked in the order Activity, PVP, Legend, and only the first one the level reaches
    /// counts. If that feature's FightingFinish flag is still 0, it is set to 1 and the unlock box
    /// replaces this one after 2 s. Otherwise, or when no threshold is reached, the box becomes
    /// clickable after 1 s and closes itself after 3 s.
    /// </summary>
    private void ShowLVUpInfoMessageBox()
    {
        var parent = gameObject.transform.parent.gameObject;

        // UIMessageBox 用 mask 挡住了其他按钮？？
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000031);
        info.infomation = GenerateLVUpString();
        info.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(info, parent.GetComponent<UIPanel>());

        if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActivityOpenLevel)
        {
            if (FightingFinish.ActivityOpenStageID == 0)
            {
                FightingFinish.ActivityOpenStageID = 1;
                Invoke("ActivityOpen", lvUpStayTime - 1);
            }
            else
            {
                Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
                Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
            }
        }
        else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.PVPOpenLevel)
        {
            if (FightingFinish.LastPvpOpenPageID == 0)
            {
                FightingFinish.LastPvpOpenPageID = 1;
                Invoke("PvpOpen", lvUpStayTime - 1);
            }
            else
            {
                Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
                Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
            }
        }
        else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LegendOpenStage)
        {
            if (FightingFinish.LegendOpenStageID == 0)
            {
                FightingFinish.LegendOpenStageID = 1;
                Invoke("LegendOpen", lvUpStayTime - 1);
            }
            else
            {
                Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
                Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
            }
        }
        else
        {
            Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
            Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
        }
    }

    /// <summary>
    /// Needs _msgBox to be set. It adds a collider that fits the box's widget so the box can
    /// receive the click routed to OnLvUpMsgClick.
    /// </summary>
    private void AddLvUpMsgBoxBtnMsg()
    {
        NGUITools.AddWidgetCollider(_msgBox.gameObject);
        MainUIGeneral.AddUIButtonMessage(_msgBox.gameObject, gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(_msgBox.gameObject, catagory, lvUpMsgBoxName);
        MainUIGeneral.AddDoubleClickPreventer(_msgBox.gameObject);
    }

    private void OnLvUpMsgClick(GameObject go)
    {
        // 移除 UIButtonMessage
        UIButtonMessage uibtnMsg = go.GetComponent<UIButtonMessage>();
        if (uibtnMsg != null)
        {
            UnityEngine.Object.Destroy(uibtnMsg);
        }

        // Stops the pending click-enable and auto-close timers so that OnLVUpInfoFinish runs only
        // from here.
        CancelInvoke(); // 清除 delay 的函数调用

        if (go.GetComponent<UIButtonMessage>() != null)
        {
            UnityEngine.Object.Destroy(go.GetComponent<UIButtonMessage>());
        }

        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

        OnLVUpInfoFinish();
    }

    /// <summary>
    /// End step shared by the click and the timer. The collider is turned off before LeaveFunction
    /// so the closing box stops taking clicks.
    /// </summary>
    private void OnLVUpInfoFinish()
    {
        if (_msgBox != null)
        {
            // 使得其不能在点击，原来为了让其不显示背景不会挡操作？？不然会挡当前按钮了
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction(null);
            _msgBox = null; // 不加，任意处按都触发，因为 _msgBox 未计数，未销毁
        }
        
    }
    /// <summary>
    /// Closes any open box the same way OnLVUpInfoFinish does, then shows the PVP unlock text with
    /// the same 1 s click and 3 s close timers. ActivityOpen and LegendOpen do the same with a
    /// different text ID.
    /// </summary>
    private void PvpOpen() //开启pvp
    {
        if (_msgBox != null)
        {
            // 使得其不能在点击，原来为了让其不显示背景不会挡操作？？不然会挡当前按钮了
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction(null);
            _msgBox = null; // 不加，任意处按都触发，因为 _msgBox 未计数，未销毁
        }

        var parent = gameObject.transform.parent.gameObject;

        // UIMessageBox 用 mask 挡住了其他按钮？？
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000031);
        info.infomation = MainUIGeneral.FormatString(5000280);
        info.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(info, parent.GetComponent<UIPanel>());
        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
        Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
    }
    private void ActivityOpen()//活动开启
    {
        if (_msgBox != null)
        {
            // 使得其不能在点击，原来为了让其不显示背景不会挡操作？？不然会挡当前按钮了
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction(null);
            _msgBox = null; // 不加，任意处按都触发，因为 _msgBox 未计数，未销毁
        }

        var parent = gameObject.transform.parent.gameObject;

        // UIMessageBox 用 mask 挡住了其他按钮？？
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000031);
        info.infomation = MainUIGeneral.FormatString(5000385);
        info.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(info, parent.GetComponent<UIPanel>());
        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
        Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
    }
    private void LegendOpen()//开启 传说
    {
        if (_msgBox != null)
        {
            // 使得其不能在点击，原来为了让其不显示背景不会挡操作？？不然会挡当前按钮了
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction(null);
            _msgBox = null; // 不加，任意处按都触发，因为 _msgBox 未计数，未销毁
        }

        var parent = gameObject.transform.parent.gameObject;

        // UIMessageBox 用 mask 挡住了其他按钮？？
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000031);
        info.infomation = MainUIGeneral.FormatString(5000384);
        info.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(info, parent.GetComponent<UIPanel>());
        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
        Invoke("OnLVUpInfoFinish", lvUpStayTime);   // 暂定为 3 秒，不然则为到达 lvUPVideoPlayedTime 后执行动画播放状态
    }
    // ------------------------

    private void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddCourseButton(button, "DailyMessage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Shrinks the popup over 0.2 s and calls Finish at 0.25 s, after the tween has ended.
    /// </summary>
    private void OnBtnClicked(GameObject src) 
    {
        TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
        Invoke("Finish", 0.25f);
    }

    /// <summary>
    /// 目前没有获取角色等级的 api
    /// </summary>
    private string GenerateLVUpString()
    {
        // Compares the current level's table row with the row one level below, clamped at 0: level
        // 5 compares rows 5 and 4, and level 1 compares rows 1 and 0. Each stat that rose adds a
        // line in which <$t> is replaced by the new level's total. The stamina recovery line is
        // always appended last, with no newline after it.
        int currLVTest = Game.GameApp.Instance.SelfData.Level;
        int startLVTest = currLVTest - 1 > 0 ? currLVTest - 1 : 0;
        System.Text.StringBuilder infosb = new System.Text.StringBuilder();
        Game.PlayerLevelData currData = CommonData.Instance.PlayerLevelDataTable.Get(currLVTest);
        Game.PlayerLevelData startData = CommonData.Instance.PlayerLevelDataTable.Get(startLVTest);
        string replace = string.Empty;
        if (currData != null && startData != null)
        {
            if (currData.m_MaxLeadingCapacity > startData.m_MaxLeadingCapacity)
            {
                replace = lvUpInfoStr[0]; // 隊長HP が {0} 増加。
                replace = replace.Replace("<$t>", currData.m_MaxLeadingCapacity.ToString());
                infosb.Append(replace);
                infosb.Append("\n");
            }

            if (currData.m_MaxStamina > startData.m_MaxStamina)
            {
                replace = lvUpInfoStr[1]; // 体力上限 が {0} 増加。
                replace = replace.Replace("<$t>", currData.m_MaxStamina.ToString());
                infosb.Append(replace);
                infosb.Append("\n");
            }

            if (currData.m_FriendNum > startData.m_FriendNum)
            {
                replace = lvUpInfoStr[2]; // 協力者の人数 が {0} 増加。
                replace = replace.Replace("<$t>", currData.m_FriendNum.ToString());
                infosb.Append(replace);
                infosb.Append("\n");
            }
        }

        // 5000057 体力恢復速度 が {0} 分に 1 上昇。
        infosb.Append(string.Format(staminaRecoverStr, currData.lvUpStaminaRecovery));

        return infosb.ToString();
    }

    /// <summary>
    /// Does nothing when QuestPage is null, which leaves the shrunken popup in place. Otherwise it
    /// calls AddQuest, then GetReward(false), and then destroys the popup.
    /// </summary>
    private void Finish()
    {
        if (QuestPage != null)
        {
            QuestPage.GetComponent<InviteRewardPage>().AddQuest();
            QuestPage.GetComponent<InviteRewardPage>().GetReward(false);
            Destroy(gameObject);
        }
    }

	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}

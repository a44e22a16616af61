/*
 * Fills one row of a quest list and handles its button. ShowQuestItem reads the quest entry from
 * CommonData.Instance.QuestTable, writes its text, spawns up to three reward icons at the
 * IconPostions anchors, and restyles CheckBtn by quest type and status. Clicks reach OnBtnClicked:
 * an in-progress quest fires one of the delegate hooks or starts the friend-invite flow, and a
 * complete quest requests its reward, then plays card reveals before the reward message box.
 * ShowCrossPvpDailyRewardItem is a second entry point that reuses the same widgets for a daily
 * reward entry, with its own click handler and state in dailyCount and dailyActiveReward. questID
 * is set by whichever entry point runs, and the later helpers and click handlers read it, so one
 * entry point must run before any click.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class QuestItem : MonoBehaviour
{
    /// <summary>
    /// Raised with the quest's gotoPage string when an in-progress quest whose target type has no
    /// dedicated branch is clicked; the owner decides where to navigate.
    /// </summary>
    public delegate void QuestPushCallBack(string page);

    /// <summary>
    /// Parameterless callback shape shared by the buy-silver, buy-stamina and refresh hooks.
    /// </summary>
    public delegate void QuestPushToBuy();

    /// <summary>
    /// Invoked when the server reply to the invite request reports a successful result.
    /// </summary>
    public delegate void CallFBFriendCallBack();

    public GameObject CardButton;
    public GameObject RewardSprite;
    public UISprite TopBackGround;
    public UISprite BackGround;
    public UITexture TitleTexture;
    public UITexture FragmentTexture;
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UILabel ProgressLabel;
    /// <summary>
    /// Anchors indexed by reward slot 0 to 2; each spawned reward object copies its slot's
    /// localPosition, so the list must hold at least three entries, as must IconAmounts.
    /// </summary>
    public List<GameObject> IconPostions;
    public List<UILabel> IconAmounts;
    public GameObject CheckBtn;
    public GameObject newPoint;
    /// <summary>
    /// Each hook is null-checked before it is invoked, so a hook left unassigned makes that click
    /// do nothing.
    /// </summary>
    public QuestPushCallBack OnPushFunction;
    public QuestPushToBuy OnPushBuyMoney;
    public QuestPushToBuy OnPushBuyStrength;
    public QuestPushToBuy OnRefrash;
    public CallFBFriendCallBack OnCallFBFriendCallBack;
   
    public UILabel BtnLabel;
    public UISprite BtnSprite;
    public UISprite ProgressSprite;
    public UISprite clearSprite;
    public UISprite clearbackground;
    public UISprite cleartitle;
    public GameObject Sfx;


    /// <summary>
    /// Assigned from outside; it is the long-press message target for card rewards, the BackPage
    /// for the reward box, and the source of the QuestPage component notified after a claim.
    /// </summary>
    [HideInInspector]
    public GameObject QuestPage;
    /// <summary>
    /// Its UIPanel hosts the reward and error message boxes, and its GameObject is hidden during
    /// card reveals.
    /// </summary>
    [HideInInspector]
    public GameObject QuestPanel;
    /// <summary>
    /// In quest mode, the key into QuestTable; in daily mode, a 1-based entry number, with questID
    /// + 21200 used as the table key and questID - 1 as the flag index.
    /// </summary>
    private int questID;
    /// <summary>
    /// Entries with questID above this count are shown as not yet reached.
    /// </summary>
    private int dailyCount;
    /// <summary>
    /// Per-entry claim flags indexed by questID - 1, where 1 marks claimed. This is the caller's
    /// array, not a copy, so the write after a claim is visible to the caller.
    /// </summary>
    private int[] dailyActiveReward;

    /// <summary>
    /// ShowRewordSprite picks entries by fixed position for each reward type, so reordering this
    /// array changes which icon each type gets.
    /// </summary>
    private string[] RewordIcon = { "kf_n1_p005", "kf_button_p031_normal", "kf_k01_p10", "kf_n1_p019", "kf_n1_p071" };
    /// <summary>
    /// Indexed by use - 1, so a Pvp reward's card-id field must be 1 to 4 and an Escort reward's
    /// field (next array) 1 to 2.
    /// </summary>
    private string[] PvpRewordIcon = { "kf_n1_p037_2", "kf_n1_p037", "kf_n1_p057", "kf_n1_p095" };
    private string[] EscortRewordIcon = { "kf_n1_p110", "kf_n1_p109" };
    /// <summary>
    /// Indexed by the numeric value of CommonData.lang, which must be below 3.
    /// </summary>
    private string[] VipRewardIcon = { "kf_title_p65", "kf_title_p65_cn", "kf_title_p65" };
    /// <summary>
    /// Resource folder prefix; icon names are appended with no separator.
    /// </summary>
    private string LoadTexture = "Texture/Icon/";
    /// <summary>
    /// Hidden as a group only by the daily setup.
    /// </summary>
    [SerializeField]
    private UISprite[] iconBg;

    /// <summary>
    /// questID is set first because the helpers read it. Each call spawns new reward objects as
    /// children without removing earlier ones, so the row is meant to be filled once.
    /// </summary>
    public void ShowQuestItem(int ID)
    {
        questID = ID;
        TitleLabel.text = CommonData.Instance.QuestTable[ID].name;
        InfoLabel.text = CommonData.Instance.QuestTable[ID].description;
        // Example: progress 3 and targetParam2 5 display as "3/5".
        ProgressLabel.text = CommonData.Instance.QuestTable[ID].progress + "/" + CommonData.Instance.QuestTable[ID].targetParam2;

        SetupBtn(CheckBtn, 5000031, "CheckBtn");
        SetUpItem();
        SpriteChange();
    }

    /// <summary>
    /// Daily quests have three looks: Complete shows the claim button, a dimmed header and the
    /// effect; Progress shows the other button style; any other status hides the button and
    /// progress label and shows the cleared overlay. Other quest types have two: Complete, or a
    /// hidden button with ProgressSprite. That means only daily quests keep a clickable button
    /// while in progress.
    /// </summary>
    private void SpriteChange()
    {
        UIButton checkButton = CheckBtn.GetComponent<UIButton>();

        switch (CommonData.Instance.QuestTable[questID].type)
        {
            case Quest.Type.DailyQuest:
                if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Complete)
                {
                    
                    // UIButton swaps its sprite on hover, press and disable, so every state is
                    // given the same name; setting only normalSprite would be replaced on
                    // interaction.
                    checkButton.normalSprite = checkButton.hoverSprite = checkButton.disabledSprite = "kf_n1_p013";
                    // Half-transparent black tint over the header marks the row as claimable.
                    TopBackGround.color = new Color(0, 0, 0, (float)0.5);
                    checkButton.pressedSprite = "kf_n1_p013";
                    BtnSprite.spriteName = "kf_n1_p013";
                    BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
                    BtnLabel.effectColor = new Color(0, (float)0.39607844, (float)0.13333334, 1);
                    // The effect is on only while the reward can be claimed and is turned off
                    // again for Progress.
                    Sfx.SetActive(true);
                }
                else if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Progress)
                {
                    checkButton.normalSprite = checkButton.hoverSprite = checkButton.disabledSprite = "kf_n1_p014";
                    checkButton.pressedSprite = "kf_n1_p014";
                    BtnSprite.spriteName = "kf_n1_p014";
                    BtnLabel.text = CommonData.Instance.TranslatedString(5040122);
                    BtnLabel.effectColor = new Color((float)0.5058824, (float)0.24313726, 0, 1);
                    Sfx.SetActive(false);
                }
                else
                {
                    // With the button inactive, OnBtnClicked cannot fire for this row.
                    CheckBtn.SetActive(false);
                    ProgressLabel.enabled = false;
                    clearbackground.enabled = true;
                    cleartitle.enabled = true;
                    clearSprite.enabled = true;
                }
                break;
            default:
                if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Complete)
                {
                    TopBackGround.color = new Color(0, 0, 0, (float)0.5);
                    checkButton.normalSprite = checkButton.hoverSprite = checkButton.disabledSprite = "kf_n1_p013";
                    checkButton.pressedSprite = "kf_n1_p013";
                     BtnSprite.spriteName = "kf_n1_p013";
                     BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
                     BtnLabel.effectColor = new Color(0, (float)0.39607844, (float)0.13333334, 1);
                     Sfx.SetActive(true);
                }
                else
                {
                    CheckBtn.SetActive(false);
                    ProgressSprite.enabled = true;
                }
                break;
        }
    }

    /// <summary>
    /// Three reward columns are handled the same way. None clears the amount label, Card spawns a
    /// card button, and any other type spawns a sprite. For example, rewardType1 Gold with amount
    /// 100 puts the gold sprite in slot 0 labelled "100".
    /// </summary>
    void SetUpItem()
    {
        // Resources.Load returns null for a missing asset, and the cast then leaves the texture
        // empty instead of throwing.
        TitleTexture.mainTexture = Resources.Load(LoadTexture+ CommonData.Instance.QuestTable[questID].icon) as Texture;

        if (CommonData.Instance.QuestTable[questID].rewardType1 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card)
                ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId1, 0);
            else
                ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType1, 0, CommonData.Instance.QuestTable[questID].rewardCardId1);
            IconAmounts[0].text = CommonData.Instance.QuestTable[questID].rewardAmount1.ToString();
        }
        else
            IconAmounts[0].text = string.Empty;


        if (CommonData.Instance.QuestTable[questID].rewardType2 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card)
                ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId2, 1);
            else
                ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType2, 1, CommonData.Instance.QuestTable[questID].rewardCardId2);

            IconAmounts[1].text = CommonData.Instance.QuestTable[questID].rewardAmount2.ToString();
        }
        else
            IconAmounts[1].text = string.Empty;

        if (CommonData.Instance.QuestTable[questID].rewardType3 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card)
                ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId3, 2);
            else
                ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType3, 2, CommonData.Instance.QuestTable[questID].rewardCardId3);

            IconAmounts[2].text = CommonData.Instance.QuestTable[questID].rewardAmount3.ToString();
        }
        else
            IconAmounts[2].text = string.Empty;

        // The language atlas is assigned before the sprite name so the name is looked up in that
        // atlas.
        ProgressSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        ProgressSprite.spriteName = "kf_title_p19";
        clearSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        clearSprite.spriteName = "kf_title_p20";
      
    }

    /// <summary>
    /// Spawns the card prefab at the slot and sends long presses to QuestPage's
    /// OnCardButtonLongPress. FragmentTexture is a single shared widget, so when several card
    /// rewards exist, the last one processed sets its visibility. The fragment check runs even when
    /// CardButton is null.
    /// </summary>
    private void ShowRewordCard(int cardID, int order)
    {

        if (null != CardButton)
        {
            GameObject tmp = NGUITools.AddChild(gameObject, CardButton);
            UIButtonMessageEx eventButton = tmp.AddComponent<UIButtonMessageEx>();
            MainUIGeneral.AddDoubleClickPreventer(tmp);
            // Fires on release after a 0.3 s hold, with press cancel on drag enabled.
            eventButton.trigger = UIButtonMessageEx.Trigger.OnRelease;
            eventButton.cancelPressWhenDragging = true;
            eventButton.target = QuestPage;
            eventButton.longPressDuration = 0.3f;
            eventButton.functionName = "OnCardButtonLongPress";

            CardButton tmpCardButton = tmp.GetComponent<CardButton>();
            CardButton.Property data = new CardButton.Property();
            data.card = MainUIGeneral.GenerateDefaultCard(cardID);
            data.enableState = CardEnable.Normal;
            data.isUsing = false;
            data.sortType = SortType.Rank;
            data.isLockShow = false;
            tmpCardButton.ShowCardButton(data);
            tmpCardButton.dontAddCardButtonEvent = true;
            tmpCardButton.cardLV.enabled = false;
            tmpCardButton.cardLVBackGround.enabled = false;
            // Shrinks the full-size card prefab to 0.35 and places it on the slot anchor.
            tmp.transform.localScale = Vector3.one * 0.35f;
            tmp.transform.localPosition = IconPostions[order].transform.localPosition;
        }

        if (MainUIGeneral.GenerateDefaultCard(cardID).Info.Type == CardType.Fragment)
            FragmentTexture.enabled = true;
        else
            FragmentTexture.enabled = false;
    }

    /// <summary>
    /// `use` is the reward's card-id field and serves as a 1-based icon index for Pvp and Escort.
    /// MakePixelPerfect resets the sprite to native size, so the 0.7 scale must come after it. Exp
    /// keeps native size. A type with no case keeps the prefab's defaults and position.
    /// </summary>
    private void ShowRewordSprite(Quest.Reward type, int order, int use)
    {
        GameObject tmp = NGUITools.AddChild(gameObject, RewardSprite);
        UISprite tmpSprite = tmp.GetComponent<UISprite>();

        switch (type)
        {
            case Quest.Reward.Silver:
                tmpSprite.spriteName = RewordIcon[0];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.Gold:
                tmpSprite.spriteName = RewordIcon[1];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.Exp:
                // Chinese builds use the "_cn" variant of the icon.
                if (CommonData.lang == CommonData.Lang.CN)
                    tmpSprite.spriteName = RewordIcon[2] + "_cn";
                else
                    tmpSprite.spriteName = RewordIcon[2];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.Ticket:
                tmpSprite.spriteName = RewordIcon[3];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.Pvp:
                tmpSprite.spriteName = PvpRewordIcon[use - 1];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.Guild:
                tmpSprite.spriteName = RewordIcon[4];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.Escort:
                tmpSprite.spriteName = EscortRewordIcon[use - 1];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Quest.Reward.VipExp:
                tmpSprite.spriteName = VipRewardIcon[(int)CommonData.lang];
                tmpSprite.MakePixelPerfect();
                tmpSprite.gameObject.transform.localScale *= 0.7f;
                tmpSprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
        }
    }

    /// <summary>
    /// The button needs a child named "Label"; FindChild returns null otherwise and the text write
    /// throws. The click is routed to this component's OnBtnClicked, and courseNumber registers the
    /// button with the tutorial under "mainpage".
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "mainpage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(
            button,
            gameObject,
            "OnBtnClicked",
            UIButtonMessage.Trigger.OnClick
        );
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Places ProgressLabel 30 units right of InfoLabel's rendered width on the same row. Example:
    /// InfoLabel at x = -100 with bounds width 200 gives x = 130 and y = 0.
    /// </summary>
    void LabelPos()
    {
        Vector3 tmp = InfoLabel.transform.localPosition;
        tmp.x = tmp.x + NGUIMath.CalculateRelativeWidgetBounds(InfoLabel.transform.parent, InfoLabel.transform).size.x + 30;
        tmp.y = 0;
        ProgressLabel.transform.localPosition = tmp;

    }

    /// <summary>
    /// Per-account key prefix, so account 42 yields "42_" and several accounts on one device keep
    /// separate PlayerPrefs.
    /// </summary>
    string prefix
    {
        get
        {
            return string.Format("{0}_", Game.PlayerData.Instance.AccountID);
        }
    }

    //一般button事件
    private void OnBtnClicked(GameObject src)
    {
        // The string inequality is a value comparison, so any non-empty Step, including null,
        // records the tutorial step.
        if (string.Empty != CourseManager.Step)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,
                UIButtonRecordTable.buttonName.enterNewbieStep_17, true);
        }

        // Captured before the reward request so the message box gets the pre-claim level and VIP
        // level, even though it opens in the later callback.
        int Level = Game.GameApp.Instance.SelfData.Level;
        int VipLevel = Game.GameApp.Instance.SelfData.vipLevel;

        if (src == CheckBtn)
        {
            if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Progress)
            {

                // Purchase and invite targets get dedicated handling; any other target navigates
                // through OnPushFunction.
                if (CommonData.Instance.QuestTable[questID].targetType == Quest.Target.SilverPurchaseCount)
                {
                    if (OnPushBuyMoney != null)
                        OnPushBuyMoney();
                }
                else if (CommonData.Instance.QuestTable[questID].targetType == Quest.Target.StaminaBuyCount)
                {
                    if (OnPushBuyStrength != null)
                        OnPushBuyStrength();
                }
                else if (CommonData.Instance.QuestTable[questID].targetType == Quest.Target.CallFBFriend)
                {

                    // The handler is installed before the selector or login starts so the request
                    // result reaches it; assigning it replaces any earlier handler. Only the exact
                    // string "success" continues.
                    CDaemon<FacebookMediator>.Instance.OnFriendAppRequest = (string errorLog) =>
                     {
                         if (errorLog == "success")
                         {
                             // The reply listener is registered before CallFBFriend sends, so the
                             // reply cannot arrive unheard.
                             GameApp.Instance.MsgHandler.Listener.OnCallFBFriend = (WebMsg msg) =>
                             {
                                 Game.CallFBFriend callFriendMsg = msg as Game.CallFBFriend;
                                 if (callFriendMsg._result)
                                 {
                                     if (OnCallFBFriendCallBack != null)
                                         OnCallFBFriendCallBack();
                                 }
                                 else
                                 {
                                     Debug.LogError("CallFBFriendFail!");
                                 }
                             };
                             GameApp.Instance.MsgHandler.CallFBFriend(CDaemon<FacebookMediator>.Instance.GetInviteFriendID);

                         }
                         else
                         {
                             Debug.LogError("CallFBFriendFail!");
                         }
                     };
                    // An existing session opens the friend selector at once. Otherwise, login runs
                    // first, and its callback opens the selector only on success; a failed login
                    // ends the flow silently.
                    if (CDaemon<FacebookMediator>.Instance.IsFBLogin == true && (Game.GameApp.Instance.SelfData.FBId != string.Empty || Game.GameApp.Instance.SelfData.FBId != string.Empty))
                    {
                        CDaemon<FacebookMediator>.Instance.CallAppRequestAsFriendSelector();
                    }
                    else
                    {
                        CDaemon<FacebookMediator>.Instance.OnLoginCallBack =
                            (FacebookMediator.LoginState state, string msg) =>
                        {
                            if (state == FacebookMediator.LoginState.success)
                            {
                                CDaemon<FacebookMediator>.Instance.CallAppRequestAsFriendSelector();
                            }
                        };
                        CDaemon<FacebookMediator>.Instance.CallFBLogin(true);
                    }

                }
                else
                {
                    if (OnPushFunction != null)
                    {
                        // The camp preference is written before navigation so the target page can
                        // read it.
                        if (questID == 10001)//打pvp時紀錄將加入紅藍陣營
                            PlayerPrefs.SetInt(prefix + "BattleRoundPage_Camp", 0);
                        else if (questID == 10002)//打跨服pvp時紀錄將加入紅藍陣營
                            PlayerPrefs.SetInt(prefix + "BattleRoundPage_Camp", 1);
                            
                        OnPushFunction(CommonData.Instance.QuestTable[questID].gotoPage);
                    }
                }
            }
            else if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Complete)
            {

                // The claim goes through the server. On failure, an info box with only an OK
                // button is shown, and the local quest status is left as it was.
                MessageHandler.GetQuestReward(questID, (bool ok, string msg) =>
                    {
                        if (ok)
                        {

                            showQuestMessage(src, QuestPanel.GetComponent<UIPanel>(), questID, QuestPage, Level, VipLevel);
                        }
                        else
                        {
                            UIMessageBoxInfo infomation = new UIMessageBoxInfo();
                            infomation.title = CommonData.Instance.TranslatedString(5000031);
                            infomation.infomation = CommonData.Instance.TranslatedString(5040126);
                            infomation.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(infomation, QuestPanel.GetComponent<UIPanel>(), (System.Action)null);

                        }
                    });

            }

        }
    }

    /// <summary>
    /// Collects General-type card rewards from the three slots; other card types such as fragments
    /// are not revealed. The follow-up steps run in a fixed order: advance the tutorial, show the
    /// reward box, notify QuestPage, play the sound, refresh.
    /// </summary>
    private void showQuestMessage(GameObject src, UIPanel panel, int questID, GameObject BackPage, int Level, int VipLevel)
    {
        List<Card> characters = new List<Card>();

        if (CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card)
        {
            Card card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[questID].rewardCardId1);
            if (card.Info.Type == CardType.General)
            {
                characters.Add(card);
            }
        }

        if (CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card)
        {
            Card card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[questID].rewardCardId2);
            if (card.Info.Type == CardType.General)
            {
                characters.Add(card);
            }
        }

        if (CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card)
        {
            Card card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[questID].rewardCardId3);
            if (card.Info.Type == CardType.General)
            {
                characters.Add(card);
            }
        }

        // Example: slot 1 is a General card and slot 3 is a fragment, so one card is revealed and
        // the follow-up runs as its callback.
        if (characters.Count > 0)
        {
            // The follow-up is deferred until the last reveal is dismissed.
            ShowCharacterAnimation(panel.gameObject, characters, () =>
            {
                CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
                QuestMessageBox.ShowQuestMessage(panel, questID, BackPage, Level, VipLevel);
                QuestPage.GetComponent<QuestPage>().GetReward(true);
                GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                if (OnRefrash != null)
                    OnRefrash();

            });
        }
        else
        {
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            QuestMessageBox.ShowQuestMessage(panel, questID, BackPage, Level, VipLevel);
            QuestPage.GetComponent<QuestPage>().GetReward(true);
            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
            if (OnRefrash != null)
                OnRefrash();
        }

    }

        /// <summary>
        /// 播放抽到的卡牌(只有英雄卡/寵物卡)
        /// </summary>
    public void ShowCharacterAnimation(GameObject go, List<Card> Characters, System.Action callback)
    {
        // Works recursively and consumes the list. Each call shows the first remaining card,
        // removes it, and makes a screen click call again; when the list is empty, it restores the
        // cameras, reactivates go and runs the callback. Example with cards A and B: the first
        // call shows A, a click shows B, and the next click runs the callback.
        if (Characters.Count != 0)//多張卡片
        {

            Card[] CharacterData = new Card[1];
            CharacterData[0] = Characters[0];

            CardTextureDisplay.Properties data = new CardTextureDisplay.Properties();
            data.card = CharacterData;
            data.OnScreenClick = (UIPageAnimation uiPageAnimation) =>
            {
                ShowCharacterAnimation(go, Characters, callback);
            };
            data.type = CardTextureDisplay.DisplayType.MultiGacha;


            // The display is parented to go's parent because go is deactivated right after; z = -1
            // places it in front.
            CardTextureDisplay tmp1 = CardTextureDisplay.Show(go.transform.parent.gameObject, new Vector3(0, 0, -1), data);

            // The camera switch is reversed in the empty-list branch.
            Main.Instance.topFrame.namecamera.enabled = true;
            Main.Instance.topFrame.modelCamera.enabled = false;
            go.SetActive(false);
            Characters.RemoveAt(0);
            // Receives the count left after removal, so with three cards the first display gets 2.
            tmp1.showedCount = Characters.Count;
        }
        else
        {
            Main.Instance.topFrame.namecamera.enabled = false;
            Main.Instance.topFrame.modelCamera.enabled = true;
            go.SetActive(true);
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// ID is both the entry number and the match count in the title; for example, ID 3 reads
    /// "打滿3場".
    /// </summary>
    public void ShowCrossPvpDailyRewardItem(int ID, int count, int[] reward)
    {
        questID = ID;
        dailyCount = count;
        dailyActiveReward = reward;
        TitleLabel.text = string.Format("打滿{0}場", ID);
        InfoLabel.text = string.Empty;
        ProgressLabel.text = string.Empty;

        SetupCrossPvpBtn(CheckBtn, 5000827);
        SetUpCrossPvpItem();
        CrossPvpSpriteChange();
    }

    /// <summary>
    /// Same wiring as SetupBtn but without tutorial registration, routed to OnCrossPvpBtnClicked.
    /// </summary>
    void SetupCrossPvpBtn(GameObject button, int textID)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(
            button,
            gameObject,
            "OnCrossPvpBtnClicked",
            UIButtonMessage.Trigger.OnClick
        );
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void OnCrossPvpBtnClicked(GameObject src)
    {
        if (src == CheckBtn)
        {
            // Accepts entries 1 to 5 that are reached and unclaimed, which needs dailyActiveReward
            // to hold at least five flags. Example: dailyCount 3 and questID 4 is ignored.
            if (questID > 0 && questID < 6 && questID <= dailyCount && dailyActiveReward[questID - 1] == 0)
            {
                GameApp.Instance.MsgHandler.cross_pvp_get_daily_active_reward(questID);
                // Sends the claim, then after 0.5 s sets the local flag and redraws; the flag is
                // not tied to any server reply in this code.
                CDaemon.DelayCall(0.5f, () => { dailyActiveReward[questID - 1] = 1; CrossPvpSpriteChange(); });
            }
        }
    }

    /// <summary>
    /// The texture name is built from questID, so 2 loads "Texture/Icon/DailyReward_box02", and the
    /// reward slots read table row questID + 21200, so 3 reads row 21203.
    /// </summary>
    void SetUpCrossPvpItem()
    {
        TitleTexture.mainTexture = Resources.Load(LoadTexture + "DailyReward_box0" + questID) as Texture;
        foreach (var item in iconBg)
            item.gameObject.SetActive(false);

        if (CommonData.Instance.QuestTable[questID + 21200].rewardType1 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID + 21200].rewardType1 == Quest.Reward.Card)
                ShowRewordCard(CommonData.Instance.QuestTable[questID + 21200].rewardCardId1, 0);
            else
                ShowRewordSprite(CommonData.Instance.QuestTable[questID + 21200].rewardType1, 0, CommonData.Instance.QuestTable[questID + 21200].rewardCardId1);
            IconAmounts[0].text = CommonData.Instance.QuestTable[questID + 21200].rewardAmount1.ToString();
        }
        else
            IconAmounts[0].text = string.Empty;


        if (CommonData.Instance.QuestTable[questID + 21200].rewardType2 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID + 21200].rewardType2 == Quest.Reward.Card)
                ShowRewordCard(CommonData.Instance.QuestTable[questID + 21200].rewardCardId2, 1);
            else
                ShowRewordSprite(CommonData.Instance.QuestTable[questID + 21200].rewardType2, 1, CommonData.Instance.QuestTable[questID + 21200].rewardCardId2);

            IconAmounts[1].text = CommonData.Instance.QuestTable[questID + 21200].rewardAmount2.ToString();
        }
        else
            IconAmounts[1].text = string.Empty;

        if (CommonData.Instance.QuestTable[questID + 21200].rewardType3 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID + 21200].rewardType3 == Quest.Reward.Card)
                ShowRewordCard(CommonData.Instance.QuestTable[questID + 21200].rewardCardId3, 2);
            else
                ShowRewordSprite(CommonData.Instance.QuestTable[questID + 21200].rewardType3, 2, CommonData.Instance.QuestTable[questID + 21200].rewardCardId3);

            IconAmounts[2].text = CommonData.Instance.QuestTable[questID + 21200].rewardAmount3.ToString();
        }
        else
            IconAmounts[2].text = string.Empty;

        ProgressSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        ProgressSprite.spriteName = "kf_title_p19";
        clearSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        clearSprite.spriteName = "kf_title_p20";

    }

    /// <summary>
    /// A claimed entry shows the cleared overlay at a fixed position. An unreached entry hides the
    /// button and shows ProgressSprite. Any other entry keeps the active button. The method runs
    /// again after a claim to switch to the claimed look.
    /// </summary>
    void CrossPvpSpriteChange()
    {
        UIButton checkButton = CheckBtn.GetComponent<UIButton>();

        if (dailyActiveReward[questID - 1] == 1)
        {
            CheckBtn.SetActive(false);
            ProgressLabel.enabled = false;
            clearbackground.enabled = true;
            cleartitle.enabled = true;
            clearSprite.enabled = true;
            // Overrides the prefab placement of the cleared sprite in daily mode only.
            clearSprite.transform.localPosition = new Vector3(231, -17, -15);
        }
        else if (questID > dailyCount)
        {
            CheckBtn.SetActive(false);
            ProgressSprite.enabled = true;
        }
    }

    /// <summary>
    /// Empty Unity callbacks; the row stays blank until one of the Show entry points is called.
    /// </summary>
    void Start()
    {
    }

    void Update()
    {
    }
}

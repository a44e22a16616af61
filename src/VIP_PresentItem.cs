/*
 * Displays one VIP gift quest row and handles its claim button. ShowItem has to run first: it
 * records the quest ID, fills the labels from CommonData.QuestTable, wires the button, builds the
 * reward icons, styles the button through SpriteChange, and caches the VIP levels and gold that
 * the click handler compares. A click reaches OnBtnClicked through a UIButtonMessage. If the quest
 * cannot be claimed, the handler can only call OnPushBuyGold. If it is Complete, the handler asks
 * for confirmation, requests the reward through MessageHandler.GetQuestReward, and on success
 * shows the reward box and calls OnRefrash. A five-frame cooldown drops repeated taps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VIP_PresentItem : MonoBehaviour {
	
    /// <summary>
    /// Prefab cloned once for each card reward by ShowRewordCard; while it is null, card rewards
    /// add nothing.
    /// </summary>
    public GameObject CardButton;
    public GameObject RewardSprite;
    public UISprite TopBackGround;
    public UISprite BackGround;
    public UITexture TitleTexture;
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UILabel ProgressLabel;
    public UILabel FakeProgressLabel;
    /// <summary>
    /// Only each entry's localPosition is read; the reward objects are parented to this item, not
    /// to these slots.
    /// </summary>
    public List<GameObject> IconPostions;
    public List<UILabel> IconAmounts;
    public GameObject CheckBtn;
    public GameObject newPoint;
	
    public delegate void QuestPushCallBack(string page);
    public QuestPushCallBack OnPushFunction;
	public delegate void QuestPushToBuy();
	/// <summary>
	/// OnBtnClicked calls this when the quest cannot be claimed yet and its target type is
	/// OwnGolds; it is null-checked first.
	/// </summary>
	public QuestPushToBuy OnPushBuyGold;
	/// <summary>
	/// Called after a successful reward claim, after the reward box and sound.
	/// </summary>
	public QuestPushToBuy OnRefrash;
	
	public QuestPushToBuy OnReciprocalDone;
	

    private int questID; 
	
	private bool m_typeReciprocal;
	
	private bool m_reciprocal;
	
	private float m_second;
	

    /// <summary>
    /// Indexes 0 to 3 serve Silver, Gold, Exp and Ticket. Pvp uses index 3 plus the reward's
    /// card-id field, so a value of 2 loads index 5. Guild uses index 8.
    /// </summary>
    string[] RewordIcon = { "Texture/Icon/ICON_money01", 
	                        "UILocal/Texture/present_gold", 
                            "Texture/Icon/Quest18", 
                            "Texture/Icon/ticket" ,
							"Texture/Icon/kf_n1_p037_2_icon",
							"Texture/Icon/kf_n1_p037_icon",
							"Texture/Icon/kf_n1_p057_icon",
							"Texture/Icon/kf_n1_p095_icon",
							"Texture/Icon/kf_n1_p038_icon"}; //銀幣,金幣,EXP,GP
    /// <summary>
    /// SetUpItem appends the quest's icon field to this Resources path.
    /// </summary>
    string LoadTexture = "Texture/Icon/";
    public UILabel BtnLabel;
    public UISprite BtnSprite;
    public UISprite ProgressSprite;
    public UISprite clearSprite;
    public UISprite clearbackground;
    public UISprite cleartitle;
    /// <summary>
    /// Shown only in SpriteChange's claimable branch and hidden in the other non-daily branches.
    /// </summary>
    public UISprite sfx;
    	
	/// <summary>
	/// Not set in this class. Its value when ShowItem runs becomes every reward card's long-press
	/// target, and it is also passed to QuestMessageBox.
	/// </summary>
	[HideInInspector] public GameObject BackPage; //from weapon window 2015.6.9
	/// <summary>
	/// Its UIPanel hosts the confirmation, reward and failure boxes. GetComponent is called on it
	/// with no null check, so it must be set before a Complete quest's button is pressed.
	/// </summary>
	[HideInInspector] public GameObject BackPanel; //from weapon window 20157.7.13
    /// <summary>
    /// ID must be a QuestTable key. questID is assigned before SetUpItem and SpriteChange because
    /// both read it. vipLevelRequest picks translated string 8000500 plus the level, so a request
    /// of 3 reads 8000503.
    /// </summary>
    public void ShowItem(int ID,int vipLevel,int vipLevelRequest,bool reciprocal = false)
    {
		m_typeReciprocal = reciprocal;
        questID = ID;
        TitleLabel.text = CommonData.Instance.QuestTable[ID].description;
        InfoLabel.text = CommonData.Instance.QuestTable[ID].description;
        ProgressLabel.text = CommonData.Instance.TranslatedString(8000039) + CommonData.Instance.QuestTable[ID].targetParam2;

        {
            // When the player's gold is below the price in targetParam2, the label is rebuilt with
            // an NGUI color tag so the price shows in red.
            if (Game.PlayerData.Instance.GoldCoin < CommonData.Instance.QuestTable[ID].targetParam2)
            {
                ProgressLabel.text = CommonData.Instance.TranslatedString(8000039) + "[FF0000]" + CommonData.Instance.QuestTable[ID].targetParam2;
            }
        }

        FakeProgressLabel.text = CommonData.Instance.TranslatedString(8000038) + CommonData.Instance.TranslatedString(8000500 + vipLevelRequest);
        SetupBtn(CheckBtn, 5000031, "CheckBtn");
        SetUpItem();
        SpriteChange(ID,vipLevel,vipLevelRequest, reciprocal);
        // These are snapshots. OnBtnClicked compares them, not live data, so gold earned after
        // ShowItem is not seen until ShowItem runs again.
        vipLv = vipLevel;
        vipLvRequest = vipLevelRequest;
        nowGoldCoin = Game.PlayerData.Instance.GoldCoin;
        requestGoldCoin = CommonData.Instance.QuestTable[ID].targetParam2;
    }
	
    /// <summary>
    /// Daily quests get a Complete style or a Progress style, and any other status hides the button
    /// and progress label and shows the clear marks. Other types take the first branch that
    /// matches: Rewarded, VIP too low, gold too low, then claimable. For example, vipLevel 2 with
    /// request 3 shows the VIP text even when gold is enough.
    /// </summary>
    void SpriteChange(int ID, int vipLevel,int vipLevelRequest,bool reciprocal = false)
    {
        UIButton rot = CheckBtn.GetComponent<UIButton>();
        // The type is read through questID while the status checks use ID; ShowItem sets them to
        // the same value before calling this.
        switch (CommonData.Instance.QuestTable[questID].type)
        {
            case Quest.Type.DailyQuest:
                switch (CommonData.Instance.QuestTable[questID].status)
                {
                    case Quest.Status.Complete:
                        rot.normalSprite = rot.hoverSprite = rot.disabledSprite ="kf_n1_p015_4";
                        TopBackGround.color = new Color(0, 1, 0, 0.5f);
                        rot.pressedSprite = "kf_n1_p015_4";
                        BtnSprite.spriteName = "kf_n1_p015_4";
                        BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
                        BtnLabel.effectColor = new Color(0.6235294f, 0.2745098f, 0.1137255f);
                        break;
                    case Quest.Status.Progress:
                        rot.normalSprite = rot.hoverSprite = rot.disabledSprite = "kf_n1_p014";
                        rot.pressedSprite = "kf_n1_p014";
                        BtnSprite.spriteName = "kf_n1_p014";
                        BtnLabel.text = CommonData.Instance.TranslatedString(5040122);
                        BtnLabel.effectColor = new Color(0.8f, 0.44705883f, 0);
                        break;
                    default:
                        CheckBtn.SetActive(false);
                        ProgressLabel.enabled = false;
                        clearbackground.enabled = true;
                        cleartitle.enabled = true;
                        clearSprite.enabled = true;
                        break;
                }
                break;
            default:
                if (CommonData.Instance.QuestTable[ID].status == Quest.Status.Rewarded)
                {
                    BtnLabel.text = CommonData.Instance.TranslatedString(8000037);
                    sfx.gameObject.SetActive(false);
                    CheckBtn.GetComponent<UIButton>().normalSprite = "kf_n1_p015_3";
                    BtnLabel.effectColor = Color.gray;
                }
                else if (vipLevel < vipLevelRequest)
                {
                    BtnLabel.text = CommonData.Instance.TranslatedString(8000036);
                    sfx.gameObject.SetActive(false);
                    CheckBtn.GetComponent<UIButton>().normalSprite = "kf_n1_p015_4";
                    BtnLabel.effectColor = new Color(0.6235294f, 0.2745098f, 0.1137255f);
                }
                else if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.QuestTable[ID].targetParam2)
                {
                    BtnLabel.text = CommonData.Instance.TranslatedString(8000040);
                    sfx.gameObject.SetActive(false);
                    CheckBtn.GetComponent<UIButton>().normalSprite = "kf_n1_p015_4";
                    BtnLabel.effectColor = new Color(0.6235294f, 0.2745098f, 0.1137255f);
                }
                else if (vipLevel >= vipLevelRequest)
                {
                    BtnLabel.text = CommonData.Instance.TranslatedString(5040288);
                    sfx.gameObject.SetActive(true);
                    CheckBtn.GetComponent<UIButton>().normalSprite = "kf_n1_p015_4";
                    BtnLabel.effectColor = new Color(0.6235294f, 0.2745098f, 0.1137255f);
                }
                else if (CommonData.Instance.QuestTable[ID].status == Quest.Status.None)
                {
                    BtnLabel.text = CommonData.Instance.TranslatedString(5040288);
                    sfx.gameObject.SetActive(false);
                    CheckBtn.GetComponent<UIButton>().normalSprite = "kf_n1_p015";
                    BtnLabel.effectColor = Color.gray;
                }
                break;
        }
        // Applied after every branch, so the button sprite is 165 by 80 whichever sprite name was
        // chosen.
        BtnSprite.width = 165;
        BtnSprite.height = 80;
    }

    /// <summary>
    /// Fills three reward slots, so IconPostions and IconAmounts need at least three entries.
    /// None leaves the amount blank and adds no icon. Each call adds new child objects.
    /// </summary>
    void SetUpItem()
    {
        // Each of the three reward slots is handled the same way, with index 0, 1 and 2 pairing
        // with rewardType1, rewardType2 and rewardType3 and their card-id and amount fields.
        TitleTexture.mainTexture = Resources.Load(LoadTexture + CommonData.Instance.QuestTable[questID].icon) as Texture;
        if (CommonData.Instance.QuestTable[questID].rewardType1 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card)
            {
                ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId1, 0);
            }
            else
            {
                ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType1, 0, CommonData.Instance.QuestTable[questID].rewardCardId1);
            }
            IconAmounts[0].text = CommonData.Instance.QuestTable[questID].rewardAmount1.ToString();
        }
        else
        {
            IconAmounts[0].text = string.Empty;
        }

        if (CommonData.Instance.QuestTable[questID].rewardType2 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card)
            {
                ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId2, 1);
            }
            else
            {
                ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType2, 1, CommonData.Instance.QuestTable[questID].rewardCardId2);
            }
            IconAmounts[1].text = CommonData.Instance.QuestTable[questID].rewardAmount2.ToString();
        }
        else
        {
            IconAmounts[1].text = string.Empty;
        }

        if (CommonData.Instance.QuestTable[questID].rewardType3 != Quest.Reward.None)
        {
            if (CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card)
            {
                ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId3, 2);
            }
            else
            {
                ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType3, 2, CommonData.Instance.QuestTable[questID].rewardCardId3);
            }
            IconAmounts[2].text = CommonData.Instance.QuestTable[questID].rewardAmount3.ToString();
        }
        else
        {
            IconAmounts[2].text = string.Empty;
        }
        // The progress and clear sprites both come from the atlas that CommonData.AtlasLanguage
        // returns for "Name".
        UIAtlas atlas = CommonData.Instance.AtlasLanguage("Name");
        ProgressSprite.atlas = atlas;
        ProgressSprite.spriteName = "kf_title_p19";

        clearSprite.atlas = atlas;
        clearSprite.spriteName = "kf_title_p20";
    }

    /// <summary>
    /// order selects the IconPostions slot. The clone gets a UIButtonMessageEx that sends
    /// OnCardButtonLongPress to BackPage after a 0.3 second press on release, cancelled by
    /// dragging. The card shown is the default card for cardID, with its level hidden.
    /// </summary>
    void ShowRewordCard(int cardID, int order)
    {
        if (null != CardButton)
        {
            GameObject CardBtn = NGUITools.AddChild(gameObject, CardButton);
			
			UIButtonMessageEx UIBM = CardBtn.AddComponent<UIButtonMessageEx>();
			UIBM.trigger = UIButtonMessageEx.Trigger.OnRelease;
			UIBM.cancelPressWhenDragging = true ; 
			
			
			UIBM.target = BackPage;
            UIBM.longPressDuration = 0.3f;
            UIBM.functionName = "OnCardButtonLongPress";

            CardButton button = CardBtn.GetComponent<CardButton>();

            CardButton.Property prop = new CardButton.Property();
            prop.card = MainUIGeneral.GenerateDefaultCard(cardID);
            prop.enableState = CardEnable.Normal;
            prop.isUsing = false;
            prop.sortType = SortType.Rank;
            prop.isLockShow = false;
            button.ShowCardButton(prop);
            button.dontAddCardButtonEvent = true;

            button.cardLV.enabled = false;
            button.cardLVBackGround.enabled = false;
            // Cards are set to exactly 0.7 scale, while sprite rewards multiply the prefab's own
            // scale by 0.7.
            CardBtn.transform.localScale = Vector3.one * 0.7f;
            CardBtn.transform.localPosition = IconPostions[order].transform.localPosition;
        }
    }
    /// <summary>
    /// use is the reward's card-id field and is read only for Pvp. A reward type not listed in the
    /// switch keeps whatever texture the reward prefab already has.
    /// </summary>
    void ShowRewordSprite(Quest.Reward type, int order, int use)
    {
        GameObject Iconobj = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/reward") as GameObject);
        UITexture Icon = Iconobj.GetComponentInChildren<UITexture>();
        Icon.height = 98;
        Icon.width = 98;
        switch (type)
        {
            case Quest.Reward.Silver:
                Icon.mainTexture = Resources.Load(RewordIcon[0]) as Texture;
                break;
            case Quest.Reward.Gold:
                Icon.mainTexture = Resources.Load(RewordIcon[1]) as Texture;
                break;
            case Quest.Reward.Exp:
                Icon.mainTexture = Resources.Load(RewordIcon[2]) as Texture;
                break;
            case Quest.Reward.Ticket:
                Icon.mainTexture = Resources.Load(RewordIcon[3]) as Texture;
                break;
			case Quest.Reward.Pvp:
				Icon.mainTexture = Resources.Load(RewordIcon[3+use]) as Texture;
				break;
			case Quest.Reward.Guild:
				Icon.mainTexture = Resources.Load(RewordIcon[8]) as Texture;
				break;
				
				
        }
        Iconobj.transform.localPosition = IconPostions[order].transform.localPosition;
        Iconobj.transform.localScale *= 0.7f;
    }
	
    /// <summary>
    /// courseNumber is passed to AddCourseButton under "mainpage", and clicks are routed to
    /// OnBtnClicked on this item's own GameObject.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "mainpage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
    }
    void LabelPos()
    {
        Vector3 LabelPos = InfoLabel.transform.localPosition;
        LabelPos.x += NGUIMath.CalculateRelativeWidgetBounds(InfoLabel.transform.parent, InfoLabel.transform).size.x + 30;
        LabelPos.y = 0;
        ProgressLabel.transform.localPosition = LabelPos;
    }
    private string prefix
    {
        get { return string.Format("{0}_", Game.PlayerData.Instance.AccountID); }
    }

    /// <summary>
    /// Level and VipLevel are read when the click happens and captured for the reward box. If the
    /// cooldown is active, the click is ignored.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        int Level = Game.GameApp.Instance.SelfData.Level;
        int VipLevel = Game.GameApp.Instance.SelfData.vipLevel;
        if (!ClickCD)
        {
            ClickCD = true;
            selfClickCD();
            if (src == CheckBtn)
            {
                // Any one of these blocks a claim, including the cached VIP and gold checks. A
                // Complete quest whose cached gold was short therefore falls into this branch and
                // is never claimed.
                if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Progress || CommonData.Instance.QuestTable[questID].status == Quest.Status.None || vipLv < vipLvRequest || nowGoldCoin < requestGoldCoin)
                {
                    if ( CommonData.Instance.QuestTable[questID].targetType == Quest.Target.OwnGolds && OnPushBuyGold != null )//點選前往去充值
                    {
					   
                        OnPushBuyGold();
                    }
                }else if(CommonData.Instance.QuestTable[questID].status == Quest.Status.Complete)//點選前往領取
                {
                    // The message formats targetParam2 into a translated pattern. The first
                    // callback sends the claim, and the second callback is empty.
                    UIMessageBox.Show(BackPanel.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5063151), CommonData.Instance.QuestTable[questID].targetParam2), CommonData.Instance.TranslatedString(8000001), () =>
                    {
						
						MessageHandler.GetQuestReward(questID, (bool ok, string msg) =>
                        {
							
                            if (ok)
                            {
                                // On success, the course step advances first, then the reward box
                                // and sound appear, and OnRefrash runs last.
                                CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
					            QuestMessageBox.ShowQuestMessage(BackPanel.GetComponent<UIPanel>(), questID, BackPage,Level,VipLevel);
                                GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                                if (OnRefrash != null)
                                {
									
                                    OnRefrash();
                                }
                            }
                            else
                            {
                                // On failure, a single-button box is shown whose action array
                                // holds one null entry.
                                UIMessageBoxInfo info = new UIMessageBoxInfo();
                                info.title = CommonData.Instance.TranslatedString(5000031);
                                info.infomation = CommonData.Instance.TranslatedString(5040126);
                                info.okString = CommonData.Instance.TranslatedString(5000014);
                                UIMessageBox.Show(info, BackPanel.GetComponent<UIPanel>(), new Action[] { null });
                            }
						});
                    }, 
                    CommonData.Instance.TranslatedString(5000661), () =>{});
                }
            }
        }
    }

    // Use this for initialization
	void Start()
    {
	}
	// Update is called once per frame
    void Update()
    {

    }
    private static Action dms;

    /// <summary>
    /// Set true by a click and cleared by selfClickCD.
    /// </summary>
    private bool ClickCD = false;
    private int vipLv;
    private int vipLvRequest;
    /// <summary>
    /// Stored as long and compared against the int price in OnBtnClicked.
    /// </summary>
    private long nowGoldCoin;
    private int requestGoldCoin;
    private void selfClickCD()
    {
        // Clears ClickCD through CDaemon.CallAfterFrames with a count of 5.
        CDaemon.CallAfterFrames(5, delegate
        {
            ClickCD = false;

        });
    }
}

/*
 * Builds a 25-day sign-in reward board. After three icon textures load, it spawns one box per day
 * in a five-wide grid and fills each box with a card button or an icon reward. A General card is
 * picked as the featured gift and gets a 3D model, stars and an effect. Progress values set from
 * outside decide which boxes are checked and where the normal and VIP claimable highlights sit.
 * Five treasure buttons unlock by day count; claiming one sends a server request, and its callback
 * marks that treasure as taken.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class DailyRewardContents : MonoBehaviour
{
    public GameObject BackGround;

    public GameObject CangetLight;
    public GameObject CangetLight_Vip;

    public UILabel MainGiftTitle;
    public UILabel MainGiftInfo;
    public UISprite MainGiftCountDays;
    public UILabel MainGiftName;

    public GameObject CharacterPos;         //角色位置
    public UILabel ListName;                //禮物清單字樣
    public UILabel ActivityTimeInfo;        //活動時間
    public UILabel GetCountStr;             //領取拉霸次數

    public GameObject SupplementBtn;        //補簽按鈕

    public UIButton[] BonusButton;          //寶箱獎勵按紐
    public UILabel[] BonusButtonLabel;      //寶箱獎勵按紐Label
    public GameObject[] BonusTreasureAlready;  //寶箱已領取圖片
    public GameObject[] BonusTreasure_sfx;

    public UILabel SupplementButtonStr;     //補簽按鈕文字

    /// <summary>
    /// row is the number of boxes per line, so the 25 days form five lines of five.
    /// </summary>
    private const int row = 5;
    private const int col = 6;
    /// <summary>
    /// Number of day boxes init builds; init reads ActivityData.OnlineGifts by the same index, so
    /// that list needs at least this many entries.
    /// </summary>
    public static int days = 25;
    private const int ofssetY = -20;
    private const float widthOffset = 120f;
    private const float heightOffset = -140f;
    private const float lineOffset = 10f;

    /// <summary>
    /// Day index for check marks: tickTo(progress) checks boxes 0 to progress-1, and tick() checks
    /// box progress and moves the highlight to the box after it. At -1, nothing is checked.
    /// </summary>
    [HideInInspector]
    public int progress = -1;
    /// <summary>
    /// VIP counterpart of progress; setCanGetLight puts the VIP highlight on box progress_Vip+1.
    /// </summary>
    [HideInInspector]
    public int progress_Vip = -1;
    [HideInInspector]
    public int buttonText = 5001251;

    private GameObject[] rewardBox;
    [HideInInspector]
    public CardButton mainGift;
    [HideInInspector]
    public GameObject DailyRewardPage;
    /// <summary>
    /// Whether the normal highlight is shown once setCanGetLight has positioned it.
    /// </summary>
    [HideInInspector]
    public bool canget = false;
    [HideInInspector]
    public bool canget_Vip = false;
    /// <summary>
    /// Base key into the treasure table: 100000 plus 100 per gift cycle. For example, cycle 2 gives
    /// 100200, and its treasures are keys 100201 to 100205.
    /// </summary>
    [HideInInspector]
    public int TreasureGroup;

    private ABAssetModel assetModel;
    private List<string> assetNames;

    public GameObject CharacterModel;    //角色模型
    private Animation CharacterAnimation;

    public UIButtonMessage btnMsg;

    public GameObject CharacterStar;
    public GameObject Character_sfx;
    /// <summary>
    /// Called when the asset task finishes; non-card rewards need the loaded textures, so building
    /// the board waits for this.
    /// </summary>
    void onLoadComplete(int index)
    {
        init();
    }

    void onLoadError(int index, string error)
    {
    }

    void Start()
    {
        // Stays hidden until init has built the board and shows it again.
        gameObject.SetActive(false);

        // Order matters: init maps reward types 2, 3 and 4 to entries 0, 1 and 2 of this list.
        assetNames = new List<string>();
        assetNames.Add("Texture/Icon/ICON_friend");
        assetNames.Add("Texture/Icon/ICON_money01");
        assetNames.Add("UILocal/Texture/present_gold");
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = onLoadComplete;
        listener.onLoadError = onLoadError;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetNames, listener);
    }

    void init()
    {
        UnityEngine.Object rewardBoxPrefab = Resources.Load("UILocal/Prefabs/DailyRewardBox");
        GameObject cardButtonPrefab = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
        GameObject rewardButtonPrefab = Resources.Load("UILocal/Prefabs/reward") as GameObject;
        Vector3 diviation = new Vector3(0, 0, -1);
        Vector3 offset = Vector3.zero;
        if (null != CangetLight)
        {
            CangetLight.transform.localPosition = offset;
            CangetLight.SetActive(false);
            CangetLight_Vip.SetActive(false);
        }

        rewardBox = new GameObject[days];
        Vector3 scale;
        List<Game.OnlineGift> OnlineGiftData = Game.GameApp.Instance.ActivityData.OnlineGifts;
        Texture rewardTexture = null;
        UnityEngine.Transform draggablePanelTran = transform.FindChild("DraggablePanel");
        //獎勵設置
        for (int i = 0; i < days; i++)
        {
            //生成獎勵
            rewardBox[i] = (GameObject)Instantiate(rewardBoxPrefab);
            scale = rewardBox[i].transform.localScale;
            // Boxes go under DraggablePanel so they scroll with it, falling back to this object if
            // that child is absent. The prefab scale is saved before reparenting and restored
            // afterwards.
            rewardBox[i].transform.parent = draggablePanelTran == null ? gameObject.transform : draggablePanelTran; 
            // Column i%5 minus 2 gives -2 to 2, so x runs from -240 to 240. The row i/5 uses
            // integer division, so day 0 gets y = (0-2.5)*-140-20 = 330 and day 24 gets
            // (4-2.5)*-140-20 = -230.
            diviation.x = ((float)(i % row) - 2) * widthOffset;
            diviation.y = (i / row - 2.5f) * heightOffset + ofssetY;
            rewardBox[i].transform.localPosition = diviation;
            rewardBox[i].transform.localScale = scale;
            Mail.Attachment info = OnlineGiftData[i].GiftInfo;
            Game.OnlineGift giftInfo = OnlineGiftData[i];
            //每天獎勵次數
            UILabel dayLabel = rewardBox[i].transform.FindChild("day").GetComponent<UILabel>();
            dayLabel.text = string.Format(MainUIGeneral.FormatString(5120601), i + 1);

            //數量
            UILabel amountLabel = rewardBox[i].transform.FindChild("amount").GetComponent<UILabel>();            
            amountLabel.text = "x" + info.m_Amount;

            // Boxes with a VIP double level show that level and its sprite; all other boxes hide
            // both.
            if (giftInfo.VipDoubleLevel > 0)
            {
                UILabel vipDoubleLvLabel = rewardBox[i].transform.FindChild("VipDoubleLevel").GetComponent<UILabel>();
                vipDoubleLvLabel.text = string.Format(MainUIGeneral.FormatString(5062035), giftInfo.VipDoubleLevel);


                rewardBox[i].transform.FindChild("VipDoubleSprite").gameObject.SetActive(true);
            }
            else
            {
                rewardBox[i].transform.FindChild("VipDoubleLevel").gameObject.SetActive(false);
                rewardBox[i].transform.FindChild("VipDoubleSprite").gameObject.SetActive(false);
            }

            GameObject reward;
            UIButtonMessageEx buttonEx;
            DailyRewardItem dri;

            switch (info.m_Type)
            {
                // Type 0 adds no reward child, so later FindChild("reward") lookups on that box
                // return null.
                case 0:
                    break;
                //卡片
                case 1:
                    // A card reward uses the card button prefab. A long press sends
                    // OnCardButtonLongPress to the page, and dragging cancels the press so the
                    // list can still scroll.
                    reward = NGUITools.AddChild(rewardBox[i], cardButtonPrefab);
                    reward.name = "reward";
                    offset = reward.transform.localPosition;
                    offset.z = -1;
                    offset.y = 9;
                    reward.transform.localScale = new Vector4(0.9f, 0.9f, 1f);
                    reward.transform.localPosition = offset;
                    reward.AddComponent<UIDragScrollView>();
                    buttonEx = reward.AddComponent<UIButtonMessageEx>();
                    MainUIGeneral.AddDoubleClickPreventer(reward);
                    buttonEx.trigger = UIButtonMessageEx.Trigger.OnRelease;
                    buttonEx.cancelPressWhenDragging = true;
                    buttonEx.target = DailyRewardPage;
                    buttonEx.longPressDuration = 0.3f;
                    buttonEx.functionName = "OnCardButtonLongPress";
                    dri = reward.AddComponent<DailyRewardItem>();
                    if (null != dri)
                    {
                        dri.Index = i;
                        dri.CanGet = false;
                        dri.CanGet_Vip = false;
                    }
                    CardButton rwcb = reward.GetComponent<CardButton>();
                    reward.transform.FindChild("LV_back").gameObject.SetActive(false);
                    reward.transform.FindChild("LV_Info").gameObject.SetActive(false);
                    CardButton.Property cardButtonProp = new CardButton.Property();
                    cardButtonProp.card = MainUIGeneral.GenerateDefaultCard(info.m_ID);
                    cardButtonProp.isBottomShow = false;
                    rwcb.ShowCardButton(cardButtonProp);
                    rwcb.dontAddCardButtonEvent = true;
                    // The featured gift is a General card from the list; if several are General,
                    // the last one found wins.
                    if (rwcb.ButtonCard.Info.Type == CardType.General)
                    {
                        mainGift = rwcb;
                    }
                    reward.AddComponent<BoxCollider>();
                    break;

                default:
                    // 生成獎勵模塊
                    reward = NGUITools.AddChild(rewardBox[i], rewardButtonPrefab);
                    MainUIGeneral.AddUIButtonSoundPlayer(reward, MainUIGeneral.SoundSgear);
                    reward.name = "reward";
                    offset = reward.transform.localPosition;
                    offset.z = -1;
                    offset.y = 9;
                    reward.transform.localPosition = offset;
                    reward.transform.localScale = new Vector4(0.9f, 0.9f, 1f);
                    reward.AddComponent<UIDragScrollView>();
                    buttonEx = reward.AddComponent<UIButtonMessageEx>();
                    MainUIGeneral.AddDoubleClickPreventer(reward);
                    buttonEx.trigger = UIButtonMessageEx.Trigger.OnRelease;
                    buttonEx.cancelPressWhenDragging = true;
                    buttonEx.target = DailyRewardPage;
                    buttonEx.longPressDuration = 0.3f;
                    buttonEx.functionName = "OnCardButtonLongPress";
                    dri = reward.AddComponent<DailyRewardItem>();
                    if (null != dri)
                    {
                        dri.Index = i;
                        dri.CanGet = false;
                        dri.CanGet_Vip = false;
                    }

                    // 貼圖
                    switch (info.m_Type)
                    {
                        // rewardTexture is declared outside the loop, so any type other than 2 to
                        // 4 keeps the texture set for an earlier box.
                        case 2:
                            rewardTexture = assetModel.GetAsset(assetNames[0]) as Texture;
                            break;
                        case 3:
                            rewardTexture = assetModel.GetAsset(assetNames[1]) as Texture;
                            break;
                        case 4:
                            rewardTexture = assetModel.GetAsset(assetNames[2]) as Texture;
                            break;
                    }

                    reward.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = rewardTexture;
                    break;
            }
        }

        // Runs after every box exists, because it reads the mainGift chosen in the loop.
        setUpMainGift();
        
        if (null != SupplementButtonStr)
        {
            SupplementButtonStr.text = MainUIGeneral.FormatString(5062007);
        }

        // After two frames, moves the panel to y 0 and shifts clipOffset by the same amount, so
        // the visible area stays where it was. For example, panel y -50 with clip y 10 becomes
        // panel y 0 with clip y -40.
        CDaemon.CallAfterFrames(2, delegate
        {
            Vector3 vec = draggablePanelTran.localPosition;
            float clipY = draggablePanelTran.localPosition.y + gameObject.transform.FindChild("DraggablePanel").gameObject.GetComponent<UIPanel>().clipOffset.y;
            vec.y = 0;
            draggablePanelTran.localPosition = vec;
            gameObject.transform.FindChild("DraggablePanel").gameObject.GetComponent<UIPanel>().clipOffset = new Vector2(0, clipY);
            gameObject.transform.FindChild("DraggablePanel").gameObject.GetComponent<UIScrollView>().ResetPosition();
        });

        MainUIGeneral.AddUIButtonSoundPlayer(SupplementBtn, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddUIButtonMessage(SupplementBtn, DailyRewardPage, "OnSupplement", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(SupplementBtn, "DailyRewardContents", "Receive");
        MainUIGeneral.AddDoubleClickPreventer(SupplementBtn);

        transform.FindChild("pageInfo").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5001248);
        transform.FindChild("contentInfo").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5001249);
        ActivityTimeInfo.text = string.Format(MainUIGeneral.FormatString(5062029), GameApp.Instance.ActivityData.OnlieGiftPeriod);
        // The date line is shown unless the ShowOnlineGiftDate setting is false; the default is
        // true.
        ActivityTimeInfo.enabled = Game.PlayerData.Instance.DBGameSettings.Get<bool>
            ("ShowOnlineGiftDate", true);

        // Days before progress are checked off before the board is shown.
        tickTo(progress);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Updates the count label (progress+1) and the five treasure states. A treasure glows once the
    /// day count reaches its Day and fewer than i+1 treasures are claimed. The first
    /// OnlineGiftTreasure buttons show as taken and are disabled; for example, a value of 2 locks
    /// buttons 0 and 1.
    /// </summary>
    public void setUpSupplementCount()
    {
        if (null != GetCountStr)
        {
            GetCountStr.text = string.Format(MainUIGeneral.FormatString(5062030), progress + 1);
        }

        TreasureGroup = 100000 + Game.PlayerData.Instance.OnlineGift_Cycle * 100;

        int treasureIndex = Game.PlayerData.Instance.OnlineGiftTreasure;
        for (int i = 0; i < 5; i++)
        {
            if (Game.PlayerData.Instance.OnlineGiftIndex + 1 >= CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + i + 1].Day && Game.PlayerData.Instance.OnlineGiftTreasure < i + 1)
            {
                BonusTreasure_sfx[i].SetActive(true);
            }

            if (i < treasureIndex)
            {
                BonusTreasureAlready[i].SetActive(true);
                BonusTreasure_sfx[i].SetActive(false);
                BonusButton[i].isEnabled = false;

                
            }
            else
            {
                BonusTreasureAlready[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the titles and treasure states. If a General card was found, it also sets the card's
    /// name, countdown text, stars, 3D model, effect and treasure buttons.
    /// </summary>
    private void setUpMainGift()
    {
        if (null != MainGiftTitle)
        {
            MainGiftTitle.text = MainUIGeneral.FormatString(5062005);
        }

        if (null != ListName)
        {
            ListName.text = MainUIGeneral.FormatString(5062022);
        }

        setUpSupplementCount();
        
        if (null != mainGift)
        {
            if (null != MainGiftName)
            {
                MainGiftName.text = MainUIGeneral.FormatString(mainGift.ButtonCard.Info.Name);
            }

            if (null != MainGiftInfo)
            {
                // The argument is the distance from day index 6; for example, index 2 gives 4.
                MainGiftInfo.text = string.Format(MainUIGeneral.FormatString(5062028), Mathf.Abs(PlayerData.Instance.OnlineGiftIndex - 6));
            }


            // 更改角色星等的樣式
            GameObject MainGiftInfoParent = MainGiftInfo.gameObject.transform.parent.gameObject;
            // Moves the info block to the PCName layer, and its children to the star layer, so
            // they render with the character model.
            MainGiftInfoParent.layer = LayerMask.NameToLayer("PCName");


            //於持續簽到時角色星等見數值更動時需更改角色星星欄位
            foreach (Transform card in MainGiftInfoParent.GetComponentsInChildren<Transform>(true))
            {
                card.gameObject.layer = CharacterStar.layer;
            }

            //觸發角色要顯示出來的星星數量
            if (null != CharacterStar)
            {

                // Adds one star prefab per star level of the featured card, then repositions the
                // grid once all stars are added.
                for (int i = 0; i < mainGift.ButtonCard.Star; i++)
                {
                    GameObject obj = NGUITools.AddChild(CharacterStar, Resources.Load("UILocal/Prefabs/star_Sprite") as GameObject);
                }
                CharacterStar.transform.parent.gameObject.layer = LayerMask.NameToLayer("PCName");


                //於持續簽到時角色星等見數值更動時需更改角色星星欄位
                foreach (Transform card in CharacterStar.GetComponentsInChildren<Transform>(true))
                {
                    card.gameObject.layer = CharacterStar.layer;
                }

                if (CharacterStar.GetComponent<UIGridEx>() != null)
                {
                    CharacterStar.GetComponent<UIGridEx>().Reposition();
                }
            }
            // The model and effect are created only if missing, so later calls do not make
            // duplicates.
            if (DailyRewardPage.GetComponent<DailyRewardPage>().Model == null)
            {
                ShowRole(mainGift.ButtonCard.InfoID);
            }
            if (Character_sfx == null)
            {
                ShowRole_sfx();
            }


            /*寶箱支援部分*/
            TreasureGroup = 100000 + Game.PlayerData.Instance.OnlineGift_Cycle * 100;
            BonusButtonLabel[0].text = string.Format(MainUIGeneral.FormatString(5062023), 
                CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + 1].Day);
            BonusButtonLabel[1].text = string.Format(MainUIGeneral.FormatString(5062023),
                CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + 2].Day);
            BonusButtonLabel[2].text = string.Format(MainUIGeneral.FormatString(5062023), 
                CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + 3].Day);
            BonusButtonLabel[3].text = string.Format(MainUIGeneral.FormatString(5062023),
                CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + 4].Day);
            BonusButtonLabel[4].text = string.Format(MainUIGeneral.FormatString(5062023),
                CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + 5].Day);

            // All five buttons share one handler, which works out the pressed button from
            // UIButton.current.
            EventDelegate.Add(BonusButton[0].onClick, OnTreasureClick);
            EventDelegate.Add(BonusButton[1].onClick, OnTreasureClick);
            EventDelegate.Add(BonusButton[2].onClick, OnTreasureClick);
            EventDelegate.Add(BonusButton[3].onClick, OnTreasureClick);
            EventDelegate.Add(BonusButton[4].onClick, OnTreasureClick);



            int treasureIndex = Game.PlayerData.Instance.OnlineGiftTreasure;
            for (int i = 0; i < 5; i++)
            {
                if (Game.PlayerData.Instance.OnlineGiftIndex + 1 >= CommonData.Instance.OnlineGiftTreasure.Data[TreasureGroup + i + 1].Day && Game.PlayerData.Instance.OnlineGiftTreasure < i + 1)
                {
                    BonusTreasure_sfx[i].SetActive(true);
                }

                if (i < treasureIndex)
                {
                    BonusTreasureAlready[i].SetActive(true);
                    BonusTreasure_sfx[i].SetActive(false);
                    BonusButton[i].isEnabled = false;
                }
                else
                {
                    BonusTreasureAlready[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Hides the top dialog box, then creates the character with its pose animations
    /// asynchronously. The callback stores the model on the page, attaches the card and long-press
    /// handling, and places the model. Its collider is added 120 frames later, and only if the
    /// model still exists then.
    /// </summary>
    public void ShowRole(int cardInfoID)
    {
        if (Main.Instance.topFrame.dialogBox != null)
        {
            Main.Instance.topFrame.dialogBox.gameObject.SetActive(false);
        }
        // 卡片子元素對於3D模型加入UI系統
        AnimationHandler.AnimeID[] poseAnimeIDs = new AnimationHandler.AnimeID[]
        {
            AnimationHandler.AnimeID.WAIT,
            AnimationHandler.AnimeID.ATTACK_01,
            AnimationHandler.AnimeID.ATTACK_02,
            AnimationHandler.AnimeID.ATTACK_03,
            AnimationHandler.AnimeID.ATTACK_04,
            AnimationHandler.AnimeID.ATTACK_05,
            AnimationHandler.AnimeID.SKILL,
            AnimationHandler.AnimeID.SKILL_CATCH
        };

        UICharacter.Create(cardInfoID, poseAnimeIDs, (uiCharacter) =>
        {
            uiCharacter.Pose(true);
            DailyRewardPage.GetComponent<DailyRewardPage>().Model = uiCharacter.gameObject;
            CharacterModel =DailyRewardPage.GetComponent<DailyRewardPage>().Model;     //角色模型
            CharacterModel.AddComponent<DailyReward_Model>().card = mainGift.ButtonCard;

            //延遲角色製作碰撞體
            CDaemon.CallAfterFrames(120, () =>
            {
                if (CharacterModel != null)
                {
                    BoxCollider box = CharacterModel.AddComponent<BoxCollider>();
                    box.size = new Vector3(1f, 1.5f, 0f);
                    box.center = new Vector3(1f, 0.3f, 0f);
                }
            });
            UIButtonMessageEx buttonEx = CharacterModel.AddComponent<UIButtonMessageEx>();
            MainUIGeneral.AddDoubleClickPreventer(CharacterModel);
            buttonEx.trigger = UIButtonMessageEx.Trigger.OnRelease;
            buttonEx.cancelPressWhenDragging = true;
            buttonEx.target = DailyRewardPage;
            buttonEx.longPressDuration = 0.3f;
            buttonEx.functionName = "OnCardButtonLongPress";

            // Projects CharacterPos through the GUI camera to the screen, then back out through
            // the model camera, so the model lines up with the UI anchor. Only x is used; y and z
            // are fixed.
            Vector3 UIworldPosition = Main.Instance.topFrame.GUI_Camera.WorldToScreenPoint(CharacterPos.transform.position);
            Vector3 S2W = Main.Instance.topFrame.modelCamera.ScreenToWorldPoint(new Vector3(UIworldPosition.x, UIworldPosition.y, Mathf.Abs(UIworldPosition.z)));
            CharacterModel.transform.localPosition = new Vector3(S2W.x, -0.45f, -0.7f);
            // The facing angle comes from the GiftHeroOriented game setting.
            CharacterModel.transform.localEulerAngles = new Vector3(0, CommonData.Instance.GameSettings.GiftHeroOriented, 0);
            CharacterModel.transform.localScale = new Vector3(.7f, .7f, .7f);

            ModelUse model = CharacterModel.AddComponent<ModelUse>();

        }, true);
    }
    /// <summary>
    /// Creates the card effect at most once, under this object at a fixed offset.
    /// </summary>
    public void ShowRole_sfx()
    {
        if (Character_sfx == null)
        {
            Character_sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/card_purple_back_OnlineGift") as GameObject);
            Character_sfx.transform.localPosition = new Vector3(-355, -60, 0);
        }

    }

    public void tick()
    {
        tick(progress);
    }
    /// <summary>
    /// Checks off box index by showing its check mark and either the card mask or the icon blocker.
    /// While canget_Vip is set, the box right after the VIP progress is left unchecked. An
    /// out-of-range index skips this, but if index equals progress the highlights still move.
    /// </summary>
    void tick(int index)
    {
        if (index >= 0 && index < rewardBox.Length)
        {
            Transform reward = rewardBox[index].transform.FindChild("reward");
            
            GameObject CheckMark = rewardBox[index].transform.FindChild("CheckMark").gameObject;
            CardButton cb = reward != null ? reward.GetComponent<CardButton>() : null;
            if (cb)
            {
                CheckMark.GetComponent<UISprite>().enabled = true;
                if (cb.MaskObject) cb.MaskObject.SetActive(true);
            }
            else
            {
                CheckMark.GetComponent<UISprite>().enabled = true;
                if (reward != null) reward.FindChild("Blocker").GetComponent<UISprite>().enabled = true;
            }
            if (canget_Vip && index == PlayerData.Instance.OnlineGiftIndex_Vip + 1)
            {
                
                if (cb)
                {
                    CheckMark.GetComponent<UISprite>().enabled = false;
                    if (cb.MaskObject) cb.MaskObject.SetActive(false);
                }
                else
                {
                    CheckMark.GetComponent<UISprite>().enabled = false;
                    if (reward != null) reward.FindChild("Blocker").GetComponent<UISprite>().enabled = false;
                }
            }
        }

        if (progress == index)
        {
            setCanGetLight(progress+1, progress_Vip+1);
        }
    }
    /// <summary>
    /// Ticks boxes 0 to to-1; a value of 0 or -1 does nothing. When called with progress, as init
    /// does, index never equals progress, so the highlights do not move.
    /// </summary>
    void tickTo(int to)
    {
        for (int i = 0; i < to; i++)
        {
            tick(i);
        }
    }
    /// <summary>
    /// Moves each highlight onto its box, 9 units up to match the reward child, and marks that
    /// box's DailyRewardItem as claimable. An index of rewardBox.Length or more, such as 25 after
    /// the last day, leaves that highlight where it was.
    /// </summary>
    void setCanGetLight(int iIndex, int iIndex_Vip)
    {
        if (null != CangetLight)
        {
            Vector3 offset = Vector3.zero;
            if (rewardBox.Length > iIndex)
            {
                Transform reward = rewardBox[iIndex].transform.FindChild("reward");
                DailyRewardItem drItem = reward != null ? reward.GetComponent<DailyRewardItem>() : null;
                if (null != drItem)
                {
                    drItem.CanGet = true;
                }
                offset = rewardBox[iIndex].transform.localPosition;
                offset.y += 9;
                CangetLight.transform.localPosition = offset;
                CangetLight.SetActive(canget);
            }

            if (rewardBox.Length > iIndex_Vip)
            {
                Transform reward = rewardBox[iIndex_Vip].transform.FindChild("reward");
                DailyRewardItem drItem = reward != null ? reward.GetComponent<DailyRewardItem>() : null;
                if (null != drItem)
                {
                    drItem.CanGet_Vip = true;
                }
                offset = rewardBox[iIndex_Vip].transform.localPosition;
                offset.y += 9;
                CangetLight_Vip.transform.localPosition = offset;
                CangetLight_Vip.SetActive(canget_Vip);
            }
        }

    }
    /// <summary>
    /// Works out which treasure button was pressed, defaulting to 0 if none matches. If the day
    /// count (OnlineGiftIndex+1) has reached the treasure's Day, the message gets a confirm
    /// callback that sends the claim; otherwise it is shown without one.
    /// </summary>
    public void OnTreasureClick()
    {
        GameObject CheckButton = UIButton.current.gameObject;
        int iIndex = 0;
        for (int i = 0; i < BonusButton.Length; i++)
        {
            if (CheckButton == BonusButton[i].gameObject)
            {
                iIndex = i;
            }
        }
        int TreasureID = TreasureGroup + iIndex + 1;

        if (Game.PlayerData.Instance.OnlineGiftIndex + 1 >= CommonData.Instance.OnlineGiftTreasure.Data[TreasureID].Day)
        {
            OnlineGiftTreasureMessage.ShowTreasureMessage(DailyRewardPage.GetComponent<DailyRewardPage>().PagePanel, TreasureID, gameObject, true, () =>
            {
                SendGetMsg(TreasureID);
            });
        }
        else
        {
            OnlineGiftTreasureMessage.ShowTreasureMessage(DailyRewardPage.GetComponent<DailyRewardPage>().PagePanel, TreasureID, gameObject, false, null);
        }
    }
    /// <summary>
    /// When the server replies, GetTreasureCallBack marks the treasure as taken.
    /// </summary>
    private void SendGetMsg(int treasureID)
    {
        MessageHandler.Instance.GetOnlineGiftTreasure(treasureID,
        delegate()
        {
            GetTreasureCallBack(treasureID);
        });
    }
    private void GetTreasureCallBack(int treasureID)
    {
        OnlineGiftTreasureMessage.ShowTreasureMessage_CallBack(DailyRewardPage.GetComponent<DailyRewardPage>().PagePanel, treasureID, gameObject, true);

        // Gets the button from the key's last digit: 100203 gives 3, which is button 2. This
        // depends on treasure keys ending in 1 to 5.
        int index = treasureID % 10;
        index -= 1;
        BonusTreasureAlready[index].SetActive(true);
        BonusButton[index].isEnabled = false;
        BonusTreasure_sfx[index].SetActive(false);
        Main.Instance.topFrame.Refresh();
    }
    void Update()
    {

    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
/// <summary>
/// Per-box marker holding the day index and whether the normal or VIP claim is open; init sets both
/// flags false and setCanGetLight turns them on.
/// </summary>
public class DailyRewardItem : MonoBehaviour
{
    public int Index;
    public bool CanGet;
    public bool CanGet_Vip;
}

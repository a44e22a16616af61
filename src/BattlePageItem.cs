/*
 * Drives one tile on the battle page, shown either as a level group or as a single level depending
 * on which property is assigned. The LevelGroup setter loads textures and builds bonus and
 * countdown text from the group's bonus or opening activity. It then picks a clear, locked, new or
 * plain badge from the enter check and the player's progress. The Level setter sets the button
 * icon, decides whether the level can be entered, and fills in title, stamina, difficulty and
 * stars. SetupClear and SetupNew share the clearNew sprite, one removing and the other adding its
 * pulsing alpha tween.
 */
using UnityEngine;
using Game;
using System;
using System.Collections.Generic;

public class BattlePageItem : MonoBehaviour
{
    /// <summary>
    /// Read by index: the Level setter uses entries 1 and 3, so at least four colours must be
    /// assigned.
    /// </summary>
    public Color[]  bottomLabelColor;				//火,水 风
    public UIButtonSkin[] backgroundSkin; 	//Note [0]Levels[1]Guild
    /// <summary>
    /// Holds the stamina cost of the last enterable level assigned through Level; it is not updated
    /// when that level is locked.
    /// </summary>
    public int         levelSta;
    public UISprite[] ChapterName;
    /// <summary>
    /// 章节名
    /// </summary>
    public GameObject NameObj;
    public GameObject[] Stars;		//Note for Levels
    public UISprite clearNew;		//Note for Levels
    public UISprite locked;		    //Note for Levels && Guild
    public UISprite blackPlane;		//Note for Levels && Guild
    public UILabel labelTitle;		//Note for Levels
    public UILabel labelBottom1;    //Note for Levels && Guild
    public UILabel labelBottom2;	//Note for Levels
    public UILabel labelBottom3;	//Note for Levels
    public UILabel labelBottom4;	//Note for Levels 
    public UILabel labelBottom5;    //(CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxActivityRound - 
    //玩家打过次数)/CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxActivityRound

    public UITexture texture;

    //Note for Levels && Guild
    public UITexture background;

    public UISprite nameSprite;
    public int backgroundType;
    //Note	Lv->0	act->1	guiid->2
    public UIButton button;
    public UIButton Tip;


    private LevelGroup levelGroup;
    private LevelInfo level;

    string LoadTexture = "Texture/UI/";
    /// <summary>
    /// Text IDs for activity bonus lines, indexed by activity type minus one; an entry of -1 means
    /// that activity type shows no bonus line.
    /// </summary>
    private static int[] formationString =
                    new int[]
                    {
                        5000304,
                        5000306,
                        5000312,
                        5000305,
                        -1,
                        -1,
                        -1,
                        -1,
                        -1,
                        -1,
                        -1,
                        5000317,
                        -1,
                        -1,
                        -1,
                        -1,
                        5066051,
                        -1,
                        -1,
                        -1,
                        -1,
                        -1,
                        -1,
                    };
    /// <summary>
    /// Countdown format IDs: the rows are used for days, hours and minutes, column 0 while the
    /// activity is running and column 1 before it next starts.
    /// </summary>
    private static int[,] timeFormationString =
                    new int[,]
                    {
                        { 5000307, 5000313 },
                        { 5000308, 5000314 },
                        { 5000309, 5000315 },
                    };
    #region property
    public LevelGroup LevelGroup
    {
        get { return levelGroup; }
        set
        {
            levelGroup = value;
            // Assigning null hides the tile and skips every other update.
            if (levelGroup == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            nameSprite.enabled = false;
            // A value of "0" in the background or model texture field means the group has none,
            // and the matching widget is disabled instead of loaded.
            string prefix2 = "Texture/UI/";
            //Background
            if (levelGroup.Info.m_BackGround != "0")
            {
                background.mainTexture = Resources.Load(prefix2 + levelGroup.Info.m_BackGround) as Texture;
            }
            else
            {
                background.enabled = false;
            }

            if (levelGroup.Info.m_ModelTexture != "0")
            {
                texture.mainTexture = Resources.Load(LoadTexture + levelGroup.Info.m_ModelTexture) as Texture;
            }
            else
            {
                texture.enabled = false;
            }

            if (levelGroup.Info.Type == LevelGroupType.Guild) //公会副本图片内容
            {
                // Guild groups show their name as a pixel-perfect sprite from the language name
                // atlas and hide the usual name object.
                nameSprite.atlas = CommonData.Instance.AtlasLanguage("Name"); ;
                NameObj.SetActive(false);
                nameSprite.spriteName = levelGroup.Info.m_NameTexture;
                nameSprite.MakePixelPerfect();
                nameSprite.enabled = true;
            }

            Activity bonusActivity = levelGroup.BonusActivity;
            Activity openingActivity = levelGroup.OpenActivity;
            // Without an opening activity the button stays enabled; with one, the button follows
            // that activity's availability.
            button.isEnabled = openingActivity != null ? openingActivity.IsAvailable : true;

            // A bonus activity takes over only while it is available; otherwise the opening
            // activity, which may be null, supplies the text.
            Activity useActivity = (bonusActivity != null && bonusActivity.IsAvailable) ? bonusActivity : openingActivity;
            labelBottom1.text = string.Empty;
            labelBottom1.color = Color.white;
            if (useActivity != null)
            {
                // Activity types start at 1, so type 1 reads formationString[0].
                int i = (int)useActivity.Type - 1;
                if (levelGroup.Info.m_RewardTabelID != 0)
                {
                    labelBottom1.text = CommonData.Instance.TranslatedString(levelGroup.Info.m_RewardTabelID) + "\n";
                }
                // BonusFactor is divided by 100 before formatting, so a factor of 150 prints as
                // 1.5; the [00FF00]...[-] markup colours the line green in the label.
                labelBottom1.text += ((formationString[i] < 0) ? string.Empty : "[00FF00]" + string.Format(MainUIGeneral.FormatString(formationString[i]), useActivity.BonusFactor / 100f) + "[-]");
                labelBottom1.transform.localScale = new Vector3(1, 1, 1);

                // An activity open all day on every day gets no countdown.
                if (useActivity.IsEveryDay && useActivity.IsWholeDay)
                {
                    labelBottom3.text = string.Empty;
                }
                else
                {
                    bool hadOpen = useActivity.IsAvailable;
                    // While the activity is running the countdown runs to its end time; otherwise
                    // it runs to its next start.
                    DateTimeOffset end = hadOpen ? useActivity.EndTime : useActivity.NextStartTime;
                    int si = hadOpen ? 0 : 1;
                    TimeSpan timeLeft = end - ServerTime.Now;
                    // Only the largest non-zero unit is shown: 1 day 5 hours gives the day format
                    // with 1, 3 hours 20 minutes gives the hour format with 3, and 45 minutes
                    // gives the minute format with 45. TimeSpan.Hours is only the hour part within
                    // a day, which is why days are tested first.
                    if (timeLeft.Days > 0)
                    {
                        labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[0, si]), timeLeft.Days);
                    }
                    else if (timeLeft.Hours > 0)
                    {
                        labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[1, si]), timeLeft.Hours);
                    }
                    else
                    {
                        labelBottom3.text = string.Format(MainUIGeneral.FormatString(timeFormationString[2, si]), timeLeft.Minutes);
                    }
                }
                labelBottom3.transform.localScale = new Vector3(1, 1, 1);
                labelBottom4.gameObject.SetActive(true);
                // The open-time text is set only when the level group table has an entry for this
                // group ID; otherwise labelBottom4 keeps its previous text.
                if (CommonData.Instance.LevelGroupTable.Data.ContainsKey(levelGroup.Info.m_ID))
                {
                    labelBottom4.text = CommonData.Instance.TranslatedString(CommonData.Instance.LevelGroupTable.Data[levelGroup.Info.m_ID].m_OpenTimeID);
                }

                //显示每日活动章节点的文本数据
                if (labelBottom5 != null)
                {
                    // Remaining runs are the VIP level's maxActivityRound minus the daily pass
                    // count stored for this group ID.
                    int activityCount = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxActivityRound;
                    int numberInt = activityCount - GameApp.Instance.SelfData.dailyActivityPassCount[levelGroup.Info.m_ID];

                    string strJudge = CommonData.Instance.TranslatedString(5066011);
                    // The translated text is split on the <$t> marker. The remaining count goes
                    // after the first piece and the maximum after the second, so with a maximum of
                    // 3 and one run done the label reads piece0, 2, piece1, 3. Fewer than two
                    // pieces leaves the label unchanged.
                    string[] dividerJudge = new string[] { "<$t>" };
                    string[] spliteJudge = strJudge.Split(dividerJudge, 10, StringSplitOptions.RemoveEmptyEntries);

                    if (spliteJudge.Length >= 2)
                    {
                        labelBottom5.text = spliteJudge[0] + numberInt + spliteJudge[1] + activityCount;
                    }
                }
            }
            else
            {
                // With no activity, the bonus and countdown text are cleared and the open-time
                // label is hidden.
                labelBottom1.text = string.Empty;
                labelBottom3.text = string.Empty;
                labelBottom4.gameObject.SetActive(false);
            }

            if (levelGroup.Info.Type == LevelGroupType.Guild) // Note for Guild
            {
                // Guild groups show their title left-aligned at a fixed local position.
                labelBottom2.text = levelGroup.Info.Title;
                labelBottom2.pivot = UIWidget.Pivot.Left;
                labelBottom2.transform.localPosition = new Vector3(-146, 22, -1);
                labelBottom2.transform.localScale = new Vector3(1, 1, 1);
            }
            clearNew.enabled = true;
            EnterLevelResult result;
            // The result of this enter check decides the lock state below.
            PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out result);
            clearNew.enabled = true;
            if (locked != null) locked.enabled = false;
            if (blackPlane != null) blackPlane.enabled = false;
            // A cleared group shows the clear badge even when the enter check fails. Only
            // uncleared groups can show as locked, and only enterable ones as new.
            if (GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_ID))
            {
                SetupClear();
            }
            else if (result != EnterLevelResult.OK)
            {
                clearNew.enabled = false;
                if (locked != null) locked.enabled = true;
                if (blackPlane != null) blackPlane.enabled = true;
            }
            else if (GameApp.Instance.SelfData.IsNewLevelGroup(levelGroup.Info.m_ID))
            {
                SetupNew();
            }
            else
            {
                clearNew.enabled = false;
            }
        }
    }

   
    public LevelInfo Level
    {
        get { return level; }
        set
        {
            level = value;
            //Change Level is making Icon change.
            button.tweenTarget.GetComponent<UISprite>().spriteName = CommonData.Instance.MapInfoTable.Data[level.m_ID].m_IconName;
            button.normalSprite =
                button.hoverSprite =
                button.pressedSprite =
                button.disabledSprite =
                CommonData.Instance.MapInfoTable.Data[level.m_ID].m_IconName;
            gameObject.SetActive(true);
            EnterLevelResult result;

            // IDs from 700000 to 799999 are checked against MsgHandler level data instead of
            // PlayerData. Their group key is the ID divided by 100, so level 700305 is looked up
            // under 7003.
            bool isXiaoXiaoLeLevel = (level.m_ID >= 700000 && level.m_ID < 800000);
            bool isXiaoXiaoLeAvaliable = false;
            if (isXiaoXiaoLeLevel)
            {
                result = EnterLevelResult.LevelNotCompleted;
                if (GameApp.Instance.MsgHandler.levelDataDic.ContainsKey(level.m_ID / 100))
                {
                    List<LevelData> l = GameApp.Instance.MsgHandler.levelDataDic[level.m_ID / 100];
                    // minLevel ends as the lowest level ID in the group whose StartCount is not 1.
                    // It stays at 800000, above every ID in the range, when every entry has
                    // StartCount 1.
                    int minLevel = 800000;

                    for (int i = 0; i < l.Count; i++)
                    {
                        if (minLevel > l[i].LevelID && l[i].StartCount != 1)
                            minLevel = l[i].LevelID;
                        if (l[i].LevelID == level.m_ID)
                        {
                            // A StartCount of 1 marks this level as available and enterable.
                            if (l[i].StartCount == 1)
                            {
                                isXiaoXiaoLeAvaliable = true;
                                result = EnterLevelResult.OK;
                            }
                        }
                    }
                    // The lowest level whose StartCount is not 1 is also enterable. If 700301 has
                    // StartCount 1 and 700302 and 700303 do not, then 700301 and 700302 are
                    // enterable and 700303 stays locked.
                    if (minLevel == level.m_ID)
                    {
                        result = EnterLevelResult.OK;
                    }
                }
            }
            else
            {
                PlayerData.Instance.EnterLevelCheck(level, out result);
            }
            if (result != EnterLevelResult.OK)
            {
                // A level that cannot be entered loses its collider and button, title and badge.
                // It is tinted with bottomLabelColor[3] and hides all stars.
                button.gameObject.GetComponent<BoxCollider>().enabled = false;
                button.gameObject.GetComponent<UIButton>().enabled = false;
                labelTitle.enabled = false;
                clearNew.enabled = false;
                button.tweenTarget.GetComponent<UISprite>().color = bottomLabelColor[3];
                for (int i = 0; i < Stars.Length; i++)
                {
                    Stars[i].SetActive(false);
                }
            }
            else
            {
                // Levels in this range whose StartCount is 1 stay visible but cannot be clicked.
                if (isXiaoXiaoLeLevel && isXiaoXiaoLeAvaliable)
                {
                    button.gameObject.GetComponent<BoxCollider>().enabled = false;
                    button.gameObject.GetComponent<UIButton>().enabled = false;
                }
                int nStar = 0;
                if (isXiaoXiaoLeLevel)
                {
                    for (int i = 0; i < Stars.Length; i++)
                    {
                        Stars[i].SetActive(false);
                    }
                }
                else
                {
                    // Stars from index 0 up to the earned count get the filled sprite, so
                    // GetLevelStar must not return more than Stars.Length.
                    nStar = GameApp.Instance.SelfData.GetLevelStar(level.m_ID);
                    for (int i = 0; i < nStar; i++)
                    {

                        Stars[i].GetComponent<UISprite>().spriteName = "kf_k01_p15a";
                    }
                }

                labelTitle.text = CommonData.Instance.TranslatedString(CommonData.Instance.MapInfoTable.Data[level.m_ID].m_Name);
                labelBottom1.text = string.Empty;
                labelBottom2.text = CommonData.Instance.TranslatedString(5000310) + level.m_StaminaCost.ToString();
                labelBottom2.color = bottomLabelColor[1];
                labelBottom3.text = CommonData.Instance.TranslatedString(5000311) + level.m_Difficulty.ToString();
                labelBottom3.color = bottomLabelColor[1];
                clearNew.enabled = true;
                // Levels in this range show the clear badge when their StartCount is 1 and the new
                // badge otherwise; other levels use the player's clear and new flags.
                if (isXiaoXiaoLeLevel)
                {
                    if (isXiaoXiaoLeAvaliable)
                    {
                        SetupClear();
                    }
                    else
                    {
                        SetupNew();
                    }
                }
                else
                {
                    if (GameApp.Instance.SelfData.IsLevelClear(level.m_ID))
                    {
                        SetupClear();
                    }
                    else if (GameApp.Instance.SelfData.IsNewLevel(level.m_ID))
                    {
                        SetupNew();
                    }
                    else
                    {
                        clearNew.enabled = false;
                    }
                }
                levelSta = level.m_StaminaCost;
            }
        }
    }
    #endregion

    #region MonoBehaviour
    void Update()
    {
    }
    #endregion

    /// <summary>
    /// Shows the static clear badge. Removing a TweenAlpha left by SetupNew and resetting the
    /// colour to opaque white undoes any faded alpha that tween left behind.
    /// </summary>
    void SetupClear()
    {
        clearNew.atlas = CommonData.Instance.AtlasLanguage("Name");
        clearNew.spriteName = "clear";
        clearNew.MakePixelPerfect();
        TweenAlpha t = clearNew.GetComponent<TweenAlpha>();
        if (t != null)
        {
            Destroy(t);
            clearNew.color = new Color(1f, 1f, 1f);
        }
    }
    /// <summary>
    /// Shows the new badge pulsing between its current alpha and 0.3 over one second each way. The
    /// tween is added only when none exists, so repeated calls do not stack tweens.
    /// </summary>
    void SetupNew()
    {
        clearNew.atlas = CommonData.Instance.AtlasLanguage("Name");
        clearNew.spriteName = "new";
        if (clearNew.GetComponent<TweenAlpha>() == null)
        {
            TweenAlpha tween = TweenAlpha.Begin(clearNew.gameObject, 1f, 0.3f);
            tween.method = UITweener.Method.EaseIn;
            tween.style = UITweener.Style.PingPong;
        }
    }
    /// <summary>
    /// Copies the sprite set at backgroundSkin[style] onto the button; a missing array or
    /// out-of-range style leaves the button unchanged.
    /// </summary>
    void SetupBackground(int style)
    {
        if (backgroundSkin != null && backgroundSkin.Length > style)
        {
            UIButtonSkin bkgSkin = backgroundSkin[style];
            button.normalSprite = bkgSkin.normalSprite;
            button.hoverSprite = bkgSkin.hoverSprite;
            button.pressedSprite = bkgSkin.pressedSprite;
            button.disabledSprite = bkgSkin.disabledSprite;
            button.tweenTarget.GetComponent<UISprite>().spriteName = bkgSkin.normalSprite;
        }
    }

    /// <summary>
    /// Centres the chapter-name sprites as a row around x = 0: two sprites when the third character
    /// of m_NameTexture is '0', otherwise three. With widths 20 and 30 the total is 50, the first
    /// centre goes to -15 and the second to 10. m_NameTexture needs at least three characters.
    /// </summary>
    private void ResetChapterIconNum()
    {
        string texDes = levelGroup.Info.m_NameTexture;
        float allWidth = 0;
        if (texDes[2] == '0')
        {
            allWidth = ChapterName[0].width + ChapterName[1].width;
            var mp = ChapterName[0].gameObject.transform.localPosition;
            mp.x = -allWidth / 2 + ChapterName[0].width / 2;
            ChapterName[0].gameObject.transform.localPosition = mp;
            mp = ChapterName[1].gameObject.transform.localPosition;
            mp.x = -allWidth / 2 + ChapterName[0].width + ChapterName[1].width / 2;
            ChapterName[1].gameObject.transform.localPosition = mp;
        }
        else
        {
            allWidth = ChapterName[0].width + ChapterName[1].width + ChapterName[2].width;
            var mp = ChapterName[0].gameObject.transform.localPosition;
            mp.x = -allWidth / 2 + ChapterName[0].width / 2;
            ChapterName[0].gameObject.transform.localPosition = mp;
            mp = ChapterName[1].gameObject.transform.localPosition;
            mp.x = -allWidth / 2 + ChapterName[0].width + ChapterName[1].width / 2;
            ChapterName[1].gameObject.transform.localPosition = mp;
            mp = ChapterName[2].gameObject.transform.localPosition;
            mp.x = -allWidth / 2 + ChapterName[0].width + ChapterName[1].width + ChapterName[2].width / 2;
            ChapterName[2].gameObject.transform.localPosition = mp;
        }
    }
    /// <summary>
    /// Passes this component to MRelease.ClearAllObjectPoint when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

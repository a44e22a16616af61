/*
 * Page that shows the battle result prefab and, on leaving, returns the player to a page chosen by
 * the level group type. Show reads "BattleInstance" from CrossSceneDataModel to set LenelType,
 * disables the bottom buttons and adds the BattleResultManager prefab under the top page. It hands
 * OnPageLeave to that prefab as its exit callback. OnPageLeave pops this page and pushes a round
 * or main page, picking Main.Instance.CurrentLevelGroup by the group ID saved in PlayerPrefs.
 * Initialize must run before Show, because the prefab and OnPageLeave use mainPageManager.
 */
using UnityEngine;

public class UIBattleResult : UIPageManager.UIPage
{

    private UIPageManager mainPageManager = null;
    private GameObject battleResult = null;
    /// <summary>
    /// Stays -1 when there is no battle instance or no level info. In that case no branch in
    /// OnPageLeave matches and no page is pushed.
    /// </summary>
    private int LenelType = -1;
    

    TopFrame topframe;
    public override string Name { get { return "UIBattleResult"; } }

    public override UIPanel PagePanel
    {
        get { return battleResult.GetComponent<UIPanel>(); }
    }
	void Start () {
        StaterManager.Type[] type = { StaterManager.Type.MainPage };
        StaterManager.Instance.SetTypeStaterValue(type);
	}

    public override void Show(UIPageManager.UIPage topPage)
    {
        // While the prefab exists, another Show call does nothing.
        if (battleResult != null)
        {
            return;
        }
        Game.Instance instance = (Game.Instance)(CrossSceneDataModel.Instance.objectTable["BattleInstance"]);
        if (instance != null)
        {
            Game.LevelInfo levelInfo = CommonData.Instance.LevelTable.FindLevelInfo(instance.m_InfoID);
            // The level group's Type sets the return path: 0 is the normal round page, 1 is
            // MainPage, 2 is an activity and 3 is elite.
            LenelType = levelInfo!=null?CommonData.Instance.LevelGroupTable.GetInfo(levelInfo.LevelGroupID).Type:-1;
        }

        topframe = Main.Instance.topFrame;
        Main.Instance.DisabelBottomButton(true);

        GameObject obj = Resources.Load("UILocal/Prefabs/BattleResultManager") as GameObject;
        battleResult = NGUITools.AddChild(topPage.PagePanel.gameObject, obj);
        battleResult.GetComponent<BattleResultManager>().OnPageLeaveFunction = OnPageLeave;
        battleResult.GetComponent<BattleResultManager>().manager = mainPageManager;
    }

    public override void Hide()
    {
        if (battleResult != null)
        {
            UnityEngine.Object.DestroyImmediate(battleResult);
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        mainPageManager = manager;
    }

    /// <summary>
    /// Returns true only if the "BattleGroupNewClear" key holds a nonzero value. The setter only
    /// removes the key on false; setting true does nothing.
    /// </summary>
    public bool BattleGroupNewClear
    {  
        get
        {
            if(CrossSceneDataModel.Instance.intTable.ContainsKey("BattleGroupNewClear"))
            {
                
                return CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"] == 0 ? false : true;
            }
            else
            {
                return false;
            }
           
        }
        set
        {
            if (!value)
            {
                CrossSceneDataModel.Instance.intTable.Remove("BattleGroupNewClear");
            }
          
        }
    }

    /// <summary>
    /// Account ID plus "_", used to scope PlayerPrefs keys such as "BattlePage_Camp". The
    /// "EnterBattleLGID" keys join the account ID with no underscore.
    /// </summary>
    private string prefix
    {
        get { return string.Format("{0}_", Game.GameApp.Instance.SelfData.AccountID); }
    }

    private void OnPageVIP()
    {
        mainPageManager.PopPage();
        Main.Instance.DisabelBottomButton(false);
        mainPageManager.PushPage("VIPPage");
    }

    void OutOfBag()
    {
        mainPageManager.PopPage();
        Main.Instance.DisabelBottomButton(false);
        mainPageManager.PushPage("BattlePage");
    }

    private void OnGetHelperList(WebMsg msg)
    {
    }

    public void OnBattleLose()
    {
        OnPageLeave(0);
    }

    void OnPageLeave(int go)
    {
        topframe.VIPCheck = false;
        mainPageManager.PopPage();
        Main.Instance.DisabelBottomButton(false);
        if (CourseManager.Instance.TrainingEnable)
        {
            Main.Instance.DisabelBuyButtons(true);
        }
        // The first leave while wipeout is false only sets it and returns. It skips the page push
        // and the LevelGroupID and BattleGroupNewClear resets at the end.
        if (!Main.Instance.wipeout)
        {
            Main.Instance.wipeout = true;
            return;
        }
        else if (LenelType == 1)
        {
            mainPageManager.PushPage("MainPage");
        }
        else if(LenelType ==0)
        {
            // The first getData argument matches LenelType (0 here, 2 and 3 below).
            object[] groups = ((IDataProvider)GetComponent<UIDataProvider>()).getData(0, PlayerPrefs.GetInt(prefix + "BattlePage_Camp"), false);
            foreach (object group in groups)
            {
                // If several groups match, the last one wins. If none match, CurrentLevelGroup
                // keeps its previous value.
                if ((group as Game.LevelGroup).Info.m_ID == PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                {
                    Main.Instance.CurrentLevelGroup = group as Game.LevelGroup;
                }
            }
            UIPageManager.UIPage Page = mainPageManager.PushPage("BattleRoundPage");
            if (Main.isQuestChange == 1)
            {
                Page.GetComponent<BattleRoundPage>().QuestChange = true;
            }
            Game.GameApp.Instance.SelfData.LevelType = 0;
        }
        else if(LenelType ==2)
        {
            bool isActivity = false;
            object[] groups = ((IDataProvider)GetComponent<UIDataProvider>()).getData(2,0,false);
            foreach (object group in groups)
            {
                //有時活動期間是不開放給玩家使用的，處理方式是透過關卡群ID來判斷，但有讀表更改時，BattleRoundPage會死機，所以活動有打開才能新入。
                if ((group as Game.LevelGroup).Info.m_ID == PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                {
                    foreach (Game.Activity activity in Game.GameApp.Instance.ActivityData.GetTypeOfActivities(Game.ActivityType.LevelGroup))
                    {
                        // A group counts as an active activity only when some LevelGroup activity
                        // has this group ID as its first parameter.
                        if (activity.Info.m_Parameters[0] == (group as Game.LevelGroup).Info.m_ID)
                        {
                                Main.Instance.CurrentLevelGroup = group as Game.LevelGroup;
                                isActivity = true;
                        }
                    }
                }
            }
            if (isActivity)
            {
                UIPageManager.UIPage Page = mainPageManager.PushPage("ActivityRoundPage");
                if (Main.isQuestChange == 1)
                {
                    // ActivityRoundPage is expected to carry a BattleRoundPage component.
                    Page.GetComponent<BattleRoundPage>().QuestChange = true;
                }
                Game.GameApp.Instance.SelfData.LevelType = 2;
            }
            else
            {
                mainPageManager.PushPage("ActivityPage");
            }
        }
        else if (LenelType == 3)
        {
            object[] groups = ((IDataProvider)GetComponent<UIDataProvider>()).getData(3, 0, false);
            foreach (object group in groups)
            {
                if ((group as Game.LevelGroup).Info.m_ID == PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                {
                    Main.Instance.CurrentLevelGroup = group as Game.LevelGroup;
                }
            }
            UIPageManager.UIPage Page = mainPageManager.PushPage("EliteRoundPage");
            if (Main.isQuestChange == 1)
            {
                Page.GetComponent<BattleRoundPage>().QuestChange = true;
            }
            Game.GameApp.Instance.SelfData.LevelType = 3;
        }

        // Runs after every branch, but not after the early wipeout return.
        Game.GameApp.Instance.SelfData.LevelGroupID = 0;
        BattleGroupNewClear = false;
    }
}

/*
 * Steps the battle result page through its display stages using state objects that share one
 * BattleResultPage. Each state's EnterStateWork turns on its part of the page and starts that
 * stage's work. EndState finishes or speeds up the work, and DisplayNext or ShowRewardIcon moves
 * the page's CurrentState on. In these states the order runs start, level info, reward info,
 * reward icons, reward cards. The level-up state is entered from reward info without becoming
 * current.
 */
using Game;
using UnityEngine;

/// <summary>
/// Implementations act only on the calls that belong to their stage and leave the others empty.
/// </summary>
public interface BattleResultState
{
    void ShowStartBattleResult();
    void ShowLevelInfo();
    void ShowRewardInfo();
    void ShowLVUpInfo();
    void ShowRewardIcon();
    void ShowConfirmButton();
    void DisplayNext();
    void EndState();

    void EnterStateWork();
}

/// <summary>
/// First stage; DisplayNext moves the page to the level info state.
/// </summary>
public class StartBattleResultState : BattleResultState
{
    private BattleResultPage brPage;

    public StartBattleResultState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {
        
    }

    public void ShowRewardInfo()
    {
        
    }

    public void ShowLVUpInfo()
    {
        
    }

    public void ShowRewardIcon()
    {
        
    }

    public void ShowConfirmButton()
    {
        
    }

    public void DisplayNext()
    {
        brPage.CurrentState = brPage.LevelInfoState;
    }

    public void EndState()
    {
        
    }
    #endregion

    #region 状态处理
    /// <summary>
    /// Hides every part of the screen before showing the title, so each later stage only has to
    /// switch on its own part.
    /// </summary>
    public void EnterStateWork()
    {
        brPage.EnableAllScreen(false);
        brPage.EnablesCTitle(true);
    }
    #endregion
}

public class DisplayLevelInfoState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayLevelInfoState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {
        
    }

    public void ShowRewardInfo()
    {
        
    }

    public void ShowLVUpInfo()
    {
        
    }

    public void ShowRewardIcon()
    {
        
    }

    public void ShowConfirmButton()
    {
        
    }

    public void DisplayNext()
    {
        brPage.CurrentState = brPage.RewardInfoState;
    }

    public void EndState()
    {
        // Ending this stage clears the level group on the page.
        brPage.EndLevelGroupClear();
    }
    #endregion

    #region 状态处理
    public void EnterStateWork()
    {
        brPage.EnablesCLevelTitle(true);
        brPage.ShowLevelName();
    }
    #endregion
}

public class DisplayRewardInfoState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayRewardInfoState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {
        
    }

    public void ShowRewardInfo()
    {
        
    }

    /// <summary>
    /// Runs the level-up work inside the reward stage. CurrentState stays on this state, so
    /// EndState still finishes the counting.
    /// </summary>
    public void ShowLVUpInfo()
    {
        brPage.LvUpInfoState.EnterStateWork();
    }

    public void ShowRewardIcon()
    {
        // This is the way out of the reward stage; DisplayNext below is left empty.
        brPage.CurrentState = brPage.RewardIconState;
    }

    public void ShowConfirmButton()
    {
        
    }

    public void DisplayNext()
    {
    }

    public void EndState()
    {
        brPage.EndCountingProcess();
    }
    #endregion

    #region 状态处理
    public void EnterStateWork()
    {
        brPage.EnablesCRewardInfo(true);
        // Reward counting starts on entry, and EndState calls EndCountingProcess to finish it.
        brPage.StartRewardCounting();
    }
    #endregion
}

public class DisplayLVUpInfoState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayLVUpInfoState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {
        
    }

    public void ShowRewardInfo()
    {
        
    }

    public void ShowLVUpInfo()
    {
        
    }

    public void ShowRewardIcon()
    {
        
    }

    public void ShowConfirmButton()
    {
        
    }

    public void DisplayNext()
    {
        
    }

    public void EndState()
    {
        brPage.EndLvUpInfo();
    }
    #endregion

    #region 状态处理
    public void EnterStateWork()
    {
        brPage.LabelLVUp();
        
        // Sets the level-up label first, then starts loading the level-up effects.
        brPage.StartLVUpSFXLoading();
    }
    #endregion
}

public class DisplayRewardIconState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayRewardIconState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {
        
    }

    public void ShowRewardInfo()
    {
        
    }

    public void ShowLVUpInfo()
    {
        
    }

    public void ShowRewardIcon()
    {
        
    }

    public void ShowConfirmButton()
    {
        
    }

    public void DisplayNext()
    {
        brPage.CurrentState = brPage.RewardCardState;
    }

    public void EndState()
    {

    }
    #endregion

    #region 状态处理
    /// <summary>
    /// Shows the reward grid and its icons, then advances to the reward card state immediately
    /// instead of waiting for a call from the page.
    /// </summary>
    public void EnterStateWork()
    {
        brPage.EnablesCRewardGrid(true);
        brPage.DisplayRewardIcons();

        DisplayNext();
    }
    #endregion
}

public class DisplayRewardCardsState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayRewardCardsState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {

    }

    public void ShowRewardInfo()
    {

    }

    public void ShowLVUpInfo()
    {

    }

    public void ShowRewardIcon()
    {

    }

    public void ShowConfirmButton()
    {

    }

    public void DisplayNext()
    {
    }

    public void EndState()
    {
        // Speeds up a single reward card through SpeedUpSingleRewardCard rather than ending the
        // whole card list.
        brPage.SpeedUpSingleRewardCard();
    }
    #endregion

    #region 状态处理
    public void EnterStateWork()
    {
        brPage.StartPlayRewardCardList();
    }
    #endregion
}

public class DisplayConfirmButtonState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayConfirmButtonState(BattleResultPage page)
    {
        brPage = page;
    }

    #region 生命周期
    public void ShowStartBattleResult()
    {
        
    }

    public void ShowLevelInfo()
    {

    }

    public void ShowRewardInfo()
    {

    }

    public void ShowLVUpInfo()
    {

    }

    public void ShowRewardIcon()
    {

    }

    public void ShowConfirmButton()
    {

    }

    public void DisplayNext()
    {

    }

    public void EndState()
    {

    }
    #endregion

    #region 状态处理
    /// <summary>
    /// Shows the confirm button and, when the reward grid exists, turns the grid's parent into a
    /// large click area.
    /// </summary>
    public void EnterStateWork()
    {
        brPage.EnablesCConfirmBtn(true);
        if (brPage.sCRewardGrid != null)
        {
            // The collider goes on the grid's parent, centred 45 units below it and 1196 by 400 in
            // size. NGUI's UIButtonMessage sends OnConfirmClick to the page object on a click, and
            // CourseButton tags the area as BattleResult/Confirm.
            GameObject confirmBG = brPage.sCRewardGrid.transform.parent.gameObject;
            confirmBG.AddComponent<BoxCollider>().enabled = true;
            confirmBG.GetComponent<BoxCollider>().center = new Vector3(0, -45, 0);
            confirmBG.GetComponent<BoxCollider>().size = new Vector3(1196, 400, 0);

            confirmBG.AddComponent<UIButtonMessage>();
            confirmBG.GetComponent<UIButtonMessage>().target = brPage.gameObject;
            confirmBG.GetComponent<UIButtonMessage>().functionName = "OnConfirmClick";

            confirmBG.AddComponent<CourseButton>();
            confirmBG.GetComponent<CourseButton>().catagory = "BattleResult";
            confirmBG.GetComponent<CourseButton>().number = "Confirm";
        }

        // The return and next buttons are shown whether or not the grid exists.
        brPage.EnablesCReturnBtn(true);
        brPage.EnablesCNextBtn(true);
    }
    #endregion
}

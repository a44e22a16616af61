/*
 * Runs the search-for-opponent page of cross-server PvP, from the search animation to the hand-off
 * to the fighting page. Show sets the PvP mode flags and builds the panel. SetContents loads the
 * content and animation prefabs, reads the player's six cards from CrossSceneDataModel, and starts
 * a coroutine that waits a random few seconds before finishing the search. If Pvp.opponent is set,
 * the page computes the opponent's teams and the powers, writes the player's cards to the
 * cross-scene card table and shows the content script. Once the content reports through
 * SetDisplayerFinish, StartBattle leaves for the fighting page. Pausing the application during the
 * search sends a give-up and blocks both the finish step and the battle start.
 */
using UnityEngine;
using System;
using System.Collections;
using Game;
using System.Collections.Generic;
public class CrossPvpSearchEnemyPage : UIPageManager.UIPage
{
    private GameObject panel;
    private GameObject contents;
    private GameObject anitop;
    private UIPageManager manager;
    private GameObject UIRoot2D;
    private bool isSearchEnemyPaused;
    private bool isReadyToStartBattle;
    private string playerName = string.Empty;
    private string opponentName = string.Empty;
    private GameObject SearchAniObj;
    private CrossPvpSearchEnemyPageContent contentScript;
    private bool isDisplayerFinish;
    private bool isRealEnemy;

    private List<Card> playerForTeam = new List<Card>();
    private List<Card> playerRearTeam = new List<Card>();
    private List<Card> opponentForTeam = new List<Card>();
    private List<Card> opponentRearTeam = new List<Card>();
    private int playerRank = 1;
    private int opponentRank = 1;

    public override string Name
    {
        get { return "CrossPvpSearchEnemyPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        GameApp.Instance.SelfData.IsClickBtn = false;
        Pvp.type = Pvp.PvpType.RankBattle;
        Pvp.rule = Pvp.PvpRule.CrossPvp;
        // The chained assignment clears both the wifi flag and deathmatch.
        Pvp.IsUsingWifi = RealTimePvp.deathmatch = false;
        GameApp.Instance.SelfData.IsClickBtn = false;
        // Existing contents mean the page is already built, so a repeated Show only refreshes the
        // mode flags.
        if (contents != null)
            return;
        // The panel and contents are created only when absent. FakeHiding destroys them and clears
        // contents, so the next Show rebuilds.
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = Name + "Panel";
            panel.AddComponent<UIPanel>().depth = 0;
        }
        if (contents == null)
        {
            contents = NGUITools.AddChild(panel);
            contents.name = Name + "Contents";
            contents.transform.localPosition = Vector3.zero;
        }

        // Kept so StartBattle can destroy this UI root just before leaving for the fighting page.
        UIRoot2D = GameObject.Find("UI Root (2D)");
        SetContents();
    }

    public override void Hide()
    {
        FakeHiding();
    }

    /// <summary>
    /// The panel. It will be generated when the page is showed.
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    /// <summary>
    /// The manager.
    /// </summary>
    public override void Initialize(UIPageManager manager) { this.manager = manager; }

    private void SetContents()
    {
        GameObject ccc = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/CrossPvpSearchEnemyPageContent") as GameObject);
        SearchAniObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/search") as GameObject);
        contentScript = ccc.GetComponent<CrossPvpSearchEnemyPageContent>();
        // Flags are reset on every build, so a pause from an earlier search does not block this
        // one.
        ResetBoolVariables();
        GetPlayerGroupFromCrossScene();
        SearchEnemy();
    }

    public string[] GetPlayersLabel()
    {
        string[] get = new string[] { playerName, opponentName };
        return get;
    }

    private void SearchEnemy()
    {
        Pvp.IsUsingWifi = RealTimePvp.deathmatch = false;
        // The coroutine is started by name so the string-based StopCoroutine calls can refer to
        // it.
        StartCoroutine("UsingDefultEnemy");
    }

    private System.Collections.IEnumerator UsingDefultEnemy()
    {
        // Random.Range with int arguments excludes the upper bound, so the wait is 5 to 9 whole
        // seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(5, 10));
        // Stops any coroutine named RealTimePvpRoutine, marks the opponent as entered and
        // disconnects the network. It then finishes with whatever opponent Pvp already holds.
        StopCoroutine("RealTimePvpRoutine");
        RealTimePvp.opponentEntered = true;
        PvpController.Instance.orgLoadedLevel = -1;
        Network.Disconnect();
        OnSearchEnemyFinish();
    }

    private void OnSearchEnemyFinish()
    {
        // After a pause the give-up message box is already up, so the search result is ignored.
        if (isSearchEnemyPaused)
            return;
        Destroy(SearchAniObj);
        if (Pvp.opponent != null)
        {
            GetOpponentGroup();
            SetBattleInputData();
        }
        else
        {
            // With no opponent available, a message box offers the way back to the main page.
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5002111), CommonData.Instance.TranslatedString(5120012),
                                  CommonData.Instance.TranslatedString(5000014), BackToMainPage);
        }
    }

    private void GetOpponentGroup()
    {
        // Pvp.opponent.cards must hold at least six cards: cards 0 to 2 form the forward team and
        // cards 3 to 5 the rearguard.
        opponentName = Pvp.opponent.name;
        opponentForTeam.Clear();
        opponentRearTeam.Clear();
        opponentForTeam.Add(Pvp.opponent.cards[0]);
        opponentForTeam.Add(Pvp.opponent.cards[1]);
        opponentForTeam.Add(Pvp.opponent.cards[2]);
        opponentRearTeam.Add(Pvp.opponent.cards[3]);
        opponentRearTeam.Add(Pvp.opponent.cards[4]);
        opponentRearTeam.Add(Pvp.opponent.cards[5]);
    }

    private void SetBattleInputData()
    {
        GetPlayerPower();
        // Both power calls write FightingFormula's static CalculateCard and SanitLevel, so the
        // call that runs last leaves its team there; here that is the opponent's.
        Pvp.opponent.power = GetOpponentPower();
        Pvp.opponent.power = Pvp.opponent.power;

        BattleInputData btInputData = new BattleInputData();
        btInputData.LevelID = PvpRankBattle.ExpeditionId;
        btInputData.helperInfo = null;
        CrossSceneDataModel.Instance.objectTable["BattleData"] = btInputData;

        // The keys name the six player slots in forward-then-rearguard order, and
        // CrossSceneDataModel carries them across scenes.
        CrossSceneDataModel.Instance.cardTable["playerMainCard"] = playerForTeam[0];
        CrossSceneDataModel.Instance.cardTable["playerSndCard"] = playerForTeam[1];
        CrossSceneDataModel.Instance.cardTable["playerTrdCard"] = playerForTeam[2];
        CrossSceneDataModel.Instance.cardTable["playerfourthCard"] = playerRearTeam[0];
        CrossSceneDataModel.Instance.cardTable["playerfifthCard"] = playerRearTeam[1];
        CrossSceneDataModel.Instance.cardTable["playersixthCard"] = playerRearTeam[2];

        contentScript.Initialize(this);
        // UntilCall runs StartBattle once isDisplayerFinish turns true, which happens only through
        // SetDisplayerFinish.
        CDaemon.UntilCall(() => isDisplayerFinish, () =>
        {
            StartBattle();
        });
    }

    private void GetPlayerGroupFromCrossScene()
    {
        // The name and each card id are read from the string table under fixed keys, and FindCard
        // turns each id into one of the player's cards.
        string n = CrossSceneDataModel.Instance.stringTable["playerName"];
        string f1 = CrossSceneDataModel.Instance.stringTable["forward_1"];
        string f2 = CrossSceneDataModel.Instance.stringTable["forward_2"];
        string f3 = CrossSceneDataModel.Instance.stringTable["forward_3"];
        string r1 = CrossSceneDataModel.Instance.stringTable["rearguard_1"];
        string r2 = CrossSceneDataModel.Instance.stringTable["rearguard_2"];
        string r3 = CrossSceneDataModel.Instance.stringTable["rearguard_3"];
        playerName = n;

        playerForTeam.Clear();
        playerRearTeam.Clear();
        playerForTeam.Add(PlayerData.Instance.FindCard(f1));
        playerForTeam.Add(PlayerData.Instance.FindCard(f2));
        playerForTeam.Add(PlayerData.Instance.FindCard(f3));
        playerRearTeam.Add(PlayerData.Instance.FindCard(r1));
        playerRearTeam.Add(PlayerData.Instance.FindCard(r2));
        playerRearTeam.Add(PlayerData.Instance.FindCard(r3));
    }

    private void DestroyDataCrossScene()
    {
        // Clearing the table drops the name and team ids that GetPlayerGroupFromCrossScene reads,
        // so it must not run before that read.
        CrossSceneDataModel.Instance.stringTable.Clear();
    }

    public List<Card> GetPlayerTeam()
    {
        // The returned list is playerForTeam itself, with the rearguard cards appended to it.
        List<Card> gets = playerForTeam;
        gets.AddRange(playerRearTeam);
        return gets;
    }

    public List<Card> GetOpponentTeam()
    {
        List<Card> get = opponentForTeam;
        get.AddRange(opponentRearTeam);
        return get;
    }

    private int GetPlayerPower()
    {
        List<Card> teams = new List<Card>();
        teams.Add(playerForTeam[0]);
        teams.Add(playerForTeam[1]);
        teams.Add(playerForTeam[2]);
        teams.Add(playerRearTeam[0]);
        teams.Add(playerRearTeam[1]);
        teams.Add(playerRearTeam[2]);
        // A trailing null fills a seventh slot, as GetOpponentPower also does.
        teams.Add(null);
        // The mode flags are set again before the calculation, as in Show.
        Pvp.type = Pvp.PvpType.RankBattle;
        Pvp.rule = Pvp.PvpRule.CrossPvp;
        FightingFormula.CalculateCard = teams;
        FightingFormula.SanitLevel = PlayerData.Instance.MilitarySaintLevel;
        return FightingFormula.CardGroupPower(FightingFormula.CalculateCard, FightingFormula.SanitLevel);
    }

    private int GetOpponentPower()
    {
        List<Card> teams = new List<Card>();
        teams.Add(opponentForTeam[0]);
        teams.Add(opponentForTeam[1]);
        teams.Add(opponentForTeam[2]);
        teams.Add(opponentRearTeam[0]);
        teams.Add(opponentRearTeam[1]);
        teams.Add(opponentRearTeam[2]);
        teams.Add(null);
        Pvp.type = Pvp.PvpType.RankBattle;
        Pvp.rule = Pvp.PvpRule.CrossPvp;
        FightingFormula.CalculateCard = teams;
        // The opponent's own militarySaintLevel is used, not the local player's.
        FightingFormula.SanitLevel = Pvp.opponent.militarySaintLevel;
        return FightingFormula.CardGroupPower(FightingFormula.CalculateCard, FightingFormula.SanitLevel);
    }

    private void StartBattle()
    {
        // A pause that comes after the display has finished still stops the battle here.
        if (isSearchEnemyPaused)
            return;
        isReadyToStartBattle = true;
        Pvp.active = true;
        PvpRankBattle.SetStartRoundTime();
        // DestroyImmediate removes the 2D UI root at once, before the loading texture and the page
        // change begin.
        DestroyImmediate(UIRoot2D);
        GoToFightingPage();
    }

    private void GoToFightingPage()
    {
        // A real enemy leads to AddFightingPage only when this client is the network server. An AI
        // enemy leads to ToFightingPage. A real enemy on a non-server client does nothing here.
        if(Network.isServer && isRealEnemy)
        {
            Debug.Log(string.Format("crosspvp: {0}, real enemy", Pvp.IsCrossPvp));
            CommonData.SetLoadingTexture(() => CameraFadeInOut.Instance.AddFightingPage(), false);
        }
        else if(!isRealEnemy)
        {
            Debug.Log(string.Format("crosspvp: {0}, AI enemy", Pvp.IsCrossPvp));
            CommonData.SetLoadingTexture(() => CameraFadeInOut.Instance.ToFightingPage(), false);
        }
    }

    private void StopRealTimeCoroutine()
    {
        isReadyToStartBattle = false;
        // CancelInvoke drops every pending Invoke on this behaviour.
        CancelInvoke();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Acts at most once per search: only in cross-server rank battle mode, only on pause, and
        // only if not already paused.
        if (Pvp.type == Pvp.PvpType.RankBattle && Pvp.rule == Pvp.PvpRule.CrossPvp 
            && pauseStatus  && !isSearchEnemyPaused)
        {
            isSearchEnemyPaused = true;
            // The give-up reply handler is replaced with an empty one before the give-up is sent,
            // so the reply triggers nothing further.
            Game.GameApp.Instance.MsgHandler.Listener.OnCrossPvpGiveUp = (msg) => { };
            Game.GameApp.Instance.MsgHandler.cross_pvp_give_up();
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120109), MainUIGeneral.FormatString(5000014), BackToMainPage);
        }
    }

    private void ResetBoolVariables()
    {
        isSearchEnemyPaused = false;
        isReadyToStartBattle = false;
        isDisplayerFinish = false;
        isRealEnemy = false;
    }

    public void SetDisplayerFinish(bool isFinish)
    {
        isDisplayerFinish = isFinish;
    }

    private void BackToMainPage()
    {
        // Resetting the type to None keeps OnApplicationPause from matching while the main page
        // loads.
        Pvp.type = Pvp.PvpType.None;
        Application.LoadLevel("MainPage");
    }

    private void FakeHiding()
    {
        // Destroy takes effect at the end of the frame, so CleanPart clears contents at once to
        // keep Show from treating the page as still built.
        Destroy(contents);
        Destroy(anitop);
        Destroy(panel);
        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;
    }
}

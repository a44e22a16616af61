/*
 * Handles the end of a battle for this controller. It builds the result screens for normal, guild
 * and PVP battles, plays the win-star sounds, rolls dropped money, leaves the scene, and writes an
 * unfinished battle to PlayerPrefs. The reward lists turn indices in _liDropIndex and
 * _liRandomDrop into entries of _pBattleInstance's drop lists, and SaveGame stores those same
 * indices. m_iDropMoney is shared state: DropMoney adds to it, CardsExp adds it to the level's
 * money, and SaveGame stores it. Every saved key starts with the account ID, and
 * _SaveTransformData and _LoadTransformData use matching key suffixes.
 */
using UnityEngine;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class TELRIRELMainController : MonoBehaviour
{
    /// <summary>
    /// Only logs. It returns early when the reply failed, finds the group of the current level, and
    /// logs "all level clear" when every level in that group is either the current level or has
    /// StartCount 1. Example: for a group of three levels where two have StartCount 1 and the third
    /// is the current level, the count is 3, which equals 3, so it logs.
    /// </summary>
    void OnGetLevelGroupData(WebMsg msg)
    {
        Debug.Log("OnGetLevelGroupData");
        GetLevelGroupData m = msg as GetLevelGroupData;

        if (!m._result)
            return;

        foreach (var t in GameApp.Instance.MsgHandler.levelDataDic)
        {
            // Each entry of levelDataDic is keyed by a level group ID, so only the entry for the
            // current level's group is checked.
            if (CommonData.Instance.LevelTable.FindLevelInfo(BattleData.LevelID).LevelGroupID == t.Key)
            {
                int countRightLevel = 0;

                foreach (var level in t.Value)
                {
                    // The current level counts whatever its StartCount holds.
                    if (level.LevelID == BattleData.LevelID || level.StartCount == 1)
                    {
                        ++countRightLevel;
                    }
                }

                if (countRightLevel == t.Value.Count)
                {
                    Debug.Log("all level clear");
                }
            }
        }
    }

    /// <summary>
    /// Gathers the CardInfo of the fixed drops first and then of the random drops, and passes them
    /// with the round, the level info and TotalHitValue to the GuildFightingFinish component on
    /// obj. Unlike CardsExp, it does not add m_LevelDropList cards.
    /// </summary>
    public void GuildFightingFinishInit(GameObject obj)
    {
        LevelInfo pLevelInfo = CommonData.Instance.LevelTable.FindLevelInfo(BattleData.LevelID);
        List<CardInfo> cardsInfo = new List<CardInfo>();
        for (int i = 0; i < _liDropIndex.Count; i++)
        {
            // Each value in _liDropIndex picks an entry of MobDropList, and that entry's m_CardID
            // is the key into the card table.
            CardInfo info = CommonData.Instance.CardInfoTable.Data[_pBattleInstance.MobDropList[_liDropIndex[i]].m_CardID];
            cardsInfo.Add(info);
        }
        for (int j = 0; j < _liRandomDrop.Count; j++)
        {
            CardInfo info = CommonData.Instance.CardInfoTable.Data[_pBattleInstance.RandomMobDropList[_liRandomDrop[j]].m_CardID];
            cardsInfo.Add(info);
        }
        obj.GetComponent<GuildFightingFinish>().Init(_iRound, pLevelInfo, TotalHitValue, cardsInfo);
    }

    /// <summary>
    /// Numbers 0 and 1 both play the first star sound after 0.72 seconds. Numbers 2 and 3 play
    /// their sounds at once, and any other number plays nothing.
    /// </summary>
    void PlaySFXSound(int number)
    {
        switch (number)
        {
            case 0:
            case 1:
                // Invoke finds the method by its name string, so renaming playerSound would
                // silently stop this sound without a compile error.
                Invoke("playerSound", 0.72f);
                break;
            case 2:
                GameAudioManager.PlaySound("Sound/UI/UI_winstar_2");
                break;
            case 3:
                GameAudioManager.PlaySound("Sound/UI/UI_winstar_3");
                break;
        }
    }

    void playerSound()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_winstar_1");
    }

    /// <summary>
    /// Always returns three entries, in the order main, second, third, with null in any empty slot,
    /// so each list position stays tied to the same party slot.
    /// </summary>
    public List<Card> getCardsExpData()
    {
        List<Card> pCardsEXP = new List<Card>();

        if (MainPCCard != null)
            pCardsEXP.Add(MainPCCard);
        else
            pCardsEXP.Add(null);
        if (SndPCCard != null)
            pCardsEXP.Add(SndPCCard);
        else
            pCardsEXP.Add(null);
        if (TrdPCCard != null)
            pCardsEXP.Add(TrdPCCard);
        else
            pCardsEXP.Add(null);

        return pCardsEXP;
    }

    /// <summary>
    /// Builds the full reward list: fixed drops, then random drops, then each level drop repeated
    /// m_CardNum times. It then creates the FightingFinish popup under the HUD camera, works out
    /// the money, and passes everything to ShowCardEXP_Reward.
    /// </summary>
    void CardsExp()
    {
        List<Card> pCardsEXP = getCardsExpData();
        List<CardInfo> cardsInfo = new List<CardInfo>();
        for (int i = 0; i < _liDropIndex.Count; i++)
        {
            CardInfo info = CommonData.Instance.CardInfoTable.Data[_pBattleInstance.MobDropList[_liDropIndex[i]].m_CardID];
            cardsInfo.Add(info);
        }
        for (int j = 0; j < _liRandomDrop.Count; j++)
        {
            CardInfo info = CommonData.Instance.CardInfoTable.Data[_pBattleInstance.RandomMobDropList[_liRandomDrop[j]].m_CardID];
            cardsInfo.Add(info);
        }
        for (int i = 0; i < _pBattleInstance.m_LevelDropList.Count; ++i)
        {
            // A level drop with m_CardNum 2 adds its card twice; with m_CardNum 0 it adds nothing.
            for (int j = 0; j < _pBattleInstance.m_LevelDropList[i].m_CardNum; ++j)
            {
                CardInfo info = CommonData.Instance.CardInfoTable.Data[_pBattleInstance.m_LevelDropList[i].m_CardID];
                cardsInfo.Add(info);
            }
        }
        GameObject go = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load("UILocal/Prefabs/FightingFinish") as GameObject);
        int money = CommonData.Instance.LevelTable.FindLevelInfo(BattleData.LevelID).m_Money;
        float bonusMoney = CrossSceneDataModel.Instance.intTable.ContainsKey("BattleDropMoney") ? CrossSceneDataModel.Instance.intTable["BattleDropMoney"] : 0;
        // This battle instance comes from the cross-scene object table, not from the
        // _pBattleInstance field, and is used only for its coin ratio.
        Game.Instance pBattleInstance = (Game.Instance)CrossSceneDataModel.Instance.objectTable["BattleInstance"];
        // Level money plus the accumulated random drops, scaled and then truncated by the int
        // cast. Example: (100 + 35) * 1.5 = 202.5, which becomes 202.
        int dropMoney = (int)((money + m_iDropMoney) * pBattleInstance.m_coinRatio);
        go.GetComponent<FightingFinish>().ShowCardEXP_Reward(pCardsEXP, _pBattleData.LevelID, CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_HeroExp, 1.0f,
                                      BattleStars, cardsInfo, dropMoney, BattleData.helperInfo, BattleData.helperInfo.IsFriend);
        // The finish effect object is destroyed before the popup appears.
        Destroy(FightingFinish_SFX);
        // The popup starts at zero scale and grows to full size over 0.3 seconds.
        go.transform.localScale = Vector3.zero;
        TweenScale.Begin(go, 0.3f, Vector3.one);
    }


    /// <summary>
    /// Picks the win or lose prefab with a language suffix and works out both display names with
    /// fallbacks. It then keeps only the first non-null character of each side and calls Init only
    /// when both sides have one; otherwise it just logs the counts.
    /// </summary>
    void PvpExp()
    {
        List<Card> CardsEXP = new List<Card>();
        List<Card> opponentCards = new List<Card>();
        if (MainPCCard != null)
        {
            CardsEXP.Add(MainPCCard);
        }
        else
        {
            CardsEXP.Add(null);
        }

        if (pvp)
        {
            // pvp selects pvpBattleData as the source of the opponent's cards; otherwise they come
            // from Pvp.opponent.
            opponentCards.AddRange(new List<Card>(pvpBattleData.Characters));
        }
        else
        {
            opponentCards.AddRange(new List<Card>(Pvp.opponent.cards));
        }

        // Example: a failed match in CN gives "UILocal/Prefabs/PVPLose_CN". Languages other than
        // CN and EN get no suffix.
        string path = _bMissionFailed ? "UILocal/Prefabs/PVPLose" : "UILocal/Prefabs/PVPFinish";

        if (CommonData.lang == CommonData.Lang.CN)
            path += "_CN";
        if (CommonData.lang == CommonData.Lang.EN)
            path += "_EN";

        GameObject go = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(path) as GameObject);
        // Uses the account's name when GameApp and its SelfData exist, and otherwise the main
        // card's name.
        string mySelfName = Game.GameApp.Instance != null && GameApp.Instance.SelfData != null ? GameApp.Instance.SelfData.Name : MainPCCard.Info.Name;
        string opponentName = Pvp.opponent != null ? Pvp.opponent.name : MainPVPOpponentCard.Info.Name;
        // An empty name falls back to the first character slot, so Characters[0] must be non-null
        // in that case.
        mySelfName = string.IsNullOrEmpty(mySelfName) ? _pBattleData.Characters[0].Info.Name : mySelfName;
        opponentName = string.IsNullOrEmpty(opponentName) ? pvpBattleData.Characters[0].Info.Name : opponentName;
        // The lists filled above are cleared here, so Init receives only the first non-null
        // character of each side.
        CardsEXP.Clear();
        for (int i = 0; i < _pBattleData.Characters.Length; i++)
        {
            if (_pBattleData.Characters[i] != null)
            {
                CardsEXP.Add(_pBattleData.Characters[i]);
                break;
            }
        }
        opponentCards.Clear();
        for (int j = 0; j < pvpBattleData.Characters.Length; j++)
        {
            if (pvpBattleData.Characters[j] != null)
            {
                opponentCards.Add(pvpBattleData.Characters[j]);
                break;
            }
        }

        // Init is called only when each side has exactly one card; if either side has no non-null
        // character, only the counts are logged.
        if (CardsEXP.Count == 1 && opponentCards.Count == 1)
        {
            go.GetComponent<PVPFightingFinish>().Init(CardsEXP, opponentCards, mySelfName, opponentName, PvpRankBattle.SpendMondy, !_bMissionFailed);
        }
        else
        {
            Debug.Log("cardsData.Count:" + CardsEXP.Count);
            Debug.Log("opponentData.Count:" + opponentCards.Count);
        }
    }

    /// <summary>
    /// In demo mode it shows the loading texture and then returns to the fighting page; otherwise
    /// it goes to the main page. Both paths reset Pvp.IsUsingWifi.
    /// </summary>
    void GotoMainPage()
    {
        if (GameSettings.IsDemoMode)
        {
            CommonData.SetLoadingTexture(() =>
            {
                CameraFadeInOut.Instance.ToFightingPage();
            }, IsTutorialMode);
        }
        else
            CameraFadeInOut.Instance.ToMainPage();

        Pvp.IsUsingWifi = false;
    }
    /// <summary>
    /// Ignores msg, so it can be used wherever a WebMsg callback is expected.
    /// </summary>
    void GotoMainPage(WebMsg msg)
    {
        GotoMainPage();
    }

    /// <summary>
    /// In demo mode with the skill demo active, it reloads the current scene. Otherwise it moves on
    /// like GotoMainPage, but it does not reset Pvp.IsUsingWifi.
    /// </summary>
    public void LeaveSkillDemo()
    {
        if (GameSettings.IsDemoMode)
        {
            if (CharacterSkillDemo.instance.isActive)
            {
                UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
            }
            else
            {
                CommonData.SetLoadingTexture(() =>
                {
                    CameraFadeInOut.Instance.ToFightingPage();
                }, IsTutorialMode);
            }
        }
        else
            CameraFadeInOut.Instance.ToMainPage();
    }

    /// <summary>
    /// Rolls a drop between the level's minimum and maximum, both included. Integer Random.Range
    /// excludes its upper bound, hence the +1. It adds the roll to m_iDropMoney, caps the total at
    /// m_TotalDropMoneyMax, and returns the full roll even when the cap cuts the total. Example:
    /// min 5, max 10, cap 30, total 27, roll 8 gives 35, which is capped to 30, and 8 is returned.
    /// </summary>
    public int DropMoney()
    {
        int dropMoney = UnityEngine.Random.Range(CommonData.Instance.LevelTable.Data[BattleData.LevelID].m_DropMoneyMin, CommonData.Instance.LevelTable.Data[BattleData.LevelID].m_DropMoneyMax + 1);
        m_iDropMoney += dropMoney;

        if (m_iDropMoney > CommonData.Instance.LevelTable.Data[BattleData.LevelID].m_TotalDropMoneyMax)
        {
            m_iDropMoney = CommonData.Instance.LevelTable.Data[BattleData.LevelID].m_TotalDropMoneyMax;
        }

        return dropMoney;
    }

    /// <summary>
    /// Does nothing outside PVP. If the game can be quit, the round is reported as won unless the
    /// mission failed; if not, it is always reported as lost.
    /// </summary>
    public void QuitPvpRankBattle()
    {
        if (!Pvp.active)
            return;

        if (_pFightingState.CanQuitGame())
        {
            if (_bMissionFailed)
            {
                Pvp.EndRound(false, null);
            }
            else
            {
                Pvp.EndRound(true, null);
            }
        }
        else
        {
            Pvp.EndRound(false,null);
        }
    }

    /// <summary>
    /// Saves nothing in tutorial, multiplayer, PVP or demo play, before loading has finished, or
    /// without main character attributes. Every list is saved as a count key followed by keys
    /// numbered from 0, so a loader has to read the count first. PlayerPrefs.Save at the end writes
    /// everything to disk.
    /// </summary>
    public void SaveGame()
    {
        if (IsTutorialMode || !_bLoadGameCompleted || multiplayer || Pvp.active || GameSettings.IsDemoMode)
            return;

        if (MainPCAttr == null)
            return;

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_DropMoney", m_iDropMoney);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_SaveGame", 1);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_LevelID", _pBattleData.LevelID);

        CharacterAttribute pc = MainPCAttr;

        // The check is on the SndPC object, but HP and SP are read from SndPCAttr; the third slot
        // works the same way.
        if (SndPC != null)
        {
            CharacterAttribute mate = SndPCAttr;
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_SndPC_HP", mate.HP);
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_SndPC_SP", mate.SP);
        }
        if (TrdPC != null)
        {
            CharacterAttribute mate = TrdPCAttr;
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_TrdPC_HP", mate.HP);
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_TrdPC_SP", mate.SP);
        }

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_Index", _iPlayerIndex);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_HP", pc.HP);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_SP", pc.SP);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_Kill", _pFightingState.KillCount);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_ReviveCount", reviveCount);
        _SaveTransformData(MainPC, GameApp.Instance.SelfData.AccountID + "FG_PC");

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Drop_Count", _liDropIndex.Count);


        for (int i = 0; i != _liDropIndex.Count; i++)
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Drop_" + i, _liDropIndex[i]);
        }

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Random_Drop_Count", _liRandomDrop.Count);


        for (int i = 0; i != _liRandomDrop.Count; i++)
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Random_Drop_" + i, _liRandomDrop[i]);
        }

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_ChestDrop_Count", _liChestDrop.Count);


        for (int i = 0; i != _liChestDrop.Count; i++)
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_ChestDrop_" + i, _liChestDrop[i]);
        }

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Mission_Round", Round);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Mission_KillTarget", _pFightingState.KillTarget);
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "MissionClear", MissionClear ? 1 : 0);

        if (FriendPC != null)
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Friend_HP", FriendPC.GetComponent<CharacterAttribute>().HP);
            _SaveTransformData(FriendPC, GameApp.Instance.SelfData.AccountID + "FG_Friend");
        }
        //Save Targets
        if (ActorTargets != null)
        {
            for (int i = 0; i < ActorTargets.Count; i++)
            {
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Actor_HP_" + i, ActorTargets[i].GetComponent<CharacterAttribute>().HP);
                _SaveTransformData(ActorTargets[i], GameApp.Instance.SelfData.AccountID + "FG_Actor_" + i);
            }
        }

        //Save DropBox
        DropBox[] dropBoxes = FindObjectsOfType(typeof(DropBox)) as DropBox[];
        // The count includes every box found, even one whose GetDropInfo returns null. Such a box
        // gets no card keys but still gets its transform saved.
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_Count", dropBoxes.Length);
        if (dropBoxes.Length > 0)
        {
            for (int i = 0; i != dropBoxes.Length; i++)
            {
                ArrayList items = dropBoxes[i].GetDropInfo();

                if (items != null)
                {
                    PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i + "_CardCount", items.Count);
                    for (int k = 0; k < items.Count; ++k)
                    {
                        // Each drop item saves its index and its card ID under the same k.
                        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i + "_Index_" + k, ((DropBoxInfo)items[k])._iIndex);
                        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i + "_CardID_" + k, ((DropBoxInfo)items[k])._pCardInfo.ID);
                    }
                }

                _SaveTransformData(dropBoxes[i].gameObject, GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i);
            }
        }

        GameObject[] objsWithBoss = GameObject.FindGameObjectsWithTag("enemy");
        int bossCount = 0;
        foreach (GameObject target in objsWithBoss)
        {
            CharacterAttribute ca = target.GetComponent<CharacterAttribute>();
            NPCAI npcAI = target.GetComponent<NPCAI>();
            // A target is saved only when it is boss level 2 or higher and still alive. Its AITime
            // is 0 when it has no NPCAI. The AITime key has no underscore, for example
            // "FG_Boss_0AITime", and a loader must use that exact form.
            if (ca && ca._bBoss >= 2 && ca.HP > 0)
            {
                int aiTime = 0;
                if (npcAI)
                {
                    aiTime = npcAI.AITime;
                }
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_" + bossCount + "_ID", ca._iMonserID);
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_" + bossCount + "_HP", ca.HP);
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_" + bossCount + "AITime", aiTime);


                ++bossCount;
            }

        }

        // When no boss qualifies, the count key is not written, so any value already stored stays.
        if (bossCount > 0)
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_Count", bossCount);
        }

        GameObject[] objsWithSObj = GameObject.FindGameObjectsWithTag("sobj");
        // Counting starts from the stored count, so the X and Z of dead scene objects are added
        // after the entries already saved instead of starting again from zero.
        int iSObjLiveCount = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_SObj_Count", 0);
        foreach (GameObject targetObj in objsWithSObj)
        {

            SObjAnimation pSObjAnimation = targetObj.GetComponent<SObjAnimation>();
            if (pSObjAnimation && pSObjAnimation.IsDead)
            {
                PlayerPrefs.SetFloat(GameApp.Instance.SelfData.AccountID + "FG_SObj_" + iSObjLiveCount + "_X", targetObj.transform.position.x);
                PlayerPrefs.SetFloat(GameApp.Instance.SelfData.AccountID + "FG_SObj_" + iSObjLiveCount + "_Z", targetObj.transform.position.z);

                ++iSObjLiveCount;
            }
        }

        if (iSObjLiveCount > 0)
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_SObj_Count", iSObjLiveCount);
        }

        //記錄目標數量 &剩餘時間
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Target_Count", _pFightingState.KillTarget);
        // Saves the fighting state's current time next to the kill target.
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Limit_Time", _pFightingState.GetCurrentTime);

        //記錄出戰次數
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_Friend_Fight", _iFriendFight);
        // Saves the friend's fight count and its cooldown timer so they can be restored.
        PlayerPrefs.SetFloat(GameApp.Instance.SelfData.AccountID + "FG_Friend_CDTime", _fFriendFightCDTimer);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the world position and the forward direction under key plus the _Pos and _Face
    /// suffixes; _LoadTransformData reads the same six keys.
    /// </summary>
    void _SaveTransformData(GameObject go, string key)
    {
        PlayerPrefs.SetFloat(key + "_PosX", go.transform.position.x);
        PlayerPrefs.SetFloat(key + "_PosY", go.transform.position.y);
        PlayerPrefs.SetFloat(key + "_PosZ", go.transform.position.z);
        PlayerPrefs.SetFloat(key + "_FaceX", go.transform.forward.x);
        PlayerPrefs.SetFloat(key + "_FaceY", go.transform.forward.y);
        PlayerPrefs.SetFloat(key + "_FaceZ", go.transform.forward.z);
    }
    void _LoadTransformData(GameObject go, string key)
    {
        // Missing keys load as position (0, 0.1, 0), and every direction component defaults to 0.
        go.transform.position = new Vector3(PlayerPrefs.GetFloat(key + "_PosX", 0), PlayerPrefs.GetFloat(key + "_PosY", 0.1f), PlayerPrefs.GetFloat(key + "_PosZ", 0));
        go.transform.forward = new Vector3(PlayerPrefs.GetFloat(key + "_FaceX", 0), PlayerPrefs.GetFloat(key + "_FaceY", 0), PlayerPrefs.GetFloat(key + "_FaceZ", 0));
    }
}

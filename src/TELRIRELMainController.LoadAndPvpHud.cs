/*
 * Restores a fight from per-account PlayerPrefs keys, or on the first load of a guild battle
 * builds boss state from the cross-scene "RoundBossHpObj" table. It also gathers asset paths to
 * preload for upcoming rounds, polls for a game controller connecting or disconnecting, and keeps
 * the player-state HUD in step with PvP team and opponent switches. LoadGame leaves its results in
 * fields such as _liLoadedBoss, _iRound, _iLoadedTarget and the drop lists. MakeRoundEnemyDataList
 * briefly swaps _iRound so PreloadEnemy sees another round, then restores it. ClearSave deletes
 * the save flag, level ID and counter keys, so the next LoadGame returns right after reading the
 * drop money.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game;

public partial class TELRIRELMainController : MonoBehaviour {

    public void LoadGame() 
    {
        if (GameApp.Instance.SelfData.IsGuildBattle
            && CrossSceneDataModel.Instance.ListListTable.ContainsKey("RoundBossHpObj")
            && _pFightingState.IsFirstLoadGuildData)
        {
            _pFightingState.IsFirstLoadGuildData = false;
            List<List<float>> BossList = new List<List<float>>();
            int enterIndex = 0;
            int exhpBossCnt = 0;
            // isFirstBoss stays true until a row holds a positive HP, so enterIndex counts the
            // leading rows with no living boss. For rows [0,0], [0,0], [500,0], rows 0 and 1 each
            // add 1 and row 2 adds 0, giving enterIndex 2.
            bool isFirstBoss = true;
            for (int i = 0; i < CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"].Count; ++i)
            {
                List<float> bossTemp = new List<float>();
                for (int j = 0; j < CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"][i].Count; ++j)
                {
                    bossTemp.Add(CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"][i][j]);
                    if (isFirstBoss && CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"][i][j] > 0) isFirstBoss = false;
                }
                enterIndex += isFirstBoss ? 1 : 0;
                BossList.Add(bossTemp);
            }
            // exhpBossCnt is the number of bosses in the entry row that still have positive HP.
            for (int i = 0; i < BossList[enterIndex].Count; ++i)
            {
                exhpBossCnt += BossList[enterIndex][i] > 0 ? 1 : 0;
            }
            if (exhpBossCnt > 0)
            {
                for(int i = 0; i < BossList[enterIndex].Count;++i)
                {
                    if (BossList[enterIndex][i] <= 0) continue;
                    // Every living boss in the row gets the same monster ID, taken from the second
                    // mission parameter of the level's round at enterIndex. HP is truncated from
                    // float to int and AI time starts at 0.
                    int _iID = CommonData.Instance.MonsterTable.Data[CommonData.Instance.LevelTable.FindLevelInfo(BattleInstance.m_InfoID).m_Rounds[enterIndex].m_MissionParams[1]].m_ID, 
                        _iHP = (int)BossList[enterIndex][i], 
                        _iAITime = 0;
                    if (_iID > -1 && _iHP > -1)
                    {
                        _liLoadedBoss.Add(new LoadBossInfo(_iID, _iHP, _iAITime));
                    }
                }
            }
            // The round is encoded as level info ID times 100 plus the 1-based round. For example,
            // ID 12 with enterIndex 2 gives 1203, and other methods read the round number back as
            // _iRound % 100.
            _iRound = BattleInstance.m_InfoID * 100 + enterIndex + 1;

            // The kill target is the number of row entries already at zero HP. Row [500,0,0] gives
            // 3 - 1 = 2.
            _pFightingState.KillTarget = BossList[enterIndex].Count - exhpBossCnt;
            _iLoadedTarget = BossList[enterIndex].Count - exhpBossCnt;
        }
        else
        {
            // Drop money is read before the save checks, so it is restored even when no saved game
            // exists, where it defaults to 0.
            m_iDropMoney = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_DropMoney");
            // Either early return leaves every other restored field at its current value.
            if (PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_SaveGame", 0) == 0) return;
            if (PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_LevelID", 0) != _pBattleData.LevelID) return;

            reviveCount = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_ReviveCount", 0);

            MissionClear = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "MissionClear", 0) == 1 ? true : false;

            // One CDamageInfo is reused for the friend, the main PC and the actors. Each use sets
            // its value and damage level before sending.
            CDamageInfo kInfo = new CDamageInfo();
            if (FriendPC != null)
            {
                CharacterAttribute pAttr = FriendPC.GetComponent<CharacterAttribute>();
                // HP is restored by applying MaxHP minus the saved HP as damage. MaxHP 1000 with
                // 750 saved deals 250. A missing key defaults to 0, so the full MaxHP is dealt.
                int damage = pAttr.MaxHP - PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Friend_HP", 0);
                kInfo.m_iValue = damage;
                kInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
                FriendPC.SendMessage("OnApplyDamage", kInfo);

                _LoadTransformData(FriendPC, GameApp.Instance.SelfData.AccountID + "FG_Friend");
            }

            int idx = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_Index", 0);
            // The SetActive calls bracket the change of _iPlayerIndex, and the camera then follows
            // MainPC again.
            if (idx != _iPlayerIndex)
            {
                MainPC.SetActive(false);
                _iPlayerIndex = idx;
                MainPC.SetActive(true);
                MainPC.GetComponent<CharAnimation>().EnableAPCollider(true);
                MainPC.GetComponent<CharacterController>().enabled = true;
                _pMainCamera.GetComponent<SmoothFollow>().Target = MainPC.transform;
                // ChangePlayer(true) is called once per step of the restored index, so index 2
                // makes two calls.
                if (!!_pHUDPlayerState)
                    for (int i = 0; i < _iPlayerIndex; i++) _pHUDPlayerState.ChangePlayer(true);
            }

            if (SndPC != null)
            {
                CharacterAttribute pAttr = SndPCAttr;
                // Unlike the main PC, missing HP and SP keys here default to full values.
                pAttr.HP = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_SndPC_HP", pAttr.MaxHP);
                pAttr.SP = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_SndPC_SP", pAttr.MaxSP);
                SndPC.SetActive(false);
            }

            if (TrdPC != null)
            {
                CharacterAttribute pAttr = TrdPCAttr;
                pAttr.HP = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_TrdPC_HP", pAttr.MaxHP);
                pAttr.SP = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_TrdPC_SP", pAttr.MaxSP);
                TrdPC.SetActive(false);
            }

            CharacterAttribute attr = MainPCAttr;
            // With no saved HP the default of 0 means damage equal to MaxHP.
            int mainPCDamage = attr.MaxHP - PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_HP", 0);
            kInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
            kInfo.m_iValue = mainPCDamage;
            MainPC.SendMessage("OnApplyDamage", kInfo);
            attr.SP = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_SP", attr.MaxSP);

            _pFightingState.KillCount = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_PC_Kill", 0);

            _LoadTransformData(MainPC, GameApp.Instance.SelfData.AccountID + "FG_PC");

            // Slots saved as -1, or missing, are skipped. Every other index is kept in
            // _liDropIndex, but a HUD reward is shown only when the index is within the current
            // card list.
            int fg_drop_count = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Drop_Count", 0);
            if (fg_drop_count > 0)
            {
                int count = fg_drop_count;
                List<Game.CardInfo> cf = GetDropCardInfo();

                for (int i = 0; i != count; i++)
                {
                    int index = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Drop_" + i, -1);
                    if (index != -1)
                    {
                        _liDropIndex.Add(index);
                        if (index < cf.Count)
                        {
                            _pHUDPlayerRewards.AddNewReward(cf[index].Quality);
                        }
                    }
                }
                cf.Clear();
            }

            int fg_random_drop_count = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Random_Drop_Count", 0);
            if (fg_random_drop_count > 0)
            {
                int count = fg_random_drop_count;
                List<Game.CardInfo> rcf = GetRandomDropCardInfo();

                for (int i = 0; i != count; i++)
                {
                    int index = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Random_Drop_" + i, -1);
                    if (index != -1)
                    {
                        _liRandomDrop.Add(index);
                        if (index < rcf.Count)
                        {
                            _pHUDPlayerRewards.AddNewReward(rcf[index].Quality);
                        }
                    }
                }
                rcf.Clear();
                // Restoring any random drop marks the random mob as already popped.
                if (fg_random_drop_count > 0)
                {
                    _bRandomMobPoped = true;
                }
            }

            // Chest drops follow the same pattern. A HUD reward also needs the box entry to carry
            // card info.
            int fg_chest_count = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_ChestDrop_Count", 0);
            if (fg_chest_count > 0)
            {
                int count = fg_chest_count;
                List<DropBoxInfo> drops = GetAllDropBoxItems();

                for (int i = 0; i != count; i++)
                {
                    int index = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_ChestDrop_" + i, -1);
                    if (index != -1)
                    {
                        _liChestDrop.Add(index);
                        if (index < drops.Count && drops[index]._pCardInfo != null)
                        {
                            _pHUDPlayerRewards.AddNewReward(drops[index]._pCardInfo.Quality);
                        }
                    }
                }
                drops.Clear();
            }

			// If no round was saved, the current _iRound is kept.
			_iRound = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Mission_Round", _iRound);
			_pFightingState.KillTarget = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Mission_KillTarget", 0);

			int fg_dbox_count = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_Count", 0);
			if (fg_dbox_count > 0)
			{
				int count = fg_dbox_count;
				for (int i = 0; i != count; i++)
				{
					// Each saved box stores a card count plus a slot index and card ID per card.
					// Cards whose ID is not in CardInfoTable are dropped, and a box with no known
					// cards is not recreated.
					int card_count = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i + "_CardCount", 0);
					ArrayList items = new ArrayList();
					for (int j = 0; j < card_count; j++)
					{
                        int cardIndex = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i + "_Index_" + j, -1);
						int id = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i + "_CardID_" + j, -1);
						if (CommonData.Instance.CardInfoTable.Data.ContainsKey(id))
						{
							Game.CardInfo ci = CommonData.Instance.CardInfoTable.Data[id];
							items.Add(new DropBoxInfo(ci, cardIndex));
						}
					}

					if (items.Count > 0)
					{
						GameObject pDropBox = CrateDropBoxByLoadGame(items);
						_LoadTransformData(pDropBox, GameApp.Instance.SelfData.AccountID + "FG_DBox_" + i);
					}
				}
			}

            //装置位置
            if (ActorTargets != null && Round % 100 >= _iActorsInRound && Round % 100 < _iActorsOutRound)
            {
                // Actors are restored only while the round number (Round % 100) lies in
                // [_iActorsInRound, _iActorsOutRound). For each actor the transform is loaded,
                // then the actor is activated, then damage is applied.
                for (int i = 0; i < ActorTargets.Count; ++i)
                {
                    CharacterAttribute pAttr = ActorTargets[i].GetComponent<CharacterAttribute>();
                    // A missing actor HP key defaults to MaxHP, which gives zero damage.
                    int iDamage = pAttr.MaxHP - PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Actor_HP_" + i, pAttr.MaxHP);
                    kInfo.m_iValue = iDamage;
                    kInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
                    _LoadTransformData(ActorTargets[i], GameApp.Instance.SelfData.AccountID + "FG_Actor_" + i);
                    ActorTargets[i].SetActive(true);
                    ActorTargets[i].SendMessage("OnApplyDamage", kInfo);
                }
            }

            {
                int fg_boss_count = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_Count", 0);
                if (fg_boss_count > 0)
                {
                    int count = fg_boss_count;
                    for (int i = 0; i != count; i++)
                    {
                        // Missing ID or HP keys default to -1, and such entries fail the check
                        // below and are skipped.
                        int _iID = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_" + i + "_ID", -1), 
                            _iHP = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_" + i + "_HP", -1), 
                            _iAITime = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Boss_" + i + "_AITime", 0);
                        if (_iID > -1 && _iHP > -1)
                        {
                            _liLoadedBoss.Add(new LoadBossInfo(_iID, _iHP, _iAITime));
                        }
                    }
                }
            }

            // The -1 defaults on the following keys stand for "not saved", for consumers that
            // check for them.
            _iLoadedTarget = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Target_Count", 0);
            _iLoadedLimitTime = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Limit_Time", -1);
            _liLoadedFriendFight = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Friend_Fight", -1);
            _liLoadedFriendCDTime = PlayerPrefs.GetFloat(GameApp.Instance.SelfData.AccountID + "FG_Friend_CDTime", -1f);
        }
    }

    /// <summary>
    /// The method is static and depends only on the account ID.
    /// </summary>
    static public void ClearSave()
    {
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_SaveGame");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_LevelID");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Boss_Count");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_SObj_Count");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_DBox_Count");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Drop_Count");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Random_Drop_Count");
		PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_ChestDrop_Count");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Target_Count");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Limit_Time");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Friend_Fight");
        PlayerPrefs.DeleteKey(GameApp.Instance.SelfData.AccountID + "FG_Friend_CDTime");
        PlayerPrefs.Save();
    }

    public void MakeAllEnemyDataList(ref List<string> loadList)
    {
        // Offsets 0 through 10 inclusive cover 11 rounds from the current one. Offsets past the
        // level's last round have no RoundTable entry and add nothing.
        for (int roundIt = 0; roundIt <= 10; roundIt++)
        {
            MakeRoundEnemyDataList(ref loadList, roundIt);
        }

        // The random mob group is preloaded as well. Bosses add the hand-mark effect and scene
        // objects add the destroy effect, so the same path can appear in loadList more than once.
        if (_pBattleInstance != null && CommonData.Instance.EnemyTable.Data.ContainsKey(_pBattleInstance.m_randomMobID))
        {
            List<EnemyInfo> poi = CommonData.Instance.EnemyTable.Data[_pBattleInstance.m_randomMobID];
            foreach (EnemyInfo ei in poi)
            {
                _PreloadOneEnemy(loadList, ei.m_MonsterID, ei.m_AI, ei.m_SceneObjType);
                if (ei.m_Boss > 0)
                {
                    loadList.Add("SFX/mark_hand");
                }
                if (ei.m_SceneObjType > 0) loadList.Add("SFX/ui_object_destroy");
            }
        }
    }

    public void MakeRoundEnemyDataList(ref List<string> loadList, int iNextRoundIndex)
    {
        int iSaveRound = _iRound;
        // The round number is the current one (_iRound % 100) plus the offset, combined with the
        // level ID by RoundInfo.MakeID.
        int _iNextRound = Game.RoundInfo.MakeID(_pBattleData.LevelID, _iRound % 100 + iNextRoundIndex);
        if (CommonData.Instance.RoundTable.Data.ContainsKey(_iNextRound))
        { 
            RoundInfo rinfo = CommonData.Instance.RoundTable.Data[_iNextRound];
            // A first mission parameter of 1 needs the mission point page data.
            if (rinfo.m_MissionParams[0] == 1) 
            {
                loadList.Add("ScenePageData/MissionPoint");
            }
            TrapEntry pTrapData;
            if (CommonData.Instance.TrapTable.Data.TryGetValue(rinfo.m_TrapID, out pTrapData))
            {
                loadList.Add(ABAssetModel.MergePath("SFX/", pTrapData._sModel));
                loadList.Add(ABAssetModel.MergePath("Sound/SE/", pTrapData._sSound));
            }
            _iRound = _iNextRound;
            PreloadEnemy(loadList);
        }
        _iRound = iSaveRound;
    }

    /// <summary>
    /// The coroutine polls once per second forever. It acts only when GameController.IsConnected
    /// differs from _bJoystickConnected, so each connect or disconnect is handled once.
    /// </summary>
    IEnumerator CheckForControllers()
    {
        while (true)
        {
            string[] controllers = Input.GetJoystickNames();
            if (_bJoystickConnected == false && GameController.IsConnected)
            {
                _bJoystickConnected = true;

                Debug.Log("Connected");

                bool isNVShield = false;
                foreach(string controller in controllers)
                {
                    if (controller.IndexOf("NVIDIA Corporation NVIDIA Controller") >= 0)
                    {
                        isNVShield = true;
                        break;
                    }
                }

                // On connect the menu is shown only if it hasn't been acknowledged yet and PvP is
                // not active.
                if (!GameApp.IsControllerMenuShowed && !Pvp.active)
                {
                    ShowControllerMenu();
                }

                if (_pHUDJoysticCtrl != null)
                {
                    _pHUDJoysticCtrl.ShowJoyStick(false);
                }

                SetSleepTimeout();
            }
            else if (_bJoystickConnected == true && !GameController.IsConnected)
            {
                _bJoystickConnected = false;

                Debug.Log("Disconnected");
                // The acknowledged flag is reset on disconnect, so the menu appears again on the
                // next connect.
                GameApp.IsControllerMenuShowed = false;

                if (_pHUDJoysticCtrl != null)
                {
                    _pHUDJoysticCtrl.ShowJoyStick(true);
                }

                SetSleepTimeout();
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Both textures load through the asset model, and _ShowControllerMenu runs on completion. It
    /// reads them by position 0 and 1, so the list order must match Plane01 and Plane02.
    /// </summary>
    public void ShowControllerMenu()
    {
        controlerList = new List<string>();
        controlerList.Add("Texture/UI/controler");
        controlerList.Add("Texture/UI/controler02");

        ABAssetModel.Listener kListener = new ABAssetModel.Listener();
        kListener.onLoadComplete = _ShowControllerMenu;
        AssetModelObj.InceptTask(controlerList, kListener, false);
    }

    void _ShowControllerMenu(int index)
    {
        GameObject pHUD_Screen = GameObject.Find("HUD_Screen");
        if (pHUD_Screen != null)
        {
            // The window prefab comes from Resources and is placed only when a HUD_Screen object
            // exists.
            GameObject controllerWindow = Instantiate(Resources.Load("UILocal/SFX/controler_texture")) as GameObject;
            if (controllerWindow != null)
            {
                controllerWindow.transform.FindChild("Plane01").GetComponent<UITexture>().mainTexture = AssetModelObj.GetAsset(controlerList[0]) as Texture;
                controllerWindow.transform.FindChild("Plane02").GetComponent<UITexture>().mainTexture = AssetModelObj.GetAsset(controlerList[1]) as Texture;

                // The pause is deferred by two frames rather than applied at once.
                CDaemon.CallAfterFrames(2,delegate
                {
                    PauseController.Instance.PauseGame(true);
                });

                controllerWindow.transform.parent = pHUD_Screen.transform;
                controllerWindow.transform.localPosition = new Vector3(6, 57, -90);
                controllerWindow.transform.localScale = Vector3.one;

                if (controllerWindow.collider != null)
                {
                    BoxCollider bc = controllerWindow.collider as BoxCollider;
                    // The collider is enlarged to 50 units past the screen size so it covers the
                    // whole screen.
                    bc.size = new Vector3(Screen.width + 50, Screen.height + 50, 1);
                }

                HUDControllerMenu ctrlMenu = controllerWindow.GetComponent<HUDControllerMenu>();
                if (ctrlMenu != null)
                {
                    // The menu's play callback unpauses the game through _OnContinueGame.
                    ctrlMenu.OnPlayGame = _OnContinueGame;
                }

                IsShowingControllerMenu = true;
            }
        }
    }

    /// <summary>
    /// The menu counts as acknowledged only if a controller is still connected. Otherwise the next
    /// connect shows it again.
    /// </summary>
    void _OnContinueGame()
    {
        IsShowingControllerMenu = false;
        PauseController.Instance.PauseGame(false);

        if (GameController.IsConnected)
        {
            GameApp.IsControllerMenuShowed = true;
        }
    }

    public void ModifyMainPlayerState(int iDeltaHP, int iDeltaSP)
    {
        if (!!_pHUDPlayerState && MainPC != null)
        {
            CharacterAttribute attr = MainPCAttr;
            // The compound assignments update the attribute and pass the new value to the HUD. No
            // clamping to 0 or MaxHP is done here.
            _pHUDPlayerState.CharHP(attr.HP += iDeltaHP, attr.MaxHP, 0);
            _pHUDPlayerState.CharSP(attr.SP += iDeltaSP, attr.MaxSP, 0);
        }
    }

    public bool IsZako(int iMonsterID)
    {
        // A linear scan of the level's common enemy list; a match means the monster is a regular
        // enemy.
        for (int i = 0; i < CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList.Length; i++)
        {
            if (iMonsterID == CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList[i].m_ID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Team HUD slots are members 0 to 2, and count is the number of non-null entries among the
    /// first three players.
    /// </summary>
    public void ChangePvpTeamHUD()
    {
        int count = 0;
        for (int i = 0; i < 3; i++)
        {
            if (_Players[i] != null) count++;
        }
        _pHUDPlayerState.ChangePlayer(true);
        if (count > _iPlayerIndex)
        {
            CharacterAttribute attr = MainPCAttr;

            _pHUDPlayerState.CharHP(attr.HP, attr.MaxHP, 0);
            _pHUDPlayerState.CharSP(attr.SP, attr.MaxSP, 0);

            if (_iPlayerIndex > 0)
            {
                // Heads of players already used up are greyed. With 3 players and index 2, members
                // 2 and 1 are both greyed. With 2 players and index 1, member 1 is greyed.
                _pHUDPlayerState._Member[count > 2 ? 2 : 1]._spHead.color = new Color(0.39f, 0.39f, 0.39f);
            }
            if (_iPlayerIndex > 1)
            {
                _pHUDPlayerState._Member[1]._spHead.color = new Color(0.39f, 0.39f, 0.39f);
            }
        }
    }

    /// <summary>
    /// Opponent slots are members 3 to 5, with the same greying rule: member 5 when both the second
    /// and third opponents exist, otherwise 4, then member 4 once the index passes 1.
    /// </summary>
    public void ChangePvpOpponentHUD()
    {
        _pHUDPlayerState.ChangePlayer(false);
        if (pvpOpponents.Length > _PvpOpponentIdx)
        {
            CharacterAttribute attr = MainPVPOpponent.GetComponent<CharacterAttribute>();

            _pHUDPlayerState.CharHP(attr.HP, attr.MaxHP, 3, true);
            _pHUDPlayerState.CharSP(attr.SP, attr.MaxSP, 3, true);

            if (_PvpOpponentIdx > 0)
            {
                _pHUDPlayerState._Member[(SndPVPOpponent != null) && (TrdPVPOpponent != null) ? 5 : 4]._spHead.color = new Color(0.39f, 0.39f, 0.39f);
            }
            if (_PvpOpponentIdx > 1)
            {
                _pHUDPlayerState._Member[4]._spHead.color = new Color(0.39f, 0.39f, 0.39f);
            }
        }
    }

    void ChangeCrossPvpOpponentHead(int indexDead, int indexNew)
    {
        _pHUDPlayerState.ChangeCrossPvpPlayer(false, indexDead, indexNew);
    }

    /// <summary>
    /// The defeated active opponent is swapped with an alternate. The swapped-out one ends up in
    /// pvpAlterOpponents with its marks hidden, and the incoming one gets its marks shown.
    /// </summary>
    void ExchangeCrossPvpOpponent(int indexDead, int indexNew)
    {
        GameObject temp = pvpOpponents[indexDead];
        pvpOpponents[indexDead] = pvpAlterOpponents[indexNew];
        pvpAlterOpponents[indexNew] = temp;

        if (pvpAlterOpponents[indexNew].GetComponentInChildren<HUDHPBar>() != null && pvpAlterOpponents[indexNew].GetComponentInChildren<HUDHPBar>().m_pMark != null)
        {
            pvpAlterOpponents[indexNew].GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(false);
        }
        if (pvpAlterOpponents[indexNew].GetComponent<CharAnimation>().MarkEarth != null)
        {
            pvpAlterOpponents[indexNew].GetComponent<CharAnimation>().MarkEarth.SetActive(false);
        }

        if (pvpOpponents[indexDead].GetComponentInChildren<HUDHPBar>() != null && pvpOpponents[indexDead].GetComponentInChildren<HUDHPBar>().m_pMark != null)
        {
            pvpOpponents[indexDead].GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(true);
        }
        if (pvpOpponents[indexDead].GetComponent<CharAnimation>().MarkEarth != null)
        {
            pvpOpponents[indexDead].GetComponent<CharAnimation>().MarkEarth.SetActive(true);
        }

        // After the swap, pvpOpponents[indexDead] is the incoming opponent. Its SP is set to the
        // outgoing opponent's SP, capped at its own MaxSP.
        pvpOpponents[indexDead].GetComponent<CharacterAttribute>().SP = Mathf.Min(pvpAlterOpponents[indexNew].GetComponent<CharacterAttribute>().SP, pvpOpponents[indexDead].GetComponent<CharacterAttribute>().MaxSP);
    }

    /// <summary>
    /// Parameters come in the order (new, dead), the reverse of ChangeCrossPvpOpponentHead, and the
    /// dead index defaults to 0.
    /// </summary>
    void ChangeCrossPvpPlayerHead(int indexNew, int indexdead = 0)
    {
        _pHUDPlayerState.ChangeCrossPvpPlayer(true, indexdead, indexNew);
    }
}

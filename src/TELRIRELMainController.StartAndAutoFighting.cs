/*
 * Sets up a fight scene when it starts, runs the player's automatic fighting and its speed levels,
 * handles debug console commands and brings a friend character into the fight. Start reads the
 * battle instance from cross-scene data and creates the shared asset loader if there is none. In
 * one-on-one PvP with the recording controller active, it either gathers both sides' cards and
 * power into a recorded team or builds the key for a replay. A speed choice from
 * OnAutoFightingBtnClick or LoadAutoFighting is checked by CanAutoFighting and applied by
 * SetAutoFighting, which sets the time scale, switches the AI coroutine, updates the label and
 * saves the choice per account. The autoFighting and invincible flags each keep a per-frame
 * coroutine alive while they stay true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.FightingRecord;
using UnityEngine;

public partial class TELRIRELMainController : MonoBehaviour
{
    /// <summary>
    /// Runs once when Unity starts this component. If "BattleInstance" is not in the cross-scene
    /// table, obj stays null and that null is what gets cast into _pBattleInstance.
    /// </summary>
    private void Start()
    {
        #region
        object obj = null;
        CrossSceneDataModel.Instance.objectTable.TryGetValue("BattleInstance", out obj);
        _pBattleInstance = (Game.Instance)obj;
        #endregion

        // The asset model is created only once. It preloads every entry of _liHitWoodAssets with 5
        // workers and is then handed to TalkShowSystem, so talk shows load through the same model.
        if (null == _AssetModel)
        {
            _AssetModel = new ABAssetModel();
            _AssetModel.WorkerCount = 5;
            for (int i = 0; i < _liHitWoodAssets.Count; i++)
            {
                _AssetModel.GetAsset(_liHitWoodAssets[i]);
            }
            TalkShowSystem.Instance.assetModel = _AssetModel;
            TalkShowSystem.Instance.currentPage = TalkShowSystem.TalkShowPage.FightingPage;
        }

        _pHUDController.SetStartHUD();

        if (autoLabel != null)
            autoLabel.text = CommonData.Instance.TranslatedString(5002012);

        // Recording and replay setup happen only when the recording controller is active and the
        // match is one-by-one PvP. Every other mode leaves the recorder untouched.
        if (Game.FightingRecord.FightingRecordController.isActive)
        {
            if (Pvp.IsOneByOne)
            {
                Game.FightingRecord.FightingRecordController.Instance.SceneInit(Instance);
                if (Game.FightingRecord.FightingRecordController.isRecordMode)
                {
                    // Both sides need a Characters array. If either is null, nothing is recorded
                    // and the record state is not set to ready.
                    if (_pBattleData.Characters != null && pvpBattleData.Characters != null)
                    {
                        // totemCards is shared by both sides: the player's totems are added first,
                        // then the opponent's, and FightingTeam receives them as one list.
                        List<Card> totemCards = new List<Card>();
                        int playerPower = 0;
                        List<Card> player_charCards = new List<Card>();
                        List<Card> player_equipCard = new List<Card>();
                        for (int i = 0; i < _pBattleData.Characters.Length; i++)
                        {
                            if (_pBattleData.Characters[i] != null)
                            {
                                player_charCards.Add(_pBattleData.Characters[i]);
                                for (int j = 0; j < _pBattleData.Characters[i].EquipmentList.Length; j++)
                                {
                                    // Null, empty and "0" equipment ids count as empty slots and
                                    // are skipped. An id that GetCardInAlbumByID cannot resolve to
                                    // a card is dropped as well.
                                    if (_pBattleData.Characters[i].EquipmentList[j] != null &&
                                        _pBattleData.Characters[i].EquipmentList[j] != string.Empty &&
                                        _pBattleData.Characters[i].EquipmentList[j] != "0")
                                    {
                                        Card tempCard =
                                            FightingFormula.GetCardInAlbumByID(
                                                _pBattleData.Characters[i].EquipmentList[j]);
                                        if (tempCard != null)
                                        {
                                            player_equipCard.Add(tempCard);
                                        }
                                    }
                                }
                                foreach (var totemId in _pBattleData.Characters[i].TotemList)
                                {
                                    if (totemId != null &&
                                        totemId != string.Empty &&
                                        totemId != "0")
                                    {
                                        Card tempCard = FightingFormula.GetCardInAlbumByID(totemId);
                                        if (tempCard != null)
                                        {
                                            totemCards.Add(tempCard);
                                        }
                                    }
                                }
                            }
                        }

                        // Money-money matches take the group power, the other listed modes take
                        // Pvp.power, and expedition takes Expeditionpower.
                        if (Pvp.IsArena || Pvp.IsRankBattle1 || Pvp.IsOneByOne || Pvp.IsMoneyMoney ||
                            Pvp.IsRealTime || Pvp.IsCrossPvp)
                        {
                            if (Pvp.IsMoneyMoney)
                            {
                                playerPower = Pvp.MoneyGroupPower;
                            }
                            else
                            {
                                playerPower = Pvp.power;
                            }
                        }
                        else if (Pvp.IsExpedition)
                        {
                            playerPower = Pvp.Expeditionpower;
                        }

                        int opponentPower = 0;
                        List<Card> opponent_charCards = new List<Card>();
                        List<Card> opponent_equipCard = new List<Card>();
                        // Mirrors the player loop for the opponent's characters, with the same
                        // skip rules for empty ids and unresolved cards.
                        for (int i = 0; i < pvpBattleData.Characters.Length; i++)
                        {
                            if (pvpBattleData.Characters[i] != null)
                            {
                                opponent_charCards.Add(pvpBattleData.Characters[i]);
                                for (int j = 0; j < pvpBattleData.Characters[i].EquipmentList.Length; j++)
                                {
                                    if (pvpBattleData.Characters[i].EquipmentList[j] != null &&
                                        pvpBattleData.Characters[i].EquipmentList[j] != string.Empty &&
                                        pvpBattleData.Characters[i].EquipmentList[j] != "0")
                                    {
                                        Card tempCard =
                                            FightingFormula.GetCardInAlbumByID(
                                                pvpBattleData.Characters[i].EquipmentList[j]);
                                        if (tempCard != null)
                                        {
                                            opponent_equipCard.Add(tempCard);
                                        }
                                    }
                                }
                                foreach (var totemId in pvpBattleData.Characters[i].TotemList)
                                {
                                    if (totemId != null &&
                                        totemId != string.Empty &&
                                        totemId != "0")
                                    {
                                        Card tempCard = FightingFormula.GetCardInAlbumByID(totemId);
                                        if (tempCard != null)
                                        {
                                            totemCards.Add(tempCard);
                                        }
                                    }
                                }
                            }
                        }

                        // The opponent's own power is used when Pvp.opponent is set. Otherwise the
                        // value falls back to the same mode's power field. Money-money always
                        // reads BountyChallengePage.BattlePower.
                        if (Pvp.IsExpedition)
                        {
                            opponentPower = Pvp.opponent != null ? Pvp.opponent.power : Pvp.Expeditionpower;
                        }
                        else if (Pvp.IsMoneyMoney)
                        {
                            opponentPower = BountyChallengePage.BattlePower;
                        }
                        else
                        {
                            opponentPower = Pvp.opponent != null ? Pvp.opponent.power : Pvp.power;
                        }

                        // With no Pvp.opponent, the opponent's account comes from
                        // recordTeamKey.opponentID and the name is empty. The lock time also comes
                        // from recordTeamKey, so that key must already be filled before Start
                        // runs.
                        var fightingTeam = new FightingTeam(_pBattleData.LevelID, (int)Pvp.rule,
                            Game.FightingRecord.FightingRecordController.Instance.recordTeamKey.lockTime,
                            PlayerData.Instance.Account, PlayerData.Instance.Name, player_charCards,
                            player_equipCard, playerPower, _pBattleData.MilitarySaintLevel,
                            Pvp.opponent != null ? Pvp.opponent.accountId
                                : Game.FightingRecord.FightingRecordController.Instance.recordTeamKey.opponentID,
                            Pvp.opponent != null ? Pvp.opponent.name : string.Empty,
                            opponent_charCards, opponent_equipCard, opponentPower,
                            pvpBattleData.MilitarySaintLevel, totemCards);
                        // The team is filed under the hash code of recordTeamKey. The current
                        // record key then adds _iPVPRound to level, rule, both accounts and lock
                        // time, so different rounds of one pairing get different record keys.
                        int teamID = Game.FightingRecord.FightingRecordController.Instance.recordTeamKey.GetHashCode();
                        Game.FightingRecord.FightingRecordController.Instance.RecordTeams(teamID, fightingTeam);
                        Game.FightingRecord.FightingRecordController.Instance.SetCurrentRecordKey(_pBattleData.LevelID,
                            (int)Pvp.rule, _iPVPRound, PlayerData.Instance.Account,
                            Pvp.opponent != null ? Pvp.opponent.accountId
                                : Game.FightingRecord.FightingRecordController.Instance.recordTeamKey.opponentID,
                            Game.FightingRecord.FightingRecordController.Instance.recordTeamKey.lockTime);
                        // The state moves to RecordReady only after the team and the current key
                        // are both set.
                        Game.FightingRecord.FightingRecordController.Instance.SetRecordState(RecordState.RecordReady);
                    }
                }
                else if (Game.FightingRecord.FightingRecordController.isPlayMode)
                {
                    // The playback key pairs the current level, rule and round with the ids and
                    // lock time in replayTeamKey, and this is done before the play state goes to
                    // PlayReady.
                    Game.FightingRecord.FightingRecordController.Instance.SetCurrentPlayKey(_pBattleData.LevelID,
                        (int) Pvp.rule, _iPVPRound, Game.FightingRecord.FightingRecordController.Instance.replayTeamKey.playerID,
                        Game.FightingRecord.FightingRecordController.Instance.replayTeamKey.opponentID,
                        Game.FightingRecord.FightingRecordController.Instance.replayTeamKey.lockTime);
                    Game.FightingRecord.FightingRecordController.Instance.SetPlayState(
                        Game.FightingRecord.PlayState.PlayReady);
                }
            }
        }
    }

    /// <summary>
    /// Toggled by the "inv" and "inv1" console commands. While it is true, the Invincible coroutine
    /// keeps running.
    /// </summary>
    public bool invincible { get; private set; }

    /// <summary>
    /// Handles a console command that is already split into words. Only cmd[0] is lowercased for
    /// matching. Returns false for unknown commands and also for "hp" or "atk" given without a
    /// value. Numeric arguments go through Convert.ToInt32 or int.Parse, which throw on text that
    /// is not a number.
    /// </summary>
    bool CommandHandler(string[] cmd)
    {
        string command = cmd[0].ToLower();

        // "?" only prints the help lines and changes nothing.
        if (command == "?")
        {
            CommandLine.Help("addpvp", "Add a pvp opponent bot.");
            CommandLine.Help("addfriend", "Add a friend bot.");
            CommandLine.Help("level", "Change KF fight level scene.");

            CommandLine.Help("invincilbe | inv", "Make your character invincilbe.");
            CommandLine.Help("invincilbe1 | inv1", "Make your character invincilbe but not full hp.");

            CommandLine.Help("killall", "Try to kill all enemies in the scene.");
            CommandLine.Help("forcekillall", "Kill all anyway.");

            CommandLine.Help("atkhint | ah", "Switch attack hint on or off.");

            CommandLine.Help("auto", "Switch auto-fighting on or off.");
            CommandLine.Help("charge", "Switch charge on or off.");
            CommandLine.Help("hp1", "Set your HP to 1.");
            CommandLine.Help("hp", "Set your HP to X%.");
            CommandLine.Help("atk", "Get additional Attack value.");

            CommandLine.Help("apcollider", "Disable the AP collider of the main PC.");

            CommandLine.Help("cheatauto | ca", "Unlock the auto-fighting button.");

            CommandLine.Help("oldbird | ob", "I am an old bird. Don't bother me.");

            CommandLine.Help("qa", "For QA watching main pc's attribute.");
        }
        else if (command == "addpvp" || command == "addfriend")
        {
            // With no second word, the robot uses the main PC card's id. The bool passed to
            // CreateRobotPC is true only for "addpvp".
            int instid = MainPCCard.Info.ID;
            if (cmd.Length >= 2)
                instid = Convert.ToInt32(cmd[1]);
            CreateRobotPC(instid, command == "addpvp");
        }
        else if (command == "level")
        {
            // Needs exactly one argument, and the level id must exist in LevelTable.
            // assignedLevelID is set before the loading screen appears, and the callback then
            // moves to the fighting page.
            if (cmd.Length == 2)
            {
                int levelID = Convert.ToInt32(cmd[1]);
                if (CommonData.Instance.LevelTable.Data.ContainsKey(levelID))
                {
                    assignedLevelID = levelID;
                    CommonData.SetLoadingTexture(delegate()
                        {
                            CameraFadeInOut.Instance.ToFightingPage();
                        },
                        false);
                }
                else
                {
                    Debug.Log(String.Format("LevelID {0} not found", levelID));
                }
            }
            else
            {
                Debug.Log("Usage: level <levelID>");
            }
        }
        else if (command == "invincible" || command == "inv")
        {
            // invType 0 refills HP every frame and invType 1 leaves HP alone. Both types share one
            // toggle, so "inv1" typed while "inv" is on turns invincibility off instead of
            // changing its type.
            invType = 0;
            invincible = !invincible;
            if (invincible)
                StartCoroutine(Invincible());

            Debug.Log(String.Format("Invincible {0}", invincible ? "on" : "off"));
        }
        else if (command == "invincible1" || command == "inv1")
        {
            invType = 1;
            invincible = !invincible;
            if (invincible)
                StartCoroutine(Invincible());

            Debug.Log(String.Format("Invincible1 {0}", invincible ? "on" : "off"));
        }
        else if (command == "killall")
        {
            KillAll(true);
        }
        else if (command == "forcekillall")
        {
            KillAll(true, true);
        }
        else if (command == "atkhint" || command == "ah")
        {
            // GameObject.Find returns null when no active object is named "AtkHint", so this
            // command needs that object in the scene.
            CharController charController = MainPC.GetComponent<CharController>();
            charController._bAtkHint = !charController._bAtkHint;

            MeshRenderer[] mrs = GameObject.Find("AtkHint").GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mr in mrs)
                mr.enabled = charController._bAtkHint;

            // When hints are switched off, existing "AtkMark" objects are destroyed as well as
            // hidden, so none stay on screen.
            if (!charController._bAtkHint)
            {
                GameObject[] hints = GameObject.FindGameObjectsWithTag("AtkMark");
                foreach (GameObject go in hints)
                {
                    Destroy(go);
                }
            }

            Debug.Log(String.Format("AtkHint {0}", charController._bAtkHint ? "on" : "off"));
        }
        else if (command == "auto")
        {
            // Switches the AI directly through AutoFighting. This skips CanAutoFighting and the
            // time-scale and save steps of SetAutoFighting.
            AutoFighting(!autoFighting);
            Debug.Log(String.Format("Auto Fighting {0}", autoFighting ? "on" : "off"));
        }
        else if (command == "charge")
        {
            charge = !charge;
            Debug.Log(String.Format("Charge {0}", charge ? "on" : "off"));
        }
        else if (command == "hp1")
        {
            MainPCAttr.HP = 1;
            PlayerData.Instance.GoldCoin = 1;
        }
        else if (command == "hp" && cmd.Length > 1)
        {
            // Sets HP to X percent of MaxHP, and the int cast truncates. Example: MaxHP 1000 and
            // "hp 25" give 1000*25*0.01 = 250. The HUD bar is then redrawn with the new value.
            var hpper = int.Parse(cmd[1]);
            MainPCAttr.HP = (int) (MainPCAttr.MaxHP * hpper * 0.01f);
            _pHUDPlayerState.CharHP(MainPCAttr.HP, MainPCAttr.MaxHP, 0, true);
        }
        else if (command == "atk" && cmd.Length > 1)
        {
            MainPCAttr.cheatAtk = int.Parse(cmd[1]);
        }
        else if (command == "apcollider")
        {
            MainPC.GetComponent<CharAnimation>().EnableAPCollider(false);
        }
        else if (command == "cheatauto" || command == "ca")
        {
            // CheatAuto also makes CanAutoFighting accept any speed above 0 at its early return,
            // so the 2x checks are skipped too.
            GameSettings.CheatAuto = true;
            if (autoFightingLock != null) autoFightingLock.SetActive(false);
        }
        else if (command == "oldbird" || command == "ob")
        {
            // The whole word array, command included, is forwarded to CourseManager.
            CourseManager.CommandHandler(cmd);
        }
        else if (command == "qa")
        {
            // With no argument, five main-PC attributes are watched. With one, the argument is
            // appended as given to the watch path after MainPCAttr.
            if (cmd.Length == 1)
            {
                CommandLine.Execute("w TELRIRELMainController.Instance.MainPCAttr.HP");
                CommandLine.Execute("w TELRIRELMainController.Instance.MainPCAttr.SP");
                CommandLine.Execute("w TELRIRELMainController.Instance.MainPCAttr.Atk");
                CommandLine.Execute("w TELRIRELMainController.Instance.MainPCAttr.Int");
                CommandLine.Execute("w TELRIRELMainController.Instance.MainPCAttr.DS");
            }
            else if (cmd.Length > 1)
            {
                CommandLine.Execute("w TELRIRELMainController.Instance.MainPCAttr." + cmd[1]);
            }
        }
        else
        {
            // Unknown command: returning false lets the caller know it was not handled here.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs one pass per frame while invincible is true. It marks the main PC invincible, refills
    /// SP and, for invType 0, HP, sets every skill and fever-skill timer to its max value, restarts
    /// both cooldown displays with 0 and refreshes the buttons.
    /// </summary>
    IEnumerator Invincible()
    {
        while (invincible)
        {
            CharacterAttribute charAttr = MainPCAttr;
            charAttr.Invincible = 1;

            if (charAttr.HP != charAttr.MaxHP && invType == 0)
            {
                // The assignment inside the call sets HP to MaxHP and passes the new value to the
                // HUD in one step.
                _pHUDPlayerState.CharHP(charAttr.HP = charAttr.MaxHP, charAttr.MaxHP, 0, true);
            }
            if (charAttr.SP != charAttr.MaxSP)
            {
                _pHUDPlayerState.CharSP(charAttr.SP = charAttr.MaxSP, charAttr.MaxSP, 0, true);
            }
            for (int i = 0; i < _fSkillTimes.Length; ++i) _fSkillTimes[i] = _fSkillCDMaxTimes[i];
            for (int i = 0; i < _fFeverSkillTimes.Length; ++i) _fFeverSkillTimes[i] = _fFeverSkillCDMaxTimes[i];

            GamePadButton.StartSkillCDTimer(0.0f);
            GamePadButton.StartFeverSkillCDTimer(0.0f);

            UpdateGameButtonState();

            yield return null;
        }
    }

    /// <summary>
    /// True while the AutoFighting coroutine's loop runs. AutoFighting(false) clears it, and the
    /// loop then exits on its next frame.
    /// </summary>
    public bool autoFighting { get; private set; }

    /// <summary>
    /// Speed 0 is off, 1 is auto at normal speed and 2 is auto at the faster speed. msg is reset
    /// first and holds text only for refusals that have one. Example: one-by-one PvP with PVPAuto 3
    /// refuses 0 and accepts 1 and 2, because the early return skips the 2x checks.
    /// </summary>
    public bool CanAutoFighting(int speed, ref string msg)
    {
        msg = string.Empty;
        int notAutoLevelId = GameSettings.Instance.AutoFightingLevelID;
        // A mode setting of 3 forces auto on in that PvP mode, so switching it off is refused
        // there.
        if (speed == 0)
        {
            if (Pvp.IsOneByOne && CommonData.Instance.GameSettings.PVPAuto == 3)
            {
                return false;
            }
            if (Pvp.IsMoneyMoney && CommonData.Instance.GameSettings.MoneymoneyAuto == 3)
            {
                return false;
            }
            if (Pvp.IsExpedition && CommonData.Instance.GameSettings.TowerAuto == 3)
            {
                return false;
            }
            if (Pvp.IsRealTime && CommonData.Instance.GameSettings.BIGPVPAuto == 3)
            {
                return false;
            }
        }
        if (speed > 0)
        {
            // Account "0" and CheatAuto accept any nonzero speed. A mode forced to 3 accepts it as
            // well, with no unlock, star or VIP checks.
            if (GameApp.Instance.SelfData.AccountID == "0" || GameSettings.CheatAuto)
                return true;

            if (Pvp.IsOneByOne && CommonData.Instance.GameSettings.PVPAuto == 3)
            {
                return true;
            }
            if (Pvp.IsMoneyMoney && CommonData.Instance.GameSettings.MoneymoneyAuto == 3)
            {
                return true;
            }
            if (Pvp.IsExpedition && CommonData.Instance.GameSettings.TowerAuto == 3)
            {
                return true;
            }
            if (Pvp.IsRealTime && CommonData.Instance.GameSettings.BIGPVPAuto == 3)
            {
                return true;
            }
            // AutoHowOpen 0 only requires clearing level notAutoLevelId. Values other than 0 and 1
            // add no unlock rule here.
            if (CommonData.Instance.GameSettings.AutoHowOpen == 0)
            {
                if (!GameApp.Instance.SelfData.IsLevelClear(notAutoLevelId))
                {
                    msg = CommonData.Instance.TranslatedString(5002005);
                    return false;
                }
            }
            else if (CommonData.Instance.GameSettings.AutoHowOpen == 1)
            {
                // The level group is the level id divided by 100, so level 10305 belongs to group
                // 103. Group types 4 and 5 skip the rule of at least one star on the current
                // level.
                var group = new LevelGroup()
                {
                    Info = CommonData.Instance.LevelGroupTable.GetInfo(_pBattleData.LevelID / 100),
                    Status = LevelStatus.Enabled
                };
                if (group.Info.Type != 4 && group.Info.Type != 5)
                {
                    if (GameApp.Instance.SelfData.GetLevelStar(_pBattleData.LevelID) < 1)
                    {
                        msg = string.Format(MainUIGeneral.FormatString(5002009), notAutoLevelId);
                        return false;
                    }
                }

                // Below 100, notAutoLevelId is read as a VIP level. Example: 5 needs VIP 5 or
                // more, while 10203 needs level 10203 cleared.
                if (notAutoLevelId < 100)
                {
                    if (GameApp.Instance.SelfData.vipLevel < notAutoLevelId)
                    {
                        msg = string.Format(MainUIGeneral.FormatString(5002008), notAutoLevelId);
                        return false;
                    }
                }
                else
                {
                    if (!GameApp.Instance.SelfData.IsLevelClear(notAutoLevelId))
                    {
                        msg = CommonData.Instance.TranslatedString(5002005);
                        return false;
                    }
                }
            }
        }
        // Reached only after the unlock checks have passed. 2x is never allowed in real-time
        // multiplayer and needs VIP level AutoOpen2X.
        if (speed == 2)
        {
            if (multiplayer && Pvp.IsRealTime)
            {
                return false;
            }

            if (GameApp.Instance.SelfData.vipLevel < GameSettings.Instance.AutoOpen2X)
            {
                // The <$t> placeholder in the message is replaced with the required VIP level.
                msg = CommonData.Instance.TranslatedString(5002006).Replace("<$t>",
                    GameSettings.Instance.AutoOpen2X.ToString());
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// TimeScaleIdx is stored before anything else, because OnAutoFightingBtnClick cycles from it.
    /// Speed n above 0 uses PVPSpeed(n - 1), so speed 2 reads entry 1. The recorder's speed follows
    /// only while a recording is in progress.
    /// </summary>
    public void SetAutoFighting(int speed)
    {
        TimeScaleIdx = speed;
        if (speed == 0)
        {
            AutoFighting(false);
            
            PauseController.Instance.SetTimeScaleValue(1);
            if (FightingRecordController.isRecordMode &&
                FightingRecordController.recordState == RecordState.RecordIng)
            {
                FightingRecordController.Instance.SetCurrentRecordSpeed(1f);
            }
        }
        else
        {
            AutoFighting(true);
            PauseController.Instance.SetTimeScaleValue(CommonData.Instance.GameSettings.PVPSpeed(speed - 1));
            if (FightingRecordController.isRecordMode &&
                FightingRecordController.recordState == RecordState.RecordIng)
            {
                FightingRecordController.Instance.SetCurrentRecordSpeed(
                    CommonData.Instance.GameSettings.PVPSpeed(speed - 1));
            }
        }
        DisplayTimeLabel(speed);
        SaveAutoFighting(speed);
    }

    /// <summary>
    /// In PvP the saved choice is never read: a mode setting of 2 or 3 starts at speed 1, and any
    /// other case gets 0. Outside PvP, only a real account that is not in multiplayer or the skill
    /// demo gets its saved speed, and only if that speed is still allowed. Any other case sets
    /// nothing.
    /// </summary>
    private void LoadAutoFighting()
    {
        if (Pvp.active)
        {
            if (Pvp.IsOneByOne)
            {
                if (CommonData.Instance.GameSettings.PVPAuto == 2 || CommonData.Instance.GameSettings.PVPAuto == 3)
                {
                    SetAutoFighting(1);
                    return;
                }
            }
            if (Pvp.IsExpedition)
            {
                if (CommonData.Instance.GameSettings.TowerAuto == 2 || CommonData.Instance.GameSettings.TowerAuto == 3)
                {
                    SetAutoFighting(1);
                    return;
                }
            }
            if (Pvp.IsMoneyMoney)
            {
                if (CommonData.Instance.GameSettings.MoneymoneyAuto == 2 || CommonData.Instance.GameSettings.MoneymoneyAuto == 3)
                {
                    SetAutoFighting(1);
                    return;
                }
            }
            if (Pvp.IsRealTime)
            {
                if (CommonData.Instance.GameSettings.BIGPVPAuto == 2 || CommonData.Instance.GameSettings.BIGPVPAuto == 3)
                {
                    SetAutoFighting(1);
                    return;
                }
            }
            SetAutoFighting(0);
        }
        else if (GameApp.Instance.SelfData.AccountID != "0" && !Pvp.active && !multiplayer && !CharacterSkillDemo.instance.isActive)
        {
            // The key is the account id followed by "FG_AutoFight". It defaults to 0, which keeps
            // auto off.
            var value = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_AutoFight", 0);
            string msg = string.Empty;
            value = CanAutoFighting(value, ref msg) ? value : 0;
            SetAutoFighting(value);
        }
    }

    /// <summary>
    /// Uses the same conditions as loading, so speeds chosen in PvP or multiplayer never overwrite
    /// the stored value for normal levels.
    /// </summary>
    private void SaveAutoFighting(int autoMode)
    {
        if (Pvp.active || multiplayer)
            return;

        if (GameApp.Instance.SelfData.AccountID == "0")
            return;

        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "FG_AutoFight", autoMode);
    }

    /// <summary>
    /// Needs the lock object and its "fever_lock_label" clip, and returns quietly if either is
    /// missing. An empty msg keeps the label's previous text.
    /// </summary>
    private void DisplayAutoFightingLabel(string msg)
    {
        if (autoFightingLock == null
            || autoFightingLock.animation == null
            || autoFightingLock.animation.GetClip("fever_lock_label") == null)
            return;

        if (!string.IsNullOrEmpty(msg))
        {
            autoFightingLock.transform.FindChild("Label").GetComponent<UILabel>().text = msg;
        }

        if (autoFightingLock.activeSelf == false)
            autoFightingLock.SetActive(true);

        // The animation component is turned off and on before Play is called on the clip.
        autoFightingLock.animation.enabled = false;
        autoFightingLock.animation.enabled = true;
        autoFightingLock.animation.Play("fever_lock_label");
    }

    /// <summary>
    /// Shows "1x" or "2x" for the speed index, and clears the label at 0. Nothing happens if the
    /// label is not assigned.
    /// </summary>
    private void DisplayTimeLabel(int speed)
    {
        if (!timeScaleLabel)
            return;

        if (speed == 0)
        {
            timeScaleLabel.text = string.Empty;
        }
        else
        {
            timeScaleLabel.text = speed.ToString() + "x";
        }
    }

    public void OnAutoFightingBtnClick(GameObject sender)
    {
        string msg = string.Empty;
        bool displayMsg = false;

        // Cycles the speed 0 → 1 → 2 → 0, skipping any speed CanAutoFighting refuses. Example: at
        // 2x with 2x refused, nextSpeed goes 0; if 0 is refused too it tries 1. Only the first refusal
        // that carries a message is shown. The loop ends only if some speed in the cycle is
        // allowed.
        int nextSpeed = (TimeScaleIdx + 1) % 3;
        while (!CanAutoFighting(nextSpeed, ref msg))
        {
            nextSpeed = (nextSpeed + 1) % 3;
            if (!string.IsNullOrEmpty(msg) && displayMsg == false)
            {
                DisplayAutoFightingLabel(msg);
                displayMsg = true;
            }
        }
        // The speed found is applied, and SetAutoFighting also saves it and updates the label.
        SetAutoFighting(nextSpeed);
    }

    /// <summary>
    /// Enabling starts the coroutine, which ends at once if auto is already on, so repeated calls
    /// do not stack loops. Disabling only clears the flag and resets the time scale; the coroutine
    /// restores the controls on its next frame. StartCoroutine runs up to the first yield before it
    /// returns, so SetSleepTimeout already sees the new flag value.
    /// </summary>
    public void AutoFighting(bool enabled)
    {
        if (enabled)
        {
            StartCoroutine(AutoFighting());
        }
        else
        {
            PauseController.Instance.SetTimeScaleValue(1f);
            if (timeScaleLabel != null)
            {
                timeScaleLabel.text = string.Empty;
            }
            autoFighting = false;
        }
        SetSleepTimeout();
    }

    IEnumerator AutoFighting()
    {
        if (autoFighting)
            yield break;

        autoFighting = true;

        // The same sprite is set for all four button states, and UpdateImage is sent without
        // needing a receiver so the button redraws.
        string sprite = "KF_HUD_p7n";
        autoFightingButton.GetComponent<UIButton>().normalSprite = sprite;
        autoFightingButton.GetComponent<UIButton>().hoverSprite = sprite;
        autoFightingButton.GetComponent<UIButton>().pressedSprite = sprite;
        autoFightingButton.GetComponent<UIButton>().disabledSprite = sprite;
        autoFightingButton.SendMessage("UpdateImage", SendMessageOptions.DontRequireReceiver);

        if (MainPC != null)
        {
            var ai = MainPC.GetComponent<NPCAI>();
            MainPC.GetComponent<NPCController>().enabled = ai.enabled = true;
        }

        // Player input takes control back. While a button is held, the character moves faster than
        // 0.01, or pause input is active, startAi is pushed one second ahead. Example: with the
        // last input at real time 10.0, the AI resumes after 11.0. Real time is used, so a 2x time
        // scale does not shorten this delay.
        float startAi = Time.realtimeSinceStartup;
        while (autoFighting)
        {
            if (_pFightingState.PelvoNoButtonPressed || MainPC.GetComponent<CharController>().MoveSpeed > 0.01f ||
                PauseController.Instance.IsPauseInput)
                startAi = Time.realtimeSinceStartup + 1;

            bool enableAI = Time.realtimeSinceStartup > startAi;
            MainPC.GetComponent<NPCController>().enabled = enableAI;
            MainPC.GetComponent<NPCAI>().enabled = enableAI;
            // While the AI drives, the character keeps moving along its facing direction.
            if (enableAI)
                MainPC.GetComponent<CharController>().SetMoveDirection(MainPC.transform.forward);

            yield return null;
        }

        // Once the loop ends, the AI and NPC controller are switched off and move speed is set to
        // zero, so the character does not keep walking under player control. Then the label is
        // hidden and the button sprites are put back.
        var ai2 = MainPC.GetComponent<NPCAI>();
        MainPC.GetComponent<NPCController>().enabled = ai2.enabled = false;
        MainPC.GetComponent<NPCController>().SetMoveSpeed(0);

        autoFightingLable.SetActive(false);

        sprite = "KF_HUD_p6n";
        autoFightingButton.GetComponent<UIButton>().normalSprite = sprite;
        autoFightingButton.GetComponent<UIButton>().hoverSprite = sprite;
        autoFightingButton.GetComponent<UIButton>().pressedSprite = sprite;
        autoFightingButton.GetComponent<UIButton>().disabledSprite = sprite;
        autoFightingButton.SendMessage("UpdateImage", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The screen is kept awake during auto fighting or while a game controller is connected.
    /// Otherwise the system setting applies again.
    /// </summary>
    public void SetSleepTimeout()
    {
        if (autoFighting || GameController.IsConnected)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    /// <summary>
    /// The friend can be called only when it exists, the main PC is alive, calls remain, the
    /// cooldown timer has passed its max, the friend is not in support mode and the fight is not
    /// over. A friend that is already active is ignored.
    /// </summary>
    public void OnCallFriend()
    {
        if (!FriendPC ||
            !IsMainPCAlive ||
             _iFriendFight <= 0 ||
             _fFriendFightCDTimer <= _fFriendFightCDMaxTime ||
             FriendPC.GetComponent<CharacterAttribute>()._bSupport ||
             bFightingFinish)
            return;

        if (!FriendPC.activeSelf)
        {
            // One call is used up and the cooldown restarts from 0, so the cooldown display starts
            // with the full _fFriendFightCDMaxTime.
            _iFriendFight--;
            _fFriendFightCDTimer = 0;
            _pHUDGamePad.EnableMusoBtn(false);
            _pHUDGamePad.SetFriendFight(_iFriendFight);
            GamePadButton.StartFriendCDTimer(_fFriendFightCDMaxTime - _fFriendFightCDTimer);

            // The friend is placed 0.3 ahead of the main PC's AP point and pulled back in steps of
            // 0.01 to about 0.15 while PathFinder reports an obstacle. If that spot is still
            // blocked, it goes 0.2 behind, and failing that it goes on the main PC's point.
            Vector3 PC_pos = MainPC.GetComponent<CharAnimation>().APControl.position;
            float dis = 0.3f;
            Vector3 F_pos = PC_pos + MainPC.transform.forward * dis;

            while (dis > 0.15f && PathFinder.CheckObstacle(F_pos))
            {
                dis -= 0.01f;
                F_pos = PC_pos + MainPC.transform.forward * dis;
            }
            if (PathFinder.CheckObstacle(F_pos))
                F_pos = PC_pos - MainPC.transform.forward * 0.2f;
            if (PathFinder.CheckObstacle(F_pos))
                F_pos = PC_pos;

            FriendPC.GetComponent<CharAnimation>().InitPos(F_pos);
            FriendPC.transform.rotation = MainPC.transform.rotation;

            // DoSkill fires after _fFriendFightOutTime and DoOutStage 0.1 later, so the skill
            // starts before the friend leaves. Invoke delays follow the game time scale.
            FriendPC.SetActive(true);
            FriendPC.SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
            FriendPC.GetComponent<CharAnimation>().EnableAPCollider(false);
            FriendPC.GetComponent<CharAnimation>().Invoke("DoOutStage", _fFriendFightOutTime + 0.1f);

            FriendPC.GetComponent<NPCController>().Invoke("DoSkill", _fFriendFightOutTime);
            FriendPC.GetComponent<NPCController>().SetMoveDirection(FriendPC.transform.forward);

            // The friend card's talk show is anchored at the friend's AP control.
            TalkShowSystem.Instance.PlayTalkShow(FriendCard.InfoID, TalkShow.Type.ChangePlayer, true, false,
                FriendPC.GetComponent<CharAnimation>().APControl);
        }
    }
}

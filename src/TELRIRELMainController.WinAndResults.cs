/*
 * Ends a battle: it stops fighting, frees the battle's assets, and then either leaves at once (on
 * a give-up or a plain loss) or stages an ending and shows a result screen. If no give-up or plain
 * loss applies, _QuitFightingFinish sets up three triggers for FightingResult: a full-screen
 * invisible button, a 7-second Invoke, and a poll for the Submit button. FightingResult uses the
 * showResult flag so it runs once, frees memory first in low-memory mode, and then calls
 * ShowFightingResult, which picks a result screen from the Pvp mode flags. Each result screen's
 * buttons set Pvp.LeaveType and then call GotoMainPage. SetWinAni, TweenCamera and FightingWinAni
 * form a timed sequence that hides the winners, moves the camera and brings the winners back to
 * pose after 3 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TELRIRELMainController : MonoBehaviour
{
    /// <summary>
    /// Cleans up, then picks the exit path. Give-ups are handled first and return. A failed mission
    /// leaves at once unless it is IsMoneyMoney. Escort and cross PVP go straight to the result.
    /// Every other case waits for a tap, the Submit button, or 7 seconds.
    /// </summary>
    private void _QuitFightingFinish()
    {
        // After the unload below, _AssetModel is null for the rest of the battle scene.
        AutoFighting(false);

        _AssetModel.UnloadAllAsset(true);
        _AssetModel = null;
        // Collection runs once the only shown reference to the asset model has been dropped, so
        // its managed memory can be reclaimed.
        System.GC.Collect();
        ABAssetModel.CancelAll();

        // Unpausing happens before the branch, so every exit path below, including the give-up
        // return, runs with the game unpaused.
        PauseController.Instance.PauseGame(false);

        // Give-ups use LeaveBattleStageID 2, except guild battles, which set it to 1. Real-time
        // and cross PVP give-ups report to the server and move on only when the server answers,
        // because GotoMainPage is the listener callback.
        if (_IsGiveUpGame)
        {
            FightingFinish.LeaveBattleStageID = 2;
            if (Pvp.IsRealTime)
            {
                // The listener is set before the request is sent, so the answer cannot arrive
                // before GotoMainPage is registered.
                CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] = 0;
                Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime = new MsgListener.Callback
                                                                                            (
                                                                                                GotoMainPage
                                                                                            );
                Game.GameApp.Instance.MsgHandler.rank_battle_result_realtime(0);
            }
            else if (Game.GameApp.Instance.SelfData.IsGuildBattle)
            {
                // These cross-scene table entries outlive the scene change, so the next scene can
                // read the guild give-up state.
                CrossSceneDataModel.Instance.intTable["isGuildGiveUp"] = 1;
                CrossSceneDataModel.Instance.stringTable["GuildBackType"] = "BackToMap";
                FightingFinish.LeaveBattleStageID = 1;
                GotoMainPage();
            }
            else if (Pvp.IsCrossPvp)
            {
                CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] = 0;
                Game.GameApp.Instance.MsgHandler.Listener.OnCrossPvpGiveUp = new MsgListener.Callback(GotoMainPage);
                Game.GameApp.Instance.MsgHandler.cross_pvp_give_up();
            }
            else
            {
                GotoMainPage();
            }

            // Returning here skips the whole result flow, so no win animation or result screen is
            // built after a give-up.
            return;
        }

            // IsMoneyMoney is left out here because its result screen is shown on a loss as well.
            if (_bMissionFailed
                && !Pvp.IsMoneyMoney)
            {
                GotoMainPage();
            }
            else if (Pvp.IsEscort || Pvp.IsCrossPvp)
            {
                FightingResult();
            }
            else
            {
                // Builds an invisible full-screen button under the HUD camera. A 1500x1500 box
                // collider with panel depth 20 catches taps anywhere on the screen, and onClick is
                // cleared so FightingResult is its only handler.
                SkipClick = new GameObject();
                SkipClick.transform.parent = this.UIHUDCamera.gameObject.transform;
                
                var collider = SkipClick.AddComponent<BoxCollider>();
                var panel = SkipClick.AddComponent<UIPanel>();
                panel.depth = 20;
                collider.size = new Vector3(1500, 1500, 0);
                var uiButton = SkipClick.AddComponent<UIButton>();
                uiButton.onClick.Clear();
                EventDelegate.Add(uiButton.onClick, FightingResult);
                // The tap, this 7-second Invoke and the Submit poll race each other. The
                // showResult guard in FightingResult lets only the first one act. That first call
                // cancels the poll; a later Invoke returns early.
                Invoke("FightingResult", 7);

                // The handle is kept so FightingResult can cancel the Submit poll once any trigger
                // has fired.
                fightingResultUntilCall = CDaemon.UntilCall(
                    ()=>{
                        return GameController.GetButtonDown("Submit", JoyNum.All);
                    }, FightingResult);
            }
    }
    
    /// <summary>
    /// Stages the ending: it plays music, moves the shown side to slots "206", "207" and "208",
    /// fades the camera and removes the other side. In replay mode, a challenger replay uses the
    /// player characters and any other replay uses pvpOpponents. FriendPC is used only outside
    /// replay, and it shares slot "206" with MainPC.
    /// </summary>
    private void SetWinAni()
    {
        if (_bMissionFailed)
        {
            GameSoundManager.Instance.PlayBGM("bgm_lose", false);
            // The voice clip starts 30 frames after the music, not together with it.
            CDaemon.CallAfterFrames(30, () => {
                GameSoundManager.Instance.PlayOneShot("Sound/SE/UI_laugh", Vector3.zero);
            });
            
            
        }
        else
        {
            GameSoundManager.Instance.PlayBGM("KF_bgm_09", false);
            CDaemon.CallAfterFrames(30,()=>{
                GameSoundManager.Instance.PlayOneShot("Sound/SE/battle_cry_4", Vector3.zero);
                });
        }
        if(Game.FightingRecord.FightingRecordController.isPlayMode){
        	if(Game.FightingRecord.FightingRecordController.isPlayModeChallenger){
        		// SetWinAniChar places each character and hides it. FightingWinAni shows it again
        		// 3 seconds later.
        		this.SetWinAniChar(this.MainPC, "206");
	        	this.SetWinAniChar(this.SndPC, "207");
	        	this.SetWinAniChar(this.TrdPC, "208");
        	}
        	else{
        		// pvpOpponents is indexed up to 2, so it needs at least three entries in this
        		// mode. A null entry is allowed, because SetWinAniNPC returns on null.
        		this.SetWinAniNPC(this.pvpOpponents[0],"206");
	        	this.SetWinAniNPC(this.pvpOpponents[1],"207");
	        	this.SetWinAniNPC(this.pvpOpponents[2],"208");
        	}
        }
        else{
	        this.SetWinAniChar(this.MainPC, "206");
	        this.SetWinAniChar(this.SndPC, "207");
	        this.SetWinAniChar(this.TrdPC, "208");
	        this.SetWinAniChar(this.FriendPC, "206");
        }

        var camera = this._pMainCamera;

        camera.GetComponent<SmoothFollow>().OnFightingFinish();
        // The fade durations are static and shared. Here they are set to 0.5 s out, 0.5 s black
        // and 1.5 s in. The FadeIn callback sets them back to 0.5, 0.5 and 0 so later fades keep
        // their usual timing.
        CameraFadeInOut.fadeOutDuration = 0.5f;
        CameraFadeInOut.fadeInDuration = 1.5f;
        CameraFadeInOut.fadeBlackDuration = 0.5f;
        CameraFadeInOut.Instance.FadeOut(null);
        CameraFadeInOut.Instance.FadeIn(() =>                            
                                {                                    
                                CameraFadeInOut.fadeInDuration = 0.5f;
                                CameraFadeInOut.fadeOutDuration = 0.5f;
                                CameraFadeInOut.fadeBlackDuration = 0f;});

        // The camera is placed from slot "206", which is where MainPC, or pvpOpponents[0] in an
        // opponent replay, stands.
        StartCoroutine(TweenCamera(ComputerSetPosition("206")));
        
        // TweenCamera waits 1 s and then 2 s, so the camera's close-up tween starts at about the
        // same 3-second mark as this Invoke brings the characters back.
        Invoke("FightingWinAni", 3f);
        // The losing side is removed using the same replay rules as above: enemies are destroyed
        // in normal play and challenger replays, and players in opponent replays.
        if(Game.FightingRecord.FightingRecordController.isPlayMode){
        	if(Game.FightingRecord.FightingRecordController.isPlayModeChallenger){
        		this.ClearEnemies();
        	}
        	else{
        		this.ClearPlayers();
        	}
        }
        else
        	this.ClearEnemies();
        // Destroy takes effect at the end of the frame, so objects cleared just above can still be
        // found by the tag searches in ClearSummons.
        this.ClearSummons();
    }

    /// <summary>
    /// After 1 s it removes SmoothFollow so that component no longer moves the camera. It places
    /// the camera 0.4 up and 2.5 along +z from the slot, turned 180 degrees to face back and tilted
    /// 10 degrees down. After 2 more seconds it tweens in over 0.8 s. Example: for a slot at
    /// (0,0,0), the camera starts at (0,0.4,2.5) and ends at (0,0.4,1).
    /// </summary>
    IEnumerator TweenCamera(Vector3 playerPos)
    {
        yield return new WaitForSeconds(1f);

        Destroy(_pMainCamera.GetComponent<SmoothFollow>());

        _pMainCamera.gameObject.transform.localEulerAngles = new Vector3(10f, -180f, 0f);
        _pMainCamera.gameObject.transform.localPosition = new Vector3(playerPos.x, playerPos.y + 0.4f, playerPos.z + 2.5f);
        
        Vector3 TargetPos = new Vector3(playerPos.x, playerPos.y + 0.4f, playerPos.z + 1f);
        yield return new WaitForSeconds(2f);
        TweenPosition.Begin (_pMainCamera.gameObject, 0.8f, TargetPos);
        // The TweenCurve prefab is added only to borrow its first curve. The TweenPosition that
        // Begin put on the camera then gets that curve.
        TweenCurve curve = NGUITools.AddChild (
                                                   _pMainCamera.gameObject, 
                                                   Resources.Load("UILocal/Prefabs/TweenCurve") as GameObject).GetComponent<TweenCurve>();
        
        _pMainCamera.gameObject.GetComponent<TweenPosition>().animationCurve = curve.curve[0];
    }

    /// <summary>
    /// Moves an NPC to its slot and puts it offstage. Unlike SetWinAniChar, it does this whether or
    /// not the object is active. The object must have a CharAnimation component, because it is used
    /// without a null check.
    /// </summary>
    private void SetWinAniNPC(GameObject obj, string posID)
    {
        if(obj == null)
            return;

        // GetComponentsInChildren returns the root as well and, with true, inactive children too.
        // So every child ends up on "Boss", and the root is then set to "Character" by the next
        // line.
        foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = LayerMask.NameToLayer("Boss");
        }
        obj.gameObject.layer = LayerMask.NameToLayer("Character");

        CharAnimation npcAnime = obj.GetComponent<CharAnimation>();

        npcAnime.InitPos(ComputerSetPosition(posID));
        npcAnime.bfightingFinish = true;
        if (npcAnime.MarkEarth != null)
            npcAnime.MarkEarth.SetActive(false);
        npcAnime.OnFightingEnd();
        // The NPC is deactivated here; ShowNPCWinAni activates it again.
        obj.SetActive(false);
        npcAnime.bForceOutStage = true;


        AttachBonePosition[] BonePos = obj.GetComponentsInChildren<AttachBonePosition>(true);
        foreach (AttachBonePosition bp in BonePos)
        {
            bp.gameObject.SetActive(false);
        }
        
        RenderController renderContrl = obj.GetComponent<RenderController>();
        if(renderContrl)
            renderContrl.StopTwinkle();
    }
    /// <summary>
    /// Same steps as SetWinAniNPC, but only an active character is ended, deactivated and stripped
    /// of its bone attachments. An inactive one is just moved and flagged.
    /// </summary>
    private void SetWinAniChar(GameObject obj, string posID) 
    {
        if(obj == null)
            return;

        foreach (Transform child in obj.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = LayerMask.NameToLayer("Boss");
        }
        obj.gameObject.layer = LayerMask.NameToLayer("Character");

        CharAnimation npcAnime = obj.GetComponent<CharAnimation>();
        
        npcAnime.InitPos(ComputerSetPosition(posID));
        npcAnime.bfightingFinish = true;
        if (obj.activeSelf)
        {
            if(npcAnime.MarkEarth != null)
                npcAnime.MarkEarth.SetActive(false);
            npcAnime.OnFightingEnd();
            obj.SetActive(false);
            npcAnime.bForceOutStage = true;
            
            AttachBonePosition[] BonePos = obj.GetComponentsInChildren<AttachBonePosition>(true);
            foreach(AttachBonePosition bp in BonePos)
            {
                bp.gameObject.SetActive(false);

            }
            
            RenderController renderContrl = obj.GetComponent<RenderController>();
            if(renderContrl)
                renderContrl.StopTwinkle();
        }
    }
    
    /// <summary>
    /// Runs 3 s after SetWinAni and shows the same side that SetWinAni chose. If MissionClear is
    /// set, only the lead character poses, 3 s later. If MissionFailed is set, the first three
    /// _Players get the DEAD pose. If neither is set, no one poses.
    /// </summary>
    private void FightingWinAni()
    {
        if(Game.FightingRecord.FightingRecordController.isPlayMode){
        	if(Game.FightingRecord.FightingRecordController.isPlayModeChallenger){
        		this.ShowCharWinAni(this.MainPC);
        	    this.ShowCharWinAni(this.SndPC);
        	    this.ShowCharWinAni(this.TrdPC);
        	}
        	else{
        		this.ShowNPCWinAni(this.pvpOpponents[0]);
        	    this.ShowNPCWinAni(this.pvpOpponents[1]);
        	    this.ShowNPCWinAni(this.pvpOpponents[2]);
        	}
        }
        else{	    
	        this.ShowCharWinAni(this.MainPC);
	        this.ShowCharWinAni(this.SndPC);
	        this.ShowCharWinAni(this.TrdPC);
        }
        
        if (MissionClear)
        { 
            if(Game.FightingRecord.FightingRecordController.isPlayMode){
	        	if(Game.FightingRecord.FightingRecordController.isPlayModeChallenger){
	        		// Invoke on the CharAnimation component calls its DidWinPose method by name
	        		// after 3 seconds.
	        		this.MainPC.GetComponent<CharAnimation>().Invoke("DidWinPose", 3f);
	        	}
	        	else{
	        		this.pvpOpponents[0].GetComponent<CharAnimation>().Invoke("DidWinPose", 3f);
	        	}
	        }
	        else
            	this.MainPC.GetComponent<CharAnimation>().Invoke("DidWinPose", 3f);
        }
        else if (MissionFailed)
        {
            // The bound is a fixed 3, so _Players needs at least three slots. Null slots are
            // skipped.
            for (int i = 0; i < 3; i++)
            {
                if (_Players[i] != null)
                {
                    _Players[i].SendMessage("DidPose", AnimationHandler.AnimeID.DEAD, SendMessageOptions.DontRequireReceiver);

                }
            }
        }


    }
    
    /// <summary>
    /// Brings back a character that SetWinAniChar hid. It needs a HUDHPBar child plus
    /// CharController, NPCController and NPCAI components, because all of them are used without
    /// null checks. NPCController and NPCAI are turned off so neither can move the character while
    /// it poses.
    /// </summary>
    private void ShowCharWinAni(GameObject obj)
    {
	
        if (obj != null && obj.GetComponent<CharAnimation>() != null)
        {
            obj.SetActive(true);
            obj.SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
            obj.GetComponentInChildren<HUDHPBar>().DestoryName();
            obj.GetComponent<CharAnimation>().ReSetDeadState();
            obj.GetComponent<CharAnimation>().bKeepRolePos = true;
            obj.GetComponent<CharController>().CharLookForward();
            obj.GetComponent<CharController>().SetMoveSpeed(0);

            obj.GetComponent<NPCController>().enabled = false;
            obj.GetComponent<NPCController>().SetMoveSpeed(0);
            obj.GetComponent<NPCAI>().enabled = false;
            obj.SendMessage("DidInStageWithoutEvent", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// The NPC version of ShowCharWinAni. It turns the Animation component off and on again, and it
    /// faces and stops the NPC through NPCController instead of CharController.
    /// </summary>
    private void ShowNPCWinAni(GameObject obj)
    {
        
        if (obj != null && obj.GetComponent<CharAnimation>() != null)
        {
            obj.SetActive(true);
            obj.GetComponent<Animation>().enabled = false;
            obj.GetComponent<Animation>().enabled = true;
            obj.SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
            obj.GetComponentInChildren<HUDHPBar>().DestoryName();
            obj.GetComponent<CharAnimation>().ReSetDeadState();
            obj.GetComponent<CharAnimation>().bKeepRolePos = true;
            obj.GetComponent<NPCController>().CharLookForward();
            obj.GetComponent<NPCController>().SetMoveSpeed(0);
            obj.GetComponent<NPCController>().enabled = false;
            obj.GetComponent<NPCAI>().enabled = false;
            obj.SendMessage("DidInStageWithoutEvent", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// Mirror of ClearEnemies with the sides swapped: player-tagged objects are destroyed, and the
    /// surviving enemies only lose their ground markers. Every enemy must have CharAnimation,
    /// because it is used without a null check.
    /// </summary>
    private void ClearPlayers()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("player");
        foreach (GameObject player in players)
        {
            Destroy(player);
        }
        
        GameObject[] weapon = GameObject.FindGameObjectsWithTag("sobj");
        foreach (GameObject ob in weapon)
        {
            // Only root-level "sobj" objects are destroyed here. Parented ones go away with the
            // parent they are attached to.
            if (ob.transform.parent == null)
            {
                Destroy(ob);
            }
        }

        for (int i = 0; i < ActorTargets.Count; i++)
        {
            if( ActorTargets[i] != null)
                ActorTargets[i].SetActive(false);
        }

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        foreach(GameObject enemy in enemies)
        {
            if(enemy.GetComponent<CharAnimation>().MarkEarth)
                enemy.GetComponent<CharAnimation>().MarkEarth.SetActive(false);
        }
    }
    
    /// <summary>
    /// Destroys all enemies and loose root-level "sobj" objects, hides ActorTargets, and hides the
    /// players' ground markers. Every player needs CharAnimation.
    /// </summary>
    private void ClearEnemies()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        foreach (GameObject enemy in enemies)
        {
            Destroy(enemy);
        }

        GameObject[] weapon = GameObject.FindGameObjectsWithTag("sobj");
        foreach (GameObject ob in weapon)
        {
            if (ob.transform.parent == null)
            {
                Destroy(ob);
            }
        }

        for (int i = 0; i < ActorTargets.Count; i++)
        {
            if( ActorTargets[i] != null)
                ActorTargets[i].SetActive(false);
        }
        GameObject[] players = GameObject.FindGameObjectsWithTag("player");
        foreach(GameObject player in players)
        {
            if(player.GetComponent<CharAnimation>().MarkEarth)
                player.GetComponent<CharAnimation>().MarkEarth.SetActive(false);
        }
    }
    
    /// <summary>
    /// Removes summoned units on both sides; an object counts as a summon only if it has a
    /// SummonController.
    /// </summary>
    private void ClearSummons()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        foreach(GameObject enemy in enemies)
        {
            if( enemy.GetComponent<SummonController>() )
                Destroy(enemy);
        }
        GameObject[] players = GameObject.FindGameObjectsWithTag("player");
        foreach(GameObject player in players)
        {
            if( player.GetComponent<SummonController>() )
                Destroy(player);
        }
    }

    /// <summary>
    /// Does nothing unless LowMemoryMode is on; in that case the callback is never called.
    /// FightingResult passes a callback only in low-memory mode, so the result screen always
    /// appears.
    /// </summary>
    private void ReleaseMemory(System.Action callback)
    {
        if (!GameSettings.LowMemoryMode)
            return;

        if (Scene != null)
        {
            // DestroyImmediate removes these objects right away, before UnloadUnusedAssets starts,
            // not at the end of the frame.
            DestroyImmediate(Scene);
        }
        if (MainPC != null)
        {
            DestroyImmediate(MainPC);
        }
        if (SndPC != null)
        {
            DestroyImmediate(SndPC);
        }
        if (TrdPC != null)
        {
            DestroyImmediate(TrdPC);
        }

        var asyncOper = Resources.UnloadUnusedAssets();

        if (callback != null) {
            // The callback runs only after the asynchronous unload finishes, so the result screen
            // is built after memory has been freed.
            CDaemon.UntilCall(() => { return asyncOper.isDone; }, callback);
        }
    }
    
    /// <summary>
    /// Can be reached from the tap, the Invoke, the Submit poll, or a direct call for escort and
    /// cross PVP. The first call sets showResult, so any later call returns at once.
    /// </summary>
    private void FightingResult()
    {
    	if(showResult)
    		return;

    	showResult = true;

    	if(fightingResultUntilCall != null){
    		CDaemon.CancelCall(fightingResultUntilCall);
    	}

        if (!GameSettings.LowMemoryMode) {

            ShowFightingResult();
        }
        else {

            ReleaseMemory( ShowFightingResult );
        }

    }

    /// <summary>
    /// Removes the skip button, then checks the mode flags in a fixed order: MoneyMoney, OneByOne,
    /// Expedition, RealTime, Escort, CrossPvp. The first flag that is set wins, and ordinary
    /// battles use ShowBattleResult. This path always reports a cross PVP win.
    /// </summary>
    void ShowFightingResult()
    {
        if (SkipClick != null)
        {
            Destroy(SkipClick);
        }
        if (Pvp.IsMoneyMoney)
        {
            ShowMoneyMoneyResult();
        }
        else if (Pvp.IsOneByOne)
        {
            ShowOneByOneResult();
        }
        else if (Pvp.IsExpedition)
        {
            ShowExpeditionResult();
        }
        else if (Pvp.IsRealTime)
        {
            ShowRealTimeResult();
        }
        else if(Pvp.IsEscort)
        {
            // 戰車受傷害數值
            EscortCarDamageValue = 0;
            // With no mission targets, the stored EscortCarHp counts as damage in full. Otherwise
            // the damage is the stored HP minus the current HP of the matching target; if several
            // targets match, the last one wins.
            if( MissionTargets.Count == 0 )
            {
                // 玩家已挑戰戰車攻防
                EscortCarDamageValue = CrossSceneDataModel.Instance.intTable["EscortCarHp"] - 0; 
            }
            else
            {
                for( int i = 0; i < MissionTargets.Count; i++ )
                {
                    // 怪物物件是否為戰車
                    if( MissionTargets[i].GetComponent<CharacterAttribute>()._iMonserID == 9040100 ) 
                    {
                        EscortCarDamageValue = CrossSceneDataModel.Instance.intTable["EscortCarHp"] - MissionTargets[i].GetComponent<CharacterAttribute>().HP; 
                    }
                }
            }
            
            // 戰車受傷害數值轉為百分比，並與遊戲設定檔的參數做比較
            EscortCarDamageValue = (EscortCarDamageValue / ( float )CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"] ) * 100 > GameSettings.Instance.CarHPLoseLimit ? ( int )( CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"] * 0.01f * GameSettings.Instance.CarHPLoseLimit ) : EscortCarDamageValue;
            
            // 要求伺服器取得護送任務獎勵，並傳送其相關參數
            Game.GameApp.Instance.MsgHandler.Listener.Onget_escort_challenge_reward = new MsgListener.Callback( OnGetEscortReward );
            // After the clamp above, damage is limited to CarHPLoseLimit percent of the maximum.
            // Example: with a max of 1000 and a limit of 30, a damage of 450 (45%) is sent as 300,
            // and 200 (20%) is sent as is. The first three character IDs are sent, with an empty
            // string for a null slot, so Characters needs at least three entries.
            Game.GameApp.Instance.MsgHandler.get_escort_challenge_reward( CrossSceneDataModel.Instance.intTable["EscortTargetID"], ( _pBattleData.Characters[0] != null ? _pBattleData.Characters[0].ID : string.Empty ), ( _pBattleData.Characters[1] != null ? _pBattleData.Characters[1].ID : string.Empty ), ( _pBattleData.Characters[2] != null ? _pBattleData.Characters[2].ID : string.Empty ), EscortCarDamageValue, CrossSceneDataModel.Instance.intTable["EscortBuffCount"] );                                                                         
        }
        else if (Pvp.IsCrossPvp)
        {
            ShowCrossPvpResult(true);
        }
        else
        {
            ShowBattleResult();
        }
    }
    
    /// <summary>
    /// On success it copies the cards and shows the item list with main-page and map buttons. On
    /// failure nothing is shown.
    /// </summary>
    private void OnGetEscortReward( WebMsg msg )
    {
        Game.get_escort_challenge_reward ret = msg as Game.get_escort_challenge_reward;
        if( ret._result )
        {
            EscortBuffCardList = new List<Game.Card>();
            EscortBuffCardList.AddRange( ret.cards );

            ItemListBattleResult.Show( UIHUDCamera.gameObject, EscortBuffCardList, PvpGotoMainPage, PvpGotoMap, EscortCarDamageValue );
        } 
    }
    
    /// <summary>
    /// Removes one star for each of the first three party members whose HP is 0 or below. For
    /// example, 3 stars with two fallen members becomes 1. Tutorials leave right after this count.
    /// Outside PVP, any revive forces the count to 1. The count picks the prefab, such as
    /// "FightingFinishSFX_1", and the sound.
    /// </summary>
    void ShowBattleResult()
    {
        string sfxPath = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            if (_PlayerAttrs[i] != null && _PlayerAttrs[i].HP <= 0)
                BattleStars--;
        }
        
        if (IsTutorialMode)
        {
            GotoMainPage();
            return;
        }
        
        if (reviveCount > 0 && !pvp)
        {
            BattleStars = 1;
        }

        sfxPath = "UILocal/Prefabs/FightingFinishSFX_" + BattleStars.ToString();
        sfxPath = CommonData.TranslatedLocalizedPath(sfxPath, false);
        // Guild battles always use the guild prefab. The star-based path is still built but not
        // used for them.
        string prefabPath = Game.GameApp.Instance.SelfData.IsGuildBattle ? ("UILocal/Prefabs/GuildFightingFinish") : sfxPath;
        FightingFinish_SFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(prefabPath) as GameObject);

        // The panel starts at scale zero and grows to full size over 0.3 s.
        FightingFinish_SFX.transform.localScale = Vector3.zero;
        PlaySFXSound(BattleStars);
        TweenScale.Begin(FightingFinish_SFX, 0.3f, Vector3.one);
        // Card experience is shown only in ordinary battles outside PVP. Guild battles get their
        // own panel, whose leave button goes to GotoMainPage. A non-guild PVP battle gets neither.
        if (!Game.GameApp.Instance.SelfData.IsGuildBattle && !pvp)
            Invoke("CardsExp", 2f);
        else if (Game.GameApp.Instance.SelfData.IsGuildBattle)
        {
            GuildFightingFinishInit(FightingFinish_SFX);
            FightingFinish_SFX.GetComponent<GuildFightingFinish>().OnLeaveBattle = new GuildFightingFinish.LeaveBattle(GotoMainPage);
        }
        
        // 要求等級清單
        if( GameSettings.IsDemoMode == false )
        {
            // The listener is set before the request. Demo mode skips the request.
            Game.GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = new MsgListener.Callback(OnGetLevelGroupData);
            Game.GameApp.Instance.MsgHandler.GetLevelGroupData();
        }
    }
    
    /// <summary>
    /// Uses a fixed PVP prefab path that is not localized, and shows PVP experience after 1 s
    /// instead of card experience.
    /// </summary>
    void ShowMoneyMoneyResult()
    {
        string prefabPath = "UILocal/Prefabs/PVPFinishSFX";
        FightingFinish_SFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(prefabPath) as GameObject);
        FightingFinish_SFX.transform.localScale = Vector3.zero;
        TweenScale.Begin(FightingFinish_SFX, 0.3f, Vector3.one);
        GameSoundManager.Instance.PlayOneShot("Sound/UI/PVPfin", Vector3.zero);
        Invoke("PvpExp", 1f);
        
        // 要求等級清單
        if( GameSettings.IsDemoMode == false )
        {
            Game.GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = new MsgListener.Callback(OnGetLevelGroupData);
            Game.GameApp.Instance.MsgHandler.GetLevelGroupData();
        }
    }

    void ShowOneByOneResult()
    {
        GameObject victorySFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(CommonData.TranslatedLocalizedPath("UILocal/Prefabs/VictorySFX", false)) as GameObject);
        if(Game.FightingRecord.FightingRecordController.isPlayMode){
        	// The replay's saved teams are looked up by the hash of replayTeamKey. LoadTeams is
        	// called once for each rank passed.
        	int hashCode = Game.FightingRecord.FightingRecordController.Instance.replayTeamKey.GetHashCode();
        	if(Game.FightingRecord.FightingRecordController.isPlayModeChallenger){
        		victorySFX.GetComponent<PvpWinResult>().SetOneByOneResult(Game.FightingRecord.FightingRecordController.Instance.LoadTeams(hashCode).playerRank, Game.FightingRecord.FightingRecordController.Instance.LoadTeams(hashCode).opponentRank);
        	}
        	else{
        		victorySFX.GetComponent<PvpWinResult>().SetOneByOneResult(Game.FightingRecord.FightingRecordController.Instance.LoadTeams(hashCode).opponentRank, Game.FightingRecord.FightingRecordController.Instance.LoadTeams(hashCode).opponentRank);
        	}
        }
        else
        	victorySFX.GetComponent<PvpWinResult>().SetOneByOneResult(Pvp.rank, Pvp.opponent.rank);
        victorySFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, null);
    }
    
    /// <summary>
    /// Outside demo mode it shows the stored expedition level and offers a "next" button only while
    /// that level is below 18. For example, at 17 the button is offered; at 18 it is not.
    /// </summary>
    void ShowExpeditionResult()
    {
        GameObject victorySFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(CommonData.TranslatedLocalizedPath("UILocal/Prefabs/VictorySFX", false)) as GameObject);
        if (GameSettings.IsDemoMode)
        {
            victorySFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, null);
        }
        else
        {
            victorySFX.GetComponent<PvpWinResult>().SetExpeditionResult(CrossSceneDataModel.Instance.intTable["ExpeditionLevel"]);
            {
                if (CrossSceneDataModel.Instance.intTable["ExpeditionLevel"] < 18)
                {
                    victorySFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, PvpGotoNext);
                }
                else
                {
                    victorySFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, null);
                }
            }
        }
    }
    
    void ShowRealTimeResult()
    {
        GameObject victorySFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(CommonData.TranslatedLocalizedPath("UILocal/Prefabs/VictorySFX", false)) as GameObject);
        // The AddFriend button is offered only when the helper ID is neither empty nor "0".
        if(BattleData.helperInfo.ID != string.Empty && BattleData.helperInfo.ID != "0")
            victorySFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, AddFriend);
        else victorySFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, null);
        victorySFX.GetComponent<PvpWinResult>().helperInfo = BattleData.helperInfo;

    }

    /// <summary>
    /// Shows the CrossPvpResult prefab, then after 3.5 s sends the outcome to the server, with 0
    /// for a win and 1 for a loss. OnCrossPvpResult then swaps that prefab for the victory screen.
    /// </summary>
    public void ShowCrossPvpResult(bool win)
    {
        GameObject CrossPvpResultSFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load("UILocal/Prefabs/CrossPvpResult") as GameObject);
        if (CrossPvpResultSFX != null)
        {
            CrossPvpResultSFX.GetComponent<CrossPvpResult>().SetResult();
        }

        CDaemon.DelayCall(3.5f, () => {

            Game.GameApp.Instance.MsgHandler.Listener.OnCrossPvpResult = new MsgListener.Callback(OnCrossPvpResult);
            Game.GameApp.Instance.MsgHandler.cross_pvp_result((win) ? 0 : 1);
                
        });

    }

    /// <summary>
    /// Acts only on a success that includes a leaderboard entry with account_id; otherwise the
    /// temporary CrossPvpResult screen stays. A win value of 0 counts as a win, the same encoding
    /// used in the request.
    /// </summary>
    void OnCrossPvpResult(WebMsg msg)
    {
        Game.cross_pvp_result ret = msg as Game.cross_pvp_result;
        if (ret._result && ret._self_leaderboard.HasField("account_id"))
        {
            // "(Clone)" is the suffix Unity adds to an instantiated prefab's name, so this finds
            // the object created in ShowCrossPvpResult.
            Transform pvpResult = UIHUDCamera.gameObject.transform.FindChild("CrossPvpResult(Clone)");
            if (pvpResult)
                DestroyImmediate(pvpResult.gameObject);

            int counts = ret.daily_count;
            Game.PlayerData.Instance.dailyMiscCount[11] = ret.daily_count;
            // The score change is the leaderboard score minus the score saved before the battle.
            // Example: 1230 against a saved 1200 gives +30.
            int rankScore = Convert.ToInt32(ret._self_leaderboard.GetField("score").l) - CrossSceneDataModel.Instance.intTable["BeforeScore"];
            GameObject CrossPvpResultSFX = NGUITools.AddChild(UIHUDCamera.gameObject, Resources.Load(CommonData.TranslatedLocalizedPath("UILocal/Prefabs/VictorySFX", false)) as GameObject);
            CrossPvpResultSFX.GetComponent<PvpWinResult>().SetCrossPvpResult(((ret.win == 0) ? true : false), rankScore, Mathf.Min(counts, 2));
            // The count is capped at 2. The search-enemy button is offered only while fewer than 2
            // have been used, so at 0 or 1 another fight can start straight away.
            if (Mathf.Min(counts, 2) < 2)
            {
                {
                    CrossPvpResultSFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, PvpGoToSearchEnemy);
                }
            }
            else
            {
                CrossPvpResultSFX.GetComponent<PvpWinResult>().SetBtnCallBack(PvpGotoMainPage, PvpGotoMap, null);
            }
            //Notice it update again for record more exactly score
            CrossSceneDataModel.Instance.intTable["BeforeScore"] = Convert.ToInt32(ret._self_leaderboard.GetField("score").l);
        }
    }

    /// <summary>
    /// Records exit type 0. After an expedition it raises the level by one, capped at 18: 17
    /// becomes 18, and 18 stays 18.
    /// </summary>
    void PvpGotoMainPage()
    {
        Pvp.LeaveType = 0;
        if (Pvp.IsExpedition)
        {
            Game.GameApp.Instance.SelfData.ExpeditionLevel = ((Game.GameApp.Instance.SelfData.ExpeditionLevel + 1) > 18) ? 18 : Game.GameApp.Instance.SelfData.ExpeditionLevel + 1;
        }
        GotoMainPage();
    }

    /// <summary>
    /// The exit buttons differ only in the LeaveType they record before calling GotoMainPage: 0 for
    /// the main page, 1 for the map, 2 for the next stage.
    /// </summary>
    void PvpGotoMap()
    {
        Pvp.LeaveType = 1;
        GotoMainPage();
    }

    void PvpGotoNext()
    {
        Pvp.LeaveType = 2;
        GotoMainPage();
    }

    void AddFriend()
    {

    }

    void PvpGoToSearchEnemy()
    {
        // The listener is set before the request is sent.
        Game.GameApp.Instance.MsgHandler.Listener.OnCrossPvpChallenge = new MsgListener.Callback(OnCrossPvpChallenge);
        Game.GameApp.Instance.MsgHandler.cross_pvp_challenge(-1);
    }

    /// <summary>
    /// If a target is found, it stores the enemy, raises slot 11 of dailyMiscCount locally, and
    /// loads RealTimeScene after a fade. If the server finds no target, a message box with no
    /// callback leaves the player on the result screen. If the request fails, the message box's
    /// button returns through PvpGotoMainPage.
    /// </summary>
    void OnCrossPvpChallenge(WebMsg msg)
    {
        Game.cross_pvp_challenge ret = msg as Game.cross_pvp_challenge;
        if (ret._result)
        {
            if (!ret.search_no_target)
            {
                PvpRankBattle.SetCrossServerPvpEnemy(ret._target_data, ret._target_battle_group, ret._target_cards);
                Game.PlayerData.Instance.dailyMiscCount[11]++;
                CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("RealTimeScene"); });
            }
            else
            {
                // An object named "HUD_Msg" with a UIPanel must exist in the scene, because
                // neither lookup is checked for null.
                UIMessageBox.Show(GameObject.Find("HUD_Msg").GetComponent<UIPanel>(), MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120012), MainUIGeneral.FormatString(5000014), null);
            }
        }
        else
        {
            UIMessageBox.Show(GameObject.Find("HUD_Msg").GetComponent<UIPanel>(), MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120115), MainUIGeneral.FormatString(5000014), PvpGotoMainPage);
        }
    }
}

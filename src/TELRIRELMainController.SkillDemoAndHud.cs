/*
 * Swaps in the skill-demo character as the main player, refreshes the battle HUD from the
 * controller's player and opponent state, and holds small helpers for combo, drop, anti-cheat and
 * HUD screen calls. LoadSkillDemoModel is a coroutine. If the demo card's model is not loaded yet,
 * it collects the asset paths the card needs and hands them to a load task whose listener calls
 * _LoadSkillDemoComplete; otherwise it calls that handler at once. The handler builds the new
 * character where the old MainPC stood, registers it for slot 0, fills the skill icon and name
 * caches, and then calls UpdateGameButtonState and UpdateHUDPlayerState. Those two methods, and
 * the combo and skill-name helpers, read the shared per-player arrays indexed by _iPlayerIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public partial class TELRIRELMainController : MonoBehaviour {
	
	/// <summary>
	/// Must run through StartCoroutine. It yields one frame after the first asset lookup and
	/// another before starting the load task, so the work is spread over frames.
	/// </summary>
	System.Collections.IEnumerator LoadSkillDemoModel()
	{
		List<string> _liChangeLoad = new List<string>();
		_liChangeLoad.Clear ();
		// The demo card comes from CharacterSkillDemo.instance.defaultCard, and its CardInfo is
		// looked up by InfoID to get the model name, motion ID and HUD icon.
		Game.CardInfo cardInfo = CommonData.Instance.CardInfoTable.Data[CharacterSkillDemo.instance.defaultCard.InfoID];
		// The check below uses Unity's object-to-bool conversion, so a null or destroyed asset
		// both count as not loaded and start the full load path.
		var prefab = AssetModelObj.GetAsset("Model/" + cardInfo.Appearance.ModelName);
		yield return null;
		if (!prefab) {
			// The pose list for the card's motion ID is passed to PreloadAnimation together with
			// the path list already holding the model and head icon paths.
			var pose_list = CommonData.Instance.PoseTable.GetPoseList (cardInfo.Appearance.MotionID);
			_liChangeLoad.Add("Model/" + cardInfo.Appearance.ModelName);
			_liChangeLoad.Add(ABAssetModel.MergePath("Texture/Icon/", cardInfo.Appearance.HUDHeadIcon));
			PreloadAnimation(_liChangeLoad, pose_list);
			// From skill level slot 0, only functions that are buff, debuff or DOT add their
			// sParameter as an SFX path; a null level info adds nothing.
			var skill_info = CharacterSkillDemo.instance.defaultCard.GetSkillLevelInfo (0);
			if(skill_info != null){
				for(int i = 0; i < skill_info.m_Function.Length; ++i){
					if(skill_info.m_Function[i].IsBuffSkill() ||
						skill_info.m_Function[i].IsDeBuffSkill() ||
						skill_info.m_Function[i].IsDOTSkill())
					{
						_liChangeLoad.Add(ABAssetModel.MergePath("SFX/", skill_info.m_Function[i].sParameter));
					}
				}
			}
			// 变身技能
			skill_info = CharacterSkillDemo.instance.defaultCard.GetSkillLevelInfo (2);
			// Skill level slot 2 gets the same buff, debuff or DOT filter, so its effect SFX are
			// loaded with the rest.
			if(skill_info != null){
				for(int i = 0; i < skill_info.m_Function.Length; ++i){
					if(skill_info.m_Function[i].IsBuffSkill() ||
						skill_info.m_Function[i].IsDeBuffSkill() ||
						skill_info.m_Function[i].IsDOTSkill())
					{
						_liChangeLoad.Add(ABAssetModel.MergePath("SFX/", skill_info.m_Function[i].sParameter));
					}
				}
			}
			// talk shows
			var talkShows = CommonData.Instance.TalkShowTable.GetSound(CharacterSkillDemo.instance.defaultCard.InfoID, TalkShow.Type.StartRound);
			// Voice files for round start, round end and skill talk shows are gathered into one
			// list, and each name becomes a path under Sound/voice/.
			talkShows.AddRange(CommonData.Instance.TalkShowTable.GetSound(CharacterSkillDemo.instance.defaultCard.InfoID, TalkShow.Type.EndRound));
			talkShows.AddRange(CommonData.Instance.TalkShowTable.GetSound(CharacterSkillDemo.instance.defaultCard.InfoID, TalkShow.Type.Skill));
			foreach(string file in talkShows)
			{
				_liChangeLoad.Add(ABAssetModel.MergePath("Sound/voice/", file));
			}
			yield return null;
			ABAssetModel.Listener _pLoadingListener = new ABAssetModel.Listener();
			_pLoadingListener.onLoadComplete = _LoadSkillDemoComplete;
			// Null or empty paths are dropped and duplicates merged before the task starts. For
			// example, two functions naming the same SFX file produce one path, so it is loaded
			// once.
			AssetModelObj.InceptTask(_liChangeLoad.Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList(), _pLoadingListener, false);
		}//if load unsuccessful
		else{
			// The model is already present, so the completion handler runs at once; it does not
			// read its index argument.
			_LoadSkillDemoComplete(0);
		}
	}
	
	/// <summary>
	/// Runs either as the load listener's onLoadComplete or directly from LoadSkillDemoModel. It
	/// replaces the current main character with one built from the demo card.
	/// </summary>
	private void _LoadSkillDemoComplete(int dex)
	{
		Game.CardInfo info = CharacterSkillDemo.instance.defaultCard.Info;
		var resource = AssetModelObj.GetAsset("Model/" + info.Appearance.ModelName);
		// When the model is still missing after loading, the name and card ID are logged and a
		// model from Resources is used instead, so instantiation below still has an object.
		if(!resource) {
			Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", info.Appearance.ModelName, info.ID));
			resource = Resources.Load("Model/n_001_1g");
		}
		var go = Instantiate(resource) as GameObject;
		go.name = info.Appearance.ModelName;
		var maker = go.AddComponent<CharacterMaker>();
		// Slot 0 of the battle data is replaced by a default card built from the demo card's ID.
		// Its SurpassTimes is set ten above the player's WakeupStarLimit; for example, a limit of
		// 5 gives 15.
		BattleData.Characters[0] = MainUIGeneral.GenerateDefaultCard (info.ID, true);
		BattleData.Characters[0].SurpassTimes = Game.GameApp.Instance.SelfData.WakeupStarLimit + 10;
		maker.InitPC(BattleData, 0, false, 99991);
		GameObject joyStick = GameObject.FindGameObjectWithTag("joystick");
		if(joyStick!=null)
		{
			// The new character is bound to the joystick only when an object tagged joystick
			// exists in the scene.
			go.GetComponent<CharController>().SetJoystic(joyStick.GetComponent<JoystickUI>());
		}
        Game.LevelInfo levelInfo = CommonData.Instance.LevelTable.Data[BattleData.LevelID];
        // Z-direction locking is turned on only when the level's scene file is one of the two
        // names compared here, and off for every other scene.
        if (levelInfo != null)
		    go.GetComponent<CharController>().bLockZDirection = 
                (levelInfo.m_SceneFile == "scene_022_1" || levelInfo.m_SceneFile == "scene_022_2");
		// Position, rotation and facing are read from the old MainPC before it is destroyed and
		// replaced, so the new model appears exactly where the old one stood.
		var origPos = MainPC.GetComponent<CharController>().transformAP.position;
		var euler = MainPC.transform.eulerAngles;
		var forward = MainPC.transform.forward;
		go.transform.position = origPos;
		go.transform.eulerAngles = euler;
		go.transform.forward = forward;
	
		var obj = MainPC;
		if(MainPC)
			Destroy(MainPC);
		// From this point the method reads MainPC after SetPlayer(0, go) has registered the new
		// object for slot 0.
		SetPlayer(0, go);
		HUDPlayerState HPState = null;
		GameObject statebox = GameObject.Find("HUD_PlayerStats");
		if(statebox!=null)
		{
			HPState = statebox.GetComponent<HUDPlayerState>();
		}
		// The head icon, camp and quality shown in slot 0 of the player-stats HUD come from the
		// regenerated card data, not from the loaded CardInfo.
		if(HPState!=null && (BattleData.Characters[0] != null))
		{
			HPState.ShowCharState(true, ABAssetModel.MergePath("Texture/Icon/",BattleData.Characters[0].Info.Appearance.HUDHeadIcon),
				BattleData.Characters[0].Info.Camp, BattleData.Characters[0].Info.QualityValue, 0);
		}
		HUDGamepadButton GamePadButton = null;
		GameObject GamebuttonObj = GameObject.Find("HUD_GamePadButton");
		if(GamebuttonObj!=null)
		{
			GamePadButton = GamebuttonObj.GetComponent<HUDGamepadButton>();
		}
		if(GamePadButton != null)
		{
			// The dodge button's SFX target is set on the separately found HUD_GamePadButton
			// component here, and on _pHUDGamePad again further down.
			GamePadButton.SetDodgeSFXTarget(MainPC.GetComponent<CharAnimation>());
		}

		//HUD - Joystic
		if(joyStick!=null)
		{
			joyStick.SetActive(true);
		}

		// HUD - SkillIcon
		if ((BattleData.Characters[0] != null) && CommonData.Instance.SkillIconTable.Data.ContainsKey(BattleData.Characters[0].Info.m_SkillIDs[0])) {
			// The icon for skill ID 0 goes into row 0 of _pSkill1Icons: column 0 is the
			// circle-cropped texture and column 1 a gray copy made from it. Because the gray copy
			// reads column 0, the circle crop has to run first.
			string path = "Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[BattleData.Characters[0].Info.m_SkillIDs[0]].m_sSkillIcon;
			_pSkill1Icons[0, 0] = Resources.Load(path) as Texture2D;
			_pSkill1Icons[0, 0] = UITextureEffect.GenerateCircleTexture(_pSkill1Icons[0, 0]);
			_pSkill1Icons[0, 1] = UITextureEffect.GenerateGrayTexture(_pSkill1Icons[0, 0]);
		}
		
		// HUD - SkillIcon
		if ((BattleData.Characters[0] != null) && CommonData.Instance.SkillIconTable.Data.ContainsKey(BattleData.Characters[0].Info.m_SkillIDs[2])) {
			// Skill ID 2 gets the same treatment in _pSkill2Icons. Rows are per-player indices,
			// and UpdateGameButtonState later reads the row for _iPlayerIndex.
			string path = "Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[BattleData.Characters[0].Info.m_SkillIDs[2]].m_sSkillIcon;
			_pSkill2Icons[0, 0] = Resources.Load(path) as Texture2D;
			_pSkill2Icons[0, 0] = UITextureEffect.GenerateCircleTexture(_pSkill2Icons[0, 0]);
			_pSkill2Icons[0, 1] = UITextureEffect.GenerateGrayTexture(_pSkill2Icons[0, 0]);
		}
			
		// Caches the translated name of skill level 0 in slot 0. ShowSkillName displays it when
		// _iPlayerIndex is 0.
		_sSkillName[0] = CommonData.Instance.TranslatedString(BattleData.Characters[0].GetSkillLevelInfo(0).m_NameID);

		_pHUDGamePad.SetDodgeSFXTarget(MainPC.GetComponent<CharAnimation>());
		
		// Position and camera distance are reset only when the new character has a CharAnimation,
		// using the position saved from the old character.
		if (MainPC.GetComponent<CharAnimation>()) {
			MainPC.GetComponent<CharAnimation>().InitPos(origPos);
			_pHUDSkillDemo.GetComponent<HUDSkillDemo>().UpdateCameraDistance();
		}
		
		
		// 显示角色
		MainPC.SetActive(false);
		// The character is hidden now and shown again one frame later. DidInStage is sent after
		// two frames, so after it is visible again, and the change-player talk show starts after
		// half a second, attached to APControl when CharAnimation exists or with no parent
		// otherwise.
		CDaemon.CallAfterOneFrame(() => {
			MainPC.SetActive(true);
		});

		CDaemon.CallAfterFrames(2, () => {
			MainPC.SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
		});
		CDaemon.DelayCall(0.5f, ()=>{
			var parent = MainPC.GetComponent<CharAnimation>() == null ? null : MainPC.GetComponent<CharAnimation>().APControl;
			TalkShowSystem.Instance.PlayTalkShow(MainPCCard.InfoID, TalkShow.Type.ChangePlayer, true, false, parent);
		});
		// Buttons and HUD bars are refreshed for the new main character before the optional
		// low-memory cleanup runs.
		UpdateGameButtonState();
		UpdateHUDPlayerState();
		_LoadingSkillDemoCompleted();
	}
	
	private void _LoadingSkillDemoCompleted()
	{
		// In low-memory mode a garbage collection runs first, so objects that are no longer
		// referenced are gone before UnloadUnusedAssets looks for assets to release.
		if(GameSettings.LowMemoryMode){
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// True only when both teammate slots 1 and 2 hold a player object.
	/// </summary>
	public bool CanUseMusoSkill()
	{
		if (_Players[1] == null || _Players[2] == null)
			return false;
		return true;
	}
	
	/// <summary>
	/// The SP threshold is the smaller of 1000 and MaxSP. With MaxSP 800 it is 800; with 1500 it is
	/// 1000. The current player's _fSkillSP flag skips the SP test, but the attribute's CanUseSkill
	/// must still be true.
	/// </summary>
	public bool CanUseSkill()
	{
		CharacterAttribute characterAttribute = MainPCAttr;
		// SP达到1000可以使用
		return (characterAttribute.SP >= Mathf.Min(1000,characterAttribute.MaxSP) || _fSkillSP[_iPlayerIndex]) && characterAttribute.CanUseSkill;
	}
	
	/// <summary>
	/// Uses the same SP threshold as CanUseSkill, with the current player's _fFeverSkillSP flag as
	/// the bypass and CanUseFeverSkill as the required attribute flag.
	/// </summary>
	public bool CanUseFeverSkill()
	{
		CharacterAttribute characterAttribute = MainPCAttr;
		// SP达到1000可以使用
		return (characterAttribute.SP >= Mathf.Min(1000,characterAttribute.MaxSP) || _fFeverSkillSP[_iPlayerIndex]) && characterAttribute.CanUseFeverSkill;
	}

	/// <summary>
	/// Returns an empty list when there is no battle instance. Only chest drops for the current
	/// round whose card exists in the card table are kept. Each entry stores its index in
	/// ChestDropList, so skipped entries still count toward the positions.
	/// </summary>
	public List<DropBoxInfo> GetDropBox()
	{
		var dropItemList = new List<DropBoxInfo>();
		if (_pBattleInstance == null) return dropItemList;
			
		for (int i = 0; i != _pBattleInstance.ChestDropList.Count; ++i) {
			if (_pBattleInstance.ChestDropList[i] != null && _pBattleInstance.ChestDropList[i].m_RoundID == _iRound
				&& CommonData.Instance.CardInfoTable.Data.ContainsKey (_pBattleInstance.ChestDropList[i].m_CardID)) {
				var card = CommonData.Instance.CardInfoTable.Data [_pBattleInstance.ChestDropList[i].m_CardID];
				dropItemList.Add(new DropBoxInfo(card, i));
			}
		}
		return dropItemList;
	}
	
	/// <summary>
	/// Same as GetDropBox but without the round filter, so drops from every round are returned.
	/// </summary>
	public List<DropBoxInfo> GetAllDropBoxItems()
	{
		var dropItemList = new List<DropBoxInfo>();
		if (_pBattleInstance == null) return dropItemList;
		
		for (int i = 0; i != _pBattleInstance.ChestDropList.Count; ++i) {
			if (_pBattleInstance.ChestDropList[i] != null && CommonData.Instance.CardInfoTable.Data.ContainsKey (_pBattleInstance.ChestDropList[i].m_CardID)) {
				var card = CommonData.Instance.CardInfoTable.Data [_pBattleInstance.ChestDropList[i].m_CardID];
				dropItemList.Add(new DropBoxInfo(card, i));
			}
		}
		return dropItemList;
	}
	
	/// <summary>
	/// Unlike the drop box queries, this returns null rather than an empty list when there is no
	/// battle instance, so callers must check for null.
	/// </summary>
	List<Game.CardInfo> GetDropCardInfo()
	{
		if (_pBattleInstance == null)  return null;
		
		List<Game.CardInfo> cardInfos = new List<Game.CardInfo>();
		for (int i = 0; i != _pBattleInstance.MobDropList.Count; ++i) {
			if (_pBattleInstance.MobDropList[i] != null && CommonData.Instance.CardInfoTable.Data.ContainsKey (_pBattleInstance.MobDropList[i].m_CardID)) {
				var card = CommonData.Instance.CardInfoTable.Data [_pBattleInstance.MobDropList[i].m_CardID];
				cardInfos.Add(card);
			}
		}
		
		return cardInfos;
	}	
	
	/// <summary>
	/// Reads RandomMobDropList with the same rules as GetDropCardInfo, including the null result
	/// when there is no battle instance.
	/// </summary>
	List<Game.CardInfo> GetRandomDropCardInfo()
	{
		if(_pBattleInstance == null)	return null;
		
		var cardInfos = new List<Game.CardInfo>();
		for(int i = 0;i != _pBattleInstance.RandomMobDropList.Count;++i)
		{
			if( _pBattleInstance.RandomMobDropList[i] !=null && CommonData.Instance.CardInfoTable.Data.ContainsKey (_pBattleInstance.RandomMobDropList[i].m_CardID) )
			{
				var card = CommonData.Instance.CardInfoTable.Data [_pBattleInstance.RandomMobDropList[i].m_CardID];
				cardInfos.Add(card);
			}
		}
		
		return cardInfos;
	}
	
	
	public void UpdateGameButtonState()
	{
		// Does nothing until updates are enabled and the scene has finished loading.
		if(bUpdate && _pLoadingState != null && _pLoadingState.IsLoadSceneCompleted)
		{
			// The skill button needs both enough SP and the current player's skill timer at or
			// above its cooldown maximum.
			_pHUDGamePad.EnableSkillBtn(CanUseSkill() && _fSkillTimes[_iPlayerIndex] >= _fSkillCDMaxTimes[_iPlayerIndex]);
			// The muso button needs the friend cooldown finished and a positive friend-fight
			// count; it can still be switched off further down when FriendPC is in support mode.
			_pHUDGamePad.EnableMusoBtn(_fFriendFightCDTimer >= _fFriendFightCDMaxTime && _iFriendFight > 0);
			_pHUDGamePad.EnableFeverSkillBtn(CanUseFeverSkill() && _fFeverSkillTimes[_iPlayerIndex] >= _fFeverSkillCDMaxTimes[_iPlayerIndex] && MainPCCard.Info.IsFeverCard);
			var enable = _fChangePlayerCDTimer >= _fChangePlayerCDMaxTime;
			_pHUDGamePad.EnableChange(enable);
			// The change buttons on the joystick and player-state HUD are updated only outside the
			// three PvP modes tested here; the gamepad's change button is always updated.
			if( !Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsRealTime )
			{
				_pHUDJoysticCtrl.EnableChangeBtn(enable);
				_pHUDPlayerState.EnableChange(enable);
			}
			// A teammate's head is grayed when that teammate is in support mode or its HP ratio is
			// zero or less. This method only sets the gray colour and never sets it back.
			if((SndPC != null && SndPCAttr != null && SndPCAttr._bSupport)
				|| _pHUDPlayerState.GetCharHPRatio(1) <= 0)
			{
				_pHUDPlayerState._Member[1]._spHead.color = new Color(0.39f,0.39f,0.39f,1);
			}
			if((TrdPC != null && TrdPCAttr != null && TrdPCAttr._bSupport)
				|| _pHUDPlayerState.GetCharHPRatio(2) <= 0)
			{
				_pHUDPlayerState._Member[2]._spHead.color = new Color(0.39f,0.39f,0.39f,1);
			}
			//被助战者有无双技，把自己的屏蔽掉
			if(FriendPC != null && FriendPC.GetComponent<CharacterAttribute>() != null && FriendPC.GetComponent<CharacterAttribute>()._bSupport)
			{
				_pHUDGamePad.EnableMusoBtn(false);
			}
			
			CharController controller = MainPC.GetComponent<CharController>();
			if(controller != null)
			{
				// Dodge availability follows the main character's dodge cooldown; when it has no
				// CharController, the button keeps its previous state.
				_pHUDGamePad.EnableDodgeBtn(!controller.IsDodgeCD);
			}

			//HUD - SkillIcon
			_pHUDGamePad.SetSkill1Icons(_pSkill1Icons[_iPlayerIndex, 0], _pSkill1Icons[_iPlayerIndex, 1]);
			
			//HUD - SkillIcon
			_pHUDGamePad.SetSkill2Icons(_pSkill2Icons[_iPlayerIndex, 0], _pSkill2Icons[_iPlayerIndex, 1]);
			
			// Attack and dodge icons follow the main character's camp.
			_pHUDGamePad.SetAttackIcon (MainPCAttr.Camp);
			_pHUDGamePad.SetDodgeIcon(MainPCAttr.Camp);
		}
	}

	/// <summary>
	/// HUD slots 0 to 2 are the player's team and 3 to 5 the opponents. When one teammate is
	/// missing, the other's values are mirrored into both slots; for example, with only SndPC,
	/// slots 1 and 2 both show it. sendRemoteMessage applies only to the own-team slots; opponent
	/// slots always pass true.
	/// </summary>
	public void UpdateHUDPlayerState(bool sendRemoteMessage = true)
	{
		if (_pHUDPlayerState)
		{
			CharacterAttribute current  = MainPCAttr;
			if(current != null)
			{
				_pHUDPlayerState.CharHP(current.HP, current.MaxHP, 0, sendRemoteMessage);
                _pHUDPlayerState.CharSP(current.SP, current.MaxSP, 0, sendRemoteMessage);
                _pHUDPlayerState.CharDS(current.DS, current.MaxDS, 0, sendRemoteMessage);
			}
			
			if(SndPC != null && SndPCAttr != null) 
			{
				CharacterAttribute _PC2 = SndPCAttr;
				_pHUDPlayerState.CharHP(_PC2.HP, _PC2.MaxHP, 1, sendRemoteMessage);
                _pHUDPlayerState.CharSP(_PC2.SP, _PC2.MaxSP, 1, sendRemoteMessage);
                _pHUDPlayerState.CharDS(_PC2.DS, _PC2.MaxDS, 1, sendRemoteMessage);
                if(TrdPC == null)
                {
                   _pHUDPlayerState.CharHP(_PC2.HP, _PC2.MaxHP, 2, sendRemoteMessage);
                   _pHUDPlayerState.CharSP(_PC2.SP, _PC2.MaxSP, 2, sendRemoteMessage);
                   _pHUDPlayerState.CharDS(_PC2.DS, _PC2.MaxDS, 2, sendRemoteMessage);
                }
			}
			
			if(TrdPC != null && TrdPCAttr != null) 
			{
				CharacterAttribute _PC3 = TrdPCAttr;
				_pHUDPlayerState.CharHP(_PC3.HP, _PC3.MaxHP, 2, sendRemoteMessage);
				_pHUDPlayerState.CharSP(_PC3.SP, _PC3.MaxSP, 2, sendRemoteMessage);
                _pHUDPlayerState.CharDS(_PC3.DS, _PC3.MaxDS, 2, sendRemoteMessage);
                if(SndPC == null)
                {
                    _pHUDPlayerState.CharHP(_PC3.HP, _PC3.MaxHP, 1, sendRemoteMessage);
                    _pHUDPlayerState.CharSP(_PC3.SP, _PC3.MaxSP, 1, sendRemoteMessage);
                    _pHUDPlayerState.CharDS(_PC3.DS, _PC3.MaxDS, 1, sendRemoteMessage);
                }
			}
			
			if(MainPVPOpponent != null && MainPVPOpponent.GetComponent<CharacterAttribute>() != null)
			{
				CharacterAttribute opp = MainPVPOpponent.GetComponent<CharacterAttribute>();
				_pHUDPlayerState.CharHP(opp.HP, opp.MaxHP, 3, true);
                _pHUDPlayerState.CharSP(opp.SP, opp.MaxSP, 3, true);
                _pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 3, true);
			}
			
			if(SndPVPOpponent != null && SndPVPOpponent.GetComponent<CharacterAttribute>() != null)
			{
				CharacterAttribute opp = SndPVPOpponent.GetComponent<CharacterAttribute>();
				_pHUDPlayerState.CharHP(opp.HP, opp.MaxHP, 4, true);
                _pHUDPlayerState.CharSP(opp.SP, opp.MaxSP, 4, true);
                _pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 4, true);
                // The opponent mirroring checks both the object and its card, so a third opponent
                // that has a card but no object yet stops slot 5 from showing the second opponent.
                if(TrdPVPOpponent == null && TrdPVPOpponentCard == null)
                {
                    _pHUDPlayerState.CharHP(opp.HP, opp.MaxHP, 5, true);
                    _pHUDPlayerState.CharSP(opp.SP, opp.MaxSP, 5, true);
                    _pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 5, true);
                }
			}
			
			if(TrdPVPOpponent != null && TrdPVPOpponent.GetComponent<CharacterAttribute>() != null)
			{
				CharacterAttribute opp = TrdPVPOpponent.GetComponent<CharacterAttribute>();
				_pHUDPlayerState.CharHP(opp.HP, opp.MaxHP, 5, true);
                _pHUDPlayerState.CharSP(opp.SP, opp.MaxSP, 5, true);
                _pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 5, true);
                if(SndPVPOpponent == null && SndPVPOpponentCard == null)
                {
                    _pHUDPlayerState.CharHP(opp.HP, opp.MaxHP, 4, true);
                    _pHUDPlayerState.CharSP(opp.SP, opp.MaxSP, 4, true);
                    _pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 4, true);
                }
			}
			
			// Passes the change-player cooldown as a 0-to-1 style ratio, for example 3 / 10 gives
			// 0.3. A maximum of 0 gives 1 instead of dividing by zero.
			_pHUDPlayerState.UpdatePlayerCDTime(_fChangePlayerCDMaxTime == 0 ? 1f : (_fChangePlayerCDTimer / _fChangePlayerCDMaxTime));
		}
	}
	
	/// <summary>
	/// Uses the same slot and mirroring layout as UpdateHUDPlayerState but updates shield values
	/// only. Unlike that method, it does not check MainPCAttr for null.
	/// </summary>
	public void UpdatePlayerShield()
	{
		if(_pHUDPlayerState)
		{
			CharacterAttribute current  = MainPCAttr;
			_pHUDPlayerState.CharDS(current.DS, current.MaxDS, 0, true);
			
			if(SndPC != null && SndPCAttr != null)
			{
				CharacterAttribute _PC2 = SndPCAttr;
				_pHUDPlayerState.CharDS(_PC2.DS, _PC2.MaxDS, 1, true);
				if(TrdPC == null)
				{
					_pHUDPlayerState.CharDS(_PC2.DS, _PC2.MaxDS, 2, true);
				}
			}
			
			if(TrdPC != null && TrdPCAttr != null)
			{
				CharacterAttribute _PC3 = TrdPCAttr;
				_pHUDPlayerState.CharDS(_PC3.DS, _PC3.MaxDS, 2, true);
				if(SndPC == null)
				{	
					_pHUDPlayerState.CharDS(_PC3.DS, _PC3.MaxDS, 1, true);
				}
			}
			
			if(MainPVPOpponent != null && MainPVPOpponent.GetComponent<CharacterAttribute>() != null)
			{
				CharacterAttribute opp = MainPVPOpponent.GetComponent<CharacterAttribute>();
				_pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 3, true);
			}
			
			if(SndPVPOpponent != null && SndPVPOpponent.GetComponent<CharacterAttribute>() != null)
			{
				CharacterAttribute opp = SndPVPOpponent.GetComponent<CharacterAttribute>();
				_pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 4, true);
				if(TrdPVPOpponent == null && TrdPVPOpponentCard == null)
				{
					_pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 5, true);
				}
			}
			
			if(TrdPVPOpponent != null && TrdPVPOpponent.GetComponent<CharacterAttribute>() != null)
			{
				CharacterAttribute opp = TrdPVPOpponent.GetComponent<CharacterAttribute>();
				_pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 5, true);
				if(SndPVPOpponent == null && SndPVPOpponentCard == null)
				{
					_pHUDPlayerState.CharDS(opp.DS, opp.MaxDS, 4, true);
				}
			}
		}
	}

	/// <summary>
	/// Add and Remove pass the same arguments to CharSpecialState and differ only in the final
	/// flag, true to show and false to remove.
	/// </summary>
	public void AddHUDSpecialState(int id,string icon,float curTime,float totalTime,int index)
	{
		_pHUDPlayerState.CharSpecialState(id,icon,curTime,totalTime,index,true);
	}
	public void RemoveHUDSpecialState(int id,string icon,float curTime,float totalTime,int index)
	{
		_pHUDPlayerState.CharSpecialState(id,icon,curTime,totalTime,index,false);
	}
	
	//显示连击
	public void KeepCombo(float seconds)
	{
		_pHUDCombo.KeepCombo(seconds);
	}
	
	// 反作弊
	private void SetAntiCheatValue(Kind k, int val)
	{
		// Values are stored only in encrypted form, in the slot given by the enum's integer value.
		specialValues[(int)k] = SimpleCrypt.Crypt(val);
	}
	
	private int GetAntiCheatValue(Kind k)
	{
		// A stored 0 is returned as is without decrypting, so an unset slot reads as 0.
		if (specialValues[(int)k] == 0) {
			return specialValues[(int)k];
		}
		return SimpleCrypt.Decrypt(specialValues[(int)k]);
	}
	
	public void ShowCombo(int combo)
	{
		_pHUDCombo.ShowCombo(combo);
		// Checked after the counter is updated, so the 50-combo reactions fire on 50, 100, 150 and
		// so on; a combo value of 0 also passes this test.
		if (_pHUDCombo.GetComboValue() % 50 == 0) {
			// 50连击
			if ( _Players.Length > 0 && _Players[0] != null ) {
				Influence inf = _Players[0].GetComponent<Influence>();
				if ( inf ) {
					inf.On50Combo();
				}
				var parent = MainPC.GetComponent<CharAnimation>().APControl;
				TalkShowSystem.Instance.PlayTalkShow(MainPCCard.InfoID, TalkShow.Type.Combo50, true, false, parent);
			}
			// The helper in slot 3 reacts to combos only when the helper is a friend.
			if( _Players.Length > 3 && _Players[3] != null && BattleData.helperInfo.IsFriend ) {
				Influence inf = _Players[3].GetComponent<Influence>();
				if ( inf ) {
					inf.On50Combo();
				}
			}
		}
		// 每次命中
		if (_Players.Length > 0 && _Players[0] != null) {
			Influence inf = _Players[0].GetComponent<Influence>();
			if ( inf ) {
				inf.OnCombo(_pHUDCombo.GetComboValue());
			}
		}
		if( _Players.Length > 3 && _Players[3] != null && BattleData.helperInfo.IsFriend ) {
			Influence inf = _Players[3].GetComponent<Influence>();
			if ( inf ) {
				inf.OnCombo(_pHUDCombo.GetComboValue());
			}
		}
		
		// maxCombo keeps the highest value the combo counter has reached across calls.
		maxCombo = Mathf.Max (maxCombo, _pHUDCombo.GetComboValue ());
	}
		
	//技能名称动画
	public void InitSkillText()
	{
		// The skill-name prefab is created only once and never in low-memory mode. HUD_Screen is
		// searched only when not cached, and nothing is created without it.
		if(_pHUDSkillText != null || GameSettings.LowMemoryMode)
			return;
		
		string path = CommonData.TranslatedLocalizedPath("UILocal/sfx/Skill_text", true);
		var prefab = Resources.Load(path);
		if(prefab == null)	return;
		
		if(_pHUDScreen == null) _pHUDScreen = GameObject.Find("HUD_Screen");
		if(_pHUDScreen == null) return;
		
		_pHUDSkillText = NGUITools.AddChild(_pHUDScreen, prefab as GameObject);
		
		// Created hidden; ShowSkillName shows it on demand.
		_pHUDSkillText.SetActive(false);
	}
	
	public void ShowSkillName()
	{
		// Does nothing when InitSkillText did not create the object.
		if(_pHUDSkillText == null)	return;
		
		_pHUDSkillText.SetActive(true);
		_pHUDSkillText.animation.Play("ui_skill_text_en");
		// Shows the cached name for the current player index; _LoadSkillDemoComplete fills index
		// 0.
		_pHUDSkillText.GetComponentInChildren<UILabel>().text =
			_sSkillName[_iPlayerIndex];
	
		// Hides the text after two seconds, checking first that it still exists. Each call
		// schedules its own hide, so an earlier call's timer can hide text shown by a later call.
		CDaemon.DelayCall(2,()=>{
			if(_pHUDSkillText)
			{
				_pHUDSkillText.SetActive(false);
			}
		});
	}	

	public void HideTimer(bool hide)
	{
		_pFightingState.HideTimer(hide);
	}
	
	/// <summary>
	/// This method and the ones after it pass straight through to the fighting state or HUD
	/// controller without adding logic.
	/// </summary>
	public void HUDDisplay(string shownButtonIds)
	{
		_pHUDController.HUDDisplay(shownButtonIds);
	}
	
	public bool IsButtonActive(int buttonId)
	{
		return _pHUDController.IsButtonActive(buttonId);
	}
	
	public void DestroyFightObj()
	{
		_pHUDController.DestroyScreenObj();
	}
	
	public void ShowScreenObj(string path, float time = 0)
	{
		_pHUDController.ShowScreenObj(path, time);
	}
}

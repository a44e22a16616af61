/*
 * Spawns battle entities (monsters, scene objects, mission points and drop boxes), chooses where
 * they stand and ends the battle by writing its results into CrossSceneDataModel. CreateEnemy
 * handles each enemy table entry according to its scene-object type. CreateZakoEnemy and the
 * monster branch of CreateEnemy reuse inactive objects from pools keyed by monster ID
 * (_pEnemyPools and _pRoundEnemyPool). Spawn positions come from named marker children under the
 * scene's "K3_mon" and "K3_drop" roots, or else from a random ring around MainPC sized by the
 * camera's visible radius. QuitFighting calls CreateBattleLeavelResult, may wait on the
 * leave-battle page, then runs QuitFightingFinish, which either goes through a server round trip
 * for expeditions or calls _QuitFightingFinish directly.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using Game;

public partial class TELRIRELMainController : MonoBehaviour
{
	/// <summary>
	/// Spawns count copies of one enemy table entry, with m_SceneObjType choosing the kind: 0 is a
	/// pooled monster, 1 a new scene object with collider and obstacle, 2 attaches to existing
	/// "sobj" scene objects, 3 a single mission point. Created objects are appended to enemy_list
	/// when one is given, and main targets are registered for the mission.
	/// </summary>
	public void CreateEnemy(EnemyInfo enemy, bool main_target, float attr_rate,int count, int iDropIndex, List<int> iRandomDropIndex, List<GameObject> enemy_list = null)
	{
		// On network clients and in pvp, monsters (type 0) are not spawned locally, while the
		// other types still go ahead.
		if(Network.isClient || pvp)
		{
			if(enemy.m_SceneObjType == 0)
				return;
		}
		
		// Unknown monster IDs are ignored here, so the direct MonsterTable lookups in every branch
		// below find an entry.
		if(CommonData.Instance.MonsterTable.Data.ContainsKey(enemy.m_MonsterID) == false)
			return;

        if (enemy.m_SceneObjType == 0)
        {
            MonsterInfo moninfo = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];

            // count 0 spawns nothing; i is passed to ComputerMonsterPosition as the formation slot
            // of each copy.
            for (int i = 0; i != count; ++i)
            {
                // The asset is looked up on every iteration, even when a pooled object ends up
                // being reused. A missing model falls back to the ghost model under Resources.
                UnityEngine.Object modelAsset = AssetModelObj.GetAsset(moninfo.m_ModelName);
            
                if (modelAsset == null)
                {
					Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", moninfo.m_ModelName, enemy.m_MonsterID));
                    modelAsset = Resources.Load("Model/n_001_1g");
                }

				GameObject cardObj = null;
				bool bPoolResuse = false;
				// Scans the round pool for this monster ID and takes the first inactive object.
				// Null entries, such as destroyed objects, are skipped.
				if(_pRoundEnemyPool.ContainsKey(moninfo.m_ID) == true)
				{
					for(int j = 0; j < _pRoundEnemyPool[moninfo.m_ID].Count; j++)
					{
						if(_pRoundEnemyPool[moninfo.m_ID][j] == null)
							continue;
						
						if(_pRoundEnemyPool[moninfo.m_ID][j].activeSelf == false)
						{
							bPoolResuse = true;
							cardObj = _pRoundEnemyPool[moninfo.m_ID][j];
							break;
						}
					}
				}
				
				// A new object is created only when no inactive pooled one exists. It is not added
				// to _pRoundEnemyPool here.
				if(bPoolResuse == false)	 
				{
					cardObj = Instantiate(modelAsset) as GameObject;
                }
                
				if (cardObj != null)
				{
					cardObj.SetActive(true);
					// A new CharacterMaker is added on every spawn, reuse included. New objects
					// get the full InitMonster with path finder and name; reused ones get
					// ResetMonster.
					CharacterMaker handle = cardObj.AddComponent<CharacterMaker>();
	
	                if(bPoolResuse == false)
	                	handle.InitMonster(moninfo.m_ID, enemy.m_AI, enemy.m_Boss, main_target, this.PathFinder, attr_rate, enemy.m_Name_UIContentID, true, enemy.m_HpBar_Level);
	                else
						handle.ResetMonster(moninfo.m_ID, enemy.m_AI, enemy.m_Boss, main_target, attr_rate, enemy.m_HpBar_Level);
	                
					cardObj.GetComponent<CharacterAttribute>().IsTarget = main_target;

					// The position is set before InitPos so the animation starts from the spawn
					// point rather than the pooled object's last place.
					cardObj.transform.position = ComputerMonsterPosition(enemy, i);
					cardObj.transform.Rotate(0, enemy.m_Face, 0);

					if(cardObj.GetComponent<CharAnimation>())
					{
						cardObj.GetComponent<CharAnimation>().InitPos(cardObj.transform.position);
					}
					
					// Scripts already on a reused object ran Start before, and Unity does not call
					// Start again on reactivation, so it is invoked by message.
					// DontRequireReceiver avoids an error when no component has Start.
					if(bPoolResuse == true)
					{
						cardObj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
					}
					
					if (enemy_list != null)
						enemy_list.Add(cardObj);

                    // Keeps new spawns in step with a slow-motion effect that is already running.
                    if (PauseController.Instance.IsSlowAnimation)
                    {
                        PauseController.Instance.SlowAnimation(true, 0.3f, cardObj);
                    }

                    // In skill demo mode the new enemy's AI stays paused unless the demo HUD has
                    // AI switched on.
                    if (CharacterSkillDemo.instance.isActive && cardObj.GetComponent<NPCAI>())
                    {
                        cardObj.GetComponent<NPCAI>().SetPause(!_pHUDSkillDemo.GetComponent<HUDSkillDemo>().AI);
                    }

					bool isBossAppear = enemy.m_Boss == 3;

					// Restores saved boss state for bosses of level 2 and up. The first
					// _liLoadedBoss entry with the same monster ID is applied as damage, so HP
					// ends at the saved value: MaxHP 5000 and saved HP 3200 give 1800 damage at
					// level NONE. The entry is then removed, so a later copy of the same boss
					// starts fresh, and the break is needed because the list was just changed.
					if (enemy.m_Boss >= 2 && _liLoadedBoss.Count > 0)
					{
						for (int i_count = 0; i_count != _liLoadedBoss.Count; ++i_count)
						{
							if (enemy.m_MonsterID != _liLoadedBoss[i_count]._iID)
								continue;
					
							CharacterAttribute att = cardObj.GetComponent<CharacterAttribute>();
							NPCAI npc_ai = cardObj.GetComponent<NPCAI>();
                    
							CDamageInfo dInfo = new CDamageInfo();
							dInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;

							if (att)
							{
								dInfo.m_iValue = att.MaxHP - _liLoadedBoss[i_count]._iHP;
								cardObj.SendMessage("OnApplyDamage", dInfo);
							}
					
							if (npc_ai)
								npc_ai.AITime = _liLoadedBoss[i_count]._iAITime;
					
							_liLoadedBoss.RemoveAt(i_count);
					
							break;
						}
					}
                    // boss使用镜头跟随
					if (isBossAppear && !_bBossCamMove && IsMainPCAlive)
					{
						// Boss intro camera for level 3 bosses, only while the main PC is alive
						// and only once, because _bBossCamMove latches. flyTime is the stage pose
						// length with a floor of 0.2, and waitTime becomes pose minus flyTime:
						// pose 1.5 gives fly 1.5 and wait 0; pose 0 gives fly 0.2 and wait -0.2.
						CharAnimation anim = cardObj.GetComponent<CharAnimation>();
						float waitTime = 0;
						if (anim && anim.GetInStagePoseLength() != 0)
							waitTime = anim.GetInStagePoseLength();

						// A name ID of 0 means the boss has no display name, so an empty string is
						// passed.
						string bossName = enemy.m_Name_UIContentID == 0? string.Empty : CommonData.Instance.TranslatedString(enemy.m_Name_UIContentID);
						float flyTime = waitTime > 0.2f ? waitTime : 0.2f;
						waitTime -= flyTime;

						_bBossCamMove = true;
						_pMainCamera.GetComponent<SmoothFollow>().FocusOnBoss(
							cardObj.GetComponent<CharAnimation>().APControl, 
							cardObj, 
							true, 
							null, 
							waitTime, 
							flyTime, 
							3, 
							bossName, 
							enemy.m_MonsterID);
						_pHUDBossState.InitBossState(cardObj.GetComponent<CharacterAttribute>());
					}

					// An iDropIndex of -1 or lower leaves the existing drop card index unchanged.
					// Random drop indices are appended to the list, not replaced. When there are
					// any, the HP bar and radar are attached again and _bRandomMobPoped is set.
					CharacterAttribute charAttribute = cardObj.GetComponent<CharacterAttribute>();
					if (charAttribute != null)
					{
						if (iDropIndex > -1)
							charAttribute._DropCardIndex = iDropIndex;

						if (iRandomDropIndex != null && iRandomDropIndex.Count > 0)
						{
							foreach (int newDropIndex in iRandomDropIndex)
							{
								charAttribute._liRandomDropIndex.Add(newDropIndex);
							}

							CharacterMaker.AttachHPBarAndRader(cardObj, charAttribute, main_target, false, true, false, false, 0);
							_bRandomMobPoped = true;
						}
					}
        
					// Main targets are tracked in both MissionTargets and the fighting state's
					// target list.
					if (main_target)
					{
						MissionTargets.Add(cardObj);
						_pFightingState.TargetEnemyList.Add(cardObj);

						//死亡之环
						if (Pvp.IsEscort 
							&& cardObj.GetComponent<CharacterAttribute>()._iMonserID == 9040100)
						{
							// In escort pvp, one specific monster ID becomes a scene object that
							// tweens from marker "211" to marker "212" under K3_mon over
							// CarRunTime. The tag and charType change even when K3_mon is missing.
							Transform pT = _pScene.transform.FindChild("K3_mon");
							if (pT)
							{
								cardObj.AddComponent<TweenPosition>();
								cardObj.GetComponent<TweenPosition>().from = pT.FindChild("211").position;
								cardObj.GetComponent<TweenPosition>().to = pT.FindChild("212").position;
								cardObj.GetComponent<TweenPosition>().duration = GameSettings.Instance.CarRunTime;
								cardObj.GetComponent<TweenPosition>().PlayForward();
							}
							cardObj.tag = "sobj";
							cardObj.GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.SceneObj;
						}

					}
				}
				else
					Logger.LogError("Asset " + moninfo.m_ModelName + " does NOT exist!");
            }
        }
        else if (enemy.m_SceneObjType == 1)
        {
			// Scene objects are instantiated fresh on each iteration, with no pool and no fallback
			// model.
			MonsterInfo moninfo = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];

            for (int i = 0; i != count; ++i)
            {
                GameObject cardObj = Instantiate(AssetModelObj.GetAsset(moninfo.m_ModelName)) as GameObject;

                if (cardObj != null)
                {
                    CharacterMaker handle = cardObj.AddComponent<CharacterMaker>();
					handle.InitSceneObj(moninfo.m_ID, attr_rate, main_target, false, this.PathFinder);
                    
                    cardObj.transform.position = ComputerMonsterPosition(enemy, i);
					cardObj.transform.Rotate(0, enemy.m_Face, 0);
					
					if (enemy_list != null)
						enemy_list.Add(cardObj);
					
					// An existing collider is used only if it is a BoxCollider. For any other
					// collider type GetComponent returns null and the sizing is skipped.
					BoxCollider collider = null;
					if (cardObj.collider == null)
					{
						collider = cardObj.AddComponent<BoxCollider>();
					}
					else
					{
						collider = cardObj.GetComponent<BoxCollider>();
					}
					
					if (collider != null)
					{
						// The collider offset and size come from SceneSpecialTable keyed by model
						// name. The dictionary indexer throws KeyNotFoundException when the entry
						// is absent.
						SceneSpecial data = CommonData.Instance.SceneSpecialTable.Data[moninfo.m_ModelName];
						
						collider.center = new UnityEngine.Vector3(0, data.m_fOffsetY, 0);
						collider.size = new UnityEngine.Vector3(data.m_fColliderX, data.m_fColliderY, data.m_fColliderZ);
					}
					
					// Registers the object as a path obstacle so path finding routes around it.
					PathFinder.AddObstacle(cardObj);
					
                    if (main_target == true)
                    {
                        MissionTargets.Add(cardObj);
                        _pFightingState.TargetEnemyList.Add(cardObj);
                    }
                }
                else
                    Logger.LogError("Asset " + moninfo.m_ModelName + " does NOT exist!");
            }
        }
        else if (enemy.m_SceneObjType == 2)
        {
            MonsterInfo moninfo = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];

            // Nothing is instantiated for this type. FindGameObjectsWithTag returns only active
            // objects, and the query is lazy, so it runs again for Count and again for the
            // foreach.
            var objs = from go in GameObject.FindGameObjectsWithTag("sobj")
                       where go.name == moninfo.m_ModelName
                       select go;

            if (objs.Count() == 0)
            {
                // A missing object is reported as an error only if its name is not in
                // _liRemovedSObj.
                if (!_liRemovedSObj.Contains(moninfo.m_ModelName))
                    Debug.LogError(string.Format("Attach SceneObj Error: There is no sobj named \"{0}\".", moninfo.m_ModelName));
           }
            else
            {
                foreach (GameObject existObj in objs)
                {
                    CharacterMaker handle = existObj.AddComponent<CharacterMaker>();
                    handle.InitSceneObj(enemy.m_MonsterID, attr_rate, main_target, false, this.PathFinder);

                    if (main_target == true)
                    {
                        MissionTargets.Add(existObj);
                        _pFightingState.TargetEnemyList.Add(existObj);
                    }
                }
            }
        }
		else if(enemy.m_SceneObjType == 3)
		{
			// Mission points ignore count and always use formation slot 0. They are not added to
			// enemy_list or to the target lists.
			MonsterInfo moninfo = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];
			
			GameObject cardObj = Instantiate(AssetModelObj.GetAsset(moninfo.m_ModelName)) as GameObject;
			
			if (cardObj != null)
			{
				CharacterMaker handle = cardObj.AddComponent<CharacterMaker>();
				handle.InitMissionPoint(moninfo.m_ID, this.PathFinder);
				
				cardObj.transform.position = ComputerMonsterPosition(enemy, 0);
				cardObj.transform.Rotate(0, enemy.m_Face, 0);
			}
			else
				Logger.LogError("Asset " + moninfo.m_ModelName + " does NOT exist!");
		}
	}
	
	/// <summary>
	/// Spawns one common enemy near the main PC, host side only. It returns a reused or new pooled
	/// object, or null when the ID has no pool or the pool is full of active objects.
	/// </summary>
	public GameObject CreateZakoEnemy(LevelInfo.CommonEnemy zako_info, float attr_rate, int main_target, List<GameObject> enemy_list = null)
	{
		if(Network.isClient || pvp)
			return null;
		
		// Both lookups index the dictionaries directly, so the monster ID and its model name must
		// have entries.
		MonsterInfo moninfo = CommonData.Instance.MonsterTable.Data[zako_info.m_ID];
		MonsterArt monart = CommonData.Instance.MonsterArtTable.Data[moninfo.m_ModelName];

		GameObject newZakoCard = null;
		if(_pEnemyPools.ContainsKey(zako_info.m_ID) == true)
		{
			// The first inactive pooled object is reused and returned at once. Its PoolUnit timer
			// is reset to the model's dead time and disabled until the enemy dies.
			foreach(GameObject oldZakoCard in _pEnemyPools[zako_info.m_ID])
			{
				if(oldZakoCard.activeSelf == false)
				{
					newZakoCard = oldZakoCard;
					newZakoCard.SetActive(true);
					CharacterMaker handle = newZakoCard.AddComponent<CharacterMaker>();
					if(main_target == -1)
						handle.ResetMonster(moninfo.m_ID, zako_info.m_AI, 0, false, attr_rate, 0);
					else
						handle.ResetMonster(moninfo.m_ID, zako_info.m_AI, 0, false, attr_rate, 0);

					newZakoCard.transform.position = ComputerMonsterRandomPosition();
					
					if(newZakoCard.GetComponent<CharAnimation>())
					{
						newZakoCard.GetComponent<CharAnimation>().InitPos(newZakoCard.transform.position);
					}

					newZakoCard.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
					PoolUnit pu = newZakoCard.GetComponent<PoolUnit>();
					pu._Time = monart.m_DeadTime;
					pu.enabled = false;

					if (enemy_list != null)
						enemy_list.Add(newZakoCard);

					if (CharacterSkillDemo.instance.isActive && newZakoCard.GetComponent<NPCAI>())
					{
						newZakoCard.GetComponent<NPCAI>().SetPause(!_pHUDSkillDemo.GetComponent<HUDSkillDemo>().AI);
					}

					return newZakoCard;
				}
			}
			
			// Caps pooled objects at 12 split evenly across pool kinds by integer division: 3
			// pools give 4 each and 5 pools give 2. With more than 12 kinds the cap is 0, so no
			// new objects are created.
			int count = 12 / _pEnemyPools.Count;
			if (_pEnemyPools[zako_info.m_ID].Count < count)
			{
				if(main_target == -1)
					newZakoCard = _CreatePoolEnemy(moninfo.m_ModelName, moninfo.m_ID, zako_info.m_AI, 0, false, attr_rate, 0);
				else
					newZakoCard = _CreatePoolEnemy(moninfo.m_ModelName, moninfo.m_ID, zako_info.m_AI, 0, false, attr_rate, 0);

				// A new object gets a disabled PoolUnit and is stored in this ID's pool so later
				// calls can reuse it.
				PoolUnit pu = newZakoCard.AddComponent<PoolUnit>();
				pu._Time = monart.m_DeadTime;
				pu.enabled = false;
				_pEnemyPools[zako_info.m_ID].Add(newZakoCard);
				
				if (enemy_list != null)
					enemy_list.Add(newZakoCard);
			}
		}
		else
		{
			// IDs without a pool are logged and null is returned.
			Logger.Log(@"[Error] Create Unknow Zaco ID!");
		}
		
		return newZakoCard;
	}

	/// <summary>
	/// Instantiates and initialises a non-boss monster with no name ID at a random ring position,
	/// falling back to the ghost model. Adding it to a pool is left to the caller.
	/// </summary>
	private GameObject _CreatePoolEnemy(string mode_name, int monster_id, int ai_id, int boss, bool main_target, float attr_rate, int hpBar)
	{
		UnityEngine.Object modelAsset = AssetModelObj.GetAsset(mode_name);

		if (modelAsset == null)
		{
			Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", mode_name, monster_id));
			modelAsset = Resources.Load("Model/n_001_1g");
		}

		GameObject cardObj = Instantiate(modelAsset) as GameObject;
		cardObj.SetActive(true);

		CharacterMaker handle = cardObj.AddComponent<CharacterMaker>();
		handle.InitMonster(monster_id, ai_id, boss, main_target, PathFinder, attr_rate, 0, true, hpBar);

		cardObj.transform.position = ComputerMonsterRandomPosition();

		if(cardObj.GetComponent<CharAnimation>())
		{
			cardObj.GetComponent<CharAnimation>().InitPos(cardObj.transform.position);
		}

        if (CharacterSkillDemo.instance.isActive && cardObj.GetComponent<NPCAI>())
        {
            cardObj.GetComponent<NPCAI>().SetPause(!_pHUDSkillDemo.GetComponent<HUDSkillDemo>().AI);
        }

		return cardObj;
	}
	
    /// <summary>
    /// Builds one drop box holding every entry from GetDropBox; when the list is empty nothing is
    /// created. The box is a scene object with ID 2, linked to the rewards HUD, with a small 0.1
    /// collider raised 0.05. Its position uses up one drop marker.
    /// </summary>
    public void CreateDropBox()
    {
        List<DropBoxInfo> drop_box = GetDropBox();

        if (drop_box.Count > 0)
        {
            GameObject cardObj = null;
            cardObj = Instantiate(AssetModelObj.GetAsset("SIT_destroy_box02")) as GameObject;

		    CharacterMaker handle = cardObj.AddComponent<CharacterMaker>();
		    handle.InitSceneObj(2, 1f, false, true, this.PathFinder);

            if (cardObj != null)
            {
                DropBox drop_box_script = cardObj.AddComponent<DropBox>();

                drop_box_script.Init(_pHUDPlayerRewards.gameObject);

                foreach (DropBoxInfo info in drop_box)
                {
                    drop_box_script.AddDropInfo(info);
                }

                BoxCollider collider = cardObj.AddComponent<BoxCollider>();
                collider.center = new UnityEngine.Vector3(0, 0.05f, 0);
                collider.size = Vector3.one * 0.1f;
                cardObj.transform.position = ComputerDropBoxPosition();
                
                PathFinder.AddObstacle(cardObj);
            }
        }
    }

    /// <summary>
    /// Rebuilds a drop box from saved drop info with the same setup as CreateDropBox. It creates
    /// the box even for an empty list and returns it to the caller.
    /// </summary>
    private GameObject CrateDropBoxByLoadGame(ArrayList aDropInfo)
    {
        GameObject cardObj = null;

        cardObj = Instantiate(AssetModelObj.GetAsset("SIT_destroy_box02")) as GameObject;

        CharacterMaker handle = cardObj.AddComponent<CharacterMaker>();
        handle.InitSceneObj(2, 1f, false, true, this.PathFinder);

        DropBox drop_box_script = cardObj.AddComponent<DropBox>();

        drop_box_script.Init(_pHUDPlayerRewards.gameObject);

        foreach (DropBoxInfo info in aDropInfo)
        {
            drop_box_script.AddDropInfo(info);
        }

        BoxCollider collider = cardObj.AddComponent<BoxCollider>();
        collider.center = new UnityEngine.Vector3(0, 0.05f, 0);
        collider.size = Vector3.one * 0.1f;
        cardObj.transform.position = ComputerDropBoxPosition();

        PathFinder.AddObstacle(cardObj);

        return cardObj;
    }
	
	/// <summary>
	/// Returns true only when the index was newly added.
	/// </summary>
	public bool AddDropIndex(int index)
    {
        // Drops are only recorded while _iState is below eGameState_Quit and each index only once.
        if (!_liDropIndex.Contains(index) && _iState < (int)eGameState.eGameState_Quit)
        {
            _liDropIndex.Add(index);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Random drops follow the same rules in their own list, so an index can appear in both lists.
    /// </summary>
    public bool AddRandomDropIndex(int index)
    {
        if (!_liRandomDrop.Contains(index) && _iState < (int)eGameState.eGameState_Quit)
        {
            _liRandomDrop.Add(index);
            return true;
        }

        return false;
    }
	
	/// <summary>
	/// Chest drops are only gated by state, so the same index can be recorded more than once.
	/// </summary>
	public void AddChestDrop(int iDropIndex)
	{
		if (_iState < (int)eGameState.eGameState_Quit)
			_liChestDrop.Add(iDropIndex);
	}

    /// <summary>
    /// 召唤友军
    /// </summary>
    public void SummonEnemy(int enemy_id)
    {
        // Unknown enemy IDs are ignored. Each entry spawns m_Num copies at the current monster
        // attribute rate, not as main targets and with no drop index.
        if (!CommonData.Instance.EnemyTable.Data.ContainsKey(enemy_id))
            return;

        List<EnemyInfo> enemy_info = CommonData.Instance.EnemyTable.Data[enemy_id];

        float rate = _fMonAttrRate;

        //友方，敌方都可以使用
        foreach (EnemyInfo info in enemy_info)
        {
            CreateEnemy(info, false, rate, info.m_Num, -1, null);
        }
    }
	
    /// <summary>
    /// Returns Vector3.zero when the scene, the K3_mon root or the named marker is missing, so
    /// callers cannot tell that case apart from a marker at the origin.
    /// </summary>
    public Vector3 FindScenePosition(string pos_name)
    {
        if (!_pScene)
            return Vector3.zero;

        Transform trans = _pScene.transform.FindChild("K3_mon");

        if (!trans)
            return Vector3.zero;

        Transform trans_CreatePos = trans.FindChild(pos_name);

        if (!trans_CreatePos)
            return Vector3.zero;
		
		return trans_CreatePos.position;
    }

	/// <summary>
	/// 取得怪物生成位置
	/// 直接在Unity编辑器里找生成点
	/// </summary>
	public Vector3 ComputerMonsterPosition(EnemyInfo enemy_info, int count)
    {
        // With no scene the result is the origin. A null enemy_info or a missing marker named by
        // m_PlaceID falls back to a random ring position.
        if (!_pScene)
            return Vector3.zero;

        if (enemy_info == null)
            return ComputerMonsterRandomPosition();

		Vector3 ret = Vector3.zero;
        Transform trans = _pScene.transform.FindChild("K3_mon");
        Transform trans_CreatePos = null;

        if (trans)
            trans_CreatePos = trans.FindChild(enemy_info.m_PlaceID.ToString());

        if (trans_CreatePos)
        {
            // Form type 0 scatters within a ring around the marker. The inner radius is
            // m_FormParameters[1] with a floor of 0.3, and the outer radius is
            // m_FormParameters[0]. Both are squared, as in the other randomPos call.
            if (enemy_info.m_FormType == 0)
            {
                float minRadius = enemy_info.m_FormParameters[1];
                if (minRadius < 0.3f)
                {
                    minRadius = 0.3f;
                }

                float maxRadius = enemy_info.m_FormParameters[0];
				ret = PathFinder.randomPos(trans_CreatePos.position, minRadius * minRadius,maxRadius * maxRadius);
				ret.y = 0.1f;
            }
            else
            {
                // Other form types lay out a grid with m_FormParameters[0] columns and 0.2
                // spacing: with 3 columns, slot 4 lands at x+0.2, z-0.2. y is forced to 0.1 in
                // both cases.
                ret = trans_CreatePos.position;

                ret.x += (count % (int)enemy_info.m_FormParameters[0]) * 0.2f;
                ret.z -= (count / (int)enemy_info.m_FormParameters[0]) * 0.2f;
				ret.y = 0.1f;
            }
        }
        else
			ret = ComputerMonsterRandomPosition();
		
		return ret;
    }

    /// <summary>
    /// 视界半径
    /// </summary>
    private float VisibleRadius
    {
        get 
        { 
            // -1 marks the radius as not yet computed. A ray through the bottom-left viewport
            // corner is cut with the horizontal plane at the main PC's height, and the distance
            // from the PC to that point is cached. It is computed once, so later camera changes
            // are not reflected.
            if (_VisibleRadius == -1)
            {
                Ray ray_UI = _pMainCamera.ViewportPointToRay(new Vector3(0, 0, 0));
                float distance = MainPC.transform.position.y - ray_UI.origin.y;
                float t = distance / ray_UI.direction.y;
                Vector3 newPos_UI_LeftBottom = ray_UI.origin + t * ray_UI.direction;
                Vector3 offset_UI_LeftBottom = newPos_UI_LeftBottom - MainPC.transform.position;

                // The cached value is a plain distance (magnitude).
                // ComputerMonsterRandomPosition squares it before passing it to randomPos.
                _VisibleRadius = offset_UI_LeftBottom.magnitude;
            }

            return _VisibleRadius;
        }
    }
	
    /// <summary>
    /// 取得怪物的随机生成位置
    /// </summary>
	public Vector3 ComputerMonsterRandomPosition()
    {
        float radius = VisibleRadius;
        // The outer radius is 1.5 to 1.8 times the visible radius, so spawns land just off screen:
        // a radius of 10 gives an outer edge between 15 and 18.
        float outradius = VisibleRadius * (1.5f + UnityEngine.Random.value * 0.3f);

        Vector3 pos = PathFinder.randomPos(MainPC.transform.position, radius * radius, outradius * outradius);

        pos.y = 0.1f;

        return pos;
    }

    /// <summary>
    /// 取得陷阱随机生成位置
    /// </summary>
	public Vector3 ComputerTrapRandomPosition()
    {
        // The offset is a random point inside a unit sphere with y overridden, so traps land
        // within 1 unit of the PC on the ground plane at 0.11.
        Vector3 pos = MainPC.transform.position + UnityEngine.Random.insideUnitSphere;

        pos.y = 0.11f;

        return pos;
    }

    /// <summary>
    /// 取得宝箱生成位置
    /// </summary>
	public Vector3 ComputerDropBoxPosition()
    {
        // In tutorial mode the first existing marker named "0" to "9" is taken; otherwise a random
        // child. The marker is destroyed so each one serves only once. Destroy takes effect at the
        // end of the frame, so another call in the same frame can still see it. Without a usable
        // marker, a random ring position is used.
        Transform trans = _pScene.transform.FindChild("K3_drop");
        
        if (trans && trans.childCount > 0)
        {
            Transform trans_points = null;
            if (IsTutorialMode)
            {
                for (int i = 0; trans_points == null && i <= 9; ++i)
                {
                    trans_points = trans.FindChild(i.ToString());
                }
            }
            else
            {
                trans_points = trans.GetChild(UnityEngine.Random.Range(0, trans.childCount));
            }
            
            if (trans_points)
            {
                Vector3 ret = trans_points.position;
                Destroy(trans_points.gameObject);
                return ret;
            }
        }
        
        return ComputerMonsterRandomPosition();
    }

    /// <summary>
    /// 取得机关生成位置
    /// </summary>
    public Vector3 ComputerSetPosition(string name)
    {
        // Returns the named K3_mon marker's position, or a random ring position when the root or
        // marker is missing.
        Transform trans = _pScene.transform.FindChild("K3_mon");
        Transform trans_change = null;

        if (trans)
        {
            trans_change = trans.FindChild(name);

            if (trans_change)
            {
                return trans_change.position;
            }
        }

        return ComputerMonsterRandomPosition();
    }

    /// <summary>
    /// 取得机关朝向
    /// </summary>
    public Vector3 ComputerSetRotation(string name)
    {
        // Returns the marker's forward direction, or Vector3.zero when it is missing.
        Transform trans = _pScene.transform.FindChild("K3_mon");
        Transform trans_change = null;

        if (trans)
        {
            trans_change = trans.FindChild(name);

            if (trans_change)
            {
                return trans_change.forward;
            }
        }

        return Vector3.zero;
    }
	
    /// <summary>
    /// 创建战斗结束时的结果信息
    /// </summary>
	public void CreateBattleLeavelResult(bool success)
    {
		// Stars start at 3 and lose one for each present party member with no HP left. Any revive
		// forces 1 star: one dead member and no revive gives 2, and a single revive gives 1 even
		// with all alive. The result flag is 1 only on success without MissionFailed, and the drop
		// lists are stored as references to the live lists.
		int CBattleStar = 3;
		CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] = (success == true && MissionFailed == false) ? 1:0;
		CrossSceneDataModel.Instance.objectTable["BattleDrop"] = _liDropIndex;
        CrossSceneDataModel.Instance.objectTable["RandomMobDrop"] = _liRandomDrop;
		CrossSceneDataModel.Instance.objectTable["ChestDrop"] = _liChestDrop;
		CrossSceneDataModel.Instance.intTable["DropMoney"] = m_iDropMoney;

		CrossSceneDataModel.Instance.intTable["ReviveCount"] = reviveCount;
		CrossSceneDataModel.Instance.intTable["KillCount"] = _pFightingState.KillCount;
		CrossSceneDataModel.Instance.intTable["MaxCombo"] = maxCombo;
		CrossSceneDataModel.Instance.intTable["LevelID"] = _pBattleData.LevelID;

		if (MainPC != null && MainPCAttr.HP <= 0)
			--CBattleStar;
		if (SndPC != null && SndPCAttr.HP <= 0)
			--CBattleStar;
		if (TrdPC != null && TrdPCAttr.HP <= 0)
			--CBattleStar;

        if (reviveCount > 0)
        {
            CBattleStar = 1;
        }

		CrossSceneDataModel.Instance.intTable["BattleStar"] = CBattleStar;
		CrossSceneDataModel.Instance.intTable["TotalDamage"] = TotalHitValue;
    }

    public void QuitFighting(bool success)
	{
    	// Update is stopped, and time scale and frame rate go back to normal. Without a
    	// BattleInstance entry and outside pvp, the game goes straight to the fighting page and no
    	// results are written.
    	bUpdate = false;
        PauseController.Instance.SetTimeScaleValue(1f);
        Application.targetFrameRate = 60;
        
        object loadInstance;
        if (!CrossSceneDataModel.Instance.objectTable.TryGetValue("BattleInstance", out loadInstance)
            && !Pvp.active && !pvp)
        {
            Time.timeScale = 1f;
            CommonData.SetLoadingTexture(() =>
            {
                CameraFadeInOut.Instance.ToFightingPage();
            }, IsTutorialMode);
            return;
        }
		
		CreateBattleLeavelResult(success);

        // On success, the win animation plays except in escort and cross pvp. Real-time ranked
        // battles report result 1 with an empty reply handler, and cross pvp hides all HUD. Both
        // rewrite BattleLeavelResult with the same expression used in CreateBattleLeavelResult.
        if (success)
        {
            if(!Pvp.IsEscort && !Pvp.IsCrossPvp)
                SetWinAni();
            
            if (Pvp.IsRealTime)
            {
                CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] = (success == true && MissionFailed == false) ? 1 : 0;
                Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime = (msg) => 
                {
                };
                Game.GameApp.Instance.MsgHandler.rank_battle_result_realtime(1);
            }
            if (Pvp.IsCrossPvp)
            {
                CloseAllHUD();
                CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] = (success == true && MissionFailed == false) ? 1 : 0;
            }
        }

		// When the LeaveBattlePage flag is set, the game pauses and the page calls
		// QuitFightingFinish when it is done; otherwise the finish runs at once.
		if (Game.GameApp.Instance.CheckFlag("LeaveBattlePage"))
		{
            PauseController.Instance.PauseGame(true);

            GameObject leaveBattlePage = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("LeaveBattlePage").gameObject;
            LeaveBattlePageCtrl cLeaveBattlePageCtrl = leaveBattlePage.GetComponent<LeaveBattlePageCtrl>();
		    cLeaveBattlePageCtrl.init(QuitFightingFinish);
		}
		else
			QuitFightingFinish();
    }

    public void CloseAllHUD()
    {
        _pMainCamera.GetComponent<SmoothFollow>().OnHideAllHUD();
    }
	
	/// <summary>
	/// Expedition battles that were not given up and are not in demo mode send per-card state to
	/// the server. The reply handler then calls _QuitFightingFinish. Every other case finishes
	/// immediately.
	/// </summary>
	private void QuitFightingFinish()
	{
        bFightingFinish = true;
        System.Action act = new System.Action(_QuitFightingFinish);
        if (Pvp.IsExpedition && !_IsGiveUpGame && !GameSettings.IsDemoMode)
        {
            List<string> CardIDList = new List<string>();
            List<int> CardInfoIDList = new List<int>();
            List<int> CardHealthPointList = new List<int>();
            List<int> CardMaxHealthPointList = new List<int>();
            List<string> TargetCardIDList = new List<string>();
            List<int> TargetCardHealthPointList = new List<int>();
            List<int> TargetCardMaxHealthPointList = new List<int>();
            int iBattleResult = 1;
            // The loop stops one short of the character array's length. Surviving heroes recover
            // HP equal to HeroRecovery per mille of card HealthPoint, times HeroHpUp: HealthPoint
            // 2000 with HeroRecovery 100 adds 200 times HeroHpUp.
            for (int i = 0;i < _pBattleData.Characters.Length - 1;i++)
            {
                if (_pBattleData.Characters[i] != null)
                {
                    if (_Players[i].GetComponent<CharacterAttribute>().HP > 0)
                    {
                        float fRecovery = GameSettings.Instance.HeroRecovery / 1000f;
                        _Players[i].GetComponent<CharacterAttribute>().HP += (int)(_pBattleData.Characters[i].HealthPoint * fRecovery) * GameSettings.Instance.HeroHpUp;
                    }
                    
                    CardIDList.Add(_pBattleData.Characters[i].ID);
                    CardInfoIDList.Add(_pBattleData.Characters[i].InfoID);
                    int hp = _Players[i].GetComponent<CharacterAttribute>().HP;
                    int maxhp = _Players[i].GetComponent<CharacterAttribute>().MaxHP;
                    int cardhp = FightingFormula.GetCardPower(_pBattleData.Characters[i],null,_pBattleData.MilitarySaintLevel,true).Hp;
                    // In-battle HP is rescaled to the card's power HP. Overhealed members report
                    // full card HP and negative HP reports 0; otherwise it is proportional, so 300
                    // of 1200 with card HP 8000 reports 2000.
                    CardHealthPointList.Add(hp > maxhp ? cardhp : hp >= 0 ? (int)(((float)(hp) / maxhp) * cardhp) : 0);
                    CardMaxHealthPointList.Add(FightingFormula.GetCardPower(_pBattleData.Characters[i],null,_pBattleData.MilitarySaintLevel,true).Hp);
                }
                else
                {
                    CardIDList.Add(string.Empty);
                    CardInfoIDList.Add(0);
                    CardHealthPointList.Add(0);
                    CardMaxHealthPointList.Add(0);
                }
            }
            // Equipment follows the characters in the same lists, reporting HP 1 of 1 when
            // present. Empty slots keep their positions with ID "" and zeros.
            for (int i = 0; i < _pBattleData.Equipments.Length;i++)
            {
                if (_pBattleData.Equipments[i] != null)
                {
                    CardIDList.Add(_pBattleData.Equipments[i].ID);
                    CardInfoIDList.Add(_pBattleData.Equipments[i].InfoID);
                    CardHealthPointList.Add(1);
                    CardMaxHealthPointList.Add(1);
                }else{
                    CardIDList.Add(string.Empty);
                    CardInfoIDList.Add(0);
                    CardHealthPointList.Add(0);
                    CardMaxHealthPointList.Add(0);
                }
            }
            // Any opponent still above 0 HP turns the result into 0. Negative opponent HP is
            // reported as 0.
            for (int i = 0; i < pvpBattleData.Characters.Length; i++)
            {
                if (pvpBattleData.Characters[i] != null)
                {
                    TargetCardIDList.Add(pvpBattleData.Characters[i].ID);
                    if (pvpOpponents[i] != null)
                    {
                        if (pvpOpponents[i].GetComponent<CharacterAttribute>().HP > 0)
                        {
                            iBattleResult = 0;
                        }
                        TargetCardHealthPointList.Add(pvpOpponents[i].GetComponent<CharacterAttribute>().HP >= 0 ? pvpOpponents[i].GetComponent<CharacterAttribute>().HP : 0);
                    }else{
                        TargetCardHealthPointList.Add(0);
                    }
                }
                else
                {
                    TargetCardIDList.Add(string.Empty);
                    TargetCardHealthPointList.Add(0);
                }
            }
            // Dictionary.Add needs the key to be absent, so this path expects ExpeditionResult not
            // to be set yet.
            CrossSceneDataModel.Instance.intTable.Add("ExpeditionResult", iBattleResult);
            Game.GameApp.Instance.MsgHandler.Listener.OnSendExpeditionCardState = _QuitExpeditionFightingFinish;
            Game.GameApp.Instance.MsgHandler.SendExpeditionCardState(CardIDList, CardInfoIDList, CardHealthPointList, CardMaxHealthPointList, TargetCardIDList, TargetCardHealthPointList, CrossSceneDataModel.Instance.intTable["ExpeditionLevel"], _pFightingState.KillCount, maxCombo);
        }
        else
        {
            act();
        }
	}

    /// <summary>
    /// Handles the server reply to the expedition card state. It records silver and expedition
    /// points for the next scene, using Add so those keys must be absent. It then adds them to the
    /// player's pvpPoint[2] and SilverCoin before finishing the quit.
    /// </summary>
    private void _QuitExpeditionFightingFinish(WebMsg msg)
    {
        SendExpeditionCardStateMsg iMsg = msg as SendExpeditionCardStateMsg;
        CrossSceneDataModel.Instance.intTable.Add("Coin", iMsg.m_silver);
        CrossSceneDataModel.Instance.intTable.Add("ExpeditionCoin", iMsg.m_expeditionpoint);
        Game.GameApp.Instance.SelfData.pvpPoint[2] += iMsg.m_expeditionpoint;
        Game.GameApp.Instance.SelfData.SilverCoin += iMsg.m_silver;
        _QuitFightingFinish();
    }
}

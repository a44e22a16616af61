/*
 * Keeps one character (a player, a summon or an NPC) in step across peers in a Unity
 * legacy-networking match, through a networked sync object that parents that character. The owning
 * peer calls one of the static Create methods, which spawns the sync object and sends a buffered
 * RPC. Each other peer builds a hidden copy of the character two frames later and calls
 * RequestForInit on the owner. The owner answers with a SendSyncMessage "SyncActive", which shows
 * the copy, marks it initialized and raises onRemoteCharacterReady. From then on
 * OnSerializeNetworkView streams pose, speed and HP/SP/DS, and Update on non-owners moves and
 * turns the copy toward the last target received.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 對戰的網路視野的控制。
/// </summary>
public class PvpNetworkView : MonoBehaviour
{
    /// <summary>
    /// 所有 pvp network view 物件。
    /// </summary>
    public static readonly List<GameObject> pvpNetworkViewList = new List<GameObject>();

    /// <summary>
    /// 同步訊息的最後時間。
    /// </summary>
    float lastSyncTime = 0f;
    /// <summary>
    /// 同步延遲時間。
    /// </summary>
    float syncDelay = 0f;
    /// <summary>
    /// 初始化完成
    /// </summary>
    bool initialized = false;
    /// <summary>
    /// 美術移動 (技能效果)。
    /// </summary>
    bool artMove = false;
    /// <summary>
    /// 最後的 active 狀態。
    /// </summary>
    bool? lastActiveSelf = null;

    /// <summary>
    /// 同步訊息的開始位置。
    /// </summary>
    Vector3 syncStartPosition;
    /// <summary>
    /// 同步訊息的結束位置。
    /// </summary>
    Vector3 syncEndPosition;

    /// <summary>
    /// 同步訊息的開始朝向。
    /// </summary>
    Vector3 syncStartForward = Vector3.forward;
    /// <summary>
    /// 同步訊息的結束朝向。
    /// </summary>
    Vector3 syncEndForward = Vector3.forward;

    /// <summary>
    /// 同步訊息的移動速度。
    /// </summary>
    float syncMoveSpeed = 0f;

    /// <summary>
    /// 玩家的角色物件。
    /// </summary>
    GameObject _character;
    /// <summary>
    /// 玩家的角色物件。
    /// </summary>
    GameObject character
    {
        get { return _character; }
        set
        {
            // Assigning a character reparents the "Pos" marker under it (or detaches it on null)
            // and zeroes its local pose, so pos must already be found in Awake before the first
            // assignment.
            pos.parent = (_character = value) ? _character.transform : null;
            pos.localEulerAngles = pos.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 玩家的角色控制。
    /// </summary>
    ICharController charController
    {
        get
        {
            // Prefers CharController and falls back to NPCController; it is null if neither
            // exists, and the lookup runs again on every access.
            ICharController charController = character.GetComponent<CharController>();
            if (charController == null)
                charController = character.GetComponent<NPCController>();
            return charController;
        }
    }

    /// <summary>
    /// 玩家的角色動畫。
    /// </summary>
    CharAnimation charAnimation { get { return character.GetComponent<CharAnimation>(); } }

    /// <summary>
    /// 玩家的角色屬性。
    /// </summary>
    CharacterAttribute charAttribute { get { return character.GetComponent<CharacterAttribute>(); } }


    #region Event - From Unity

    /// <summary>
    /// [編輯器使用] 以不同顏色顯示以作區分，用來確認網路同步的正確性。
    /// </summary>
    public static bool test = false;
    
    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        // With unreliable sync each serialize call carries a full snapshot, and a lost packet is
        // simply replaced by the next one.
        networkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
        // Observing this component is what makes Unity call OnSerializeNetworkView below.
        networkView.observed = this;

        // The prefab must have "Pos" and "ServerPos" children; if ServerPos is missing, FindChild
        // gives null and the next line throws.
        pos = transform.FindChild("Pos");
        serverPos = transform.FindChild("ServerPos");
        // Detached so serverPos shows the raw network position in world space instead of following
        // the interpolated character.
        serverPos.parent = null;

        // serverPos needs its own DontDestroyOnLoad because it is no longer a child of this
        // object.
        DontDestroyOnLoad(serverPos);
        DontDestroyOnLoad(gameObject);

        pvpNetworkViewList.Add(gameObject);

        // The flag is static, so the logging handlers are added once for all instances rather than
        // once per sync object, which would repeat every log line.
        if (!defaultEventRegistered)
        {
            onRemoteCharacterReady += delegate(GameObject remoteCharacter) { if (test) Debug.Log(string.Format("[PvpNetworkView] Remote charecter \"{0}\" is ready", remoteCharacter.name)); };
            onRemoteCharacterMessage += delegate(GameObject remoteCharacter, string methodName, object value) { if (test) Debug.Log(string.Format("[PvpNetworkView] {0}.SendMessage({1}, {2})", remoteCharacter.name, methodName, value ?? "null")); };
            defaultEventRegistered = true;
        }
    }

    /// <summary>
    /// 摧毀
    /// </summary>
    void OnDestroy()
    {
        pvpNetworkViewList.Remove(gameObject);

        // Clears this view's buffered RPCs, so peers that join later do not recreate a character
        // that is gone.
        Network.RemoveRPCs(networkView.viewID);
        if (serverPos) 
            Destroy(serverPos.gameObject);

        if (character)
        {
            // The character is owned by the sync object and dies with it.
            Destroy(character);
        }
    }

    /// <summary>
    /// [NetworkView 自動呼叫] 序列化網路視野。
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (!character) return;
        
        // 送出訊息時，通知主動執行。
        if (stream.isWriting)
        {
            // Only the writing side checks this: the first tick (null) or any change of activeSelf
            // pushes SyncActive through the receiver. lastActiveSelf is stored only when a
            // receiver exists, so the check repeats until one is added.
            if (lastActiveSelf != character.activeSelf || lastActiveSelf == null)
            {
                if (character.GetComponent<PvpMessageReceiver>())
                {
                    lastActiveSelf = character.activeSelf;
                    character.GetComponent<PvpMessageReceiver>().SyncActive();
                }                
            }
        }

        // 非啟動時(不存在於對戰中)，不需同步
        if (!character.activeSelf)
            return;

        // 送出的資料
        Vector3 syncPosition = charAnimation.APControl.position; // 送出不含角色控制的位置訊息
        Vector3 syncForward = character.transform.forward; // 送出朝向
        // Kept in a field because the reading side's Update uses it for move speed and for
        // choosing whether to lerp the facing.
        syncMoveSpeed = charController.GetMoveSpeed();  // 送出速度
        int hp = charAttribute.HP;                      // 送出 HP
        int sp = charAttribute.SP;                      // 送出 SP
        int ds = charAttribute.DS;                      // 送出 DS

        // 送出或收到 都會動做
        stream.Serialize(ref syncPosition);
        // Serialize writes these locals when sending and overwrites them when reading, so the
        // order of all six calls must match on both sides.
        stream.Serialize(ref syncForward);
        stream.Serialize(ref syncMoveSpeed);
        stream.Serialize(ref hp);
        stream.Serialize(ref sp);
        stream.Serialize(ref ds);

        // 收到訊息時
        if (stream.isReading)
        {
            // syncDelay is the real time between two received packets; the first packet measures
            // from startup because lastSyncTime starts at 0.
            float nowTime = Time.realtimeSinceStartup;
            // Age of the packet from its sender timestamp, used as a one-way latency estimate.
            float networkTime = (float)(Network.time - info.timestamp);
            syncDelay = nowTime - lastSyncTime;
            lastSyncTime = nowTime;

            // 角色控制 或是 無同步預測，則使用最新訊息設定參數。
            bool detectCollisions =  character.GetComponent<CharacterController>() && character.GetComponent<CharacterController>().detectCollisions;
            float predictionTime = 0f;
            // A copy with a colliding CharacterController gets no extrapolation; otherwise
            // prediction 1 uses the packet interval, 2 the latency and 3 both. Example: speed 5,
            // forward (0,0,1), syncDelay 0.1, networkTime 0.05 and mode 3 give an end 0.75 units
            // ahead.
            switch (detectCollisions ? 0 : prediction)
            {
                case 1:
                    predictionTime = syncDelay;
                    break;
                case 2:
                    predictionTime = networkTime;
                    break;
                case 3:
                    predictionTime = syncDelay + networkTime;
                    break;
            }

            // Interpolation starts from where the copy is now shown, not from the previous target,
            // so a new packet never makes it jump.
            syncStartPosition = character.transform.position;
            syncEndPosition = syncPosition + syncMoveSpeed * syncForward * predictionTime;

            syncStartForward = character.transform.forward;
            // A zero facing is ignored so the previous end facing is kept.
            syncEndForward = syncForward != Vector3.zero ? syncForward : syncEndForward;

            // 速度、血量同步
            charController.SetMoveSpeed(syncMoveSpeed);

            // One flag covers HP, SP and DS changes, so the HUD refreshes at most once per packet.
            bool hpUpdated = false;
            if (charAttribute.HP != hp)
            {
                hpUpdated = true;

                charAttribute.HP = hp;

                HUDHPBar hpbar = character.GetComponentInChildren<HUDHPBar>();
                if (hpbar)
                {
                    // A HUD bar is updated only when one exists among the character's children; a
                    // character without one just takes the new values.
                    hpbar.UpdateValue(charAttribute.HP, charAttribute.MaxHP);
                    hpbar.ShowBar(true, false);
                }
            }

            // SP has no bar of its own; it only marks the HUD for a refresh.
            if (charAttribute.SP != sp)
            {
                hpUpdated = true;

                charAttribute.SP = sp;
            }

            if (charAttribute.DS != ds)
            {
                hpUpdated = true;

                charAttribute.DS = ds;

                // DS is shown on the same HUDHPBar as HP, through its separate DS update.
                HUDHPBar dsbar = character.GetComponentInChildren<HUDHPBar>();
                if (dsbar)
                {
                    dsbar.UpdateDSValue(charAttribute.DS, charAttribute.MaxDS);
                    dsbar.ShowBar(true, false);
                }
            }

            // The HUD refresh is skipped when no main controller instance exists.
            if (hpUpdated && TELRIRELMainController.Instance)
                TELRIRELMainController.Instance.UpdateHUDPlayerState(true);
        }

        // On the sender this is the position just sent; on a receiver it is the raw received value
        // without prediction, for comparison with the interpolated Pos marker.
        serverPos.position = syncPosition;
    }

    /// <summary>
    /// 每 frame 更新
    /// </summary>
    void Update()
    {
        // 後來角色被刪除，附帶刪除
        if (networkView.isMine && initialized && !character)
        {
            // The owner's character was destroyed after setup, so the networked object is removed
            // on every peer. The initialized check keeps this from firing before Create has
            // assigned a character.
            Network.RemoveRPCs(networkView.viewID);
            Network.Destroy(networkView.viewID);
        }

        // 準備刪除中
        if (!character) return;

        // 不是自己、不是單機時，做同步動作
        if (!networkView.isMine && Network.peerType != NetworkPeerType.Disconnected)
        {
            // 角色移動
            // 角色控制、Move 中、技能移動 =>
            // 不同步
            // 單機、連線遺失 =>
            // 快同步
            // 一般
            // 慢同步
            float syncTime = (Time.realtimeSinceStartup - lastSyncTime) / syncDelay;

            // Motion that the local animation drives (an action that blocks movement outside the
            // emote state, or ragdoll) is not overridden; artMove records that this is happening.
            if ((charAnimation.IsDoAction() && !charController.CanMove() && !charAnimation.EmoState) || charAnimation.IsRagdoll)
            {
                artMove = true;
            }
            else
            {
                if (artMove)
                {
                    artMove = false; // 恢復時馬上設定，不插補
                    // When that motion ends, both targets snap to the current position so the copy
                    // does not slide back to a stale target.
                    syncStartPosition = syncEndPosition = character.transform.position;
                }
                else if (syncTime < 2f && charAnimation.EmoState) // 如果連線遺失太久，就當作被瞬移處理
                    character.transform.position = syncStartPosition + (syncEndPosition - syncStartPosition) * syncTime;
                else if (character.transform.position != syncEndPosition)
                {
                    // Reached outside the emote state, or when more than two packet intervals have
                    // passed. The copy steps toward the target at the received speed (1 unit/s if
                    // at most 0.1), and Min stops it overshooting. Example: distance 0.3, speed 5
                    // and deltaTime 0.02 give a step of 0.1.
                    Vector3 dis = syncEndPosition - character.transform.position;
                    float moveSpeed = (syncMoveSpeed > 0.1f ? syncMoveSpeed : 1f) * Time.deltaTime;
                    character.transform.position += dis.normalized * Mathf.Min(dis.magnitude, moveSpeed);
                }
            }

            // 角色旋轉
            // 角色控制 =>
            // 不同步
            // 一般
            // 慢同步
            if (!charAnimation.IsUsingCatchSkill() && !charAnimation.IsCaught()) // 如果正在用投技動作時，禁止旋轉
            {
                // syncTime is the share of the expected interval already elapsed (0.05 s of 0.1
                // gives 0.5). Vector3.Lerp clamps it to 1, and a copy at rest takes the end facing
                // directly.
                Vector3 syncForward = syncMoveSpeed > 0.1f ? Vector3.Lerp(syncStartForward, syncEndForward, syncTime) : syncEndForward;
                Vector3 frontPosition = charAnimation.APControl.position;

                // Lerping between opposite directions can give zero, which cannot be used as a
                // facing, so the end facing is used then.
                character.transform.forward = syncForward != Vector3.zero ? syncForward : syncEndForward;

                if (artMove)
                    character.transform.position -= charAnimation.APControl.position - frontPosition;
            }
        }

        // 同步訊息殼
        pos.gameObject.SetActive(debug && character.activeSelf);
        // Both markers appear only in debug mode and while the character is active.
        serverPos.gameObject.SetActive(debug && character.activeSelf);
    }

    #endregion

    #region Event - Local to Remote (For local player)

    /// <summary>
    /// (LOCAL) 當 pc 一產生後的執行。
    /// </summary>
    public static void CreateLocalPlayer(GameObject pc, int cardInfoId)
    {
        // The NetworkPlayer's string form is parsed to an int and used as the view group, so each
        // player's messages can be grouped apart.
        int iGroupID = Convert.ToInt32(Network.player.ToString());
        // Network.Instantiate creates this object on every peer, each running Awake; all later
        // RPCs for the character go through its network view.
        GameObject syncObject = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject; // pvp obj (含 network view)
        syncObject.networkView.group = iGroupID;
        syncObject.name = string.Format("_Local_PC_{0}", syncObject.networkView.viewID);
        syncObject.GetComponent<PvpNetworkView>().character = pc;
        // The owner counts as initialized at once, so RequestForInit from other peers is answered
        // straight away.
        syncObject.GetComponent<PvpNetworkView>().initialized = true;
        // Buffered, so peers that join later also build the copy. The arguments fill
        // CreateRemotePlayer in order: pc.name becomes prefabName, pcName is empty, and the group
        // goes last.
        syncObject.networkView.RPC
        (
            "CreateRemotePlayer",
            RPCMode.OthersBuffered,
            pc.name,
            cardInfoId,
            string.Empty,
            pc.GetComponent<CharacterAttribute>().ToJson(),
            iGroupID
        ); // 自己的 PS 也由 AB (Assets/Resources/PvpSyncObj.prefab) 載入
        pc.transform.parent = syncObject.transform;
        // The receiver keeps a link to its sync object.
        pc.AddComponent<PvpMessageReceiver>().syncObj = syncObject;

        // Called only after the create RPC has been sent.
        pc.GetComponent<Influence>().ApplyInitInfluenceAfterRPCCreateRemotePlayer();
    }

    /// <summary>
    /// (REMOTE) 產生遠端玩家，取得資訊後載入角色 prefab 資源。
    /// </summary>
    [RPC]
    void CreateRemotePlayer(string prefabName, int cardInfoId, string pcName, string charAttrJson, int clientId, NetworkMessageInfo info)
    {
        // pc 可以跨 client 操作
        networkView.group = clientId;
        // The incoming view ID is used to name the remote object.
        name = string.Format("_Remote_PC_{0}", info.networkView.viewID);
        // Building waits two frames after the RPC arrives.
        CDaemon.CallAfterFrames(2, () =>
        {
            // 生成角色
            var mainController = GameObject.Find("MainController").GetComponent<TELRIRELMainController>();
            CharacterMaker.Create(cardInfoId, mainController.AssetModelObj, (characterMaker) =>
            {
                // If CharacterMaker gives nothing, no character is set and RequestForInit is never
                // sent, so this copy stays uninitialized.
                if (characterMaker)
                {
                    character = characterMaker.gameObject;
                    character.name = prefabName;
                    character.transform.parent = transform;
                    characterMaker.InitRemotePC(cardInfoId, pcName, charAttrJson);
                    // The copy stays hidden until the owner's SyncActive reply sets its real
                    // active state.
                    character.SetActive(false);
                    // The request goes only to the owner (the sender of the create RPC).
                    networkView.RPC("RequestForInit", info.sender);
                }
            }, null, false);
        });
    }

    /// <summary>
    /// (LOCAL) 當 pc 產生出召喚怪物後的執行。
    /// </summary>
    public static void CreateLocalSummon(GameObject npc, int monsterId, bool enemy, int aiId, int boss, bool mainTarget, float attrRate, int nameId, int time, string sfx)
    {
        // Summons get the same per-player group as the player in CreateLocalPlayer.
        int iGroupID = Convert.ToInt32(Network.player.ToString());
        GameObject syncObject = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject; // pvp obj (含 network view)
        syncObject.networkView.group = iGroupID;
        syncObject.name = string.Format("_Local_Summon_{0}", syncObject.networkView.viewID);
        syncObject.GetComponent<PvpNetworkView>().character = npc;
        syncObject.GetComponent<PvpNetworkView>().initialized = true;
        syncObject.networkView.RPC
        (
            "CreateRemoteSummon",
            RPCMode.OthersBuffered,
            monsterId,
            enemy,
            npc.GetComponent<CharacterAttribute>().ToJson(),
            aiId,
            boss,
            mainTarget,
            attrRate,
            nameId,
            time,
            sfx
        ); // 自己的 PS 也由 AB (Assets/Resources/PvpSyncObj.prefab) 載入
        npc.transform.parent = syncObject.transform;
        npc.AddComponent<PvpMessageReceiver>().syncObj = syncObject;
    }

    /// <summary>
    /// (REMOTE) 產生遠端召喚物，取得資訊後載入 prefab 資源。
    /// </summary>
    [RPC]
    void CreateRemoteSummon(int monsterId, bool enemy, string charAttrJson, int aiId, int boss, bool mainTarget, float attrRate, int nameId, int time, string sfx, NetworkMessageInfo info)
    {
        name = string.Format("_Remote_NPC_{0}", info.networkView.viewID);
        CDaemon.CallAfterFrames(2, () =>
        {
            // An unknown monster ID leaves the object without a character, so Update and the
            // serialize callback return early.
            if (!CommonData.Instance.MonsterTable.Data.ContainsKey(monsterId))
                return;
            
            //讀召喚物模型
            string strModel = CommonData.Instance.MonsterTable.Data[monsterId].m_ModelName;
            var mainController = GameObject.Find("MainController").GetComponent<TELRIRELMainController>();
            UnityEngine.Object prefab = mainController.AssetModelObj.GetAsset("Model/" + strModel);

            GameObject newObj = Instantiate(prefab) as GameObject;
            character = newObj;
            newObj.AddComponent<CharacterMaker>().InitRemoteSummon(monsterId, charAttrJson, aiId, boss, mainTarget, mainController.PathFinder, attrRate, nameId, enemy, 0, time, sfx);
            // The AI is removed so that only network sync and forwarded messages drive the copy.
            Destroy(newObj.GetComponent<NPCAI>());
            newObj.transform.parent = transform;
            newObj.SetActive(false);
            networkView.RPC("RequestForInit", info.sender);
        });
    }

    /// <summary>
    /// (LOCAL) 當 pc 產生出場 NPC 後的執行。
    /// </summary>
    public static void CreateLocalNpc(GameObject npc, int monsterId, int aiId, int boss, bool mainTarget, float attrRate, int nameId)
    {
        // Network clients return here, so only the server or a peer without a connection spawns
        // networked NPCs. No group is set, so the view keeps its default group.
        if (Network.isClient) return;

        GameObject syncObject = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject; // pvp obj (含 network view)
        syncObject.name = string.Format("_Local_NPC_{0}", syncObject.networkView.viewID);
        syncObject.GetComponent<PvpNetworkView>().character = npc;
        syncObject.GetComponent<PvpNetworkView>().initialized = true;
        syncObject.networkView.RPC
        (
            "CreateRemoteNpc",
            RPCMode.OthersBuffered,
            monsterId,
            aiId,
            boss,
            mainTarget,
            attrRate,
            nameId
        ); // 自己的 PS 也由 AB (Assets/Resources/PvpSyncObj.prefab) 載入
        npc.transform.parent = syncObject.transform;
        npc.AddComponent<PvpMessageReceiver>().syncObj = syncObject;
    }

    /// <summary>
    /// (REMOTE) 產生遠端 NPC，取得資訊後載入 prefab 資源。
    /// </summary>
    [RPC]
    void CreateRemoteNpc(int monsterId, int aiId, int boss, bool mainTarget, float attrRate, int nameId, NetworkMessageInfo info)
    {
        name = string.Format("_Remote_NPC_{0}", info.networkView.viewID);
        CDaemon.CallAfterFrames(2, () =>
        {
            if (!CommonData.Instance.MonsterTable.Data.ContainsKey(monsterId))
                return;            

            // 讀怪物模型
            string strMoedl = CommonData.Instance.MonsterTable.Data[monsterId].m_ModelName;
            var mainController = GameObject.Find("MainController").GetComponent<TELRIRELMainController>();
            UnityEngine.Object prefab = mainController.AssetModelObj.GetAsset(strMoedl);

            GameObject newObj = Instantiate(prefab) as GameObject;
            character = newObj;
            newObj.AddComponent<CharacterMaker>().InitMonster(monsterId, aiId, boss, mainTarget, mainController.PathFinder, attrRate, nameId, true, 0);
            Destroy(newObj.GetComponent<NPCAI>());
            newObj.transform.parent = transform;
            newObj.SetActive(false);
            networkView.RPC("RequestForInit", info.sender);
        });
    }

    public static void ResetLocalNpc(GameObject npc, int monsterId, int aiId, int boss, bool mainTarget, float attrRate)
    {
        // The sync object is the NPC's root because the Create methods parent the NPC under it;
        // only the owning peer sends the reset.
        NetworkView nv = npc.transform.root.networkView;
        if (nv && nv.isMine)
        {
            nv.RPC
            (
                "ResetRemoteNpc",
                RPCMode.OthersBuffered,
                monsterId,
                aiId,
                boss,
                mainTarget,
                attrRate
            );
        }
    }

    /// <summary>
    /// Waits until the copy has finished its first SyncActive, then shows it, resets it and runs
    /// Start again through SendMessage.
    /// </summary>
    [RPC]
    void ResetRemoteNpc(int monsterId, int aiId, int boss, bool mainTarget, float attrRate)
    {
        CDaemon.UntilCall(() =>
        {
            return initialized;
        },
        () =>
        {
            character.SetActive(true);
            character.AddComponent<CharacterMaker>().ResetMonster(monsterId, aiId, 0, mainTarget, attrRate, 0);
            character.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
        });
    }

    #endregion Event - Local to Remote (For local player)

    #region Event - Remote to Local (For both remote player and local player)

    /// <summary>
    /// (REMOTE) 收到需要重新執行 character 訊息時，告知對方已經有初始化好，可以執行第一次的訊息。
    /// </summary>
    [RPC]
    void RequestForInit(NetworkMessageInfo info)
    {
        // Runs on the owner; the reply waits until initialized is true there.
        CDaemon.UntilCall(() =>
        {
            return initialized;
        }, 
        () =>
        {
            // The reply goes only to the peer that asked and carries the current pose and the
            // active state as a one-element JSON array.
            networkView.RPC
            (
                "SendSyncMessage",
                info.sender,
                "SyncActive",
                character.transform.position,
                character.transform.forward,
                character.activeSelf ? "[true]" : "[false]"
            );
        });
    }

    /// <summary>
    /// (REMOTE) 收到 character 訊息時，把 character 執行呼叫。
    /// </summary>
    [RPC]
    void SendSyncMessage(string methodName, Vector3 position, Vector3 forward, string json, NetworkMessageInfo info)
    {
        // Messages that arrive before the copy is built, or while this component is disabled, are
        // dropped.
        if (!character || !enabled) return;

        CDaemon.CallAfterOneFrame(() =>
        {
            // 第一次更新位置
            if (character)
            {
                // Start and end are set equal so interpolation holds still until the next packet;
                // APControl's local offset is cleared. This runs one frame later.
                character.transform.position = syncStartPosition = syncEndPosition = position;
                charAnimation.APControl.localPosition = Vector3.zero;

                character.transform.forward = syncStartForward = syncEndForward = forward;
            }
        });

        object value = null;
        if (methodName == "DidRevive")
        {
            // Owner-side event names are mapped to the methods the copy runs, for example
            // DidRevive becomes DoRevive.
            methodName = "DoRevive";
        }
        else if (methodName == "DidInStage")
        {
            character.SetActive(true);
        }
        else if (methodName == "PlayAttack")
        {
            methodName = "_PlayAttack";
            // The JSON is expected as an array such as "[3]"; its first element becomes the int
            // argument.
            value = Convert.ToInt32((Json.Deserialize(json) as IList)[0]);
        }
        else if (methodName == "SyncActive")
        {
            // Clearing the name skips the SendMessage below; SyncActive only sets the active
            // state.
            methodName = string.Empty;
            character.SetActive(Convert.ToBoolean((Json.Deserialize(json) as IList)[0]));

            CDaemon.CallAfterOneFrame(() =>
            {
                // Setting initialized one frame later fires the ready event once, on the first
                // SyncActive only.
                if (!initialized)
                {
                    initialized = true;

                    if (onRemoteCharacterReady != null)
                        onRemoteCharacterReady(character);
                }
            });
        }
        else if (methodName == "OnHurtWithEvent")
        {
            // Hurt data is rebuilt from JSON before being passed on.
            value = CHurtInfo.JsonLoad(json);
        }

        if (!string.IsNullOrEmpty(methodName))
        {
            // A missing receiver method is allowed; the message event fires whenever a name is
            // sent.
            character.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            if (onRemoteCharacterMessage != null)
                onRemoteCharacterMessage(character, methodName, value);
        }
    }

    #endregion Event - Remote to Local (For both remote player and local player)

    /// <summary>
    /// [編輯器使用] 除錯需要顯示。
    /// </summary>
    public static bool debug = false;
    /// <summary>
    /// 配合 <see cref="PvpNetworkView.debug"/> 使用。
    /// </summary>
    static bool defaultEventRegistered = false;

    /// <summary>
    /// Debug marker for the interpolated position, reparented by the character setter.
    /// </summary>
    Transform pos;
    /// <summary>
    /// Debug marker for the raw network position; it lives outside the hierarchy and is destroyed
    /// in OnDestroy.
    /// </summary>
    Transform serverPos;

    /// <summary>
    /// [編輯器使用] 同步訊息的同步策略。
    /// </summary>
    [HideInInspector]
    public static int prediction = 0;

    /// <summary>
    /// 事件：當遠端角色準備好。
    /// </summary>
    public static event Action<GameObject> onRemoteCharacterReady;
    /// <summary>
    /// 事件：呼叫遠端角色訊息。
    /// </summary>
    public static event Action<GameObject, string, object> onRemoteCharacterMessage;
}

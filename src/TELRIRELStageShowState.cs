/*
 * Plays a scripted stage cutscene each time the component is enabled. It reads the show entry for
 * iStageID, schedules each of that entry's messages through CDaemon.DelayCall at its own time, and
 * hides every object tagged player or enemy. Each delayed message is routed by its action code to
 * a camera animation, model creation or removal, a talk bubble, or completion. Spawned models live
 * in a dictionary keyed by model ID. The create, destroy and talk steps share that dictionary, and
 * the completion step empties it before handing control back to the main controller.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 劇情
/// </summary>

/// <summary>
/// 通關劇情狀態機
/// </summary>
public class TELRIRELStageShowState : MonoBehaviour 
{
    /// <summary>
    /// Fetched from the same GameObject in Awake, so this component must sit beside a
    /// TELRIRELMainController, which receives the page-change calls when the show completes.
    /// </summary>
    TELRIRELMainController m_pMainController;
    SmoothFollow m_pCameraController;
    StageShowEntry m_pStageInfo;

    /// <summary>
    /// Key into the stage show table, read on each enable. It is reset to 0 when a show completes,
    /// so it must be set again before the next enable to play a different show.
    /// </summary>
    public int iStageID = 0;

    /// <summary>
    /// Models spawned by CREATE actions, keyed by model ID. A second CREATE with an ID already
    /// present is ignored, and DESTROY or COMPLETE remove entries.
    /// </summary>
    Dictionary<int, GameObject> m_pModelObjects = new Dictionary<int, GameObject>();

    void Awake()
    {
        m_pMainController = GetComponent<TELRIRELMainController>();
        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        if (mainCamera)
        {
            m_pCameraController = mainCamera.GetComponent<SmoothFollow>();
        }
    }
	// Use this for initialization
	void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update() 
    {
	
	}

    void OnEnable()
    {
        //刷新黑屏
        CameraFadeInOut.Instance.FadeOut(null);
        CameraFadeInOut.Instance.FadeIn(null);

        m_pStageInfo = null;
        m_pStageInfo = CommonData.Instance.StageShowTable.Data[iStageID];
        for(int i=0;i<m_pStageInfo.m_liStageShowMsgs.Count;i++)
        {
            //必须强制传参..
            if (m_pStageInfo == null)
                continue;
            // Declared inside the loop body so each delayed lambda captures its own entry; a
            // variable declared outside the loop would leave every callback seeing the last entry.
            StageShowEntry.StageShowMsgInfo stageInfo = m_pStageInfo.m_liStageShowMsgs[i];
			CDaemon.DelayCall(stageInfo.m_fTime,
			                  () => { _ShowScript(stageInfo); });
        }
        //將此時場景中屬於玩家/敵人的本尊_關閉
        GameObject[] tagedPlayer = GameObject.FindGameObjectsWithTag("player");
        if (tagedPlayer != null)
        {
            for (int i = 0; i < tagedPlayer.Length; i++)
            {
                tagedPlayer[i].SetActive(false);
            }
        }
        GameObject[] tagedEnemy = GameObject.FindGameObjectsWithTag("enemy");
        if (tagedEnemy != null)
        {
            for (int i = 0; i < tagedEnemy.Length; i++)
            {
                tagedEnemy[i].SetActive(false);
            }
        }
    }

    void _ShowScript(StageShowEntry.StageShowMsgInfo stageInfo)
    {
        // m_iAction is compared with the STAGE_ACTION values 0 to 4, and any other code is
        // ignored.
        switch (stageInfo.m_iAction)
        {
            case (int)STAGE_ACTION.COMPLETE:
                _StageShowCompleted(stageInfo);
                break;
            case (int)STAGE_ACTION.CAMERA:
                CameraAnimation(stageInfo);
                break;
            case (int)STAGE_ACTION.CREATE:
                Create(stageInfo);
                break;
            case (int)STAGE_ACTION.DESTROY:
                DestroyModel(stageInfo);
                break;
            case (int)STAGE_ACTION.TALKSHOW:
                PlayTalkShow(stageInfo);
                break;
			default:
				break;
        }
    }

    void Create(StageShowEntry.StageShowMsgInfo stageInfo)
    {
        int iID = stageInfo.m_iModelID;
        if (m_pModelObjects.ContainsKey(iID))
            return;
		// The prefab path is StageShow/<show ID>/<m_sPara>, so show 12 with m_sPara "Boss" loads
		// StageShow/12/Boss. A missing resource makes the step return without doing anything.
		UnityEngine.Object preb = Resources.Load("StageShow/" + stageInfo.m_iStageShowID + "/" + stageInfo.m_sPara);
        if (preb == null)
            return;
        GameObject obj = Object.Instantiate(preb) as GameObject;
        m_pModelObjects.Add(stageInfo.m_iModelID, obj);
    }

    void CameraAnimation(StageShowEntry.StageShowMsgInfo stageInfo)
    {
		// Uses the same path scheme as Create, but the asset is cast to an AnimationClip, and
		// m_sPara also serves as the clip's name on the camera.
		UnityEngine.Object preb = Resources.Load("StageShow/" + stageInfo.m_iStageShowID + "/" + stageInfo.m_sPara);
        if (preb == null)
            return; 
        AnimationClip animationClip = Object.Instantiate(preb) as AnimationClip;
        //Camera.main是必要參照
        Camera camera = Camera.main;
        if (camera == null)
            return;
        // Adds an Animation component on first use so the clip has a component to play on.
        if (camera.animation == null)
            camera.gameObject.AddComponent<Animation>();
        camera.animation.enabled = true;
        // The clip is registered once per name, so later messages with the same m_sPara replay the
        // clip that was already added.
        if(camera.animation.GetClip(stageInfo.m_sPara) == null)
            camera.animation.AddClip(animationClip, stageInfo.m_sPara);
        camera.animation.Play(stageInfo.m_sPara);
        // SmoothFollow on the camera is disabled while the clip plays, and nothing in this class
        // turns it back on.
        if (camera.GetComponent<SmoothFollow>())
            camera.GetComponent<SmoothFollow>().enabled = false;
    }

    void DestroyModel(StageShowEntry.StageShowMsgInfo stageInfo)
    {
        // An unknown ID is ignored, so destroying a model twice or before it was created does
        // nothing.
        if (!m_pModelObjects.ContainsKey(stageInfo.m_iModelID))
            return;
        Object.Destroy(m_pModelObjects[stageInfo.m_iModelID]);
        m_pModelObjects.Remove(stageInfo.m_iModelID);
    }

    void PlayTalkShow(StageShowEntry.StageShowMsgInfo stageInfo)
    {
        if (!m_pModelObjects.ContainsKey(stageInfo.m_iModelID))
            return;
		// For talk messages m_sPara holds the numeric key of the translated line, and int.Parse
		// throws on non-numeric text. An empty translation skips the bubble.
		string strTmp = CommonData.Instance.TranslatedString(int.Parse(stageInfo.m_sPara));
        if (string.IsNullOrEmpty(strTmp))
            return;
        Transform trRootTransform = m_pModelObjects[stageInfo.m_iModelID].transform;
        // GetComponentsInChildren includes the root itself. The first transform named APControl
        // becomes the bubble's anchor, and otherwise the model root is used.
        Transform[] aTransforms = m_pModelObjects[stageInfo.m_iModelID].GetComponentsInChildren<Transform>();
        foreach (Transform trTmp in aTransforms)
        {
            if (trTmp.name == "APControl")
            {
                trRootTransform = trTmp;
                break;
            }
        }
        TalkShowDialog.Create(strTmp, trRootTransform, 2.0f);
    }

    void _StageShowCompleted(StageShowEntry.StageShowMsgInfo stageInfo) 
    {
        // Every spawned model is destroyed and the map is cleared before navigation, so nothing
        // from the show carries into the next page.
        foreach (GameObject obj in m_pModelObjects.Values)
        {
            Object.Destroy(obj);
        }
        m_pModelObjects.Clear();

        iStageID = 0;

        if (stageInfo == null)
        {
            m_pMainController.SendMessage("GoToMainPage");
            return;
        }
        // For COMPLETE, m_iModelID is reused as the destination code: 0 goes to the main page, 4
        // to a specific avg stage, and 7 to the next level. Any other value does only the cleanup
        // above. For example, model ID 7 with m_sPara "3" calls ChangeToNextLevel(3).
        int iTarget = stageInfo.m_iModelID;
        // Parsed before the branch, so m_sPara must be numeric unless iTarget is 0.
        int iTargetPara = iTarget == 0 ? 0 : int.Parse(stageInfo.m_sPara);
        if (iTarget == 0)
        {
            m_pMainController.SendMessage("GoToMainPage");
        }
        else if (iTarget == 4)
        {
            m_pMainController.ChangeToSpecificAvgStage(iTargetPara);
        }
        else if (iTarget == 7)
        {
            m_pMainController.ChangeToNextLevel(iTargetPara);
        }
    }

    /// <summary>
    /// Sets the pause state on the NPCAI of every enemy-tagged object, then calls PauseInput. Each
    /// such object needs an NPCAI component, since the GetComponent result is used directly.
    /// </summary>
    void _SetPauseGame(bool pause)
    {
        GameObject[] aArray = GameObject.FindGameObjectsWithTag("enemy");
        foreach (GameObject obj in aArray)
        {
            obj.GetComponent<NPCAI>().SetPause(pause);
        }
        PauseController.Instance.PauseInput(true);
    }

    /// <summary>
    /// Codes read from m_iAction. The values are implicit (COMPLETE=0, CAMERA=1, CREATE=2,
    /// DESTROY=3, TALKSHOW=4), so reordering the members changes how table data is read.
    /// </summary>
    private enum STAGE_ACTION
    {
        COMPLETE = 0,
        CAMERA,
        CREATE,
        DESTROY,
        TALKSHOW
    }
}

/*
 * Shows a dialogue panel with an icon and typewriter text, and can also show 3D character models
 * on the left and right, seen through a dedicated camera. The camera draws either into a render
 * texture shown on a UI texture, or straight to the screen behind the UI. Awake builds any missing
 * camera, light and pair of sound sources, finds the blur plane, and switches the camera and blur
 * off. ShowAVGModel keeps the loaded model names in iLeftModelName and iRightModelName, reloading
 * a side only when its name changes. HideAVGModel destroys the models and the render texture and
 * clears those names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
public class HUDAVG : MonoBehaviour
{
	
	/// <summary>
	/// Board placements applied by the BoardSide setter; Bottom and BottomCenter use the same
	/// anchor offset and differ only in the text x position.
	/// </summary>
	public enum Side
	{
		Bottom=0,
		Top,
		BottomCenter,
	}
	
    [SerializeField]
    private UITexture    _pUIIcon;
    [SerializeField]
    private UILabel      _pUIText;
    [SerializeField]
    private GameObject   _pNextSetpBtn;
	
	[SerializeField]
	private UITexture	_pModelTexture;
	
    private UIAnchor _pUIUIAnchor;
	/// <summary>
	/// Holds the last value given to BoardSide, even when no anchor was found to apply it to.
	/// </summary>
	private Side _eSide;
	private GameObject _pHudBoard;

    #region MonoBehaviour
	private TELRIRELMainController _pMainController;

    /// <summary>
    /// Name of the left model currently loaded; ShowAVGModel compares it with the requested name to
    /// decide whether to rebuild, and HideAVGModel resets it to empty.
    /// </summary>
    public string iLeftModelName;
    public string iRightModelName;
    public GameObject pLeftModel;
    public GameObject pRightModel;									// 模型对象
    public GameObject pBlurPlane;									// 模糊面片
    public Camera   pAVGCamera;										// 模型摄像机
    public RenderTexture pRenderTexture;							// 渲染纹理
	public GameObject pAVGLight;									// 灯光对象
	public GameSound[] pSounds;										// 播放声音的对象
	/// <summary>
	/// Awake overwrites this value, so the inspector setting has no effect.
	/// </summary>
	public bool bUseRenderTex = true;								// 是否启用渲染纹理
    void Awake()
	{
        // The render-texture path needs a Pro licence and low memory mode off; otherwise the
        // camera draws directly to the screen.
        bUseRenderTex = Application.HasProLicense() && (!GameSettings.LowMemoryMode);

        // The anchor is cached only if the board is found; otherwise the BoardSide setter stores
        // the side but moves nothing.
        _pHudBoard = GameObject.Find("AVG_Board");
		if (_pHudBoard)
		{
	        _pUIUIAnchor = _pHudBoard.GetComponent<UIAnchor>();
		}

        // 对象是否为空
        if (pAVGCamera == null)
        {
            // Built only when no camera is assigned. With a render texture it clears to a colour,
            // because its output is a separate image. Without one it clears only depth at depth
            // -1, so cameras with higher depth draw over it.
            GameObject pAVGCameraObj = new GameObject("AVGCamera");
            pAVGCamera = pAVGCameraObj.AddComponent<Camera>();

            // 设置参数
            pAVGCamera.clearFlags = bUseRenderTex ? CameraClearFlags.Color : CameraClearFlags.Depth;
            pAVGCamera.depth = bUseRenderTex ? 0 : -1;
            pAVGCamera.farClipPlane = 100.0f;
            pAVGCamera.fieldOfView = 30.0f;
            pAVGCamera.transform.localPosition = new Vector3(0, 13, 14);

            // 加上模糊脚本
            pAVGCameraObj.AddComponent<BlurObj>();
        }
        if (pBlurPlane == null)
        {
            // Found by name; the SetActive(false) at the end of Awake needs it to exist.
            pBlurPlane = GameObject.Find("AVG_Blur");
		}

		if (pAVGLight == null)
		{
			// The light is parented to the camera at its origin, so it lights the models from the
			// camera's own position.
			pAVGLight = Instantiate(Resources.Load("UILocal/Prefabs/AVGLight")) as GameObject;
			pAVGLight.transform.parent = pAVGCamera.transform;
			pAVGLight.transform.localPosition = Vector3.zero;
		}

		// Two sources are made when none are assigned: ShowAVGModel plays the right voice on index
		// 0 and the left voice on index 1. Each source is parented here and registered with the
		// sound manager.
		if (pSounds == null || pSounds.Length == 0)								// 第1-2个是角色声音
		{
			pSounds = new GameSound[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject obj = new GameObject("se");
				pSounds[i] = obj.AddComponent<GameSound>();
				obj.transform.parent = transform;
				obj.transform.localPosition = Vector3.zero;
				GameSoundManager.Instance.Register(obj);
			}
		}

        // 关闭
        pAVGCamera.enabled = false;
        pBlurPlane.SetActive(false);
    }

    void Start()
    {
        // The panel starts hidden; ShowAVG activates it again.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
        _pUIIcon = null;
        _pUIText = null;
        _pUIUIAnchor = null;
        _pNextSetpBtn = null;
    }
    #endregion

    #region Methods
    /// <summary>
    /// The main controller is looked up by tag on first use; it supplies the icon texture and the
    /// boss-camera flag.
    /// </summary>
    public void ShowAVG(string icon, string text)
    {
		if (_pMainController == null)
		{
			GameObject obj = GameObject.FindGameObjectWithTag("main_control");
			if (obj)
			{
				_pMainController = obj.GetComponent<TELRIRELMainController>();
			}			
		}

        // Only an empty string hides the icon; a null icon leaves it active with its texture set
        // to null by the next line.
        _pUIIcon.gameObject.SetActive(string.Empty != icon);
		_pUIIcon.mainTexture = string.IsNullOrEmpty(icon) ? null :  _pMainController.AssetModelObj.GetAsset( icon ) as Texture;
		// The icon always gets a fixed 120 by 120 layout at x = -380, whatever was set before.
		_pUIIcon.transform.localPosition = new Vector3(-380,2,-1);
		_pUIIcon.width = 120;
		_pUIIcon.height = 120;
		_pUIIcon.transform.localScale = new Vector3(1,1,1);
		
		// remove origin behavior
		TypewriterEffectEx typewriter_ = _pUIText.gameObject.GetComponent<TypewriterEffectEx>();
		if ( typewriter_ != null )
		{
			Destroy( typewriter_ );
		}
		
		typewriter_ = _pUIText.gameObject.AddComponent<TypewriterEffectEx>();
		typewriter_.eventListener = gameObject;
		typewriter_.FinalText = text;
        // The label is emptied and the next-step button hidden until OnTypewriterDone runs.
        _pUIText.text = string.Empty;
        _pNextSetpBtn.gameObject.SetActive(false);

		gameObject.SetActive(true);
		
		// While the boss camera is moving, the board is hidden; the ActiveHUD coroutine shows it
		// again once BossCamMove turns false.
		if (_pMainController.BossCamMove && _pHudBoard)
		{
			_pHudBoard.SetActive(false);
			StartCoroutine("ActiveHUD");
		}
	}

    #region AVGModel
    //根据配表中的AVG配置来设定c的某个参数
    public void ShowAVGModel(TutorialEntry.TutorialInfo tutorial_info)
    {
        // Forwards the tutorial entry's fields; background music is started only when the sound
        // name is not "0".
        ShowAVGModel(tutorial_info.m_bBlurBackground,
                     tutorial_info.m_iLeftModelName,
                     tutorial_info.m_iRightModelName,
                     tutorial_info.m_iLeftMotionName,
                     tutorial_info.m_iRightMotionName,
                     tutorial_info.m_iLeftTID,
                     tutorial_info.m_iRightTID,
                     tutorial_info.m_sLeftSfxName,
                     tutorial_info.m_sRightSfxName,
                     tutorial_info.m_sLeftModelSound, 
			         tutorial_info.m_sRightModelSound,
			         tutorial_info.m_sLeftMotionFace, 
			         tutorial_info.m_sRightMotionFace);

		// "0" means no background music, so the current music is left unchanged.
		if ( tutorial_info.m_sBackgroundSound != "0" )
		{
			GameSoundManager.Instance.PlayBGM( tutorial_info.m_sBackgroundSound, true );
		}
    }

    /// <summary>
    /// Same as the tutorial overload, but reads the fields from an AVG message entry.
    /// </summary>
    public void ShowAVGModel(AVGEntry.AVGMsgInfo avg_msg)
    {
        ShowAVGModel(avg_msg.m_bBlurBackground,
                     avg_msg.m_iLeftModelName,
                     avg_msg.m_iRightModelName,
                     avg_msg.m_iLeftMotionName,
                     avg_msg.m_iRightMotionName,
                     avg_msg.m_iLeftTID,
                     avg_msg.m_iRightTID,
                     avg_msg.m_sLeftSfxName,
                     avg_msg.m_sRightSfxName,
                     avg_msg.m_sLeftModelSound,
                     avg_msg.m_sRightModelSound,
		             avg_msg.m_sLeftMotionFace, 
		             avg_msg.m_sRightMotionFace);

		if ( avg_msg.m_sBackgroundSound != "0" )
		{
			GameSoundManager.Instance.PlayBGM( avg_msg.m_sBackgroundSound, true );
		}
    }
    /// <summary>
    /// 显示AVG模型
    /// </summary>
    /// <param name="blur">是否模糊后面的背景图片</param>
    /// <param name="leftName">左侧模型名</param>
    /// <param name="rightName">右侧模型名</param>
    /// <param name="leftPoseName">左侧角色姿势</param>
    /// <param name="rightPoseName">右侧角色姿势</param>
    /// <param name="leftTID">左侧角色TID</param>
    /// <param name="rightTID">右侧角色TID</param>
    /// <param name="leftSfxName">左侧角色SfxName</param>
    /// <param name="rightSfxName">右侧角色SfxName</param>
    public void ShowAVGModel(bool blur, 
		                     string leftName, string rightName, 
		                     string leftPoseName, string rightPoseName, 
		                     int leftTID, int rightTID, 
		                     string leftSfxName, string rightSfxName,
		                     string leftSoundName, string rightSoundName,
		                     string leftPoseFace, string rightPoseFace)
    {
        // 左侧发生变化，那就要重新构造模型
        bool bReCreateLeftModel = false;
        // A new name destroys the old model and sets the rebuild flag. If no model existed, the
        // flag stays false, but the null check below still builds one.
        if (leftName != iLeftModelName)
        {
            if (pLeftModel != null)
            {
                Destroy(pLeftModel);
                pLeftModel = null;
                bReCreateLeftModel = true;
            }

            // 设置左侧模型名
            iLeftModelName = leftName;
        }

        bool bReCreateRightModel = false;
        if (rightName != iRightModelName)
        {
            if (pRightModel != null)
            {
                Destroy(pRightModel);
                pRightModel = null;
                bReCreateRightModel = true;
            }

            // 设置右侧模型名
            iRightModelName = rightName;
        }

        // 构造左侧模型
        if (pLeftModel == null || bReCreateLeftModel)
        {
            // Loaded from Resources under "Model/". The default placement is (-0.35, -0.45, 1.45),
            // turned 140 degrees, at scale 1.8. An AVGAngleTable entry for the TID overrides all
            // three values.
            Object objModel = Resources.Load("Model/" + leftName);
            if (objModel != null)
            {
                Vector3 vLeftPos = new Vector3(-0.35f, -0.45f, 1.45f);
                Vector3 vLeftRot = new Vector3(0, 140, 0);
                Vector3 vLeftScale = new Vector3(1.8f, 1.8f, 1.8f);
                if (CommonData.Instance.AVGAngleTable.Data.ContainsKey(leftTID))
                {
                    vLeftPos = CommonData.Instance.AVGAngleTable.Data[leftTID].m_AVGAngleMsg.m_vPos;
                    vLeftRot = CommonData.Instance.AVGAngleTable.Data[leftTID].m_AVGAngleMsg.m_vRot;
                    vLeftScale = CommonData.Instance.AVGAngleTable.Data[leftTID].m_AVGAngleMsg.m_vScale;
                }

                // The "Model" wrapper carries the placement and is parented to the camera, so the
                // prefab keeps an identity local transform and stays fixed in the camera's view.
                GameObject objAVG = Instantiate(objModel) as GameObject;
                pLeftModel = new GameObject("Model");
                pLeftModel.transform.parent = pAVGCamera.transform;
                pLeftModel.transform.localPosition = vLeftPos;
                pLeftModel.transform.localEulerAngles = vLeftRot;
                pLeftModel.transform.localScale = vLeftScale;
                objAVG.transform.parent = pLeftModel.transform;
                objAVG.transform.localPosition = Vector3.zero;
                objAVG.transform.localEulerAngles = Vector3.zero;
                objAVG.transform.localScale = Vector3.one;
                objAVG.AddComponent<AvgCharacter>().Init(leftPoseName, leftSfxName, leftSoundName, leftPoseFace);

                bReCreateLeftModel = false;
            }
            else
            {
                // A failed load sets the flag, so the hide check below treats this side as having
                // no model.
                bReCreateLeftModel = true;
            }
        }
        else
        {
            // With the same name, the existing model is kept and only re-initialised with the new
            // pose, effect, sound and face.
            AvgCharacter comp = pLeftModel.GetComponentInChildren<AvgCharacter>();
            if (comp != null)
            {
				comp.Init(leftPoseName, leftSfxName, leftSoundName, leftPoseFace);
            }
        }

        // 构造右侧模型
        if (pRightModel == null || bReCreateRightModel)
        {
            Object objModel = Resources.Load("Model/" + rightName);
            if (objModel != null)
            {
                // The right side mirrors the left: the default is x = 0.35, turned -140 degrees.
                GameObject objAVG = Instantiate(objModel) as GameObject;

                Vector3 vRightPos = new Vector3(0.35f, -0.45f, 1.45f);
                Vector3 vRightRot = new Vector3(0, -140, 0);
                Vector3 vRightScale = new Vector3(1.8f, 1.8f, 1.8f);
                if (CommonData.Instance.AVGAngleTable.Data.ContainsKey(rightTID))
                {
                    vRightPos = CommonData.Instance.AVGAngleTable.Data[rightTID].m_AVGAngleMsg.m_vPos;
                    vRightRot = CommonData.Instance.AVGAngleTable.Data[rightTID].m_AVGAngleMsg.m_vRot;
                    vRightScale = CommonData.Instance.AVGAngleTable.Data[rightTID].m_AVGAngleMsg.m_vScale;
                }

                pRightModel = new GameObject("Model");
                pRightModel.transform.parent = pAVGCamera.transform;
                pRightModel.transform.localPosition = vRightPos;
                pRightModel.transform.localEulerAngles = vRightRot;
                pRightModel.transform.localScale = vRightScale;
                objAVG.transform.parent = pRightModel.transform;
                objAVG.transform.localPosition = Vector3.zero;
                objAVG.transform.localEulerAngles = Vector3.zero;
                objAVG.transform.localScale = Vector3.one;
                objAVG.AddComponent<AvgCharacter>().Init(rightPoseName, rightSfxName, rightSoundName, rightPoseFace);

                bReCreateRightModel = false;
            }
            else
            {
                bReCreateRightModel = true;
            }
        }
        else
        {
            AvgCharacter comp = pRightModel.GetComponentInChildren<AvgCharacter>();
            if (comp != null)
            {
				comp.Init(rightPoseName, rightSfxName, rightSoundName, rightPoseFace);
            }
        }
		
		//播放对话语音
		if ( rightSoundName != null && rightSoundName != "" )
		{
			// Voices are skipped in low memory mode; the right voice uses source 0 and the left
			// voice uses source 1 (which needs at least two sources).
			if ( pSounds != null && pSounds.Length != 0 && GameSettings.LowMemoryMode == false )
			{
				GameSoundManager.Instance.Play( pSounds[0], "Sound/SE/" + rightSoundName, false, true );
			}
		}
		
		if ( leftSoundName != null && leftSoundName != "" )
		{
			if ( pSounds != null && pSounds.Length > 1 && GameSettings.LowMemoryMode == false )
			{
				GameSoundManager.Instance.Play( pSounds[1], "Sound/SE/" + leftSoundName, false, true );
			}
		}
        // 构造渲染纹理
        if (pRenderTexture == null && bUseRenderTex)
        {
            // Created once and kept until HideAVGModel. If low memory mode is on at this point,
            // each dimension is quartered while the UI rect keeps full size. For example, a
            // 1138x640 screen gives a 284x160 texture stretched over 1138x640.
            Vector2 size = GetScreenSize();
            Vector2 use_size = GameSettings.LowMemoryMode ? size / 4f : size; 
            pRenderTexture = new RenderTexture((int)use_size.x, (int)use_size.y, 1, RenderTextureFormat.ARGB32);
            _pModelTexture.SetRect(0.0f, 0.0f, size.x, size.y);
            pAVGCamera.targetTexture = pRenderTexture;
            _pModelTexture.mainTexture = pRenderTexture;
			// z = -50 sets where the model image sits in depth among the other UI widgets.
			_pModelTexture.transform.localPosition = new Vector3(0,0,-50);

        }

        // The models are hidden only when both sides are missing. For example, if the left model
        // loaded and the right failed, the camera and light are still enabled.
        bool isHideAVGModel = ((pLeftModel == null || bReCreateLeftModel) && (pRightModel == null || bReCreateRightModel));

        pAVGCamera.enabled = !isHideAVGModel;
        _pModelTexture.enabled = !isHideAVGModel && bUseRenderTex;
        // Blur is shown only on the render-texture path, and only when requested.
        pBlurPlane.SetActive(blur && bUseRenderTex);
		pAVGLight.SetActive(!isHideAVGModel);
		
    }

    /// <summary>
    /// Converts screen pixels into UIRoot units by scaling with activeHeight / Screen.height and
    /// rounding up. For example, with activeHeight 640 on a 1280x720 screen the ratio is 0.888…,
    /// giving 1138 x 640.
    /// </summary>
    public Vector2 GetScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float fTargetRatio = root.activeHeight / (float)Screen.height;
        Vector2 vOut;
        vOut.x = Mathf.Ceil(Screen.width * fTargetRatio);
        vOut.y = Mathf.Ceil(Screen.height * fTargetRatio);
        return vOut;
    }

	/// <summary>
	/// Checks the flag once per frame and shows the board again as soon as the boss camera stops.
	/// </summary>
	private IEnumerator ActiveHUD(){
		
		while (_pMainController.BossCamMove)
		{
			yield return null;
		}
		if (_pHudBoard)
		{
			_pHudBoard.SetActive(true);
		}
	}

    /// <summary>
    /// Hides the panel first, then tears down the models, render texture, light and camera.
    /// </summary>
    public void HideAVG()
    {
        gameObject.SetActive(false);
        HideAVGModel();
    }
    public void HideAVGModel()
    {
        // 销毁左侧和右侧的模型
        if (pLeftModel != null)
        {
            Destroy(pLeftModel);
        }
        pLeftModel = null;
        if (pRightModel != null)
        {
            Destroy(pRightModel);
        }
        pRightModel = null;
        // Cleared names force the next ShowAVGModel to record its requested names again.
        iLeftModelName = string.Empty;
        iRightModelName = string.Empty;
        if (pBlurPlane != null) { pBlurPlane.SetActive(false); }

        // 销毁渲染纹理
        if (pRenderTexture != null)
        {
            // The next ShowAVGModel builds a new texture and sets it as the camera's target again.
            Destroy(pRenderTexture);
            pRenderTexture = null;
        }
		if(pAVGLight != null)
		{
			pAVGLight.SetActive(false);
		}
        // 关闭摄像机
        if (pAVGCamera != null)
        { 
            pAVGCamera.enabled = false; 
        }
    }
    #endregion
    #endregion
    #region Proerties
	/// <summary>
	/// Setting the side moves the board anchor's vertical offset and the text position: Bottom and
	/// Top differ only in offset, and BottomCenter moves the text further left to -380.
	/// </summary>
	public Side BoardSide
	{
		get
		{
			return _eSide;
		}
		set
		{
			_eSide = value;
			if(null != _pUIUIAnchor)
			{
				if(Side.Bottom == _eSide)
				{
					_pUIUIAnchor.relativeOffset.y = -0.387f;
                    _pUIText.transform.localPosition = new Vector3(-310f, 34.74f, -10f);
				}
				else if(Side.Top == _eSide)
				{
					_pUIUIAnchor.relativeOffset.y = 0.382f;
                    _pUIText.transform.localPosition = new Vector3(-310f, 34.74f, -10f);
				}
                else if (Side.BottomCenter == _eSide)
                {
                    _pUIUIAnchor.relativeOffset.y = -0.387f;
                    _pUIText.transform.localPosition = new Vector3(-380f, 34.74f, -10f);
                }
			}
		}
	}
    #endregion

    #region Private Method

    #endregion
    
    #region NGUI Events
    /// <summary>
    /// Shows the next-step button that ShowAVG hid.
    /// </summary>
    void OnTypewriterDone()
    {
        if (_pNextSetpBtn != null)
        {
            _pNextSetpBtn.gameObject.SetActive(true);
        }
    }

    #endregion
}

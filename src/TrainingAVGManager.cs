/*
 * Shows a training dialogue caption with optional left and right 3D character models. A dedicated
 * camera renders the models, either straight to screen or into a render texture drawn inside the
 * dialog. Awake prepares the camera, a light and two sound players. Initialize stores the panel
 * and starts an asynchronous icon load. DisplayTrainingAVG waits in a coroutine until that load
 * succeeds or fails, then either tears the caption down or builds it once and fills its text,
 * icon, position and models. When the typewriter finishes, contentDisplayed is set, which lets a
 * screen click advance the course step; Initialize must run before any display or the wait never
 * ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;






public class TrainingAVGManager : MonoBehaviour 
{
	/// <summary>
	/// Set by either load callback and reset by Initialize; WaitDisplay polls it before touching
	/// any UI.
	/// </summary>
	bool _assetLoadOK = false;
	
	GameObject panel;

	/// <summary>
	/// Root of the caption UI under the panel; null means it has not been built or was hidden, so
	/// the next show rebuilds it.
	/// </summary>
	GameObject contents;
	GameObject avgDialog;
	GameObject screenBtn;
	
	/// <summary>
	/// True only after the typewriter reports done, and reset by ShowAVG for every new caption, so
	/// clicks made while the text is still typing are ignored.
	/// </summary>
	bool contentDisplayed = false;

	ABAssetModel assetModel;

	string _tracherName = string.Empty;
	
	/// <summary>
	/// The values double as indices into the position lists in ShowAVG (NonDisplay 0 to DownCenter
	/// 3), so their order must match those lists.
	/// </summary>
	public enum AVGType
	{
		NonDisplay,
		Down,
		Top,
		DownCenter,
	}

	public UIPanel Panel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	public bool ContentDisplayed
	{
		get
		{
			return contentDisplayed;
		}
	}

	#region MY_FIELD
	
	/// <summary>
	/// Name of the model currently shown on each side; ShowAVGModel compares the step's names
	/// against these to decide whether to destroy and rebuild, and HideAVGModel empties them.
	/// </summary>
	public  string               iLeftModelName               = string.Empty;        //引导对话左侧模型
	public  string               iRightModelName              = string.Empty;       //引导对话右侧模型
	
	public  GameObject           pLeftModel                   = null;             //引导对话左侧模型容器
	public  GameObject           pRightModel                  = null;             //引导对话右侧模型容器
	
	public  Camera               pAVGCamera                    = null;      //头像摄像机对象
	public  RenderTexture        pRenderTexture                = null;
	
	public  GameObject           pAVGLight                     = null;   //专用灯光 
	
	/// <summary>
	/// Awake overwrites this, so the inspector value has no effect at run time.
	/// </summary>
	public bool bUseRenderTex                                  = true;
	
	/// <summary>
	/// When none are assigned, Awake creates two; index 0 plays the right model's sound and index 1
	/// the left model's.
	/// </summary>
	public GameSound[]           pSounds                       = null;    //音效播放组件（2个）
	
	#endregion	
	
	/// <summary>
	/// Each of these accessors reads a fixed slot of the dialog prefab's WidgetsCollector (0 title,
	/// 1 content, 2 icon, 3 blur, 4 render texture), so the prefab's order must match. They need
	/// avgDialog, so they only work after SetupUIWidget.
	/// </summary>
	UILabel AVGTitle
	{
		get
		{
			return (avgDialog.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
		}
	}
	UILabel AVGContent
	{
		get
		{
			return (avgDialog.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>();
		}
	}
	UITexture AVGIcon
	{
		get
		{
			return (avgDialog.GetComponent<WidgetsCollector>().collects[2] as GameObject).GetComponent<UITexture>();
		}
	}
	BlurObj AVGBlur
	{
		get
		{
			return (avgDialog.GetComponent<WidgetsCollector>().collects[3] as GameObject).GetComponent<BlurObj>();
		}
	}
	UITexture AVGRenderTex
	{
		get
		{
			return (avgDialog.GetComponent<WidgetsCollector>().collects[4] as GameObject).GetComponent<UITexture>();
		}
	}

	void Awake()
	{
		/** 是否使用renderTexture和BlurObj*/
		bUseRenderTex 				  = UnityEngine.Application.HasProLicense() && !GameSettings.LowMemoryMode;
		
		// The teacher icon name is read once here and becomes the first bundle path that
		// Initialize loads.
		_tracherName                  = CommonData.Instance.GameSettings.GetTrainingTeacherIconName(Game.GameApp.Instance.PlayerTrainingDataKey);
		
		
		//没有摄像头时创建一个摄像头
		if(pAVGCamera == null)
		{
			GameObject cameraObj              = new GameObject("AVGCamera");
			pAVGCamera                        = cameraObj.AddComponent<Camera>();
			// With a render texture, the camera clears to a solid colour inside the texture;
			// without one, only depth is cleared, so the models draw over the existing screen.
			pAVGCamera.clearFlags             = bUseRenderTex ? CameraClearFlags.SolidColor : CameraClearFlags.Depth;
			pAVGCamera.farClipPlane           = 100; 
			pAVGCamera.depth                  = 2; 
			pAVGCamera.fieldOfView            = 30;
			pAVGCamera.farClipPlane           = 5f; 
			pAVGCamera.transform.localPosition= new Vector3(0f, 13f, 14f);
		}
		
		//没有灯光时创建一个灯光对象
		if(pAVGLight == null)
		{
			pAVGLight                         = GameObject.Instantiate(Resources.Load("UILocal/Prefabs/AVGLight")) as GameObject;
			// Parenting the light to the camera keeps it at the camera and lets ShowAVGModel
			// toggle it together with the models.
			pAVGLight.transform.parent        = pAVGCamera.transform;
			pAVGLight.transform.localPosition = Vector3.zero;
		}
        /** 声音相关脚本初始化*/
		//音效初始化
		if (pSounds == null || pSounds.Length == 0)
		{
			// Each sound object is a child of this manager and is registered with the sound
			// manager before use.
			pSounds = new GameSound[2];
			
			const uint kNum = 2;
			for (uint i = 0; i < kNum; ++i)
			{
				GameObject snd = new GameObject("se");
				pSounds[i] = snd.AddComponent<GameSound>();
				
				snd.transform.parent = transform;
				snd.transform.localPosition = Vector3.zero;
				GameSoundManager.Instance.Register(snd);
			}
		}

		//隐藏字幕摄像头
		pAVGCamera.enabled  = false;
	}
	
	void Start()
	{
		
	}
	
	/// <summary>
	/// 执行字幕对象(对话框管理对象)初始化
	/// </summary>
	/// <param name="panel"></param>
	/// <param name="icons"></param>
	public void Initialize(GameObject panel, List<string> icons)
	{
		this.panel = panel;
	
		// Resetting here makes a new Initialize call hold back displays until its own load ends.
		_assetLoadOK = false;
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadError = _LoadIconAssetErroe;
		listener.onLoadComplete = _LoadIconAssetComplete;

		const string path = "Texture/Icon/";
		List<string> assetBundles = new List<string>();
		// The teacher icon comes first, then each caller icon, all under Texture/Icon/; an empty
		// icons list still loads the teacher icon.
		assetBundles.Add(path + _tracherName);
		for(int i=0; i<icons.Count; ++i)
		{
			assetBundles.Add(path + icons[i]);
		}

		assetModel = new ABAssetModel();
		// Loading runs asynchronously, and whichever callback fires sets _assetLoadOK.
		assetModel.InceptTask(assetBundles, listener, false);
	}

	/// <summary>
	/// 展示字幕
	/// </summary>
	/// <param name="type"></param>
	/// <param name="tipID"></param>
	/// <param name="icon"></param>
	/// <param name="stepData"></param>
	public void DisplayTrainingAVG(AVGType type, int tipID, string icon,PlayerTrainingData stepData)
	{
		// Going through a coroutine lets callers request a display before the icons have loaded.
		StartCoroutine(WaitDisplay(type, tipID, icon,stepData));
	}

	/// <summary>
	/// Polls once per frame until the icons have loaded, then hides or shows. A load error also
	/// ends the wait.
	/// </summary>
	IEnumerator WaitDisplay(AVGType type, int tipID, string icon,PlayerTrainingData stepData)
	{
        /** 等待资源加载完成*/
		while(!_assetLoadOK)
		{
			yield return null;
		}

        /** 执行隐藏字幕*/
		//隐藏字幕
		if(type == AVGType.NonDisplay)
		{
			// A hide request when no caption exists does nothing.
			if (contents != null)
			{
				FakeHiding();
			}
		}
        /** 执行显示字幕*/
		else
		{

            /** 创建字幕开关*/
			//没有字幕控件则创建
			if(contents == null)
			{
				// The UI is built once per show cycle; FakeHiding destroys it and nulls contents,
				// so it is rebuilt afterwards.
				SetupUIWidget(); //创建字幕UI开关
			}
            /** 显示字幕*/
			ShowAVG(type, tipID, icon);
			
			ShowAVGModel(stepData);
		}
	}
	
	/// <summary>
	/// 创建UI字幕
	/// </summary>
	void SetupUIWidget()
	{
        /** 创建字幕层(总开关)*/
		contents 					 = NGUITools.AddChild(panel);
		// The dialog and its click area are added under this root, so destroying it removes the
		// whole caption.
		contents.name                = "TrainingAVGContents";
		contents.transform.localPosition = new Vector3();
		
        /** 对话内容字幕层(内容,黑色阴影)*/
		avgDialog 			 		 = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/AVGDialog") as GameObject);
		// A panel depth of 55 draws the dialog above NGUI panels with lower depth.
		avgDialog.GetComponent<UIPanel>().depth = 55;

        /** 设置字幕与老师模型层的碰撞层*/
		//avgDialog需要在字幕上碰撞
		foreach(Transform trans in avgDialog.GetComponentsInChildren<Transform>())
		{
			// Puts every object of the dialog on the Default layer, whatever layers the prefab
			// used.
			trans.gameObject.layer = LayerMask.NameToLayer("Default");
		}

        /** 添加Box碰撞到点击区域中*/
		BoxCollider collider    = AVGRenderTex.gameObject.AddComponent<BoxCollider>();
		// The render texture widget doubles as the click area: the box collider covers 1136 by 768
		// units, and a click there is routed to OnScreenBtnClick.
		collider.size           = new Vector3(1136, 768, 1);		
        /** 将点击区域注册为引导按钮*/
		MainUIGeneral.AddCourseButton(AVGRenderTex.gameObject,"TrainingAVG","Screen");
        /** 绑定点击事件,点击后执行本脚本OnScreenBtnClick功能*/
		MainUIGeneral.AddUIButtonMessage(AVGRenderTex.gameObject, gameObject, "OnScreenBtnClick", UIButtonMessage.Trigger.OnClick);		
	}

	/// <summary>
	/// 创建字幕文本
	/// </summary>
	/// <param name="type"></param>
	/// <param name="tipID"></param>
	/// <param name="icon"></param>
	void ShowAVG(AVGType type, int tipID, string icon)
	{
		// Replacing the typewriter rather than reusing it restarts the typing for every caption;
		// eventListener is the object that receives OnTypewriterDone.
		TypewriterEffectEx comp = AVGContent.gameObject.GetComponent<TypewriterEffectEx>();
		if(comp != null)
		{
			Destroy(comp);
		}
		comp = AVGContent.gameObject.AddComponent<TypewriterEffectEx>();
		comp.eventListener = this.gameObject;
 		comp.FinalText=MainUIGeneral.FormatString(tipID);
		// The icon texture comes from the loaded bundles; the icon object is hidden when the name
		// is empty or "0".
		AVGIcon.mainTexture = assetModel.GetAsset(icon) as Texture;
		AVGIcon.gameObject.SetActive(!(string.IsNullOrEmpty(icon) || icon=="0"));

		// Both lists are indexed by AVGType. For example, Top (2) puts the dialog at (-8, 234) and
		// the text at (-300, 20.79). The zero entries for NonDisplay go unused because WaitDisplay
		// never calls ShowAVG for it.
		List<Vector3> DialogPos = new List<Vector3>();
		DialogPos.Add(Vector3.zero);
		DialogPos.Add(new Vector3(-8, -245, 0));
		DialogPos.Add(new Vector3(-8, 234, 0));
		DialogPos.Add(new Vector3(-8, -245, 0));

		List<Vector3> ContentPos = new List<Vector3>();
		ContentPos.Add(Vector3.zero);
		ContentPos.Add(new Vector3(-300, 20.79f, -1));
		ContentPos.Add(new Vector3(-300, 20.79f, -1));
		ContentPos.Add(new Vector3(-370, 20.79f, -1));

		avgDialog.transform.localPosition = DialogPos[(int)type];
		AVGContent.transform.localPosition = ContentPos[(int)type];

		contentDisplayed = false;
	}

	/// <summary>
	/// Syncs the two side models with the step data, rebuilding a side whose name changed and
	/// reinitialising one that did not. It then plays the step sounds, creates the render texture
	/// on first use, and turns the camera, light and blur on or off depending on whether any model
	/// exists.
	/// </summary>
	void ShowAVGModel(PlayerTrainingData stepData)
	{
		bool _blurBackground = stepData.m_bBlurBackground;
		
		string leftModelName 			= stepData.m_iLeftModelName;
		string rightModelName 			= stepData.m_iRightModelName;
		string leftMotionName 			= stepData.m_iLeftMotionName;
		string rightMotionName 		    = stepData.m_iRightMotionName;

		int leftModelTid                = stepData.m_iLeftTID;
		int rightModelTid               = stepData.m_iRightTID;

		string leftModelSfx          	= stepData.m_sLeftSfxName;
		string rightModelSfx            = stepData.m_sRightSfxName;

		string leftModelSound 			= stepData.m_sLeftModelSound;
		string rightModelSound 		    = stepData.m_sRightModelSound;

		string leftFace                 = stepData.m_sLeftMotionFace;
		string rightFace                = stepData.m_sRightMotionFace;

	
		//角色模型控制
		bool bForceReCreateLeftModel    = false;
		bool bForceReCreateRightModel   = false;
		//当前需求显示模型与已创建的不一致时，删除原有对象
		if(leftModelName != iLeftModelName)
		{
			if (pLeftModel != null)
			{
				Destroy(pLeftModel);
				pLeftModel             = null;
				bForceReCreateLeftModel= true;
			}
			iLeftModelName             = leftModelName;
		}

		//当前需求显示模型与已创建的不一致时，删除原有对象
		if(rightModelName != iRightModelName)
		{
			if (pRightModel != null)
			{
				Destroy(pRightModel);
				pRightModel            = null;
				bForceReCreateRightModel=true;
			}
			iRightModelName            = rightModelName;
		}
		
		//模型不存在则加载
        /** 加载原始左侧模型*/
		if(pLeftModel  == null || bForceReCreateLeftModel)
		{
			UnityEngine.Object modelPrefab  = Resources.Load("Model/" + leftModelName);
			// A missing prefab leaves the force flag true, which counts this side as having no
			// model when bNoModels is worked out below.
			if (modelPrefab != null)
			{
				Vector3 pos  = new Vector3(-0.35f, -0.45f, 1.45f);
				Vector3 rot  = new Vector3(0f, 140, 0);
				Vector3 scale = new Vector3(1.8f, 1.8f, 1.8f);
				// An AVGAngleTable entry for the model TID replaces the default position, rotation
				// and scale.
				if(CommonData.Instance.AVGAngleTable.Data.ContainsKey(leftModelTid))
				{
					AVGAngleEntry data = CommonData.Instance.AVGAngleTable.Data[leftModelTid];
					pos = data.m_AVGAngleMsg.m_vPos;
					rot = data.m_AVGAngleMsg.m_vRot;
					scale = data.m_AVGAngleMsg.m_vScale;
				}
				
				GameObject model_pb			= GameObject.Instantiate(modelPrefab) as GameObject;
                /** 将老师物体设置到摄像头下的空内容下*/
				pLeftModel = new GameObject("Model");
				pLeftModel.transform.parent = pAVGCamera.transform;
				pLeftModel.transform.localPosition = pos;
				pLeftModel.transform.localEulerAngles = rot;
				pLeftModel.transform.localScale = scale;
                /** 将老师预制体添加到空模型的预制体下*/
				model_pb.transform.parent = pLeftModel.transform;
				model_pb.transform.localPosition = Vector3.zero;
				model_pb.transform.localEulerAngles = Vector3.zero;
				model_pb.transform.localScale = Vector3.one;
				
                /** 添加老师模型脚本,用于设置老师动画和表情*/
				AvgCharacter cpt = model_pb.AddComponent<AvgCharacter>();
				cpt.Init(leftMotionName, leftModelSfx, leftModelSound, leftFace);
				
				bForceReCreateLeftModel  = false;
			}
			else
			{
				bForceReCreateLeftModel  = true;
			}
		}
		else
		{
            /** 当需要创建左侧老师但之前已经创建过,则重新赋予老师属性*/
			AvgCharacter cpt         = pLeftModel.GetComponentInChildren<AvgCharacter>();
			if(cpt != null)
			{
				cpt.Init(leftMotionName, leftModelSfx, leftModelSound, leftFace);
			}
		}
		
        /** 重新创建右侧老师,若之创建过已进行初始化*/
		if(pRightModel == null || bForceReCreateRightModel)
		{			
			UnityEngine.Object modelPrefab = Resources.Load("Model/" + rightModelName);
			if (modelPrefab != null)
			{
				GameObject model_pb			= GameObject.Instantiate(modelPrefab) as GameObject;
                /** 生成右边位置点并赋予转角和缩放*/
				Vector3 pos                 = new Vector3(0.35f, -0.45f, 1.45f);
				Vector3 rot                 = new Vector3(0, -140,0);
				Vector3 scale               = new Vector3(1.8f, 1.8f, 1.8f);
				if(CommonData.Instance.AVGAngleTable.Data.ContainsKey(rightModelTid))
				{
					AVGAngleEntry data           = CommonData.Instance.AVGAngleTable.Data[rightModelTid];
					pos                     = data.m_AVGAngleMsg.m_vPos;
					rot                     = data.m_AVGAngleMsg.m_vRot;
					scale                   = data.m_AVGAngleMsg.m_vScale;
				}
				
				pRightModel = new GameObject("Model");
				pRightModel.transform.parent = pAVGCamera.transform;
				pRightModel.transform.localPosition = pos;
				pRightModel.transform.localEulerAngles = rot;
				pRightModel.transform.localScale = scale;
				
                /** 将模型摆放到正确位置*/
				model_pb.transform.parent = pRightModel.transform;
				model_pb.transform.localPosition = Vector3.zero;
				model_pb.transform.localEulerAngles = Vector3.zero;
				model_pb.transform.localScale = Vector3.one;

                /** 初始化老师模型对象*/
				AvgCharacter cpt = model_pb.AddComponent<AvgCharacter>();
				cpt.Init(rightMotionName, rightModelSfx, rightModelSound, rightFace);
				bForceReCreateRightModel = false;
			}
			else
			{
				bForceReCreateRightModel = true;
			}
		}
		else
		{
            /** 重新对之前渲染过的老师模型进行属性初始化*/
			AvgCharacter cpt = pRightModel.GetComponentInChildren<AvgCharacter>();
			if(cpt != null)
			{
				cpt.Init(rightMotionName, rightModelSfx, rightModelSound, rightFace);
			}
		}

        /** 创建对话声音*/
		//第一声为右侧声音
		if(!string.IsNullOrEmpty(rightModelSound)&& pSounds != null && pSounds.Length > 0 && !GameSettings.LowMemoryMode)
		{
			// Each sound is skipped when its name is empty or in low-memory mode.
			GameSoundManager.Instance.Play(pSounds[0],"Sound/SE/"+rightModelSound,false,true);
		}

        /** 引导界面第二声为左侧声音*/
		if(!string.IsNullOrEmpty(leftModelSound)&& pSounds != null && pSounds.Length > 1 && !GameSettings.LowMemoryMode)
		{
			GameSoundManager.Instance.Play(pSounds[1],"Sound/SE/"+leftModelSound,false,true);
		}

        /** 创建材质(类似申请一张画布)*/
		if(pRenderTexture == null && bUseRenderTex)
		{
			// The texture is created once and reused until HideAVGModel destroys it. In low-memory
			// mode it uses quarter resolution, for example 1152x768 becomes 288x192, while the
			// widget still spans the full size.
			Vector2 size               = GetScreenSize();
			Vector2 RTSize             = GameSettings.LowMemoryMode ? size / 4 : size;
            /** 创建材质并设置分辨率*/
			pRenderTexture             = new RenderTexture((int)RTSize.x, (int)RTSize.y, 1, RenderTextureFormat.ARGB32);

            /** 设置材质坐标*/
			AVGRenderTex.SetRect(0, 0, size.x, size.y);
            /** 指向材质*/
			pAVGCamera.targetTexture   = pRenderTexture;
			AVGRenderTex.mainTexture   = pRenderTexture;
		}
        /** 设置字幕前景位置*/
		AVGRenderTex.transform.localPosition = -AVGRenderTex.transform.parent.localPosition + new Vector3(-8, -5, 0);
		
		// A side counts as absent when it was never created or its prefab failed to load; if both
		// sides are absent, the camera and light go off and the widget turns nearly transparent.
		bool bNoModels             = (pLeftModel == null || bForceReCreateLeftModel) && (pRightModel == null || bForceReCreateRightModel);
		
        /** 如果无model则掩藏相机*/
		pAVGCamera.enabled = !bNoModels;
		
		AVGRenderTex.color = bNoModels ? new Color(1, 1, 1, 0.004f) : Color.white;
		
		
		if(avgDialog != null)
		{
			// Blur is only enabled when the step asks for it and the render texture is in use.
			AVGBlur.enabled = _blurBackground && bUseRenderTex;
		}	
		
		pAVGLight.SetActive(!bNoModels);
	}

	/// <summary>
	/// 获取旋转屏幕的宽高
	/// </summary>
	/// <returns></returns>
	public Vector2 GetScreenSize()
	{
		// Converts screen pixels to UI units using the root's activeHeight. For example,
		// activeHeight 768 on a 1536x1024 screen gives a scale of 0.75 and a size of (1152, 768).
		// This needs an object named "UI Root (2D)" carrying a UIRoot.
		UIRoot uiRoot       = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		float scaleW        = uiRoot.activeHeight / (float)Screen.height;
		
		Vector2 size;
		size.x = Mathf.Ceil(Screen.width * scaleW);
		size.y = Mathf.Ceil(Screen.height * scaleW);
		
		return size;
	}
	
	void _LoadIconAssetErroe(int index, string error)
	{
		// An error also releases the wait, so the display goes ahead without that icon.
		Debug.LogWarning("Icon Asset" + _tracherName + "Load error : " + error);
		_assetLoadOK = true;
	}
	
	void _LoadIconAssetComplete(int index)
	{
		_assetLoadOK = true;
	}

	void FakeHiding()
	{
		// Removes the models and render texture, then the whole caption UI; nulling contents makes
		// the next show rebuild it.
		HideAVGModel();

		Destroy(contents);
		CleanUp();
	}

	/// <summary>
	/// 掩藏老师模型
	/// </summary>
	public void HideAVGModel()
	{
		// Emptying the stored names below makes the next show rebuild both sides from their
		// prefabs.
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
		
		iLeftModelName  = string.Empty;
		iRightModelName = string.Empty;
		
		if(avgDialog != null)
		{
			AVGBlur.enabled = false;
		}
		
		if(pRenderTexture != null)
		{
			Destroy(pRenderTexture);
			pRenderTexture = null;
		}
		
		if(pAVGLight != null)
		{
			pAVGLight.SetActive(false);
		}
		
		if(pAVGCamera != null)
		{
			pAVGCamera.enabled = false;
		}
	}
	void CleanUp()
	{
		contents = null;
	}

	void OnScreenBtnClick(GameObject go)
	{
		// A click only advances once the text has finished typing; the CourseButton comes from the
		// object registered in SetupUIWidget.
		if (contentDisplayed)
		{
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		}
	}

	void OnTypewriterDone()
	{
		// Runs when the typewriter on the content label finishes.
		contentDisplayed=true;
	}
}

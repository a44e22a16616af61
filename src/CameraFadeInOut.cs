/*
 * Fades the screen around a scene change, as a singleton created on first Instance access that
 * survives level loads. FadeOut snapshots what every enabled camera currently draws into a
 * temporary render texture, puts it on the mask plane's render material and runs its callback at
 * once. FadeIn shows the plane through a private camera and starts the state machine. Each
 * LateUpdate runs phase 1 (darken), phase 3 (hold black) and phase 2 (clear), then disables the
 * component once the state is back to 0. Timing uses realtimeSinceStartup, so Time.timeScale has
 * no effect on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraFadeInOut : MonoBehaviour
{
    private static CameraFadeInOut _pInstance;

    //数据
    public Material pMaskMaterial;//过渡过程的遮罩材质
    public Material pRenderMaterial;//渲染场景时用的材质

    //组件
    public Camera _pCamera;
    public Renderer _pMaskRenderer;

    //内部数据
    public RenderTexture renderTexture = null;
    public int iFadeState = 0;//0空闲 1淡出阶段 3黑屏阶段 2淡入阶段
	public float fCurTime = 0.0f;
	public static float fadeInDuration = 0.5f;//淡入时间
	public static float fadeOutDuration = 0.5f;//淡出时间
	/// <summary>
	/// This defaults to 0, so unless it is set, the hold phase ends on the first frame whose
	/// elapsed time is above zero.
	/// </summary>
	public static float fadeBlackDuration;//淡出完毕后，再黑屏一段时间
	public List<Renderer> pMaskRenderers = new List<Renderer>();

	/// <summary>
	/// FadeOut and FadeIn both overwrite this field; only the callback stored by FadeIn is invoked,
	/// when phase 2 finishes.
	/// </summary>
	private Action _CallBack = null;

	/// <summary>
	/// The object is kept across level loads, so later scenes reuse the same camera and mask plane.
	/// </summary>
	public static CameraFadeInOut Instance
    {
        get
        {
            if (_pInstance == null)
            {
                GameObject pObj = new GameObject("CameraFadeInOut");
                _pInstance = pObj.AddComponent<CameraFadeInOut>();
                _pInstance.Init();
                UnityEngine.Object.DontDestroyOnLoad(pObj);
            }

            return _pInstance;
        }
    }

    /// <summary>
    /// Each step runs only while its field is unset, so values assigned in the inspector are kept.
    /// The mask plane is parented to _pCamera, so the camera step must come first.
    /// </summary>
    public void Init()
    {
        if (_pCamera == null)
        {
            //检查场景现有最大的depth
            float fMaxDepth = 0.0f;
            Camera[] pCams = FindObjectsOfType(typeof(Camera)) as Camera[];
            if (pCams != null)
            {
                for (int i = 0; i < pCams.Length; i++)
                {
                    if (pCams[i].depth > fMaxDepth)
                    {
                        fMaxDepth = pCams[i].depth;
                    }
                }
            }

            // This places the fade camera just above the deepest existing camera; for example,
            // depths 0 and 2 give 2.1. Because the maximum starts at 0, only negative depths give
            // 0.1.
            fMaxDepth += 0.1f;

            //创建摄影机
            transform.position = new Vector3(10000, 10000, 10000);
            transform.localScale = Vector3.one;

            _pCamera = gameObject.AddComponent<Camera>();
            _pCamera.depth = fMaxDepth;
            _pCamera.clearFlags = CameraClearFlags.Depth;
            _pCamera.enabled = false;
            // Only the Default layer is rendered, so the mask plane is visible only if it is on
            // that layer.
            _pCamera.cullingMask = 1 << LayerMask.NameToLayer("Default");
        }

        if (_pMaskRenderer == null)
        {
            GameObject pObj = Instantiate(Resources.Load("UILocal/Prefabs/Mask Plane")) as GameObject;
            pObj.transform.parent = _pCamera.transform;
            // The plane sits just past the near clip plane, so nothing this camera renders lies in
            // front of it.
            pObj.transform.localPosition = new Vector3(0, 0, _pCamera.nearClipPlane + 0.01f);
            pObj.transform.localScale = new Vector3(100, 1, 100);
            pObj.transform.localEulerAngles = new Vector3(90, 0, 180);
            _pMaskRenderer = pObj.GetComponent<Renderer>();
            _pMaskRenderer.enabled = false;
        }

        if(pMaskMaterial == null)
        {
            // This is a copy, so tint changes made during the clearing phase do not alter the
            // prefab's own material.
            pMaskMaterial = new Material(_pMaskRenderer.sharedMaterial);
        }

        if(pRenderMaterial == null)
        {
            pRenderMaterial = new Material(Shader.Find("IS/CamShader"));
        }
    }

    /// <summary>
    /// These helpers hand a level load to FadeOut, which runs it right after the snapshot is baked;
    /// the fade animation itself waits for FadeIn.
    /// </summary>
    public void ToMainPage()
    {
        FadeOut(() => Application.LoadLevel("MainPage"));
    }

    public void ToFightingPage()
    {
        FadeOut(() => Application.LoadLevel("FightingPage"));
    }

    public void AddFightingPage()
    {
        FadeOut(() => Application.LoadLevelAdditiveAsync("FightingPage"));
    }

    /// <summary>
    /// This sets enabled but not iFadeState, so if no fade is running, the next LateUpdate disables
    /// the component again.
    /// </summary>
    public void FadeOut(Action callback = null)
    {
        _CallBack = callback;
        BakeRenderTexture();

        if(_CallBack != null)
        {
            _CallBack();
        }

        enabled = true;
    }

    /// <summary>
    /// Phase 1 starts from now and draws whatever material the mask currently has; after a bake,
    /// that is the snapshot.
    /// </summary>
    public void FadeIn(Action callback = null)
    {
        _CallBack = callback;
        iFadeState = 1;
        fCurTime = Time.realtimeSinceStartup;
        _pMaskRenderer.enabled = true;
        _pCamera.enabled = true;
        enabled = true;
    }

    //烘培目前的摄影机画面
    public void BakeRenderTexture()
    {
        // The previous snapshot is returned to the pool first, so repeated calls do not hold
        // several textures.
        if (renderTexture != null)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;
        }
        renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
        renderTexture.filterMode = FilterMode.Bilinear;
        GameObject go = GameObject.Find("Blurplane");
        Shader goShader = (null == go) ? null : go.renderer.sharedMaterial.shader;
        // When a Blurplane object exists, its shader is swapped to an upside-down variant for the
        // capture and restored after the cameras have rendered.
        if (Application.HasProLicense() && (bool)go && (bool)go.renderer)
        {
            go.renderer.sharedMaterial.shader = Shader.Find("IS/CamShaderUpSideDown");
        }
        //渲染场景
        Camera[] pCams = FindObjectsOfType(typeof(Camera)) as Camera[];

        if (pCams == null) return;
        List<Camera> pCameraList = new List<Camera>();
        pCameraList.AddRange(pCams);
        // Cameras are sorted by ascending depth, so they draw into the texture in on-screen order,
        // with later ones drawing over earlier ones.
        pCameraList.Sort(delegate(Camera cam1, Camera cam2) {
            return cam1.depth.CompareTo(cam2.depth);
        });
        for (int i = 0; i < pCameraList.Count; i++)
        {
            if (pCameraList[i].enabled == false) continue;
            // CopyFrom also copies the source camera's transform, depth, clear flags and culling
            // mask, which is why LateUpdate restores them. targetTexture is set afterward so the
            // copy does not replace it.
            _pCamera.CopyFrom(pCameraList[i]);
            _pCamera.targetTexture = renderTexture;
            _pCamera.Render();
        }

        // Both texture slots get the snapshot, and the plane switches to this material, so phases
        // 1 and 3 draw it.
        pRenderMaterial.SetTexture("_OriTex", renderTexture);
        pRenderMaterial.SetTexture("_MainTex", renderTexture);
        _pMaskRenderer.sharedMaterial = pRenderMaterial;
        // Clearing the target texture lets the fade camera draw to the screen again.
        _pCamera.targetTexture = null;
        if (Application.HasProLicense() && (bool)go && (bool)go.renderer)
        {
            go.renderer.sharedMaterial.shader = goShader;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Placement and camera settings are reset every frame because baking overwrites them through
    /// CopyFrom; depth is fixed at 10 here, whatever Init chose. The phases run in order, so with
    /// fadeBlackDuration 0, phase 3 is entered and draws black in the same frame that phase 1 ends,
    /// then hands over to phase 2 on the next frame.
    /// </summary>
    void LateUpdate()
    {
        transform.position = new Vector3(10000, 10000, 10000);
        transform.localScale = Vector3.one;

        _pMaskRenderer.transform.localEulerAngles = new Vector3(90, 0, 180);

        _pCamera.depth = 10;
        _pCamera.clearFlags = CameraClearFlags.Depth;
        _pCamera.cullingMask = 1 << LayerMask.NameToLayer("Default");

        UpdateFadeOut();
        UpdateFadeBlack();
        UpdateFadeIn();

        if(iFadeState == 0)
        {
            enabled = false;
        }
    }

    /*渐黑*/
    private void UpdateFadeOut()
    {
        if (iFadeState != 1)
        {
            return;
        }
        float fCurDuration = Time.realtimeSinceStartup - fCurTime;
        // With a 0.5 s duration, 0.25 s in gives fP 0.5, which is half-opaque black. Once the
        // duration is passed, the clock restarts for the hold phase.
        if (fCurDuration > fadeOutDuration)
        {
            fCurTime = Time.realtimeSinceStartup;

            iFadeState = 3;
        }
        else
        {
            float fP = fCurDuration / fadeOutDuration;
            _pMaskRenderer.sharedMaterial.SetColor("_TintColor", new Color(0, 0, 0, fP));
            _pMaskRenderer.sharedMaterial.SetFloat("_FadePortion", fP);
        }
    }

    private void UpdateFadeBlack()
    {
        if (iFadeState != 3)
        {
            return;
        }
        float fCurDuration = Time.realtimeSinceStartup - fCurTime;
        if (fCurDuration > fadeBlackDuration)
        {
            fCurTime = Time.realtimeSinceStartup;
            // Switching back to pMaskMaterial here means the clearing phase draws the plain mask,
            // not the snapshot.
            _pMaskRenderer.sharedMaterial = pMaskMaterial;
            iFadeState = 2;
        }
        else
        {
            _pMaskRenderer.sharedMaterial.SetColor("_TintColor", new Color(0, 0, 0, 1));
            _pMaskRenderer.sharedMaterial.SetFloat("_FadePortion", 1f);
        }
    }

	/*淡入*/
	private void UpdateFadeIn()
	{
		if (iFadeState != 2)
		{
			return;
		}
		float fCurDuration = Time.realtimeSinceStartup - fCurTime;
		if (fCurDuration > fadeInDuration)
	    {
	        _pMaskRenderer.enabled = false;
            _pCamera.enabled = false;
	        iFadeState = 0;

	        // The callback runs with the state already 0 and before the texture is released.
	        if (_CallBack != null)
	        {
	            _CallBack();
	        }

            if (renderTexture != null)
            {
                // The texture came from GetTemporary, so it is released back to the pool.
                RenderTexture.ReleaseTemporary(renderTexture);
                renderTexture = null;
            }
        }
        else
        {
            // For example, 0.1 s into a 0.5 s fade gives alpha 0.8.
            float fP = 1 - fCurDuration / fadeInDuration;
            _pMaskRenderer.sharedMaterial.SetColor("_TintColor", new Color(0, 0, 0, fP));
        }
    }
}

/*
 * Draws a blurred copy of several cameras' output on this object's renderer and fades it in. When
 * OpenBlur is true, LateUpdate calls Blur every frame while bEnable is set. Blur renders the
 * cameras through one hidden camera into a screen-sized texture, shrinks that to quarter size and
 * alternates vertical and horizontal Gaussian passes. It then hands both the sharp and the blurred
 * texture to the renderer's material, and Update raises _FadePortion from 0 to 1 over duration.
 * When OpenBlur is false, Start installs a tinted alpha-blended material and Update only matches
 * renderer.enabled to bEnable. FadeIn and FadeOut set bEnable, and Dirty, also called on enable,
 * resets the fade.
 */
using UnityEngine;

public class BlurBackground : MonoBehaviour {

	/// <summary>
	/// Number of blur passes, alternating vertical and horizontal; with 6 the last pass is
	/// horizontal and writes rtA.
	/// </summary>
	int times = 6;
	/// <summary>
	/// Seconds the fade takes to go from 0 to 1.
	/// </summary>
	private float duration = 0.3f;
	private Material matV = null;
	private Material matH = null;
	private Material matCam = null;
	private Camera _cam;
	RenderTexture rt1;
	RenderTexture rt2;
	
	private Camera _mainCam;
	private Camera _uiCam;
	private Camera _modelCam;
	private Camera _nameCam;
	private Camera _infoModelCam;
	private Camera _sceneCam;

	/// <summary>
	/// Lets the model camera be included even when the top page is not MainPage.
	/// </summary>
	public bool bMessageBox = false;
	
	public bool bEnable = false;
	private bool bReadyToDraw = false;
	private bool bInit = false;
	
	public float _curr = 0;
	/// <summary>
	/// Range 0 to 255; _InitMat divides it by 0x100 (256), so 255 gives about 0.996.
	/// </summary>
	public int alpha = 255;
	private bool _bFade = false;
	private Color _tintColor = new Color(20.0f/255.0f, 20.0f/255.0f, 20.0f/255.0f, 1.0f);
	
	private Vector2 screen = Vector2.zero;
	private bool _bIsPro = false;
	
	/// <summary>
	/// Defaults to false and Awake can only force it false, so the blur path runs only if it is set
	/// true before Start.
	/// </summary>
	public bool OpenBlur{ get;set; }
	// Use this for initialization
	void Awake()
	{
		if(!Application.HasProLicense() || Application.platform == RuntimePlatform.Android)
		{
			OpenBlur = false;
		}
	}
	void Start () {
		if(!OpenBlur)
		{
			// Fallback path: the current instance material is destroyed and replaced by a black
			// Particles/Alpha Blended material at 0.3 alpha, with no blur.
			if(renderer.material)
			{
				Debug.Log("mat name = " + renderer.material.name);
				DestroyImmediate(renderer.material);
			}
			Shader shader = Shader.Find("Particles/Alpha Blended");
			if(shader == null)
				Debug.LogError("failed to find shader");
			renderer.material = new Material(shader);
			renderer.material.name = "FakeBlur";
			renderer.material.SetColor("_TintColor", new Color(0,0,0, 0.3f));	
			bInit = true;
			return;
		}
		if(bInit){return;}
		// The layer is set before anything else so Blur can clear this layer's bit from the UI
		// camera's culling mask, keeping the plane out of its own source image.
		gameObject.layer = LayerMask.NameToLayer("blurplane");
		_InitShaderCam();
		_InitMat();
		_InitCamera();
		screen = new Vector2(Screen.width,Screen.height);

		bInit = true;
	}
	
	/// <summary>
	/// Reuses or creates one hidden camera; it stays disabled so it only draws when Blur calls
	/// Render.
	/// </summary>
	private void _InitShaderCam()
	{
		GameObject go = GameObject.Find("ShaderCameraObject");
		if( go == null )
		{
			go = new GameObject("ShaderCameraObject");
			go.transform.parent = null;
			go.tag = "Untagged";
			_cam = go.AddComponent<Camera>();
			go.hideFlags = HideFlags.HideAndDontSave;
		}
		else
			_cam = go.camera;
		_cam.enabled = false;
	}
	
	
	
	private void _InitMat()
	{
		if(matV == null)
			matV = new Material(Shader.Find("IS/GaussianBlurV"));
		if(matH == null)
			matH = new Material(Shader.Find("IS/GaussianBlurH"));
		if(matCam == null)
			matCam = new Material(Shader.Find("IS/CamShader"));
		
		matCam.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, (float)alpha / 0x100));
		matCam.SetColor("_TintColor", _tintColor);
		if(renderer)
			renderer.sharedMaterial = matCam;
	}
	
	private void _InitCamera()
	{
		// _mainCam is refreshed on every call, while each other camera field is filled only while
		// it is still null.
		_mainCam = Camera.main;

		GameObject go = GameObject.FindWithTag("UICamera");
		if(go && _uiCam == null)
		{
			_uiCam = go.GetComponent<Camera>();
		}
		
		go = GameObject.Find("NameCamera");
		if(go && _nameCam == null)
		{
			_nameCam = go.GetComponent<Camera>();
		}
		
		go = GameObject.Find("InfoModelCamera");
		if(go && _infoModelCam == null)
		{
			_infoModelCam = go.GetComponent<Camera>();
		}
		
		go = GameObject.Find("ModelCamera");
		if(go && _modelCam == null)
		{
			_modelCam = go.GetComponent<Camera>();
		}
		
		go = GameObject.Find("SceneCamera");
		if(go && _sceneCam == null){
			_sceneCam = go.GetComponent<Camera>();
		}
	}
	
	void Update()
	{
		if(!OpenBlur)
		{
			if(renderer && renderer.enabled != bEnable)
				renderer.enabled = bEnable;
			return;
		}
		if(!bInit){ return; }
		
		if(!bEnable) { return; }
		if(!_bFade){ return; }
        float dlTime = Time.deltaTime;

        // A zero delta time, such as when time is paused, is replaced by 0.033 s; with duration
        // 0.3 the fade then finishes in about 10 frames.
        if (dlTime == 0)
        {
            dlTime = 0.033f;
        }

        _curr += dlTime;
		if(_curr > duration){ _curr = duration; }
		float fPortion = _curr / duration;
		if(matCam)
			matCam.SetFloat("_FadePortion", fPortion);
	}

	void LateUpdate()
	{
		if(!OpenBlur)
			return;
		
		if(!bInit){return ;}
		if(!bEnable)
		{
			// Clearing this makes the next Blur call enable the renderer and set _bFade again.
			bReadyToDraw = false;
			return ;
		}
		
		Blur();
	}
	
	void OnDestroy()
	{
		if(!OpenBlur)
			return;
		
		Destroy(renderer.sharedMaterial);
		renderer.sharedMaterial = null;
		if(matCam)
		{
			Destroy(matCam);
			matCam = null;
		}
		if(matV)
		{
			Destroy(matV);
			matV = null;
		}
		if(matH)
		{
			Destroy(matH);
			matH = null;
		}
		if(rt1 != null)
		{
			RenderTexture.ReleaseTemporary(rt1);
			rt1 = null;
		}
		if(rt2 != null)
		{
			RenderTexture.ReleaseTemporary(rt2);
			rt2 = null;
		}
        MRelease.ClearAllObjectPoint(this);
	}
	
	void OnEnable() 
	{
		Dirty();
	}	
	
	void OnDisable() 
	{
		if(!OpenBlur)
		{
			return;
		}
		if(!bInit) { return; }
		
		if(rt1 != null)
		{
			RenderTexture.ReleaseTemporary(rt1);
			rt1 = null;
		}
		if(rt2 != null)
		{
			RenderTexture.ReleaseTemporary(rt2);
			rt2 = null;
		}
		if(renderer)
			renderer.enabled = false;
	}	
	
	
	void Blur()
	{
		// Both textures are reallocated every frame. rt1 is quarter size, so 1920x1080 gives
		// 480x270, and rt2 uses the screen size cached in Start.
		if(rt1 != null)
		{
			RenderTexture.ReleaseTemporary(rt1);
			rt1 = null;
		}
		rt1 = RenderTexture.GetTemporary(Screen.width / 4 , Screen.height / 4, 16);
		rt1.filterMode = FilterMode.Bilinear;
		
		if(rt2 != null)
		{
			RenderTexture.ReleaseTemporary(rt2);
			rt2 = null;
		}
		rt2 = RenderTexture.GetTemporary((int)screen.x, (int)screen.y, 16);
		rt2.filterMode = FilterMode.Bilinear;
		
		UIPageManager.UIPage _peekpage = null;
		
		if(Application.loadedLevelName != "UpdatePage")
		{
			if(Main.Instance != null && Main.Instance.PageManager != null)
			{
				_peekpage = Main.Instance.PageManager.Peek();
			}
		}
     
		// The cameras draw into the same rt2 in a fixed order (scene, main, UI, info model, model,
		// name), so later ones draw over earlier ones; how they combine depends on the clear flags
		// copied by CopyFrom.
		if(_sceneCam)
		{
			_cam.CopyFrom(_sceneCam);
			_cam.targetTexture = rt2;
			_cam.Render();
		}
        
		if(_mainCam && _mainCam.enabled)
		{
			_cam.CopyFrom(_mainCam);
			_cam.targetTexture = rt2;
			_cam.Render();
		}
		
		if(_uiCam)
		{
			_cam.CopyFrom(_uiCam);
			// `& 31` keeps the shift inside the 32-bit mask before this object's layer bit is
			// removed.
			_cam.cullingMask &= ~(1 << (gameObject.layer & 31));
			_cam.targetTexture = rt2;
			_cam.Render();
		}
        
		// The info model camera is skipped on pages whose name contains "CardInfo", and the name
		// camera is drawn only on those pages.
		if(_infoModelCam && _infoModelCam.enabled && (!_peekpage || !_peekpage.name.Contains("CardInfo")))
		{
			_cam.CopyFrom(_infoModelCam);
			_cam.targetTexture = rt2;
			_cam.Render();
		}
        
		if(_modelCam && _modelCam.enabled && _peekpage)
		{
			if(_peekpage.name == "MainPage" || bMessageBox)
			{
				_cam.CopyFrom(_modelCam);
				_cam.targetTexture = rt2;
				_cam.Render();
			}
		}
        
		if(_nameCam && _nameCam.enabled && _peekpage && _peekpage.name.Contains("CardInfo"))
		{
			_cam.CopyFrom(_nameCam);
			_cam.targetTexture = rt2;
			_cam.Render();
		}

		// setup blur shader parameter
		renderer.sharedMaterial.SetTexture("_OriTex", rt2);

		// rtA and rtB are quarter-size ping-pong buffers; _RT_W and _RT_H give the blur shaders
		// their pixel dimensions.
		RenderTexture rtA = RenderTexture.GetTemporary(Screen.width / 4, Screen.height / 4);
		RenderTexture rtB = RenderTexture.GetTemporary(Screen.width / 4, Screen.height / 4);
		
		matV.SetFloat("_RT_W", rtA.width);
		matV.SetFloat("_RT_H", rtA.height);
		matH.SetFloat("_RT_W", rtA.width);
		matH.SetFloat("_RT_H", rtA.height);

		// Downsamples the full-size capture into rtA before blurring.
		Graphics.Blit (rt2, rtA);
		bool reachFinal = true;
		// An even i blurs rtA into rtB vertically and an odd i blurs rtB into rtA horizontally;
		// reachFinal records which buffer holds the latest result.
		for(int i=0; i<times; ++i)
		{
			// horizontal/vertical blur
			if(i % 2 == 0)
			{
				rtB.DiscardContents();
				Graphics.Blit(rtA, rtB, matV);
				reachFinal = true;
			}
			else
			{
				rtA.DiscardContents();
				Graphics.Blit(rtB, rtA, matH);
				reachFinal = false;
			}
		}
		
		// Assert a terminal rendering from last iteration
		rt1.DiscardContents();
		// The result is copied into rt1 because rtA and rtB are released just below.
		if(reachFinal)
			Graphics.Blit(rtB, rt1);
		else
			Graphics.Blit(rtA, rt1);

		RenderTexture.ReleaseTemporary(rtA);
		RenderTexture.ReleaseTemporary(rtB);
		renderer.sharedMaterial.SetTexture("_MainTex", rt1);

		// Only the first drawn frame after a reset shows the renderer and starts the fade.
		if(!bReadyToDraw)
		{
			bReadyToDraw = true;
			renderer.enabled = true;
			_bFade = true;
		}		
	}
	
	public void FadeIn()
	{
		bEnable = true;	
	}

	public void FadeOut()
	{		
		bEnable = false;
	}

	public void Dirty()
	{
		// Restarts the fade from zero, so the next Blur call shows it again from transparent.
		_curr = 0.0f;
		_bFade = false;
		bReadyToDraw = false;
		
		if(matCam)
			matCam.SetFloat("_FadePortion",0.0f);

		if(rt1 != null)
			rt1.DiscardContents();
	}
}

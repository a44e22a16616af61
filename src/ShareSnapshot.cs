/*
 * Captures the current scene into a shareable image and posts it to Facebook. The component's own
 * button runs SetPowerLevel, which rebuilds the power digits and calls Screenshot five frames
 * later. Screenshot spreads its work over frames 3, 5 and 7: a preview capture, a saved capture
 * with the player card and logo shown, then button wiring and restored layers. OnBtnClick either
 * shares the saved texture, logging in first if needed, or closes the photo. ShareTimeCoolDown
 * counts down a per-account timestamp kept in PlayerPrefs.
 */
using System.Collections;
using Game;
using UnityEngine;

public class ShareSnapshot : MonoBehaviour {
	/// <summary>
	/// Replaced in Start by a disabled camera built at runtime, so it draws only when Render is
	/// called explicitly.
	/// </summary>
	public Camera _pCamera;
	/// <summary>
	/// Temporary render texture owned by this component; it is released before each new one is
	/// taken.
	/// </summary>
	public RenderTexture renderTexture;
	public UITexture Texturetest;

	public ContingentPage contingentPage;
	public ModelLoad modelload;
	public BackPosition backpostion;
	public GameObject EnterBtn;
	public GameObject BackBtn;
	public UILabel EnterLabel;
	public UILabel LoadTime;
	public UISprite pow_1,pow_2,pow_3,pow_4,pow_5,pow_6,PowerSprite;
	public GameObject PowerParantObj;
	/// <summary>
	/// Digit sprites created by SetPowerLevel; they are destroyed and the list rebuilt on each
	/// call.
	/// </summary>
	private System.Collections.Generic.List<GameObject> powerparant;
	private GameObject Tip;
	/// <summary>
	/// File name under Application.persistentDataPath that the frame-5 capture is written to as
	/// PNG.
	/// </summary>
	string Name = "temp.png";
	/// <summary>
	/// Texture from the frame-5 capture, which is the one handed to SharePic.
	/// </summary>
	Texture2D shotTexture;

	/// <summary>
	/// Sprite names indexed by one decimal digit, 0 to 9, so a digit value selects its sprite
	/// directly.
	/// </summary>
	string[] NumberID = {"kf_n1_t020_0","kf_n1_t020_1","kf_n1_t020_2","kf_n1_t020_3","kf_n1_t020_4","kf_n1_t020_5","kf_n1_t020_6","kf_n1_t020_7","kf_n1_t020_8","kf_n1_t020_9"};

	/// <summary>
	/// Per-account PlayerPrefs value under the key "{AccountID}_TextureTime", defaulting to "0".
	/// ShareTimeCoolDown treats "0" as no cooldown and any other value as a timestamp. The setter
	/// writes only when LoginPage.portalAccountId is nonzero.
	/// </summary>
	public static string GetTextureTime {
		get {
			return PlayerPrefs.GetString (string.Format ("{0}_TextureTime", Game.GameApp.Instance.SelfData.AccountID), "0");
		}
		set {
			if (LoginPage.portalAccountId != 0) {
				PlayerPrefs.SetString (string.Format ("{0}_TextureTime", Game.GameApp.Instance.SelfData.AccountID), value);
			}
		}
	}

	void Awake() 
	{

	}

	/// <summary>
	/// The IsClickBtn flag stops a second click from scheduling another set of frame callbacks.
	/// Name objects are moved onto the Default layer and delete buttons are hidden before the
	/// captures. Frame 7 puts them back onto PCName and shows them again.
	/// </summary>
	void Screenshot () 
	{
		if (!Game.GameApp.Instance.SelfData.IsClickBtn) {
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();

			PowerSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
			PowerSprite.spriteName = "kf_n1_t018";

			// Frees any texture left from an earlier run before the frame-3 callback allocates a
			// new one.
			if(renderTexture!=null)
			{
				RenderTexture.ReleaseTemporary(renderTexture);
				renderTexture=null;
			}
			if(modelload!=null)
			{
				// Clears the layer of each name object's whole hierarchy, inactive children
				// included, because a child keeps its own layer otherwise.
				for(int i=0;i<modelload.DeleteBtns.Count;i++)
				{
					modelload.DeleteBtns[i].SetActive(false);
				}
				for(var i=0;i<modelload.NameList.Count;i++)
				{
					modelload.NameList[i].layer=LayerMask.NameToLayer("Default");
					Transform[] trans=modelload.NameList[i].GetComponentsInChildren<Transform>(true);
					foreach(Transform t in trans)
					{
						t.gameObject.layer=modelload.NameList[i].layer;
					}
				}
			}
					
			// Frame-3 capture, used as the on-screen preview. It is taken before PlayerCard and
			// logo are activated at the end of this callback.
			CDaemon.CallAfterFrames(3, () => {
				renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
				renderTexture.filterMode = FilterMode.Trilinear;
				
				var pCamraArray = FindObjectsOfType(typeof(Camera)) as Camera[];  
				if(pCamraArray == null)return;
				
				System.Collections.Generic.List<Camera> cameraList = new System.Collections.Generic.List<Camera>();
				cameraList.AddRange(pCamraArray);
				// Ascending depth makes the composite match normal draw order, with lower-depth
				// cameras drawn first and higher ones over them.
				cameraList.Sort((cam1,cam2)=>{return cam1.depth.CompareTo(cam2.depth);});

				for (int i = 0; i < cameraList.Count; i++)
				{  
					if (!cameraList[i].enabled)continue;
					// Cameras named "Camera" or "NameCamera" are left out of the composite.
					if (cameraList[i].name == "Camera")continue;
					if (cameraList[i].name == "NameCamera")continue;


					// Each kept camera's settings are copied into the one hidden camera, which
					// then draws into the shared texture, layering all views into one image.
					_pCamera.CopyFrom(cameraList[i]);
					_pCamera.targetTexture = renderTexture;
					_pCamera.Render();
				}  
				// ReadPixels reads from the active render texture, so this must be set first.
				RenderTexture.active = renderTexture;  
				
				Texture2D jpg = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );  
				jpg.ReadPixels( new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);  
				jpg.Apply();  
				
				byte[] _bytes = jpg.EncodeToPNG();  
				jpg.Compress(false);
				// Positions are at 85% of half the game-screen size. For a height of 1136: 1136 /
				// 2 * 0.85 = 482.8, truncated to 482, so the Enter button sits at y = -482 + 40 =
				// -442.
				EnterBtn.transform.localPosition = new Vector3 (0, -(int)(Main.Instance.GetGameeScreenSize ().y /2 * 0.85f)+40, 0);
				(LoadTime).transform.localPosition = new Vector3 (150, -(int)(Main.Instance.GetGameeScreenSize ().y /2 * 0.85f)+40, 0);
				BackBtn.transform.localPosition = new Vector3 ((int)(Main.Instance.GetGameeScreenSize ().x /2 * 0.85f)-3, (int)(Main.Instance.GetGameeScreenSize ().y /2 * 0.85f)-17, 0);
				EnterLabel.text = CommonData.Instance.TranslatedString (5000803);
				Texturetest.width = (int)Main.Instance.GetGameeScreenSize ().x;
				Texturetest.height = (int)Main.Instance.GetGameeScreenSize ().y;
				// Scaled to 0.85, matching the 85% margins used for the buttons.
				Texturetest.gameObject.transform.localScale = Vector3.one * 0.85f;
				Texturetest.mainTexture=jpg;
			
				backpostion.PlayerCard.SetActive (true);
				backpostion.logo.SetActive (true);
			});

			
			// Frame-5 capture. It runs after PlayerCard and logo were shown at frame 3, so they
			// appear in this image, which is written to disk and kept for sharing. Both are hidden
			// again afterwards.
			CDaemon.CallAfterFrames(5, () => {
				if(renderTexture!=null)RenderTexture.ReleaseTemporary(renderTexture);
				renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
				renderTexture.filterMode = FilterMode.Trilinear;
				
				var pCamraArray = FindObjectsOfType(typeof(Camera)) as Camera[];  
				if(pCamraArray == null)return;
				
				System.Collections.Generic.List<Camera> cameraList = new System.Collections.Generic.List<Camera>();
				cameraList.AddRange(pCamraArray);
				cameraList.Sort((cam1,cam2)=>{return cam1.depth.CompareTo(cam2.depth);});
				
				for (int i = 0; i < cameraList.Count; i++)
				{  
					if (!cameraList[i].enabled)continue;
					if (cameraList[i].name == "Camera")continue;
					if (cameraList[i].name == "NameCamera")continue;
					
					
					_pCamera.CopyFrom(cameraList[i]);
					_pCamera.targetTexture = renderTexture;
					_pCamera.Render();
				}  
				RenderTexture.active = renderTexture;  
				
				Texture2D jpg = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );  
				jpg.ReadPixels( new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);  
				jpg.Apply();  
				
				byte[] _bytes = jpg.EncodeToPNG();  
				jpg.Compress(false);
				
							
				// The path is Application.persistentDataPath + "/" + Name, and the file is
				// overwritten on each capture.
				System.IO.File.WriteAllBytes(Application.persistentDataPath + "/"+Name, _bytes);
				shotTexture = jpg;
				// The photo starts almost invisible at 0.01 scale; frame 7 tweens it up to full
				// size.
				contingentPage.PhotoTexture.transform.localScale = Vector3.one*0.01f;
				contingentPage.PhotoTexture.GetComponent<BlurObj>().enabled=true;
				contingentPage.PhotoTexture.layer=LayerMask.NameToLayer("Default");
				Transform[] trans=contingentPage.PhotoTexture.gameObject.GetComponentsInChildren<Transform>(true);
				foreach(Transform t in trans)
				{
					t.gameObject.layer=contingentPage.PhotoTexture.layer;
				}

				backpostion.PlayerCard.SetActive (false);		
				backpostion.logo.SetActive (false);	
			});
			
			// Frame 7 finishes the sequence by growing the photo in and wiring Enter and Back to
			// OnBtnClick. The onClick lists are cleared first, so repeated captures do not add
			// duplicate handlers.
			CDaemon.CallAfterFrames(7, () => {


				EnterLabel.text = CommonData.Instance.TranslatedString (5000803);
				TweenScale.Begin (contingentPage.PhotoTexture, 0.2f, Vector3.one);

				UIButton enter = EnterBtn.GetComponent<UIButton> ();
				enter.onClick.Clear ();
				EventDelegate.Add (enter.onClick, OnBtnClick);
				// The button sprite and outline colour follow the stored cooldown: "0" means no
				// cooldown is running.
				if (GetTextureTime == "0") {
					EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5066420);
					EnterBtn.GetComponentInChildren<UILabel> ().effectColor = new Color (0, 0.39607844f, 0.13333334f, 1);
					enter.normalSprite = enter.hoverSprite = enter.disabledSprite = enter.pressedSprite = "kf_n1_p013";
				
				} else {
					EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5066420);
					EnterBtn.GetComponentInChildren<UILabel> ().effectColor = new Color (0, 0, 0, 1);
					enter.normalSprite = enter.hoverSprite = enter.disabledSprite = enter.pressedSprite = "kf_n1_p015_3";
				}

				// The label text set above is replaced here according to Facebook login state and
				// whether an FBId is known.
				if (CDaemon<FacebookMediator>.Instance.IsFBLogin ) {
					if (Game.GameApp.Instance.SelfData.FBId != string.Empty || Game.GameApp.Instance.SelfData.FBId != string.Empty) {
						EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5066420);
					} else {
						EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5069502);
					}
				}else {
					EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5069502);
				}

				UIButton back = BackBtn.GetComponent<UIButton> ();
				back.onClick.Clear ();
				EventDelegate.Add (back.onClick, OnBtnClick);

				if(modelload!=null)
				{
					for(int i=0;i<modelload.DeleteBtns.Count;i++)
					{
						modelload.DeleteBtns[i].SetActive(true);
					}
					
					for(var i=0;i<modelload.NameList.Count;i++)
					{
						modelload.NameList[i].layer=LayerMask.NameToLayer("PCName");
						Transform[] trans=modelload.NameList[i].GetComponentsInChildren<Transform>(true);
						foreach(Transform t in trans)
						{
							t.gameObject.layer=modelload.NameList[i].layer;
						}
					}
				}
			});
		}
	}
	/// <summary>
	/// Adds the tip prefab as a child of the photo and shows the given text on it.
	/// </summary>
	void SetupTeamGroupTip(string info) {
		Tip = NGUITools.AddChild(contingentPage.PhotoTexture.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
		Tip.GetComponent<AllTip>().ShowTip(info);
	}
	/// <summary>
	/// UIButton.current identifies which of the two buttons fired, since both share this handler.
	/// </summary>
	void OnBtnClick () {
		GameObject button = UIButton.current.gameObject;

		if (!Game.GameApp.Instance.SelfData.IsClickBtn) {
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCDBySec ();
			if (button == EnterBtn) {
				// The finish callback is set before any path that can start a share, including the
				// login path that reaches FaceBookSharePic.
				CDaemon<FacebookMediator>.Instance.OnSharePicCallBack = OnFacebookSharePicFinish;
				if (CDaemon<FacebookMediator>.Instance.IsFBLogin ) {
					if (Game.GameApp.Instance.SelfData.FBId != string.Empty || Game.GameApp.Instance.SelfData.FBId != string.Empty) {
						CDaemon<FacebookMediator>.Instance.SharePic (shotTexture, string.Empty);
					
						Main.Instance.ShowUILoadingBox("SharePic");
					} else {
						// Without a login or an FBId, a login is started first, and
						// FaceBookSharePic performs the share once it reports back.
						CDaemon<FacebookMediator>.Instance.OnLoginCallBack = FaceBookSharePic;
						CDaemon<FacebookMediator>.Instance.CallFBLogin (true);
					}
				}else {
					CDaemon<FacebookMediator>.Instance.OnLoginCallBack = FaceBookSharePic;
					CDaemon<FacebookMediator>.Instance.CallFBLogin (true);
				}
			} else if (button == BackBtn) {
				// Undoes what frames 3 to 7 set up: the blur is turned off, the photo shrinks to
				// zero, and the card and logo are hidden.
				contingentPage.PhotoTexture.GetComponent<BlurObj>().enabled=false;
				TweenScale.Begin (contingentPage.PhotoTexture, 0.2f, Vector3.zero);
				
				backpostion.PlayerCard.SetActive (false);
				backpostion.logo.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Only LoginState.success continues to the share; every other state is ignored here.
	/// </summary>
	void FaceBookSharePic(FacebookMediator.LoginState state, string msg) {
		if (state == FacebookMediator.LoginState.success) {
			EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5066420);
			CDaemon<FacebookMediator>.Instance.SharePic (shotTexture, string.Empty);
			
			Main.Instance.ShowUILoadingBox("SharePic");
		}
	}
	
	void OnFacebookSharePicFinish(string errorMsg) {
		// Removes the loading box by the same "SharePic" key used when it was shown.
		Main.Instance.RemoveUILoadingBox("SharePic");
		// An empty error string counts as success. Only then is the server notified through
		// ShareSnapMsg.
		if (errorMsg == string.Empty) {
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString (5000031);
			info.infomation = MainUIGeneral.FormatString(5066425);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info, Main.Instance.topFrame.PagePanel, new System.Action[] { null });
			ShareSnapMsg ();
		} else {
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString (5000031);
			info.infomation = MainUIGeneral.FormatString(5066419);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info, Main.Instance.topFrame.PagePanel, new System.Action[] { null });
		}
	}
	
	/// <summary>
	/// A zero ErrorCode needs no action. Any other code shows an error box on this object's
	/// UIPanel.
	/// </summary>
	void ShareSnapMsg() {
		GameApp.Instance.MsgHandler.GetShareSnapShot((msg)=>{
			GetShareSnapShotMsg data = msg as GetShareSnapShotMsg;
			
			if (data.ErrorCode == 0) {
				
			} else {
				UIMessageBoxInfo info = new UIMessageBoxInfo();
				info.title = CommonData.Instance.TranslatedString (5000031);
				info.infomation = MainUIGeneral.FormatString(5000081);
				info.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(info, this.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
			}
		});
	}
	
	/// <summary>
	/// Remaining seconds are the stored timestamp minus ServerTime.TimeStamp. For 125 seconds left,
	/// _second = 5 and _minute = 2, so the label shows "02:05".
	/// </summary>
	IEnumerator ShareTimeCoolDown()
	{
		int CoolTime = 0;
		long times = 0;
		if(GetTextureTime == "0")
		{
			CoolTime = 0;
		}
		else
		{
			times = System.Convert.ToInt64(GetTextureTime);
			// An unparsable stored string makes Convert.ToInt64 throw before the loop begins.
			CoolTime = (int)(times - ServerTime.TimeStamp);
		}	
		do
		{
			if(CoolTime > 0)
			{
				int _timeLeft = CoolTime;
				int _second = _timeLeft % 60;
				int _minute = _timeLeft / 60 % 60;
				try {
					LoadTime.text = CommonData.Instance.TranslatedString (5066424) + string.Format ("{0:00}:{1:00}", _minute, _second);
				}catch {
					yield break;
				}
				yield return new WaitForSeconds(1f);	
				// The remaining time is recomputed from the server clock on each tick rather than
				// counted down locally. The while test then decrements it, so the loop ends once
				// the recomputed value is 0 or less.
				CoolTime = (int)(times - ServerTime.TimeStamp);
			}	
		} while(CoolTime-- > 0);
		// On reaching this point, the stored time is cleared to "0" and the Enter button returns
		// to its no-cooldown look.
		if(CoolTime<=0)
		{
			GetTextureTime = "0";
			LoadTime.text = string.Empty;
			UIButton enter = EnterBtn.GetComponent<UIButton> ();
			EnterBtn.GetComponentInChildren<UILabel> ().text = CommonData.Instance.TranslatedString (5066420);
			EnterBtn.GetComponentInChildren<UILabel> ().effectColor = new Color (0, 0.39607844f, 0.13333334f, 1);
			enter.normalSprite = enter.hoverSprite = enter.disabledSprite = enter.pressedSprite = "kf_n1_p013";
		}		
	}

	void SetPowerLevel()
	{
		if (powerparant != null) {
			for(int i=0;i<powerparant.Count;i++)
			{
				Destroy(powerparant[i]);
			}
			powerparant.Clear ();
			powerparant = null;
		}
		
		powerparant = new System.Collections.Generic.List<GameObject>();
		
		// Digits are split off from the right. For 305: 5, then 0, then 3. The loop bound len
		// grows by one while a digit remains, giving three sprites. A power of 0 yields a single
		// "0" sprite.
		int powerLeft = FightingFormula.CardGroupPower(Game.GameApp.Instance.SelfData.CurrentGroupID);
		int len = 1;
		for (int i = 0; i < len; ++i) {
			int value = powerLeft % 10; //取得﹝最右邊的數X
			
			GameObject Pow = NGUITools.AddChild(PowerParantObj, Resources.Load("UILocal/Prefabs/PowerLabel") as GameObject);
			Pow.GetComponent<UISprite>().spriteName = NumberID[value];
			powerparant.Add(Pow);
			
			if(powerLeft/10 >=1)
			{
				powerLeft /= 10;  //把最右邊的數給去掉 (AB/10=A, 傳回來的整數就會把 B 砍掉)
				len++;
			}
		}
		
		// The grid is repositioned now, and the capture waits five frames so the new digit sprites
		// are laid out before it runs.
		PowerParantObj.GetComponent<UIGrid>().repositionNow = true;	
		CDaemon.CallAfterFrames (5,  () => {
			Screenshot();
		});	
	}

	// Use this for initialization
	void 	Start () {
		// Expects a "ContingentPage(Clone)" object to exist; its PhotoTexture is the target of the
		// captures.
		contingentPage=GameObject.Find("ContingentPage(Clone)").GetComponent<ContingentPage>();
		GameObject camera=new GameObject();
		// The helper camera is placed at 999 on each axis, and being disabled it renders only
		// through the explicit Render calls.
		camera.transform.localPosition=Vector3.one*999;
		_pCamera=camera.AddComponent<Camera>();
		_pCamera.enabled=false;
		_pCamera.clearFlags=CameraClearFlags.SolidColor;


		UIButton share = gameObject.GetComponent<UIButton> ();
		share.onClick.Clear ();
		// Clicking this object's own button starts the whole chain: digits, then capture.
		EventDelegate.Add (share.onClick, SetPowerLevel);

		PowerSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
		PowerSprite.spriteName = "kf_n1_t018";

		// Started by name, so it can only be stopped by the same string.
		StartCoroutine ("ShareTimeCoolDown");
	}
	
	void OnDestroy () {
		// The helper camera's GameObject was created unparented in Start, so it is destroyed
		// explicitly along with this component.
		if (_pCamera != null) {
			Destroy(_pCamera.gameObject);
		}
	}

}

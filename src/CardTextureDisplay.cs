/*
 * Shows an animated card reveal page under a given parent for one of six display types: a plain
 * reveal, rank-up, multi-card gacha, surpass, break or wake. Show instantiates the prefab and
 * calls Initialize. Initialize stores the Properties and picks a Start*Display method by type.
 * That method queues figure-texture and effect-prefab paths in a new ABAssetModel, and its
 * OnLoad*AssetFinish callback continues once the assets are loaded. The callbacks spawn the
 * effect, fill its name, star and stat widgets, and chain later steps through Invoke and
 * CDaemon.DelayCall delays. Each chain ends by enabling the screen button, whose OnScreenClick
 * leaves through LeaveFunction. Clicks are gated by the shared SelfData.IsClickBtn flag, and
 * OnDestroy releases the loaded assets and restores the time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardTextureDisplay : UIPageControl
{
	#region Properties Define	
	/// <summary>
	/// Input bundle for Show. Initialize always reads card[0], so card must hold at least one
	/// entry.
	/// </summary>
	public class Properties
	{
		public Game.Card[] card;
		public string backgroundName;
		public DisplayType type;
		/// <summary>
		/// When non-null, the push button is added, OnScreenClick resets Time.timeScale, and
		/// MultiGacha names get " x " plus packs[index] appended, so packs then needs an entry for
		/// every card index shown.
		/// </summary>
		public List<int> packs;
		/// <summary>
		/// Copied into OnClick by Initialize and handed to LeaveFunction when the screen is
		/// clicked.
		/// </summary>
		public UIPageEventHandler OnScreenClick;

		/// <summary>
		/// 底部按鈕演表隱藏，沒加的話底部菜單都會消失
		/// </summary>
		public bool bootomBtnState = true;
	}

	/// <summary>
	/// Chooses which Start*Display flow Initialize runs. Every value except Normal also registers
	/// the screen button as a course button in Start and advances the course step on a screen
	/// click.
	/// </summary>
	public enum DisplayType
	{
		Normal,
		RankUp,
		MultiGacha, 
		Surpass,
		Break,
		Wake,
	}
	#endregion
	

	/// <summary>
	/// Category and button name passed to MainUIGeneral.AddCourseButton in Start.
	/// </summary>
	private string catagory = "TextureDisplay";
	private string btnName = "Screen";
	/// <summary>
	/// Prefix for every effect prefab path loaded through ABAssetModel.
	/// </summary>
	private string sfxPath = "UILocal/SFX/";
	
	/// <summary>
	/// Indexed by the card's Info.Quality, so Quality must lie in 0..5. Qualities 4 and 5 load the
	/// same effect prefab.
	/// </summary>
	private string[] textureSFX=new string[]{
		"care_show_white",	
		"care_show_green",
		"care_show_blue",
		"care_show_purple",
		"care_show_gold",
		"care_show_gold"
	};
	
	/// <summary>
	/// Used instead of textureSFX when CommonData.lang is EN. Index 0 names the same prefab in both
	/// languages.
	/// </summary>
	private string[] textureSFX_en=new string[]{
		"care_show_white",	
		"care_show_green_en",
		"care_show_blue_en",
		"care_show_purple_en",
		"care_show_gold_en",
		"care_show_gold_en"
	};
	/// <summary>
	/// Parent child in the reveal effect that holds the texture slots below; it is hidden as a
	/// whole when the card has a 3D model.
	/// </summary>
	private string textureParentName="care_show";
	/// <summary>
	/// Child names under textureParentName that StartNormalDisplay(int) and StartBreakDisplay(int)
	/// fill with the current figure texture.
	/// </summary>
	private string[] textureObjsName=new string[]{
		"care_1",
		"care_2",
		"care_3",
		"care_once"
	};
	
	/// <summary>
	/// Rank-up effect prefabs, indexed by the quality of the next rank rather than the current one.
	/// </summary>
	private string[] rankUpSFX=new string[]{
		"care_evolution_white",	
		"care_evolution_green",
		"care_evolution_blue",
		"care_evolution_purple",
		"care_evolution_gold",
		"care_evolution_gold"
	};
	/// <summary>
	/// Children walked in this order from the rank-up effect root (Content, then center_rotation,
	/// then care01) to reach the node holding the figure texture and the material slots.
	/// </summary>
	private string[] ruSFXParents=new string[]{
		"Content",
		"center_rotation",
		"care01"
	};
	private string ruTextureName="care_01";
	/// <summary>
	/// Six material slot names. Slot i receives rankUpData.Materials[i] in
	/// AddRankUpMaterialCardButton.
	/// </summary>
	private string[] ruCBParentsName=new string[]{
		"Plane01",
		"Plane02",
		"Plane03",
		"Plane04",
		"Plane05",
		"Plane06"
	};
	
	/// <summary>
	/// Rank-up timeline in seconds after the assets load: material slots are hidden at 3,
	/// RankUpSFXFinish runs at 3.5, the skill button appears at 4.1 and the talk show starts at
	/// 4.5.
	/// </summary>
	private float cbDestroyTime=3f;
	private float rankUpSFXTime=3.5f;
	/// <summary>
	/// Scale and rotation applied to every material CardButton spawned into a slot.
	/// </summary>
	private Vector3 rankUpCBSize=new Vector3(0.1f,0.1f,1f);
	private Vector3 rankUpCBRotate=new Vector3(90f,0f,0f);
	
	/// <summary>
	/// 3D character created by LoadModle. Each LoadModle call destroys and replaces it, and it is
	/// destroyed whenever a reveal falls back to the flat texture.
	/// </summary>
	GameObject model;
	public GameObject cardTexture;
	public GameObject background;
	public GameObject button;
	public GameObject cardButtonPref;
	public GameObject pushButton;
	public GameObject NewSkill;
	public GameObject SkillUp;
	public GameObject NewSkillBtn;
	
	public UITexture NewSkillIcon;
	public UILabel NewSkillName;
	
	Properties prop = null;
	/// <summary>
	/// Figure texture of the card currently being revealed; it is set before the texture slots are
	/// filled.
	/// </summary>
	Texture textureTemp;
	UIPageEventHandler OnClick;
	List<Texture> multiTexture;
	/// <summary>
	/// Live instance of the current reveal effect. It is destroyed before each new reveal, and
	/// OnShowRankUpJumpUpLabelClick searches it for sword effects and the label anchor.
	/// </summary>
	GameObject n_sfx;
	TopFrame topframe;
	
	/// <summary>
	/// Starts as an empty card. RankUpSFXFinish replaces it with the pre-rank-up card, and its
	/// SurpassTimes is then added to the star count of the new card.
	/// </summary>
	Game.Card rankUpCard=new Game.Card();
	Camera uiCamera;
	/// <summary>
	/// Every path queued by any Start*Display call.
	/// </summary>
	List<string> assetLoadingList; 
	
	/// <summary>
	/// Rank-up table row for card[0]'s InfoID. GetRankUpValue reads its next-rank ID.
	/// </summary>
	Game.RankupData rankUpData;
	/// <summary>
	/// Same object as the original card[0]. RankUpSFXFinish replaces the array element rather than
	/// mutating this object, so it keeps the stats from before the rank-up.
	/// </summary>
	Game.Card BFRankUpCard;
	/// <summary>
	/// Material slot objects: six for rank-up, one for surpass and wake. HideAllMaterialSFXObj
	/// deactivates them.
	/// </summary>
	List<GameObject> ruCBParents;
	GameObject rankUpSFXObj;
	/// <summary>
	/// Set by StartNormalDisplay(int) and StartBreakDisplay(int). OnShowBreakJumpUpLabelClick looks
	/// up the label anchor and gold sword under it.
	/// </summary>
	GameObject careShowSFXObj;
	/// <summary>
	/// Spawned effect for both the surpass and wake flows. PlaytakeCrySound and
	/// OnShowSurpassJumpUpLabelClick search under its Content child.
	/// </summary>
	GameObject surpassSFXObj;
	/// <summary>
	/// Reapplied to Time.timeScale at most display steps. It stays 1 until OnPushClick raises it to
	/// 2, and OnDestroy resets the global time scale to 1.
	/// </summary>
	float setTimeScale=1f;
	/// <summary>
	/// True from the moment a talk show is scheduled until it starts. OnScreenClick ignores clicks
	/// while this is set or while TalkShowSystem is playing.
	/// </summary>
	bool bWaitTalkShow = false;
	
	/// <summary>
	/// Static flag, set true by Show and cleared in OnDestroy.
	/// </summary>
	public static bool IsOpenBox=false;
	ABAssetModel assetModel;
	
	/// <summary>
	/// Only read here in OnDestroy, which restores the top frame bar when it is below 1.
	/// </summary>
	public int showedCount;
	GameObject CardInfoLabel;
	/// <summary>
	/// Index of the next card PlayMultiTexture will reveal in the MultiGacha flow.
	/// </summary>
	int textureIndex;
	/// <summary>
	/// Loads the prefab from Resources, adds it under parent and runs Initialize before returning.
	/// Start runs later, after prop has been set, which matters because Start reads prop.type.
	/// </summary>
	public static CardTextureDisplay Show(GameObject parent, Vector3 localPosition, Properties properties)
	{
		
		CardTextureDisplay display = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardTextureDisplay")as GameObject).GetComponent<CardTextureDisplay>();
		display.transform.localPosition = localPosition;
		display.Initialize(properties);
		IsOpenBox=true;
		return display;
	}
	
	void Awake()
	{
		
	}
	/// <summary>
	/// Finishes setup once the object is live. The push button is hidden during a course step, and
	/// the info model camera is switched to full screen. Its z offset depends on height/width: a
	/// 1024x768 view gives 0.75 and -330, while 1920x1080 gives 0.5625 and -290.
	/// </summary>
	void Start()
	{
     	if(CourseManager.Step != string.Empty) {
     		pushButton.SetActive(false);
     	}  
		topframe =	Main.Instance.topFrame;
		topframe.HidTopFrameBar(true);
		
		
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
		topframe.infomodelcamera.enabled = true;
		topframe.infomodelcamera.rect = new Rect(0, 0, 1, 1);	
		var screenRatio =  (((float)uiCamera.pixelHeight)/((float)uiCamera.pixelWidth));
		if (screenRatio > 0.7f) 
		{
			topframe.infomodelcamera.transform.localPosition = new Vector3(0, 0, -330);	
		}
		else
		{
			topframe.infomodelcamera.transform.localPosition = new Vector3(0, 0, -290);	
		}
		
		// When shown under NameInputContents the bottom buttons are left alone, matching the
		// branch in OnScreenClick that skips restoring them.
		if(gameObject.transform.parent.name != "NameInputContents") {
			Main.Instance.HideBottomButtons(true);
		}
		if(prop.type != DisplayType.Normal) {
			MainUIGeneral.AddCourseButton(button, catagory, btnName);
		}
	}
	
	/// <summary>
	/// Final step of every flow. It hides NewSkillBtn, enables the screen button and binds Escape
	/// to it; each call adds another KeyBindButton component.
	/// </summary>
	void AddButtonMessage()
	{
		if(NewSkillBtn!=null)
		{
			NewSkillBtn.SetActive(false);
		}
		if(button != null) {
			button.SetActive(true);
			KeyBindButton kbb = button.AddComponent<KeyBindButton>();
			kbb.Initialize(gameObject, KeyCode.Escape);
		}		
	}
	
	/// <summary>
	/// The ButtonMessageTo* methods share one pattern: hide the screen button, show NewSkillBtn
	/// with its collider on, and point its UIButtonMessage at a different handler. One button
	/// object thus steps the player through NewSkill, SkillUp and the stat labels.
	/// </summary>
	void ButtonMessageToShowNewSkill()
	{
		if(NewSkillBtn!=null)
		{
			if(button != null) {
				button.SetActive(false);
			}
			NewSkillBtn.SetActive(true);
			NewSkillBtn.GetComponent<BoxCollider>().enabled = true;
			if(NewSkillBtn.GetComponent<UIButtonMessage>()==null)
			{
				NewSkillBtn.AddComponent<UIButtonMessage>();	
			}
				NewSkillBtn.GetComponent<UIButtonMessage>().target=gameObject;
				NewSkillBtn.GetComponent<UIButtonMessage>().functionName="OnShowNewSkillClick";
		}
	}
	
	/// <summary>
	/// Rewires NewSkillBtn to OnShowSkillUpClick.
	/// </summary>
	void ButtonMessageToShowSkillUp()
	{
		if(NewSkillBtn!=null)
		{
			if(button != null) {
				button.SetActive(false);
			}
			NewSkillBtn.SetActive(true);
			NewSkillBtn.GetComponent<BoxCollider>().enabled = true;
			if(NewSkillBtn.GetComponent<UIButtonMessage>()==null)
			{
				NewSkillBtn.AddComponent<UIButtonMessage>();	
			}
				NewSkillBtn.GetComponent<UIButtonMessage>().target=gameObject;
				NewSkillBtn.GetComponent<UIButtonMessage>().functionName="OnShowSkillUpClick";
		}
	}
	
	/// <summary>
	/// Rewires NewSkillBtn to OnShowRankUpJumpUpLabelClick.
	/// </summary>
	void ButtonMessageToShowJumpUpLabel()
	{
		if(NewSkillBtn!=null)
		{
			if(button != null) {
				button.SetActive(false);
			}
			NewSkillBtn.SetActive(true);
			NewSkillBtn.GetComponent<BoxCollider>().enabled = true;
			if(NewSkillBtn.GetComponent<UIButtonMessage>()==null)
			{
				NewSkillBtn.AddComponent<UIButtonMessage>();	
			}
				NewSkillBtn.GetComponent<UIButtonMessage>().target=gameObject;
				NewSkillBtn.GetComponent<UIButtonMessage>().functionName="OnShowRankUpJumpUpLabelClick";
		}
	}
	
	/// <summary>
	/// Rewires NewSkillBtn to OnShowSurpassJumpUpLabelClick.
	/// </summary>
	void ButtonMessageToShowSurpassJumpUpLabel()
	{
		if(NewSkillBtn!=null)
		{
			if(button != null) {
				button.SetActive(false);
			}
			NewSkillBtn.SetActive(true);
			NewSkillBtn.GetComponent<BoxCollider>().enabled = true;
			if(NewSkillBtn.GetComponent<UIButtonMessage>()==null)
			{
				NewSkillBtn.AddComponent<UIButtonMessage>();	
			}
				NewSkillBtn.GetComponent<UIButtonMessage>().target=gameObject;
				NewSkillBtn.GetComponent<UIButtonMessage>().functionName="OnShowSurpassJumpUpLabelClick";
		}
	}
	
	/// <summary>
	/// Rewires NewSkillBtn to OnShowBreakJumpUpLabelClick.
	/// </summary>
	void ButtonMessageToShowBreakJumpUpLabel()
	{
		if(NewSkillBtn!=null)
		{
			if(button != null) {
				button.SetActive(false);
			}
			NewSkillBtn.SetActive(true);
			NewSkillBtn.GetComponent<BoxCollider>().enabled = true;
			if(NewSkillBtn.GetComponent<UIButtonMessage>()==null)
			{
				NewSkillBtn.AddComponent<UIButtonMessage>();	
			}
				NewSkillBtn.GetComponent<UIButtonMessage>().target=gameObject;
				NewSkillBtn.GetComponent<UIButtonMessage>().functionName="OnShowBreakJumpUpLabelClick";
		}
	}
	
	
	
	void DefaultBtnClick()
	{
		Debug.Log("DefaultBtn Clicked");
	}

	
	/// <summary>
	/// Ignored while SelfData.IsClickBtn is set; otherwise it sets the flag and calls
	/// BtnClickCDBySec. The NewSkill panel's first child then slides from x=1500 to 0, and 0.4 s
	/// later the button is rewired to the SkillUp step.
	/// </summary>
	void OnShowNewSkillClick()
	{
		Debug.Log("Button_1 Clicked");
		if(!Game.GameApp.Instance.SelfData.IsClickBtn ){//鎖住按鈕功能，當進入按鈕狀態後，修改為pass
			Game.GameApp.Instance.SelfData.IsClickBtn  = true;
			Main.Instance.BtnClickCDBySec();
			
		NewSkill.SetActive(true);
		NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().from=new Vector3(1500f,0f,0f);
		NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().to=new Vector3(0f,0f,0f);
		NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().ResetToBeginning();
		NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().Play();
		
		Invoke("ButtonMessageToShowSkillUp",0.4f);
		}
	}
	
	/// <summary>
	/// Slides NewSkill out to x=-1500 and deactivates it after 0.3 s, then slides SkillUp in from
	/// 1500. The wake flow ends here with the screen button, while rank-up goes on to the stat
	/// labels.
	/// </summary>
	void OnShowSkillUpClick()
	{
		Debug.Log("Button_1 Clicked");
		if(!Game.GameApp.Instance.SelfData.IsClickBtn ){//鎖住按鈕功能，當進入按鈕狀態後，修改為pass
			Game.GameApp.Instance.SelfData.IsClickBtn  = true;
			
			Main.Instance.BtnClickCDBySec();
			if(NewSkill.activeSelf)
			{
			NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().from=new Vector3(0f,0f,0f);
			NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().to=new Vector3(-1500f,0f,0f);
			NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().ResetToBeginning();
			NewSkill.transform.GetChild(0).GetComponent<TweenPosition>().Play();
			CDaemon.DelayCall(0.3f,()=>{NewSkill.SetActive(false);});
			}
			
			SkillUp.SetActive(true);
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().from=new Vector3(1500f,0f,0f);
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().to=new Vector3(0f,0f,0f);
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().ResetToBeginning();
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().Play();
			
			if(prop.type != CardTextureDisplay.DisplayType.Wake) {
				Invoke("ButtonMessageToShowJumpUpLabel",0.4f);
			} else {
				Invoke("AddButtonMessage",0.4f);
			}
		}
	}
	
	/// <summary>
	/// Slides SkillUp out, then after 0.4 s spawns four labels 0.25 s apart showing
	/// GetRankUpValue's differences in its order. The card info label appears at 1.4 s and the
	/// screen button at 2 s.
	/// </summary>
	void OnShowRankUpJumpUpLabelClick()
	{
		Debug.Log("Button_1 Clicked");
		if(!Game.GameApp.Instance.SelfData.IsClickBtn ){//鎖住按鈕功能，當進入按鈕狀態後，修改為pass
			Game.GameApp.Instance.SelfData.IsClickBtn  = true;
			
			Main.Instance.BtnClickCDBySec();
			
			if(SkillUp.activeSelf)
			{
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().from=new Vector3(0f,0f,0f);
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().to=new Vector3(-1500f,0f,0f);
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().ResetToBeginning();
			SkillUp.transform.GetChild(0).GetComponent<TweenPosition>().Play();
			CDaemon.DelayCall(0.3f,()=>{SkillUp.SetActive(false);});
			}
			
		CDaemon.DelayCall(0.4f,()=>
		{
			// The else-if chain hides only the first sword effect found, checking green, blue,
			// purple and gold in that order.
			if(n_sfx.transform.FindChild("care_sword_green")!=null)n_sfx.transform.FindChild("care_sword_green").gameObject.SetActive(false);
			else if(n_sfx.transform.FindChild("care_sword_blue")!=null)n_sfx.transform.FindChild("care_sword_blue").gameObject.SetActive(false);
			else if(n_sfx.transform.FindChild("care_sword_purple")!=null)n_sfx.transform.FindChild("care_sword_purple").gameObject.SetActive(false);
			else if(n_sfx.transform.FindChild("care_sword_gold")!=null)n_sfx.transform.FindChild("care_sword_gold").gameObject.SetActive(false);
			
			GameObject JumpUpLabel = Resources.Load("UILocal/Prefabs/UpgradeJumpUpLabel") as GameObject;
			int[] nValue=GetRankUpValue();
			GameObject labelParent=n_sfx.transform.FindChild("JumpUpLabelPos").gameObject;
			
			GameObject JumpUpLabelSUM=NGUITools.AddChild(labelParent,JumpUpLabel);
			// The translated template's <$t> is replaced by a plus sign and the value: a
			// difference of 120 shows as "+120".
			JumpUpLabelSUM.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000375).Replace("<$t>","+"+nValue[0].ToString());	
			CDaemon.DelayCall(0.25f,()=>
			{
				GameObject JumpUpLabelAttack=NGUITools.AddChild(labelParent,JumpUpLabel);
				JumpUpLabelAttack.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000376).Replace("<$t>","+"+nValue[1].ToString());
				
			});
			CDaemon.DelayCall(0.5f,()=>
			{
				GameObject JumpUpLabelDefand=NGUITools.AddChild(labelParent,JumpUpLabel);
				JumpUpLabelDefand.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000377).Replace("<$t>","+"+nValue[2].ToString());
				
			});
			CDaemon.DelayCall(0.75f,()=>
			{
				GameObject JumpUpLabelOrg=NGUITools.AddChild(labelParent,JumpUpLabel);
				JumpUpLabelOrg.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000378).Replace("<$t>","+"+nValue[3].ToString());
			});
			
		});
			CDaemon.DelayCall(1.4f,()=>{if(CardInfoLabel!=null){CardInfoLabel.SetActive(true);}});
			
			if(NewSkillBtn != null) {
				NewSkillBtn.SetActive(false);
			}
			
			Invoke("AddButtonMessage",2f);
		}
	}
	
	/// <summary>
	/// Advances the course step first, then hides the sword under surpassSFXObj's Content and
	/// spawns the four surpass stat labels at 0.25 s steps. The screen button follows after 1 s.
	/// </summary>
	void OnShowSurpassJumpUpLabelClick()
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn ){//鎖住按鈕功能，當進入按鈕狀態後，修改為pass
			Game.GameApp.Instance.SelfData.IsClickBtn  = true;
			
			Main.Instance.BtnClickCDBySec();
			
			CourseManager.Instance.NextStepForSendMessage();
			
			int[] arrSurpass;
			arrSurpass=GetSurpassValue();
			
				GameObject labelParent=surpassSFXObj.transform.FindChild("Content").FindChild("JumpUpLabelPos").gameObject;
				GameObject JumpUpLabel = Resources.Load("UILocal/Prefabs/UpgradeJumpUpLabel") as GameObject;
				
				surpassSFXObj.transform.FindChild("Content").FindChild("sword").gameObject.SetActive(false);
				
				GameObject JumpUpLabelSUM=NGUITools.AddChild(labelParent,JumpUpLabel);
				JumpUpLabelSUM.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000375).Replace("<$t>","+"+arrSurpass[0].ToString());	
				CDaemon.DelayCall(0.25f,()=>
				{
					GameObject JumpUpLabelAttack=NGUITools.AddChild(labelParent,JumpUpLabel);
					JumpUpLabelAttack.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000376).Replace("<$t>","+"+arrSurpass[1].ToString());
					
				});
				CDaemon.DelayCall(0.5f,()=>
				{
					GameObject JumpUpLabelDefand=NGUITools.AddChild(labelParent,JumpUpLabel);
					JumpUpLabelDefand.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000377).Replace("<$t>","+"+arrSurpass[2].ToString());
					
				});
				CDaemon.DelayCall(0.75f,()=>
				{
					GameObject JumpUpLabelOrg=NGUITools.AddChild(labelParent,JumpUpLabel);
					JumpUpLabelOrg.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000378).Replace("<$t>","+"+arrSurpass[3].ToString());
				});
			
			if(NewSkillBtn != null) {
				NewSkillBtn.SetActive(false);
			}
			
			Invoke("AddButtonMessage",1f);
		}
	}
	
	/// <summary>
	/// Shows a single label for the wake-up table row keyed by (InfoID/100)*100 + Wakeup - 1. For
	/// example InfoID 10234 with Wakeup 2 gives 10201. StatusType 1 to 4 picks the translated
	/// template; any other value leaves the label's prefab text.
	/// </summary>
	void OnShowBreakJumpUpLabelClick()
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn ){//鎖住按鈕功能，當進入按鈕狀態後，修改為pass
			Game.GameApp.Instance.SelfData.IsClickBtn  = true;
			
			Main.Instance.BtnClickCDBySec();
			
			CourseManager.Instance.NextStepForSendMessage();
			
			int[] arrSurpass;
			arrSurpass=GetSurpassValue();
			
				GameObject labelParent=careShowSFXObj.transform.FindChild("JumpUpLabelPos").gameObject;
				GameObject JumpUpLabel = Resources.Load("UILocal/Prefabs/UpgradeJumpUpLabel") as GameObject;
				
				careShowSFXObj.transform.FindChild("care_sword_gold").gameObject.SetActive(false);
				
				GameObject JumpUpLabelSUM=NGUITools.AddChild(labelParent,JumpUpLabel);
				//WakeupData
				Game.WakeupData breakTalbeData = 
					CommonData.Instance.WakeupDataTable.GetWakeupData(((prop.card[0].InfoID / 100)*100) + prop.card[0].Wakeup - 1);
				switch(breakTalbeData.StatusType) {
					case 1:
						JumpUpLabelSUM.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000378).Replace("<$t>","+" + breakTalbeData.StatusAdd);	
						
						break;
					case 2:
						JumpUpLabelSUM.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000377).Replace("<$t>","+" + breakTalbeData.StatusAdd);	
						
						break;
					case 3:
						JumpUpLabelSUM.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000375).Replace("<$t>","+" + breakTalbeData.StatusAdd);	
						
						break;
					case 4:
						JumpUpLabelSUM.transform.FindChild("Label").GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5000376).Replace("<$t>","+" + breakTalbeData.StatusAdd);	
						
						break;
				}
			if(NewSkillBtn != null) {
				NewSkillBtn.SetActive(false);
			}
			
			Invoke("AddButtonMessage",1f);
		}
	}
	
	/// <summary>
	/// Builds a default card of the next rank and copies level and surpass count from the
	/// pre-rank-up card, so only the rank differs. It returns after minus before for HealthPoint,
	/// SKillPoint, AttackValue and IntPoint in that order; for example 1200 against 1000 HP gives
	/// 200.
	/// </summary>
	int[] GetRankUpValue()
	{
		Game.Card tempCard=MainUIGeneral.GenerateDefaultCard(rankUpData.m_NextRankInfoID, false);
		tempCard.Level=BFRankUpCard.Level;
		tempCard.SurpassTimes=BFRankUpCard.SurpassTimes;
		
		int[] arrBF=new int[]
		{
			BFRankUpCard.HealthPoint,
			BFRankUpCard.SKillPoint,
			BFRankUpCard.AttackValue,
			BFRankUpCard.IntPoint
		};
		
		int[] arrAF=new int[]
		{
			tempCard.HealthPoint,
			tempCard.SKillPoint,
			tempCard.AttackValue,
			tempCard.IntPoint
		};
		int[] result=new int[]{arrAF[0]-arrBF[0],arrAF[1]-arrBF[1],arrAF[2]-arrBF[2],arrAF[3]-arrBF[3]};
		return result;
	}
	
	/// <summary>
	/// Clones card[0] with one fewer surpass and returns current minus clone for the same four
	/// stats. It relies on PlaytakeCrySound having already incremented card[0].SurpassTimes, which
	/// it does at 1.5 s, before the label button can be clicked.
	/// </summary>
	int[] GetSurpassValue()
	{
			Game.Card updateCard=prop.card[0].Clone();
			updateCard.SurpassTimes--;
			
			int[] arrBF=new int[]
			{
				updateCard.HealthPoint,
				updateCard.SKillPoint,
				updateCard.AttackValue,
				updateCard.IntPoint
			};
			
			int[] arrAF=new int[]
			{
				prop.card[0].HealthPoint,
				prop.card[0].SKillPoint,
				prop.card[0].AttackValue,
				prop.card[0].IntPoint
			};
			
			int[] result=new int[]{arrAF[0]-arrBF[0],arrAF[1]-arrBF[1],arrAF[2]-arrBF[2],arrAF[3]-arrBF[3]};
			return result;
	}
	
	/// <summary>
	/// Runs only when packs is non-null. It shows the push button, registers it as a course button,
	/// routes its clicks to OnPushClick and adds a double-click preventer.
	/// </summary>
	void AddPushButton() {
		if(NewSkillBtn!=null)
		{
			NewSkillBtn.SetActive(false);
		}
		if (pushButton != null) {
			pushButton.SetActive(true);
			MainUIGeneral.AddCourseButton(pushButton, "cardTextureDisplay", "pushButton");
			MainUIGeneral.AddUIButtonMessage(pushButton, gameObject, "OnPushClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(pushButton);
			KeyBindButton kbb = button.AddComponent<KeyBindButton>();
			kbb.Initialize(gameObject, KeyCode.Escape);

		}
	}
	
	/// <summary>
	/// prop must be set first because every later step reads it. The push button is then shown or
	/// hidden, the static card texture is disabled and the flow for prop.type is started. A value
	/// outside the six named types falls back to the surpass flow.
	/// </summary>
	void Initialize(Properties properties)
	{	
		prop = properties;
		assetLoadingList = new List<string>();
		
		if (prop.packs != null) {
			AddPushButton();
		} else {
			pushButton.SetActive(false);
		}
		
		ChangeCardTexture(prop.card[0]);
		ChangeBackground(prop.backgroundName);

		OnClick = prop.OnScreenClick;
		
		if (prop.type == DisplayType.Normal) {
			StartNormalDisplay();
		} else if (prop.type == DisplayType.RankUp) {
			StartRankUpDisplay();
		} else if (prop.type == DisplayType.MultiGacha) {
			StartMultiGachaDisplay();
		}
		else if (prop.type == DisplayType.Surpass) {
			StartSurpassDisplay();
		}
		else if (prop.type == DisplayType.Break) {
			StartBreakDisplay();
		}
		else if (prop.type == DisplayType.Wake) {
			StartWakeDisplay();
		}
		else {
			StartSurpassDisplay();
		}
	}

	/// <summary>
	/// Waits 0.1 s, then acts only for cards with a model name. It destroys any previous model and
	/// asks UICharacter.Create for a character limited to the wait and skill animations. The
	/// callback scales it to 0.84, parents it here and turns it to 180 degrees plus the card's
	/// m_Angle; when GameSettings.CardPose is true the angle is dropped.
	/// </summary>
	IEnumerator LoadModle(Game.Card card, bool pose = false, bool skillPose = true, bool inStagePose = false)
	{
		yield return new WaitForSeconds(0.1f);
		
		if(!string.IsNullOrEmpty(card.Info.Appearance.ModelName))
		{	
			if (model != null)
			{
				Destroy(model);
			}
			
			var animationFilter = new AnimationHandler.AnimeID[]
			{
					AnimationHandler.AnimeID.WAIT,
					AnimationHandler.AnimeID.SKILL,
					AnimationHandler.AnimeID.SKILL2,
					AnimationHandler.AnimeID.SKILL_CATCH,
			};

			UICharacter.Create(card.Info.ID, animationFilter, (uiCharacter) => 
			{
				if (pose)
				{
					uiCharacter.Pose(skillPose, inStagePose);
				}
				
				model = uiCharacter.gameObject;
				model.transform.localScale = new Vector3(0.84f, 0.84f, 0.84f);
				model.transform.parent = gameObject.transform;
				model.transform.localPosition = new Vector3(-4, -95, 0);
				// Subtracting its own world z places the model at world z = 0 while keeping its x
				// and y.
				model.transform.position -= new Vector3(0f,0f,model.transform.position.z);
				
				var modelAngle = GameSettings.CardPose == true?0:card.Info.m_Angle;
				// Example: m_Angle 20 gives a yaw of 200 degrees, or 180 when CardPose is set.
				model.transform.localEulerAngles = new Vector3(0f,(180+ modelAngle),0f);
			});
		}
	}

	/// <summary>
	/// Queues card[0]'s figure texture and the reveal effect for its quality in the current
	/// language. OnLoadNormalAssetFinish continues when they are loaded.
	/// </summary>
	void StartNormalDisplay()
	{

		Time.timeScale=setTimeScale;
		List<string> loadAssetList = new List<string>();

		string path ="Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
		loadAssetList.Add(path);
		
		if(CommonData.lang == CommonData.Lang.EN)
		{
			path = sfxPath + textureSFX_en[prop.card[0].Info.Quality];
		}else{
			path = sfxPath + textureSFX[prop.card[0].Info.Quality];
		}
		loadAssetList.Add(path);
		assetLoadingList.AddRange(loadAssetList);
		
		ABAssetModel.Listener l=new ABAssetModel.Listener();
		l.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadNormalAssetFinish);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadAssetList,l,false);
	}
	/// <summary>
	/// Queues the current and next-rank figures, the next-rank reveal effect and the next-rank
	/// rank-up effect. The next rank's CardInfo is looked up by the rank-up row's NextRankInfoID.
	/// </summary>
	void StartRankUpDisplay()
	{
		Time.timeScale=setTimeScale;

		List<string> loadAssetList = new List<string>();
		rankUpData=CommonData.Instance.RankupDataTable.GetFirstRankupData(prop.card[0].InfoID);
		
		BFRankUpCard=prop.card[0];
		
		Game.CardInfo rankUpInfo=CommonData.Instance.CardInfoTable.Data[rankUpData.NextRankInfoID];
		
		string path = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
		loadAssetList.Add(path);
		
		path = "Texture/Figure/" + rankUpInfo.Appearance.BodyName;
		loadAssetList.Add(path);

		if(CommonData.lang == CommonData.Lang.EN)
		{
			path = sfxPath + textureSFX_en[rankUpInfo.Quality];
		}else{
			path = sfxPath + textureSFX[rankUpInfo.Quality];
		}

		loadAssetList.Add(path);
		path = sfxPath + rankUpSFX[rankUpInfo.Quality];
		
		loadAssetList.Add(path);
		assetLoadingList.AddRange(loadAssetList);
		
		ABAssetModel.Listener l=new ABAssetModel.Listener();
		l.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadRankUpAssetFinish);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadAssetList,l,false);
	}
	
	/// <summary>
	/// Queues a figure for every card but each distinct quality's reveal effect only once. For
	/// example, qualities [2,3,2] queue three figures and the effects for qualities 2 and 3.
	/// </summary>
	void StartMultiGachaDisplay()
	{
		Time.timeScale=setTimeScale;
		List<string> loadAssetList = new List<string>();
		
		List<int> QualityList=new List<int>();
		
		for(int i = 0; i < prop.card.Length; i++)
		{	
			string path = "Texture/Figure/" + prop.card[i].Info.Appearance.BodyName;
			loadAssetList.Add(path);
			
			if(!QualityList.Contains(prop.card[i].Info.Quality))
			{
				QualityList.Add(prop.card[i].Info.Quality);
			}
		}


		string path2;
		if(CommonData.lang == CommonData.Lang.EN)
		{
			for(int i=0; i<QualityList.Count; i++)
			{			
				path2 = sfxPath + textureSFX_en[QualityList[i]];
				loadAssetList.Add(path2);
			}
		}else{
			for(int i=0; i<QualityList.Count; i++)
			{			
				path2 = sfxPath + textureSFX[QualityList[i]];
				loadAssetList.Add(path2);
			}
		}

		assetLoadingList.AddRange(loadAssetList);
		ABAssetModel.Listener l=new ABAssetModel.Listener();
		l.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadMultiAssetFinish);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadAssetList,l,false);
		
	}
	
	/// <summary>
	/// Queues figures for every card plus the surpass effect in the current language. Unlike the
	/// other flows it does not reapply setTimeScale.
	/// </summary>
	void StartSurpassDisplay()
	{
		List<string> loadAssetList = new List<string>();
		
		List<int> QualityList=new List<int>();
		
		for(int i = 0; i < prop.card.Length; i++)
		{	
			string path = "Texture/Figure/" + prop.card[i].Info.Appearance.BodyName;
			loadAssetList.Add(path);
			
			if(!QualityList.Contains(prop.card[i].Info.Quality))
			{
				QualityList.Add(prop.card[i].Info.Quality);
			}
		}
		string bgPath = CommonData.lang == CommonData.Lang.EN? "care_surpass_en" : "care_surpass";
		for(int i=0; i < QualityList.Count; i++)
		{			
			string path2 = sfxPath + bgPath;
			loadAssetList.Add(path2);
		}
		
		assetLoadingList.AddRange(loadAssetList);
		ABAssetModel.Listener l=new ABAssetModel.Listener();
		l.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadSurpassAssetFinish);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadAssetList,l,false);
	}
	
	/// <summary>
	/// Queues card[0]'s figure and the break effect in the current language, then continues in
	/// OnLoadBreakAssetFinish.
	/// </summary>
	void StartBreakDisplay()
	{
		Time.timeScale=setTimeScale;
		
		List<string> loadAssetList = new List<string>();
		
			string path = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
			loadAssetList.Add(path);
			
		path = CommonData.lang == CommonData.Lang.EN ? 
			(sfxPath + "care_show_break_en") : (sfxPath + "care_show_break");
		
		loadAssetList.Add(path);
		assetLoadingList.AddRange(loadAssetList);
		
		ABAssetModel.Listener l=new ABAssetModel.Listener();
		l.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadBreakAssetFinish);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadAssetList,l,false);
	}
	
	/// <summary>
	/// Same queueing as the surpass flow but with the awake effect. It continues in
	/// OnLoadWakeAssetFinish.
	/// </summary>
	void StartWakeDisplay()
	{
		List<string> loadAssetList = new List<string>();
		
		List<int> QualityList=new List<int>();
		
		for(int i = 0; i < prop.card.Length; i++)
		{	
			string path = "Texture/Figure/" + prop.card[i].Info.Appearance.BodyName;
			loadAssetList.Add(path);
			
			if(!QualityList.Contains(prop.card[i].Info.Quality))
			{
				QualityList.Add(prop.card[i].Info.Quality);
			}
		}
		string bgPath = CommonData.lang == CommonData.Lang.EN? "care_awake_en" : "care_awake";
		for(int i=0; i < QualityList.Count; i++)
		{			
			string path2 = sfxPath + bgPath;
			loadAssetList.Add(path2);
		}
		
		assetLoadingList.AddRange(loadAssetList);
		ABAssetModel.Listener l=new ABAssetModel.Listener();
		l.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadWakeAssetFinish);
		
		assetModel = new ABAssetModel();
		assetModel.InceptTask(loadAssetList,l,false);
	}

	/// <summary>
	/// Pads single digits: 3 gives "star03", while 10 and 12 give "star10" and "star12".
	/// </summary>
	string StarSpriteName(int star)
	{
		return star > 9? "star" + star : "star0" + star;
	}

	/// <summary>
	/// Main reveal builder, used by the normal and multi flows and by the rank-up flow after its
	/// animation. It destroys the previous reveal and spawns the quality effect from the loaded
	/// asset. It fills name, info, stars and colour, and for General cards the camp usage, the
	/// first skill at level 1 and the hero tip. Finally it shows either the texture slots or the 3D
	/// model.
	/// </summary>
	void StartNormalDisplay(int index)
	{
		Time.timeScale=setTimeScale;
		if(n_sfx != null) {
			Destroy(n_sfx);
		}
	
		string path ="Texture/Figure/" + prop.card[index].Info.Appearance.BodyName;
		Texture temp=(assetModel.GetAsset(path) as Texture);
		textureTemp=temp;
			
		if(CommonData.lang == CommonData.Lang.EN)
		{
			path = sfxPath + textureSFX_en[prop.card[index].Info.Quality];
		}else{
			path = sfxPath + textureSFX[prop.card[index].Info.Quality];
		}
		GameObject sfxObj=(assetModel.GetAsset(path) as GameObject);
		
		careShowSFXObj=sfxObj;
		n_sfx = NGUITools.AddChild(gameObject, sfxObj );
		
		// The pack count suffix needs packs to have an entry at index.
		if (prop.type == DisplayType.MultiGacha &&  prop.packs != null) {
			n_sfx.GetComponent<CardTextureObj>().Name.text = prop.card[index].Info.Name + "  x " + prop.packs[index];
		}
		else {
			n_sfx.GetComponent<CardTextureObj>().Name.text = prop.card[index].Info.Name;
		}
		
		n_sfx.GetComponent<CardTextureObj>().Info.text = CommonData.Instance.TranslatedString(prop.card[index].Info.m_CardInfo);
		CardInfoLabel = n_sfx.transform.FindChild("CardInfoLabel").gameObject;
		if(n_sfx.GetComponent<CardTextureObj>().Usage!=null && n_sfx.GetComponent<CardTextureObj>().TypeIcon!=null)
		{
			if(prop.card[index].Info.Type == Game.CardType.General) {
				n_sfx.GetComponent<CardTextureObj>().IntroObj.SetActive(true);
				n_sfx.GetComponent<CardTextureObj>().SkillIntro.SetActive(true);
				UILabel UsageLabel=n_sfx.GetComponent<CardTextureObj>().Usage;
				UISprite TypeIcon=n_sfx.GetComponent<CardTextureObj>().TypeIcon;
				UILabel CIntro=n_sfx.GetComponent<CardTextureObj>().IntroLabel;
				// Camps 1 to 4 each set a usage string and icon sprite; any other camp leaves both
				// as in the prefab.
				switch(prop.card[index].Info.Camp)
				{
				case 1:					
					UsageLabel.text=CommonData.Instance.TranslatedString (5030014);
					TypeIcon.spriteName="k02_p19_1";
					break;
				case 2:
					UsageLabel.text=CommonData.Instance.TranslatedString (5030013);
					TypeIcon.spriteName="k02_p20_1";
					break;
				case 3:
					UsageLabel.text=CommonData.Instance.TranslatedString (5030012);
					TypeIcon.spriteName="k02_p21_1";
					break;
				case 4:
					UsageLabel.text=CommonData.Instance.TranslatedString (5030016);	
					TypeIcon.spriteName="k02_p18_1";
					break;				
				}
				GachaSkillItems gsi = n_sfx.GetComponent<CardTextureObj>().SkillIntro.GetComponent<GachaSkillItems>();
				Game.SkillLvInfo skillDetail= CommonData.Instance.SkillLvTable.GetLvInfo(prop.card[index].Info.m_SkillIDs[0],1);
				gsi.skillName.text = CommonData.Instance.TranslatedString(skillDetail.m_NameID);
				gsi.skillInfo.text = CommonData.Instance.TranslatedSkillTip(skillDetail);
				CIntro.text =CommonData.Instance.HeroTipTable.Data[prop.card[index].InfoID].Tip;
				ABAssetModel skillicon = new ABAssetModel();
				gsi.SkillIcon.mainTexture=skillicon.GetAsset("Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[skillDetail.m_ID].m_sSkillIcon) as Texture;
			}
			else {
				n_sfx.GetComponent<CardTextureObj>().IntroObj.SetActive(false);
				n_sfx.GetComponent<CardTextureObj>().SkillIntro.SetActive(false);
			}
		}
		Color[] QualityColors ={new  Color(1f, 1f, 1f),
								new Color(0f,0.9019608f,0f),
								new Color(0f,0.5882353f,1f),
								new Color(1f,0.4313725f,1f),
								new Color(0.9803922f,1f,0f),
								new Color(1f,0.7058824f,0f)};
		// Same six quality colours as the other builders, indexed 0..5 by Quality.
		n_sfx.GetComponent<CardTextureObj>().Name.color = QualityColors[prop.card[index].Info.Quality];
		n_sfx.GetComponent<CardTextureObj>().Name.effectStyle=UILabel.Effect.Outline;
		n_sfx.GetComponent<CardTextureObj>().Name.effectColor=Color.black;
		CDaemon.DelayCall(1f,()=>{if(n_sfx != null && n_sfx.GetComponent<CardTextureObj>().Name.gameObject.GetComponent<TweenScale>()!=null){n_sfx.GetComponent<CardTextureObj>().Name.gameObject.GetComponent<TweenScale>().enabled=false;}});
		
		// After a rank-up, rankUpCard holds the old card, so its surpass count carries over: Star
		// 4 with 1 surpass shows "star05". Other General cards add their own surpass count, and
		// non-General cards hide the stars.
		if(prop.type == DisplayType.RankUp) 
		{
			n_sfx.GetComponent<CardTextureObj>().Rank.spriteName = StarSpriteName(prop.card[index].Star + rankUpCard.SurpassTimes);
		}
		else if(prop.card[index].Info.Type == Game.CardType.General) 
		{
			n_sfx.GetComponent<CardTextureObj>().Rank.spriteName = StarSpriteName(prop.card[index].Star + prop.card[index].SurpassTimes);
		} 
		else 
		{
			n_sfx.GetComponent<CardTextureObj>().Rank.enabled = false;
		}
		
		// When the card has a model, the whole texture parent is hidden and LoadModle starts once;
		// setting i to the length ends the loop after the first pass. Otherwise any model is
		// destroyed and all four slots get the figure texture.
		for(int i = 0; i < textureObjsName.Length; i++)
		{
			GameObject texParent=n_sfx.transform.FindChild(textureParentName).FindChild(textureObjsName[i]).gameObject;

			if(!string.IsNullOrEmpty(prop.card[index].Info.Appearance.ModelName))
			{
				texParent.transform.parent.gameObject.SetActive(false);
				// The skill pose is used for every type except rank-up.
				StartCoroutine(LoadModle(prop.card[index], true, prop.type != DisplayType.RankUp, false));
				
				i = textureObjsName.Length;
			}
			else {
				if (model != null) 
				{
					Destroy(model);
				}
			
				texParent.transform.parent.gameObject.SetActive(true);
	
				texParent.GetComponent<UITexture>().mainTexture=textureTemp;
			}	
		}
		GameAudioManager.PlaySound("Sound/UI/UI_showcard");
	}
	
	/// <summary>
	/// Same build as StartNormalDisplay(int) with three differences: it always uses the break
	/// effect and a fixed info string, and its stars ignore surpass count. It also stores the
	/// spawned instance in careShowSFXObj, and after 1.5 s it shows the button that leads to the
	/// break stat label.
	/// </summary>
	void StartBreakDisplay(int index)
	{
		Time.timeScale=setTimeScale;
		if(n_sfx != null) {
			Destroy(n_sfx);
		}
	
		string path ="Texture/Figure/" + prop.card[index].Info.Appearance.BodyName;
		Texture temp=(assetModel.GetAsset(path) as Texture);
		textureTemp=temp;
		
		path = CommonData.lang == CommonData.Lang.EN ? 
			(sfxPath + "care_show_break_en") : (sfxPath + "care_show_break");
		GameObject sfxObj=(assetModel.GetAsset(path) as GameObject);
		n_sfx = NGUITools.AddChild(gameObject, sfxObj);
		careShowSFXObj=n_sfx;
        
		if (prop.type == DisplayType.MultiGacha &&  prop.packs != null) {
			n_sfx.GetComponent<CardTextureObj>().Name.text = prop.card[index].Info.Name + "  x " + prop.packs[index];
		}
		else {
			n_sfx.GetComponent<CardTextureObj>().Name.text = prop.card[index].Info.Name;
		}
		
		n_sfx.GetComponent<CardTextureObj>().Info.text = CommonData.Instance.TranslatedString(5020067);
		CardInfoLabel = n_sfx.transform.FindChild("CardInfoLabel").gameObject;
		if(n_sfx.GetComponent<CardTextureObj>().Usage!=null && n_sfx.GetComponent<CardTextureObj>().TypeIcon!=null)
		{
			if(prop.card[index].Info.Type == Game.CardType.General) {
				n_sfx.GetComponent<CardTextureObj>().IntroObj.SetActive(true);
				n_sfx.GetComponent<CardTextureObj>().SkillIntro.SetActive(true);
				UILabel UsageLabel=n_sfx.GetComponent<CardTextureObj>().Usage;
				UISprite TypeIcon=n_sfx.GetComponent<CardTextureObj>().TypeIcon;
				UILabel CIntro=n_sfx.GetComponent<CardTextureObj>().IntroLabel;
				switch(prop.card[index].Info.Camp)
				{
				case 1:					
					UsageLabel.text=CommonData.Instance.TranslatedString (5030014);
					TypeIcon.spriteName="k02_p19_1";
					break;
				case 2:
					UsageLabel.text=CommonData.Instance.TranslatedString (5030013);
					TypeIcon.spriteName="k02_p20_1";
					break;
				case 3:
					UsageLabel.text=CommonData.Instance.TranslatedString (5030012);
					TypeIcon.spriteName="k02_p21_1";
					break;
				case 4:
					UsageLabel.text=CommonData.Instance.TranslatedString (5030016);	
					TypeIcon.spriteName="k02_p18_1";
					break;				
				}
				GachaSkillItems gsi = n_sfx.GetComponent<CardTextureObj>().SkillIntro.GetComponent<GachaSkillItems>();
				Game.SkillLvInfo skillDetail= CommonData.Instance.SkillLvTable.GetLvInfo(prop.card[index].Info.m_SkillIDs[0],1);
				gsi.skillName.text = CommonData.Instance.TranslatedString(skillDetail.m_NameID);
				gsi.skillInfo.text = CommonData.Instance.TranslatedSkillTip(skillDetail);
				CIntro.text =CommonData.Instance.HeroTipTable.Data[prop.card[index].InfoID].Tip;
				ABAssetModel skillicon = new ABAssetModel();
				gsi.SkillIcon.mainTexture=skillicon.GetAsset("Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[skillDetail.m_ID].m_sSkillIcon) as Texture;
			}
			else {
				n_sfx.GetComponent<CardTextureObj>().IntroObj.SetActive(false);
				n_sfx.GetComponent<CardTextureObj>().SkillIntro.SetActive(false);
			}
		}
		Color[] QualityColors ={new  Color(1f, 1f, 1f),
								new Color(0f,0.9019608f,0f),
								new Color(0f,0.5882353f,1f),
								new Color(1f,0.4313725f,1f),
								new Color(0.9803922f,1f,0f),
								new Color(1f,0.7058824f,0f)};
		n_sfx.GetComponent<CardTextureObj>().Name.color = QualityColors[prop.card[index].Info.Quality];
		n_sfx.GetComponent<CardTextureObj>().Name.effectStyle=UILabel.Effect.Outline;
		n_sfx.GetComponent<CardTextureObj>().Name.effectColor=Color.black;
		CDaemon.DelayCall(1f,()=>{if(n_sfx != null && n_sfx.GetComponent<CardTextureObj>().Name.gameObject.GetComponent<TweenScale>()!=null){n_sfx.GetComponent<CardTextureObj>().Name.gameObject.GetComponent<TweenScale>().enabled=false;}});
		
		if(prop.type == DisplayType.RankUp) 
		{
			n_sfx.GetComponent<CardTextureObj>().Rank.spriteName = StarSpriteName(prop.card[index].Star);
		}
		else if(prop.card[index].Info.Type == Game.CardType.General) 
		{
			n_sfx.GetComponent<CardTextureObj>().Rank.spriteName = StarSpriteName(prop.card[index].Star);
		} 
		else 
		{
			n_sfx.GetComponent<CardTextureObj>().Rank.enabled = false;
		}
		
		for(int i = 0; i < textureObjsName.Length; i++)
		{
			GameObject texParent=n_sfx.transform.FindChild(textureParentName).FindChild(textureObjsName[i]).gameObject;
			if(!string.IsNullOrEmpty(prop.card[index].Info.Appearance.ModelName))
			{
				texParent.transform.parent.gameObject.SetActive(false);
				StartCoroutine(LoadModle(prop.card[index], true, prop.type != DisplayType.RankUp, false));
				
				i = textureObjsName.Length;
			}
			else {
				if (model != null) 
				{
					Destroy(model);
				}
			
				texParent.transform.parent.gameObject.SetActive(true);
	
				texParent.GetComponent<UITexture>().mainTexture=textureTemp;
			}	
		}
		GameAudioManager.PlaySound("Sound/UI/UI_showcard");
		//跑出按鈕
		Invoke("ButtonMessageToShowBreakJumpUpLabel",1.5f);
	}
	
	/// <summary>
	/// Called 3 s into the surpass and wake flows to tell the course manager the animation has
	/// finished.
	/// </summary>
	void SurpassSFXFinish()
	{
		CourseManager.Instance.NextStepForAnimationFinish();
	}
	
	/// <summary>
	/// Clearing bWaitTalkShow here lets OnScreenClick rely on TalkShowSystem.IsPlaying once the
	/// talk show is running.
	/// </summary>
	void SurpassTalkShow()
	{
		TalkShowSystem.Instance.PlayTalkShow(prop.card[0].InfoID, TalkShow.Type.Surpass, true);
		bWaitTalkShow = false;
	}
	
	/// <summary>
	/// Runs at 3.5 s into rank-up. It notifies the course manager, removes the model and rank-up
	/// effect, and keeps the old card in rankUpCard before replacing card[0] with a default card of
	/// the next rank. Then it reveals that card normally; the assignment must come before the
	/// replacement or the old card is lost.
	/// </summary>
	void RankUpSFXFinish()
	{
		CourseManager.Instance.NextStepForAnimationFinish();
		if (model != null) 
		{
			Destroy(model);
		}
		
		if(rankUpSFXObj!=null)
		{
			Destroy(rankUpSFXObj);
		}
		
		
		rankUpCard=prop.card[0];
		prop.card[0]=MainUIGeneral.GenerateDefaultCard(rankUpData.NextRankInfoID, false);
		StartNormalDisplay(0);
		
	}
	
	void RankUpTalkShow()
	{
		TalkShowSystem.Instance.PlayTalkShow(prop.card[0].InfoID, TalkShow.Type.RankUp, true);
		bWaitTalkShow=false;
	}

	/// <summary>
	/// Reveals the card at textureIndex and schedules the next step after 5 s for General cards or
	/// 2 s otherwise. For example, [General, item, item] moves on at 5, 7 and 9 s. Invoke uses
	/// scaled time, so the push button's 2x scale halves these waits.
	/// </summary>
	void PlayMultiTexture()
	{
		StartNormalDisplay(textureIndex);
		Invoke((prop.card[textureIndex].Info.Type == Game.CardType.General)? "MultiTexturePlayFinish":"MultiTexturePlayFinish",
			(prop.card[textureIndex].Info.Type == Game.CardType.General)? 5: 2 );
		textureIndex++;
	}
	
	/// <summary>
	/// Reveals the next card while any remain. When all are shown, a running course step advances
	/// only on special event 100, while outside a course it always advances; the screen button is
	/// enabled in both cases.
	/// </summary>
	void MultiTexturePlayFinish()
	{
		Time.timeScale=setTimeScale;
		if(textureIndex < prop.card.Length) 
		{
			PlayMultiTexture();
		}
		else 
		{
			if(CourseManager.Step != string.Empty) {
				//教學結尾
				if(CourseManager.Instance.stepData.m_specialEvent == 100) {
					CourseManager.Instance.NextStepForAnimationFinish();
				}
				AddButtonMessage();
			} else {
				CourseManager.Instance.NextStepForAnimationFinish();
				AddButtonMessage();
			}
		}
	}
	
	void HideAllMaterialSFXObj()
	{
		for(int i=0; i<ruCBParents.Count; i++)
		{
			NGUITools.SetActive(ruCBParents[i],false);
		}
	}
	
	/// <summary>
	/// Fills slot i with a non-label CardButton for Materials[i] when that entry exists and is
	/// non-zero, and hides the slot otherwise. For example [1001,0,1002] fills slots 0 and 2 and
	/// hides the rest.
	/// </summary>
	void AddRankUpMaterialCardButton()
	{
		for(int i=0; i<ruCBParents.Count; i++)
		{
			if(i<rankUpData.Materials.Count && rankUpData.Materials[i] != 0)
			{
				GameObject newCB=NGUITools.AddChild(ruCBParents[i],cardButtonPref);
				newCB.transform.localScale=rankUpCBSize;
				newCB.transform.localEulerAngles=rankUpCBRotate;
				newCB.transform.localPosition=new Vector3(0f,10f,0f);
				
				CardButton cardButton = newCB.GetComponent<CardButton>();
				cardButton.ShowNonLabelButton( 
							MainUIGeneral.GenerateDefaultCard(rankUpData.Materials[i], false),
							string.Empty, false, 0);
				
				newCB.transform.parent.gameObject.layer=LayerMask.NameToLayer("Default");
				// Moves the slot and every descendant of the new button, inactive ones included,
				// to the Default layer.
				foreach (Transform child in newCB.GetComponentsInChildren<Transform>(true)) {
                 child.gameObject.layer = newCB.transform.parent.gameObject.layer;
               }
				
				cardButton.DisableStarIcon();
			}
			else
			{
				NGUITools.SetActive(ruCBParents[i],false);
			}
		}
	}
	
	/// <summary>
	/// Puts the same material card into every slot when material is non-null, and hides every slot
	/// otherwise.
	/// </summary>
	void AddSurpassMaterialCardButton(Game.Card material)
	{
		for(int i=0; i<ruCBParents.Count; i++)
		{
			if(material!=null)
			{
				GameObject newCB=NGUITools.AddChild(ruCBParents[i],cardButtonPref);
				newCB.transform.localScale=rankUpCBSize;
				newCB.transform.localEulerAngles=rankUpCBRotate;
				newCB.transform.localPosition=new Vector3(0f,10f,0f);
				
				CardButton cardButton = newCB.GetComponent<CardButton>();
				cardButton.ShowNonLabelButton( 
							material,
							string.Empty, false, 0);
				
				newCB.transform.parent.gameObject.layer=LayerMask.NameToLayer("Default");
				foreach (Transform child in newCB.GetComponentsInChildren<Transform>(true)) {
                 child.gameObject.layer = newCB.transform.parent.gameObject.layer;
               }
			}
			else
			{
				NGUITools.SetActive(ruCBParents[i],false);
			}
		}
	}
	
	/// <summary>
	/// Disables the static cardTexture widget; the card argument is not read.
	/// </summary>
	void ChangeCardTexture(Game.Card card)
	{
		if ( cardTexture != null && cardTexture.GetComponent<UITexture>() != null)
		{
			cardTexture.GetComponent<UITexture>().enabled = false;
		}
	}
		
	void ChangeBackground(string backgroundName)
	{
	}
	
	void PlaytakeMaterialSound()
	{
		//吞噬音效
		GameAudioManager.PlaySound("Sound/UI/UI_sucking_card");

	}
    
	/// <summary>
	/// Runs 1.5 s into the surpass and wake flows. It increments card[0].SurpassTimes, which
	/// GetSurpassValue depends on, refreshes the effect's star sprite from Star and plays the cry
	/// sound.
	/// </summary>
	void PlaytakeCrySound()
	{
		prop.card[0].SurpassTimes++;
		((((((surpassSFXObj.transform.FindChild ("Content")).gameObject.transform.FindChild ("Name")).FindChild ("Rank"))).gameObject).GetComponent<UISprite>()).spriteName=StarSpriteName(prop.card[0].Star);
		GameAudioManager.PlaySound("Sound/SE/battle_cry");
	}
	
	/// <summary>
	/// The index argument is not used. The screen button appears 0.6 s after the reveal starts.
	/// </summary>
	private void OnLoadNormalAssetFinish(int index)
	{
		StartNormalDisplay(0);
		Invoke("AddButtonMessage",0.6f);
	}
	
	/// <summary>
	/// Spawns the rank-up effect for the next rank's quality and labels it with the current card.
	/// It fills the figure slot or starts the model, then sets up the six material slots and
	/// schedules the timeline. When quality is unchanged the SkillUp step comes next. Otherwise
	/// NewSkill shows skill m_SkillIDs[new quality], so that array must reach that index.
	/// </summary>
	private void OnLoadRankUpAssetFinish(int index)
	{
		Game.CardInfo rankUpInfo=CommonData.Instance.CardInfoTable.Data[rankUpData.NextRankInfoID];
		string path=sfxPath + rankUpSFX[rankUpInfo.Quality];
	
		rankUpSFXObj=NGUITools.AddChild(gameObject, assetModel.GetAsset(path) as GameObject );
		
         
		path ="Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
		Texture temp=(assetModel.GetAsset(path) as Texture);
		textureTemp=temp;
		
		GameObject sfxObj=rankUpSFXObj;
		sfxObj.GetComponent<CardTextureObj>().Name.text = prop.card[0].Info.Name;
		sfxObj.GetComponent<CardTextureObj>().Rank.spriteName = StarSpriteName(prop.card[0].Star + rankUpCard.SurpassTimes);
		Color[] QualityColors ={new  Color(1f, 1f, 1f),
								new Color(0f,0.9019608f,0f),
								new Color(0f,0.5882353f,1f),
								new Color(1f,0.4313725f,1f),
								new Color(0.9803922f,1f,0f),
								new Color(1f,0.7058824f,0f)};
		sfxObj.GetComponent<CardTextureObj>().Name.color = QualityColors[prop.card[0].Info.Quality];
		sfxObj.GetComponent<CardTextureObj>().Name.effectStyle=UILabel.Effect.Outline;
		sfxObj.GetComponent<CardTextureObj>().Name.effectColor=Color.black;
		
		for(int i=0; i<ruSFXParents.Length; i++)
		{
			sfxObj=sfxObj.transform.FindChild(ruSFXParents[i]).gameObject;
		}

		GameObject texParent=sfxObj.transform.FindChild(ruTextureName).gameObject;
		if(!string.IsNullOrEmpty(prop.card[0].Info.Appearance.ModelName))
		{
			texParent.SetActive(false);
			StartCoroutine(LoadModle(prop.card[0], false, true));
		}
		texParent.GetComponent<UITexture>().mainTexture=textureTemp;
		
		ruCBParents=new List<GameObject>();
		for(int i = 0; i < ruCBParentsName.Length; i++)
		{
			ruCBParents.Add(sfxObj.transform.FindChild(ruCBParentsName[i]).gameObject);
		}
		
		AddRankUpMaterialCardButton();

		Invoke("PlaytakeMaterialSound",2f);
		Invoke("HideAllMaterialSFXObj",cbDestroyTime);
		
		Invoke("RankUpSFXFinish",rankUpSFXTime);
		// The talk show is scheduled only when no course step is recorded.
		if(CourseManager.Instance.StepRecord == string.Empty)
		{
			Invoke("RankUpTalkShow",rankUpSFXTime+1f);
			bWaitTalkShow=true;
		}
		
		if(prop.card[0].Info.Quality == rankUpInfo.Quality){	
			Invoke("ButtonMessageToShowSkillUp",rankUpSFXTime+0.6f);
			Debug.Log("rankUpSFXTime : " + rankUpSFXTime);
		}else{
			ABAssetModel skillicon = new ABAssetModel();
			Game.SkillLvInfo SkillDetail = CommonData.Instance.SkillLvTable.GetLvInfo(prop.card[0].Info.m_SkillIDs[rankUpInfo.Quality], 1);
			NewSkillIcon.mainTexture=skillicon.GetAsset("Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[SkillDetail.m_ID].m_sSkillIcon) as Texture;
			NewSkillName.text=CommonData.Instance.TranslatedString(SkillDetail.m_NameID);
			
			Invoke("ButtonMessageToShowNewSkill",rankUpSFXTime+0.6f);
			Debug.Log("rankUpSFXTime : " + (rankUpSFXTime));
		}
	}
	
	/// <summary>
	/// Restarts the multi reveal from the first card.
	/// </summary>
	private void OnLoadMultiAssetFinish(int index)
	{
		textureIndex = 0;
		PlayMultiTexture();
	}
	
	/// <summary>
	/// Builds the surpass effect with the card's name, colour and stars, and the figure slot or
	/// model. It registers one material slot and schedules the timeline: material sound at 0.2 s,
	/// cry and label button at 1.5 s, talk show at 2.3 s, slot hidden at 2.5 s, finish at 3 s.
	/// </summary>
	private void OnLoadSurpassAssetFinish(int index)
	{
		string path = sfxPath + "care_surpass" + (CommonData.lang == CommonData.Lang.EN? "_en" : string.Empty);
		surpassSFXObj = NGUITools.AddChild(gameObject, assetModel.GetAsset(path) as GameObject );
		
		path = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
		Texture temp=(assetModel.GetAsset(path) as Texture);
		textureTemp=temp;
		
		GameObject sfxObj=surpassSFXObj;
		GameObject content=sfxObj.transform.FindChild("Content").gameObject;	
		
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().text = prop.card[0].Info.Name;
		Color[] QualityColors ={new  Color(1f, 1f, 1f),
								new Color(0f,0.9019608f,0f),
								new Color(0f,0.5882353f,1f),
								new Color(1f,0.4313725f,1f),
								new Color(0.9803922f,1f,0f),
								new Color(1f,0.7058824f,0f)};
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().color = QualityColors[prop.card[0].Info.Quality];
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().effectStyle=UILabel.Effect.Outline;
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().effectColor=Color.black;
		
		content.transform.FindChild("Name").FindChild("Rank").gameObject.GetComponent<UISprite>().spriteName = StarSpriteName(prop.card[0].Star);
		
		// Cards above four stars get a fixed icon texture on the material plane.
		if(prop.card[0].Star > 4)
		{
			ABAssetModel assetModel = new ABAssetModel();
			content.transform.FindChild("center_rotation").FindChild("care01").FindChild("Plane01").FindChild("Texture").GetComponent<UITexture>().mainTexture= assetModel.GetAsset( "Texture/Icon/kf_k01_p15d_r") as Texture;
		}
		
		string spID=CommonData.Instance.SurpassDataTable.Data[prop.card[0].InfoID].GroupIDs[0].ToString();
		ParticleSystemRenderer soulsin=content.transform.FindChild("souls_in").gameObject.particleSystem.renderer as ParticleSystemRenderer;
		GameObject texParent=content.transform.FindChild("care_01").gameObject;
		if (!string.IsNullOrEmpty(prop.card[0].Info.Appearance.ModelName)) 
		{
			texParent.SetActive(false);
			StartCoroutine(LoadModle(prop.card[0], true, false));
		}
		texParent.GetComponent<UITexture>().mainTexture = textureTemp;
		
		ruCBParents = new List<GameObject>();
		ruCBParents.Add(content.transform.FindChild("center_rotation").FindChild("care01").FindChild("Plane01").gameObject);
		Invoke("PlaytakeMaterialSound",0.2f);
		Invoke("ButtonMessageToShowSurpassJumpUpLabel",1.5f);
		Invoke("HideAllMaterialSFXObj",2.5f);
		Invoke("PlaytakeCrySound",1.5f);
		Invoke("SurpassSFXFinish",3f);
		if(CourseManager.Instance.StepRecord == string.Empty)
		{
			Invoke("SurpassTalkShow",2.3f);
			bWaitTalkShow = true;
		}
	}
	
	/// <summary>
	/// Builds the wake effect like the surpass one and runs the same sound, cry, hide and finish
	/// timeline. It then looks for a star skill: when one is found, the NewSkill step shows at 3 s;
	/// otherwise the screen button appears at 3 s.
	/// </summary>
	private void OnLoadWakeAssetFinish(int index)
	{
		string path = sfxPath + "care_awake" + (CommonData.lang == CommonData.Lang.EN? "_en" : string.Empty);
		surpassSFXObj = NGUITools.AddChild(gameObject, assetModel.GetAsset(path) as GameObject );;
		
		path = "Texture/Figure/" + prop.card[0].Info.Appearance.BodyName;
		Texture temp=(assetModel.GetAsset(path) as Texture);
		textureTemp=temp;
		
		GameObject sfxObj=surpassSFXObj;
		GameObject content=sfxObj.transform.FindChild("Content").gameObject;
		
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().text = prop.card[0].Info.Name;
		Color[] QualityColors ={new  Color(1f, 1f, 1f),
								new Color(0f,0.9019608f,0f),
								new Color(0f,0.5882353f,1f),
								new Color(1f,0.4313725f,1f),
								new Color(0.9803922f,1f,0f),
								new Color(1f,0.7058824f,0f)};
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().color = QualityColors[prop.card[0].Info.Quality];
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().effectStyle=UILabel.Effect.Outline;
		content.transform.FindChild("Name").FindChild("Name").gameObject.GetComponent<UILabel>().effectColor=Color.black;
		
		content.transform.FindChild("Name").FindChild("Rank").gameObject.GetComponent<UISprite>().spriteName = StarSpriteName(prop.card[0].Star);
		ABAssetModel iconModel = new ABAssetModel();
		
		if(prop.card[0].Star > 4)
		{
			content.transform.FindChild("center_rotation").FindChild("care01").FindChild("Plane01").FindChild("Texture").GetComponent<UITexture>().mainTexture= iconModel.GetAsset( "Texture/Icon/kf_k01_p15d_r") as Texture;
		}
		
		string spID=CommonData.Instance.SurpassDataTable.Data[prop.card[0].InfoID].GroupIDs[0].ToString();
		ParticleSystemRenderer soulsin=content.transform.FindChild("souls_in").gameObject.particleSystem.renderer as ParticleSystemRenderer;
		GameObject texParent=content.transform.FindChild("care_01").gameObject;
		if (!string.IsNullOrEmpty(prop.card[0].Info.Appearance.ModelName)) 
		{
			texParent.SetActive(false);
			StartCoroutine(LoadModle(prop.card[0], true, false));
		}
		texParent.GetComponent<UITexture>().mainTexture = textureTemp;
		
		ruCBParents = new List<GameObject>();
		ruCBParents.Add(content.transform.FindChild("center_rotation").FindChild("care01").FindChild("Plane01").gameObject);
		// The star-skill row is keyed by InfoID rounded down to a hundred (10234 gives 10200) and
		// indexed by the card's Star.
		var star = CommonData.Instance.StarSkillTable.Data[prop.card[0].InfoID / 100 * 100].GetStarSkill[prop.card[0].Star];
		Game.SkillLvInfo skillDetail = CommonData.Instance.SkillLvTable.GetLvInfo(star, 1);
		if(skillDetail != null)
		{
			NewSkillIcon.mainTexture = 
				iconModel.GetAsset("Texture/Icon/" 
					+ CommonData.Instance.SkillIconTable.Data[skillDetail.m_ID].m_sSkillIcon) as Texture;
			NewSkillName.text = CommonData.Instance.TranslatedString(skillDetail.m_NameID);
			
			Invoke("ButtonMessageToShowNewSkill", 3f);
		}
		else
		{
			Invoke("AddButtonMessage", 3f);
		}
		Invoke("PlaytakeMaterialSound",0.2f);
		Invoke("HideAllMaterialSFXObj",2.5f);
		Invoke("PlaytakeCrySound",1.5f);
		Invoke("SurpassSFXFinish",3f);
		if(CourseManager.Instance.StepRecord == string.Empty)
		{
			Invoke("SurpassTalkShow",2.3f);
			bWaitTalkShow = true;
		}
	}
	
	/// <summary>
	/// The index argument is not used; the break reveal always shows card[0].
	/// </summary>
	private void OnLoadBreakAssetFinish(int index)
	{
		StartBreakDisplay(0);
	}
	
	/// <summary>
	/// Gated by SelfData.IsClickBtn like the other buttons, and ignored while a talk show is
	/// pending or playing. Otherwise it disables the clicked collider to block repeats and advances
	/// the course step for non-Normal types. It then cancels pending Invoke steps, restores the
	/// bottom buttons if asked and leaves with OnClick.
	/// </summary>
	void OnScreenClick(GameObject go)
	{
		Debug.Log("Button Clicked");
		
			if(!Game.GameApp.Instance.SelfData.IsClickBtn ){//鎖住按鈕功能，當進入按鈕狀態後，修改為pass
				Game.GameApp.Instance.SelfData.IsClickBtn  = true;
				
				Main.Instance.BtnClickCDBySec();
		if(prop.packs != null) {
			Time.timeScale=setTimeScale;
		}
		if(bWaitTalkShow == true || TalkShowSystem.Instance.IsPlaying == true)
		{
			return;
		}
		
		if(gameObject.transform.parent.name == "NameInputContents") {
			go.GetComponent<BoxCollider>().enabled = false;
			// CancelInvoke stops only Invoke calls on this component; CDaemon.DelayCall callbacks
			// already queued still fire.
			CancelInvoke();
			LeaveFunction(OnClick);
		} else {
			go.GetComponent<BoxCollider>().enabled = false;
			if(prop.type != DisplayType.Normal) {
				CourseManager.Instance.NextStepForSendMessage();
			}
			CancelInvoke();
			// Skipped under NameInputContents, where Start never hid the bottom buttons.
			if(prop.bootomBtnState){
				Main.Instance.HideBottomButtons(false);
			}
			LeaveFunction(OnClick);
		}
		}
	}
	
	/// <summary>
	/// Doubles the playback speed and removes the push button. Because later steps reapply
	/// setTimeScale, the speed-up lasts for the remaining reveals.
	/// </summary>
	void OnPushClick(GameObject go) {
		if(go == pushButton) {
			setTimeScale=2f;
			Time.timeScale=setTimeScale;
			Destroy(go);
		}
	}

	/// <summary>
	/// Drops held references and releases everything the asset model loaded. It must run only once,
	/// since assetModel is set to null afterwards.
	/// </summary>
	void CleanUp() {
		textureTemp = null;
		if(multiTexture != null) {
			multiTexture.Clear();
			multiTexture = null;
		}
		n_sfx = null;
		if(ruCBParents != null) {
			ruCBParents.Clear();
			ruCBParents = null;
		}
		rankUpSFXObj = null;
		assetModel.ReleaseAssetMap();
		assetModel = null;
	}

	/// <summary>
	/// Clears the static open flag, releases the assets and restores normal time scale. The top
	/// frame bar comes back only when showedCount is below 1; MRelease then clears this component's
	/// object references.
	/// </summary>
	void OnDestroy()
	{		
		IsOpenBox = false;
		
		CleanUp();
		Time.timeScale=1f;
		if(showedCount < 1){
			topframe.HidTopFrameBar(false);
		}
		MRelease.ClearAllObjectPoint(this);
	}
}

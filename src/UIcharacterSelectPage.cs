/*
 * Runs a character selection page inside the UIPageManager page stack, with two layouts chosen by
 * the static Type flag. Show builds the panel and contents, picks one model camera and turns the
 * other off, then calls SetupUIWidgets. SetupUIWidgets creates one default card per entry of
 * ModelID and loads a model for each: a rotating three-slot carousel under AllModel (LoadModel_1),
 * or a named row of models (LoadModel). Prev and Next step UpdatePage.Instance.Character and start
 * the FadeIn coroutine, which turns the carousel by 120 degrees. OnBtnClicked uses ChangePage to
 * switch between browsing and confirming, and each click hands off to a delayed OnLeaveCompleted
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Page object registered with UIPageManager; the manager passed to Initialize is later used to
/// push or pop pages.
/// </summary>
public class UICharacterSelectPage : UIPageManager.UIPage
{
	/// <summary>
	/// Copied from the static Type whenever OK is pressed.
	/// </summary>
	public bool type = false;
	/// <summary>
	/// Shared layout switch: true selects "ModelCamera", LoadModel and SelectPlayer; false selects
	/// "ModelCamera_1" and the LoadModel_1 carousel.
	/// </summary>
	public static bool Type = false;
	public AnimationClip[] PageContentsAni;
	public Camera uicamera = null;
	public Camera Modelcamera = null;
	public List<Texture> CampList = new List<Texture> ();
	
	public List<Game.Card> cards = new List<Game.Card>();
	public List<GameObject> NameList = new List<GameObject>();
	public List<GameObject> modelList = new List<GameObject>();
	/// <summary>
	/// ModelName, ModelAbility and ModelID are parallel arrays indexed by
	/// UpdatePage.Instance.Character (0 to 2); the first two are texture names under Texture/UI/.
	/// </summary>
	string[] ModelName = new string[]{ "UCK", "MCK", "JK" };
	string[] ModelAbility = new string[]{ "UCK_ability", "MCK_ability", "JK_ability" };
	int[] ModelID = new int[]{ 104703, 105703, 102703 };
	/// <summary>
	/// True while browsing characters; the first OK sets it false (confirm stage), and Back or the
	/// final hand-off sets it true again.
	/// </summary>
	private bool ChangePage = true;
	
	public override string Name { get { return "UICharacterSelectPage"; } }
	
	private GameObject model = null;
	private UIPageManager manager = null;
	private GameObject panel = null;
	private GameObject contents = null;
	private GameObject AllModel = null;
	private GameObject names;
	
	private GameObject Model_ability;
	private AnimationCurve curve;
	/// <summary>
	/// Prev and Next set this to a relative step of -120 or +120; FadeIn then adds the current y
	/// angle to make it absolute.
	/// </summary>
	private float targetAngle = 0;
	private float allmodel_y = 0;
	private bool rotating = false;
	
	/// <summary>
	/// Every Show restores the carousel angle from Character (0 gives 0, 1 gives 120, 2 gives 240
	/// degrees), even when the page is already built.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		if(AllModel!=null){
			if(UpdatePage.Instance.Character == 0){
				AllModel.transform.localEulerAngles = Vector3.zero;
			}else if(UpdatePage.Instance.Character == 1){
				AllModel.transform.localEulerAngles = new Vector3(0,120,0);				
			}else if(UpdatePage.Instance.Character == 2){
				AllModel.transform.localEulerAngles = new Vector3(0,240,0);				
			}
		}
		// A non-null contents means the widgets already exist, so only the rotation above is
		// refreshed.
		if (contents != null) return;
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.AddComponent<UIPanel>();
			panel.name = "CharacterSelectPanel";
		}
	    contents = NGUITools.AddChild(panel);
		contents.name = "CharacterSelectContents";
		
		// FadeIn uses this curve for both its duration and its easing.
		curve = GameObject.Find("TheMain").GetComponent<UpdatePage>().modelRotaion;
		uicamera = GameObject.Find("Camera").GetComponent<Camera>();
		// Only the camera for the active layout stays on; it is used for the screen-space
		// projections in LoadModel and SelectPlayer.
		if(Type){
			Modelcamera = GameObject.Find("ModelCamera").GetComponent<Camera>();
			GameObject obj = GameObject.Find("ModelCamera_1");
			if(obj!=null){
				obj.SetActive(false);
			}
		}else{
			Modelcamera = GameObject.Find("ModelCamera_1").GetComponent<Camera>();
			GameObject obj = GameObject.Find("ModelCamera");
			if(obj!=null){
				obj.SetActive(false);
			}
		}
		// InputCard and the model loaders append to these lists, so they are emptied before
		// rebuilding.
		modelList.Clear ();
		cards.Clear ();
		NameList.Clear ();		
		SetupUIWidgets();
	}
	
	public override void Hide()
	{
		// Destroying the panel also removes contents; CleanUp then nulls both so the next Show
		// builds them again.
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager; 
	}
	
	/// <summary>
	/// Click router for buttons and models; each button branch disables the Ring, Back and OK
	/// colliders and re-enables them in a callback invoked 0.7 s later, after the 0.2 s tweens have
	/// finished.
	/// </summary>
	public void OnBtnClicked(GameObject src) {
		// Back while browsing: hides the ability text, slides the controls off screen, then
		// OnLeaveCompleted2 pops the page.
		if (src == BackButton && ChangePage) {			
			Ring.GetComponent<BoxCollider>().enabled = false;
			BackButton.GetComponent<BoxCollider>().enabled = false;
			OKButton.GetComponent<BoxCollider>().enabled = false;
			TweenAlpha.Begin(Model_ability,0.2f,0f);
			TweenPosition.Begin(Title,0.2f,new Vector3(-750f,280f,-1f));
			TweenPosition.Begin(OKButton,0.2f,new Vector3(750f,-242f,-10));
			TweenPosition.Begin(BackButton,0.2f,new Vector3(-750f,-242f,-10));
			Invoke("OnLeaveCompleted2",0.7f);
		} else if (src == OKButton && ChangePage) {			
			ChangePage = false;
			type = Type;
			Ring.GetComponent<BoxCollider>().enabled = false;
			BackButton.GetComponent<BoxCollider>().enabled = false;
			OKButton.GetComponent<BoxCollider>().enabled = false;
			// Relies on modelList holding three models in the same order as ModelID, so that index
			// i matches Character i.
			for(int i=0;i<3;i++){
				if(i!=UpdatePage.Instance.Character ){
					if(modelList[i].GetComponent<UICharacter>()){
						modelList[i].GetComponent<UICharacter>().Out();
					}
				}
			}
			InfoLabel.text = UpdatePage.Instance.PlayerName;
			TweenAlpha.Begin(Model_ability,0.2f,0f);
			TweenPosition.Begin(Title,0.2f,new Vector3(-750f,280f,-10f));
			TweenPosition.Begin(OKButton,0.2f,new Vector3(750f,-242f,-10));
			TweenPosition.Begin(BackButton,0.2f,new Vector3(-750f,-242f,-10));
			Invoke("OnLeaveCompleted",0.7f);
		}else if (src == BackButton && !ChangePage) {	
			ChangePage = true;
			Ring.GetComponent<BoxCollider>().enabled = false;
			BackButton.GetComponent<BoxCollider>().enabled = false;
			OKButton.GetComponent<BoxCollider>().enabled = false;
			for(int i=0;i<3;i++){
				if(i!=UpdatePage.Instance.Character ){
					if(modelList[i].GetComponent<UICharacter>()){
						modelList[i].transform.GetChild(0).gameObject.SetActive(true);
						modelList[i].GetComponent<BoxCollider>().enabled = false;
						modelList[i].GetComponent<UICharacter>().Action("DidInStage",false);
					}
				}else{
					// The selected model is parented under AllModel so it turns with the carousel
					// again.
					modelList[i].transform.parent = AllModel.transform;
					modelList[i].GetComponent<BoxCollider>().enabled = false;
				}
			}
			CheckLabel.enabled = false;
			TweenAlpha.Begin(Model_ability,0.2f,1f);
			TweenPosition.Begin(Title,0.2f,new Vector3(-750f,280f,-1f));			
			TweenPosition.Begin(OKButton,0.2f,new Vector3(750f,-242f,-10));
			TweenPosition.Begin(BackButton,0.2f,new Vector3(-750f,-242f,-10));
			Invoke("OnLeaveCompleted2_1",0.7f);
		}else if (src == OKButton && !ChangePage) {			
			type = Type;
			Ring.GetComponent<BoxCollider>().enabled = false;
			BackButton.GetComponent<BoxCollider>().enabled = false;
			OKButton.GetComponent<BoxCollider>().enabled = false;
			TweenAlpha.Begin(names,0.2f,0f);
			TweenAlpha.Begin(CheckLabel.gameObject,0.2f,0f);
			TweenPosition.Begin(Title,0.2f,new Vector3(-750f,280f,-1f));
			TweenPosition.Begin(OKButton,0.2f,new Vector3(750f,-242f,-10));
			TweenPosition.Begin(BackButton,0.2f,new Vector3(-750f,-242f,-10));
			Invoke("OnLeaveCompleted_1",0.7f);
		}else if (src == modelList[0]){
			if(modelList[0].GetComponent<UICharacter>()){
				modelList[0].GetComponent<UICharacter>().Attack(5,0);
			}
		}else if (src == modelList[1]){
			if(modelList[1].GetComponent<UICharacter>()){
				modelList[1].GetComponent<UICharacter>().Attack(5,0);
			}			
		}else if (src == modelList[2]){
			if(modelList[2].GetComponent<UICharacter>()){
				modelList[2].GetComponent<UICharacter>().Attack(5,0);
			}
		}
	}
	
	/// <summary>
	/// Carousel loader: the extra OUT and IN clips back the Out() and "DidInStage" calls in
	/// OnBtnClicked. The model is parented to AllModel with its collider disabled.
	/// </summary>
	private void LoadModel_1(Game.CardInfo cardInfo)
	{
		if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName)) {
			AnimationHandler.AnimeID[] animIdLis = new AnimationHandler.AnimeID[]
			{
				AnimationHandler.AnimeID.WAIT,
				AnimationHandler.AnimeID.OUT,
				AnimationHandler.AnimeID.IN,
				AnimationHandler.AnimeID.ATTACK_01,
				AnimationHandler.AnimeID.ATTACK_02,
				AnimationHandler.AnimeID.ATTACK_03,
				AnimationHandler.AnimeID.ATTACK_04,
				AnimationHandler.AnimeID.ATTACK_05
			};
			UICharacter.Create(cardInfo.ID, animIdLis, delegate(UICharacter uiCharacter) {
				modelList.Add(model = uiCharacter.gameObject);
				model.AddComponent<BoxCollider>();
				model.GetComponent<BoxCollider>().center = new Vector3(0f,0.5f,0);
				model.GetComponent<BoxCollider>().size = new Vector3(0.35f,0.9f,0);
				model.GetComponent<BoxCollider>().enabled = false;
				SetupModel (model , string.Empty);
				model.transform.parent = AllModel.transform;
				model.transform.position = new Vector3(0,0,0);
			} , false);
		}
		// Each call re-places every model already in the list, so a model's slot depends on its
		// list index. Index 0 sits at z -0.4 facing 180 degrees, and indices 1 and 2 sit at 60 and
		// 300 degrees, spaced 120 degrees apart.
		for (int i = 0; i < modelList.Count; ++i) {
			if(i == 0){
				modelList[i].transform.localEulerAngles = new Vector3(0,180,0);
				modelList[i].transform.localPosition = new Vector3(0f,0f,-0.4f);	
			}else if(i == 1){
				modelList[i].transform.localEulerAngles = new Vector3(0,60,0);
				modelList[i].transform.localPosition = new Vector3(0.4f,0f,0.25f);					
			}else if(i == 2){
				modelList[i].transform.localEulerAngles = new Vector3(0,300,0);
				modelList[i].transform.localPosition = new Vector3(-0.4f,0f,0.23f);					
			}
		}
	}

	/// <summary>
	/// Row loader: each model is parented to this page and gets a CharacterModelName label, placed
	/// under contents, that shows its translated name. The label is kept in NameList at the same
	/// index as the model.
	/// </summary>
	private void LoadModel(Game.CardInfo cardInfo)
	{
		if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName)) {
			AnimationHandler.AnimeID[] animIdLis = new AnimationHandler.AnimeID[] 
			{
				AnimationHandler.AnimeID.WAIT,
				AnimationHandler.AnimeID.ATTACK_01,
				AnimationHandler.AnimeID.ATTACK_02,
				AnimationHandler.AnimeID.ATTACK_03,
				AnimationHandler.AnimeID.ATTACK_04,
				AnimationHandler.AnimeID.ATTACK_05
			};
			UICharacter.Create(cardInfo.ID, animIdLis, delegate(UICharacter uiCharacter) {
				modelList.Add(model = uiCharacter.gameObject);
				model.AddComponent<BoxCollider>();
				model.GetComponent<BoxCollider>().center = new Vector3(0f,0.16f,0);
				model.GetComponent<BoxCollider>().size = new Vector3(0.16f,0.36f,0);
				model.AddComponent<CreatePlayerModel>();
				SetupModel (model , string.Empty);
				model.transform.parent = gameObject.transform;
				model.transform.position = new Vector3(0,0,0);
				model.transform.localEulerAngles = new Vector3(0,180,0);;
			
				GameObject iobj=(GameObject)UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/CharacterModelName"));
				iobj.transform.parent = contents.transform;
				iobj.transform.localPosition = Vector3.zero;
				iobj.transform.localScale = Vector3.one;
				iobj.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(cardInfo.ID);
				NameList.Add(iobj);
				}, false);
		}
		// Each label is placed at x -337, -112 or 112 in UI space. Its position is projected to
		// the screen through uicamera and back into the world through Modelcamera, so the model's
		// x lines up under its label.
		for (int i = 0; i < modelList.Count; ++i) {
			if(i == 0){
				NameList[i].transform.localPosition = new Vector3(-337,200f,-1.5f);
				Vector3 v1 = uicamera.WorldToScreenPoint (NameList[i].transform.position);
				// The absolute z is used as a positive distance in front of Modelcamera for the
				// back-projection.
				Vector3 v2 = Modelcamera.ScreenToWorldPoint (new Vector3 (v1.x, v1.y, Mathf.Abs (v1.z)));
				modelList[i].transform.localPosition = new Vector3(v2.x,-0.25f,-1.5f);	
			}else if(i == 1){
				NameList[i].transform.localPosition = new Vector3(-112f,200f,-1.5f);
				Vector3 v1 = uicamera.WorldToScreenPoint (NameList[i].transform.position);
				Vector3 v2 = Modelcamera.ScreenToWorldPoint (new Vector3 (v1.x, v1.y, Mathf.Abs (v1.z)));
				modelList[i].transform.localPosition = new Vector3(v2.x,-0.25f,-1.5f);					
			}else if(i == 2){
				NameList[i].transform.localPosition = new Vector3(112f,200f,-1.5f);
				Vector3 v1 = uicamera.WorldToScreenPoint (NameList[i].transform.position);
				Vector3 v2 = Modelcamera.ScreenToWorldPoint (new Vector3 (v1.x, v1.y, Mathf.Abs (v1.z)));
				modelList[i].transform.localPosition = new Vector3(v2.x,-0.25f,-1.5f);
			}
		}
	}

	/// <summary>
	/// Reverse of the projection in LoadModel: model world position to screen through Modelcamera,
	/// then to UI world through uicamera. Each Player sprite is placed over its model with local z
	/// set to 0. Needs at least three models; a fourth is optional.
	/// </summary>
	private void SelectPlayer(){
		Player1.enabled = true;
		Vector3 V1 = Modelcamera.WorldToScreenPoint(modelList[0].transform.position);
		Vector3 V2 = uicamera.ScreenToWorldPoint (V1);
		Player1.transform.position = new Vector3(V2.x,V2.y,0f);
		Player1.transform.localPosition = new Vector3(Player1.transform.localPosition.x,Player1.transform.localPosition.y,0f);
		Vector3 V3 = Modelcamera.WorldToScreenPoint (modelList[1].transform.position);
		Vector3 V4 = uicamera.ScreenToWorldPoint (V3);
		Player2.transform.position = new Vector3(V4.x,V4.y,0f);
		Player2.transform.localPosition = new Vector3(Player2.transform.localPosition.x,Player2.transform.localPosition.y,0f);
		Vector3 V5 = Modelcamera.WorldToScreenPoint(modelList[2].transform.position);
		Vector3 V6 = uicamera.ScreenToWorldPoint (V5);
		Player3.transform.position = new Vector3(V6.x,V6.y,0f);
		Player3.transform.localPosition = new Vector3(Player3.transform.localPosition.x,Player3.transform.localPosition.y,0f);
		if (modelList.Count > 3) {
			Vector3 V7 = Modelcamera.WorldToScreenPoint (modelList[3].transform.position);
			Vector3 V8 = uicamera.ScreenToWorldPoint (V7);
			Player4.transform.position = new Vector3(V8.x,V8.y,0f);
			Player4.transform.localPosition = new Vector3(Player4.transform.localPosition.x,Player4.transform.localPosition.y,0f);
		}
		
	}
	
	/// <summary>
	/// Ignored while FadeIn is running. Example: with Character 0 and the carousel at y 0, Prev
	/// sets Character to 2 and FadeIn turns to 0 + (-120) = -120, the same facing as Show's 240 for
	/// index 2.
	/// </summary>
	public void Prev(){
		if (rotating) {
			return;
		}
		if(targetAngle == -360){
			targetAngle = 0;	
		}
		targetAngle = -120;
		// Wraps below 0 back to 2 so the three-slot carousel loops.
		--UpdatePage.Instance.Character;
		if (UpdatePage.Instance.Character < 0) {
			UpdatePage.Instance.Character = 2;
		}
		// The name and ability textures are swapped right away, before the rotation starts.
		names.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}",ModelName[UpdatePage.Instance.Character])) as Texture;
		names.GetComponent<UITexture>().MakePixelPerfect();
		
		Model_ability.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}",ModelAbility[UpdatePage.Instance.Character])) as Texture;
		Model_ability.GetComponent<UITexture>().MakePixelPerfect();
		
		StartCoroutine ("FadeIn");
	}
	
	
	/// <summary>
	/// Mirror of Prev. Example: from Character 2 at y 240, Next wraps to 0 and turns to 240 + 120 =
	/// 360, which matches Show's 0.
	/// </summary>
	public void Next(){
		if (rotating) {
			return;
		}
		if(targetAngle == 360){
			targetAngle = 0;	
		}
 		targetAngle = 120;	
		++UpdatePage.Instance.Character;
		if (UpdatePage.Instance.Character > 2) {
			UpdatePage.Instance.Character = 0;
		}
		names.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}",ModelName[UpdatePage.Instance.Character])) as Texture;
		names.GetComponent<UITexture>().MakePixelPerfect();
		
		Model_ability.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}",ModelAbility[UpdatePage.Instance.Character])) as Texture;
		Model_ability.GetComponent<UITexture>().MakePixelPerfect();
		
		StartCoroutine ("FadeIn");
	}
	
	/// <summary>
	/// Sets rotating for its whole run. The duration is the time of the last curve key, or 1 s if
	/// the curve has no keys. Each frame it interpolates AllModel from its starting angles toward y
	/// = targetAngle, using the curve value at the elapsed fraction.
	/// </summary>
	private IEnumerator FadeIn(){
		rotating = true;
		float duration = curve.length > 0 ? curve.keys[curve.length-1].time : 1;		
		
		Vector3 orgAngles = AllModel.transform.localEulerAngles;
		targetAngle += orgAngles.y;
		float timer = 0;
		
		while (timer <= duration) {
			float factor = curve.Evaluate(timer/duration);
			AllModel.transform.localEulerAngles = Vector3.Lerp(orgAngles,new Vector3(0,targetAngle,0),factor);
			yield return null;
			timer += Time.deltaTime;
		}
		rotating = false;
	}
	/// <summary>
	/// Adds one default card per ModelID in array order, so cards[i] pairs with Character i.
	/// </summary>
	private void InputCard()
	{
		for(int i=0;i<ModelID.Length;i++){
			Game.Card card = new Game.Card();
			card = MainUIGeneral.GenerateDefaultCard(ModelID[i],false);
			cards.Add(card);
		}
	}

	/// <summary>
	/// Shows only the Player sprite for index 0 to 3; any other index leaves all four unchanged.
	/// </summary>
	private void SelectEnabled(int index){
		if(index==0){
			Player1.enabled = true;
			Player2.enabled = false;
			Player3.enabled = false;
			Player4.enabled = false;
		}else if(index==1){
			Player1.enabled = false;
			Player2.enabled = true;
			Player3.enabled = false;
			Player4.enabled = false;
		}else if(index==2){		
			Player1.enabled = false;
			Player2.enabled = false;
			Player3.enabled = true;	
			Player4.enabled = false;			
		}else if(index==3){		
			Player1.enabled = false;
			Player2.enabled = false;
			Player3.enabled = false;	
			Player4.enabled = true;			
		}
	}
	
	/// <summary>
	/// Enters the confirm stage: slides the controls back in, shows CheckLabel, keeps the Ring
	/// collider off, and enables the buttons and every model collider.
	/// </summary>
	public void OnLeaveCompleted() {
		StopCoroutine("FadeIn");
		TweenPosition.Begin(Title,0.2f,new Vector3(-330f,280f,-10f));
		TweenPosition.Begin(OKButton,0.2f,new Vector3(278f,-242f,-10));
		TweenPosition.Begin(BackButton,0.2f,new Vector3(-278f,-242f,-10));
		CheckLabel.enabled = true;
		Ring.GetComponent<BoxCollider>().enabled = false;
		BackButton.GetComponent<BoxCollider>().enabled = true;
		OKButton.GetComponent<BoxCollider>().enabled = true;
		for(int i=0;i<modelList.Count;i++){
			modelList[i].GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	
	/// <summary>
	/// Final hand-off: destroys the models and contents but keeps panel, resets ChangePage, then
	/// pushes "UICreatePlayerProcess". A later Show therefore rebuilds contents inside the existing
	/// panel.
	/// </summary>
	public void OnLeaveCompleted_1() {
		for(int i=0;i<modelList.Count;i++){
			Destroy(modelList[i]);
		}
		FakeHiding();
		ChangePage = true;
		modelList.Clear ();
		cards.Clear ();
		NameList.Clear ();		
		manager.PushPage ("UICreatePlayerProcess");
	}
	
	/// <summary>
	/// Stops any rotation, destroys the loaded models, clears the lists, and returns to the
	/// previous page.
	/// </summary>
	public void OnLeaveCompleted2() {
		StopCoroutine("FadeIn");
		for(int i=0;i<modelList.Count;i++){
			Destroy(modelList[i]);
		}
		modelList.Clear ();
		cards.Clear ();
		NameList.Clear ();	
		manager.PopPage ();
	}
	
	/// <summary>
	/// Returns to browsing: hides CheckLabel, re-enables Ring and both buttons, and slides the
	/// controls back in.
	/// </summary>
	public void OnLeaveCompleted2_1() {
		CheckLabel.enabled = false;
		Ring.GetComponent<BoxCollider>().enabled = true;
		BackButton.GetComponent<BoxCollider>().enabled = true;
		OKButton.GetComponent<BoxCollider>().enabled = true;
		TweenPosition.Begin(Title,0.2f,new Vector3(-330f,280f,-1f));
		TweenPosition.Begin(OKButton,0.2f,new Vector3(278f,-242f,-10));
		TweenPosition.Begin(BackButton,0.2f,new Vector3(-278f,-242f,-10));
	}
	/// <summary>
	/// Indices 0 to 9 of widgets.collects must follow the order in the CharacterSelectContent
	/// prefab. These properties work only after SetupUIWidgets has assigned widgets.
	/// </summary>
	private UISprite Player1 { get { return (widgets.collects[0] as GameObject).GetComponent<UISprite>(); } }
	private UISprite Player2 { get { return (widgets.collects[1] as GameObject).GetComponent<UISprite>(); } }
	private UISprite Player3 { get { return (widgets.collects[2] as GameObject).GetComponent<UISprite>(); } }
	private UISprite Player4 { get { return (widgets.collects[3] as GameObject).GetComponent<UISprite>(); } }
	private GameObject BackButton { get { return widgets.collects[4] as GameObject; } }
	private GameObject OKButton { get { return widgets.collects[5] as GameObject; } }
	private UILabel InfoLabel { get { return (widgets.collects[6] as GameObject).GetComponent<UILabel>(); } }
	private GameObject Ring { get { return widgets.collects[7] as GameObject; } }
	private UILabel CheckLabel { get { return (widgets.collects[8] as GameObject).GetComponent<UILabel>(); } }
	private GameObject Title{ get { return widgets.collects[9] as GameObject; } }
	private WidgetsCollector widgets;


	
	void Start(){
		
	}
	
	/// <summary>
	/// Builds the page content from the prefab, adds carousel-only or row-only parts, wires the
	/// buttons, loads the models, and in row mode places the Player sprites last.
	/// </summary>
	private void SetupUIWidgets() {
		widgets = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/CharacterSelectContent") as GameObject).GetComponent<WidgetsCollector>();
		if(!Type){
			// The name and ability textures are created only when missing; they sit under
			// contents, so they are recreated after contents is destroyed.
			if (names == null) {
				names = (GameObject)Instantiate(Resources.Load("UILocal/Prefabs/CharacterNameTexture"));
				names.transform.parent = contents.transform;
				names.transform.localPosition = new Vector3 (0f,250f,-2f);
				names.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}",ModelName[UpdatePage.Instance.Character])) as Texture;
				names.GetComponent<UITexture>().MakePixelPerfect();
				names.GetComponent<UITexture>().alpha = 0;
				TweenAlpha.Begin(names,0.2f,1);
			}
			if (Model_ability == null) {
				Model_ability = (GameObject)Instantiate(Resources.Load("UILocal/Prefabs/CharacterNameTexture"));
				Model_ability.transform.parent = contents.transform;
				Model_ability.transform.localPosition = new Vector3 (0f,-240f,-2f);
				Model_ability.GetComponent<UITexture>().mainTexture = Resources.Load(string.Format("Texture/UI/{0}",ModelAbility[UpdatePage.Instance.Character])) as Texture;
				Model_ability.GetComponent<UITexture>().MakePixelPerfect();
				Model_ability.GetComponent<UITexture>().MakePixelPerfect();
				Model_ability.GetComponent<UITexture>().alpha = 0;
				TweenAlpha.Begin(Model_ability,0.2f,1);
			}
			// In the carousel layout Ring gets a CreatePlayerModel component, and CheckLabel is
			// prepared but stays hidden until the confirm stage.
			Ring.AddComponent<CreatePlayerModel>();
			CheckLabel.text = CommonData.Instance.TranslatedString (5001005);
			CheckLabel.enabled = false ;
		}else{
			Ring.transform.localPosition = new Vector3(20,-205,0);	
		}
		SetupButton(BackButton,MainUIGeneral.FormatString(5000011));
		SetupButton(OKButton,MainUIGeneral.FormatString(5000014));
		OKButton.GetComponent<BoxCollider>().enabled = true ;
		BackButton.GetComponent<BoxCollider>().enabled = true ;
		InfoLabel.text = CommonData.Instance.TranslatedString (5001000);
		Player1.enabled = false;
		Player2.enabled = false;
		Player3.enabled = false;
		Player4.enabled = false;
		
		// AllModel is created at the scene root the first time and then reused across visits,
		// which Show's angle restore depends on.
		if (AllModel == null) {
			AllModel = (GameObject)Instantiate(Resources.Load("UILocal/Prefabs/AllModel"));
			AllModel.transform.localPosition = new Vector3(0f,-0.45f,0f);
		}
		TweenAnimation();
		InputCard();
		// The listener's load-complete handler does nothing; the task below is started with it and
		// no task data.
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadComplete = delegate(int index){
		};
		
		foreach (Game.Card card in cards) {
			if (card != null) {
				if (Type) {
					LoadModel (card.Info);
				} else {
					LoadModel_1 (card.Info);
				}
			}
		}	
		assetmodel = new ABAssetModel();
		assetmodel.InceptTask(null, listener, false);
		if(Type){
			// Must run after the loaders, because it reads modelList[0] to [2].
			SelectPlayer ();
		}
	}

	/// <summary>
	/// Slides the title and buttons to their on-screen positions; the off-screen positions at x
	/// ±750 are used when leaving.
	/// </summary>
	private void TweenAnimation() {
		TweenPosition.Begin(Title,0.2f,new Vector3(-330f,280f,-10f));
		TweenPosition.Begin(OKButton,0.2f,new Vector3(278f,-242f,-1f));
		TweenPosition.Begin(BackButton,0.2f,new Vector3(-278f,-242f,-1f));
	}
	
	/// <summary>
	/// Waits 0.3 s, loads row-layout models for every card, places the Player sprites, then starts
	/// the carousel rotation.
	/// </summary>
	private IEnumerator ModelLoading() {
		yield return new WaitForSeconds(0.3f);
		foreach (Game.Card card in cards) {
			if (card != null) {
				LoadModel (card.Info);				
			}
		}
		SelectPlayer ();
		StartCoroutine ("FadeIn");
	}
	
	/// <summary>
	/// Sets the button's child label if there is one, then routes its clicks to OnBtnClicked on
	/// this object with a confirm sound.
	/// </summary>
	void SetupButton(GameObject button, string text) {
		if(button.GetComponentInChildren<UILabel>() != null) {
			button.GetComponentInChildren<UILabel>().text = text;
		}
		
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	/// <summary>
	/// Same wiring as SetupButton, applied to model objects so that taps on them reach
	/// OnBtnClicked.
	/// </summary>
	void SetupModel(GameObject button, string text) {
		if(button.GetComponentInChildren<UILabel>() != null) {
			button.GetComponentInChildren<UILabel>().text = text;
		}
		
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	/// <summary>
	/// Adds the clips only once per widgets object; PageContentsAni needs at least three entries,
	/// and entry 2 is registered under two names.
	/// </summary>
	void SetupAnimations() {
		if(widgets.gameObject.animation == null) {
			widgets.gameObject.AddComponent<Animation>();
			widgets.gameObject.animation.AddClip(PageContentsAni[0], "enter");
			widgets.gameObject.animation.AddClip(PageContentsAni[1], "leave1");
			widgets.gameObject.animation.AddClip(PageContentsAni[2], "leave2");
			widgets.gameObject.animation.AddClip(PageContentsAni[2], "leaveBack");
		}
	}
	
	/// <summary>
	/// The callback fires after a fixed 0.25 s, whatever the clip's length.
	/// </summary>
	void PlayAnimation(string clipName, string callback) {
		widgets.gameObject.animation.Play(clipName);
		if(callback != null) Invoke(callback, 0.25f);
	}
	
	/// <summary>
	/// Clearing contents lets the next Show pass its early return and rebuild.
	/// </summary>
	void CleanPart() {
		contents = null;
	}
	
	void CleanUp() {
		CleanPart();
		panel = null;
	}
	
	/// <summary>
	/// Removes the page content but keeps panel, unlike Hide.
	/// </summary>
	void FakeHiding() {
		Destroy(contents);
		CleanPart();
	}
	/// <summary>
	/// Releases the asset map held by the ABAssetModel created in SetupUIWidgets.
	/// </summary>
	void OnDestroy() {
		assetmodel.ReleaseAssetMap();
		assetmodel = null;
		MRelease.ClearAllObjectPoint (this);
	}
	ABAssetModel assetmodel;
	static ABAssetModel.Listener.FnCompleteHandler duc;
}

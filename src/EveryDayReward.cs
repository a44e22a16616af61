/*
 * Shows a quest reward popup for one card. Show must run before Start, since Start reads the quest
 * row by QuestId to fill the labels and star icons. Show adds a non-clickable card preview and,
 * after a short delay, builds a posed 3D model of the same card under the model camera. Close and
 * the buy button both play the scale tween backward and destroy the model. When the tween
 * finishes, Close pushes the main page and the buy button runs OnPageLeave, and each then destroys
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
public class EveryDayReward : MonoBehaviour {
	public int QuestId;
	public GameObject ModelPos;
	public GameObject viewPos;
	public UILabel Title;
	public UIButton CloseBtn;
	public UILabel InfoLable;
	public GameObject CardPos;
	public UIButton BuyBtn;
	public UILabel BuyText;
	public List<GameObject> StartObj = new List<GameObject>();
	public TweenScale ts;
	public delegate void CallBackDelegate();
	public CallBackDelegate OnPageLeave;
	public void Show(int id){
		QuestId = id;
		CardButton card = NGUITools.AddChild(CardPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
		card.ShowCardButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[id].rewardCardId1, false));
		card.gameObject.GetComponent<BoxCollider>().enabled = false;
		// The model is built 0.15 seconds later by CreateModel, which reads the QuestId set above.
		Invoke ("CreateModel", 0.15f);

	}

	void CreateModel(){
		AnimationHandler.AnimeID[] anims =
			new AnimationHandler.AnimeID[]{ 
							AnimationHandler.AnimeID.WAIT,
							AnimationHandler.AnimeID.ATTACK_01,
							AnimationHandler.AnimeID.ATTACK_02,
							AnimationHandler.AnimeID.ATTACK_03,
							AnimationHandler.AnimeID.ATTACK_04,
							AnimationHandler.AnimeID.ATTACK_05,
							AnimationHandler.AnimeID.SKILL,
							AnimationHandler.AnimeID.SKILL_CATCH,};


		UICharacter.Create(CommonData.Instance.QuestTable[QuestId].rewardCardId1, anims, (uiCharacter) => {
			uiCharacter.Pose(true, false, false, 1f);
			// Destroys a model from an earlier callback, so only one model stays on screen.
			if(model != null)
				DestroyImmediate(model);
			model = uiCharacter.gameObject;
			// Maps ModelPos from the GUI camera to the model camera through screen space. Abs
			// keeps the depth passed to ScreenToWorldPoint non-negative.
			Vector3 screenPos = Main.Instance.topFrame.GUI_Camera.WorldToScreenPoint(ModelPos.transform.position);
			Vector3 worldPos = Main.Instance.topFrame.modelCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(screenPos.z)));
			// Only the mapped x is kept, while y and z are fixed values.
			model.transform.localPosition = new Vector3(worldPos.x, -0.415f, -0.6f);
			model.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
			ModelUse use = model.AddComponent<ModelUse>();
			viewPos.collider.enabled = true;
			// Swipes on viewPos spin the model, and clicks go to the model's OnBtnClicked.
			viewPos.AddComponent<SpinWithSwipe>().target = model.transform;
			MainUIGeneral.AddUIButtonMessage(viewPos, model, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
			}, true
			               );
	}
	ModelLoad modelload;
	ABAssetModel assetModel;
	GameObject model;
	void Start () {
		Title.text = CommonData.Instance.TranslatedString(5066260);
		EventDelegate.Add(CloseBtn.onClick, Close);
		EventDelegate.Add(BuyBtn.onClick, GotoBuy);
		BuyText.text = CommonData.Instance.TranslatedString(5066262);
		InfoLable.text = string.Format(MainUIGeneral.FormatString(5066261), CommonData.Instance.QuestTable[QuestId].targetParam2, MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[QuestId].rewardCardId1, false).Star, MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[QuestId].rewardCardId1, false).Info.Name);
		// StartObj needs at least Star entries: a 4-star card turns on StartObj[0] to StartObj[3].
		for(int i = 0;i < MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[QuestId].rewardCardId1, false).Star;i++){
			StartObj[i].SetActive(true);
		}
		viewPos.GetComponent<UIGrid>().repositionNow = true;
	}

	void Close(){
		ts.PlayReverse();
		Destroy(model);
		// The handler runs once the reversed tween finishes, so the popup stays until it has
		// shrunk.
		EventDelegate.Add(ts.onFinished, () => {
			Main.Instance.PageManager.PushPage("MainPage");
			Destroy(gameObject);
		});
	}

	void GotoBuy(){
		ts.PlayReverse();
		Destroy(model);
		EventDelegate.Add(ts.onFinished, () => {
			if (OnPageLeave != null)
				OnPageLeave();
			Destroy(gameObject);
		});
	}

}

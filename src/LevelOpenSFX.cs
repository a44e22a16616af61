/*
 * Fills an unlock popup from one OpenlevelTable row: icon, title, info and required level. It also
 * wires the back button. Clicking back slides the content off to the left and then destroys the
 * popup.
 */
using UnityEngine;

public class LevelOpenSFX : MonoBehaviour {
	public UISprite MainIcon;
	public UILabel TitleName,InfoLabel,LevelLabel;
	public GameObject BackBtn,content;
	
	public void Show(int id)
	{
		MainIcon.spriteName = CommonData.Instance.OpenlevelTable.Data[id].IconName;
		MainIcon.MakePixelPerfect();
		TitleName.text = CommonData.Instance.TranslatedString(CommonData.Instance.OpenlevelTable.Data[id].Title);
		InfoLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.OpenlevelTable.Data[id].Info);
		LevelLabel.text = string.Format(MainUIGeneral.FormatString(5066200),CommonData.Instance.OpenlevelTable.Data[id].Level);
		
		MainUIGeneral.AddUIButtonSoundPlayer(BackBtn,MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(BackBtn,"OpenLevel","backBtn");
		
		UIButton btn=BackBtn.GetComponent<UIButton>();
		// Clearing first keeps repeated Show calls from stacking handlers.
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick,new EventDelegate.Callback(OnLevelOpen));
	}
	
	void OnLevelOpen()
	{
		TweenPosition.Begin(content,0.2f,new Vector3(-1500f,0,0));
		// Destroying after 0.25 s lets the 0.2 s slide finish.
		GameObject.Destroy(gameObject,0.25f);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}

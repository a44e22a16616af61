/*
 * Lays out one button per level group in a three-column grid. A click passes the group to
 * OnChangeLevel and destroys this selector, but only if the group is open. A message box refuses
 * the group when the player's level is below its open level, or when either of two prerequisite
 * groups is not cleared. The back button shrinks the selector and destroys it when the tween
 * finishes.
 */
using UnityEngine;
using Game;

public class LevelSelect : MonoBehaviour
{
	public GameObject DataItem;
	public UILabel TitleName;
	public GameObject BackBtn;
	public GameObject ParentObj;
	public object[] LevelGroupData;
	public CallBackDelegate OnChangeLevel;
	private int y_Spacing = 90;
	private int x_Spacing = 220;
	private Vector2 FirstPos = new Vector2( -220, 240);
	private int Wrap = 3;
	
	public GameObject content;
	
	public delegate void CallBackDelegate(LevelGroup group);
	
	
	public void ShowChangeLevelGroup(object[] GroupData)
	{
		LevelGroupData = GroupData;
		// index is 1-based for the course button names, so the first item is LevelGroup_1.
		int index = 1;
		for(int i=0 ; i<LevelGroupData.Length ; i++)
		{
			GameObject item = NGUITools.AddChild(ParentObj, Resources.Load("UILocal/Prefabs/LevelOptions") as GameObject);
			item.GetComponent<LevelOptions>().LevelGroup = LevelGroupData[i] as LevelGroup;
			UIButton button = item.GetComponent<UIButton>();
			// Clearing onClick first leaves OnBtnClick as the only click handler.
			button.onClick.Clear();
			EventDelegate.Add(button.onClick, OnBtnClick);
			MainUIGeneral.AddCourseButton(item, "BattleRoundPage", "LevelGroup_" + index);
			MainUIGeneral.AddUIButtonSoundPlayer(item, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(item);
			// Items fill column i%3 and row i/3; e.g. i = 4 gives column 1, row 1, so x = -220 +
			// 220 = 0 and y = 240 - 90 = 150.
			item.transform.localPosition = new Vector3( FirstPos.x +  x_Spacing*(i%Wrap) , FirstPos.y - y_Spacing*(i/Wrap)  , 0);
			index++;
		}
		
		ParentObj.GetComponent<UIScrollView>().ResetPosition();
		TitleName.text = CommonData.Instance.TranslatedString(6000000);
		SetupBtn(BackBtn, "BackBtn");
	}
	
	void OnBtnClick()
	{
		// UIButton.current is the button being clicked, so each check reads that button's level
		// group.
		if(UIButton.current.gameObject.GetComponent<LevelOptions>().LevelGroup.Info.m_GroupOpenLevel > GameApp.Instance.SelfData.Level)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000031);
			
			info.infomation = string.Format(MainUIGeneral.FormatString(5000380), UIButton.current.gameObject.GetComponent<LevelOptions>().LevelGroup.Info.m_GroupOpenLevel);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info,this.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
		}
		else if (!GameApp.Instance.SelfData.IsLevelGroupClear(UIButton.current.gameObject.GetComponent<LevelOptions>().LevelGroup.Info.m_GroupOpenTypeID)
			 || !GameApp.Instance.SelfData.IsLevelGroupClear(UIButton.current.gameObject.GetComponent<LevelOptions>().LevelGroup.Info.m_ConditionValue))
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000031);
			info.infomation = string.Format(MainUIGeneral.FormatString(5000399), UIButton.current.gameObject.GetComponent<LevelOptions>().LevelGroup.Info.Name);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info, this.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
		}
		else
		{
			// Without a listener, an allowed click does nothing and the selector stays open.
			if(OnChangeLevel != null)
			{
				CourseManager.Instance.NextStepForSendMessage();
				OnChangeLevel(UIButton.current.gameObject.GetComponent<LevelOptions>().LevelGroup);
				Destroy(this.gameObject);
			}
		}
	}
	
	private void SetupBtn(GameObject button, string courseNumber) 
	{
		UIButton obj = button.GetComponent<UIButton>();
		obj.onClick.Clear();
		EventDelegate.Add(obj.onClick, OnBackClick);
		MainUIGeneral.AddCourseButton(button, "BattleRoundPage", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	private void OnBackClick()
	{
		// GetComponent finds the TweenScale that Begin just started. Clearing onFinished first
		// makes Leave its only finish handler.
		TweenScale.Begin(this.gameObject, 0.3f, Vector3.zero);
		TweenScale obj = this.gameObject.GetComponent<TweenScale>();
		obj.onFinished.Clear();
		EventDelegate.Add(obj.onFinished,Leave);
	}
	
	private void Leave()
	{
		Destroy(this.gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

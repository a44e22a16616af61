/*
 * Builds a popup that lists areas as clickable options and reports the user's choice through a
 * callback. Show instantiates the popup, adds one option per dictionary entry, stores each entry
 * on its option and wires the option and back buttons. A click shrinks the popup to zero scale
 * over 0.3 seconds. When that tween finishes, Select or Leave passes Select or Cancel to the
 * handler and then destroys the popup, so the handler reads selectArea during that call.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class AreaSelect : MonoBehaviour {
	
	public enum EventType
	{
		Select,
		Cancel
	};
	
	public delegate void CallBackDelegate(Game.LevelGroup group);
	
	public delegate void EventHandler(EventType t, AreaSelect target);
	
	public GameObject DataItem; 			//预设载体
	public UILabel TitleName;
	public GameObject BackBtn;
	public GameObject ParentObj;			//挂载元数据预制体
	public Dictionary<string,Game.AreaEntry> AreaData;
	
	public CallBackDelegate OnChangeLevel;
	
	/// <summary>
	/// Options fill Wrap columns left to right, x_Spacing apart, and each new row drops y_Spacing
	/// below FirstPos.
	/// </summary>
	int y_Spacing = 90;
	int x_Spacing = 340;
	Vector2 FirstPos = new Vector2(-180,240);
	
	int Wrap = 2;
	
	public GameObject content; //预制
	public Game.AreaEntry selectArea;

	/// <summary>
	/// Starts as an empty delegate; Show replaces it with the caller's handler, which may be null,
	/// hence the checks in Select and Leave.
	/// </summary>
	private EventHandler eventHandler = delegate {  };
	
	public static AreaSelect Show(GameObject parent,
	                              EventHandler eventHandler,
	                              Dictionary<string,AreaEntry> areaGroup)
	{
		AreaSelect areaSelect =  NGUITools.AddChild(parent,
                                             Resources.Load("UILocal/Prefabs/AreaSelect") as GameObject).GetComponent<AreaSelect>();
		
		areaSelect.AreaData = areaGroup;
		areaSelect.eventHandler = eventHandler;
		areaSelect.selectArea = null;
		// Sets each option's grid slot in dictionary enumeration order; e.g. i = 3 gives column 1
		// and row 1, so x = -180 + 340 = 160 and y = 240 - 90 = 150.
		int i = 0;
		
		foreach(KeyValuePair<string,Game.AreaEntry> kvp in areaGroup)
		{
			GameObject infoOption = NGUITools.AddChild(areaSelect.ParentObj,
			                                          Resources.Load("UILocal/Prefabs/AreaInfiOption") as GameObject);

			UIButton btn = infoOption.GetComponent<UIButton>();
			// Clearing first leaves OnBtnClick as the option's only click handler.
			btn.onClick.Clear();
			EventDelegate.Add(btn.onClick, areaSelect.OnBtnClick);

			AreaInfiOption areaOpt = infoOption.GetComponent<AreaInfiOption>();
			areaOpt.Name.text = kvp.Value.name;
			areaOpt.info = kvp.Value;

			MainUIGeneral.AddCourseButton(infoOption, "AreaSelect", kvp.Value.name);
			MainUIGeneral.AddUIButtonSoundPlayer(infoOption, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(infoOption);
			
			//摆位置
			infoOption.transform.localPosition = 
				new Vector3(areaSelect.FirstPos.x + areaSelect.x_Spacing * ( i %
                            areaSelect.Wrap),
                            areaSelect.FirstPos.y - areaSelect.y_Spacing * ( i / areaSelect.Wrap));
			
			i++;
		}
		
		areaSelect.ParentObj.GetComponent<UIScrollView>().ResetPosition();
		
		areaSelect.TitleName.text = CommonData.Instance.TranslatedLocalString(316);
		
		areaSelect.SetupBtn(areaSelect.BackBtn, "BackBtn"); 
		return areaSelect;
	}
	
	private void OnBtnClick () {
		selectArea = UIButton.current.gameObject.GetComponent<AreaInfiOption>().info;

		// TweenScale.Begin attaches or reuses a TweenScale on the popup, which GetComponent then
		// finds; clearing onFinished keeps a single completion handler, so Select runs once.
		TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
		TweenScale ts = gameObject.GetComponent<TweenScale>();
		ts.onFinished.Clear();
		EventDelegate.Add(ts.onFinished, Select);
	}
	
	private void SetupBtn(GameObject button, string courseNumber)
	{
		UIButton btn = button.GetComponent<UIButton>();
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, OnBackClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}	
	
	private void OnBackClick () {
		TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
		TweenScale ts = gameObject.GetComponent<TweenScale>();
		ts.onFinished.Clear();
		EventDelegate.Add(ts.onFinished, Leave);
	}
	
	private void Select () {
		if(eventHandler != null)
		{
			eventHandler(EventType.Select, this);
		}
		Destroy(gameObject);
	}
	
	private void Leave () {
		if(eventHandler != null)
		{
			eventHandler(EventType.Cancel, this);
		}
		Destroy(gameObject);
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}

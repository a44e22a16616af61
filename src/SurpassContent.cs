using UnityEngine;
using System.Collections.Generic;
using Game;
using System;

/// <summary>
/// Panel for raising a card past its limit: holds the main and material card slots and the row of
/// star points, and opens and closes with a scale tween.
/// </summary>
public class SurpassContent : MonoBehaviour {

	// spass left main window and equip
	public GameObject leftWindow;
	// spass right main window and equip
	public GameObject rightWindow;
		
	public UILabel mainName;
	public UILabel mainLV;
	public UILabel mainExp;
	public UILabel mainSkill;
	public UILabel mainExpValue;
	public UILabel mainExpNextValue;
	public UILabel mainSurpassLabel;
	
	// main card cb position
	public Transform mainCBPos;
	
	// main card rank
	public RankBar mainRankBar;
	
	
	// main card propertys
	public UILabel[] propertys;
	
	// main card innate
	public UILabel[] append;
	
	// skill in card
	public SkillInfoBar mainSkillInfo;
	
	// skill points panel
	public GameObject mainPointPanel;
	
	// exp of skill
	public UILabel mainSKExp;
	
	// cur level bar
	public UISlider mainSKBar;
	
	// extra level bar
	public UISlider mainSKExtraBar;

	// mat name
	public UILabel matName;
	
	// mat lvl
	public UILabel matLV;
	
	// mat lv value
	public UILabel matLVValue;
	
	// mat exp
	public UILabel matExp;
	
	// mat exp value
	public UILabel matExpValue;
	
	// mat cb pos
	public Transform matCBPos;
		
	// bar cb pos
	public Transform BarCBPos;
	
	public UILabel waring;
	
	public UILabel waringMoney;
	
	// cost position
	public Transform costPos;
	
	public GameObject button;
	
	// main card Object
	public CardButton mainCB;
	
	// mat card Object
	public CardButton matCB;
	
	// bar card Object
	public CardButton BarCB;
	
	public List<SurpassPoint> mainPoint;
	public List<SurpassPoint> matPoint;
	
	public UIMultipleLabel mainLVML;
	public UILabel money;
	public UIMultipleLabel moneyML;
	
	public int MatBarMaxWidth;
	public UISprite MatBar;
	
	//取得點擊，關閉本頁面，會設置到LocalAlbumPageManager去顯示
	private CloseBtnCallBack Close;
	
	public GameObject DropGuideBtn;
	public GameObject WaringPos;
	public GameObject CloseButton;
	public void SetCloseBtnCallBack(CloseBtnCallBack Msg)
	{
		Close = Msg;	
	}

	void Start () {
		// Start almost invisible so the 0.2s tween grows the panel from 1% to full size.
		gameObject.transform.localScale = Vector3.one * 0.01f;
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		
		// Escape is bound to the close button, so the key goes through the same close path as a
		// click.
		KeyBindButton CBtn = CloseButton.AddComponent<KeyBindButton>();
		CBtn.Initialize(this.gameObject, KeyCode.Escape);
	}
	
	// call by pageManager to initOBJ
	public void Initialize(int mainPointSize = 4) {
		// card button
		GameObject cb = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
		// Card buttons are parented to the slot markers' parents and moved onto the markers, so a
		// marker only supplies a position.
		mainCB = NGUITools.AddChild(mainCBPos.parent.gameObject, cb).GetComponent<CardButton>();
		matCB = NGUITools.AddChild(matCBPos.parent.gameObject, cb).GetComponent<CardButton>();
		
		mainCB.transform.localPosition = mainCBPos.localPosition;
		matCB.transform.localPosition = matCBPos.localPosition;
		
		// do not bind the pop card message on this card button
		mainCB.dontAddCardButtonEvent = true;
		matCB.dontAddCardButtonEvent = true;
		
		// Taken before anything changes the bar, so later code can scale MatBar against its full
		// width.
		MatBarMaxWidth = MatBar.width;
		
		GameObject prefabPoint = Resources.Load("UILocal/Prefabs/SurpassPoint") as GameObject;
		// Always eight points; mainPointSize only picks which one gets the end flag (index
		// mainPointSize - 1, so 3 by default).
		for (int i = 0; i < 8; i++) {
			Vector3 pos = new Vector3();
			for(int j = 0; j < i; j++) {
				// Each point starts where the ones before it end, overlapping by 5: if every point
				// is 30 wide, point 2 sits at x = 25 + 25 = 50. This reads mainPoint[j], so
				// mainPoint must be empty before this call or the widths come from older entries.
				pos.x += NGUIMath.CalculateRelativeWidgetBounds(mainPointPanel.transform, mainPoint[j].transform).size.x - 5;
			}
			
			SurpassPoint point = NGUITools.AddChild(mainPointPanel, prefabPoint).GetComponent<SurpassPoint>();
			point.Setup(SurpassPoint.Type.Empty, (i == mainPointSize - 1));
			point.transform.localPosition = pos;
			
			mainPoint.Add(point);
		}
	}
	
	public void OnCloseClicked()
	{
		// IsClickBtn is a shared click lock released by BtnClickCD, so a second click during the
		// close tween is ignored.
		if(!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			
			//下一則教學訊息
			CourseManager.Instance.NextStepForSendMessage();
			
			TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
			// 0.22s is just past the 0.2s shrink tween, so the callback runs once the panel has
			// visibly closed.
			Invoke("Leave", 0.22f);
		}
	}
	
	private void Leave()
	{
		if( Close != null)
		{
			Close();
		}
	}
	public delegate void CloseBtnCallBack();
	
	void OnDestroy()
	{
		Close = null;
		// Dropping the callback first means a Leave still pending after destroy does nothing.
		MRelease.ClearAllObjectPoint(this);
	}
}

/*
 * Shows a popup that stacks reward result blocks in a scroll panel. Show instantiates the prefab
 * under a parent, places and scales it, and returns the component. Each ShowCard call then appends
 * one WipeOutScrollPanel block. Both buttons route through OnBtnClick to delegates supplied by the
 * caller. A checkbox toggles a per-account PlayerPrefs value.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using Game;

public class ShowItemListPanel : MonoBehaviour
{
	public List<GameObject> ShowCardItem;
	
	public GameObject Button1;
	public GameObject Button2;
	
	public UILabel Btn1Label;
	public UILabel Btn2Label;
	public UILabel Btn2NumLabel;
	
	public ScrollPanel scrollPanel;
	
	public delegate void OnButtnClick();
	public OnButtnClick OnBtn1Click = null;
	public OnButtnClick OnBtn2Click = null;
	
	public string Name = "ShowItemListPanel";
	
	//LegendCoolDown
	public int IsShowLeaveLegendRewardWorring {
		get {
			// The key is prefixed with the account id, and it reads as 1 when nothing has been
			// stored yet.
			return PlayerPrefs.GetInt(string.Format("{0}_IsShowLeaveLegendRewardWorring", GameApp.Instance.SelfData.AccountID),1);
		}
		set{
			// When portalAccountId is 0, the assignment is dropped and the getter keeps returning
			// the stored or default value.
			if (LoginPage.portalAccountId != 0) {
				PlayerPrefs.SetInt(string.Format("{0}_IsShowLeaveLegendRewardWorring", GameApp.Instance.SelfData.AccountID), value);
			}
		}
	}
	public bool isCanClickCheckBox;
	/// <summary>
	/// The first call only arms isCanClickCheckBox. Toggling starts from the second call.
	/// </summary>
	public void EnterCheckBox(){
		if(isCanClickCheckBox){
			CheckShowLegendRewardWorring();
		}else{
			isCanClickCheckBox = true;
		}
	}
	//反轉共同設定
	public void CheckShowLegendRewardWorring(){
		// Flips 1 to 0. Any other stored value, including 0, becomes 1.
		if (IsShowLeaveLegendRewardWorring == 1) {
			IsShowLeaveLegendRewardWorring = 0;
		} else {
			IsShowLeaveLegendRewardWorring = 1;
		}
	}
	

	public static ShowItemListPanel Show(GameObject Parent){
		GameObject Container = NGUITools.AddChild(Parent,Resources.Load("UILocal/Prefabs/ShowItemListPanel") as GameObject);
		Container.layer = LayerMask.NameToLayer("Default");
		var objChild = Container.GetComponentsInChildren<Transform>(true);
		foreach(var item in objChild){
			item.gameObject.layer = Container.layer;
		}
		Container.transform.localPosition = new Vector3(0,20,-650);
		Container.transform.localScale = Vector3.one * 0.85f;
		return Container.GetComponent<ShowItemListPanel>();
	}

	/* 秀注靈石 */
	int Times = 0;
	public void ShowCard(List<Card> RewardCardList,string Content,string Btn2NumStr="0"){
		// A null or empty list logs and returns before Times is incremented, so it does not count
		// as a block.
		if(RewardCardList == null || RewardCardList.Count <= 0){
			Debug.Log ("ShowItemListPanel Item Empty");
			return;
		}
		
		if(ShowCardItem == null)
			ShowCardItem = new List<GameObject>();
		
		// Times is the one-based block number passed to ShowWipeOut. From the third block on, the
		// scroll bar is set to 1 three frames later.
		Times++;
		Btn2NumLabel.text = Btn2NumStr;
		GameObject ShowCardIteme = NGUITools.AddChild(scrollPanel.ObjParent,Resources.Load("UILocal/Prefabs/wipeoutscrollpanel") as GameObject);
		WipeOutScrollPanel script = ShowCardIteme.GetComponent<WipeOutScrollPanel>();
		script.panel = gameObject;
		ShowCardItem.Add(ShowCardIteme);
		ShowCardIteme.layer = LayerMask.NameToLayer("Default");
		var objChild = ShowCardIteme.GetComponentsInChildren<Transform>(true);
		foreach(var item in objChild){
			item.gameObject.layer = ShowCardIteme.layer;
		}
		
		if(Times >2)
			CDaemon.CallAfterFrames (3,()=>{scrollPanel.ScrollBar.GetComponent<UIScrollBar>().value=1;});
		
		script.ShowWipeOut(RewardCardList,Times,Content);
	}
	
	public void OnLeave()
	{
		Destroy(gameObject);
	}
	
	public void OnBtnClick(){
		// UIButton.current identifies the pressed button. A click on either button with no
		// delegate assigned does nothing.
		GameObject obj = UIButton.current.gameObject;
		if(obj.Equals(Button1)){
			if(OnBtn1Click != null) OnBtn1Click();
		}
		
		else if(obj.Equals(Button2)){
			if(OnBtn2Click != null) OnBtn2Click();
		}
	}
}

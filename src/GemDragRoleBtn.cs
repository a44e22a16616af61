/*
 * Extends the NGUI drag-drop item so a card button on the gem page can be dragged onto the surface
 * named "Main". When a drag starts, it finds the NewGemPage clone and records the dragged card
 * from GemGroupCardButton.showCard. It then hides the fragment bar and any guide-finger effect,
 * scales the item to 1.3, and moves it under the button's Parent on the "PCName" layer. On release
 * over "Main", it plays a sound and copies the page's PickCard into UseCard. The page then
 * refreshes its gems and recalculates resonance level and money.
 */
#define __ENABLE_PLATFORM_APPSTORE__
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Examples/Drag and Drop Item (Example)")]
public class GemDragRoleBtn : UIDragDropItem
{
	public NewGemPage newGemPage;

	public GemGroupCardButton gemGroupCardButton;
	public int CurrentGroup
	{
		//取得/設置當前編隊（0～4為玩家自編隊、100為鷹小隊）
		set{ Game.GameApp.Instance.SelfData.CurrentGroupID = value;}
		get{ return Game.GameApp.Instance.SelfData.CurrentGroupID;}
	}
	
	public Game.Card cardData;
	public List<Game.Card> cards = new List<Game.Card>();
	
	//卡片品階顏色陣列
	Color[] nameColors = new Color[]
	{
		new Color(1.0f,1.0f,1.0f), // white
		new Color(0.0f, 0.9019608f, 0.0f),  // green
		new Color(0f, 0.5882353f, 1f), // blue
		new Color(1.0f, 0.43137255f, 1f), // purple
		new Color(0.98039216f, 1f, 0f),  //yellow
		new Color(1f, 0.7058824f, 0f) // orange
	};

	public int gg = 100;
	protected override void OnDragDropStart ()
	{
		newGemPage = GameObject.Find ("NewGemPage(Clone)").GetComponent<NewGemPage> ();
		// While the page's info panel is open, the method returns before base.OnDragDropStart, so
		// no drag starts.
		if(newGemPage.isInfoOpen == true){
			return;
		}
		if(CourseManager.Step != string.Empty){
		}
		base.OnDragDropStart();
		// A separate UIPanel at depth 15 is added so the dragged item draws above the rest of the
		// list.
		UIPanel _newPanel = this.gameObject.AddComponent<UIPanel>();

		_newPanel.depth=15;
		gameObject.GetComponent<GemGroupCardButton>().ScrapEXP.gameObject.SetActive(false);
		//拖曳傳值
		cardData = gameObject.GetComponent<GemGroupCardButton>().showCard;
		if(gameObject.transform.Find("sfx_guide_finger_r(Clone)")!=null)
		{
			GameObject _child=gameObject.transform.Find("sfx_guide_finger_r(Clone)").gameObject;
			if(_child!=null){_child.SetActive(false);}
		}
		else if(gameObject.transform.Find("sfx_guide_finger_l(Clone)")!=null)
		{
			GameObject _child=gameObject.transform.Find("sfx_guide_finger_l(Clone)").gameObject;
			if(_child!=null){_child.SetActive(false);}
		}

		newGemPage =GameObject.Find ("NewGemPage(Clone)").GetComponent<NewGemPage>();
		
		
		Debug.Log ("DDDD : " + newGemPage.UseCard);
		
		transform.localScale = new Vector3 (1.3f, 1.3f, 1.3f);
		
		GemGroupCardButton cardobj = gameObject.GetComponent<GemGroupCardButton> ();
		
		transform.parent = cardobj.Parent.transform;
		
		gameObject.layer = LayerMask.NameToLayer ("PCName");
		
		// Passing true includes inactive children, so hidden guide effects also move to the new
		// layer.
		foreach (Transform tram in this.gameObject.GetComponentsInChildren<Transform>(true)) 
		{
			tram.gameObject.layer=this.gameObject.layer;
		}
	}
	
	protected override void OnDragDropRelease (GameObject surface)
	{
		// Only a drop on the object named "Main" applies PickCard, which
		// GemGroupCardButton.OnPress set when the press began; base.OnDragDropRelease runs for
		// every drop.
		if(surface != null && surface.name == "Main")
		{
			GameAudioManager.PlaySound("Sound/UI/UI_sgear");
			newGemPage.UseCard =newGemPage.PickCard ;
			newGemPage.SetGems ();
			newGemPage.CaculateResonanceLevelAndMoney ();
		}
		
		base.OnDragDropRelease (surface);
	}
}

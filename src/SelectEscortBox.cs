/*
 * Builds a popup from a prefab, fills its text from translated string IDs and lays out five car
 * entries. The select button either sends a roll request or offers to buy gold, based on the roll
 * count kept on the owning EscortPage and cost table 200101. The server reply stores the rolled
 * type, starts a coroutine that steps the highlight around the entries until it lands on that
 * type, deducts gold and refreshes the next cost. The page's CarType and randomCount are shared,
 * read and written here.
 */
using UnityEngine;
using Game;
using System.Collections;
using System.Collections.Generic;

public class SelectEscortBox : MonoBehaviour {
	public UILabel Title;
	public UIButton CloseBtn;
	
	public UIGrid SelectCarGrid;
	
	public UILabel SubTitle;
	public UILabel CostLabel;
	
	public UIButton SelectBtn;
	public UIButton NextBtn;
	public UILabel SelectBtnLabel;
	public UILabel NextBtnLabel;
	
	public TweenScale ts;
	private EscortPage pageScr;
	
	/// <summary>
	/// Use this rather than adding the component directly, since Init wires the buttons, the items
	/// and the message listener.
	/// </summary>
	public static SelectEscortBox Show(GameObject parent,EscortPage Scr)
	{
		SelectEscortBox Esb = NGUITools.AddChild(parent,Resources.Load("UILocal/Prefabs/SelectEscortBox")as GameObject).GetComponent<SelectEscortBox>();
		Esb.Init(Scr);
		return Esb;
	}
	public void Init(EscortPage Scr)
	{	
		pageScr = Scr;
		Title.text = CommonData.Instance.TranslatedString(5067021);
		SubTitle.text = CommonData.Instance.TranslatedString(5067029);
		SelectBtnLabel.text = CommonData.Instance.TranslatedString(5067031);
		NextBtnLabel.text = CommonData.Instance.TranslatedString(5067032);
		EventDelegate.Add(CloseBtn.onClick,OnCloseBtnClick);
		
		EventDelegate.Add(SelectBtn.onClick,OnSelectBtnClick);
		EventDelegate.Add(NextBtn.onClick,OnNextBtnClick);
		AddSelectItem();
		// Assigns the handler rather than adding one, so the most recently initialised box
		// receives the roll reply.
		Game.GameApp.Instance.MsgHandler.Listener.Onget_escort_randomcar = OnGetCarType;
		// With a count of zero or less the next roll skips the gold check in OnSelectBtnClick, so
		// Next is hidden and a fixed string replaces the cost.
		if(pageScr.randomCount <= 0)
		{
			NextBtn.gameObject.SetActive(false);
			CostLabel.text = CommonData.Instance.TranslatedString(5067030);
		}
		else
		{
			if (CommonData.Instance.MoreNumTable.GetMoreNumData (200101) != null) 
			{
				// Clamps to the last table entry: with 4 entries, a count of 6 gives 3 and a count
				// of 2 gives 2.
				int a = pageScr.randomCount > CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1 ? 	CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1 : pageScr.randomCount;
				CostLabel.text = CommonData.Instance.MoreNumTable.GetMoreNumData (200101)[a].ToString ();
			}
		}
		if(pageScr.CarType == 4)
		{
			SelectBtn.isEnabled = false;
		}
	}
	List<SelectEscortItem> sItemList;
	void AddSelectItem()
	{
		GameObject SEItem ;
		sItemList = new List<SelectEscortItem>();
		// Entry i uses string 5067022+i, CarMoney(i) and texture car_0(i+1), so index i is also
		// the CarType value.
		for(int i = 0; i < 5; i++){
			SEItem = NGUITools.AddChild(SelectCarGrid.gameObject,Resources.Load("UILocal/Prefabs/SelectEscortItem")as GameObject);
			sItemList.Add(SEItem.GetComponent<SelectEscortItem>());
			sItemList[i].Title.text = CommonData.Instance.TranslatedString(5067022+i);
			sItemList[i].Info.text = CommonData.Instance.TranslatedString(5067027).Replace("<$t>", CommonData.Instance.GameSettings.CarMoney(i).ToString());
			sItemList[i].Icon.mainTexture = Resources.Load("Texture/UI/car_0"+(i+1).ToString()) as Texture2D;
			
			// The current type shows its frame and keeps its mask hidden; other entries lose the
			// frame.
			if(pageScr.CarType != i){
				sItemList[i].Frame.SetActive(false);	
			}
			else
			{
				sItemList[i].Mask.SetActive(false);	
			}
		}
		SelectCarGrid.enabled = true;
	}
	float sRunTime = 0;
	int CarTypeIdx;

	/// <summary>
	/// Each run highlights CarType, unhighlights the previous entry, waits, then starts itself
	/// again. Steps last 0.05s while sRunTime is under 1 and 0.15s after; once sRunTime reaches
	/// 1.5, it steps on until CarType equals CarTypeIdx, then resets and re-enables the buttons.
	/// </summary>
	IEnumerator PlaySelectAni()
	{
		if(pageScr.CarType == -1) pageScr.CarType = 0;
		
		sItemList[pageScr.CarType].Mask.SetActive(false);
		sItemList[pageScr.CarType].Frame.SetActive(true);
		// At index 0 the previous entry wraps to the last one.
		if(pageScr.CarType > 0){
			sItemList[pageScr.CarType - 1].Mask.SetActive(true);
			sItemList[pageScr.CarType - 1].Frame.SetActive(false);
		}
		else
		{
			sItemList[sItemList.Count - 1].Mask.SetActive(true);
			sItemList[sItemList.Count - 1].Frame.SetActive(false);
		}
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_random", Vector3.zero);
		yield return new WaitForSeconds(sRunTime < 1 ? 0.05f : 0.15f);
		if(sRunTime < 1.5f){
			pageScr.CarType ++;
			pageScr.CarType = pageScr.CarType >= sItemList.Count ? 0 : pageScr.CarType;
			sRunTime += 0.05f;
			StartCoroutine(PlaySelectAni());
		}
		else if(CarTypeIdx != pageScr.CarType)
		{
			pageScr.CarType ++;
			pageScr.CarType = pageScr.CarType >= sItemList.Count ? 0 : pageScr.CarType;
			sRunTime += 0.15f;
			StartCoroutine(PlaySelectAni());
		}
		else
		{
			sRunTime = 0;
			if(pageScr.CarType == 4)
				SelectBtn.isEnabled = false;
			else
				SelectBtn.isEnabled = true;
			NextBtn.gameObject.SetActive(true);
		}
		
	}
	void OnCloseBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel", Vector3.zero);
		// Destruction waits until the reverse scale tween finishes.
		EventDelegate.Add(ts.onFinished,SelfDestory);
		ts.PlayReverse();
	}
	void OnSelectBtnClick(){
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
		// When a roll is paid, this checks gold against the cost entry for the current roll count,
		// clamped to the last table entry in the same way as Init.
		if(pageScr.randomCount <=0 || Game.GameApp.Instance.SelfData.GoldCoin >= CommonData.Instance.MoreNumTable.GetMoreNumData (200101)[Mathf.Min(pageScr.randomCount, CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1)])
			Game.GameApp.Instance.MsgHandler.get_escort_randomcar();
		else
			ShowBuyGoldMsgBox();
	}
	/// <summary>
	/// Failed replies are ignored. The paid roll is charged at index count-1, clamped; index 0 is
	/// never charged. For example, a count of 3 deducts entry 2, and the label then shows entry 3,
	/// or the last entry.
	/// </summary>
	void OnGetCarType(WebMsg msg){
		{
			
			Game.get_escort_randomcar de = msg as Game.get_escort_randomcar;
			if(de._result)
			{
				CarTypeIdx = de._cartype;
				pageScr.randomCount = de._count;
				StartCoroutine(PlaySelectAni());
				
			    // Stays disabled during the animation; the coroutine's final step restores it.
			    SelectBtn.isEnabled = false; 
				if (CommonData.Instance.MoreNumTable.GetMoreNumData (200101) != null) 
				{
					int index = pageScr.randomCount-1 > CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1 ? CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1 : pageScr.randomCount-1;
					if(index>0)
						Game.GameApp.Instance.SelfData.GoldCoin -= CommonData.Instance.MoreNumTable.GetMoreNumData (200101)[index];
					Main.Instance.topFrame.Refresh();
					int a = pageScr.randomCount > CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1 ? 	CommonData.Instance.MoreNumTable.GetMoreNumData (200101).m_data.Count - 1 : pageScr.randomCount;
					CostLabel.text = CommonData.Instance.MoreNumTable.GetMoreNumData (200101)[a].ToString ();
				}
			}
		}
	}
	
	void ShowBuyGoldMsgBox()
	{
		UIMessageBoxInfo MInfo = new UIMessageBoxInfo();
		MInfo.title = CommonData.Instance.TranslatedString(5000031);
		MInfo.infomation = MainUIGeneral.FormatString(5001111);
		MInfo.okString = CommonData.Instance.TranslatedString(5000014);
		MInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
		// OK opens the gold purchase; cancel has no action.
		UIMessageBox.Show(MInfo,Main.Instance.topFrame.PagePanel,()=>{Main.Instance.topFrame.BuyGoldMessage(null);},null);
	}
	void OnNextBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
		// Opens the next box as a child of this one, passing the same page.
		EscortToolsBox.Show(this.gameObject,pageScr);
	}
	void SelfDestory()
	{
		Destroy(this.gameObject);
	}
	private static System.Action esl;
}

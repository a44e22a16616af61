/*
 * Opens a popup where the player picks how many of each bodyguard item to use. Show creates the
 * prefab under the given parent; Init fills the labels and builds one EscortTool per
 * BodyGuardTable key in a horizontal ScrollPanel, wiring each tool to the shared totalCost array.
 * OK asks the server for card state, and on success the reply passes each tool's UseValue and the
 * used card names to the page. Close plays the scale tween backwards and destroys the box when it
 * finishes.
 */
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EscortToolsBox : MonoBehaviour
{
	public UILabel Title;

	public UILabel SubTitle;

	public UIButton CloseBtn;

	public UILabel HaveLabel;

	public UILabel[] HaveCountLabel;

	public UILabel CostLabel;

	public UILabel[] CostCountLabel;

	public UIButton OKBtn;

	public UILabel OKLabel;

	public ScrollPanel scrollPanel;

	public TweenScale ts;

	/// <summary>
	/// Index 0 totals token type 1 and index 1 totals type 2; both start at 0 for each new box.
	/// </summary>
	private int[] totalCost = new int[2];

	private EscortPage pageScr;

	public static void Show(GameObject parent, EscortPage Scr)
	{
		EscortToolsBox component = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/EscortToolsBox") as GameObject).GetComponent<EscortToolsBox>();
		component.Init(Scr);
	}

	private void Init(EscortPage Scr)
	{
		pageScr = Scr;
		Title.text = CommonData.Instance.TranslatedString(5067041);
		SubTitle.text = CommonData.Instance.TranslatedString(5067042);
		HaveLabel.text = CommonData.Instance.TranslatedString(5067046);
		CostLabel.text = CommonData.Instance.TranslatedString(5067047);
		CostCountLabel[0].text = totalCost[0].ToString();
		CostCountLabel[1].text = totalCost[1].ToString();
		// The key order sets the order of the scroll children, and so the order of the use counts
		// sent later.
		List<int> list = new List<int>(CommonData.Instance.BodyGuardTable.Data.Keys);
		scrollPanel.init(list.Count, Resources.Load("UILocal/Prefabs/EscortTool") as GameObject, UIScrollView.Movement.Horizontal, true, false);
		for (int i = 0; i < list.Count; i++)
		{
			scrollPanel.ScrollObjChild[i].GetComponent<EscortTool>().Init(list[i]);
			scrollPanel.ScrollObjChild[i].GetComponent<EscortTool>().OnChangeTotalCostValue = ChangeTotalCost;
			scrollPanel.ScrollObjChild[i].GetComponent<EscortTool>().OnGetTotalCost = GetTotalCostValue;
		}
		EventDelegate.Add(CloseBtn.onClick, OnCloseBtnClick);
		EventDelegate.Add(OKBtn.onClick, OnNextBtnClick);
		HaveCountLabel[0].text = GameApp.Instance.SelfData.pvpPoint[9].ToString();
		HaveCountLabel[1].text = GameApp.Instance.SelfData.pvpPoint[9000].ToString();
	}

	private void ChangeTotalCost(int type, int ChangeValue)
	{
		// Adds a positive or negative change and refreshes both labels together.
		totalCost[type] += ChangeValue;
		CostCountLabel[0].text = totalCost[0].ToString();
		CostCountLabel[1].text = totalCost[1].ToString();
	}

	private int[] GetTotalCostValue()
	{
		// Returns the live array, so callers see later changes without calling again.
		return totalCost;
	}

	private void OnNextBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree");
		// The handler is assigned before the request so that the reply reaches this box.
		GameApp.Instance.MsgHandler.Listener.Onget_escort_def_card_state = OnGetDefCardUseList;
		GameApp.Instance.MsgHandler.get_escort_def_card_state();
	}

	private void OnGetDefCardUseList(WebMsg msg)
	{
		List<int> useCounts = new List<int>();
		for (int i = 0; i < scrollPanel.ScrollObjChild.Count; i++)
		{
			useCounts.Add(scrollPanel.ScrollObjChild[i].GetComponent<EscortTool>().UseValue);
		}
		List<string> usedCards = new List<string>();
		get_escort_def_card_state cardStateMsg = msg as get_escort_def_card_state;
		// On a failed result nothing happens and the box stays open.
		if (cardStateMsg._result)
		{
			for (int j = 0; j < cardStateMsg._cardstate.list.Count; j++)
			{
				usedCards.Add(cardStateMsg._cardstate.list[j].str);
			}
			pageScr.ShowSelectCharPage(useCounts, 0, usedCards);
		}
	}

	private void OnCloseBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel");
		// Destruction waits for the reverse tween to finish, so the closing animation plays fully.
		EventDelegate.Add(ts.onFinished, SelfDestory);
		ts.PlayReverse();
	}

	private void SelfDestory()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}

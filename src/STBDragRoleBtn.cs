/*
 * Drag-and-drop handler for a lineup card button, built on NGUI's UIDragDropItem. Starting a drag
 * lifts the item visually, and dropping it on a slot named "Main", "Snd" or "Trd" writes the
 * page's UseCard into that team slot and refreshes the combat-power label. UseCard is set by
 * STBGroupCardButton.OnPress before the drag begins.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Examples/BC Drag and Drop Item (Example)")]
public class STBDragRoleBtn : UIDragDropItem
{
	public STBContingentPage contingentPage;
	public STBGroupCardButton groupCardButton;
	public TeamRoleSelector teamRoleSelector;

	public Game.Card cardData;//阵容列表上卡牌的数据

	public List<Game.Card> cards = new List<Game.Card>(); //卡牌队伍
	public int gg=100;

	/// <summary>
	/// Reads and writes Pvp.MoneyGroupId directly, so any change here is shared by every reader of
	/// that static value.
	/// </summary>
	public int CurrentGroup{
		get{return Pvp.MoneyGroupId;}
		set{Pvp.MoneyGroupId = value;}
	}

	protected override void OnDragDropStart ()
	{
		// Highlights the drop targets for the duration of the drag; OnDragDropRelease turns them
		// off again.
		teamRoleSelector.TargetEnable(true);

		base.OnDragDropStart();

		// The extra panel at depth 15 lets the dragged item render above its siblings.
		UIPanel panel = gameObject.AddComponent<UIPanel>();
		panel.depth = 15;

		gameObject.GetComponent<STBGroupCardButton>().ScrapEXP.gameObject.SetActive(false);

		//卡牌数据
		cardData = gameObject.GetComponent<STBGroupCardButton>().showCard;

		contingentPage = GameObject.Find("STBContingentPage(Clone)").GetComponent<STBContingentPage>();

		Debug.Log ("DDDD : "+contingentPage.UseCard);

		//将位置缩放放大
		gameObject.transform.localScale = new Vector3(1.3f,1.3f,1.3f);

		STBGroupCardButton stbCardButton = gameObject.GetComponent<STBGroupCardButton>();
		// Reparenting to the button's Parent moves the item out of its list container while it is
		// dragged.
		gameObject.transform.parent = stbCardButton.Parent.transform;
		gameObject.layer = LayerMask.NameToLayer("PCName"); 

		// The true argument includes inactive children, so widgets that are hidden now still end
		// up on the PCName layer.
		foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = gameObject.layer;
		}

	}
	protected override void OnDragDropRelease (GameObject surface)
	{

		teamRoleSelector.TargetEnable(false);

		// Each slot name maps to a team index: Main to 0, Snd to 1, Trd to 2. A null surface or
		// any other name leaves the team unchanged.
		if(surface != null && surface.name == "Main"){
			Debug.Log ("FFFFFF : "+contingentPage.UseCard);
			Debug.Log ("DD"+ gg);
			// The 3D model is swapped before TeamCards is updated; the power label then recomputes
			// from the group in Pvp.MoneyGroupId.
			contingentPage.modelload.ChangeGroupCards (contingentPage.UseCard, 0, false);

			contingentPage.TeamCards[0] = contingentPage.UseCard;

			//战斗力改变
			contingentPage.Combat.text = CommonData.Instance.TranslatedString (5000113) + " " + string.Format (MainUIGeneral.FormatString (5000263), FightingFormula.CardGroupPower (Pvp.MoneyGroupId));
			Debug.Log("DragToObj:"+surface.name);
		}else if(surface != null && surface.name == "Snd"){
			contingentPage.modelload.ChangeGroupCards (contingentPage.UseCard, 1, false);
			contingentPage.TeamCards[1] = contingentPage.UseCard;
			//战斗力改变
			contingentPage.Combat.text = CommonData.Instance.TranslatedString (5000113) + " " + string.Format (MainUIGeneral.FormatString (5000263), FightingFormula.CardGroupPower (Pvp.MoneyGroupId));
			Debug.Log("DragToObj:"+surface.name);
		}else if(surface != null && surface.name == "Trd"){
			contingentPage.modelload.ChangeGroupCards (contingentPage.UseCard, 2, false);

			contingentPage.TeamCards[2] = contingentPage.UseCard;
			//战斗力改变
			contingentPage.Combat.text = CommonData.Instance.TranslatedString (5000113) + " " + string.Format (MainUIGeneral.FormatString (5000263), FightingFormula.CardGroupPower (Pvp.MoneyGroupId));
			Debug.Log("DragToObj:"+surface.name);
		}
		// The base release runs last, after the slot update, whatever surface was hit.
		base.OnDragDropRelease(surface);
	}
}

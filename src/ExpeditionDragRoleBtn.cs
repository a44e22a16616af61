/*
 * Turns a card button into a drag-and-drop item that puts the dragged card into one of three team
 * slots on the expedition contingent page. When a drag starts, it shows the drop targets and gives
 * the item its own panel so it draws above the rest. It also enlarges the item, reparents it, and
 * moves it and all its children onto the "PCName" layer. On release it maps the drop surface's
 * name to a slot index, writes contingentPage.UseCard into that slot and refreshes the combat
 * power label. ExpeditionGroupCardButton.OnPress sets UseCard, so the press must come before the
 * drag starts for the right card to be placed.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;
[AddComponentMenu("NGUI/Examples/Drag and Drop Item (Example)")]
public class ExpeditionDragRoleBtn : UIDragDropItem
{
	public ExpeditionContingentPage contingentPage;
	public ExpeditionGroupCardButton groupCardButton;
	
	public TeamRoleSelector teamRoleSelector;
	public Card cardData;
	
	public List<Card> cards = new List<Card>();

	public int gg = 100;
	
	/// <summary>
	/// Reads and writes the static Pvp.ExpeditionID, so every instance shares one group value.
	/// </summary>
	public int CurrentGroup 
	{
		get 
		{
			return Pvp.ExpeditionID;
		}
		set
		{
			Pvp.ExpeditionID = value;
		}
	}
	
	protected override void OnDragDropStart ()
	{
		teamRoleSelector.TargetEnable(true);
		base.OnDragDropStart ();
		
		// A dedicated UIPanel at depth 15 makes the dragged item draw above its siblings while it
		// moves.
		UIPanel panel = this.gameObject.AddComponent<UIPanel>();
		panel.depth = 15;
		this.gameObject.GetComponent<ExpeditionGroupCardButton>().ScrapEXP.gameObject.SetActive(false);
		cardData = this.gameObject.GetComponent<ExpeditionGroupCardButton>().showCard;
		// The page is found by its instantiated clone name on every drag; if no object has that
		// name, Find returns null and the GetComponent call throws.
		contingentPage = GameObject.Find("ExpeditionContingentPage(Clone)").GetComponent<ExpeditionContingentPage>();
		Debug.Log("DDDD : " + contingentPage.UseCard);
		this.gameObject.transform.localScale = new Vector3(1.3f,1.3f,1.3f);
		
		var groupCardButton = this.gameObject.GetComponent<ExpeditionGroupCardButton>();
		// Reparenting to the button's Parent lets the item move outside its original grid during
		// the drag.
		this.gameObject.transform.parent = groupCardButton.Parent.transform;	
		
		// The layer is set on every child too, inactive ones included through the true flag,
		// because Unity does not pass layers down to children.
		this.gameObject.layer = LayerMask.NameToLayer("PCName");
		foreach(var trans in this.gameObject.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = this.gameObject.layer;
		}
		
	}

	protected override void OnDragDropRelease (GameObject surface)
	{
		// Drop targets are hidden first, wherever the item landed.
		teamRoleSelector.TargetEnable(false);

		// The surface names "Main", "Snd" and "Trd" map to slots 0, 1 and 2; a null surface or any
		// other name changes no slot.
		if(surface != null && surface.name == "Main" )
		{
			Debug.Log("FFFFFF : " + contingentPage.UseCard);
			Debug.Log ("DD" + gg);
			// The model loader and TeamCards get the same card and index, and the power label is
			// then recomputed from the group in Pvp.ExpeditionID.
			contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard, 0, false);
			contingentPage.TeamCards[0] = contingentPage.UseCard;
			contingentPage.Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
			Debug.Log("DragToObj:" + surface.name);
		}
		else if(surface != null && surface.name == "Snd")
		{
			contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard, 1, false);
			contingentPage.TeamCards[1] = contingentPage.UseCard;
			contingentPage.Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
			Debug.Log("DragToObj:" + surface.name);
		}
		else if(surface != null && surface.name == "Trd")
		{
			contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard, 2, false);
			contingentPage.TeamCards[2] = contingentPage.UseCard;
			contingentPage.Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
			Debug.Log("DragToObj:" + surface.name);
		}
		// The base release runs last, after the slot has been written.
		base.OnDragDropRelease (surface);		
	}
	
	
}

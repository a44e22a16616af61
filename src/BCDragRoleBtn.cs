/*
 * Turns a card button into an NGUI drag-and-drop item that puts the pressed card into one of three
 * team slots. When a drag starts it enables the team role selector's targets and lifts the item
 * visually: it adds a UIPanel at depth 15, hides the scrap slider, scales the item up, reparents
 * it under the button's Parent and moves its whole hierarchy onto the "PCName" layer. On release,
 * dropping onto an object named Main, Snd or Trd writes contingentPage.UseCard into slot 0, 1 or 2
 * and refreshes the combat power label. UseCard is set by BCGroupCardButton.OnPress before the
 * drag begins.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Game;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Examples/BC Drag and Drop Item (Example)")]
public class BCDragRoleBtn : UIDragDropItem
{
	public BCContingentPage contingentPage;
	public BCGroupCardButton groupCardButton;
    public TeamRoleSelector teamRoleSelector;

    /// <summary>
    /// Reads and writes Pvp.MoneyGroupId directly, which is the same group the release handler uses
    /// for the power total.
    /// </summary>
    public int CurrentGroup
    {
        get { return Pvp.MoneyGroupId; }
        set { Pvp.MoneyGroupId = value; }
    }

	public Card cardData;

	public List<Card> cards = new List<Card>();

	public int gg = 100;

	protected override void OnDragDropStart()
	{
        // Targets are shown for the length of the drag and hidden again at the start of
        // OnDragDropRelease, whatever the drop surface.
        teamRoleSelector.TargetEnable(true);  
		base.OnDragDropStart();

		UIPanel p = this.gameObject.AddComponent<UIPanel>();
		p.depth = 15;

        this.gameObject.GetComponent<BCGroupCardButton>().ScrapEXP.gameObject.SetActive(false);
        cardData = this.gameObject.GetComponent<BCGroupCardButton>().showCard;
        // Replaces any value assigned in the inspector with a lookup by the page clone's object
        // name; if no such object exists, GetComponent is called on null and throws.
        contingentPage = GameObject.Find ("BCContingentPage(Clone)").GetComponent<BCContingentPage> ();
		Debug.Log ("DDDD : " + contingentPage.UseCard);
		this.gameObject.transform.localScale = new Vector3 (1.3f, 1.3f, 1.3f);

		BCGroupCardButton s = this.gameObject.GetComponent<BCGroupCardButton> ();
		// The item is moved under the button's Parent for the drag, so it leaves its original list
		// position.
		this.gameObject.transform.parent = s.Parent.transform;

		// The layer is copied to every child, inactive ones included, so the entire dragged
		// hierarchy is drawn with the same layer.
		this.gameObject.layer = LayerMask.NameToLayer ("PCName");
		Transform[] ts = gameObject.GetComponentsInChildren<Transform> (true);
		foreach (Transform t in ts) {
			t.gameObject.layer = this.gameObject.layer;
		}
	}

	protected override void OnDragDropRelease (GameObject surface)
	{
        teamRoleSelector.TargetEnable(false);
        
		// The slot is chosen by surface name, so "Main" gives 0, "Snd" gives 1 and "Trd" gives 2;
		// a null or differently named surface changes no slot.
		if(surface != null && surface.name=="Main"){

			Debug.Log("FFFFFF : "+contingentPage.UseCard);
			Debug.Log("DD"+gg);
			// The model loader is updated before TeamCards, which keeps the displayed models and
			// the stored slot array in step.
			contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard,0,false);
			contingentPage.TeamCards[0]=contingentPage.UseCard;
			contingentPage.Combat.text=CommonData.Instance.TranslatedString(5000113)+" "+ string.Format(MainUIGeneral.FormatString(5000263),FightingFormula.CardGroupPower(Pvp.MoneyGroupId));

			Debug.Log("DragToObj:" + surface.name);
		}
        
		else if(surface != null && surface.name=="Snd"){
			contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard,1,false);
			contingentPage.TeamCards[1]=contingentPage.UseCard;
			contingentPage.Combat.text=CommonData.Instance.TranslatedString(5000113)+" "+ string.Format(MainUIGeneral.FormatString(5000263),FightingFormula.CardGroupPower(Pvp.MoneyGroupId));
			Debug.Log("DragToObj:" + surface.name);
		}
		else if(surface != null && surface.name=="Trd"){
			contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard,2,false);
			contingentPage.TeamCards[2]=contingentPage.UseCard;
			contingentPage.Combat.text=CommonData.Instance.TranslatedString(5000113)+" "+ string.Format(MainUIGeneral.FormatString(5000263),FightingFormula.CardGroupPower(Pvp.MoneyGroupId));
			Debug.Log("DragToObj:" + surface.name);
		}

		// The base release runs for every surface, including ones that changed no slot.
		base.OnDragDropRelease (surface);
	}

}

/*
 * Drag handler for a team card button on the ContingentPage. Starting a drag lifts the card above
 * the rest of the UI. Dropping it on a slot named Main, Snd or Trd writes it into that slot of the
 * group and refreshes the page's power text. Both hooks wrap the base NGUI drag-drop calls.
 */
using UnityEngine;
using System.Collections.Generic; 

/// <summary>
/// 某预设/UI/GUI控件，拖拽控制脚本
/// </summary>
	
[AddComponentMenu("NGUI/Examples/Drag and Drop Item (Example)")]
public class DragRoleBtn : UIDragDropItem
{
    public ContingentPage contingentPage;
    public GroupCardButton groupCardButton;
    public TeamRoleSelector teamRoleSelector;
    public Game.Card cardData;
    public List<Game.Card> cards = new List<Game.Card>();
    public int gg = 100;
    public int CurrentGroup
    {
        get
        {
            return Game.GameApp.Instance.SelfData.CurrentGroupID;
        }
        set
        {
            Game.GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }
    protected override void OnDragDropStart()
    {
        contingentPage = GameObject.Find("ContingentPage(Clone)").GetComponent<ContingentPage>();
        // While the info view is open the method returns before base.OnDragDropStart, so no drag
        // begins.
        if (contingentPage.isInfoOpen)
            return;
        // During a guided course, only the course's target slots are enabled.
        if (CourseManager.Step != string.Empty)
			teamRoleSelector.CourseTargetEnable(true, CourseManager.Instance.stepData.m_specialEvent);
        else
            teamRoleSelector.TargetEnable(true);
        base.OnDragDropStart();
        // A panel at depth 15 draws the dragged card above the other widgets.
        UIPanel p = this.gameObject.AddComponent<UIPanel>();
        p.depth = 15;
        this.gameObject.GetComponent<GroupCardButton>().ScrapEXP.gameObject.SetActive(false);
        cardData = this.gameObject.GetComponent<GroupCardButton>().showCard;

        // Hides whichever guide-finger effect is attached to the card, checking the right one
        // first.
        if (this.gameObject.transform.Find("sfx_guide_finger_r(Clone)") != null)
        {
            GameObject GFR = this.gameObject.transform.Find("sfx_guide_finger_r(Clone)").gameObject;
            if (GFR != null)
            {
                GFR.SetActive(false);
            }
        }
        else if (this.gameObject.transform.Find("sfx_guide_finger_l(Clone)") != null)
        {
            GameObject GFL = this.gameObject.transform.Find("sfx_guide_finger_l(Clone)").gameObject;
            if (GFL != null)
            {
                GFL.SetActive(false);
            }
        }


	contingentPage = GameObject.Find("ContingentPage(Clone)").GetComponent<ContingentPage>();
	Debug.Log("DDDD : " + contingentPage.UseCard);
        this.gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        GroupCardButton g = this.gameObject.GetComponent<GroupCardButton>();

        this.gameObject.transform.parent = g.Parent.transform;
        // The layer is applied to every child, inactive ones included, so the whole card renders
        // on the "PCName" layer while dragged.
        this.gameObject.layer = LayerMask.NameToLayer("PCName");
        foreach (var t in this.gameObject.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = this.gameObject.layer;
        }
        
    }


    protected override void OnDragDropRelease(GameObject surface)
    {
        // Maps the drop surface to a slot: "Main" is 0, "Snd" 1 and "Trd" 2. Null or any other
        // name gives -1 and changes nothing.
        int count = surface == null ? -1 : surface.name == "Main" ? 0 : surface.name == "Snd" ? 1 : surface.name == "Trd" ? 2 : -1;
        // Each PvP mode uses its own group id for the power figure; otherwise the current group is
        // used.
        int PgroupId = Pvp.IsOneByOne ? Pvp.cardGroupId : Pvp.IsMoneyMoney ? Pvp.MoneyGroupId : Pvp.IsEscort ? Pvp.EscortGroupId : Game.GameApp.Instance.SelfData.CurrentGroupID;
        // In PvP modes the label shows a space instead of a number; otherwise it shows the 1-based
        // group number, so current group 0 shows 1.
        int tgtGroup = (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort) ? -1 : Game.GameApp.Instance.SelfData.CurrentGroupID + 1;
        // Drop targets are switched off whether or not the drop hit a slot.
        teamRoleSelector.TargetEnable(false);
        if (count >= 0)
        {
            contingentPage.modelload.ChangeGroupCards(contingentPage.UseCard, count);
            contingentPage.Combat.text = CommonData.Instance.TranslatedString(5000162) + (tgtGroup < 0 ? " " : tgtGroup.ToString()) + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(PgroupId));
            if(tgtGroup > 0)
            {
                string t = string.Empty;
                // Rebuilds the six-character GroupTeamID with the current group's position set to
                // '0'; for example, "123456" with group 2 becomes "120456". The string needs at
                // least six characters.
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                        t += "0";
                    else
                        t += ContingentPage.GroupTeamID[i];
                }
                ContingentPage.GroupTeamID = t;
                contingentPage.AutoGroupLabel.text = CommonData.Instance.TranslatedString(contingentPage.TypeID[0]);
            }
            
            contingentPage.ShowNoModelTip();
        }
        base.OnDragDropRelease(surface);
    }
}

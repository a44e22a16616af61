/*
 * Lets a role button be dragged onto one of three slots of a forward or rearguard team. When a
 * drag starts, it finds both pages by type, hides a guide-finger effect, enlarges the button and
 * moves it and its children to the PCName layer. When it is dropped on a slot, the contingent
 * page's dragged card goes into that position, and both rebuilt teams are passed back to the
 * contingent page.
 */
using UnityEngine;
using System;
using Game;

public class CrossPvpDragRoleBtn : UIDragDropItem
{
    //取出角色範本
    public CrossPvpPage crossPvpPage;
    //取出符卡模式範本
    public CrossPvpContingenPage crossPvpContingenPage;

    public GroupCardButton groupCardButton;
    public Card cardData;
    /// <summary>
    /// 取得目前角色選擇(編隊)
    /// </summary>
    public int CurrentGroup
    {
        // Reads and writes the group ID stored on the shared player data, so anything else reading
        // CurrentGroupID sees the same value.
        get
        {
            return GameApp.Instance.SelfData.CurrentGroupID;
        }
        set
        {
            GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }
    //開始拖曳物件
    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
    
        //取出腳色範本(檔案上)
        crossPvpPage = UnityEngine.GameObject.FindObjectOfType<CrossPvpPage>();
        //取出符卡模式範本
        crossPvpContingenPage = UnityEngine.GameObject.FindObjectOfType<CrossPvpContingenPage>();

        //關閉子物件對應的複製品
        if(this.gameObject.transform.Find("sfx_guide_finger_r(Clone)") != null)
        {
            GameObject self_chA = this.gameObject.transform.Find("sfx_guide_finger_r(Clone)").gameObject;
            if (self_chA != null)
            {
                self_chA.SetActive(false);
            }
        }
        else if (this.gameObject.transform.Find("sfx_guide_finger_l(Clone)") != null)
        {
            // This branch runs only when no right-hand finger child exists, so at most one guide
            // effect is hidden per drag.
            GameObject self_chA = this.gameObject.transform.Find("sfx_guide_finger_l(Clone)").gameObject;
            if (self_chA != null)
            {
                self_chA.SetActive(false);
            }
        }
        //開始拖曳時尺寸變大
        this.gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        //開始拖曳時給於腳色集合容器的子物件定義
        this.gameObject.transform.parent = groupCardButton.Panel.transform;
        //限定腳色只顯示在場景的1號相機
        this.gameObject.layer = LayerMask.NameToLayer("PCName");

        //取得腳色子物件並且修改其存放層
        foreach (Transform card in this.gameObject.GetComponentsInChildren<Transform>(true))
        {
            // Inactive children are included, so parts enabled later still render on the same
            // layer.
            card.gameObject.layer = this.gameObject.layer;
        }
    }
    //放開拖曳物件時呼叫
    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);

        //判斷目前放置的物件是否為隊伍放置區
        if (surface == null || (surface.name != "01" && surface.name != "02" && surface.name != "03"))
        {
            return;
        }

        // Both pages are found in OnDragDropStart; if either is missing, the drop does nothing.
        if (crossPvpPage == null || crossPvpContingenPage == null)
        {
            return;
        }

        // The slot's grandparent picks the team: ForwardTeam is team 0 and RearguardTeam is team
        // 1. Any other name changes nothing.
        string la_str = surface.transform.parent.parent.name;
        // Slot names become zero-based positions, so "02" gives index 1.
        int li_index = Convert.ToInt32(surface.name) - 1;

        if (la_str == "ForwardTeam")
        {
            // The placed card is the contingent page's dragCard, not this button's cardData.
            crossPvpPage.SetTeamMember(0, li_index, crossPvpContingenPage.dragCard);
            crossPvpContingenPage.SetNewTeam(crossPvpPage.GetForwardTeam(), crossPvpPage.GetRearguardTeam());
        }

        if (la_str == "RearguardTeam")
        {
            crossPvpPage.SetTeamMember(1, li_index, crossPvpContingenPage.dragCard);
            crossPvpContingenPage.SetNewTeam(crossPvpPage.GetForwardTeam(), crossPvpPage.GetRearguardTeam());
        }
    }
}

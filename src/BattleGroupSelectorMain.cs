/*
 * Reads swipes on the main page and turns quick ones into group changes on the BattleGroupSelector
 * found under its grandparent. OnDrag sums the deltas and records when the gesture began; on
 * release, a drag finished within one second and longer than teamWidth/15 calls the selector's
 * PrevGroup or NextGroup. At either end of the range no switch happens and the ModelLoad on the
 * grandparent bounces instead.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

public class BattleGroupSelectorMain : MonoBehaviour
{
    public ModelLoad modelload;

    private float startDragTime = 0;
    private List<UITeamGroup> teamGroups;
    private BattleGroupSelector battleGroupSelector;
    private int currentGroup;
    public int CurrentGroup
    {
        get { return currentGroup; }
        set
        {
            currentGroup = value;
            GameApp.Instance.SelfData.CurrentGroupID = currentGroup;
        }
    }

    private float teamWidth = 500;
    private bool onDragging = false;
    private Vector2 draggedDist;

    void Start()
    {
        modelload = gameObject.transform.parent.parent.GetComponent<ModelLoad>();
        // Only the field is set here, so the start does not rewrite SelfData; each swipe first
        // takes the selector's group, which its arrows may have changed.
        currentGroup = GameApp.Instance.SelfData.CurrentGroupID;
        battleGroupSelector = gameObject.transform.parent.parent.GetComponentInChildren<BattleGroupSelector>();
    }

    public void PrevGroup()
    {
        battleGroupSelector.PrevGroup();
    }

    public void NextGroup()
    {
        battleGroupSelector.NextGroup();
    }

    public void OnPress(bool isDown)
    {
        if (!isDown)
        {
            // Time comes from realtimeSinceStartup, so timeScale does not affect it; a slower drag
            // only resets onDragging.
            if (onDragging && Time.realtimeSinceStartup - startDragTime < 1)
            {
                // A right swipe at group 0 bounces by -45; a left swipe advances only while the
                // group is below Pvp.cardGroupId - 2, so from that index on it bounces by 45.
                currentGroup = battleGroupSelector.CurrentGroup;
                if (draggedDist.x > teamWidth / 15)
                {
                    if (currentGroup != 0)
                    {
                        PrevGroup();
                    }
                    else
                    {
                        modelload.Bounce(-45);
                    }
                }
                else if (draggedDist.x < -teamWidth / 15)
                {
                    if (currentGroup < Pvp.cardGroupId - 2)
                    {
                        NextGroup();
                    }
                    else {
                        modelload.Bounce(45);
                    }
                }
            }
            onDragging = false;
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (!onDragging)
        {
            draggedDist = delta;
            startDragTime = Time.realtimeSinceStartup;
        }
        else
        {
            draggedDist += delta;
        }
        onDragging = true;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

}

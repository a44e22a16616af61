/*
 * Builds a row of four card buttons from a prefab. Show and Show_1 differ only in which prefab
 * they load; each adds it under parent, positions it and calls Initialize. Initialize creates four
 * CardButton children at fixed offsets and exposes them through CardBtns, in the same order as the
 * offsets. CardBtns is null until Initialize has run, and each further call adds four more buttons
 * and replaces the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamEquipment : MonoBehaviour {
    /// <summary>
    /// Horizontal offsets for the four buttons, symmetric around the centre; index i positions
    /// CardBtns[i].
    /// </summary>
    private float[] xShift = new float[] {
        -158, -53, 53, 158 
    };
    private float yShift = 0;
    private float zShift = -1f;

    private List<CardButton> _cardBtns = null;
    public List<CardButton> CardBtns
    {
        get { return _cardBtns; }
    }

    public UILabel titleLabel;

    public static TeamEquipment Show(GameObject parent, Vector3 localPosition)
    {
        GameObject equip = NGUITools.AddChild(parent, (Resources.Load("UILocal/Prefabs/TeamEquipment")as GameObject));

        TeamEquipment teamEquip = equip.GetComponent<TeamEquipment>();
        teamEquip.transform.localPosition = localPosition;
        teamEquip.Initialize();
        return teamEquip;
    }
    public static TeamEquipment Show_1(GameObject parent, Vector3 localPosition)
    {
        GameObject equip = NGUITools.AddChild(parent, (Resources.Load("UILocal/Prefabs/TeamEquipment_1") as GameObject));

        TeamEquipment teamEquip = equip.GetComponent<TeamEquipment>();
        teamEquip.transform.localPosition = localPosition;
        teamEquip.Initialize();
        return teamEquip;
    }
    private void Start()
    {
    }
    public void Initialize()
    {
        this.SetupUIWidget();
    }

    void SetupUIWidget()
    {
        _cardBtns = new List<CardButton>();
        // The count of 4 must not exceed the length of xShift.
        for (int i = 0; i < 4; ++i)
        {
            CardButton cb = NGUITools.AddChild(gameObject, (Resources.Load("UILocal/Prefabs/CardButton") as GameObject)).GetComponent<CardButton>();
            cb.transform.localPosition = new Vector3(xShift[i], yShift, zShift);
            _cardBtns.Add(cb);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

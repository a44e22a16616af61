/*
 * Show instantiates the PersonalEquipment prefab under a parent, positions it and calls
 * Initialize, which fills a row of CardButton children. CardBtns exposes the buttons in
 * left-to-right order.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersonalEquipment : MonoBehaviour
{
    private float[] xShift = new float[] { -158.0f, -53.0f, 53.0f, 158.0f };
    private float yShift = 0.0f;
    private float zShift = -1f;

    private List<CardButton> _cardBtns;

    public UILabel titleLabel;

    /// <summary>
    /// Null until Initialize has run.
    /// </summary>
    public List<CardButton> CardBtns { get { return _cardBtns; }}

    public static PersonalEquipment Show(GameObject parent, Vector3 localPosition)
    {
        PersonalEquipment instance = NGUITools.AddChild(
            parent,
            (Resources.Load("UILocal/Prefabs/PersonalEquipment") as GameObject)
            ).GetComponent<PersonalEquipment>();

        instance.transform.localPosition = localPosition;
        instance.Initialize();
        return instance;
    }

    void Start()
    {
    }

    public void Initialize()
    {
        SetupUIWidget();
    }

    private void SetupUIWidget()
    {
        _cardBtns = new List<CardButton>();

        // Three buttons take the first three xShift offsets (-158, -53 and 53) at y 0 and z -1.
        // CardBtns keeps them in that order.
        for (int ii = 0; ii < 3; ii++)
        {
            CardButton cardBtn = NGUITools.AddChild(
                gameObject, (Resources.Load("UILocal/Prefabs/CardButton") as GameObject)).GetComponent<CardButton>();
            cardBtn.transform.localPosition = new Vector3(xShift[ii], yShift, zShift);

            _cardBtns.Add(cardBtn);
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

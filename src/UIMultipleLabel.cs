using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of labels shown side by side, one per string in Contents, so that each part can have
/// its own colour or tween. The labels come from the view (its child UILabels); more are cloned
/// from the first one when Contents holds more strings, and unused ones are hidden.
/// </summary>
public class UIMultipleLabel : MonoBehaviour
{
    public List<UILabel> Labels = new List<UILabel>();

    private string[] _contents = new string[0];
    private bool _centered = false;

    public string[] Contents
    {
        get { return _contents; }
        set
        {
            _contents = value ?? new string[0];
            Refresh();
        }
    }

    /// <summary>
    /// Places the labels at offset with the given scale, centres the line on this object when
    /// centered is set (else it starts here), and shows contents.
    /// </summary>
    public void Show(Vector3 offset, Vector3 scale, bool centered, string[] contents)
    {
        CollectLabels();
        foreach (UILabel label in Labels)
        {
            label.transform.localScale = scale;
            label.transform.localPosition = offset;
        }
        _centered = centered;
        Contents = contents;
    }

    void Awake()
    {
        CollectLabels();
    }

    private void CollectLabels()
    {
        if (Labels.Count == 0)
        {
            Labels.AddRange(GetComponentsInChildren<UILabel>(true));
        }
    }

    private void Refresh()
    {
        CollectLabels();
        if (Labels.Count == 0)
        {
            return;
        }
        while (Labels.Count < _contents.Length)
        {
            GameObject go = NGUITools.AddChild(gameObject, Labels[0].gameObject);
            go.transform.localScale = Labels[0].transform.localScale;
            Labels.Add(go.GetComponent<UILabel>());
        }
        float width = 0f;
        for (int i = 0; i < Labels.Count; ++i)
        {
            bool used = i < _contents.Length;
            Labels[i].gameObject.SetActive(used);
            if (used)
            {
                Labels[i].text = _contents[i];
                width += Labels[i].printedSize.x * Labels[i].transform.localScale.x;
            }
        }
        // Each label is placed by its left edge after the one before it.
        float x = _centered ? -width * 0.5f : 0f;
        for (int i = 0; i < _contents.Length; ++i)
        {
            UILabel label = Labels[i];
            label.pivot = UIWidget.Pivot.Left;
            Vector3 pos = label.transform.localPosition;
            pos.x = x;
            label.transform.localPosition = pos;
            x += label.printedSize.x * label.transform.localScale.x;
        }
    }
}

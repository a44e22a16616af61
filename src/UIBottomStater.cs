/*
 * Badge that registers with StaterManager for a set of stater types and shows its background when
 * given a non-empty value. Show loads the BottomStater prefab under a parent, positions it and
 * calls initialize, which replaces the default Mail type and registers the component. CheckState
 * reports whether any requested type is one of this badge's types. OnDestroy unregisters the badge
 * and drops its references.
 */
using System;
using UnityEngine;

public class UIBottomStater : MonoBehaviour, StaterManager.StaterComponent
{
    public UILabel label;
    public UISprite background;
    private StaterManager.Type[] type ={ StaterManager.Type.Mail };

    #region StaterComponent Members

    public StaterManager.Type[] StaterType
    {
        get
        {
            return type;
        }
    }

    // Use this for initialization
    void Start() {

    }

    /// <summary>
    /// Instances made without initialize keep the default Mail type and are not registered here.
    /// </summary>
    static public UIBottomStater Show(GameObject parent, Vector3 localPostion, params StaterManager.Type[] type)
    {
        GameObject go = Resources.Load("UILocal/Prefabs/BottomStater") as GameObject;
        UIBottomStater bs = NGUITools.AddChild(parent, go).GetComponent<UIBottomStater>();
        bs.transform.localPosition = localPostion;
        bs.initialize(type);
        return bs;
    }

    public void initialize(StaterManager.Type[] type)
    {
        this.type = type;
        // Registration is skipped if StaterManager has no instance yet, and nothing here retries
        // it.
        Register();
    }

    private void Register()
    {
        if (StaterManager.Instance != null)
        {
            StaterManager.Instance.RegisterComponents(this);
        }
    }

    /// <summary>
    /// Returns true on the first shared type. For example, [Mail] against [MainPage, Mail] is true,
    /// and an empty array gives false.
    /// </summary>
    public bool CheckState(StaterManager.Type[] type)
    {
        foreach (StaterManager.Type i in type)
        {
            foreach (StaterManager.Type j in StaterType)
            {
                if (i == j)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A non-empty value shows the background and an empty one hides it. The label stays disabled
    /// either way, but its text is still updated.
    /// </summary>
    public void SetValue(string value)
    {
        if (value != string.Empty)
        {
            label.enabled = false;
            background.enabled = true;
        }
        else
        {
            label.enabled = false;
            background.enabled = false;
        }
        label.text = value;
    }
    #endregion

    /// <summary>
    /// Unregisters only if StaterManager still exists, then clears the component's references.
    /// </summary>
    void OnDestroy()
    {
        if (StaterManager.Instance != null)
        {
            StaterManager.Instance.RemoveComponents(this);
        }
        label = null;
        background = null;
        MRelease.ClearAllObjectPoint(this);
    }

}

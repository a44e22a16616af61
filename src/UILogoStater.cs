/*
 * Shows a badge whose label text is pushed by StaterManager for the state types the badge watches.
 * Show instantiates the named prefab under a parent, positions it and calls initialize. initialize
 * stores the types, registers the badge with the manager and starts a pulsing fade on the label.
 * SetValue then shows or hides label and background together, and OnDestroy unregisters the badge.
 */
using UnityEngine;

public class UILogoStater : MonoBehaviour, StaterManager.StaterComponent
{
    public UILabel label;
    public UISprite background;
    public UISprite newlabal;
    /// <summary>
    /// The watched types default to Mail until initialize replaces them.
    /// </summary>
    StaterManager.Type[] type = new StaterManager.Type[] { StaterManager.Type.Mail };

    #region StaterManager.StaterComponent 实现
    public StaterManager.Type[] StaterType
    {
        get { return type; }
    }
    #endregion

    void Start()
    {
    }

    /// <summary>
    /// Calling this with no types passes an empty array, which replaces the Mail default.
    /// </summary>
    public static UILogoStater Show(GameObject parent, Vector3 localPostion, string prefabName, params StaterManager.Type[] type)
    {
        UILogoStater logoStater = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/" + prefabName) as GameObject).GetComponent<UILogoStater>();
        logoStater.transform.localPosition = localPostion;
        logoStater.initialize(type);

        return logoStater;
    }

    public void initialize(StaterManager.Type[] type)
    {
        this.type = type;
        Register();

        SetupLabel();
    }

    void Register()
    {
        // Without a live manager the badge is never registered, so it never receives values.
        if (StaterManager.Instance != null)
        {
            StaterManager.Instance.RegisterComponents(this);
        }
    }

    public bool CheckState(StaterManager.Type[] type)
    {
        // Compares array references, so this is true only for the very array passed to initialize,
        // not for another array with equal contents.
        return this.type == type;
    }

    public void SetValue(string value)
    {
        // An empty string hides both label and background; the new-marker sprite is hidden in both
        // branches.
        if (value != string.Empty)
        {
            label.text = value;
            label.enabled = true;
            background.enabled = true;
            if (newlabal != null)
                newlabal.enabled = false;
        }
        else
        {
            label.enabled = false;
            background.enabled = false;
            if (newlabal != null)
                newlabal.enabled = false;
        }
    }


    void SetupLabel()
    {
        // Removing any existing tween first keeps repeated initialize calls from stacking fades on
        // the label.
        TweenAlpha tween = label.gameObject.GetComponent<TweenAlpha>();
        if (tween != null)
        {
            Destroy(tween);
        }
        tween = label.gameObject.AddComponent<TweenAlpha>();
        tween.duration = 0.5f;
        // PingPong with a 0.5 second duration fades the alpha toward 0.4 and back again without
        // stopping.
        tween.style = UITweener.Style.PingPong;
        tween.to = 0.4f;
        tween.ResetToBeginning();
        tween.Play(true);
    }

    private void OnDestroy()
    {
        // Unregistering keeps the manager from pushing values to a destroyed badge.
        if (StaterManager.Instance != null)
        {
            StaterManager.Instance.RemoveComponents(this);
        }
        label = null;
        background = null;
        newlabal = null;
       
        MRelease.ClearAllObjectPoint(this);
    }



}

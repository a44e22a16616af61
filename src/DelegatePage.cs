/*
 * Builds and tears down a single informational page inside NGUI panels that a UIPageManager
 * drives. Show creates a child panel under the previous page's panel. It then builds a contents
 * root holding a top title, a widget prefab and an announcement label, registers enter and leave
 * clips and plays "enter". The back handler plays "leave" and pops the page from the manager 0.25
 * seconds later. Hide destroys the whole panel and nulls the cached references, so a later Show
 * rebuilds everything.
 */
using UnityEngine;
using Game;

public class DelegatePage : UIPageManager.UIPage
{
    public override string Name
    {
        get
        {
            return typeof(DelegatePage).Name;
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    public override void Hide()
    {
        DestroyImmediate(panel);

        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// SetupAnimations reads indices 0 and 1, so this needs at least two clips.
    /// </summary>
    public AnimationClip[] contentsAni; // [Enter, Leave]
    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Set by Initialize and read by OnLeaveCompleted, so Initialize must run before the back
    /// action is used.
    /// </summary>
    private UIPageManager manager;

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBackClicked(bool left)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);

        // The pop is driven by PlayAnimation's 0.25-second Invoke rather than by the clip ending,
        // so the leave clip should fit within that time.
        PlayAnimation("leave", "OnLeaveCompleted");
    }

    public void OnLeaveCompleted()
    {
        manager.PopPage();
    }

    /// <summary>
    /// Indices follow the order of the collector's list in the prefab: 0 OK, 1 back, 2 announcement
    /// label, 3 title. These accessors are valid only after SetupMain has set widgetCollector.
    /// </summary>
    GameObject OKBtn
    {
        get { return widgetCollector.collects[0] as GameObject; }
    }

    GameObject BackBtn
    {
        get { return widgetCollector.collects[1] as GameObject; }
    }

    UILabel Title
    {
        get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); }
    }

    UILabel Announcements
    {
        get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
    }

    void SetupUIWidgets(GameObject parent)
    {
        // An existing contents root means the page is already built, so repeated Show calls add
        // nothing.
        if (contents != null)
            return;

        // The panel survives FakeHiding, which destroys only contents, so it is created only when
        // missing.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = typeof(DelegatePage).Name + "Panel";
            panel.AddComponent<UIPanel>();
        }

        // root
        contents = NGUITools.AddChild(panel);
        contents.name = typeof(DelegatePage).Name + "Contents";
        contents.transform.localPosition = Vector3.zero;

        // setups
        SetupAniTop();
        // SetupMain must come before SetupAnnouncements, which reads the label through
        // widgetCollector.
        SetupMain();
        SetupAnnouncements();

        // Clips must be registered before PlayAnimation asks for "enter".
        SetupAnimations();

        PlayAnimation("enter", null);
    }

    void PlayAnimation(string clipName, string callback)
    {
        contents.animation.Play(clipName);

        // Invoke calls the named method on this component after 0.25 seconds; a null callback
        // plays the clip with no follow-up.
        if (callback != null)
            Invoke(callback, 0.25f);
    }

    void SetupAniTop()
    {
        var top = UIGeneralTopTitle.ShowTopTitle(contents,
                                                    CommonData.Instance.TranslatedString(5000401),
                                                    null, null,
                                                    null, null, null,
                                                    true);
        top.gameObject.name = "Ani_Top";
    }

    void SetupMain()
    {
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/DelegatePageContents") as GameObject).GetComponent<WidgetsCollector>();
    }

    void SetupAnnouncements()
    {
        // The collider keeps the text's height and vertical centre but is narrowed to a 32-unit
        // strip starting at the label origin. Example: bounds of size (200, 60) centred at (100,
        // -30) give a collider of size (32, 60) centred at (16, -30).
        Announcements.text = CommonData.Instance.TranslatedString(5000404);
        var bound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
        var collider = Announcements.collider as BoxCollider;
        Vector2 p1 = bound.size;
        p1.x = 32;
        Vector2 p2 = bound.center;
        p2.x = p1.x / 2;
        collider.size = p1;
        collider.center = p2;
    }

    void SetupBtn(GameObject button, string text, string courseNumber)
    {
        // Needs a child named "Label" with a UILabel. Clicks are sent to an OnBtnClicked method on
        // this page's object and tagged with the "delegatepage" course key plus courseNumber.
        button.transform.FindChild("Label").GetComponent<UILabel>().text = text;

        MainUIGeneral.AddCourseButton(button, "delegatepage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
    }

    void SetupAnimations()
    {
        // Clips are added only when no Animation component exists yet, so a later call keeps the
        // first set.
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Removes the contents but keeps the panel, so the next SetupUIWidgets reuses it.
    /// </summary>
    void FakeHiding()
    {
        GameObject.Destroy(contents);

        CleanPart();
    }

    void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }

    void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

/*
 * A page that shows a scrollable text with three tab buttons, which switch it to the guide, FAQ or
 * about entries of the option info table. Show copies the title, text and pivot from the calling
 * page when that page implements Caller. It then builds a panel, the top title and the prefab
 * contents under the caller's panel. Initialize must run before the back button is used, because
 * leaving pops the page through the stored manager. Hide destroys the panel and clears the
 * references, so the next Show rebuilds everything.
 */
using UnityEngine;
using Game;

public class AnnouncementPage : UIPageManager.UIPage {

    public interface Caller {
        string Title { get; }
        string Contents { get; }
        UIWidget.Pivot Pivot { get; }
    }

    // designated by editor
    public AnimationClip[] contentsAni;

    // automatically instantiated
    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgetCollector;
    /// <summary>
    /// These indices follow the order of the collector's list in the prefab: three buttons, then
    /// the scroll bar, then the text label. Reordering that list changes which widget each accessor
    /// returns.
    /// </summary>
    private GameObject Btn1 { get { return widgetCollector.collects[0] as GameObject; } }
    private GameObject Btn2 { get { return widgetCollector.collects[1] as GameObject; } }
    private GameObject Btn3 { get { return widgetCollector.collects[2] as GameObject; } }
    private UIScrollBar ScrollBar { get { return (widgetCollector.collects[3] as GameObject).GetComponent<UIScrollBar>(); } }
    private UILabel Announcements { get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
    private UIGeneralTopTitle topTitle;

    private UIPageManager manager;

    private string title = string.Empty;
    private string announcement = string.Empty;
    private UIWidget.Pivot pivot;

    // derived properties
    public override string Name { get { return "AnnouncementPage"; } }
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Show(UIPageManager.UIPage caller) {
        // Without a Caller, the title, text and pivot keep their earlier values. On a first show
        // these are empty strings and the default pivot.
        if (caller is Caller) {
            this.title = (caller as Caller).Title;
            this.announcement = (caller as Caller).Contents;
            this.pivot = (caller as Caller).Pivot;
        }
        SetupUIWidgets(caller.PagePanel.gameObject);
    }

    public override void Hide() {
        // DestroyImmediate removes the panel at once. CleanUp then nulls the references so that
        // SetupUIWidgets passes its guards on the next Show.
        GameObject.DestroyImmediate(panel);
        CleanUp();
    }

    // must-call function 
    public override void Initialize(UIPageManager manager) {

        this.manager = manager;
    }

    #region OnEvents

    private void OnBtnClicked(GameObject src) {
        // Dispatch matches the clicked object's name, so the prefab buttons must carry exactly
        // these names. Any other sender is ignored.
        switch (src.name) {
            case "Btn_01":
                // Each tab resets the scroll to the top and disables only its own button, which
                // marks it as the active tab while the other two stay clickable.
                ScrollBar.scrollValue = 0;
                Btn1.GetComponent<UIButton>().isEnabled = false;
                Btn2.GetComponent<UIButton>().isEnabled = true;
                Btn3.GetComponent<UIButton>().isEnabled = true;

                CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out announcement);
                // The stored text marks line breaks with "<br>", and these are turned into
                // newlines for the label.
                announcement = announcement.Replace("<br>", "\n");
                pivot = UIWidget.Pivot.TopLeft;

                SetupAnnouncements();
                break;

            case "Btn_02":
                ScrollBar.scrollValue = 0;
                Btn1.GetComponent<UIButton>().isEnabled = true;
                Btn2.GetComponent<UIButton>().isEnabled = false;
                Btn3.GetComponent<UIButton>().isEnabled = true;

                CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ", out announcement);
                announcement = announcement.Replace("<br>", "\n");
                pivot = UIWidget.Pivot.TopLeft;

                SetupAnnouncements();
                break;

            case "Btn_03":
                ScrollBar.scrollValue = 0;
                Btn1.GetComponent<UIButton>().isEnabled = true;
                Btn2.GetComponent<UIButton>().isEnabled = true;
                Btn3.GetComponent<UIButton>().isEnabled = false;

                CommonData.Instance.OptionInfoTable.Data.TryGetValue("About", out announcement);
                announcement = (string.IsNullOrEmpty(announcement)) ? string.Empty : MainUIGeneral.FormatString(announcement);
                // The formatted About text fills {0} with "Ver. " + version + " Build " + build,
                // and {1} with the language.
                announcement = string.Format(announcement,
                    "Ver. " + ServerInterface.Version() + " Build " + ServerInterface.Build(),
                    ServerInterface.GetLanguage());
                // The About text is centred at the top, while the guide and FAQ texts align
                // top-left.
                pivot = UIWidget.Pivot.Top;

                SetupAnnouncements();
                break;


            default:
                break;
        }

    }

    public void OnBackClicked(bool left) {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        // Slides the top title 80 units up over 0.2 seconds while the page leaves.
        TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y + 80, topTitle.gameObject.transform.localPosition.z));
        // OnLeaveCompleted runs 0.25 seconds later and pops the page.
        PlayAnimation("leave", "OnLeaveCompleted");
    }

    public void OnLeaveCompleted() {
        manager.PopPage();
    }
    #endregion

    #region Local Functions

    private void SetupUIWidgets(GameObject parent) {
        // When the contents already exist, a repeated Show stores the new caller's fields but does
        // not apply them until the contents are rebuilt.
        if (contents != null)
            return;
        // FakeHiding destroys only the contents, so the panel may still exist here and is reused.
        if (panel == null) {
            panel = NGUITools.AddChild(parent);
            panel.name = "AnnouncementPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "AnnouncementPageContents";
        contents.transform.localPosition = Vector3.zero;

        // Setup each sub-part of the widgets.
        SetupAniTop();
        SetupMain();
        SetupAnnouncements();

        PlayAnimation("enter", null);
    }

    private void PlayAnimation(string clipName, string callback) {
        // Schedules the named method on this component after 0.25 seconds; a null callback
        // schedules nothing.
        if (callback != null)
            Invoke(callback, 0.25f);
    }
    private void SetupAniTop() {
        topTitle = UIGeneralTopTitle.ShowTopTitle(contents,
            title,
            null,
            null,
            CommonData.Instance.TranslatedString(5000011),
            new UIGeneralTopTitle.BtnCallBack(OnBackClicked),
            title,
            true);
        // OnBackClicked is passed to the top title as its button callback.
        topTitle.gameObject.name = "Ani_Top";
    }
    private void SetupMain() {
        // Every button and label accessor reads from this collector, so this must run before the
        // buttons are set up and before SetupAnnouncements.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/AnnouncementPageContentsV2") as GameObject).GetComponent<WidgetsCollector>();

        SetupBtn(Btn1, 5001203, "Btn1");
        SetupBtn(Btn2, 5001207, "Btn2");
        SetupBtn(Btn3, 5006120, "Btn3");

        // The first button starts disabled as the selected tab, even though the first text shown
        // comes from the caller.
        Btn1.GetComponent<UIButton>().isEnabled = false;
    }

    private void SetupAnnouncements() {
        Announcements.pivot = pivot;
        Announcements.text = announcement;
        // The collider's height and vertical centre follow the label's measured bounds. Its width
        // is fixed at 565 with a centre of 282.5, so in the label's local space it spans x from 0
        // to 565.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
        BoxCollider collider = Announcements.collider as BoxCollider;
        Vector2 size = bounds.size;
        size.x = 565f;
        Vector2 center = bounds.center;
        center.x = 282.5f;
        collider.size = size;
        collider.center = center;
    }
    private void SetupBtn(GameObject button, string text, string courseNumber) {
        // The caption goes on a child named "Label", which the button object must contain.
        button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
        MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
        // Clicks reach OnBtnClicked on this page's game object as a message, and that method then
        // switches on the sender's name.
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }
    private void SetupBtn(GameObject button, int textID, string courseNumber) {
        SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
    }
    private void SetupAnimations() {
        // The enter and leave clips are added only once, from the first two entries of
        // contentsAni.
        if (contents.animation == null) {
            // add animations
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    // called only on page is destroying
    private void FakeHiding() {
        GameObject.Destroy(contents);

        CleanPart();
    }

    private void CleanPart() {
        contents = null;
        widgetCollector = null;
    }

    private void CleanUp() {
        CleanPart();
        panel = null;
    }

    private void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion

}

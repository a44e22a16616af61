/*
 * Displays the common announcements, newest first, in a panel added as a child of the calling
 * page's panel, with a title and a single OK button. Show builds the panel once, adds a fresh
 * contents child from a prefab, joins the announcement texts and fills the widgets the prefab's
 * WidgetsCollector exposes by index. OK leads to OnlineAnnouncement when bulletins exist and to
 * BattlePage otherwise. When the caller is a SystemPage only the contents are removed and this
 * page is not popped; otherwise it is popped first. Bottom buttons stay disabled while the
 * announcements are shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class StartAnnouncementPage : UIPageManager.UIPage
{
    public AnimationClip[] contentsAni;

    public interface Caller
    {
        string Title { get; }
        string Contents { get; }
    }

    /// <summary>
    /// Caller passed to Show, checked by IsSystemPageCall to choose how the page is left.
    /// </summary>
    private UIPageManager.UIPage topPage;

    public override string Name
    {
        get { return "StartAnnouncementPage"; }
    }
    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgetCollector;
    private string title=string.Empty;
    private string announcement=string.Empty;
    private UIPageManager manager;
    public override void Show(UIPageManager.UIPage p)
    {
        topPage = p;
        // A second Show while contents exist only updates topPage; the panel is kept across
        // FakeHiding and rebuilt only after Hide clears it.
        if (contents != null)
            return;
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "AnnouncementPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "AnnouncementPageContents";
        contents.transform.localPosition = new Vector3();

        title = CommonData.Instance.TranslatedString(5001202);
        List<AnnouncementInfo> infos = CommonData.Instance.AnnouncementTable.GetTypeOfAnnouncements(AnnouncementKind.Common);
        // Compare(b, a) orders by descending StartTime, so the newest announcement comes first.
        infos.Sort(delegate (AnnouncementInfo a,AnnouncementInfo b)
            {
                return System.DateTimeOffset.Compare(b.StartTime, a.StartTime);
            });

        // With no announcements and a caller other than SystemPage, nothing is shown and the page
        // moves on after 0.1 seconds.
        if (!(p is SystemPage) && infos.Count <= 0)
        {
            Invoke("OnLeaveCompleted", 0.1f);
            return;
        }

        StringBuilder sb = new StringBuilder();
        bool first = true;
        // Each text has "<br>" turned into line breaks, and a blank line separates consecutive
        // announcements.
        foreach (AnnouncementInfo a in infos)
        {
            if (first)
            {
                sb.AppendLine(a.m_Announcement.Replace("<br>", "\n"));
                first = false;
            }
            else
            {
                sb.AppendLine(string.Empty);
                sb.AppendLine(a.m_Announcement.Replace("<br>", "\n"));
            }
        }
        announcement = sb.ToString();
        SetupUIWidgets(p.PagePanel.gameObject);
        Main.Instance.DisabelBottomButton(true);
    }

    /// <summary>
    /// Destroys the whole panel and drops every reference, so the next Show creates a new panel.
    /// </summary>
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
        Main.Instance.DisabelBottomButton(false);
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Chooses the leave path by caller; PlayAnimation invokes the callback at once.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        if (IsSystemPageCall())
        {
            PlayAnimation("leave", "OnLeaveCompleted2");
        }
        else
        {
            PlayAnimation("leave", "OnLeaveCompleted");
        }
    }
    public void OnLeaveCompleted()
    {
        manager.PopPage();

        string pageName = Game.GameApp.Instance.ActivityData.Bulletins.Count != 0 ? "OnlineAnnouncement" : "BattlePage";
        manager.PushPage(pageName);
    }

    /// <summary>
    /// Leaves this page on the manager's stack and only clears its contents before pushing the next
    /// page.
    /// </summary>
    public void OnLeaveCompleted2()
    {
        FakeHiding();
        string pageName = Game.GameApp.Instance.ActivityData.Bulletins.Count != 0 ? "OnlineAnnouncement" : "BattlePage";
        manager.PushPage(pageName);
    }
    private bool IsSystemPageCall()
    {
        return topPage is SystemPage;
    }

    /// <summary>
    /// These accessors rely on the prefab's collector order: 0 OK, 1 Back, 2 announcement label, 3
    /// title label.
    /// </summary>
    private GameObject OKBtn
    {
        get { return widgetCollector.collects[0] as GameObject; }
    }
    private GameObject BackBtn
    {
        get { return widgetCollector.collects[1] as GameObject; }
    }
    private UILabel Title
    {
        get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); }
    }
    private UILabel Announcements
    {
        get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
    }

    private void SetupUIWidgets(GameObject parent)
    {
        SetupMain();
        SetupAnnouncements();

        SetupAnimations();
        PlayAnimation("enter", null);
    }

    /// <summary>
    /// clipName is not used; only the callback, if given, is sent as a message at once.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
        if (callback != null) SendMessage(callback);
    }

    private void SetupMain()
    {
        GameObject go = Resources.Load("UILocal/Prefabs/AnnouncementPageContents") as GameObject;
        go = NGUITools.AddChild(contents, go);
        widgetCollector = go.GetComponent<WidgetsCollector>();
        Title.text = title;
        SetupBtn(OKBtn, 5000014, "ok");
        NGUITools.SetActive(BackBtn, false);
    }

    private void SetupAnnouncements()
    {
        Announcements.text = announcement;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
        BoxCollider bc = Announcements.collider as BoxCollider;
        Vector2 newSize = b.size;
        // Keeps the text's height and vertical centre but makes the collider 32 wide centred at x
        // 16. For example, bounds of size (400, 600) at (200, -300) give a collider of (32, 600)
        // at (16, -300).
        newSize.x = 32;
        Vector2 newCenter = b.center;
        newCenter.x = 16;
        bc.size = newSize;
        bc.center = newCenter;
    }

    private void SetupBtn(GameObject button, string text, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
        MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// Looks up the translated string for the id and sets it as the label.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
    }

    private void SetupAnimations()
    {
    }

    /// <summary>
    /// Destroys only the contents and re-enables the bottom buttons; panel is kept for reuse.
    /// </summary>
    private void FakeHiding()
    {
        GameObject.Destroy(contents);
        CleanPart();
        Main.Instance.DisabelBottomButton(false);
    }
    private void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}

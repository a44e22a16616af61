/*
 * Builds a page that lets the player pick among three GlegItem widgets and keeps them in step with
 * SelfData.GlegID. Initialize must run first, since Show may push another page through the stored
 * manager. Show builds the panel and the prefab contents on first use and scales them in; later
 * calls only reactivate them. Update marks the item matching GlegID every frame, and OnBtnClicked
 * sends a request with a message-box fallback. Hide destroys the whole tree and clears the
 * references, so the next Show rebuilds it.
 */
using UnityEngine;

public class GlegPage : UIPageManager.UIPage {
    public AnimationClip[] contentsAni;
    private GameObject panel;
    private GameObject fix;
    private GameObject contents;
    private UIPageManager manager;
    private TopFrame topframe;
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Slots 0 to 4 of the prefab's WidgetsCollector are the back button, the three items and the
    /// title; the getters return null until Show has loaded the prefab.
    /// </summary>
    private GameObject BackBtn {
        get {
            return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        }
    }
    private GameObject Lunch  {
        get {
            return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
        }
    }
    private GameObject Dinner   {
        get {
            return widgetCollector ? widgetCollector.collects[2] as GameObject : null;
        }
    }
    private GameObject Supper    {
        get {
            return widgetCollector ? widgetCollector.collects[3] as GameObject : null;
        }
    }
    private GameObject Title {
        get {
            return widgetCollector ? widgetCollector.collects[4] as GameObject : null;
        }
    }


    private GlegItem lunch;
    private GlegItem dinner;
    private GlegItem supper;

    public override string Name {
        get {
            return "GlegPage";
        }
    }
    public override UIPanel PagePanel {
        get {
            return panel.GetComponent<UIPanel>();
        }
    }
    public override void Show(UIPageManager.UIPage topPage) {
        // The panel must exist before fix, which is parented to it; it survives repeated Show
        // calls until Hide destroys it.
        if (!panel) {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "GlegPagePanel";
            panel.AddComponent<UIPanel>();
        }
        // This runs before the early return below, so the day-pass page is pushed on every Show,
        // not only the first.
        if (DayPassPage.DayPast && !CourseManager.IsTraining) {
            manager.PushPage("DayPassPage");
        }
        // A non-null fix means the contents were already built, so the camera switch and the
        // prefab load are skipped.
        if (fix) {
            fix.SetActive(true);
            return;
        }

        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;
        fix = NGUITools.AddChild(panel);
        widgetCollector = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/GlegPageContents") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        contents = widgetCollector.gameObject;
        contents.transform.localPosition = new Vector3(0.0f, -20.0f, -700.0f);
        // Starts at zero scale so the 0.3 s tween grows the contents to full size; leave runs the
        // same tween in reverse.
        contents.transform.localScale = Vector3.zero;
        TweenScale.Begin(contents, 0.3f, Vector3.one);

        Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040001);

        lunch = Lunch.GetComponent<GlegItem>();
        dinner = Dinner.GetComponent<GlegItem>();
        supper = Supper.GetComponent<GlegItem>();

    }
    void SetupBtn(GameObject button, string courseNumber) {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "mainpage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnClicked(GameObject src) {


        // A GlegID of 0 gets the same message box as a failed request, without calling the server.
        if (Game.GameApp.Instance.SelfData.GlegID != 0) {
            MessageHandler.GetGleg(CommonData.Instance.GlegTable.GetCurrentGleg().id, (bool ok, string msg) => {
                if (ok) {
                    lunch.GetType(CommonData.Instance.GlegTable.list[0].id);
                    topframe.Refresh();
                } else {
                    var param = new UIMessageBoxInfo {
                        title = CommonData.Instance.TranslatedString(5000031),
                        infomation = CommonData.Instance.TranslatedString(5000382),
                        okString = CommonData.Instance.TranslatedString(5000014),
                    };
                    // A single null action gives the box one button that does nothing beyond
                    // closing.
                    UIMessageBox.Show(param, panel.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
                }
            });
        } else {
            UIMessageBoxInfo param = new UIMessageBoxInfo {
                title = CommonData.Instance.TranslatedString(5000031),
                infomation = CommonData.Instance.TranslatedString(5000382),
                okString = CommonData.Instance.TranslatedString(5000014),
            };
            UIMessageBox.Show(param, panel.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
        }
    }
    /// <summary>
    /// Each frame at most one item is marked with NowType, from GlegID: 1, 2 and 3 pick lunch,
    /// dinner and supper. For example, GlegID 2 calls NowType on dinner and OutTimeType on the
    /// other two. A value of 0 marks all three out of time, and any other value changes nothing.
    /// GlegTable.list needs at least three entries.
    /// </summary>
    void Update() {
        // The UnityEngine.Object equality check also treats a destroyed collector as null, which
        // stops the loop once Hide's Destroy has run.
        if (widgetCollector != null) {
            if (Game.GameApp.Instance.SelfData.GlegID == 0) {
                lunch.OutTimeType(CommonData.Instance.GlegTable.list[0].id);
                dinner.OutTimeType(CommonData.Instance.GlegTable.list[1].id);
                supper.OutTimeType(CommonData.Instance.GlegTable.list[2].id);
            } else if (Game.GameApp.Instance.SelfData.GlegID == 1) {
                lunch.NowType(CommonData.Instance.GlegTable.list[0].id);
                dinner.OutTimeType(CommonData.Instance.GlegTable.list[1].id);
                supper.OutTimeType(CommonData.Instance.GlegTable.list[2].id);
            } else if (Game.GameApp.Instance.SelfData.GlegID == 2) {
                lunch.OutTimeType(CommonData.Instance.GlegTable.list[0].id);
                dinner.NowType(CommonData.Instance.GlegTable.list[1].id);
                supper.OutTimeType(CommonData.Instance.GlegTable.list[2].id);
            } else if (Game.GameApp.Instance.SelfData.GlegID == 3) {
                lunch.OutTimeType(CommonData.Instance.GlegTable.list[0].id);
                dinner.OutTimeType(CommonData.Instance.GlegTable.list[1].id);
                supper.NowType(CommonData.Instance.GlegTable.list[2].id);
            }
        }
    }
    public override void Hide() {
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;

        // Destroying the panel also removes fix and the contents under it. Clearing the fields
        // lets the next Show rebuild them.
        Destroy(panel);
        panel = null;
        fix = null;
        contents = null;
    }

    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }

    void SetupAnimations() {
        // The Animation component is added only once; contentsAni needs at least two clips, for
        // "enter" and "leave".
        if (fix.animation == null) {
            fix.AddComponent<Animation>();
            fix.animation.AddClip(contentsAni[0], "enter");
            fix.animation.AddClip(contentsAni[1], "leave");
        }
    }
    void PlayAnimation(string clipName, string callback) {
        fix.animation.Play(clipName);
        if (callback != null) {
            // The callback is called by name after a fixed 0.25 s, however long the clip is.
            Invoke(callback, 0.25f);
        }
    }
    void _leave() {
        manager.PopPage();
        manager.PushPage("MainPage");
    }
    void leave() {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        // The delay matches the 0.3 s shrink tween, so the page swap happens only after the
        // contents have vanished.
        Invoke("_leave", 0.3f);
    }

    void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }
}

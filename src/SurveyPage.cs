/*
 * Shows a survey page: when shown it builds its own panel under the given page's panel, adds a
 * translated top title, then either asks the player about the survey or goes straight to it.
 * Taking the survey opens the survey URL and asks the server for a promo code, and the reply or a
 * cancel leads to a notice dialog. That dialog's OK plays the "leave" clip and, 0.25 s later, pops
 * this page and pushes nextPage if one is set. Hide destroys the panel and clears both references
 * so the next Show rebuilds everything.
 */
using UnityEngine;
using System;
using Game;

public class SurveyPage : UIPageManager.UIPage {
    [SerializeField] private AnimationClip[] storePageContentsAni = null;
    [SerializeField] private string nextPage = string.Empty;
    [SerializeField] private bool ignoreAskSurvey = false;

    private UIPageManager manager = null;
    private GameObject panel = null;
    private GameObject contents = null;

    void Start() {}

    public override string Name { get { return "SurveyPage"; } }
    public override void Show(UIPageManager.UIPage p) { SetupUIWidgets(p.PagePanel.gameObject); }
    public override void Hide() {
        DestroyImmediate(panel);
        CleanUp();
    }
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
    public override void Initialize(UIPageManager manager) {
        this.manager = manager;
    }

    private void SetupUIWidgets(GameObject parent) {
        // A second Show while contents still exists does nothing; contents is cleared only by Hide
        // or FakeHiding.
        if (contents != null) return;

        // The panel survives FakeHiding, which destroys only contents, so a later Show reuses it
        // and rebuilds only the contents.
        if (panel == null) {
            panel = NGUITools.AddChild(parent);
            panel.name = "SurveyPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "SurveyPageContents";
        contents.transform.localPosition = new Vector3();

        SetupAniTop();
        SetupMain();

        // Runs after contents is created because the clips are attached to contents.
        SetupAnimations();

        // first animation
        PlayAnimation("enter", null);
    }

    private void PlayAnimation(string clipName, string callback) {
        // Without an Animation component (fewer than two clips configured) nothing plays, but the
        // named callback still runs.
        if (contents.animation != null) contents.animation.Play(clipName);
        // The callback is a method name on this component, run by Invoke after a fixed 0.25 s
        // delay.
        if (!string.IsNullOrEmpty(callback))
            Invoke(callback, 0.25f);
    }
    private void SetupAniTop() {
        string title = CommonData.Instance.TranslatedString(5004001);
        UIGeneralTopTitle t = UIGeneralTopTitle.ShowTopTitle(contents, title, null, null, null, null, null, true);
        t.gameObject.name = "Ani_Top";
    }
    private void SetupMain() {
        // With ignoreAskSurvey set, the question is skipped and OnSurvey runs at once; otherwise
        // the dialog's first button leads to OnSurvey and its second to OnSurveyCanceled.
        if(!ignoreAskSurvey)
            ShowAnsDialog(5004004, 5004002, new Action(OnSurvey), 5004003, new Action(OnSurveyCanceled), UIWidget.Pivot.TopLeft);
        else {
            OnSurvey();
        }
    }

    private void OnSurvey() {
        Application.OpenURL(GameApp.Instance.SurveyURL);

        // The listener is set before the request is sent so the reply is routed to
        // OnReceivePromoCode.
        GameApp.Instance.MsgHandler.Listener.OnGetPromoCode = new MsgListener.Callback(OnReceivePromoCode);
        GameApp.Instance.MsgHandler.GetPromoCode("CB");
    }
    private void OnReceivePromoCode(WebMsg _msg) {
        // The cast expects a GetPromoCodeMsg; any other message type throws InvalidCastException
        // here.
        GetPromoCodeMsg msg = (GetPromoCodeMsg) _msg;
        // An empty code shows the no-code notice; any other code is saved under the PlayerPrefs
        // key "PromoCodeCB" and put into the translated format string.
        if (string.Empty == msg.m_sPromoCode) ShowNotifyDialog(5004007, 5001122, new Action(OnLeaveCompleted));
        else {
            PlayerPrefs.SetString("PromoCodeCB", msg.m_sPromoCode);
            ShowNotifyDialog(string.Format(MainUIGeneral.FormatString(5004006), msg.m_sPromoCode), 5001122, new Action(OnLeaveCompleted));
        }
    }
    private void OnSurveyCanceled() {
        ShowNotifyDialog(5004005, 5001122, new Action(OnLeaveCompleted));
    }
    /// <summary>
    /// message is either a finished string, passed through as is, or an int string ID that gets
    /// translated; the actions are given in button order, ok then cancel.
    /// </summary>
    private void ShowAnsDialog(object message, int okID, Action ok, int cancelID, Action cancel, UIWidget.Pivot pivot) {
        UIMessageBox.Show(
                new UIMessageBoxInfo {
                    title = CommonData.Instance.TranslatedString(5000031),
                    infomation = message.GetType() == typeof(string) ? (string) message : CommonData.Instance.TranslatedString((int) message),
                    infoPivot = pivot,
                    okString = CommonData.Instance.TranslatedString(okID),
                    cancelBtnstring = CommonData.Instance.TranslatedString(cancelID)
        }, PagePanel, new Action[] { ok, cancel });
    }
    private void ShowNotifyDialog(object message, int okID, Action ok) {
        UIMessageBox.Show(
                new UIMessageBoxInfo {
                    title = CommonData.Instance.TranslatedString(5000031),
                    infomation = message.GetType() == typeof(string) ? (string) message : CommonData.Instance.TranslatedString((int) message),
                    okString = CommonData.Instance.TranslatedString(okID)
        }, PagePanel, new Action[] { ok });
    }

    private void SetupAnimations() {
        // Needs at least two clips: index 0 becomes "enter", index 1 becomes "leave", and any
        // further clips are ignored; if an Animation already exists, no clips are added.
        if (contents.animation == null && storePageContentsAni != null && storePageContentsAni.Length > 1) {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(storePageContentsAni[0], "enter");
            contents.animation.AddClip(storePageContentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Removes only the contents and keeps the panel, so a following Show rebuilds the contents
    /// inside the same panel.
    /// </summary>
    private void FakeHiding() {
        DestroyImmediate(contents);
        CleanPart();
    }
    private void CleanPart() {
        contents = null;
    }
    private void CleanUp() {
        CleanPart();
        panel = null;
    }

    void OnDestroy() {
        storePageContentsAni = null;

        manager = null;
        panel = null;
        contents = null;
        nextPage = null;
    }

    private void OnBtnClicked(GameObject src) {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
    }

    private void OnLeaveCompleted() {
        // When the 0.25 s delay ends, OnLeaveCompleted2 leaves the page.
        PlayAnimation("leave", "OnLeaveCompleted2");
    }
    private void OnLeaveCompleted2() {
        // The page is popped before nextPage is pushed, so nextPage replaces this page.
        manager.PopPage();

        if (!string.IsNullOrEmpty(nextPage))
            manager.PushPage(nextPage);
    }
}

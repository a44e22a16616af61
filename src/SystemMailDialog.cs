/*
 * Shows a dialog for writing a mail with a subject and a body. Show loads the SystemMailPanel
 * prefab under the parent at z -710 and stores the OK and Cancel callbacks. Start fills the labels
 * with translated text, routes both buttons to OnBtnClicked and plays "enter". A click plays
 * "leave" and, 0.25 s later, calls Ok or Cancel with the dialog so the caller can read SubjectText
 * and ContextText. This class never destroys the dialog itself.
 */
using UnityEngine;
using Game;

public class SystemMailDialog : MonoBehaviour {
    public delegate void BtnClicked(SystemMailDialog src);

    [SerializeField] private AnimationClip[] contentsAni = null;
    [SerializeField] private GameObject btnOK = null;
    [SerializeField] private GameObject btnCancel = null;
    [SerializeField] private UILabel btnOKLabel = null;
    [SerializeField] private UILabel btnCancelLabel = null;
    [SerializeField] private UILabel subjectLabel = null;
    [SerializeField] private UILabel contextLabel = null;
    [SerializeField] private UIInput subjectInput = null;
    [SerializeField] private UIInput contextInput = null;

    public BtnClicked Ok;
    public BtnClicked Cancel;

    [SerializeField] private GameObject content = null;
    /// <summary>
    /// Returns an empty string when no input field is assigned instead of failing.
    /// </summary>
    public string SubjectText {
        get {
            return subjectInput != null ? subjectInput.text : string.Empty;
        }
    }
    public string ContextText {
        get {
            return contextInput != null ? contextInput.text : string.Empty;
        }
    }
    public UIPanel Panel {
        get {
            return GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// The callbacks are stored at once, before Unity runs Start and wires the buttons, so they are
    /// in place before any click can arrive.
    /// </summary>
    public static SystemMailDialog Show(GameObject parent, BtnClicked ok, BtnClicked cancel) {
        SystemMailDialog dialog = (NGUITools.AddChild(parent, (Resources.Load("UILocal/Prefabs/SystemMailPanel") as GameObject))).GetComponent<SystemMailDialog>();
        dialog.transform.localPosition = new Vector3(0, 0, -710f);
        dialog.Ok = ok;
        dialog.Cancel = cancel;
        return dialog;
    }

    void Start() {
        subjectLabel.text = CommonData.Instance.TranslatedString(5001222);
        contextLabel.text = CommonData.Instance.TranslatedString(5001223);
        btnOKLabel.text = CommonData.Instance.TranslatedString(5001225);
        btnCancelLabel.text = CommonData.Instance.TranslatedString(5000023);

        MainUIGeneral.AddCourseButton(btnOK, "systemmaildialog", "ok");
        MainUIGeneral.AddUIButtonMessage(btnOK, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnOK, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(btnCancel, "systemmaildialog", "cancel");
        MainUIGeneral.AddUIButtonMessage(btnCancel, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);

        // The cancel button also gets a KeyBindButton, set up with this dialog and the Escape key.
        KeyBindButton q = btnCancel.AddComponent<KeyBindButton>();
        q.Initialize(gameObject, KeyCode.Escape);

        SetupAnimations();

        PlayAnimation("enter", null);
    }

    private void SetupAnimations() {
        // Needs at least two clips: index 0 becomes "enter" and index 1 becomes "leave"; if an
        // Animation already exists, no clips are added.
        if (content.animation == null && contentsAni != null && contentsAni.Length > 1) {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }
    private void PlayAnimation(string clipName, string callback) {
        if (content.animation != null) content.animation.Play(clipName);
        // The callback method is invoked by name after 0.25 s, whether or not a clip played.
        if (callback != null) Invoke(callback, 0.25f);
    }
    private void OnBtnClicked(GameObject src) {
        // Any source other than btnOK is treated as cancel.
        if(src == btnOK) PlayAnimation("leave", "LeaveOK");
        else PlayAnimation("leave", "LeaveCancel");
    }
    private void LeaveOK() {
        // Each callback is skipped when unset, so a dialog shown with null callbacks just plays
        // "leave".
        if (Ok != null) Ok(this);
    }
    private void LeaveCancel() {
        if (Cancel != null) Cancel(this);
    }

    void OnDestroy() {
        btnOK = null;
        btnCancel = null;
        btnOKLabel = null;
        btnCancelLabel = null;
        subjectLabel = null;
        contextLabel = null;
        subjectInput = null;
        contextInput = null;
        Ok = null;
        Cancel = null;
        content = null;
    }
}

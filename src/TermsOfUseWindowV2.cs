/*
 * Shows a terms-of-use panel whose Agree and Disagree buttons can start disabled and turn on only
 * after the user opens the terms page in a web view and closes it. Show stores the callbacks and
 * the starting button state. Start localizes labels, reads the page URL from the string table and
 * wires all three buttons to OnBtnClicked. Opening the page creates a full-screen web view that
 * closes on a "close" message, on an error, or on Escape under Android, and closing it enables
 * both buttons. Leaving plays the leave animation, then calls the matching callback and destroys
 * the web view and the panel.
 */
using System;

using UnityEngine;

public class TermsOfUseWindowV2 : MonoBehaviour
{
    public delegate void BtnClicked();

    public static TermsOfUseWindowV2 Show(GameObject parent, BtnClicked fnAgree, BtnClicked fnDisAgree, bool enableBtns)
    {
        GameObject prefab = Resources.Load("UILocal/Prefabs/TermsOfUseWindowV2") as GameObject;
        TermsOfUseWindowV2 window = NGUITools.AddChild(parent, prefab).GetComponent<TermsOfUseWindowV2>();
        window.transform.localPosition = Vector3.zero;
        window.agreeClicked = fnAgree;
        window.disagreeClicked = fnDisAgree;
        // When false, Agree and Disagree stay disabled until the web page has been opened and
        // closed once.
        window.enableBtns = enableBtns;
        return window;
    }

    [SerializeField]
    AnimationClip[] contentsAni = null;

    [SerializeField]
    GameObject content = null;

    [SerializeField]
    GameObject btnAgree = null;

    [SerializeField]
    GameObject btnDisagree = null;

    [SerializeField]
    GameObject btnOpenUrl = null;

    [SerializeField]
    UILabel labelAgree = null;

    [SerializeField]
    UILabel labelDisagree = null;

    [SerializeField]
    UILabel labelTitle = null;

    [SerializeField]
    UILabel labelText = null;

    [SerializeField]
    UILabel labelOpenUrl = null;

    private Vector2 webViewSize = Vector2.zero;
    private Rect webViewRect;
    private WebViewObject webView = null;
    private BtnClicked agreeClicked = null;
    private BtnClicked disagreeClicked = null;

    private string defaultURL = string.Empty;
    private bool enableBtns = false;
    /// <summary>
    /// Set by the first Agree click, so repeated taps cannot start a second leave.
    /// </summary>
    private bool leaving = false;

    [System.Diagnostics.Conditional("UNITY_IPHONE")]
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    private void Awake()
    {
        this.webViewSize = new Vector2(Screen.width, Screen.height);
        // The rect is centered, and because its size equals the screen, both offsets are zero: a
        // 1280x720 screen gives Rect(0, 0, 1280, 720).
        this.webViewRect = new Rect((Screen.width - webViewSize.x) / 2f, (Screen.height - webViewSize.y) / 2f, webViewSize.x, webViewSize.y);
    }

    void Start()
    {
        this.labelTitle.text = CommonData.Instance.TranslatedLocalString(ST.TermsOfUseTitle);
        this.labelAgree.text = CommonData.Instance.TranslatedLocalString(ST.Agree);
        this.labelDisagree.text = CommonData.Instance.TranslatedLocalString(ST.Disagree);
        this.labelText.text = CommonData.Instance.TranslatedLocalString(ST.TermsOfUseDesc);
        this.labelOpenUrl.text = CommonData.Instance.TranslatedLocalString(ST.TermsOfUseOpenPage);

        // The page URL comes from the localized string table, so each language can point to its
        // own page.
        this.defaultURL = CommonData.Instance.TranslatedLocalString(ST.TermsOfUseDefaultURL);

        MainUIGeneral.AddUIButtonMessage(this.btnAgree, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.btnAgree, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddUIButtonMessage(this.btnDisagree, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.btnDisagree, MainUIGeneral.SoundCancel);

        MainUIGeneral.AddUIButtonMessage(this.btnOpenUrl, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.btnOpenUrl, MainUIGeneral.SoundCancel);

        // When enabled, Disagree also answers the Escape key, while Agree gets no key.
        this.EnableBtn(this.btnAgree, this.enableBtns, KeyCode.None);
        this.EnableBtn(this.btnDisagree, this.enableBtns, KeyCode.Escape);

        this.SetupAnimations();
        this.PlayAnimation("enter", null);
    }

    void SetupAnimations()
    {
        if (null != content && null == content.animation && null != contentsAni && contentsAni.Length > 1)
        {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }

    void PlayAnimation(string clipName, Action callback)
    {
        if (null != content && null != content.animation)
        {
            if (null != callback)
            {
                StartCoroutine(content.animation.PlayWithOptions(clipName, callback));
            }
            else
            {
                content.animation.Play(clipName);
            }
        }
        else
        {
            if (null != callback) callback();
        }
    }

    void OnBtnClicked(GameObject src)
    {
        if (src == this.btnAgree)
        {
            if (this.leaving) return;
            this.leaving = true;
            this.PlayAnimation("leave", this.LeaveAgree);
        }
        else if (src == this.btnOpenUrl)
        {
            // Closing the page enables both buttons whatever enableBtns was.
            this.OpenWebPage(this.defaultURL, () =>
            {
                this.EnableBtn(this.btnAgree, true, KeyCode.None);
                this.EnableBtn(this.btnDisagree, true, KeyCode.Escape);
            });
        }
        else
        {
            this.PlayAnimation("leave", this.LeaveDisagree);
        }
    }

    void OpenWebPage(string url, System.Action onFinished)
    {
        // Only one web view exists at a time, so an open one is destroyed first.
        this.DestoryWebView();

        var closeWebView = new System.Action(() =>
        {
            // The view is released before the buttons are re-enabled, so Escape binds to this
            // window's object.
            this.DestoryWebView();
            onFinished();
        });

        // closeWebView runs on a "close" message from the page or on an Error event.
        this.webView = WebViewObject.OpenWebView(this.webViewRect, url, (string msg) => {
            if (msg == "close") {
                closeWebView();
            }
        });

        this.webView.eventHandler += (e, msg) =>
        {
            if (e == WebViewObject.webEvent.Error) closeWebView();
        };

        this.webView.EnableCloseButton(true);
        this.EscapeWebViewTo(closeWebView);
    }

    void EnableBtn(GameObject btn, bool val, KeyCode code)
    {
        // The old key binding is removed first, so repeated calls never stack bindings; a new one
        // is added only when enabling with a real key.
        var comp = btn.GetComponent<UIImageButton>();
        if (null != comp) comp.isEnabled = val;

        var key = btn.GetComponent<KeyBindButton>();
        if (null != key) Destroy(key);

        if (KeyCode.None != code && val == true)
        {
            key = btn.AddComponent<KeyBindButton>();
            // Targets the web view's object while one is open, and this window otherwise.
            key.Initialize(null != this.webView ? this.webView.gameObject : this.gameObject, code);
        }
    }

    void DestoryWebView()
    {
        if (null != this.webView)
        {
            Destroy(this.webView.gameObject);
            this.webView = null;
        }
    }

    /// <summary>
    /// Calls to this method are compiled only into Android builds, so on other platforms Escape
    /// does not close the web view.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    void EscapeWebViewTo(System.Action callback)
    {
        var keylistener = this.webView.gameObject.AddComponent<UIKeyListener>();
        keylistener.keyCode = KeyCode.Escape;
        // Only "click" events from the listener close the view.
        keylistener.callback = (ev) =>
        {
            if(ev == "click")
            {
                callback();
            }
        };
    }

    void LeaveAgree()
    {
        if (this.agreeClicked != null)
        {
            this.agreeClicked();
        }
        // Also closes any open web view before the panel is destroyed.
        this.DestoryWebView();
        Destroy(this.gameObject);
    }

    void LeaveDisagree()
    {
        if (this.disagreeClicked != null)
        {
            this.disagreeClicked();
        }
        this.DestoryWebView();
        Destroy(this.gameObject);
    }

    void Leave()
    {
        this.DestoryWebView();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A click on the window's own object is treated as Disagree.
    /// </summary>
    void OnClick()
    {
        OnBtnClicked(this.btnDisagree);
    }

    void OnDestory()
    {
        this.contentsAni = null;
        this.content = null;
        this.btnAgree = null;
        this.btnDisagree = null;
        this.btnOpenUrl = null;
        this.labelAgree = null;
        this.labelDisagree = null;
        this.labelTitle = null;
        this.labelOpenUrl = null;
        this.labelText = null;
        this.webView = null;
    }
}

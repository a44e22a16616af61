/*
 * Shows a terms-of-use panel from a prefab, fills it with localized text, and reports Agree or
 * Disagree through the callbacks given to Show. A click plays the leave animation, and only when
 * that finishes does the panel call the matching callback and destroy itself; without an animation
 * this happens at once. Any click that is not on the Agree button, including one on the panel
 * itself, counts as Disagree.
 */
using System;

using UnityEngine;

public class TermsOfUseWindow : MonoBehaviour
{
    public delegate void BtnClicked();

    /// <summary>
    /// The callbacks are stored right after creation, before Start wires the buttons, so they are
    /// in place before any click.
    /// </summary>
    public static TermsOfUseWindow Show(GameObject parent, BtnClicked fnAgree, BtnClicked fnDisAgree)
    {
        GameObject prefab = Resources.Load("UILocal/Prefabs/TermsOfUsePanel") as GameObject;
        TermsOfUseWindow window = NGUITools.AddChild(parent, prefab).GetComponent<TermsOfUseWindow>();
        window.transform.localPosition = Vector3.zero;
        window.agreeClicked = fnAgree;
        window.disagreeClicked = fnDisAgree;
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
    UILabel labelAgree = null;

    [SerializeField]
    UILabel labelDisagree = null;

    [SerializeField]
    UILabel labelTitle = null;

    [SerializeField]
    UILabel labelText = null;

    private BtnClicked agreeClicked = null;
    private BtnClicked disagreeClicked = null;


    void Start()
    {
        this.labelTitle.text = CommonData.Instance.TranslatedLocalString(ST.TermsOfUseTitle);
        this.labelAgree.text = CommonData.Instance.TranslatedLocalString(ST.Agree);
        this.labelDisagree.text = CommonData.Instance.TranslatedLocalString(ST.Disagree);

        // 약관 내용을 텍스트 아셋으로 로딩한다
        string path = CommonData.Instance.GetLocalizedFile("Table/TermsOfUse");
        // A missing file leaves the text empty; the asset is unloaded once its text is copied into
        // the label.
        TextAsset txtAsset = (Resources.Load(path, typeof(TextAsset))) as TextAsset;
        this.labelText.text = null != txtAsset ? txtAsset.text : string.Empty;
        Resources.UnloadAsset(txtAsset);

        MainUIGeneral.AddUIButtonMessage(this.btnAgree, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.btnAgree, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddUIButtonMessage(this.btnDisagree, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.btnDisagree, MainUIGeneral.SoundCancel);

        this.gameObject.AddComponent<KeyBindEmpty>();

        this.SetupAnimations();
        this.PlayAnimation("enter",null);
    }

    void SetupAnimations()
    {
        // An Animation is built only when content has none and two clips are set, so one that is
        // already present is kept as is.
        if (null != content && null == content.animation && null != contentsAni && contentsAni.Length > 1)
        {
            content.AddComponent<Animation>();
            content.animation.AddClip(contentsAni[0], "enter");
            content.animation.AddClip(contentsAni[1], "leave");
        }
    }

    /// <summary>
    /// With a callback, it runs the coroutine from PlayWithOptions and passes the callback along.
    /// Without an Animation the callback runs at once, so leaving still works.
    /// </summary>
    void PlayAnimation(string clipName,Action callback)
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
        if(src == this.btnAgree)
        {
            this.PlayAnimation("leave",this.LeaveAgree);
        }
        else
        {
            this.PlayAnimation("leave",this.LeaveDisagree);
        }
    }

    void LeaveAgree()
    {
        // The callback runs before Destroy, which Unity defers to the end of the frame, so the
        // callback still sees the window.
        if(this.agreeClicked != null)
        {
            this.agreeClicked();
        }
        Destroy(this.gameObject);
    }

    void LeaveDisagree()
    {
        if(this.disagreeClicked != null)
        {
            this.disagreeClicked();
        }
        Destroy(this.gameObject);
    }

    void Leave()
    {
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
        this.labelAgree = null;
        this.labelDisagree = null;
        this.labelTitle = null;
        this.labelText = null;
    }
}

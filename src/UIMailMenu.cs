/*
 * Builds the mail menu page, with a read button and a write button, and opens the chosen mail page
 * through the page manager. Show creates a panel under the top page's panel and instantiates the
 * menu prefab into it. It then finds the buttons and title, fills in their texts, wires click
 * handlers, tutorial hooks and click sounds, and outlines the labels. The write feature flag is
 * fixed to false, so the write button is always hidden and the read button is centred. A click
 * advances the tutorial step, destroys the menu content and pushes the target page; Hide destroys
 * the panel and drops both references.
 */
using UnityEngine;

public class UIMailMenu : UIPageManager.UIPage
{
    private UIPageManager mainPageManager;

    private GameObject mailMenuPanel;
    private GameObject contents;
    /// <summary>
    /// These texts are looked up once, when the component is created, so an already created menu
    /// keeps them.
    /// </summary>
    private string titleStr = CommonData.Instance.TranslatedString(5000801);
    private string readBtnStr = CommonData.Instance.TranslatedString(5000802);
    private string writeBtnStr = CommonData.Instance.TranslatedString(5000804);

    private int _currentGroup = 0;
    private GameObject _readMailBtn = null;
    private GameObject _writeMailBtn = null;
    private GameObject _titleObj = null;
    //LabelType
    private UILabel _reabBtnLabel = null;
    private UILabel _writeBtnLabel = null;
    private UILabel _titleLabel = null;

    /// <summary>
    /// The category and names identify the two buttons to the tutorial system: names[0] is read and
    /// names[1] is write.
    /// </summary>
    private string catagory = "MailMenu";
    private string[] names = { "Read", "Write" };
    public int CurrentGroup
    {
        get
        {
            return _currentGroup;
        }
        set
        {
            _currentGroup = value;
        }
    }
    public override string Name
    {
        get { return "UIMailMenu"; }
    }

    public override UIPanel PagePanel
    {
        // Valid only after Show has created the panel; before that mailMenuPanel is null.
        get { return mailMenuPanel.GetComponent<UIPanel>(); }
    }
    void Start()
    {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Initialize must have run before any click, since the handlers push pages through
        // mainPageManager.
        SetUIWeiget(topPage.PagePanel.gameObject);
        SetupUIObject();
    }

    public override void Hide()
    {
        if (mailMenuPanel != null)
        {
            DestroyImmediate(mailMenuPanel);
        }

        CleanUp();
    }

    public override void Initialize(UIPageManager manager)
    {
        mainPageManager = manager;
    }

    private void SetUIWeiget(GameObject parent)
    {
        // Returns early while menu content still exists, so a second Show does not instantiate a
        // duplicate prefab.
        if (contents != null)
            return;

        if (mailMenuPanel == null)
        {
            mailMenuPanel = NGUITools.AddChild(parent);
            mailMenuPanel.name = "MailMenuPanel";
            mailMenuPanel.AddComponent<UIPanel>();
        }

        GameObject mailPage = Resources.Load("UILocal/Prefabs/MailMenuPage") as GameObject;
        // The prefab must hold Content/Btn_Read, Content/Btn_Write and Title, which SetupUIObject
        // looks up by path.
        contents = NGUITools.AddChild(mailMenuPanel, mailPage);
    }

    private void CleanUp()
    {
        mailMenuPanel = null;
        contents = null;
    }

    private void OnEnterReciveMail()
    {
        string pageName = "MailListPage";
        // Only the content is destroyed, and the panel stays in place for when this page shows
        // again.
        FakeHiding();
        mainPageManager.PushPage(pageName);
    }

    private void OnEnterWriteMail()
    {
        string pageName = "UISendMailPage";
        FakeHiding();
        mainPageManager.PushPage(pageName);
    }

    private bool IsWriteMailFNOpen
    {
        get
        {
            // Fixed to false, so the write button is always hidden and OnWriteMailBtnClick is
            // never reached through it.
            return false;
        }
    }
    private void SetupUIObject()
    {
        // Find returns null for a missing path, and .gameObject then throws, so the prefab must
        // match these paths.
        _readMailBtn = contents.transform.Find("Content/Btn_Read").gameObject;
        _writeMailBtn = contents.transform.Find("Content/Btn_Write").gameObject;
        _titleObj = contents.transform.Find("Title").gameObject;

        SetupUILabelObject();
        SetupButtonMessage();
        ShowStringContent();
        InitialLabelColor();
        AddLabelEffect();
        if (!IsWriteMailFNOpen)
        {
            Vector3 vector = _readMailBtn.transform.localPosition;
            // Moves the read button halfway between the two buttons; for example, read at y 40 and
            // write at y -40 put it at y 0.
            vector.y = (_readMailBtn.transform.localPosition.y + _writeMailBtn.transform.localPosition.y) / 2;
            _readMailBtn.transform.localPosition = vector;
            NGUITools.SetActive(_writeMailBtn, false);
        }
    }

    private void SetupUILabelObject()
    {
        if (_readMailBtn != null)
        {
            _reabBtnLabel = _readMailBtn.GetComponentInChildren<UILabel>();
        }
        if (_writeMailBtn != null)
        {
            _writeBtnLabel = _writeMailBtn.GetComponentInChildren<UILabel>();
        }
        if (_titleObj != null)
        {
            _titleLabel = _titleObj.GetComponentInChildren<UILabel>();
        }
    }

    private void ShowStringContent()
    {
        if (_reabBtnLabel != null)
        {
            _reabBtnLabel.text = readBtnStr;
        }
        if (_writeBtnLabel != null)
        {
            _writeBtnLabel.text = writeBtnStr;
        }
        if (_titleLabel != null)
        {
            _titleLabel.text = titleStr;
        }
    }

    private void SetupButtonMessage()
    {
        if (_readMailBtn != null)
        {
            // Clicks reach this page's GameObject by method name, so renaming the listener methods
            // breaks the buttons.
            MainUIGeneral.AddUIButtonMessage(_readMailBtn, gameObject, "OnReadMailBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(_readMailBtn, catagory, names[0]);
            MainUIGeneral.AddUIButtonSoundPlayer(_readMailBtn, MainUIGeneral.SoundAgree);
        }
        if (_writeMailBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(_writeMailBtn, gameObject, "OnWriteMailBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(_writeMailBtn, catagory, names[1]);
            MainUIGeneral.AddUIButtonSoundPlayer(_writeMailBtn, MainUIGeneral.SoundAgree);
        }
    }

    private void InitialLabelColor()
    {
    }

    private void AddLabelEffect()
    {
        if (_reabBtnLabel != null)
        {
            MainUIGeneral.AddNomalContentOutline(_reabBtnLabel.gameObject);
        }
        if (_writeBtnLabel != null)
        {
            MainUIGeneral.AddNomalContentOutline(_writeBtnLabel.gameObject);
        }
        if (_titleLabel != null)
        {
            MainUIGeneral.AddNomalContentOutline(_titleLabel.gameObject);
        }
    }

    private void FakeHiding()
    {
        // contents is not set to null here; once Unity finishes the destroy, its overloaded
        // equality reports null and SetUIWeiget builds the content again.
        Destroy(contents);
    }
    ////////////////////////Listener/////////////////////////////
    private void OnReadMailBtnClick(GameObject go)
    {
        // The tutorial step advances before the page is pushed, using the CourseButton that
        // SetupButtonMessage added.
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        OnEnterReciveMail();
    }
    private void OnWriteMailBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        OnEnterWriteMail();
    }
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    ////////////////////////Listener/////////////////////////////
}

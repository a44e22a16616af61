/*
 * Shows one mail as a page. Show builds a panel under the calling page, adds a title bar with a
 * back button and a content box that slides in, and shows the attachment popup a moment later if
 * the attachment has not been taken yet. The box's three buttons map to DeleteMail, WriteMail and
 * Confirm. Confirm and the back button both go through BeforeLeaveMailContentPage, which deletes
 * the mail when it carries any attachment and then slides out. Leaving tweens both widgets away
 * and pops the page from the manager once the tweens end. All mail data is read from
 * Main.Instance.CurrentMail, so it must be set before Show.
 */
using System;
using UnityEngine;using System.Collections.Generic;
using Game;


[AddComponentMenu("UIPageManager/UIPage/MailContentPage")]
[Serializable]
public class MailContentPage :  UIPageManager.UIPage
{ 
    public AnimationClip[] contentsAni ;
    public int titleStringID;

    public string pageName; 

    UIPageManager manager;

    private GameObject panel;

    private GameObject contents;
    
    private TopFrame topframe; 
    private int page;
    private UIPageManager.UIPage tmp;

    private GameObject aniTop;
    private MailContentBox contentBox;
    
    // Position
    private Vector3 contentBoxPos = new Vector3(-10f, -40f, 0f);
    
    // Btn's String

    private string backBtnStr = CommonData.Instance.TranslatedString(5000011);

    /// <summary>
    /// Button labels in the order the content box shows them. Each index must match the callback
    /// list built in SetupMailContentBox: delete, reply, confirm.
    /// </summary>
    private string[] boxBtnStrs =  { 
        CommonData.Instance.TranslatedString(5000812),
        CommonData.Instance.TranslatedString(5000813),
        CommonData.Instance.TranslatedString(5000014)
    };
	
	// Message box
	private string delMailTitle = CommonData.Instance.TranslatedString(5000811);
	private string delMailInfo = CommonData.Instance.TranslatedString(5000814);
	private string okBtnStr = CommonData.Instance.TranslatedString(5000014);
	private string cancelBtnStr = CommonData.Instance.TranslatedString(5000023);

    public override string Name
    {
        get
        {
            return pageName;
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // Prevent two times call
        if (contents != null)
            return;

        // OnLeaveCompleted destroys only contents and keeps the panel, so a later Show reuses the
        // panel and rebuilds only the contents. Hide clears both.
        if (panel == null)
        {
            this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
            this.panel.name = "MailContentPanel";
            this.panel.AddComponent<UIPanel>();
        }

        // TopFrame is looked up by its instantiated object name on each Show. Its brokenCards
        // queue is read later by OnCardBroken.
        this.topframe = topframe=GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();

        this.contents = NGUITools.AddChild(this.panel);
        this.contents.name = "MailContentPageContents";
        this.contents.transform.localPosition = new Vector3();

        SetupUIWidgets(this.contents);

        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
       
    }

    public override void Hide()
    {
        // Destroys the panel and everything under it at once, then nulls both references so the
        // next Show builds from scratch.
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

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    // As a part of Hide method
    public void OnLeaveCompleted()
    {
        FakeHiding();
    }

    private void PlayAnimation(string clipName)
    {
    }

    private void CleanPart()
    {
        contents = null;
    }


    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    private void FakeHiding()
    {
        Destroy(contents);
        CleanPart();
    }


    private Game.Mail CurrentMail
    {
        get { return Main.Instance.CurrentMail; }
    }

    private bool IsWriteMailClose
    {
        get { return Main.Instance.EnableMailWrite; }
    }

    private PlayerData playerData
    {
        get
        {
            return Game.GameApp.Instance.SelfData;
        }
    }


    private void SetupUIWidgets(GameObject parent)
    {
        SetupAniTop();

        SetupMailContentBox();

        // Invoke looks the method up by name, so SetupGiftBox must keep that exact name.
        if(!CurrentMail.AttachmentGot)
            Invoke("SetupGiftBox", 0.3f);

        PlayAnimation("enter");
    }

    private void SetupAniTop()
    {
        UIGeneralTopTitle newUI = null;
        newUI = UIGeneralTopTitle.ShowTopTitle(contents ,   //Parent
            CommonData.Instance.TranslatedString(titleStringID), //Title String
            null, //Left String
            null, //Right String
            backBtnStr, //Btn String
            new UIGeneralTopTitle.BtnCallBack(OnBackBtn), //Btn Call Back
            "kf_title_p51", //Top Board
            true                     //With Or Without Back
            );
        newUI.gameObject.name = "Ani_Top";
        aniTop = newUI.gameObject;
    }

    private void SetupMailContentBox()
    {
        // Cloned so that blanking the reply label for one mail does not change the shared field
        // for later mails.
        string[] curBtnStrs = (string[])boxBtnStrs.Clone();
        List<MailContentBox.MailBoxDelegate> mcb = new List<MailContentBox.MailBoxDelegate>();
        mcb.Add(new MailContentBox.MailBoxDelegate(DeleteMail));
        mcb.Add(new MailContentBox.MailBoxDelegate(WriteMail));
        mcb.Add(new MailContentBox.MailBoxDelegate(Confirm));

        // Hide the Reply btn for system mail or when mail writing is unavailable
        if (CurrentMail.m_SenderID == -1001 || !IsWriteMailClose)
        {
            curBtnStrs[1] = string.Empty;
            // An empty label together with a null callback at index 1 stands for a missing reply
            // button.
            mcb[1] = null;
        }

        contentBox = MailContentBox.Show(contents,  //Parent
            contentBoxPos,  //Relatived Position
            CurrentMail,    //Mail
            curBtnStrs,     //Btn Strings
            mcb.ToArray()   //Call Back field
    );

        contentBox.gameObject.name = "MailContentBox";
        // The box starts off-screen at x = 980 and tweens toward contentBoxPos (-10, -40) in 0.2
        // s. The curve hits 1 at 90% of the time and ends at 0.99, so the box passes the target
        // and stops 0.99 of the way: 980 + 0.99 × (-990) ≈ -0.1.
        contentBox.transform.localPosition = new Vector3(980f,-40f,0f);
        TweenPosition.Begin(contentBox.gameObject,
            0.2f,
            contentBoxPos);
        TweenPosition tp = contentBox.GetComponent<TweenPosition>();
        tp.animationCurve = new AnimationCurve(
            new Keyframe(0, 0, -1.0f, 1.0f),
            new Keyframe(0.9f, 1),
            new Keyframe(1, 0.99f, -1.0f, 1.0f)
            );

        
    }

    private void SetupGiftBox()
    {
        // The popup appears only for an untaken attachment. AttachmentGot is set true either way,
        // so a later Show skips the delayed call.
        if (CurrentMail.IsAttached && !CurrentMail.AttachmentGot)
        {
            GiftMessage giftMessager = GiftMessage.ShowMailAttachMessage(PagePanel,
                CurrentMail.m_Attachment);
        }
        CurrentMail.AttachmentGot = true;
        // Shows at most one broken card per call, taken off the TopFrame queue.
        OnCardBroken();
    }

    private void OnCardBroken()
    {
        if (topframe.brokenCards.Count > 0)
        {
            GameObject cb = NGUITools.AddChild(this.panel, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
            cb.GetComponent<CardBroken>().show(this.panel, topframe.brokenCards.Dequeue(), false);
        }
    }

    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(this.contentsAni[0], "enter");
            contents.animation.AddClip(this.contentsAni[1], "leave");
        }
    }

    private void OnBackBtn(bool left)
    {
        BeforeLeaveMailContentPage();
    }

    private void BeforeLeaveMailContentPage()
    {
        // With an attachment of any kind, leaving goes through DeleteMailFunction, which removes
        // the mail and then calls LeaveMailContentPage itself.
        if (CurrentMail.m_Attachment.m_Type == (int)AttachmentKind.None)
            LeaveMailContentPage();
        else
            DeleteMailFunction();
    }

    private void LeaveMailContentPage()
    {
        // The title bar rises 80 units and the box slides to x = -980 over 0.2 s. The pop is
        // invoked at 0.25 s, so both tweens finish before the page is popped.
        TweenPosition.Begin(aniTop,
            0.2f,
            new Vector3(aniTop.transform.localPosition.x,
                aniTop.transform.localPosition.y + 80,
                aniTop.transform.localPosition.z)
            );
        TweenPosition.Begin(contentBox.gameObject, 0.2f,
            new Vector3(-980f,-40f,0f));
        PlayAnimation("leave");
        Invoke("PopMailContentPage", 0.25f);
    }

    private void PopMailContentPage()
    {
        manager.PopPage();
    }
    private void DeleteMail(MailContentBox mcb)
    { 
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CurrentMail.m_Sender + delMailTitle;
        info.infomation = delMailInfo;
        info.okString = okBtnStr;
		info.cancelBtnstring = cancelBtnStr;
        // The title is the sender name followed by the translated text. OK runs
        // DeleteMailFunction; the null second action gives cancel no callback.
        UIMessageBox messageBox = UIMessageBox.Show(info, PagePanel, new Action[2] { DeleteMailFunction, null });

        if ( messageBox )
        {
            // The delete sound is attached one frame after Show returns, rather than directly on
            // the new box.
            CDaemon.CallAfterOneFrame(delegate
            {
                MainUIGeneral.AddUIButtonSoundPlayer(messageBox.okButton, "Sound/UI/UI_del");
            });
        }
    }

    private void WriteMail(MailContentBox mcb)
    {
    }

    private void Confirm(MailContentBox mcb)
    {
        BeforeLeaveMailContentPage();
    }

    private void DeleteMailFunction()
    {
        // Removes the mail from the local inbox by id and sends the deletion through MsgHandler.
        // Both read CurrentMail, so it must still point at this mail.
        playerData.Inbox.Remove(CurrentMail.m_MailID);
        Game.GameApp.Instance.MsgHandler.DeleteMail(CurrentMail.m_MailID);
        LeaveMailContentPage();
    }
}

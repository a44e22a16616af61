/*
 * Page that shows the detail window for one Game.Mail and relays the window's item and close
 * events to whoever set the public delegates. Show creates the panel once. It then either builds
 * the window prefab with a scale-up tween or, when the window object still exists, reactivates it
 * and re-enables its mask. SetUp must follow the first Show, because it reaches the panel
 * component through widgetCollector. The back button shrinks the window, and LeavePage either
 * hands control to the close delegate or pops the page itself.
 */
using System;
using UnityEngine;

public class MailPresentDetailViewerPage : UIPageManager.UIPage
{
	public delegate void EventGotItemButtonClick(Game.Mail mail);

	public delegate void EventCloseWindowButtonClick(Game.Mail mail);

	public delegate void EventGotItemIconClick(int cardID, int itemAmount);

	public AnimationClip[] contentsAni;

	private GameObject panel;

	private GameObject fix;

	private GameObject contents;

	private UIPageManager manager;

	private TopFrame topframe;

	private WidgetsCollector widgetCollector;

	private Game.Mail m_mail;

	public MailPresentDetailViewerPage.EventGotItemButtonClick m_EventGotItemButtonClick;

	public MailPresentDetailViewerPage.EventCloseWindowButtonClick m_EventCloseWindowButtonClick;

	public MailPresentDetailViewerPage.EventGotItemIconClick m_EventGotItemIconClick;

	public override string Name
	{
		get
		{
			return "MailPresentDetailViewerPage";
		}
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}

	public override void Show(UIPageManager.UIPage topPage)
	{
		// The name camera stays off while this page is up; Hide turns it back on.
		Main.Instance.topFrame.namecamera.enabled = false;
		if (!this.panel)
		{
			this.panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			this.panel.transform.localPosition = new Vector3(0f, 0f, -100f);
			this.panel.name = "MailPresentDetailViewerPanel";
			this.panel.AddComponent<UIPanel>();
		}
		// A surviving fix means the window was built earlier and not destroyed, so only its
		// visibility, scale and mask are restored.
		if (this.fix)
		{
			this.fix.SetActive(true);
			TweenScale.Begin(this.contents, 0.3f, Vector3.one);
			MailPresentDetailViewerPanel component = this.widgetCollector.gameObject.GetComponent<MailPresentDetailViewerPanel>();
			component.EnableMask(true);
		}
		else
		{
			// topframe is assigned only in this first-build branch, and Hide relies on it.
			this.topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
			this.topframe.modelCamera.enabled = false;
			this.fix = NGUITools.AddChild(this.panel);
			this.widgetCollector = NGUITools.AddChild(this.fix, Resources.Load("UILocal/Prefabs/MailPresentDetailViewerPanel") as GameObject).GetComponent<WidgetsCollector>();
			this.widgetCollector.gameObject.transform.localPosition = new Vector3(0f, 40f, 0f);
			this.contents = this.widgetCollector.gameObject;
			this.contents.transform.localPosition = new Vector3(0f, 15f, -50f);
			// Starting at zero scale and tweening to one over 0.3s makes the window grow in.
			this.contents.transform.localScale = Vector3.zero;
			TweenScale.Begin(this.contents, 0.3f, Vector3.one);
			this.SetupBtn(this.BackBtn, "MailPresentDetailViewerBack");
		}
	}

	private GameObject BackBtn
	{
		get
		{
			// Null when the collector is missing; otherwise the first collected object is used as
			// the back button.
			return (!this.widgetCollector) ? null : (this.widgetCollector.collects[0] as GameObject);
		}
	}

	private void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(button, "MailPresentDetailViewerPage", courseNumber);
		// Clicks are routed by message name to OnBtnClicked on this page's object, so that method
		// name must stay in sync.
		MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	public override void Hide()
	{
		// Needs an earlier Show that took the first-build branch, since only that branch sets
		// topframe.
		this.topframe.infomodelcamera.enabled = false;
		UnityEngine.Object.Destroy(this.panel);
		Main.Instance.topFrame.namecamera.enabled = true;
		// Clearing these lets the next Show rebuild the panel and window from scratch.
		this.panel = null;
		this.fix = null;
		this.contents = null;
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public void SetUp(Game.Mail mail)
	{
		MailPresentDetailViewerPanel component = this.widgetCollector.gameObject.GetComponent<MailPresentDetailViewerPanel>();
		component.SetUp(mail);
		// Panel events pass through this page's private handlers, which drop them when the
		// matching public delegate is unset.
		component.m_EventGotItemButtonClick = new MailPresentDetailViewerPanel.EventGotItemButtonClick(this.OnGotItemButtonClick);
		component.m_EventCloseWindowmButtonClick = new MailPresentDetailViewerPanel.EventCloseWindowmButtonClick(this.OnCloseWindowButtonClick);
		component.m_EventGotItemIconClick = new MailPresentDetailViewerPanel.EventGotItemIconClick(this.OnGotItemIconClick);
		// Stored so LeavePage can pass the mail to the close delegate.
		this.m_mail = mail;
	}

	public void EnableMask(bool enable)
	{
		MailPresentDetailViewerPanel component = this.widgetCollector.gameObject.GetComponent<MailPresentDetailViewerPanel>();
		component.EnableMask(enable);
	}

	private void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		TweenScale.Begin(this.contents, 0.3f, Vector3.zero);
		// The 0.35s delay lets the 0.3s shrink tween finish before the window is destroyed.
		base.Invoke("LeavePage", 0.35f);
	}

	private void OnGotItemButtonClick(Game.Mail mail)
	{
		if (this.m_EventGotItemButtonClick != null)
		{
			this.m_EventGotItemButtonClick(mail);
		}
	}

	private void OnCloseWindowButtonClick(Game.Mail mail)
	{
		if (this.m_EventCloseWindowButtonClick != null)
		{
			this.m_EventCloseWindowButtonClick(mail);
		}
	}

	private void OnGotItemIconClick(int cardID, int itemAmount)
	{
		if (this.m_EventGotItemIconClick != null)
		{
			this.m_EventGotItemIconClick(cardID, itemAmount);
		}
	}

	private void LeavePage()
	{
		UnityEngine.Object.Destroy(this.fix);
		// When a close delegate is set, the page does not pop itself; the delegate decides what
		// happens next.
		if (this.m_EventCloseWindowButtonClick != null)
		{
			this.m_EventCloseWindowButtonClick(this.m_mail);
		}
		else
		{
			this.manager.PopPage();
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}

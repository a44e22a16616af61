using UnityEngine;

/// <summary>
/// 邮件面板
/// </summary>
public class MailViewerPanel : MonoBehaviour
{
	#region Public Object Reference.
	/// <summary>
	/// Tab panel: keeps one of two viewers alive at a time and forwards their events to the page.
	/// </summary>
	public GameObject m_TabContent;
	public GameObject m_PresenterViewerPrefab;
	public GameObject m_LetterViewerPrefab;
	public UISprite m_TabButtonPresent;
	public UILabel m_TabButtonPresentLabel;
	public UISprite m_TabButtonLetter;
	public UILabel m_TabButtonLetterLabel;
	public TweenPosition mTabButtonTween;
	public GameObject m_WindowTop;
	public UILabel m_WindowTopTitleLabel;
	public GameObject m_AlarmPresent;
	public GameObject m_AlarmLetter;
	#endregion

	MailPresentViewerPanel m_PresentViewer;
	MailLetterViewerPanel m_LetterViewer;

	/// <summary>
	/// 信件查看面板按钮点击事件
	/// </summary>
	public delegate void EventPresentSlotClick(Game.Mail mail);
	public EventPresentSlotClick m_EventPresentSlotClick;

	/// <summary>
	/// 批量查看面板领取所有按钮点击事件
	/// </summary>
	public delegate void EventPresenterViewerGotAllButtonClick();
	public EventPresenterViewerGotAllButtonClick m_EventPresenterViewerGotAllButtonClick;

	/// <summary>
	/// 信件查看面板按钮点击事件
	/// </summary>
	public delegate void EventLetterSlotClick(Game.Mail mail);
	public EventLetterSlotClick m_EventLetterSlotClick;

	/// <summary>
	/// 批量查看面板领取所有按钮点击事件
	/// </summary>
	public delegate void EventLetterViewerGotAllButtonClick();
	public EventLetterViewerGotAllButtonClick m_EventLetterViewerGotAllButtonClick;

	/// <summary>
	/// 更换Tab部分的内容
	/// </summary>
	public delegate void EventTabContentChange();
	public EventTabContentChange m_EventTabContentChange;

	/// <summary>
	/// 退出窗口按钮点击
	/// </summary>
	public delegate void EventBackButtonClick();
	public EventBackButtonClick m_EventBackButtonClick;

	/// <summary>
	/// Tab state is which viewer instance exists; at most one is non-null after a show call.
	/// </summary>
	public bool IsPresentViewer
	{
		get
		{
			return m_PresentViewer != null;
		}
	}

	public bool IsLetterViewer
	{
		get
		{
			return m_LetterViewer != null;
		}
	}

	public void OnPresenterButtonClick()
	{
		// p031 is the selected tab sprite and p030 the unselected one, swapped on each tab change.
		m_TabButtonPresent.spriteName = "kf_n1_p031";
		m_TabButtonLetter.spriteName = "kf_n1_p030";
		GameAudioManager.PlaySound("Sound/UI/UI_sgear");
		ShowPresenterViewer();
	}

	public void OnLetterButtonClick()
	{
		m_TabButtonPresent.spriteName = "kf_n1_p030";
		m_TabButtonLetter.spriteName = "kf_n1_p031";
		GameAudioManager.PlaySound("Sound/UI/UI_sgear");
		ShowLetterViewer();
	}

	public void OnBackButtonClick()
	{
		//防止二次点击
		if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			mTabButtonTween.from = Vector3.zero;
			// Slides the tab buttons 1024 units left out of view, the reverse of the entrance in
			// Start.
			mTabButtonTween.to = new Vector3(-1024f, 0f, 0f);
			mTabButtonTween.ResetToBeginning();
			mTabButtonTween.Play();
			GameAudioManager.PlaySound("Sound/UI/UI_cancel");
			if (m_EventBackButtonClick != null) { m_EventBackButtonClick(); }

		}
	}

	public void SetUpViewerPanel()
	{
		if (IsPresentViewer) { m_PresentViewer.SetUp(); }
		if (IsLetterViewer) { m_LetterViewer.SetUp(); }
		// First setup with no viewer yet opens the gift tab by default.
		if (m_PresentViewer == null && m_LetterViewer == null)
		{
			ShowPresenterViewer();
		}
	}

	public void EnableWindowTop(bool enable)
	{
		m_WindowTop.SetActive(enable);
	}

	void Start()
	{
		m_TabButtonPresentLabel.text = CommonData.Instance.TranslatedString(5000828);
		m_TabButtonLetterLabel.text = CommonData.Instance.TranslatedString(5000829);
		m_TabButtonPresent.spriteName = "kf_n1_p031";
		m_TabButtonLetter.spriteName = "kf_n1_p030";
		// Tab buttons enter from 1024 units right.
		mTabButtonTween.from = new Vector3(1024f, 0f, 0f);
		mTabButtonTween.to = Vector3.zero;
		mTabButtonTween.ResetToBeginning();
		mTabButtonTween.Play();
		m_WindowTopTitleLabel.text = CommonData.Instance.TranslatedString(5000017);
	
	}

	void Update()
	{

	}

	/// <summary>
	/// Destroy completes at frame end, but the fields are overwritten right after, so the show
	/// checks see the new viewer at once.
	/// </summary>
	void DestoryAllTabContent()
	{
		if (m_PresentViewer != null)
		{
			Destroy(m_PresentViewer.gameObject);
		}
		if (m_LetterViewer != null)
		{
			Destroy(m_LetterViewer.gameObject);
		}
	}

	void OnEventPresentSlotClick(Game.Mail mail)
	{
		if (m_EventPresentSlotClick != null) { m_EventPresentSlotClick(mail); }
	}

	void OnEventPresenterViewerGotAllButtonClick()
	{
		if (m_EventPresenterViewerGotAllButtonClick != null) { m_EventPresenterViewerGotAllButtonClick(); }
	}

	void OnEventLetterSlotClick(Game.Mail mail)
	{
		if (m_EventLetterSlotClick != null) { m_EventLetterSlotClick(mail); }
	}

	void OnEventLetterViewerGotAllButtonClick()
	{
		if (m_EventLetterViewerGotAllButtonClick != null) { m_EventLetterViewerGotAllButtonClick(); }
	}

	/// <summary>
	/// Gift alarm: any unclaimed gift. Letter alarm: any unread letter, or a read one whose
	/// attachment is unclaimed.
	/// </summary>
	public void UpdateAlarm()
	{
		bool isPresentAlarm = false;
		bool isLetterAlarm = false;

		foreach (Game.Mail mail in Game.GameApp.Instance.SelfData.Inbox.Values)
		{
			// 礼物
			if (mail.m_SenderID == 0)
			{
				// A gift with no attachment also counts here as unclaimed if AttachmentGot stays
				// false.
				if (!mail.AttachmentGot)
				{
					isPresentAlarm = true;
				}
			}

			// 信件
			else
			{
				// 已读
				if (mail.IsReaded)
				{
					if (mail.IsAttached && !mail.AttachmentGot)
					{
						isLetterAlarm = true;
					}
				}
				// 未读
				else
				{
					isLetterAlarm = true;
				}
			}
		}
		m_AlarmPresent.SetActive(isPresentAlarm);
		m_AlarmLetter.SetActive(isLetterAlarm);
	}

	public void ShowPresenterViewer()
	{
		// Reselecting the open tab does nothing, so no rebuild and no tab-change event.
		if (m_PresentViewer != null) { return; }

		DestoryAllTabContent();
		GameObject newPresenterViewer = Instantiate(m_PresenterViewerPrefab) as GameObject;
		newPresenterViewer.transform.parent = m_TabContent.transform;
		newPresenterViewer.transform.localPosition = Vector3.zero;
		// Identity rotation, keeping the prefab's own layout under the tab content.
		newPresenterViewer.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		newPresenterViewer.transform.localScale = Vector3.one;
		m_PresentViewer = newPresenterViewer.GetComponent<MailPresentViewerPanel>();
		m_PresentViewer.m_EventMailPresenterSlotClick = OnEventPresentSlotClick;
		m_PresentViewer.m_EventGotAllButtonClick = OnEventPresenterViewerGotAllButtonClick;
		// Raised after the new viewer is set, so the page's handler sees the right tab from
		// IsPresentViewer and IsLetterViewer.
		if (m_EventTabContentChange != null) { m_EventTabContentChange(); }
	}

	public void ShowLetterViewer()
	{
		if (m_LetterViewer != null) { return; }

		DestoryAllTabContent();
		GameObject newLetterViewer = Instantiate(m_LetterViewerPrefab) as GameObject;
		newLetterViewer.transform.parent = m_TabContent.transform;
		newLetterViewer.transform.localPosition = Vector3.zero;
		newLetterViewer.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		newLetterViewer.transform.localScale = Vector3.one;
		m_LetterViewer = newLetterViewer.GetComponent<MailLetterViewerPanel>();
		m_LetterViewer.m_EventMailLetterSlotClick = OnEventLetterSlotClick;
		m_LetterViewer.m_EventGotAllButtonClick = OnEventLetterViewerGotAllButtonClick;
		if (m_EventTabContentChange != null) { m_EventTabContentChange(); }

	}
}

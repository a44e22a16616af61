/*
 * Shows a small popup page for one Card in an NGUI interface: it spawns a card button, fills the
 * labels with translated text and the card's stats, shows two skill bars and a rank bar, and wires
 * each button to a click handler. A caller creates the page with Show and then passes the card and
 * an optional OK label through ShowCardSamplePage before Start runs, because Start reads both to
 * build the content. Each click handler sets the shared IsClickBtn flag, advances the course step
 * for that button, then plays the leave animation and hands one of the public UIPageEventHandler
 * delegates to LeaveFunction. While the page is open it locks the TouchScrollPanel found under the
 * UI camera, and only the cancel path here unlocks it. When the parent object is named
 * "CardSurpassPanel", the skill-up button gets a different label and handler, and the default OK
 * text is not applied.
 */
using UnityEngine;
using Game;

public class CardSampleInfoPage : UIPageControl
{
	/// <summary>
	/// When this stays null, Start skips the four calls that draw the card button, values, skills
	/// and rank.
	/// </summary>
	private Card _cardShow = null;
	public  Card CardShow
	{
		get { return _cardShow; }
		set { _cardShow = value; }
	}
	/// <summary>
	/// When set, AddCardButton creates an instance of this prefab and replaces whatever cardButton
	/// held before.
	/// </summary>
	public GameObject cardBtnPref;
	public GameObject titleLabel;
	public GameObject cardButtonPos;
	/// <summary>
	/// Either assigned in the inspector or replaced by AddCardButton; ShowCardButton does nothing
	/// unless it carries a CardButton component.
	/// </summary>
	public GameObject cardButton;
	public GameObject cardName;
	public GameObject cardRank;
	public GameObject leadingLabel;
	public GameObject leadingValue;
	public GameObject hpLabel;
	public GameObject powLabel;
	public GameObject strLabel;
	public GameObject intLabel;
	public GameObject skill1;
	public GameObject skill2;
	/// <summary>
	/// Only its local y is used, to place the card button's bottomInfo.
	/// </summary>
	public GameObject lvLabelPos;
	public GameObject cardSkillUpBtn;
	public GameObject cardInfoBtn;
	public GameObject okBtn;
	public GameObject cancelBtn;
	public GameObject cardRankBtn;
	public GameObject cardFeedBtn;
	public UISprite surpassIcon;
	public UISprite rankUpIcon;

	/// <summary>
	/// Loads the page prefab from Resources, adds it under parent and positions it; the prefab root
	/// must carry a CardSampleInfoPage component, and the caller should call ShowCardSamplePage on
	/// the result before Start runs.
	/// </summary>
	public static CardSampleInfoPage Show(GameObject parent, Vector3 localPosition)
	{
		GameObject page = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
		CardSampleInfoPage cardInfoPage = page.GetComponent<CardSampleInfoPage>();
		cardInfoPage.transform.localPosition = localPosition;
		return cardInfoPage;
	}
	/// <summary>
	/// Each click handler below passes its matching delegate to LeaveFunction as the callback.
	/// </summary>
	public UIPageEventHandler OnDetialFunction;
	public UIPageEventHandler OnOKFunction;
	public UIPageEventHandler OnFeedCardFunction;
	public UIPageEventHandler OnRankUpFunction;
	public UIPageEventHandler OnCancelFunction;
	public UIPageEventHandler OnSkillUpCardFunction;
	/// <summary>
	/// Holds the card last drawn by ShowCardButton; ShowCardInfoPage reads it and, for a Fragment,
	/// replaces it with the card that the fragment compounds into.
	/// </summary>
	private Card _cardOnShow;
	public AnimationClip pageIn;
	public AnimationClip pageOut;


	/// <summary>
	/// The order matters: AddCardButton creates cardButton before ShowCardButton uses it, and
	/// AddPageAnimation registers the clips before StartFunction plays pageInName.
	/// </summary>
	void Start()
	{
		// This needs an object tagged "UICamera"; the scroll lock set below is released only by
		// OnCancelBtnClick in this class.
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
		var cameraTransform = uiCamera.gameObject.transform;
		ScrollPanel = cameraTransform.GetComponentInChildren<TouchScrollPanel>();
		if (ScrollPanel != null)
		{
			ScrollPanel.LockScroller = true;
		}
		
		AddCardButton();
		ShowStringContent();
		AddButtonMessage();
		AddButtonSoundPlayer();
		AddPageAnimation();
		// Plays the entry animation with no callback, over animationDuration (0.25 seconds).
		StartFunction(null, animationDuration);
		if (CardShow != null)
		{
			ShowCardButton(CardShow);
			ShowCardValueInfo(CardShow);
			ShowCardSkillInfo(CardShow);
			ShowCardRankBar(CardShow);
		}
	}
	/// <summary>
	/// An empty value means the OK button keeps its default text (see ShowStringContent).
	/// </summary>
	private string m_sOkLabel = string.Empty;
	/// <summary>
	/// Only stores the values; they are read when Start builds the page, so calling this after
	/// Start does not refresh what is shown.
	/// </summary>
	public void ShowCardSamplePage(Card card, string oklabel = "")
	{
		this.CardShow = card;
		m_sOkLabel = oklabel;
	}

	/// <summary>
	/// Each widget is checked for null, so a prefab can leave out any of these labels or buttons.
	/// </summary>
	void ShowStringContent()
	{
		if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			titleLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000152);
		}
		if (cardSkillUpBtn != null && cardSkillUpBtn.GetComponentInChildren<UILabel>() != null)
		{
			// The parent's name picks the skill-up label; the same test in AddButtonMessage picks
			// its handler.
			if (this.gameObject.transform.parent.name != "CardSurpassPanel")
			{
				cardSkillUpBtn.GetComponentInChildren<UILabel>().text =
					CommonData.Instance.TranslatedString(5000021);
			}
			else
			{
				cardSkillUpBtn.GetComponentInChildren<UILabel>().text =
					CommonData.Instance.TranslatedString(5040131);				
			}
		}
		// There are three outcomes. With an empty label outside CardSurpassPanel, the button gets
		// the translated default. With an empty label inside CardSurpassPanel, the prefab text is
		// kept. With any other label, that text is used. For example, ShowCardSamplePage(card,
		// "Use") shows "Use" whatever the parent is.
		if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null && m_sOkLabel == string.Empty)
		{
			if (this.gameObject.transform.parent.name != "CardSurpassPanel")
			{
				okBtn.GetComponentInChildren<UILabel>().text =
					CommonData.Instance.TranslatedString(5000022);
			}
		}
		else if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			okBtn.GetComponentInChildren<UILabel>().text = m_sOkLabel;
		}
		if (cardFeedBtn != null && cardFeedBtn.GetComponentInChildren<UILabel>() != null)
		{
			// A non-fragment card at or above its max level gets a disabled feed button. For
			// example, Level 50 with MaxLevel 50 turns the text red, greys the sprite and sets
			// isEnabled false. A Fragment always gets the normal label, and this branch expects a
			// UISprite and a UIImageButton on the button.
			if (CardShow.Info.Type != CardType.Fragment && 
				CardShow.Level >= CardShow.Info.MaxLevel)
			{
				cardFeedBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000228);
				cardFeedBtn.GetComponentInChildren<UILabel>().color = new Color(200.0f/255.0f, 0f, 0f);
				cardFeedBtn.GetComponentInChildren<UILabel>().effectColor = new Color(160.0f/255.0f, 160.0f/255.0f, 160.0f/255.0f);
				cardFeedBtn.GetComponentInChildren<UISprite>().color = new Color(180.0f/255.0f, 180.0f/255.0f, 180.0f/255.0f);
				cardFeedBtn.gameObject.GetComponent<UIImageButton>().isEnabled = false;
			}
			else
			{
				cardFeedBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000142);
			}
		}
		if (cardRankBtn != null && cardRankBtn.GetComponentInChildren<UILabel>() != null)
		{
			// The rank button is disabled in the same way when the rank-up table has no first
			// entry for this card's InfoID.
			RankupData firstRankData = CommonData.Instance.RankupDataTable.GetFirstRankupData(CardShow.InfoID);
			if (firstRankData == null)
			{
				cardRankBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000229);
				cardRankBtn.GetComponentInChildren<UILabel>().color = new Color(200.0f/255.0f, 0f, 0f);
				cardRankBtn.GetComponentInChildren<UILabel>().effectColor = new Color(160.0f/255.0f, 160.0f/255.0f, 160.0f/255.0f);
				cardRankBtn.GetComponentInChildren<UISprite>().color = new Color(180.0f/255.0f, 180.0f/255.0f, 180.0f/255.0f);
				cardRankBtn.gameObject.GetComponent<UIImageButton>().isEnabled = false;
			}
			else
			{
				cardRankBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000143);
			}
		}
		if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			cancelBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
		}
		if (leadingLabel != null && leadingLabel.GetComponent<UILabel>() != null)
		{
			leadingLabel.GetComponent<UILabel>().text =  CommonData.Instance.TranslatedString(5000217);
		}
		if (hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			hpLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000122);
		}
		if (powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			powLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000123);
		}
		if (strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			strLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000124);
		}
		if (intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			intLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000125);
		}
	}

	/// <summary>
	/// UIButtonMessage sends the named method to this gameObject, so each string must match a
	/// handler below. Each button is also tagged with the category and the entry at its index in
	/// names (0 CardInfo through 5 SkillUp), so the two lists must stay in step.
	/// </summary>
	void AddButtonMessage()
	{
		if (cardInfoBtn != null) 
		{
			MainUIGeneral.AddUIButtonMessage (cardInfoBtn, this.gameObject, "OnCardInfoBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(cardInfoBtn, catagory, names[0]);
			MainUIGeneral.AddDoubleClickPreventer(cardInfoBtn);
		}
		if (okBtn != null) 
		{
			MainUIGeneral.AddUIButtonMessage (okBtn, this.gameObject, "OnOkBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(okBtn, catagory, names[1]);
			MainUIGeneral.AddDoubleClickPreventer(okBtn);
		}
		if (cancelBtn != null) 
		{
			MainUIGeneral.AddUIButtonMessage (cancelBtn, this.gameObject, "OnCancelBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[2]);
			MainUIGeneral.AddDoubleClickPreventer(cancelBtn);
			// Escape triggers the cancel button through a KeyBindButton bound to this page.
			KeyBindButton red = cancelBtn.AddComponent<KeyBindButton>();
			red.Initialize(this.gameObject, KeyCode.Escape);
		}
		if (cardFeedBtn != null) 
		{
			MainUIGeneral.AddUIButtonMessage (cardFeedBtn, this.gameObject, "OnFeedBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(cardFeedBtn, catagory, names[3]);
			MainUIGeneral.AddDoubleClickPreventer(cardFeedBtn);
		}
		if (cardRankBtn != null) 
		{
			MainUIGeneral.AddUIButtonMessage (cardRankBtn, this.gameObject, "OnRankBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(cardRankBtn, catagory, names[4]);
			MainUIGeneral.AddDoubleClickPreventer(cardRankBtn);
		}
		if (cardSkillUpBtn != null)
		{
			// Outside CardSurpassPanel the skill-up button opens the card info page, just like
			// cardInfoBtn. Inside CardSurpassPanel it leaves with OnSkillUpCardFunction.
			if (this.gameObject.transform.parent.name != "CardSurpassPanel")
			{
				MainUIGeneral.AddUIButtonMessage (cardSkillUpBtn, this.gameObject, "OnCardInfoBtnClick", UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				MainUIGeneral.AddUIButtonMessage (cardSkillUpBtn, this.gameObject, "OnSkillUpBtnClick", UIButtonMessage.Trigger.OnClick);
			}
			MainUIGeneral.AddCourseButton(cardSkillUpBtn, catagory, names[5]);
			MainUIGeneral.AddDoubleClickPreventer(cardSkillUpBtn);
		}
	}
	/// <summary>
	/// OK, info, feed and rank get the agree sound and cancel gets the cancel sound; the skill-up
	/// button gets no sound here.
	/// </summary>
	void AddButtonSoundPlayer()
	{
		if (cardInfoBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cardInfoBtn, MainUIGeneral.SoundAgree);	
		}
		if (okBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
		}
		if (cardFeedBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cardFeedBtn, MainUIGeneral.SoundAgree);
		}
		if (cardRankBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cardRankBtn, MainUIGeneral.SoundAgree);
		}
		if (cancelBtn != null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn, MainUIGeneral.SoundCancel);
		}
	}
	/// <summary>
	/// Applies the shared palette from MainUIGeneral to the title, buttons, stat labels and skill
	/// bar labels, and colours the card name by quality.
	/// </summary>
	void InitializeLabelColor()
	{
		if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
		}
		if (cardInfoBtn != null && cardInfoBtn.GetComponentInChildren<UILabel>() != null)
		{
			cardInfoBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if (cardFeedBtn != null && cardFeedBtn.GetComponentInChildren<UILabel>() != null)
		{
			cardFeedBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if (cardRankBtn != null && cardRankBtn.GetComponentInChildren<UILabel>() != null)
		{
			cardRankBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if (leadingLabel != null && leadingLabel.GetComponent<UILabel>() != null)
		{
			leadingLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
		}
		if (leadingValue != null && leadingValue.GetComponent<UILabel>() != null)
		{
			leadingValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if (hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			hpLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if (powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			powLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if (strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			strLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if (intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			intLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if (cardName != null && cardName.GetComponent<UILabel>() != null)
		{
			// The array is indexed by CardShow.Info.Quality, so the quality must be 0 to 5. For
			// example, Quality 2 gives (0, 150/255, 1).
			Color[] cardNameColor = new Color[6]{
				new Color(1, 1, 1),
				new Color(0, 230.0f/255.0f, 0),
				new Color(0, 150.0f/255.0f, 1),
				new Color(1, 110.0f/255.0f, 1),
				new Color(250.0f/255.0f, 1.0f, 0),
				new Color(1, 180.0f/255.0f, 0)
			};
			cardName.GetComponent<UILabel>().color = cardNameColor[CardShow.Info.Quality];
			cardName.GetComponent<UILabel>().effectColor = Color.black;
		}

		if(skill1 != null)
		{
			SkillInfoBar skillInfo = skill1.GetComponent<SkillInfoBar>();
			if(skillInfo != null)
			{
				if (skillInfo.skillName != null && skillInfo.skillName.GetComponent<UILabel>() != null)
				{
					skillInfo.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
				if (skillInfo.skillLV != null && skillInfo.skillLV.GetComponent<UILabel>() != null)
				{
					skillInfo.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
			}
		}
		if(skill2 != null)
		{
			SkillInfoBar skillInfo = skill2.GetComponent<SkillInfoBar>();
			if(skillInfo != null)
			{
				if (skillInfo.skillName != null && skillInfo.skillName.GetComponent<UILabel>() != null)
				{
					skillInfo.skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
				if (skillInfo.skillLV != null && skillInfo.skillLV.GetComponent<UILabel>() != null)
				{
					skillInfo.skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
				}
			}
		}
	}

	/// <summary>
	/// Adds the normal outline to every present label; the card name gets the card-button outline
	/// style instead.
	/// </summary>
	void AddLabelEffect()
	{
		if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(titleLabel);
		}
		if (cardInfoBtn != null && cardInfoBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cardInfoBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if (okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if (cardFeedBtn != null && cardFeedBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cardFeedBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if (cardRankBtn != null && cardRankBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cardRankBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if (cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if (leadingLabel != null && leadingLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(leadingLabel);
		}
		if (hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(hpLabel);
		}
		if (powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(powLabel);
		}
		if (strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(strLabel);
		}
		if (intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddNomalContentOutline(intLabel);
		}
		if (cardName != null && cardName.GetComponent<UILabel>() != null)
		{
			MainUIGeneral.AddCardBtnContentOutline(cardName);
		}
	}

	/// <summary>
	/// Clips are added only when the object has no Animation yet and both clips are assigned. If
	/// the prefab already has an Animation, it must already hold clips named PageIn and PageOut, or
	/// Play finds nothing by those names.
	/// </summary>
	void AddPageAnimation()
	{
		if (gameObject.animation == null && pageIn != null && pageOut != null)
		{
			var pageAnimation = gameObject.AddComponent<Animation>();
			pageAnimation.AddClip(pageIn, pageInName);
			pageAnimation.AddClip(pageOut, pageOutName);
		}
	}
	/// <summary>
	/// A set cardBtnPref needs cardButtonPos too: the new button is added to cardButtonPos's parent
	/// at cardButtonPos's local position.
	/// </summary>
	void AddCardButton()
	{
		if (cardBtnPref != null)
		{
			cardButton = NGUITools.AddChild(cardButtonPos.transform.parent.gameObject, cardBtnPref);
			cardButton.transform.localPosition = cardButtonPos.transform.localPosition;
		}
	}
	
	/// <summary>
	/// _cardOnShow is recorded only when a CardButton component exists; otherwise it stays as
	/// before and ShowCardInfoPage reads that value.
	/// </summary>
	void ShowCardButton(Card card)
	{
		if (cardButton != null && cardButton.GetComponent<CardButton>() != null)
		{
			_cardOnShow = card;
			cardButton.GetComponent<CardButton>().ShowCardButton(card);
			if (lvLabelPos != null)
			{
				var cb = cardButton.GetComponent<CardButton>();
				var _cbpos = cb.transform.localPosition;
				// Only the y comes from lvLabelPos: with lvLabelPos at y -80 and the button at z
				// 0, bottomInfo moves to (0, -80, 0). The whole button is then scaled to 1.2.
				_cbpos.y = lvLabelPos.transform.localPosition.y;
				cb.bottomInfo.transform.localPosition = new Vector3(0, _cbpos.y, _cbpos.z);
				cb.transform.localScale = Vector3.one * 1.2f;
			}
		}
	}
	/// <summary>
	/// The stat labels are rewritten through FormatString with the same ids that ShowStringContent
	/// used, so their plain titles are replaced by formatted values. The cost is shown as a raw
	/// number.
	/// </summary>
	void ShowCardValueInfo(Card card)
	{
		if (cardName != null && cardName.GetComponent<UILabel>() != null)
		{
			cardName.GetComponent<UILabel>().text = card.Info.Name;
		}
		if (leadingValue != null && leadingValue.GetComponent<UILabel>() != null)
		{
			leadingValue.GetComponent<UILabel>().text
					= card.Info.Cost.ToString();
		}
		if (hpLabel != null && hpLabel.GetComponent<UILabel>() != null)
		{
			hpLabel.GetComponent<UILabel>().text 
					= string.Format(MainUIGeneral.FormatString(5000122), card.HealthPoint);
		}
		if (powLabel != null && powLabel.GetComponent<UILabel>() != null)
		{
			powLabel.GetComponent<UILabel>().text 
					= string.Format(MainUIGeneral.FormatString(5000123), card.SKillPoint);			
		}
		if (strLabel != null && strLabel.GetComponent<UILabel>() != null)
		{
			strLabel.GetComponent<UILabel>().text 
					= string.Format(MainUIGeneral.FormatString(5000124), card.AttackValue);			
		}
		if (intLabel != null && intLabel.GetComponent<UILabel>() != null)
		{
			intLabel.GetComponent<UILabel>().text 
					= string.Format(MainUIGeneral.FormatString(5000125), card.IntPoint);			
		}
	}
	/// <summary>
	/// skill1 shows skill index 1, and skill2 shows index 0 (the value named passive).
	/// </summary>
	void ShowCardSkillInfo(Card card)
	{
		int skillIndex = 1;
		int passiveInex = 0;
		
		if (skill1 != null && skill1.GetComponent<SkillInfoBar>() != null)
		{
			skill1.GetComponent<SkillInfoBar>().ShowSkillInfomation(card, skillIndex);
		}
		if (skill2 != null && skill2.GetComponent<SkillInfoBar>() != null)
		{
			skill2.GetComponent<SkillInfoBar>().ShowSkillInfomation(card, passiveInex);
		}
	}
	void ShowCardRankBar(Card card)
	{
		if (cardRank != null && cardRank.GetComponent<RankBar>() != null)
		{
			cardRank.GetComponent<RankBar>().ShowRankBar(card.Star, 20);
		}
	}
	/// <summary>
	/// The entry clip is started first, then the base class handles the callback and the timing.
	/// </summary>
	public override void StartFunction( UIPageEventHandler fn, float durationTime)
	{
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageInName);
		}
		base.StartFunction(fn, durationTime);
	}
	public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
	{
		if (gameObject.animation != null)
		{
			gameObject.animation.Play(pageOutName);
		}
		base.LeaveFunction(fn, durationTime);
	}
	/// <summary>
	/// The one-argument form always uses the 0.25-second animationDuration.
	/// </summary>
	public override void LeaveFunction(UIPageEventHandler fn)
	{
		LeaveFunction(fn, animationDuration);
	}
	/// <summary>
	/// This runs as the leave callback of OnCardInfoBtnClick: it pushes the card info page by name
	/// and shows _cardOnShow there, converting a Fragment to a default card of its compound target
	/// first.
	/// </summary>
	private void ShowCardInfoPage(UIPageAnimation uiPageAnimation)
	{
		UICardInfoPage cardPage = Main.Instance.PageManager.PushPage(infoPageName) as UICardInfoPage;
		if(_cardOnShow.Info.Type == CardType.Fragment)//Show compound target card.
		{
			_cardOnShow = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(_cardOnShow.Info.ID), false);
		}
		cardPage.DisplayCardInfo(_cardOnShow, false, true, null);
		// The holder object is created only once per page. It is moved under this page's parent at
		// the origin and given its own UIPanel.
		if (InfoPage == null) {
			InfoPage = NGUITools.AddChild (this.gameObject);
			InfoPage.name = "ShowCardInfoPage";
			InfoPage.transform.parent = this.gameObject.transform.parent;
			InfoPage.transform.localPosition = new Vector3 (0f, 0f, 0f);
			InfoPage.AddComponent<UIPanel> ();
		}
	}
	/// <summary>
	/// The shared IsClickBtn flag turns every handler here into a no-op while it is true. It is set
	/// first, so a second click arriving before it is cleared elsewhere is ignored.
	/// </summary>
	void OnCardInfoBtnClick(GameObject go)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
			// The info page is pushed only from the leave callback, after the exit animation has
			// been started.
			LeaveFunction(new UIPageEventHandler(ShowCardInfoPage));
		}
	}
	void OnOkBtnClick(GameObject go)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
			LeaveFunction(OnOKFunction);
		}
	}
	void OnFeedBtnClick(GameObject go)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
			LeaveFunction(OnFeedCardFunction);
		}
	}
	void OnSkillUpBtnClick(GameObject go)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
			LeaveFunction(OnSkillUpCardFunction);
		}
	}
	void OnRankBtnClick(GameObject go)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
			LeaveFunction(OnRankUpFunction);
		}
	}
	void OnCancelBtnClick(GameObject go)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
			// Cancel is the only handler that releases the scroll lock taken in Start; the other
			// exits leave it locked.
			if (ScrollPanel != null)
			{
				ScrollPanel.LockScroller = false;
			}
			LeaveFunction(OnCancelFunction);
		}
	}
	/// <summary>
	/// catagory and names identify the buttons for AddCourseButton; names is read by fixed index in
	/// AddButtonMessage.
	/// </summary>
	private string catagory = "CardSampleInfo";
	private string[] names = new string[]{"CardInfo", "OK", "Cancel", "FeedCard", "RankUp", "SkillUp"};
	private string infoPageName = "UICardInfoPage";
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";
	/// <summary>
	/// This is the duration in seconds passed to StartFunction in Start and to the one-argument
	/// LeaveFunction.
	/// </summary>
	private float animationDuration = 0.25f;
	private GameObject InfoPage;
	private TouchScrollPanel ScrollPanel;
	private Camera uiCamera;

	 /// <summary>
	 /// On destruction, this component is handed to MRelease.ClearAllObjectPoint.
	 /// </summary>
	 void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
		
	}
}

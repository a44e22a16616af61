/*
 * Shows a popup with one friend's details: name, ID, card name coloured by quality, level and four
 * stats, plus a card button and a rank bar. Show instantiates the panel, shrinks it to 1% and sets
 * Info, which fills the labels and card widgets at once. Start then tweens the panel to full size
 * and wires the three buttons. Remove opens a FriendAddDialog as a confirmation, and only its OK
 * reaches the caller's callback, after which this popup is destroyed. Cancel shrinks the popup and
 * destroys it once the tween has finished.
 */
using System;
using System.Xml.Serialization;
using Game;
using UnityEngine;

public class FriendDataDialog : MonoBehaviour
{
	/// <summary>
	/// The callback receives the confirming FriendAddDialog, not this popup.
	/// </summary>
	public delegate void RemoveFriend(FriendAddDialog src);

	public GameObject btnInfo;

	public GameObject btnRemove;

	public GameObject btnCancel;

	public UILabel infoLabel;

	public UILabel removeLabel;

	public UILabel cancelLabel;

	public UILabel title;

	public UILabel playerName;

	public UILabel ID;

	public UILabel cardName;

	public UILabel cardLV;

	public UILabel STA;

	public UILabel STR;

	public UILabel INT;

	public UILabel MUSOU;

	public UILabel skill;

	public UILabel skillLV;

	public UILabel captainSkill;

	public UILabel captainSkillLV;

	public GameObject cardBtnParent;

	public GameObject starParent;

	public GameObject cardButtonPrefab;

	public GameObject starPrefab;

	public GameObject cardInfoPrefab;

	public GameObject AllObject;

	private RemoveFriend rfCallback;

	private ContactInfo info;

	private CardInfoPage cip;

	public ContactInfo Info
	{
		get
		{
			return info;
		}
		set
		{
			info = value;
			SetupLabels();
			SetupCardButton();
		}
	}

	public static FriendDataDialog Show(GameObject parent, ContactInfo info, RemoveFriend removeFriendClicked)
	{
		FriendDataDialog dialog = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FriendDataPanel") as GameObject).GetComponent<FriendDataDialog>();
		dialog.transform.localPosition = new Vector3(0f, 0f, -25f);
		// Starting at 0.01 scale lets Start's TweenScale grow the panel to full size over 0.2
		// seconds.
		dialog.AllObject.transform.localScale = Vector3.one * 0.01f;
		dialog.Info = info;
		dialog.rfCallback = removeFriendClicked;
		return dialog;
	}

	private void Start()
	{
		TweenScale.Begin(AllObject, 0.2f, Vector3.one);
		title.text = CommonData.Instance.TranslatedString(5000902);
		SetupButtons();
	}

	private void SetupButtons()
	{
		MainUIGeneral.AddUIButtonSoundPlayer(btnInfo, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(btnInfo, "frienddatadialog", "info");
		MainUIGeneral.AddUIButtonMessage(btnInfo, base.gameObject, "InfoClicked", UIButtonMessage.Trigger.OnClick);
		infoLabel.text = CommonData.Instance.TranslatedString(5000021);
		MainUIGeneral.AddUIButtonSoundPlayer(btnRemove, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(btnRemove, "frienddatadialog", "remove");
		MainUIGeneral.AddUIButtonMessage(btnRemove, base.gameObject, "RemoveClicked", UIButtonMessage.Trigger.OnClick);
		removeLabel.text = CommonData.Instance.TranslatedString(5000913);
		MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddCourseButton(btnCancel, "frienddatadialog", "cancel");
		MainUIGeneral.AddUIButtonMessage(btnCancel, base.gameObject, "CancelClicked", UIButtonMessage.Trigger.OnClick);
		cancelLabel.text = CommonData.Instance.TranslatedString(5000023);
	}

	/// <summary>
	/// InfoClicked, RemoveClicked and CancelClicked are reached by method name through the
	/// UIButtonMessage targets wired in SetupButtons.
	/// </summary>
	private void InfoClicked()
	{
		UICardInfoPage uICardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
		uICardInfoPage.DisplayCardInfo(info.CardInfo, false, true, null);
	}

	private void RemoveClicked()
	{
		// The confirmation is a child of this popup, so destroying the popup also removes it. Its
		// Start has not run yet, so the title and info text IDs set next replace its default
		// labels before any label is filled.
		FriendAddDialog friendAddDialog = FriendAddDialog.Show(base.gameObject, info, RemoveCommit, null);
		friendAddDialog.SetLabelTextID(FriendAddDialog.LabelKind.Title, 5000913);
		friendAddDialog.SetLabelTextID(FriendAddDialog.LabelKind.Info, 5000914);
	}

	private void RemoveCommit(FriendAddDialog src)
	{
		if (rfCallback != null)
		{
			// Called from the confirmation's LeaveOK. Destroy is deferred to the end of the frame,
			// so the confirmation can still destroy itself after this returns.
			rfCallback(src);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void CancelClicked()
	{
		TweenScale.Begin(AllObject, 0.2f, Vector3.zero);
		// Waiting 0.25 seconds lets the 0.2-second shrink finish before the object is removed.
		Invoke("DestroyObj", 0.25f);
	}

	private void DestroyObj()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void SetupLabels()
	{
		ID.text = CommonData.Instance.TranslatedString(5000912) + info.ID;
		playerName.text = info.Name;
		cardName.text = info.CardInfo.Info.Name;
		// Colours are indexed by card quality, so Quality must lie from 0 to 5; quality 0 is
		// white.
		Color[] qualityColors = new Color[6]
		{
			new Color(1f, 1f, 1f),
			new Color(0f, 230f / 255f, 0f),
			new Color(0f, 150f / 255f, 1f),
			new Color(1f, 110f / 255f, 1f),
			new Color(250f / 255f, 1f, 0f),
			new Color(1f, 180f / 255f, 0f)
		};
		cardName.color = qualityColors[info.CardInfo.Info.Quality];
		cardName.effectColor = Color.black;
		cardLV.text = CommonData.Instance.TranslatedString(5000214) + info.CardInfo.Level;
		STA.text = string.Format(MainUIGeneral.FormatString(5000122), info.CardInfo.HealthPoint);
		STR.text = string.Format(MainUIGeneral.FormatString(5000124), info.CardInfo.AttackValue);
		INT.text = string.Format(MainUIGeneral.FormatString(5000125), info.CardInfo.IntPoint);
		MUSOU.text = string.Format(MainUIGeneral.FormatString(5000123), info.CardInfo.SKillPoint);
	}

	private void SetupCardButton()
	{
		// Each Info assignment adds a new card button and rank bar.
		CardButton cardButton = NGUITools.AddChild(cardBtnParent, cardButtonPrefab).GetComponent<CardButton>();
		cardButton.transform.localPosition = new Vector3(-8.5f, 27f, -1f);
		CardButton.Property property = new CardButton.Property();
		property.card = info.CardInfo;
		property.enableState = CardEnable.Normal;
		property.isUsing = false;
		property.sortType = SortType.Rank;
		property.isLockShow = false;
		property.isBottomShow = false;
		cardButton.ShowCardButton(property, false);
		RankBar rankBar = NGUITools.AddChild(starParent, starPrefab).GetComponent<RankBar>();
		rankBar.transform.localPosition = new Vector3(0f, 0f, 1f);
		rankBar.ShowRankBar(info.CardInfo.Info.Rank, 20);
	}

	/// <summary>
	/// Drops references to widgets, the callback and the contact once the popup is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		btnInfo = null;
		btnRemove = null;
		btnCancel = null;
		infoLabel = null;
		removeLabel = null;
		cancelLabel = null;
		title = null;
		playerName = null;
		ID = null;
		cardName = null;
		cardLV = null;
		STA = null;
		STR = null;
		INT = null;
		MUSOU = null;
		skill = null;
		skillLV = null;
		captainSkill = null;
		captainSkillLV = null;
		cardBtnParent = null;
		starParent = null;
		cardButtonPrefab = null;
		starPrefab = null;
		cardInfoPrefab = null;
		rfCallback = null;
		info = null;
	}
}

/*
 * Shows one player who can be added as a friend. ShowAddFriends fills the card, name, level,
 * combat and last-seen labels from a ContactInfo, and Start wires the add button. Pressing add
 * sends an invite through the shared message handler, and the reply lands in InviteFriendResult.
 * On success the item asks its FriendsPage to reset the scroll list and then destroys itself; any
 * other result opens a message box.
 */
using UnityEngine;
using Game;

public class FriendsPageAddItem : MonoBehaviour {

	public GameObject CardButton;

	public UILabel titleName;
	public UILabel levelLabel;
	public UILabel combatLabel;
	public UILabel timelabel;


	public GameObject AddBtn;

	public GameObject cardPos;

	/// <summary>
	/// Text IDs for the last-seen label: index 0 is used for days, 1 for hours and 2 for minutes,
	/// and each takes the count as its one format argument.
	/// </summary>
	static int[] timeFormat = new int[]{
		5000821,
		5000822,
		5000823,
	};



	ContactInfo Data;
	FriendsPage friendsPage;
	GameObject friendCard;
	GameObject Tip;
	/// <summary>
	/// This item's position in the parent's list, handed back to FriendsPage.ResetScroll when the
	/// invite succeeds.
	/// </summary>
	public int Number;

	public void ShowAddFriends(ContactInfo contactInfo,FriendsPage parent,int number)
	{
		this.Data = contactInfo;
		this.friendsPage = parent;
		this.Number = number;
		friendCard = NGUITools.AddChild (this.gameObject, this.CardButton);
		friendCard.transform.localPosition = cardPos.transform.localPosition;
		if (this.CardButton != null) {
			var cardButton = friendCard.GetComponent<CardButton>();
			var g = new CardButton.Property();
			g.card = contactInfo.CardInfo;
			g.enableState = CardEnable.Normal;
			g.isUsing = false;
			g.sortType = SortType.Rank;
			g.isLockShow = false;
			cardButton.ShowCardButton(g, false);
			cardButton.EnableSurpassPoint(false);
			// The card's onClick list is cleared so that OnCardClick is its only handler.
			cardButton.dontAddCardButtonEvent = true;
			var button = friendCard.GetComponent<UIButton>();
			button.onClick.Clear();
			EventDelegate.Add(button.onClick, OnCardClick);
		}
		this.titleName.text = contactInfo.Name;
		this.levelLabel.text = CommonData.Instance.TranslatedString (5000214) + contactInfo.Level.ToString();
		// Caches the contact's equipped cards in FriendsAlbum by ID. Null slots are skipped, and
		// an ID that is already present keeps its first entry.
		for (int j = 0; j < contactInfo.EquipCardAlbum.Count; j++) {
			if (contactInfo.EquipCardAlbum [j] != null) {
				if (!GameApp.Instance.SelfData.FriendsAlbum.ContainsKey (contactInfo.EquipCardAlbum [j].ID)) {
					GameApp.Instance.SelfData.FriendsAlbum.Add (contactInfo.EquipCardAlbum [j].ID, contactInfo.EquipCardAlbum [j]);
				}
			}
		}
		this.combatLabel.text = FightingFormula.GetCardPower (contactInfo.CardInfo, null, contactInfo.SaintLevel).TotalPower.ToString();
		// Seconds since the contact was last active, shown in the largest unit that fits by
		// integer division. For example, 90000 gives 1 day and 7200 gives 2 hours, while exactly
		// 3600 is not over the hour bound and shows 60 minutes.
		long time = ServerTime.TimeStamp - contactInfo.LastAliveTime;
		if (time > 86400L) {
			time /= 86400L;
			this.timelabel.text = string.Format (MainUIGeneral.FormatString (timeFormat [0]), time);
		} else if (time > 3600L) {
			time /= 3600L;
			this.timelabel.text = string.Format (MainUIGeneral.FormatString (timeFormat [1]), time);
		} else {
			time /= 60L;
			this.timelabel.text = string.Format (MainUIGeneral.FormatString (timeFormat [2]), time);
		}
	}

	void OnCardClick()
	{
		friendsPage.FakeHiding ();
		Destroy (friendsPage.anitop);

			var page = Main.Instance.PageManager.PushPage("UICardInfoPage");
			var cardInfo = page.GetComponent<UICardInfoPage>();
			cardInfo.FriendCardInfo(Data.ID, Data.CardInfo);
	}



	/// <summary>
	/// Clearing onClick first keeps a repeated setup from stacking handlers. Only AddBtn gets a
	/// click handler here, but every button gets the course, sound and double-click helpers.
	/// </summary>
	void SetupBtn(GameObject button, string courseNumber)
	{
		UIButton cardb = button.GetComponent<UIButton>();
		cardb.onClick.Clear();

		if (button == AddBtn) {
			EventDelegate.Add(cardb.onClick, OnBtnAdd);
		}

		MainUIGeneral.AddCourseButton(button, "FriendsItem", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);

	}

	void OnBtnAdd()
	{


		Debug.Log ("Add");
		OnConfirmToAddHelper();
	}

	void OnBtnInfo()
	{
		Debug.Log ("Info");

		UIMessageBoxInfo tmp = new UIMessageBoxInfo ();
		tmp.title = CommonData.Instance.TranslatedString (5000031);
		tmp.infomation = MainUIGeneral.FormatString(5000391);
		tmp.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox.Show (tmp, friendsPage.panel.GetComponent<UIPanel> (), (System.Action)null);
	}

	void OnConfirmToAddHelper()
	{
		// The listener slot is assigned before the request is sent so that the reply reaches this
		// item. The assignment replaces whatever handler was set there before.
		GameApp.Instance.MsgHandler.Listener.OnInviteFriend = InviteFriendResult;
		GameApp.Instance.MsgHandler.InviteFriend (Data.ID);
	}

	void InviteFriendResult(WebMsg msg)
	{
		InviteFriendMsg ifm = msg as InviteFriendMsg;
		switch (ifm.m_Result) {
		case InviteResult.Success:
			// The tip is parented to the page panel, not to this item, so it stays after Destroy
			// below removes the item.
			Tip = NGUITools.AddChild(friendsPage.panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000927));
			friendsPage.ResetScroll(Number,Data.ID);
			Destroy(this.gameObject);

			break;

		// Each failure result opens a box with the same title and button text IDs and its own
		// message ID. Any unlisted result falls to default.
		case InviteResult.InviterTooManyFriend:


			UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(), 5000924, 
			                   5000929, 
			                   5000014);
			break;

		case InviteResult.InviteeTooManyFriend:

			UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(),5000924,
			                   5000928,
			                   5000014);
			              break;

		case InviteResult.InviterTooManyInvitation:
			UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(),5000924,
			                  5000941,
			                  5000014);
			break;

		case InviteResult.InviteeTooManyInvitation:
			UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(),5000924,
			                  5000942,
			                  5000014);
			break;

		case InviteResult.IsFriend:
			UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(),5000924,
			                  5000930,
			                  5000014);
			break;


		default:
			UIMessageBox.Show(friendsPage.panel.GetComponent<UIPanel>(),5000924,
			                  5000943,
			                  5000014);
			break;
		}
	}


	void Start () {

		SetupBtn(AddBtn, "AddBtn");
	}
	

	void Update () {
	
	}

	void OnDestroy()
	{

	}

}

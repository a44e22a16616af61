/*
 * Shows one incoming friend request. ShowRequestFriends fills the card and labels from the
 * inviter's ContactInfo, and Start wires the agree and cancel buttons. Agree sends an accepting
 * reply at once, while cancel asks for confirmation before sending a declining reply. Each reply
 * installs its own handler on the shared OnReplyInvitation slot. Both handlers drop the inviter
 * from SelfData.Inviters, update the Friend state in StaterManager and, on success, ask
 * FriendsPage to rebuild the request list.
 */
using UnityEngine;
using System.Linq;
using System;
using Game;

public class FriendsPageRequestItem : MonoBehaviour {

	public GameObject CardButton;

	public UILabel titleName;
	public UILabel levelLabel;
	public UILabel combatLabel;
	public UILabel timelabel;


	public GameObject CancelBtn;
	public GameObject AgreeBtn;

	public GameObject cardPos;

	static int[] timeFormat = new int[]{
		5000821,
		5000822,
		5000823,
	};



	ContactInfo Data;
	FriendsPage friendsPage;
	GameObject friendCard;
	GameObject Tip;
	int Number;

	int FriendCount {
		get {
			return GameApp.Instance.SelfData.Friends.ToList ().Count;
		}
	}

	int MaxFriendNum {
		get {
			return GameApp.Instance.SelfData.MaxFriendNum;
		}
	}

	public void ShowRequestFriends(ContactInfo contactInfo,FriendsPage parent,int number)
	{
		this.Data = contactInfo;
		this.friendsPage = parent;
		this.Number = number;
		// A new card child is added on each call.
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
			cardButton.dontAddCardButtonEvent = true;
			var button = friendCard.GetComponent<UIButton>();
			button.onClick.Clear();
			EventDelegate.Add(button.onClick, OnCardClick);
		}
		this.titleName.text = contactInfo.Name;
		this.levelLabel.text = CommonData.Instance.TranslatedString (5000214) + contactInfo.Level.ToString();
		// Caches non-null equipped cards in FriendsAlbum by ID, keeping any entry already stored
		// for that ID.
		for (int j = 0; j < contactInfo.EquipCardAlbum.Count; j++) {
			if (contactInfo.EquipCardAlbum [j] != null) {
				if (!GameApp.Instance.SelfData.FriendsAlbum.ContainsKey (contactInfo.EquipCardAlbum [j].ID)) {
					GameApp.Instance.SelfData.FriendsAlbum.Add (contactInfo.EquipCardAlbum [j].ID, contactInfo.EquipCardAlbum [j]);
				}
			}
		}
		this.combatLabel.text = FightingFormula.GetCardPower (contactInfo.CardInfo, null, contactInfo.SaintLevel).TotalPower.ToString();
		long time = ServerTime.TimeStamp - contactInfo.LastAliveTime;
		// For example, 200000 seconds gives 2 days and 4000 gives 1 hour; a gap under 60 seconds
		// shows 0 minutes.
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

	void SetupBtn(GameObject button, string courseNumber)
	{
		UIButton cardb = button.GetComponent<UIButton>();
		// Clearing first stops repeated setup from stacking click handlers. Each button then gets
		// the shared course, sound and double-click helpers.
		cardb.onClick.Clear();

		if (button == CancelBtn) {
			EventDelegate.Add(cardb.onClick, OnBtnCancel);
		}else if(button == AgreeBtn){

			EventDelegate.Add(cardb.onClick, OnBtnAgree);

		}

		MainUIGeneral.AddCourseButton(button, "FriendsItem", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);

	}

	void OnBtnCancel()
	{

		Debug.Log ("OnBtnCancel");
		// OK runs DeclineFriend; cancel closes the box without sending a reply.
		UIMessageBox.Show (friendsPage.panel.GetComponent<UIPanel> (), CommonData.Instance.TranslatedString (5000031), 
		                   MainUIGeneral.FormatString(5000936),
		                   CommonData.Instance.TranslatedString(5000014), DeclineFriend, CommonData.Instance.TranslatedString(5000023), null);

	}

	void OnBtnAgree()
	{

		Debug.Log ("OnBtnAgree");
		// Accepting and declining share this listener slot, so whichever handler was set last
		// decides how the reply is shown.
		GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnReplyInvitation;
		GameApp.Instance.MsgHandler.ReplyInvitation (Data.ID, true);

	}
		

	void DeclineFriend()
	{
		GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnReplyRemove;
		GameApp.Instance.MsgHandler.ReplyInvitation (Data.ID, false);
	}

	void OnReplyInvitation(WebMsg msg)
	{
		ReplyInvitationMsg rirm = msg as ReplyInvitationMsg;
		// The replied inviter leaves SelfData.Inviters whatever the result, as the reply ends the invitation.
		ContactInfo ci = GameApp.Instance.SelfData.Inviters.ToList ().Find (x => x.ID == rirm.InviterID);
		if (ci != null) {
			GameApp.Instance.SelfData.Inviters.Remove (ci.ID);
		}
		StaterManager.Instance.SetTypeStaterValue (StaterManager.Type.Friend);
		// Only the three listed results show anything. Any other result leaves the box and the
		// list unchanged, although the inviter has already been dropped above.
		switch(rirm.Result) {
			case ReplyResult.InviteeFriendTooMany:
				UIMessageBox.Show (friendsPage.panel.GetComponent<UIPanel>(), 5000904,
				                   5000940,
				                   5000014);
				break;

			case ReplyResult.InviterFriendTooMany:
				UIMessageBox.Show (friendsPage.panel.GetComponent<UIPanel>(), 5000904,
				                   5000937,
				                   5000014);
					break;

			case ReplyResult.Success:
				StaterManager.Instance.SetTypeStaterValue (StaterManager.Type.Friend);
				Tip = NGUITools.AddChild(friendsPage.panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000924));
				friendsPage.ShowRequestFriendList();
				break;
		}
	}

	/// <summary>
	/// Handles a decline the same way OnReplyInvitation does, except that success shows no tip.
	/// </summary>
	void OnReplyRemove(WebMsg msg)
	{
		ReplyInvitationMsg rirm = msg as ReplyInvitationMsg;
		ContactInfo ci = GameApp.Instance.SelfData.Inviters.ToList ().Find (x => x.ID == rirm.InviterID);
		if (ci != null) {
			GameApp.Instance.SelfData.Inviters.Remove (ci.ID);
		}
		StaterManager.Instance.SetTypeStaterValue (StaterManager.Type.Friend);
		switch(rirm.Result) {
		case ReplyResult.InviteeFriendTooMany:
			UIMessageBox.Show (friendsPage.panel.GetComponent<UIPanel>(), 5000904,
			                   5000940,
			                   5000014);
			break;

		case ReplyResult.InviterFriendTooMany:
			UIMessageBox.Show (friendsPage.panel.GetComponent<UIPanel>(), 5000904,
			                   5000937,
			                   5000014);
			break;

		case ReplyResult.Success:
			StaterManager.Instance.SetTypeStaterValue (StaterManager.Type.Friend);
			friendsPage.ShowRequestFriendList();
			break;
		}
	}

	/// <summary>
	/// Wires both buttons once; ShowRequestFriends adds no button handlers.
	/// </summary>
	void Start () {
		SetupBtn(CancelBtn, "CancelBtn");
		SetupBtn(AgreeBtn, "AgreeBtn");
	}
	

	void Update () {
	
	}
}

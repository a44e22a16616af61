/*
 * Shows one existing friend. ShowFriendsList fills the card, the labels and the gift button from a
 * ContactInfo, and Start wires the delete and gift buttons. The gift button's look and action
 * follow Data.GiftState: CheckBtnType redraws it, and a successful gift request replaces Data with
 * the ContactInfo the server returns before redrawing. Delete asks for confirmation and sends a
 * remove request through the shared message handler. Its reply makes FriendsPage rebuild the
 * friend list one frame later. Clicking the card opens that friend's card info page.
 */
using UnityEngine;

using System.Linq;
using System;
using Game;

public class FriendsPageItem : MonoBehaviour {

	public GameObject CardButton;

	public UILabel titleName;
	public UILabel levelLabel;
	public UILabel combatLabel;
	public UILabel timelabel;


	public GameObject DeletBtn;
	public GameObject GiftBtn;

	public UISprite GiftSprite;
	public UILabel GiftLabel;

	/// <summary>
	/// Gift button sprites chosen in CheckBtnType: index 0 is used for Received, 1 for Prohibited
	/// and 2 for every other state.
	/// </summary>
	string[] spriteName = new string[3]{"kf_n1_p013","kf_n1_p014","kf_n1_p015_3"};

	public GameObject cardPos;

	public GameObject GetObj;
	public GameObject SetObj;
	public GameObject NoneObj;

	static int[] timeFormat = new int[]{
		5000821,
		5000822,
		5000823,
	};


	ContactInfo Data;
	FriendsPage friendsPage;
	GameObject friendCard;

	/// <summary>
	/// Counts by copying Friends into a new list with ToList on each read.
	/// </summary>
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

	/// <summary>
	/// Can be called again on the same item. The card child is created only once and is then
	/// reused, so a refresh updates the card instead of adding another.
	/// </summary>
	public void ShowFriendsList(ContactInfo contactInfo,FriendsPage parent)
	{
		this.Data = contactInfo;
		this.friendsPage = parent;

		if (friendCard == null) {
			friendCard = NGUITools.AddChild (this.gameObject, this.CardButton);
		}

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
		// Non-null equipped cards are added to FriendsAlbum by ID, and an ID that is already there
		// is left as it is.
		for (int j = 0; j < contactInfo.EquipCardAlbum.Count; j++) {
			if (contactInfo.EquipCardAlbum [j] != null) {
				if (!GameApp.Instance.SelfData.FriendsAlbum.ContainsKey (contactInfo.EquipCardAlbum [j].ID)) {
					GameApp.Instance.SelfData.FriendsAlbum.Add (contactInfo.EquipCardAlbum [j].ID, contactInfo.EquipCardAlbum [j]);
				}
			}
		}
		this.combatLabel.text = FightingFormula.GetCardPower (contactInfo.CardInfo, null,contactInfo.SaintLevel).TotalPower.ToString();
		long time = ServerTime.TimeStamp - contactInfo.LastAliveTime;

		CheckBtnType ();

		// Integer division picks days above 86400 seconds, hours above 3600, and minutes
		// otherwise. For example, 5000 seconds shows 1 hour and 59 seconds shows 0 minutes.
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
	/// Prohibited and Received keep GiftBtn active with its collider on and show SetObj or GetObj.
	/// Any other state shows NoneObj and hides the button, so no gift click can happen there.
	/// </summary>
	void CheckBtnType()
	{
		if (Data.GiftState == ContactGiftState.Prohibited) {

			GiftBtn.SetActive(true);
			GiftBtn.GetComponent<BoxCollider>().enabled = true;
			GiftSprite.spriteName = spriteName[1];
			GiftLabel.text = CommonData.Instance.TranslatedString(5000916);
			GiftLabel.effectColor = new Color(0.5058824f,0.24313726f,0f,1);

			GetObj.SetActive(false);
			SetObj.SetActive(true);
			NoneObj.SetActive(false);

		}else 
			if(Data.GiftState == ContactGiftState.Received){
			GiftBtn.SetActive(true);
			GiftBtn.GetComponent<BoxCollider>().enabled = true;
			GiftSprite.spriteName = spriteName[0];
			GiftLabel.text = CommonData.Instance.TranslatedString(5040121);
			GiftLabel.effectColor = new Color(0,0.39607844f,0.13333334f,1);

			GetObj.SetActive(true);
			SetObj.SetActive(false);
			NoneObj.SetActive(false);

		}else{
			GiftSprite.spriteName = spriteName[2];
			GiftLabel.text = CommonData.Instance.TranslatedString(5040121);
			GiftLabel.effectColor = Color.black;

			GetObj.SetActive(false);
			SetObj.SetActive(false);
			NoneObj.SetActive(true);

			// The collider is disabled before deactivation and is re-enabled by the other
			// branches.
			GiftBtn.GetComponent<BoxCollider>().enabled = false;
			GiftBtn.SetActive(false);
		}
	}

	void SetupBtn(GameObject button, string courseNumber)
	{
		UIButton cardb = button.GetComponent<UIButton>();
		cardb.onClick.Clear();

		if (button == DeletBtn) {
			EventDelegate.Add(cardb.onClick, OnBtnDelet);
		}else if(button == GiftBtn){

			EventDelegate.Add(cardb.onClick, OnBtnGift);

		}

		MainUIGeneral.AddCourseButton(button, "FriendsItem", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);

	}

	/// <summary>
	/// OK in the confirmation box calls Delet; cancel sends nothing.
	/// </summary>
	void OnBtnDelet()
	{
		UIMessageBox.Show (friendsPage.panel.GetComponent<UIPanel> (), CommonData.Instance.TranslatedString (5000031), 
		                   MainUIGeneral.FormatString(5000914),
		                   CommonData.Instance.TranslatedString(5000014), Delet, CommonData.Instance.TranslatedString(5000023), null);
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

	void OnBtnGift()
	{

		// Prohibited sends a gift. On success Data becomes the returned ContactInfo and the
		// buttons redraw from its new state; on failure a box opens and Data is kept.
		if (Data.GiftState == ContactGiftState.Prohibited) {

			MessageHandler.SendGift(Data.ID, delegate(bool ok, string msg, ContactInfo data) {
				if (ok) {
					Data = data;
					CheckBtnType();

				}else{
					UIMessageBoxInfo tmp = new UIMessageBoxInfo ();
					tmp.title = CommonData.Instance.TranslatedString (5000031);
					tmp.infomation = MainUIGeneral.FormatString(5040010);
					tmp.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show (tmp, friendsPage.panel.GetComponent<UIPanel> (), (System.Action)null);
				}
			});

		}else if(Data.GiftState >= ContactGiftState.Received){
			// Collecting is allowed only while the received count is below the FriendGift limit
			// for the player's VIP level. For example, with a limit of 5 and 5 already received,
			// the box opens and no request is sent.
			if(PlayerData.Instance.GetReceivedFriendGiftCount() >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].FriendGift){
				UIMessageBoxInfo tmp = new UIMessageBoxInfo ();
				tmp.title = CommonData.Instance.TranslatedString (5000031);
				tmp.infomation = MainUIGeneral.FormatString(5000918);
				tmp.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show (tmp, friendsPage.panel.GetComponent<UIPanel> (), (System.Action)null);
				return;
			}
			else
			{
			// On success the tip shows the FriendgiftCount setting, the top frame refreshes, the
			// buttons redraw and FriendsPage.ChangeLabel updates the page.
			MessageHandler.RecvGift(Data.ID, delegate(bool ok, string msg, ContactInfo data) {
				if (ok) {
					Data = data;

					GameObject Tip = NGUITools.AddChild(friendsPage.panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
					Tip.GetComponent<AllTip>().ShowTip(
						string.Format(MainUIGeneral.FormatString(5000919),
						              CommonData.Instance.GameSettings.FriendgiftCount));

					Main.Instance.topFrame.Refresh();
					CheckBtnType();
					friendsPage.ChangeLabel();
				}else{
					UIMessageBoxInfo tmp = new UIMessageBoxInfo ();
					tmp.title = CommonData.Instance.TranslatedString (5000031);
					tmp.infomation = MainUIGeneral.FormatString(5040010);
					tmp.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show (tmp, friendsPage.panel.GetComponent<UIPanel> (), (System.Action)null);
				}

			});
			}

		}

		Debug.Log ("Gift");
	}

	void Delet()
	{
		// The listener is set before the request so that the reply reaches FriendRemoved. The
		// assignment replaces any handler set earlier.
		GameApp.Instance.MsgHandler.Listener.OnRemoveFriend = FriendRemoved;
		GameApp.Instance.MsgHandler.RemoveFriend (Data.ID);
	}

	void FriendRemoved(WebMsg msg)
	{
		RemoveFriendMsg rfrm = msg as RemoveFriendMsg;
		ContactInfo ci = GameApp.Instance.SelfData.Friends.ToList().Find(x => x.ID == rfrm.FriendID);
		if(ci != null) 
		{
			GameApp.Instance.SelfData.Friends.ToList().Remove(ci);
		}
		// The list rebuild is deferred by one frame, so it runs outside this reply callback.
		CDaemon.CallAfterOneFrame(() =>{ 
			friendsPage.ShowFriendList();
		});
        
	}

	/// <summary>
	/// Handlers are wired once here. ShowFriendsList only changes how the gift button looks.
	/// </summary>
	void Start () {
		SetupBtn(DeletBtn, "DeletBtn");
		SetupBtn(GiftBtn, "GiftBtn");
	}
	

	void Update () {
	
	}
}

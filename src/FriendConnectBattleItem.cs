/*
 * Fills one friend row in a friends list and runs the flow for inviting that friend to a real-time
 * PvP battle. ShowList draws the card, name, level, power and last-online text, and adds the
 * friend's equipped album cards to the player's FriendsAlbum. Pressing the button sends an
 * invitation and opens a waiting box; UpdateWaitingTime refreshes its mm:ss counter each second.
 * After a successful send, WaitingResponse polls the server, storing the friend ID in
 * friendsPage.InviteFID. An accepted reply starts the battle, while rejection, block, an
 * already-invited result, cancel or a 900-second timeout end the wait and clear
 * Pvp.IsAskFriendBattle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Game;
using UnityEngine;

public class FriendConnectBattleItem : MonoBehaviour
{
	public GameObject CardButton;

	public UILabel NameLabel;

	public UILabel PowerLabel;

	public UILabel LevelLabel;

	public UILabel LastOnlineTimeLabel;

	public UIButton Btn;

	public UILabel BtnLabel;

	public GameObject CardPos;

	private FriendsPage friendsPage;

	private ContactInfo Data;

	private GameObject friendCard;

	private UIMessageBox msgbox;

	private int WaitingTime;

	private Coroutine WaitingResponseCoroutine;

	private static int[] timeFormat = new int[3] { 5000821, 5000822, 5000823 };

	public void ShowList(ContactInfo contactInfo, FriendsPage parent)
	{
		Data = contactInfo;
		friendsPage = parent;
		// The card child is created once and reused when ShowList is called again for this row.
		if (friendCard == null)
		{
			friendCard = NGUITools.AddChild(base.gameObject, CardButton);
		}
		friendCard.transform.localPosition = CardPos.transform.localPosition;
		if (this.CardButton != null)
		{
			CardButton cardButton = friendCard.GetComponent<CardButton>();
			CardButton.Property property = new CardButton.Property();
			property.card = contactInfo.CardInfo;
			property.enableState = CardEnable.Normal;
			property.isUsing = false;
			property.sortType = SortType.Rank;
			property.isLockShow = false;
			cardButton.ShowCardButton(property, false);
			cardButton.EnableSurpassPoint(false);
			cardButton.dontAddCardButtonEvent = true;
			UIButton cardUIButton = friendCard.GetComponent<UIButton>();
			// Clearing onClick drops the card's existing click handlers, so a tap opens this
			// friend's card info page instead.
			cardUIButton.onClick.Clear();
			EventDelegate.Add(cardUIButton.onClick, OnCardClick);
			EventDelegate.Add(Btn.onClick, OnCBtnClick);
		}
		NameLabel.text = contactInfo.Name;
		LevelLabel.text = CommonData.Instance.TranslatedString(5000214) + contactInfo.Level;
		BtnLabel.text = CommonData.Instance.TranslatedString(5120352);
		for (int i = 0; i < contactInfo.EquipCardAlbum.Count; i++)
		{
			// Null entries are skipped, and IDs already in FriendsAlbum keep their stored entry,
			// so Add never meets a duplicate key.
			if (contactInfo.EquipCardAlbum[i] != null && !GameApp.Instance.SelfData.FriendsAlbum.ContainsKey(contactInfo.EquipCardAlbum[i].ID))
			{
				GameApp.Instance.SelfData.FriendsAlbum.Add(contactInfo.EquipCardAlbum[i].ID, contactInfo.EquipCardAlbum[i]);
			}
		}
		PowerLabel.text = FightingFormula.GetCardPower(contactInfo.CardInfo, null, contactInfo.SaintLevel, true).TotalPower.ToString();
		// Seconds since the friend was last alive, shown in whole days, hours or minutes using
		// integer division. For example, 90000 gives 1 day, 5000 gives 1 hour and 300 gives 5
		// minutes. Exactly 86400 falls to the hour branch and shows 24.
		long elapsed = ServerTime.TimeStamp - contactInfo.LastAliveTime;
		if (elapsed > 86400)
		{
			elapsed /= 86400;
			LastOnlineTimeLabel.text = string.Format(MainUIGeneral.FormatString(timeFormat[0]), elapsed);
		}
		else if (elapsed > 3600)
		{
			elapsed /= 3600;
			LastOnlineTimeLabel.text = string.Format(MainUIGeneral.FormatString(timeFormat[1]), elapsed);
		}
		else
		{
			elapsed /= 60;
			LastOnlineTimeLabel.text = string.Format(MainUIGeneral.FormatString(timeFormat[2]), elapsed);
		}
	}

	private void OnCardClick()
	{
		friendsPage.FakeHiding();
		UnityEngine.Object.Destroy(friendsPage.anitop);
		UIPageManager.UIPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage");
		cardInfoPage.GetComponent<UICardInfoPage>().FriendCardInfo(Data.ID, Data.CardInfo);
	}

	private void OnCBtnClick()
	{
		// The invitation is sent before the waiting box opens. OnSendInvitation handles the
		// server's answer.
		GameApp.Instance.MsgHandler.SendInvitation(Data.ID, OnSendInvitation);
		Pvp.IsAskFriendBattle = true;
		UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
		uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
		// The placeholders start at 00 minutes and 00 seconds. UpdateWaitingTime rewrites the same
		// template each second.
		uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5120354).Replace("<$t>", Data.Name).Replace("<$u>", "00").Replace("<$w>", "00");
		uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5120364);
		Action[] delegates = new Action[1] { CancelInvite };
		WaitingTime = 1;
		msgbox = UIMessageBox.Show(uIMessageBoxInfo, Main.Instance.topFrame.PagePanel, delegates);
		msgbox.infomationLabel.transform.localPosition = new Vector3(0f, 0f, 0f);
		msgbox.infomationLabel.GetComponent<UILabel>().height = 160;
		// Started by name so the other handlers can stop it with
		// StopCoroutine("UpdateWaitingTime").
		StartCoroutine("UpdateWaitingTime");
	}

	private IEnumerator UpdateWaitingTime()
	{
		int waitingS = 0;
		int waitingM = 0;
		while (true)
		{
			yield return new WaitForSeconds(1f);
			WaitingTime++;
			// WaitingTime counts seconds starting from 1. At 125 the box shows 02 minutes and 05
			// seconds.
			waitingS = WaitingTime % 60;
			waitingM = WaitingTime / 60;
			if (msgbox != null)
			{
				msgbox.infomationLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5120354).Replace("<$t>", Data.Name).Replace("<$u>", waitingM.ToString("00"))
					.Replace("<$w>", waitingS.ToString("00"));
			}
			// Once the count passes 900 seconds (about fifteen minutes) with a box still open, the
			// waiting box is replaced by a timeout box. CancelInvite then stops this coroutine by
			// name.
			if (WaitingTime <= 900 || !(msgbox != null))
			{
				continue;
			}
			UnityEngine.Object.Destroy(msgbox);
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000031);
			info.infomation = CommonData.Instance.TranslatedString(5120365);
			info.okString = CommonData.Instance.TranslatedString(5120363);
			Action[] delegates = new Action[1];
			msgbox = UIMessageBox.Show(info, Main.Instance.topFrame.PagePanel, delegates);
			CancelInvite();
		}
	}

	private void OnSendInvitation(WebMsg msg)
	{
		SendPvpBattleInvitationMsg sendPvpBattleInvitationMsg = msg as SendPvpBattleInvitationMsg;
		switch (sendPvpBattleInvitationMsg.m_result)
		{
		case SendInvitationResult.Success:
			// Polling starts at once, with no delay.
			WaitingResponseCoroutine = StartCoroutine(WaitingResponse(0f));
			break;
		case SendInvitationResult.Block:
		{
			if (msgbox != null)
			{
				UnityEngine.Object.Destroy(msgbox);
				StopCoroutine("UpdateWaitingTime");
			}
			UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
			uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
			uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5120362);
			uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5120363);
			Action[] delegates = new Action[1];
			msgbox = UIMessageBox.Show(uIMessageBoxInfo, Main.Instance.topFrame.PagePanel, delegates);
			Pvp.IsAskFriendBattle = false;
			break;
		}
		case SendInvitationResult.Invited:
		{
			if (msgbox != null)
			{
				UnityEngine.Object.Destroy(msgbox);
				StopCoroutine("UpdateWaitingTime");
			}
			UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
			uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
			uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5120361);
			uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5120363);
			Action[] delegates = new Action[1];
			msgbox = UIMessageBox.Show(uIMessageBoxInfo, Main.Instance.topFrame.PagePanel, delegates);
			Pvp.IsAskFriendBattle = false;
			break;
		}
		}
	}

	private IEnumerator WaitingResponse(float waitingTime)
	{
		yield return new WaitForSeconds(waitingTime);
		// InviteFID marks which friend's reply this row is waiting for. OnWaitInviteResponse
		// compares replies against it.
		friendsPage.InviteFID = Data.ID;
		GameApp.Instance.MsgHandler.WaitInviteResponse(Data.ID, OnWaitInviteResponse);
	}

	private void OnWaitInviteResponse(WebMsg msg)
	{
		WaitPvpBattleResponseMsg waitPvpBattleResponseMsg = msg as WaitPvpBattleResponseMsg;
		// Replies are ignored once InviteFID is cleared, or when they name a different friend than
		// the one awaited.
		if (!(friendsPage.InviteFID == string.Empty) && friendsPage.InviteFID == waitPvpBattleResponseMsg.back_friendId)
		{
			switch (waitPvpBattleResponseMsg.m_result)
			{
			case WaitInvitationResult.Success:
				StartFriendConnectBattle(waitPvpBattleResponseMsg.m_friendId);
				friendsPage.InviteFID = string.Empty;
				break;
			case WaitInvitationResult.Wait:
				// Wait restarts polling one second later. Any earlier poll coroutine is stopped
				// first, so only one runs.
				if (WaitingResponseCoroutine != null)
				{
					StopCoroutine(WaitingResponseCoroutine);
				}
				WaitingResponseCoroutine = StartCoroutine(WaitingResponse(1f));
				break;
			case WaitInvitationResult.Reject:
			{
				if (msgbox != null)
				{
					UnityEngine.Object.Destroy(msgbox);
					StopCoroutine("UpdateWaitingTime");
				}
				// Clearing InviteFID makes any later replies for this invite be ignored.
				friendsPage.InviteFID = string.Empty;
				UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
				uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
				uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5120358).Replace("<$t>", Data.Name);
				uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000023);
				Action[] delegates = new Action[1];
				msgbox = UIMessageBox.Show(uIMessageBoxInfo, Main.Instance.topFrame.PagePanel, delegates);
				Pvp.IsAskFriendBattle = false;
				break;
			}
			}
		}
	}

	/// <summary>
	/// Reached through the waiting box's action and through the timeout. Among these handlers, it
	/// is the only path that tells the server with SendInviteCancel.
	/// </summary>
	private void CancelInvite()
	{
		if (WaitingResponseCoroutine != null)
		{
			StopCoroutine(WaitingResponseCoroutine);
		}
		StopCoroutine("UpdateWaitingTime");
		friendsPage.InviteFID = string.Empty;
		GameApp.Instance.MsgHandler.SendInviteCancel(Data.ID, null);
		Pvp.IsAskFriendBattle = false;
		FightingFinish.LeaveBattleStageID = 0;
	}

	private void StartFriendConnectBattle(string fID)
	{
		// The invitation is ended on the server first. Clearing InviteFID then stops further poll
		// replies for this friend from being acted on.
		GameApp.Instance.MsgHandler.EndInvitationBattle(null);
		friendsPage.InviteFID = string.Empty;
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("WifiType", "FriendConnectBattle");
		jSONObject.AddField("FriendID", fID);
		CDaemon<RealTimePvp>.Instance.CreateGame(true, true, jSONObject.ToString());
		Pvp.IsFriendConnectBattle = true;
		Main.Instance.topFrame.AskFriendConnectBattleCoroutineEnable(false);
	}
}

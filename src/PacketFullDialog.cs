/*
 * Shows a pop-up saying the player's card storage is full, with buttons that lead to other pages.
 * Show creates the prefab, parks LayOutObj off-screen at x=1024, adds a hidden background, fills
 * the labels, wires the buttons and slides the layout in. Each button handler advances the course
 * step, stores a page name in pushPage and slides the layout out to x=-1024. After 0.3 s,
 * HoldDestroy pushes that stored page and removes the dialog, so pushPage carries the choice from
 * the handler to HoldDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class PacketFullDialog : MonoBehaviour {
	public UILabel title;
	public UILabel line1;
	public UILabel line2;
	public UILabel line3;

	public GameObject    extendBtn;
	public GameObject    upgrade_EBtn;
	public GameObject    upgrade_GBtn;
	public GameObject    sellBtn;
	public GameObject    LayOutObj;

	private UIPageManager manager;

	/// <summary>
	/// Only read through PageToShow; nothing in this class changes it from Box.
	/// </summary>
	private StoreSimplePage.Type pageToShow = StoreSimplePage.Type.Box;
	private string pushPage = string.Empty;

	public StoreSimplePage.Type PageToShow
	{
		get { return pageToShow; }
	}

	public static PacketFullDialog Show(GameObject parent, UIPageManager manager)
	{
		GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/PacketFullDialogPanel") as GameObject);
		go.transform.localPosition = new Vector3 (0, 0, -50);
		// Starts the layout one screen width to the right so Layout can slide it into view.
		go.GetComponent<PacketFullDialog>().LayOutObj.transform.localPosition = new Vector3(1024, 0, -50);
        go.GetComponent<PacketFullDialog>().manager = manager;	
		go.GetComponent<PacketFullDialog>().LoadBackGround ();
		go.GetComponent<PacketFullDialog> ().Layout ();
		return go.GetComponent<PacketFullDialog> ();
	}

	public void LoadBackGround()
	{
		GameObject obj = NGUITools.AddChild (this.gameObject, Resources.Load("UILocal/Prefabs/BackGround") as GameObject);
		if(obj)
		{
			GameObject bg = GameObject.Find("UI Root (2D)/Camera/Anchor/Background");
			GyroController gyroController = bg == null ? null : bg.GetComponent<GyroController>();
			// Uses the gyro controller's original x and y at z 10 when the scene background and
			// its controller exist; otherwise it falls back to (0, -60, 0).
			Vector3 vec = gyroController == null ? new Vector3(0, -60, 0) : new Vector3(gyroController.thisOriginLocPos.x, gyroController.thisOriginLocPos.y, 10);
			obj.transform.localPosition = vec;
			// The background is created and positioned but left inactive.
			obj.SetActive(false);
		}

		// Labels and buttons are set up here, so any path that calls LoadBackGround also fills the
		// texts and attaches the click handlers.
		SetupLabels();
		SetupButtons();
	}

	public void Layout ()
	{
		// Slides in over 0.2 s to x=3.
		TweenPosition.Begin (LayOutObj, 0.2f, new Vector3(3, 0, -50));
	}

	private void LeavePage()
	{
		// Slides out to the left over the same 0.2 s.
		TweenPosition.Begin (LayOutObj, 0.2f, new Vector3(-1024, 0, -50));
	}
	public void Extend()
	{
		CourseManager.Instance.NextStep(extendBtn.GetComponent<CourseButton>());
		pushPage = "StoreBoxExtendPage";
		LeavePage ();
		// The 0.3 s delay is longer than the 0.2 s slide-out, so the next page is pushed after the
		// dialog has left the screen.
		Invoke ("HoldDestroy", 0.3f);
	}
	public void Upgrade_G()
	{
		CourseManager.Instance.NextStep(upgrade_GBtn.GetComponent<CourseButton>());
        pushPage = "SurpassPage";
		
		var topTitleObj = GameObject.Find("Ani_Top");
		// The surpass-button handler is only called when both the top title object and the General
		// object are found; otherwise the page is still pushed.
		if (topTitleObj != null)
		{
			var generalObj = GameObject.Find("General");
			if (generalObj != null)
			{
				topTitleObj.GetComponent<UIGeneralTopTitle>().OnSurpassBtnClick(generalObj);
			}
		}
		
		LeavePage ();
		Invoke ("HoldDestroy", 0.3f);

	}
	public void Upgrade_E()
	{
		CourseManager.Instance.NextStep(upgrade_EBtn.GetComponent<CourseButton>());
        pushPage = "UICardBag";
		// Resets the static last bag page ID to 0 before the bag page is pushed.
		CardSelector.LastBagPageID = 0;
		LeavePage ();
		Invoke ("HoldDestroy", 0.3f);

	}
 	public void Sell()
	{
		CourseManager.Instance.NextStep(sellBtn.GetComponent<CourseButton>());
		pushPage = "UICardSale";
		LeavePage ();
		Invoke ("HoldDestroy", 0.3f);
	}

	private void SetupLabels()
	{
   	    List<Game.Card> cards = new List<Game.Card>();
		foreach (Card car in GameApp.Instance.SelfData.CardAlbum.Values)
		{
			if (car.Info.Type == CardType.General)
				cards.Add(car);
		}
		title.text = CommonData.Instance.TranslatedString (5000032);
		// Counts only non-General cards: with 120 cards in the album, 20 of them General, and a
		// capacity of 100, it shows "100 / 100" with the 100 in the colour markup.
		line1.text = CommonData.Instance.TranslatedString (5000033) + "[DC0300]" + (GameApp.Instance.SelfData.CardAlbum.Count - cards.Count) + "[-] / " + GameApp.Instance.SelfData.CardCapacity;
		line2.text = MainUIGeneral.FormatString(5000034);
		line3.text = string.Empty;

	}

	private void SetupButtons()
	{
		// Each button gets the same setup: a click message routed to a method on this object, a
		// course-button tag, the agree sound and a translated caption.
		MainUIGeneral.AddUIButtonMessage(upgrade_EBtn, this.gameObject, "Upgrade_E", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(upgrade_EBtn, "packetfulldialog", "upgrade_E");
		MainUIGeneral.AddUIButtonSoundPlayer(upgrade_EBtn, MainUIGeneral.SoundAgree);
		upgrade_EBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString (5000030);

		MainUIGeneral.AddUIButtonMessage(upgrade_GBtn, this.gameObject, "Upgrade_G", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(upgrade_GBtn, "packetfulldialog", "upgrade_G");
		MainUIGeneral.AddUIButtonSoundPlayer(upgrade_GBtn, MainUIGeneral.SoundAgree);
		upgrade_GBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString (5000029);

		MainUIGeneral.AddUIButtonMessage(sellBtn, this.gameObject, "Sell", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(sellBtn, "packetfulldialog", "sell");
		MainUIGeneral.AddUIButtonSoundPlayer(sellBtn, MainUIGeneral.SoundAgree);
		sellBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString (5000145);
	}

	private void HoldDestroy()
	{
		Main.Instance.PageManager.PushPage (pushPage);
		// The page is pushed first, then the dialog is destroyed after a short delay.
		GameObject.Destroy (this.gameObject, 0.01f);
	}


	void OnDestroy()
	{
		// Drops the references held to labels, buttons and the manager once the object is
		// destroyed.
		title = line1 = line2 = line3 = null;
		extendBtn = upgrade_EBtn = upgrade_GBtn = sellBtn = null;
		manager = null;
	}

}

/*
 * Shows the gift label and present item for one VIP level inside AllObj and pages between levels
 * with the arrow buttons or a horizontal drag. Start reads the player's level, locks a
 * TouchScrollPanel found under the UI camera, sets up the arrows and loads the cards for that
 * level. NextGroup and PrevGroup change VIPLevel and slide the current cards 850 units out. After
 * 0.25 s the cards are destroyed, and 0.1 s later they are rebuilt for the new level, sliding in
 * from the opposite side. CheckBuy, CheckFullBag and LeavePage are set by the owner and called
 * from child components through small forwarding methods.
 */
using UnityEngine;
using System.Collections.Generic;

/** @brief VIP頁面. */
public class VIPPagePanel : MonoBehaviour
{
	public enum Type
	{
		/// <summary>
		/// Combat suppresses the user-info refresh in Refrash; no other member is read here.
		/// </summary>
		Combat,
		Store,
		Num,
	}
	public Type type = Type.Store;

	public delegate void CheckBuyLuckyBag();
	
	public GameObject Right_Btn;
	public GameObject Left_Btn;
	public GameObject pointObj;
	public GameObject AllObj;
	public GameObject thisGameObj;
	public GameObject NextSprite;
	public GameObject BackBtn;
	public List<UISprite> Point = new List<UISprite>();
	public UILabel totleValue;

	private GameObject PageLevelInfo;
	private GameObject PageGiftInfo;
	private List<Game.Activity> activityList = new List<Game.Activity>();
	private List<int> questID = new List<int>();
	private List<Quest.QuestEntry> questList = new List<Quest.QuestEntry>();
	/// <summary>
	/// Level being browsed, not necessarily the player's. It starts at the player's level and
	/// NextGroup/PrevGroup keep it between 1 and VipTable.data.Count − 1.
	/// </summary>
	private int VIPLevel;
	private int currentVIPLevel;
	private float startDragTime;
	/// <summary>
	/// Used only for the drag threshold in OnPress: 500 / 15 ≈ 33.3 units.
	/// </summary>
	private float teamWidth = 500.0f;

	public GameObject Background;
	public CheckBuyLuckyBag CheckBuy;
	public System.Action CheckFullBag;
	/// <summary>
	/// Arrow fade tweens, restarted on every page turn.
	/// </summary>
	public TweenAlpha leftAlpha;
	public TweenAlpha rightAlpha;
	public System.Action LeavePage;

	private TouchScrollPanel ScrollPanel;
	private Camera uiCamera;

	public GameObject panel;
	public GameObject storeCoinGameObject;
	private GameObject VIP_PresentItem;
	void Initialize(int vipLv, long nowCry)
	{
		// Only wires the arrows; relies on VIPLevel already being set in Start.
		SetupArrow();
	}

	void Start()
	{
		// Requires an object tagged UICamera. The TouchScrollPanel below it is locked while this
		// panel lives and unlocked in OnDestroy.
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
		Transform par = uiCamera.gameObject.transform;
		ScrollPanel = par.GetComponentInChildren<TouchScrollPanel>();
		if (ScrollPanel != null)
			ScrollPanel.LockScroller = true;

		// VIPLevel must be set before Initialize, since SetupArrow reads it.
		VIPLevel = Game.GameApp.Instance.SelfData.vipLevel;
		currentVIPLevel = VIPLevel;

		Initialize(Game.GameApp.Instance.SelfData.vipLevel, Game.GameApp.Instance.SelfData.vipExp);

		LoadGiftLable(Game.GameApp.Instance.SelfData.vipLevel);

		LoadVIP_Present();
	}

	void LoadLevelLable(int Lv)
	{
		VIPLevelLable.LevelLable(AllObj, Lv);
	}

	void LoadGiftLable(int Lv)
	{
		VIPGiftLable.GiftLable(AllObj, Lv);
		// Takes the first VIPGiftLable below this object and routes its buy and full-bag actions
		// to this panel's CheckBuy and CheckFullBag.
		VIPGiftLable ow = gameObject.GetComponentInChildren<VIPGiftLable>();
		
		ow.buyCoin = BuyCoin;
		ow.fullBag = FullBag;
	}

	void LoadVIP_Present()
	{
		// Any earlier item is destroyed first, so only one present item exists at a time.
		if (VIP_PresentItem != null)
		{
			DestroyImmediate(VIP_PresentItem);
			VIP_PresentItem = null;
		}

		VIP_PresentItem = NGUITools.AddChild(AllObj, Resources.Load("UILocal/Prefabs/VIP_PresentItem") as GameObject);
		VIP_PresentItem.transform.localPosition = new Vector3(0, -153, 0);
		VIP_PresentItem vpi = VIP_PresentItem.GetComponent<VIP_PresentItem>();

		var v = CommonData.Instance.QuestTable.VIPPresent;
		bool noMatch = true;
		// Entries are matched on the browsed VIPLevel. Each match wires the item back to the store
		// page, which must carry StoreCoinSelectPage, and calls ShowItem with the player's own
		// level and the entry's level.
		for (int i = 0; i < v.Count; i++)
		{
			if (CommonData.Instance.QuestTable.VIPPresent[i].vipLevel == VIPLevel)
			{
				noMatch = false;
				vpi.BackPage = storeCoinGameObject;
				vpi.BackPanel = panel;
				vpi.OnRefrash = Refrash;
				vpi.OnPushBuyGold = storeCoinGameObject.GetComponent<StoreCoinSelectPage>().changePage;
				vpi.ShowItem(CommonData.Instance.QuestTable.VIPPresent[i].id, Game.GameApp.Instance.SelfData.vipLevel, CommonData.Instance.QuestTable.VIPPresent[i].vipLevel, false);
			}
		}
		// The item stays hidden when no entry matches the browsed level.
		if (!noMatch)
			VIP_PresentItem.SetActive(true);
		else
			VIP_PresentItem.SetActive(false);
	}

	void Refrash()
	{
		// Rebuilds the present item after a change; user info is refreshed unless type is Combat.
		LoadVIP_Present();
		if (type != Type.Combat)
			Main.Instance.RefreshUserInfo();
	}
	void BuyCoin()
	{
		if (CheckBuy != null)
			CheckBuy();
	}
	void FullBag()
	{
		if (CheckFullBag != null)
			CheckFullBag();
	}
	void LeaveThisPage()
	{
		if (LeavePage != null)
			LeavePage();
	}
	void SetupArrow()
	{
		SetupBtn(Right_Btn, "Right");
		SetupBtn(Left_Btn, "Left");
		// Arrows are hidden at the ends. For example, with 11 table rows, level 1 hides Left and
		// level 10 hides Right.
		if (VIPLevel == 1)
		{
			Left_Btn.SetActive(false);
		}
		if (VIPLevel == CommonData.Instance.VipTable.data.Count - 1)
		{
			Right_Btn.SetActive(false);
		}
	}
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		button.transform.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		MainUIGeneral.AddCourseButton(button, "VIPPagePanel", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddCourseButton(button, "VIPPagePanel", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	bool ClickCD = false;
	void OnBtnClicked(GameObject src)
	{
		// After one accepted click, further clicks are ignored until CDaemon clears ClickCD 5
		// frames later.
		if (ClickCD == false)
		{
			ClickCD = true;
			selfClickCD();
			if (src == Right_Btn)
			{
				NextGroup();
			}
			else if (src == Left_Btn)
			{
				PrevGroup();
			}
		}
	}
	void selfClickCD()
	{
		CDaemon.CallAfterFrames(5, delegate() { ClickCD = false; });
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void PrevGroup()
	{
		if (AllObj.transform.childCount != 0)
		{
			// A turn starts only while the current gift label rests at local origin, so turns from
			// clicks and drags cannot overlap a slide.
			if (AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject.transform.localPosition == Vector3.zero)
			{
				if (VIPLevel > 1)
				{
					VIPLevel--;
					// Old cards slide 850 units right; the background moves from its rest x = 3 to
					// 853. GreatePrevPage brings the new ones in from the left.
					TweenPosition.Begin(AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject, 0.2f, new Vector3(850, 0, 0));
					TweenPosition.Begin(VIP_PresentItem, 0.2f, new Vector3(850, -153, 0));
					TweenPosition.Begin(Background, 0.2f, new Vector3(853, -50, 0));
					if (VIPLevel == 1)
					{
						Left_Btn.SetActive(false);
					}
					else
					{
						Left_Btn.SetActive(true);
					}
					if (VIPLevel == CommonData.Instance.VipTable.data.Count - 1)
					{
						Right_Btn.SetActive(false);
					}
					else
					{
						Right_Btn.SetActive(true);
					}
					// Stop, rewind and replay, so the arrow fade restarts on every turn.
					leftAlpha.Play(false);
					rightAlpha.Play(false);
					leftAlpha.ResetToBeginning();
					rightAlpha.ResetToBeginning();
					leftAlpha.Play(true);
					rightAlpha.Play(true);
					// The 0.25 s delay lets the 0.2 s slide finish before the old cards are
					// removed.
					Invoke("EnterPrevPage", 0.25f);
				}
			}
		}
	}
	public void NextGroup()
	{
		if (AllObj.transform.childCount != 0)
		{
			if (AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject.transform.localPosition == Vector3.zero)
			{
				if (VIPLevel < CommonData.Instance.VipTable.data.Count - 1)
				{
					VIPLevel++;
					// Mirrors PrevGroup: cards leave toward -850 and the new ones enter from +850.
					TweenPosition.Begin(AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject, 0.2f, new Vector3(-850, 0, 0));
					TweenPosition.Begin(VIP_PresentItem, 0.2f, new Vector3(-850, -153, 0));
					TweenPosition.Begin(Background, 0.2f, new Vector3(-853, -50, 0));
					if (VIPLevel == 1)
					{
						Left_Btn.SetActive(false);
					}
					else
					{
						Left_Btn.SetActive(true);
					}
					if (VIPLevel == CommonData.Instance.VipTable.data.Count - 1)
					{
						Right_Btn.SetActive(false);
					}
					else
					{
						Right_Btn.SetActive(true);
					}

					leftAlpha.Play(false);
					rightAlpha.Play(false);
					leftAlpha.ResetToBeginning();
					rightAlpha.ResetToBeginning();
					leftAlpha.Play(true);
					rightAlpha.Play(true);
					Invoke("EnterNextPage", 0.25f);



				}
			}
		}
	}
	void EnterNextPage()
	{
		if (AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject != null)
		{
			// Destroy takes effect at frame end, so the rebuild waits 0.1 s to keep
			// GetComponentInChildren from finding the outgoing label.
			Destroy(AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject);
			Destroy(VIP_PresentItem);
			Background.SetActive(false);
		}

		Invoke("GreateNextPage", 0.1f);
	}
	void GreateNextPage()
	{
		LoadGiftLable(VIPLevel);
		LoadVIP_Present();

		Background.SetActive(true);

		if (AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject != null)
		{
			// The new label, the present item at (850, -153) and the background at 853 are all
			// placed 850 units right of rest and slide back in 0.2 s; the background rests at x =
			// 3.
			AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject.transform.localPosition = new Vector3(850, 0, 0);
			TweenPosition.Begin(AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject, 0.2f, new Vector3(0, 0, 0));
			VIP_PresentItem.transform.localPosition = new Vector3(850, -153, 0);
			TweenPosition.Begin(VIP_PresentItem, 0.2f, new Vector3(0, -153, 0));
			Background.transform.localPosition = new Vector3(853, -50, 0);
			TweenPosition.Begin(Background, 0.2f, new Vector3(3, -50, 0));
		}

	}

	void EnterPrevPage()
	{
		if (AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject != null)
		{
			Destroy(AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject);
			Destroy(VIP_PresentItem);
			Background.SetActive(false);
		}

		Invoke("GreatePrevPage", 0.1f);
	}
	void GreatePrevPage()
	{
		LoadGiftLable(VIPLevel);
		LoadVIP_Present();
		Background.SetActive(true);

		if (AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject != null)
		{
			AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject.transform.localPosition = new Vector3(-850, 0, 0);
			TweenPosition.Begin(AllObj.transform.GetComponentInChildren<VIPGiftLable>().gameObject, 0.2f, new Vector3(0, 0, 0));
			VIP_PresentItem.transform.localPosition = new Vector3(-850, -153, 0);
			TweenPosition.Begin(VIP_PresentItem, 0.2f, new Vector3(0, -153, 0));
			// The background starts at -847, which is 850 units left of its rest x = 3.
			Background.transform.localPosition = new Vector3(-847, -50, 0);
			TweenPosition.Begin(Background, 0.2f, new Vector3(3, -50, 0));
		}
	}

	bool onDragging;
	Vector2 draggedDist;
	public void OnPress(bool isDown)
	{
		if (!isDown)
		{
			// On release, the panel turns a page only if the drag began under 1 s ago and moved
			// more than 33.3 units horizontally. For example, two deltas of +20 sum to 40 and call
			// PrevGroup, while -40 calls NextGroup.
			if (onDragging && (Time.realtimeSinceStartup - startDragTime) < 1f)
			{
				if (draggedDist.x > teamWidth / 15f) // 往右拉
				{
					PrevGroup();
				}
				else if (draggedDist.x < -teamWidth / 15f) // 往左拉
				{
					NextGroup();
				}
			}
			onDragging = false;
		}
	}
	public void OnDrag(Vector2 delta)
	{
		if (!onDragging)
		{
			// The first delta of a drag restarts both the accumulated distance and the timer.
			draggedDist = delta;
			startDragTime = Time.realtimeSinceStartup;
		}
		else
		{
			draggedDist += delta;
		}
		onDragging = true;
	}
	void OnDestroy()
	{
		// Unlocks the scroller that Start locked.
		if (ScrollPanel != null)
			ScrollPanel.LockScroller = false;
		MRelease.ClearAllObjectPoint(this);
	}
}

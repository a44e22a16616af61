/*
 * Pops up a summary of an escort car, either the player's own or an enemy's, showing the leader
 * card, name, guild, team power, remaining HP and the money the car is worth. Show instantiates
 * the prefab under a parent, and Init fills it either from one row of a JSON table or from the
 * player's own data. Init then wires the info, close and OK buttons to a single caller callback
 * and to a close tween. Clicking the leader card opens the card-info page and hides the parent
 * until that page is left.
 */
using UnityEngine;
using Game;
using System.Linq;

public class EscortInfoBox : MonoBehaviour
{
	public enum CarType
	{
		None 		= 0,
		SelfCar 	= 1,
		EnemyCar 	= 2
	}
	
	public UIButton InfoBtn;	
	public UIButton CloseBtn;
	public UILabel TitleLabel;
	public GameObject RoleIconPos;
	public UILabel NameLabel;
	public UILabel GuildNameLabel;
	public UILabel TeamPowerLabel;
	public UILabel TemPowerValueLabel;
	public UILabel MoneyLabel;
	public UILabel MoneyValueLabel;
	public UILabel CarHpLabel;
	public UILabel CarHpValueLabel;
	public UIButton OkBtn;
	public UILabel OkBtnLabel;
	public TweenScale ts;
	public UIPanel HpBarPanel;

	/// <summary>
	/// The parent passed to Show; it is hidden while the card-info page is open.
	/// </summary>
	GameObject panelObj;
	EventDelegate.Callback BtnClickCB;
	CarType carType;
	Card card;
	string AccountID = string.Empty;
	
	public static void Show(GameObject parent, CarType type, JsonTable jtable, int idx, EventDelegate.Callback cb = null, int carLevel = 0)
	{
		EscortInfoBox box = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/EscortInfoBox") as GameObject).GetComponent<EscortInfoBox>();
		box.Init(parent, type, jtable, idx, cb, carLevel);
	}
	
	public void Init(GameObject PanelObj, CarType type, JsonTable jtable, int idx, EventDelegate.Callback cb, int carLevel = 0)
	{
		panelObj = PanelObj;
		carType = type;
		BtnClickCB = cb;	
		
		TitleLabel.text = CommonData.Instance.TranslatedString(5067051);
		TeamPowerLabel.text = CommonData.Instance.TranslatedString(5067052);
		CarHpLabel.text = CommonData.Instance.TranslatedString(5067053);
		
		// HP falls back to full and the car level to carLevel when the table is null or empty or
		// reports MaxHP 0, which also keeps the division below from dividing by zero.
		float hp = 1f;
		int car = 0;
		
		if (jtable != null && jtable.Count != 0 && jtable.Get<int>(idx, "MaxHP") != 0)
		{	
			// For example, CarHP 300 and MaxHP 1200 give 0.25.
			hp = jtable.Get<int>(idx, "CarHP") / (float)jtable.Get<int>(idx, "MaxHP");
			car = jtable.Get<int>(idx, "CarType");
		}
		else
		{	
			hp = 1f;
			car = carLevel;
		}
		
		// Enemy data is read straight from row idx of jtable, so this branch needs a non-null
		// table; the info button is hidden for enemies.
		if (carType == CarType.EnemyCar)
		{
			InfoBtn.gameObject.SetActive(false);
			
			CardButton cardBtn = NGUITools.AddChild(RoleIconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			
			card = MainUIGeneral.GenerateDefaultCard(jtable.Get<int>(idx, "InfoID"), false);
			card.Level = jtable.Get<int>(idx, "CardLevel");
			card.ID = jtable.Get<string>(idx, "CardID");
			card.SurpassTimes = jtable.Get<int>(idx, "SurpassTimes");
			SetCard(cardBtn, card);
			
			TemPowerValueLabel.text = jtable.Get<int>(idx, "power").ToString();
			GuildNameLabel.text = jtable.Get<string>(idx, "GuildName");
			NameLabel.text = jtable.Get<string>(idx, "Name");
			AccountID = jtable.Get<string>(idx, "AccountID");
			OkBtnLabel.text = CommonData.Instance.TranslatedString(5067056);
		}
		else if (carType == CarType.SelfCar)
		{
			CardButton cardBtn = NGUITools.AddChild(RoleIconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			
			// The player's own car shows the first card of the escort group but the power of the
			// whole group.
			card = GameApp.Instance.SelfData.CardGroupDataList[Pvp.EscortGroupId][0];
			SetCard(cardBtn, card);
			
			TemPowerValueLabel.text = FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CardGroupDataList[Pvp.EscortGroupId]).ToString();
			
			if(GameApp.Instance.SelfData.GuildData != null)
			{
				GuildNameLabel.text = GameApp.Instance.SelfData.GuildData.GetGuildName;
			}
			else
			{
				GuildNameLabel.text = string.Empty;
			}				

			NameLabel.text = GameApp.Instance.SelfData.Name;
			AccountID = GameApp.Instance.SelfData.AccountID;
			OkBtnLabel.text = CommonData.Instance.TranslatedString(5000014);
		}
		
		CarHpValueLabel.text = (hp*100f).ToString("0.00") + "%";
		// The bar's clip shifts left by the missing share of a 260-unit width: hp 0.25 gives an
		// offset of -195, and hp 1 gives 0.
		HpBarPanel.clipOffset = new Vector2(-260f + 260f * (hp), 0f);
		
		// Only the first two numbers of the CarHPMoneyReward list are used: the first is scaled by
		// HP and the second is paid regardless.
		float[] rewardCount = GameSettings.Instance.Get("CarHPMoneyReward").list.ToArray().Select(i => i.n).ToArray();
		
		MoneyLabel.text = CommonData.Instance.TranslatedString(5067055);
		// The value is CarMoney(car) * r0 * hp + CarMoney(car) * r1, truncated to int: with
		// CarMoney 1000, r0 0.5, r1 0.5 and hp 0.25 that is 125 + 500 = 625.
		MoneyValueLabel.text = ((int)(GameSettings.Instance.CarMoney(car) * rewardCount[0] * hp + (GameSettings.Instance.CarMoney(car) * rewardCount[1]))).ToString();

		EventDelegate.Add(CloseBtn.onClick, OnCloseBtnClick);
		EventDelegate.Add(InfoBtn.onClick, OnRecordBtnClick);
		EventDelegate.Add(OkBtn.onClick, OnOkBtnClick);
	}
	
	void SetCard(CardButton cardBtn, Card card)
	{
		if (cardBtn != null)
		{
			CardButton.Property prop = new CardButton.Property();
			prop.card = card;
			prop.enableState = CardEnable.Normal;
			prop.isUsing = false;
			prop.sortType = SortType.Rank;
			prop.isLockShow = false;
			cardBtn.ShowCardButton(prop);
			cardBtn.EnableSurpassPoint(false);
			cardBtn.dontAddCardButtonEvent = true;
			UIButton btn = cardBtn.GetComponent<UIButton>();
			btn.onClick.Clear();
			EventDelegate.Add(btn.onClick, OnInfoCardClick);
		}
	}
	
	void OnInfoCardClick()
	{
		UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("UICardInfoPage");
		
		page.GetComponent<UICardInfoPage>().FriendCardInfo(AccountID, card);
		page.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
		panelObj.SetActive(false);
	}
	
	void OnCardInfoLeave()
	{
		panelObj.SetActive(true);
	}
	
	void OnCloseBtnClick()
	{
		// Destruction waits for the reverse scale tween to finish.
		EventDelegate.Add(ts.onFinished, SelfDestory);
		ts.PlayReverse();
	}
	
	void OnRecordBtnClick()
	{
		// BtnClickCB may be null because cb defaults to null.
		if (BtnClickCB != null)
			BtnClickCB();
	}
	
	void OnOkBtnClick()
	{
		// For an enemy car, OK runs the caller's callback; for the player's own car it runs
		// nothing. Either way the box closes afterwards.
		if (carType == CarType.EnemyCar)
		BtnClickCB();
		else if (carType == CarType.SelfCar)
		{
		}
		
		OnCloseBtnClick();
	}
	
	void SelfDestory()
	{
		GameObject.Destroy(gameObject);
	}
}

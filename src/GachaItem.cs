/*
 * Refreshes one gacha entry's price and timer labels every frame, based on player cooldowns and
 * newbie status and chosen by ShowType. ShowCard and ShowPrice hide or show those labels.
 */
using UnityEngine;

public class GachaItem : MonoBehaviour {
	public UILabel Title;
	public UILabel Info;
	public UILabel ShowTime;
	public UILabel BtnLabel;
	public UILabel Price;
	public UISprite PriceIcon;
	public UITexture DragonIcon;
	public GameObject StoreSFX;
	public GameObject Btn;
	public GachaPage.ItemType ShowType;
	public GameObject Parent;
	public GameObject PricePanel;
	public GameObject light;
	public GameObject GoldStoreSFX;
	public UILabel Topinfo;
	public UISprite TopBG;


	// Use this for initialization
	void Start () {		
		
	}
	
	// Update is called once per frame
	void Update () {
		// Each type checks in order. A running cooldown shows the fee and a countdown. A missing
		// newbie gacha record shows the fee. Otherwise the free label appears once Main's cooldown
		// reaches zero. If no branch matches, the labels keep the previous frame's text; the
		// general type is never updated.
		switch(ShowType)
		{
		case GachaPage.ItemType.friend:
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[]{StaterManager.Type.FriendGacha});
			// TotalSeconds is cut to an int, so 0.9 seconds left counts as 0 and falls through to
			// the next checks.
			if((int)Game.PlayerData.Instance.gachaCooldown[Game.GachaType.Friendship].TotalSeconds > 0)
			{
				Price.text = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0].price.ToString();
				ShowTime.text = Main.Instance.friendTime;
			}
			else if(!Game.GameApp.Instance.SelfData.NewbieGachaRecord)
			{
				Price.text = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0].price.ToString();
				ShowTime.text = string.Empty;
			}
			else if(Main.Instance.friendGachaCoolTime <= 0)
			{
				Price.text = CommonData.Instance.TranslatedString(5000733); // 免費
				ShowTime.text = string.Empty;
			}
			break;
		case GachaPage.ItemType.equipment:
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[]{StaterManager.Type.EquipmentGacha});
			if((int)Game.PlayerData.Instance.gachaCooldown[Game.GachaType.Equipment].TotalSeconds > 0)
			{
				Price.text = CommonData.Instance.GetGachaData(Game.GachaType.Equipment).fees[0].price.ToString();
				ShowTime.text = Main.Instance.equipmentTime;
			}
			else if(!Game.GameApp.Instance.SelfData.NewbieGachaRecord)
			{
				Price.text = CommonData.Instance.GetGachaData(Game.GachaType.Equipment).fees[0].price.ToString();
				// Unlike the other two types, equipment shows a prompt text here instead of an
				// empty timer.
				ShowTime.text = CommonData.Instance.TranslatedString(5000754); // 5000754 = 請雇用朋友
			}
			else if(Main.Instance.equipmentGachaCoolTime <= 0)
			{
				Price.text = CommonData.Instance.TranslatedString(5000733); // 免費
				ShowTime.text = string.Empty;
			}
			break;
		case GachaPage.ItemType.general:
			break;
		case GachaPage.ItemType.silver:
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[]{StaterManager.Type.SilverGacha});
			if((int)Game.PlayerData.Instance.gachaCooldown[Game.GachaType.SilverCoin].TotalSeconds > 0)
			{
				Price.text = CommonData.Instance.GetGachaData(Game.GachaType.SilverCoin).fees[0].price.ToString();
				ShowTime.text = Main.Instance.silverTime;
			}
			else if(!Game.GameApp.Instance.SelfData.NewbieGachaRecord)
			{
				Price.text = CommonData.Instance.GetGachaData(Game.GachaType.SilverCoin).fees[0].price.ToString();
				ShowTime.text = string.Empty;
			}
			else if(Main.Instance.silverGachaCoolTime <= 0)
			{
				Price.text = CommonData.Instance.TranslatedString(5000733); // 免費
				ShowTime.text = string.Empty;
			}
			break;
		}
	}

	public void ShowCard()
	{
		ShowTime.gameObject.SetActive(false);
		PricePanel.SetActive(false);
	}
	
	public void ShowPrice()
	{
		ShowTime.gameObject.SetActive(true);
		PricePanel.SetActive(true);
	}
}

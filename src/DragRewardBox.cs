/*
 * Builds a reward popup from a BigPvpRewardInfo and closes it with a reversed scale tween.
 * SetRewardInfo adds one DragRewardItem to the scroll grid for each non-zero currency, experience,
 * ticket, item and card. It then enables the grid, decides whether dragging is needed and wires
 * the button. ShowSingleCardReward instead creates a box under the top frame's page panel with
 * only its texts and close handler set, leaving the content to the caller.
 */
using UnityEngine;

public class DragRewardBox : MonoBehaviour
{
	public UILabel TitleLabel;

	public GameObject ScrollObj;

	public GameObject DragBar;

	public UIButton btn;

	public UILabel BtnLabel;

	public GameObject ParticleAni;

	public GameObject SingleCardPos;

	public UILabel SingleCardInfoLabel;

	public TweenScale ts;

	public void SetRewardInfo(BigPvpRewardInfo info, GameObject panel, int type, EventDelegate.Callback cb)
	{
		TitleLabel.text = CommonData.Instance.TranslatedString(5120105);
		BtnLabel.text = CommonData.Instance.TranslatedString(5000014);
		// Only type 0 lists rewards and wires the button; any other type stops after the two
		// labels.
		if (type != 0)
		{
			return;
		}
		// iconNames and currencyAmounts are parallel arrays: the icon at index i belongs to the
		// amount at index i.
		string[] iconNames = new string[7] { "kf_n1_p037_2", "kf_n1_p037", "kf_n1_p057", "Quest14", "Quest13", "kf_n1_p095", "kf_n1_p071" };
		string path = "Texture/Icon/";
		int[] currencyAmounts = new int[7] { info.OneByOneCoin, info.ExpeditionCoin, info.MoneyMoneyCoin, info.Coin, info.Gold, info.RealTimeCoin, info.GuildCoin };
		for (int i = 0; i < currencyAmounts.Length; i++)
		{
			if (currencyAmounts[i] > 0)
			{
				DragRewardItem currencyItem = NGUITools.AddChild(ScrollObj, Resources.Load("UILocal/Prefabs/DragRewardItem") as GameObject).GetComponent<DragRewardItem>();
				// Indices 3 and 4 (Coin and Gold) load a texture from Texture/Icon/ and hide the
				// sprite. The other currencies use a sprite name and hide the texture.
				if (i == 3 || i == 4)
				{
					currencyItem.coinSprite.enabled = false;
					currencyItem.CoinTexture.mainTexture = Resources.Load(path + iconNames[i]) as Texture;
				}
				else
				{
					currencyItem.coinSprite.spriteName = iconNames[i];
					currencyItem.CoinTexture.enabled = false;
				}
				currencyItem.InfoLabel.text = "x" + currencyAmounts[i];
			}
		}
		if (info.Exp > 0)
		{
			DragRewardItem expItem = NGUITools.AddChild(ScrollObj, Resources.Load("UILocal/Prefabs/DragRewardItem") as GameObject).GetComponent<DragRewardItem>();
			expItem.coinSprite.enabled = false;
			expItem.CoinTexture.mainTexture = Resources.Load(path + "Quest18") as Texture;
			expItem.InfoLabel.text = "x" + info.Exp;
		}
		if (info.Ticket > 0)
		{
			DragRewardItem ticketItem = NGUITools.AddChild(ScrollObj, Resources.Load("UILocal/Prefabs/DragRewardItem") as GameObject).GetComponent<DragRewardItem>();
			ticketItem.coinSprite.enabled = false;
			ticketItem.CoinTexture.mainTexture = Resources.Load(path + "ticket") as Texture;
			ticketItem.InfoLabel.text = "x" + info.Ticket;
		}
		// Starts at 1, and only items and cards raise it; currencies, experience and tickets do
		// not. For example, two items and one card give 4, which is above 3, so dragging stays on.
		int rewardCount = 1;
		// There are five fixed item slots, so ItemID and ItemCount need at least five entries; an
		// ID of 0 marks an empty slot.
		for (int j = 0; j < 5; j++)
		{
			if (info.ItemID[j] != 0)
			{
				DragRewardItem itemEntry = NGUITools.AddChild(ScrollObj, Resources.Load("UILocal/Prefabs/DragRewardItem") as GameObject).GetComponent<DragRewardItem>();
				CardButton itemButton = NGUITools.AddChild(itemEntry.IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
				itemButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.ItemID[j]));
				itemButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				itemButton.parent = panel;
				itemEntry.InfoLabel.text = "x" + info.ItemCount[j];
				itemEntry.CoinObj.SetActive(value: false);
				rewardCount++;
			}
		}
		if (info.CardList != null && info.CardList.Count > 0)
		{
			for (int k = 0; k < info.CardList.Count; k++)
			{
				DragRewardItem cardEntry = NGUITools.AddChild(ScrollObj, Resources.Load("UILocal/Prefabs/DragRewardItem") as GameObject).GetComponent<DragRewardItem>();
				CardButton cardButton = NGUITools.AddChild(cardEntry.IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
				cardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(info.CardList[k].Info.ID));
				cardButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				cardButton.parent = panel;
				// A fragment shows its fragment count, and a whole card shows its Amount.
				cardEntry.InfoLabel.text = ((!info.CardList[k].IsFragment) ? (info.CardList[k].Info.Name + " x" + info.CardList[k].Amount) : (info.CardList[k].Info.Name + " x" + info.CardList[k].fragment));
				cardEntry.CoinObj.SetActive(value: false);
				rewardCount++;
			}
		}
		// The grid is enabled only after all children are added, so it lays them all out.
		ScrollObj.GetComponent<UIGrid>().enabled = true;
		if (rewardCount > 3)
		{
			// With more than three counted rewards the list can always be dragged. Otherwise
			// dragging is off when the content fits, and the drag bar is hidden.
			ScrollObj.GetComponent<UIScrollView>().disableDragIfFits = false;
		}
		else
		{
			ScrollObj.GetComponent<UIScrollView>().disableDragIfFits = true;
			DragBar.SetActive(value: false);
		}
		// cb is added before selfDestroy, so the caller's callback comes first in the click list.
		EventDelegate.Add(btn.onClick, cb);
		EventDelegate.Add(btn.onClick, selfDestroy);
	}

	public static DragRewardBox ShowSingleCardReward()
	{
		DragRewardBox component = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/DragRewardBox") as GameObject).GetComponent<DragRewardBox>();
		component.TitleLabel.text = CommonData.Instance.TranslatedString(5120105);
		component.BtnLabel.text = CommonData.Instance.TranslatedString(5000014);
		EventDelegate.Add(component.btn.onClick, component.selfDestroy);
		component.DragBar.SetActive(value: false);
		// The returned box has no rewards; its button only closes it.
		return component;
	}

	public void selfDestroy()
	{
		// Plays the open tween backwards and destroys the box once the tween reports it has
		// finished.
		ts.PlayReverse();
		EventDelegate.Add(ts.onFinished, delegate
		{
			Object.Destroy(base.gameObject);
		});
	}
}

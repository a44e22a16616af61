/*
 * Holds inspector references for one gift panel: name, limit, discount, price, info and time
 * labels, icon and package textures, buy, close and tip buttons, a grid, a quest ID and a today
 * toggle.
 */
using UnityEngine;


public class EventGiftContent: MonoBehaviour
{
	public UILabel GiftName; 
	public UILabel GiftBuyLimit;
	public UILabel GiftDiscount;
	public UILabel GiftPrice;
	public UILabel GiftInfo;
	public UILabel LeftTime;
	public UILabel VipCoinAmount;
	public UITexture GiftNameIcon;
	public UIButton BuyButton;
	public UIButton CloseButton;
	public UIButton TipButton;
	public UIGrid Grid;
	public UITexture PackageTexture;
	public int QuestID;
	public GameObject ToDayBtn;
	public UISprite OkorNo;
	public UILabel ToDayText;
	
}

/*
 * Holds inspector references for one row in a gift list, with labels, textures, buttons and a
 * quest ID, and toggles its DetailBox open or shut from the detail and close buttons.
 */
using UnityEngine;


public class EventGiftListItem : MonoBehaviour
{
	public UITexture GiftIcon;
	public UILabel GiftName; 
	public UILabel GiftDiscount;
	public UILabel GiftPrice;
	public UILabel BuyLimit;
	public UILabel LeftTime;
	public UILabel VipCoinAmount;
	public UIButton BuyButton;
	public UIGrid Grid;
	public UIButton CloseButton;
	public UIButton DetailButton;
	public GameObject DetailBox;
	public UITexture PackageTexture;
	public int QuestID;
	
	public void OnCloseButtonClick()
	{
		DetailBox.SetActive(false);
	}

	public void OnDetailButtonClick()
	{
		DetailBox.SetActive(true);
	}
}

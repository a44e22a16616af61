/*
 * Holds inspector references for a confirmation box: a coin amount label, an OK button and a grid.
 */
using UnityEngine;


public class EventGiftBuyOKBox : MonoBehaviour
{
	public UILabel VipCoinAmount;
	public UIButton OKButton;
	public UIGrid Grid;
}

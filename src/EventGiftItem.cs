/*
 * Holds inspector references for one gift entry: a material button, an icon and an amount label.
 */
using UnityEngine;


public class EventGiftItem : MonoBehaviour
{
	public GemMatBtn MatBtn;
	public UITexture Icon;
	public UILabel Amount;
}

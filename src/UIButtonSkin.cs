/*
 * Serializable set of sprite names for a button's four visual states.
 */
using System;

[Serializable]
public class UIButtonSkin {
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
}

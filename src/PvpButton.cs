/*
 * Holds UI references for a PvP entry button, assigned in the Inspector, with no behavior.
 */
using UnityEngine;
using Game;

public class PvpButton: MonoBehaviour {
	public UITexture MainTexture;
	public UISprite TypeNameSprite;
	public UILabel Tip;
	public UILabel LimitTime;
	public GameObject Lock;
	public GameObject SmallHelper;
}

/*
 * Holds inspector-assigned references for a reward entry's label, coin visuals and icon anchor.
 */
using UnityEngine;
using Game;

public class DragRewardItem : MonoBehaviour {
	
	public UILabel InfoLabel;
	public UISprite coinSprite;
	public GameObject CoinObj;
	public GameObject IconPos;
	public UITexture CoinTexture;
}

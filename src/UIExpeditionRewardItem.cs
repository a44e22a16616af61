using UnityEngine;

using Game;

/// <summary>
/// Field holder for one reward entry; the window turns on the icon matching the reward type.
/// </summary>
public class UIExpeditionRewardItem : MonoBehaviour {

	public GameObject Icon;
	public GameObject SilverCoinIcon;
	public GameObject ExpeditionCoinIcon;
	public CardButton CardButton;
	public UILabel Amount;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

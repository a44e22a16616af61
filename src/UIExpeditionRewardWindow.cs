/*
 * Fills a reward window with rows cloned from RewardItemPref into a grid. The rows show either the
 * coins for a skipped stage or a list of bonus cards, and the window closes with a shrink tween.
 */
using UnityEngine;
using System.Collections.Generic;

using Game;

public class UIExpeditionRewardWindow : MonoBehaviour {

	public GameObject RewardItemPref;
	public UIGrid Grid;
	public UILabel Title;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Adds exactly two rows, silver then expedition coin. Each row is activated, shows only its
	/// coin icon, and shows the amount as "x" plus the value, e.g. "x500".
	/// </summary>
	public void SetJumpStageReward(int silverCoin, int expeditionCoin)
	{
		Title.text = CommonData.Instance.TranslatedString(8503010);

		GameObject silverObj = NGUITools.AddChild(Grid.gameObject, RewardItemPref);
		silverObj.SetActive(true);
		silverObj.GetComponent<UIExpeditionRewardItem>().Icon.SetActive(true);
		silverObj.GetComponent<UIExpeditionRewardItem>().SilverCoinIcon.SetActive(true);
		silverObj.GetComponent<UIExpeditionRewardItem>().Amount.text = "x" + silverCoin.ToString();
		
		GameObject expeditionObj = NGUITools.AddChild(Grid.gameObject, RewardItemPref);
		expeditionObj.SetActive(true);
		expeditionObj.GetComponent<UIExpeditionRewardItem>().Icon.SetActive(true);
		expeditionObj.GetComponent<UIExpeditionRewardItem>().ExpeditionCoinIcon.SetActive(true);
		expeditionObj.GetComponent<UIExpeditionRewardItem>().Amount.text = "x" + expeditionCoin.ToString();
		
		Grid.Reposition();
	}

	/// <summary>
	/// Each inner list is read as [id for GenerateDefaultCard, amount]; e.g. {1001, 3} shows a card
	/// button for a default card 1001 and "x3".
	/// </summary>
	public void SetBounusReward(List<List<int>> rewarList)
	{
		Title.text = CommonData.Instance.TranslatedString(8503016);

		foreach (List<int> m_bounus in rewarList)
		{
			GameObject item = NGUITools.AddChild(Grid.gameObject, RewardItemPref);

			Card card = MainUIGeneral.GenerateDefaultCard(m_bounus[0], false);
			item.SetActive(true);
			item.GetComponent<UIExpeditionRewardItem>().CardButton.gameObject.SetActive(true);
			item.GetComponent<UIExpeditionRewardItem>().CardButton.ShowNonLabelButton(card, string.Empty, false, 0);
			item.GetComponent<UIExpeditionRewardItem>().Amount.text = "x" + m_bounus[1];
		}

		// Repositioned after all rows are added so the grid lays out the new children.
		Grid.Reposition();
	}

	public void OnCloseClick()
	{
		TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
		// Destruction waits 0.35 s, just past the 0.3 s tween, so the shrink can finish.
		CDaemon.DelayCall(0.35f,()=>{Destroy(gameObject);});
	}
}

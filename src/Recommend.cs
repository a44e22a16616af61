using Game;
using UnityEngine;

/// <summary>
/// Popup of a Recommend activity: shows the activity's recommended cards (its m_Parameters) and,
/// when closed, goes on with the main page's queued popups. "Not today" hides it until the daily
/// reset (player/get_payoff) clears DailyShowRecommend again.
/// </summary>
public class Recommend : MonoBehaviour
{
	public GameObject CardGrid;

	public UIButton CloseBtn;

	public UIButton ToDayBtn;

	public UISprite OkorNo;

	/// <summary>
	/// Card info IDs to show; 0 marks an empty slot.
	/// </summary>
	public int[] cardsID;

	public static int DailyShowRecommend
	{
		get
		{
			// The key is per account, so each account keeps its own flag on a shared device.
			return PlayerPrefs.GetInt(string.Format("{0}_DailyShowRecommend", GameApp.Instance.SelfData.AccountID));
		}
		set
		{
			if (LoginPage.portalAccountId != 0)
			{
				PlayerPrefs.SetInt(string.Format("{0}_DailyShowRecommend", GameApp.Instance.SelfData.AccountID), value);
			}
		}
	}

	private void Start()
	{
		if (CardGrid != null && cardsID != null)
		{
			foreach (int id in cardsID)
			{
				if (id <= 0 || !CommonData.Instance.CardInfoTable.Data.ContainsKey(id))
				{
					continue;
				}
				CardButton cardButton = NGUITools.AddChild(CardGrid, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
				cardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(id));
			}
			if (CardGrid.GetComponent<UIGrid>() != null)
			{
				CardGrid.GetComponent<UIGrid>().Reposition();
			}
		}
		if (CloseBtn != null)
		{
			EventDelegate.Add(CloseBtn.onClick, OnClose);
		}
		if (ToDayBtn != null)
		{
			EventDelegate.Add(ToDayBtn.onClick, OnToDay);
		}
		if (OkorNo != null)
		{
			OkorNo.enabled = DailyShowRecommend == 1;
		}
	}

	private void OnToDay()
	{
		DailyShowRecommend = DailyShowRecommend == 1 ? 0 : 1;
		if (OkorNo != null)
		{
			OkorNo.enabled = DailyShowRecommend == 1;
		}
	}

	/// <summary>
	/// Hands over to the event gift popups; CheckPage destroys this object once the next page is up.
	/// </summary>
	private void OnClose()
	{
		Main.Instance.SetEventGiftList();
		Main.Instance.CheckPage(gameObject);
	}
}

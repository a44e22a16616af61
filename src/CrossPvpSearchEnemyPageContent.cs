/*
 * Shows the player's team and the opponent's team side by side while a cross-server PvP match is
 * being found. Initialize reads the label texts and both card lists from the page. It turns on the
 * decorative objects, writes each card's power and both team totals, and adds a card button for
 * each occupied slot. After a random wait it tells the page that the display has finished.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class CrossPvpSearchEnemyPageContent : MonoBehaviour
{
	[SerializeField]
	private UILabel[] playersLabel;
	[SerializeField]
	private UISprite[] playerCardSprite;
	[SerializeField]
	private UISprite[] opponentCardSprite;
	[SerializeField]
	private UILabel[] playerPowerLabel;
	[SerializeField]
	private UILabel[] opponentPowerLabel;
	[SerializeField]
	private GameObject[] activatedObjects;

	public void Initialize(CrossPvpSearchEnemyPage page)
	{
		// With no page nothing is drawn, and the finish flag is never set.
		if (page == null)
		{
			return;
		}
		SetActiveObjs();
		SetPlayersLabel(page.GetPlayersLabel());
		SetPowerLabel(page.GetPlayerTeam(), page.GetOpponentTeam());
		SetCardButtonList(page.GetPlayerTeam(), page.GetOpponentTeam());
		// The integer overload of Random.Range excludes its upper bound, so the delay passed to
		// DelayCall is 3, 4 or 5.
		CDaemon.DelayCall(Random.Range(3, 6), delegate
		{
			DisplayFinish(page);
		});
	}

	private void DisplayFinish(CrossPvpSearchEnemyPage page)
	{
		page.SetDisplayerFinish(true);
	}

	/// <summary>
	/// Needs at least three entries; the third appears 0.3 later than the first two.
	/// </summary>
	private void SetActiveObjs()
	{
		activatedObjects[0].SetActive(true);
		activatedObjects[1].SetActive(true);
		CDaemon.DelayCall(0.3f, delegate
		{
			activatedObjects[2].SetActive(true);
		});
	}

	private void SetPlayersLabel(string[] valueArray)
	{
		// valueArray is indexed by the label count, so it must have at least as many entries as
		// playersLabel.
		for (int i = 0; i < playersLabel.Length; i++)
		{
			playersLabel[i].text = valueArray[i];
		}
	}

	private void SetPowerLabel(List<Card> playerTeam, List<Card> opponentTeam)
	{
		// The last label in each array holds the team total written by SetTeamPower, so only
		// Length - 1 slots get a single card's power. With seven labels, slots 0 to 5 show cards
		// and slot 6 shows the sum. Each team list must have at least that many entries.
		for (int i = 0; i < playerPowerLabel.Length - 1; i++)
		{
			SetMemberPowerLabel(isPlayer: true, i, playerTeam[i]);
		}
		for (int j = 0; j < opponentPowerLabel.Length - 1; j++)
		{
			SetMemberPowerLabel(isPlayer: false, j, opponentTeam[j]);
		}
		SetTeamPower(playerTeam, opponentTeam);
	}

	private void SetMemberPowerLabel(bool isPlayer, int index, Card card)
	{
		if (isPlayer)
		{
			// Each side's power uses its own MilitarySaintLevel: the local player's here, the
			// opponent's below.
			playerPowerLabel[index].text = FightingFormula.CardPower(card, PlayerData.Instance.MilitarySaintLevel).ToString();
		}
		else
		{
			opponentPowerLabel[index].text = FightingFormula.CardPower(card, Pvp.opponent.militarySaintLevel).ToString();
		}
	}

	private void SetTeamPower(List<Card> playerTeam, List<Card> opponentTeam)
	{
		int playerTotal = 0;
		int opponentTotal = 0;
		// The totals sum every card in the list, including any beyond the labelled slots.
		for (int i = 0; i < playerTeam.Count; i++)
		{
			playerTotal += FightingFormula.CardPower(playerTeam[i], PlayerData.Instance.MilitarySaintLevel);
		}
		for (int j = 0; j < opponentTeam.Count; j++)
		{
			opponentTotal += FightingFormula.CardPower(opponentTeam[j], Pvp.opponent.militarySaintLevel);
		}
		playerPowerLabel[6].text = playerTotal.ToString();
		opponentPowerLabel[6].text = opponentTotal.ToString();
	}

	private void SetCardButtonList(List<Card> playerTeam, List<Card> opponentTeam)
	{
		// No buttons are made unless both sprite arrays are assigned.
		if (!(playerCardSprite == null) && !(opponentCardSprite == null))
		{
			for (int i = 0; i < playerCardSprite.Length; i++)
			{
				SetCardButton(isPlayer: true, i, playerTeam[i]);
			}
			for (int j = 0; j < opponentCardSprite.Length; j++)
			{
				SetCardButton(isPlayer: false, j, opponentTeam[j]);
			}
		}
	}

	private void SetCardButton(bool isPlayer, int index, Card card)
	{
		// A null card leaves that slot empty, as for an unfilled team position.
		if (card == null)
		{
			return;
		}
		// The button is added under the sprite's parent, beside the sprite rather than replacing
		// it.
		GameObject slotParent = (isPlayer ? playerCardSprite[index].transform.parent.gameObject : opponentCardSprite[index].transform.parent.gameObject);
		GameObject cardButtonObject = NGUITools.AddChild(slotParent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
		cardButtonObject.transform.localPosition = new Vector3(0f, 2.5f, 0f);
		CardButton cardButton = cardButtonObject.GetComponent<CardButton>();
		if (!(cardButton == null))
		{
			SetupCardButtonProperty(cardButton, card);
		}
	}

	private void SetupCardButtonProperty(CardButton cmpCardBtn, Card card)
	{
		CardButton.Property property = new CardButton.Property();
		property.card = card;
		property.enableState = CardEnable.Normal;
		property.sortType = SortType.Camp;
		property.isUsing = false;
		property.isLockShow = false;
		property.isBottomShow = false;
		cmpCardBtn.ShowCardButton(property, asyncLoad: false);
		cmpCardBtn.cardLV.gameObject.SetActive(true);
		cmpCardBtn.cardLVBackGround.gameObject.SetActive(true);
		// Turning off both the UIButton and its collider makes the card display-only, so it takes
		// no clicks.
		cmpCardBtn.GetComponent<UIButton>().enabled = false;
		cmpCardBtn.GetComponent<BoxCollider>().enabled = false;
	}
}

/*
 * Holds references to the widgets of one escort battle record row, which EscortBattleRecordPage
 * fills in.
 */
using UnityEngine;

public class EscortBattleRecordItem : MonoBehaviour
{
	public GameObject IconPos;

	public UILabel NameLabel;

	public UILabel PowerValueLabel;

	public UILabel BattleTimeLabel;

	public UILabel DamageRateLabel;

	public UILabel DamageRateValueLabel;

	public UILabel GetCoinLabel;

	public UILabel GetCoinValueLabel;

	public GameObject HPIcon;

	public GameObject CoinIcon;
}

using System.Collections.Generic;

/// <summary>
/// One reward of the PvP reward table (Table/BigPVP_Reward), also used as a plain reward bag by
/// pages that show what was just received. Up to five items, cards and the currencies.
/// </summary>
public class BigPvpRewardInfo
{
	public const int MAX_ITEM_NUM = 5;

	public int PvpClass;			// 段位
	public int RankMin;				// 名次或胜场下限
	public int RankMax;				// 名次上限, 0 为不限
	public int LoseScore;
	public int RouletteRankUID;		// 说明文字ID

	public int Coin;
	public int Gold;
	public int Exp;
	public int Ticket;
	public int ExpeditionCoin;
	public int MoneyMoneyCoin;
	public int OneByOneCoin;
	public int RealTimeCoin;
	public int GuildCoin;

	public int[] ItemID = new int[MAX_ITEM_NUM];
	public int[] ItemCount = new int[MAX_ITEM_NUM];

	public List<Game.Card> CardList;
}

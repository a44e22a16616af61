// Stands in for the game server's expedition floor bonus (pvp/buy_expedition_levelclear_bounes): a cleared floor's
// bonus bought for gold. Table/DeathPvpBuy row 100000 + floor names it (switch, MoreNum price row, three item and amount
// pairs, purchases allowed, -1 for no limit); the n-th purchase of a floor costs the price row's n-th value.
// Chosen: rows 100001-100018 (items 300901 x floor and 300902 x1, three purchases), MoreNum row 200007 (the first free, then 20 and 50).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// the floor bonuses bought in this run of the tower: floor -> purchases (the state's CountBuyBounes)
		public Dictionary<int, int> PvpExpeditionBonuses = new Dictionary<int, int>();
	}

	public sealed partial class Server
	{
		const int PvpBonusFirstId = 100000;

		int PvpExpeditionBonusCount(Player player, int floor)
		{
			int bought;
			player.PvpExpeditionBonuses.TryGetValue(floor, out bought);
			return bought;
		}

		// The reply's price is the gold taken; its reward, JSON text, the cards given (an item with the amount given),
		// which PvpRankBattle.BuyExpeditionBounus reads. A refusal answers an empty reward, which the client takes as
		// a failure.
		[Route("pvp/buy_expedition_levelclear_bounes")]
		JsonNode PvpExpeditionBuyBonus(JsonObject data, Player player, Session session)
		{
			int floor = (int)Long(data, "floor");
			int[] row = PvpTableRow("DeathPvpBuy", PvpBonusFirstId + floor);
			int bought = PvpExpeditionBonusCount(player, floor);
			string refusal = null;
			int price = 0;
			if (row == null || row[1] != 1 || floor > player.PvpExpeditionCleared)
				refusal = "no bonus on this floor";
			else if (row[9] != -1 && bought >= row[9])
				refusal = "no purchases left on this floor";
			else
			{
				int[] prices = PvpTableRow("MoreNum", row[2]);
				price = prices == null ? 0 : prices[Math.Min(bought + 1, prices.Length - 1)];
				if (player.Gold < price)
					refusal = "not enough gold";
			}
			if (refusal != null)
				return new JsonObject { ["result"] = false, ["msg"] = refusal, ["price"] = 0, ["reward"] = "[]" };
			player.Gold -= price;
			player.PvpExpeditionBonuses[floor] = bought + 1;
			JsonArray cards = new JsonArray();
			for (int i = 3; i <= 7; i += 2)
			{
				if (row[i] == 0)
					continue;
				JsonObject card = CardJson(FindCard(player, GiveCard(player.Id, row[i], row[i + 1])));
				card["amount"] = row[i + 1];
				cards.Add(card);
			}
			return Ok(new JsonObject { ["price"] = price, ["reward"] = cards.ToJsonString() });
		}
	}
}

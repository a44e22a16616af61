// Stands in for the game server's further reward routes: the sign-in treasure chests (player/get_OnlineGiftTreasure),
// with the rules read from the client's tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// sign-in treasure chests taken, in order (OnlineGift_BOX slots 1..5 of the cycle)
		public int GiftTreasure;
	}

	public sealed partial class Server
	{
		// ---- sign-in treasure chests (Table/OnlineGift_BOX: id, three times type/id/amount, day) ----

		// id: 100000 + cycle * 100 + slot; a chest is taken in slot order once the sign-in days reach its day.
		// Reward types: 1 silver, 2 gold, 3 exp, 5 card.
		[Route("player/get_OnlineGiftTreasure")]
		JsonNode RwGiftTreasure(JsonObject data, Player player, Session session)
		{
			int id = (int)Long(data, "id");
			string[] box = EqRow("OnlineGift_BOX", id);
			if (box == null || id % 10 != player.GiftTreasure + 1)
				return new JsonObject { ["result"] = false, ["msg"] = "not the next chest" };
			if (player.GiftIndex + 1 < EqInt(box, 10))
				return new JsonObject { ["result"] = false, ["msg"] = "its day is not reached" };
			player.GiftTreasure++;
			JsonArray cards = new JsonArray();
			for (int i = 0; i < 3; i++)
			{
				int kind = EqInt(box, 1 + 3 * i), card = EqInt(box, 2 + 3 * i), amount = EqInt(box, 3 + 3 * i);
				if (kind == 1)
					player.Silver += amount;
				else if (kind == 2)
					player.Gold += amount;
				else if (kind == 3)
					player.Exp += amount;
				else if (kind == 5)
					cards.Add(EqNamedCard(EqCardById(player, GrantCard(player, card, amount))));
			}
			return new JsonObject { ["result"] = true, ["treasureIndex"] = player.GiftTreasure, ["detail"] = PlayerJson(player), ["cards"] = cards };
		}
	}
}

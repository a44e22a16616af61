/*
 * Requests gift bag contents from card/getGiftBagList and splits the response into cards and
 * non-card rewards. The request sends the gift bag id, amount, gift bag card id and hero card id.
 * The "cards" array becomes Card objects through MsgHelper.SerializeCard. The "nonCards" object is
 * mapped into nonCardss, a dictionary from a Quest.Reward kind to a list of amounts.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;
namespace Game
{
   public class GetGiftBagListMsg:WebMsg
    {
       public int m_giftBagID = 0;
       public int m_amount = 0;
       public string m_giftBagCardID = string.Empty;
       public int m_heroCardID = 0;
       public bool m_Result = false;
       /// <summary>
       /// Plain amounts get one-element lists, Pvp gets four elements and Escort two. Because
       /// entries go in through Dictionary.Add, each reward kind can appear at most once per
       /// instance.
       /// </summary>
       public Dictionary<Quest.Reward,List<int>> nonCardss = new Dictionary<Quest.Reward,List<int>>();
       public List<Card> cards;

       public GetGiftBagListMsg()
           : base("card/getGiftBagList", null) {
       }

       public override bool Serialize(GLib.GUtJsSerializer serializer)
       {
           if (serializer.WriteMode) {
               serializer.Serialize("giftBagID", ref m_giftBagID);
               serializer.Serialize("amount", ref m_amount);
               serializer.Serialize("giftBagCardID", ref m_giftBagCardID);
               serializer.Serialize("heroCardID",ref m_heroCardID);
           }
           else
           {
               serializer.Serialize("result", ref m_Result);

               JSONObject cardsJson = new JSONObject(JSONObject.Type.ARRAY);
               serializer.Serialize("cards", ref cardsJson);

               // One reader is reused by swapping its JsonData for each element. Cards that
               // SerializeCard returns as null are dropped, so cards can be shorter than the JSON
               // array.
               cards = new List<Card>(cardsJson.list.Count);
               GUtJsSerializeRead reader = new GUtJsSerializeRead();
               foreach (JSONObject one in cardsJson.list)
               {
                   reader.JsonData = one;
                   Card card = MsgHelper.SerializeCard(reader);
                   if (card != null)
                   {
                       cards.Add(card);
                   }
               }

               JSONObject nonCards = new JSONObject(JSONObject.Type.OBJECT);
               serializer.Serialize("nonCards",ref nonCards);
               //加入 银币
               List<int> query = new List<int>();
               // Plain amounts are added only when non-zero, so a reward kind missing from
               // nonCardss means zero.
               if(nonCards.GetField("addSilver").l != 0)
               {
                   query.Add((int)nonCards.GetField("addSilver").l);
                   nonCardss.Add(Quest.Reward.Silver,query);
               }

               // A fresh list is needed for each reward kind because the dictionary stores the
               // list reference. Reusing one list would make every entry share and grow the same
               // values.
               query = new List<int>();
               //加入 金币
               if(nonCards.GetField("addGold").l != 0)
               {
                   query.Add((int)nonCards.GetField("addGold").l);
                   nonCardss.Add(Quest.Reward.Gold, query);
               }

               //加入 经验
               query = new List<int>();
               if (nonCards.GetField("addExp").l != 0)
               {
                   query.Add((int)nonCards.GetField("addExp").l);
                   nonCardss.Add(Quest.Reward.Exp, query);
               }
                //加入 体力
               query = new List<int>();
               if (nonCards.GetField("addTicket").l != 0)
               {
                   query.Add((int)nonCards.GetField("addTicket").l);
                   nonCardss.Add(Quest.Reward.Ticket,new List<int>(query));
               }

               //pvp点数
               query = new List<int>();
               // The Pvp entry always has four values in a fixed order: RankBattle, Expedition,
               // Money, Realtime, with 0 for any missing key. For example,
               // {"RankBattle":5,"Money":2} gives [5, 0, 2, 0]. The entry is added whenever
               // "addPvpPoint" exists, even if all four values are 0.
               if(nonCards.GetField("addPvpPoint") != null)
               {
                   JSONObject j = nonCards.GetField("addPvpPoint");
                   if(j.GetField("RankBattle") != null)
                   {
                       query.Add((int)j.GetField("RankBattle").l);
                   }
                   else
                   {
                       query.Add(0);
                   }

                   if (j.GetField("Expedition") != null)
                   {
                       query.Add((int)j.GetField("Expedition").l);
                   }
                   else
                   {
                       query.Add(0);
                   }

                   if (j.GetField("Money") != null)
                   {
                       query.Add((int)j.GetField("Money").l);
                   }
                   else
                   {
                       query.Add(0);
                   }

                   if (j.GetField("Realtime") != null)
                   {
                       query.Add((int)j.GetField("Realtime").l);
                   }
                   else
                   {
                       query.Add(0);
                   }
                   if(query.Count > 0)
                       nonCardss.Add(Quest.Reward.Pvp,query);
               }

               //帮派点数
               query = new List<int>();
               if(nonCards.GetField("addGuildPoint").l != 0)
               {
                   query.Add((int)nonCards.GetField("addGuildPoint").l);
                   nonCardss.Add(Quest.Reward.Guild,query);
               }

               //押镖
               query = new List<int>();
               // Escort follows the same rule with two values, Silver then Gold; for example,
               // {"Gold":3} gives [0, 3].
               if (nonCards.GetField("addEscortPoint") != null)
               {
                   JSONObject j = nonCards.GetField("addEscortPoint");
                   if (j.GetField("Silver") != null)
                   {
                       query.Add((int)j.GetField("Silver").l);
                   }
                   else
                   {
                       query.Add(0);
                   }

                   if (j.GetField("Gold") != null)
                   {
                       query.Add((int)j.GetField("Gold").l);
                   }
                   else
                   {
                       query.Add(0);
                   }

                   if (query.Count > 0)
                       nonCardss.Add(Quest.Reward.Escort, query);
               }
               

           }

           return true;
       }
    }
}

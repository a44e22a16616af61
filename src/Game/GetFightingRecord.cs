/*
 * Requests the recorded frames of a fight and unpacks the reply into four lists. In write mode
 * Serialize sends the round, rule, pvp round, both player ids and the lock time. In read mode it
 * reads the result, the compressed frame_all text and two exception strings. Only when both
 * exception strings are empty is the text decompressed, parsed as JSON and split into the player's
 * and the opponent's action and data lists, with the rate, last and dead header values alongside.
 */
using System;
using System.Collections.Generic;
using GLib;
using Game.FightingRecord;
using UnityEngine;

namespace Game
{
    public class GetFightingRecord : WebMsg
    {
        public GetFightingRecord() : base("record/get_fighting_record_frames") {}

        public int m_round;
        public int m_rule;
        public int m_pvpRound;
        public long m_player_id;
        public long m_opponent_id;
        public string m_lTime = string.Empty;
        public string frame_all = string.Empty;
        public bool m_Result;
        public string m_frame_all;
        public bool m_dead;
        /// <summary>
        /// These stay at -1 unless a reply with no exception text is parsed.
        /// </summary>
        public int m_rate = -1;
        public int m_last = -1;

        /// <summary>
        /// The four lists are only appended to, never cleared here, so reading a second reply into
        /// the same object adds its frames after the first reply's frames.
        /// </summary>
        public List<RecordAction> m_frame_action = new List<RecordAction>();
        public List<RecordData> m_frame_data = new List<RecordData>();
        public List<RecordAction> m_frame_opp_action = new List<RecordAction>();
        public List<RecordData> m_frame_opp_data = new List<RecordData>();

        public string m_gameexception = string.Empty;

        public string m_exception = string.Empty;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("round", ref m_round);
                serializer.Serialize("type", ref m_rule);
                serializer.Serialize("pvp_round", ref m_pvpRound);
                serializer.Serialize("player_id", ref m_player_id);
                serializer.Serialize("opponent_id", ref m_opponent_id);
                serializer.Serialize("lock_time", ref m_lTime);
            }
            else
            {
                serializer.Serialize("result", ref m_Result);
                serializer.Serialize("frame_all", ref m_frame_all);
                serializer.Serialize("gameExc", ref m_gameexception);
                serializer.Serialize("exception", ref m_exception);
                // If either exception text is non-empty, all frame parsing is skipped, leaving the
                // lists empty and m_rate, m_last and m_dead at their initial values.
                if (m_gameexception == string.Empty && m_exception == string.Empty)
                {
                    // m_frame_all keeps the compressed text from the reply, while frame_all
                    // receives the decompressed JSON text that is parsed below.
                    frame_all = FightingRecordController.LZMADecompress(m_frame_all);
                    {
                        JSONObject jo = new JSONObject(frame_all, true);
                        GUtJsSerializeRead reader = new GUtJsSerializeRead(jo);
                        // One JSONObject is reused for the three header keys, and each value is
                        // copied out before the next Serialize call reads into it again.
                        JSONObject inner = new JSONObject();
                        reader.Serialize("f_rate", ref inner);
                        m_rate = (int)inner.l;
                        reader.Serialize("f_last", ref inner);
                        m_last = (int)inner.l;
                        reader.Serialize("f_dead", ref inner);
                        m_dead = inner.b;
                        Debug.LogWarning(string.Format("(Get)rate:{0}, last:{1}, dead:{2}", m_rate, m_last, m_dead));

                        // f_act is reused for all four arrays and is cleared before each reuse.
                        JSONObject f_act = new JSONObject(JSONObject.Type.ARRAY);
                        reader.Serialize("f_act", ref f_act);
                        // Each element's string is parsed with FromSavedString, and elements that
                        // yield null are dropped, so list order follows array order minus the
                        // skipped entries.
                        foreach (JSONObject val in f_act.list)
                        {
                            GUtJsSerializeRead actReader = new GUtJsSerializeRead(val);
                            RecordAction act = RecordAction.FromSavedString(actReader.JsonData.str);
                            if (act != null)
                            {
                                m_frame_action.Add(act);
                            }
                        }

                        f_act.Clear();
                        // The same pattern repeats for each array: f_data fills the player's
                        // RecordData list, then f_opp_act and f_opp_data fill the opponent's
                        // lists.
                        reader.Serialize("f_data", ref f_act);
                        foreach (JSONObject val in f_act.list)
                        {
                            GUtJsSerializeRead actReader = new GUtJsSerializeRead(val);
                            RecordData act = RecordData.FromSavedString(actReader.JsonData.str);
                            if (act != null)
                            {
                                m_frame_data.Add(act);
                            }
                        }

                        f_act.Clear();
                        reader.Serialize("f_opp_act", ref f_act);
                        foreach (JSONObject val in f_act.list)
                        {
                            GUtJsSerializeRead actReader = new GUtJsSerializeRead(val);
                            RecordAction act = RecordAction.FromSavedString(actReader.JsonData.str);
                            if (act != null)
                            {
                                m_frame_opp_action.Add(act);
                            }
                        }

                        f_act.Clear();
                        reader.Serialize("f_opp_data", ref f_act);
                        foreach (JSONObject val in f_act.list)
                        {
                            GUtJsSerializeRead actReader = new GUtJsSerializeRead(val);
                            RecordData act = RecordData.FromSavedString(actReader.JsonData.str);
                            if (act != null)
                            {
                                m_frame_opp_data.Add(act);
                            }
                        }
                    }
                }
            }
            // Returns true in both modes, including when an exception string stopped frame
            // parsing.
            return true;
        }
    }
}

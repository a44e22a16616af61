/*
 * Holds one skill row as base values plus growth series, and turns it into a SkillLvInfo for a
 * chosen level. Serialize reads a fixed 49-column layout, using ParseSeriesNum for each series
 * column. GetSkillLvInfo runs every base value that has a series through SeriesNumByLv and copies
 * the rest unchanged. Serialize must run before GetSkillLvInfo, since it creates m_Function and
 * the series.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public sealed class NewSkillLvInfo : GUtEntry
	{
        #region Members

        public int m_ID;
        public int m_Level;
        public int m_EnergyCost;
        public int m_CooldownTime;
        public int m_Type;
        public Function[] m_Function;
        public int m_Target;
        public int m_Cover;
        public int[] m_Codition;
        public int m_NameID;
        public int m_TipID1;
        public int m_TipID2;
        public int m_LvUpExp;
        public int m_FeedExp;
        public int m_Mat1ID;
        public int m_Mat1Amount;
        public int m_Mat2ID;
        public int m_Mat2Amount;
        public int m_MaxLv;
        public string m_PoseName = string.Empty;
        public SeriesNum m_sTipID2;
        public SeriesNum m_sLvUpExp;
        public SeriesNum m_sMat1ID;
        public SeriesNum m_sMat1Amount;
        public SeriesNum m_sMat2ID;
        public SeriesNum m_sMat2Amount;
        #endregion

        public NewSkillLvInfo()
		{
		}

        /// <summary>
        /// Piecewise growth: slope[i] is added per level for the next slopeCount[i] levels; the two
        /// lists always have the same length.
        /// </summary>
        public struct SeriesNum
        {
            public List<int> slope;
            public List<int> slopeCount;
        }

        public SeriesNum ParseSeriesNum(string input)
        {
            SeriesNum output;
            output = new SeriesNum();
            output.slope = new List<int>();
            output.slopeCount = new List<int>();
            // Values come in slope;count pairs, so "10;3;5;100" gives slope [10, 5] and slopeCount
            // [3, 100]; an odd trailing value is ignored, an empty string gives empty lists, and a
            // non-numeric value makes int.Parse throw.
            string[] ret = input.Split(';');
            for (int i = 0; i + 1 < ret.Length; i += 2)
            {
                output.slope.Add(int.Parse(ret[i]));
                output.slopeCount.Add(int.Parse(ret[i + 1]));
            }
            return output;
        }

        public int SeriesNumByLv(int initNum, SeriesNum srNum, int lv)
        {
            // Level 1 adds nothing, since growth counts only the levels above the first.
            lv--;
            for (int i = 0; i < srNum.slope.Count; i++)
            {
                // Trace with initNum 100, slope [10, 5], slopeCount [3, 100], lv 6: lv becomes 5,
                // the first segment adds 10 × 3 to reach 130 and leaves lv 2, the second adds 2 ×
                // 5, giving 140.
                if (lv <= srNum.slopeCount[i])
                {
                    initNum += lv * srNum.slope[i];
                    break;
                }
                // Past the total of all counts every segment is added in full and growth stops; an
                // empty series returns initNum.
                initNum += srNum.slope[i] * srNum.slopeCount[i];
                lv -= srNum.slopeCount[i];
            }
            return initNum;
        }

        /// <summary>
        /// One skill effect with three base parameters, each paired with its own growth series, and
        /// a string parameter whose initial value Serialize replaces.
        /// </summary>
        public class Function
        {
            public int id;
            public int[] parameter;
            public SeriesNum[] paraSeries;
            public string sParameter = "buff01";
        }

		public override void Serialize(string[] row)
		{
			// Columns 0–4 are ID, Level, EnergyCost, CooldownTime and Type; 5–28 are three
			// functions of eight columns each (id, three parameter and series pairs, string); then
			// 29 Target, 30 Cover, 31–32 Codition, 33 NameID, 34 TipID1, 35–36 TipID2 and its
			// series, 37 PoseName, 38–39 LvUpExp and series, 40 FeedExp, 41–48 the material values
			// with their series.
			int index = -1;

            m_ID = _ToInt32(row, ++index, 0);
            m_Level = _ToInt32(row, ++index, 0);
            m_EnergyCost = _ToInt32(row, ++index, 0);
            m_CooldownTime = _ToInt32(row, ++index, 0);
            m_Type = _ToInt32(row, ++index, 0);
            m_Function = new Function[3];
            for(int i=0;i<m_Function.Length;++i)
            {
                m_Function[i] = new Function();
                m_Function[i].id = _ToInt32(row, ++index, 0);
                m_Function[i].parameter = new int[3];
                m_Function[i].paraSeries = new SeriesNum[3];
                for(int j=0;j<m_Function[i].parameter.Length;++j)
                {
                    m_Function[i].parameter[j] = _ToInt32(row, ++index, 0);
                    // Series and string columns are read raw with row[++index], so a row shorter
                    // than this layout throws IndexOutOfRangeException at the first one past the
                    // end.
                    m_Function[i].paraSeries[j] = ParseSeriesNum(row[++index]);
                }
                m_Function[i].sParameter = row[++index];
            }
            m_Target = _ToInt32(row, ++index, 0);
            m_Cover = _ToInt32(row, ++index, 0);
            m_Codition = new int[2];
            for (int i = 0; i != m_Codition.Length; ++i)
            {
                m_Codition[i] = _ToInt32(row, ++index, 0);
            }
            m_NameID = _ToInt32(row, ++index, 0);
            m_TipID1 = _ToInt32(row, ++index, 0);
            m_TipID2 = _ToInt32(row, ++index, 0);
            m_sTipID2 = ParseSeriesNum(row[++index]);
            m_PoseName = row[++index];
            m_LvUpExp = _ToInt32(row, ++index, 0);
            m_sLvUpExp = ParseSeriesNum(row[++index]);
            m_FeedExp = _ToInt32(row, ++index, 0);
            m_Mat1ID = _ToInt32(row, ++index, 0);
            m_sMat1ID = ParseSeriesNum(row[++index]);
            m_Mat1Amount = _ToInt32(row, ++index, 0);
            m_sMat1Amount = ParseSeriesNum(row[++index]);
            m_Mat2ID = _ToInt32(row, ++index, 0);
            m_sMat2ID = ParseSeriesNum(row[++index]);
            m_Mat2Amount = _ToInt32(row, ++index, 0);
            m_sMat2Amount = ParseSeriesNum(row[++index]);
        }

        /// <summary>
        /// The lv argument only feeds SeriesNumByLv; m_Level, m_FeedExp, m_TipID1, m_NameID and the
        /// other plain fields are copied as loaded, and m_Codition goes into a new array.
        /// </summary>
        public SkillLvInfo GetSkillLvInfo(int lv)
        {
            SkillLvInfo ret = new SkillLvInfo();
            ret.m_ID = m_ID;
            ret.m_Level = m_Level;
            ret.m_EnergyCost = m_EnergyCost;
            ret.m_CooldownTime = m_CooldownTime;
            ret.m_Type = m_Type;
            ret.m_Function = new SkillLvInfo.Function[3];
            for (int i = 0; i < m_Function.Length; ++i)
            {
                ret.m_Function[i] = new SkillLvInfo.Function();
                ret.m_Function[i].id = m_Function[i].id;
                ret.m_Function[i].parameter = new int[3];
                for (int j = 0; j < m_Function[i].parameter.Length; ++j)
                {
                    ret.m_Function[i].parameter[j] = SeriesNumByLv(m_Function[i].parameter[j], m_Function[i].paraSeries[j], lv);
                }
                ret.m_Function[i].sParameter = m_Function[i].sParameter;
            }
            ret.m_Target = m_Target;
            ret.m_Cover = m_Cover;
            ret.m_Codition = new int[2];
            for (int i = 0; i != m_Codition.Length; ++i)
            {
                ret.m_Codition[i] = m_Codition[i];
            }
            ret.m_NameID = m_NameID;
            ret.m_TipID1 = m_TipID1;
            ret.m_TipID2 = SeriesNumByLv(m_TipID2, m_sTipID2, lv);
            ret.m_PoseName = m_PoseName;
            ret.m_LvUpExp = SeriesNumByLv(m_LvUpExp, m_sLvUpExp, lv);
            ret.m_FeedExp = m_FeedExp;
            ret.m_Mat1ID = SeriesNumByLv(m_Mat1ID, m_sMat1ID, lv);
            ret.m_Mat1Amount = SeriesNumByLv(m_Mat1Amount, m_sMat1Amount, lv);
            ret.m_Mat2ID = SeriesNumByLv(m_Mat2ID, m_sMat2ID, lv);
            ret.m_Mat2Amount = SeriesNumByLv(m_Mat2Amount, m_sMat2Amount, lv);
            return ret;
        }
    }
}

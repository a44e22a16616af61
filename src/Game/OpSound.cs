/*
 * Loads sound option rows into a map from integer ID to OpSound. OpSoundTable's _ParseData, set as
 * OnEntryUpdate, fills a new OpSound from each row with Serialize and stores it under its ID, and
 * GetOpSoundData returns that entry or null. Each OpSound carries a time, three sound track names
 * and an integer UI content value. Its properties wrap the fields one to one, and ToString prints
 * all six values.
 */
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Sound资源类,继承自GUtEntry
    /// </summary>
    public sealed class OpSound : GUtEntry
    {
        #region 类成员

        /// <summary>
        /// ID
        /// </summary>
        public int m_ID;

        /// <summary>
        /// 音效时间
        /// </summary>
        public float m_Time;

        /// <summary>
        /// 音效1
        /// </summary>
        public string m_Sounddtrack1;

        /// <summary>
        /// 音效2
        /// </summary>
        public string m_Sounddtrack2;
        
        /// <summary>
        /// 音效3
        /// </summary>
        public string m_Sounddtrack3;

        /// <summary>
        /// 显示文本
        /// </summary>
        public int m_UIcontent;

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public OpSound()
        {
            // The strings start empty rather than null, so an OpSound that was never serialized
            // has no null track names.
            m_Time = 0; ;
            m_Sounddtrack1 = m_Sounddtrack2 = m_Sounddtrack3 = string.Empty;
            m_ID = m_UIcontent = 0;
        }
        #endregion

        #region 属性
        /// <summary>
        /// ID属性
        /// </summary>
        public int ID
        {
            get { return this.m_ID; }
            set { this.m_ID = value; }
        }
        /// <summary>
        /// 音符关联动画属性
        /// </summary>
        public float SoundTime
        {
            get { return this.m_Time; }
            set { this.m_Time = value; }
        }
        /// <summary>
        /// 音效1属性
        /// </summary>
        public string Sounddtrack1
        {
            get { return this.m_Sounddtrack1; }
            set { this.m_Sounddtrack1 = value; }
        }
        /// <summary>
        /// 音效2属性
        /// </summary>
        public string Sounddtrack2
        {
            get { return this.m_Sounddtrack2; }
            set { this.m_Sounddtrack2 = value; }
        }
        /// <summary>
        /// 音效3属性
        /// </summary>
        public string Sounddtrack3
        {
            get { return this.m_Sounddtrack3; }
            set { this.m_Sounddtrack3 = value; }
        }
        /// <summary>
        /// 显示文本属性
        /// </summary>
        public int UIcontent
        {
            get { return this.m_UIcontent; }
            set { this.m_UIcontent = value; }
        }
        #endregion

        #region 类函数
        /// <summary>
        /// 解析一行数据
        /// </summary>
        /// <param name="row"></param>
        public override void Serialize(string[] row)
        {
            int col = -1;

            // Columns: 0 is the ID, 1 the time, 2 to 4 the track names taken raw, and 5 the UI
            // content. The raw reads throw when the row has fewer than five columns, and
            // _ParseData then swallows that exception.
            m_ID = _ToInt32(row, ++col, 0);
            m_Time = _ToFloat(row, ++col, 0.0f);
            m_Sounddtrack1 = row[++col];
            m_Sounddtrack2 = row[++col];
            m_Sounddtrack3 = row[++col];
            m_UIcontent = _ToInt32(row, ++col, 0);
        }

        public override string ToString()
        {
            // Prints the property values in column order; for example, ID 3 with time 2 starts as
            // "[OpSound : ID = 3 SoundTime = 2, ...".
            return string.Format("[OpSound : ID = {0} SoundTime = {1}, Sounddtrack1 = {2}, Sounddtrack2 = {3}, Sounddtrack3 = {4}, UIcontent = {5}]"
                , ID
                , SoundTime
                , Sounddtrack1
                , Sounddtrack2
                , Sounddtrack3
                , UIcontent
                );
        }

        #endregion
    }
    /// <summary>
    /// option音效表类，继承自GUtTable类
    /// </summary>
    public class OpSoundTable : GUtTable
    {
        #region 类成员
        /// <summary>
        /// 表的逻辑数据
        /// </summary>
        private Dictionary<int, OpSound> m_Data = new Dictionary<int, OpSound>();
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName"></param>
        public OpSoundTable(string fileName)
            : base(fileName)
        {
            // Each row is handled by _ParseData rather than by a _MakeEntry override.
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// 私有函数，解析数据
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool _ParseData(string[] row)
        {
            OpSound data = new OpSound();

            try

            {
                // Any exception from Serialize skips the map assignment below, so the row is
                // dropped without any log.
                data.Serialize(row);

                // Because this uses the indexer, the last row with a given ID wins.
                this.m_Data[data.ID] = data;
            }
            catch
            {

            }
            // Returns true whether or not the row parsed.
            return true;
        }

        /// <summary>
        /// 获得option音效数据
        /// </summary>
        /// <param name="infoID"></param>
        /// <returns></returns>
        public OpSound GetOpSoundData(int infoID)
        {
            // A missing ID gives null rather than an exception.
            return this.m_Data.ContainsKey(infoID) ? this.m_Data[infoID] : null;
        }

        /// <summary>
        /// 获得表的逻辑数据
        /// </summary>
        public Dictionary<int, OpSound> Data
        {
            get { return this.m_Data; }
            // Setting Data replaces the map that _ParseData fills, so rows parsed afterwards go
            // into the new map.
            set { this.m_Data = value; }
        }
    }
}

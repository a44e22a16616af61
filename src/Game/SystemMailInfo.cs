/*
 * Holds one system mail template row: an ID, a sender, a title, then up to twelve content format
 * strings indexed by attachment kind. Mail.UpdateText uses it to override a mail's sender and
 * title and to format its content.
 */
using System;

namespace Game
{
    public class SystemMailInfo: GUtEntry
    {
        /// <summary>
        /// 系统邮件Id
        /// </summary>
        public int m_ID;
        /// <summary>
        /// 发送者
        /// </summary>
        private string m_Sender = string.Empty;
        /// <summary>
        /// 邮件标题
        /// </summary>
        public string m_Title = string.Empty;
        /// <summary>
        /// 邮件内容格式 ( 目前支持 'DateTime', 'Card', 'Strength', 'Silver', 'Gold', 'Guild', 'PVP', 'Expedition', 'RealTime')
        /// </summary>
        public string[] m_Formats = new string[12];//格式种类

        public SystemMailInfo()
        {

        }

        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_Sender = row[++i];
            m_Title = row[++i];
            // Format columns start at index 3, and columns missing from a short row leave their
            // slots null. Example: a 5-cell row fills m_Formats[0] and m_Formats[1] from cells 3
            // and 4.
            for (int j = 1; j < 13; j++)
            {
                if (++i < row.Length)
                {
                    m_Formats[j - 1] = row[i];
                }
            }
        }

        public string Sender
        {
            get { return m_Sender; }
        }
        public string Title
        {
            get { return m_Title; }
        }

        public string ContentFormat(AttachmentKind kind)
        {
            if (kind == AttachmentKind.None)
            {
                return string.Empty;
            }
            // An attachment kind with value n maps to slot n - 1, so kind 1 reads the first format
            // column; None returns an empty string instead.
            return m_Formats[((int)kind) - 1];
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;

namespace GLib
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Returns the text from iStart up to, not including, the first cEnd. iEnd receives the
        /// index of that cEnd, or the length of the text when there is none, so the rest of the
        /// text is returned.
        /// </summary>
        public static string StringReadUntil(string sText, int iStart, char cEnd, ref int iEnd)
        {
            if (iStart >= sText.Length)
            {
                iEnd = sText.Length;
                return string.Empty;
            }

            int iFound = sText.IndexOf(cEnd, iStart);
            iEnd = (iFound < 0) ? sText.Length : iFound;
            return sText.Substring(iStart, iEnd - iStart);
        }

        /// <summary>
        /// Like StringReadUntil, but a cEnd preceded by a backslash does not end the text: the
        /// backslash is dropped and cEnd is kept, so 'it\'s' reads as it's.
        /// </summary>
        public static string StringReadUntilEx(string sText, int iStart, char cEnd, ref int iEnd)
        {
            StringBuilder sb = new StringBuilder();
            int i = iStart;

            while (i < sText.Length)
            {
                char c = sText[i];
                if (c == '\\' && i + 1 < sText.Length && sText[i + 1] == cEnd)
                {
                    sb.Append(cEnd);
                    i += 2;
                    continue;
                }

                if (c == cEnd)
                {
                    break;
                }

                sb.Append(c);
                ++i;
            }

            iEnd = i;
            return sb.ToString();
        }

        /// <summary>
        /// 按分隔符切分一行, 引号内的分隔符不切
        /// 
        /// Splits one line of a table into cells. A cell may be wrapped in double quotes so it can
        /// hold the separator; the wrapping quotes are removed. Inside quotes, \" stays as it is
        /// (the tables unescape it themselves) and "" stands for one quote. An empty line gives one
        /// empty cell, and a trailing separator gives a last empty cell.
        /// </summary>
        public static string[] StringSplit(string sLine, char cSeparator)
        {
            List<string> cells = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool bQuoted = false;

            if (sLine == null)
            {
                sLine = string.Empty;
            }

            for (int i = 0; i < sLine.Length; ++i)
            {
                char c = sLine[i];

                if (bQuoted)
                {
                    if (c == '\\' && i + 1 < sLine.Length && sLine[i + 1] == '"')
                    {
                        sb.Append("\\\"");
                        ++i;
                    }
                    else if (c == '"' && i + 1 < sLine.Length && sLine[i + 1] == '"')
                    {
                        sb.Append('"');
                        ++i;
                    }
                    else if (c == '"')
                    {
                        bQuoted = false;
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                else if (c == '"')
                {
                    bQuoted = true;
                }
                else if (c == cSeparator)
                {
                    cells.Add(sb.ToString());
                    sb.Length = 0;
                }
                else
                {
                    sb.Append(c);
                }
            }

            cells.Add(sb.ToString());
            return cells.ToArray();
        }
    }
}

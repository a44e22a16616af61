using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

/// <summary>
/// 数据表基类
/// 
/// Loads one comma-separated text table (Resources "Table/...") into entries.
/// 
/// Format: one row a line, lines end in "\r\n" (the fast-load paths of the tables cut a row's text
/// as [start, end - 2), so every line, the last one too, must end in CRLF). Cells are split at
/// commas; a cell wrapped in double quotes may hold commas, \" inside it is kept as written and ""
/// is one quote. The two characters \n in a cell become a line break. There is no header handling
/// here: every non-blank line is a row (a line made only of commas is blank), and the few tables
/// with a header row recognise it themselves.
/// 
/// How a row is used, in this order:
/// 1) OnEntryUpdate set: it gets the cells and does everything (returning false marks the load as
///    failed).
/// 2) Otherwise _MakeEntry(string key) is called with the first cell. Its default parses the key
///    as an integer and calls _MakeEntry(int key); a key that is not an integer skips the row. The
///    entry it returns gets Serialize(cells); null skips the row (a duplicate, or fast load).
/// While a row is handled, _iCurrentLine (0-based) and _iCurrentLineStart/_iCurrentLineEnd (the
/// offsets of the row and of the next line in the text) tell where it is, for RegLine and
/// fastParseRowKey. A row that throws is logged with its line and the load goes on, ending as
/// failed. OnComplete(ok) runs when the whole text is done; then isDone is true.
/// </summary>
public abstract class GUtTable
{
    public delegate bool FnUpdateEntry(string[] row);

    // 每行的处理函数
    public FnUpdateEntry OnEntryUpdate;
    // 读取完成
    public Action<bool> OnComplete;

    // 列数 (最宽的一行)
    public int m_iColumn;

    protected bool _fastLoad;
    protected int _iCurrentLine;
    protected int _iCurrentLineStart;
    protected int _iCurrentLineEnd;

    private string m_sFileName;
    private volatile bool m_bDone;
    // 快速读取时保留原文, 供延后生成实例
    private string m_sText;

    public GUtTable(string fileName)
    {
        m_sFileName = fileName;
    }

    public string FileName
    {
        get { return m_sFileName; }
    }

    public bool isDone
    {
        get { return m_bDone; }
        protected set { m_bDone = value; }
    }

    public virtual bool ParseText(string text)
    {
        isDone = false;
        bool bOK = _Parse(text);

        try
        {
            if (OnComplete != null)
            {
                OnComplete(bOK);
            }
        }
        finally
        {
            isDone = true;
        }

        return bOK;
    }

    /// <summary>
    /// Parses on a worker thread and returns at once; isDone turns true when the rows and
    /// OnComplete are done.
    /// </summary>
    public virtual void ParseTextAsync(string data)
    {
        isDone = false;

        Thread worker = new Thread(() =>
        {
            try
            {
                ParseText(data);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("Table {0}: {1}", m_sFileName, e));
                isDone = true;
            }
        });
        worker.IsBackground = true;
        worker.Start();
    }

    protected virtual GUtEntry _MakeEntry(int iKey)
    {
        return null;
    }

    protected virtual GUtEntry _MakeEntry(string sKey)
    {
        int iKey;
        if (!int.TryParse(sKey.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iKey))
        {
            return null;
        }

        return _MakeEntry(iKey);
    }

    protected int ReadInt32(string text, int defVal = 0)
    {
        int value;
        return (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) ? value : defVal;
    }

    /// <summary>
    /// 解析一行到实例
    /// 
    /// Splits one line of text and fills the entry with it; a blank line leaves the entry alone
    /// and gives false.
    /// </summary>
    protected bool parseLine(int iLine, string sLine, GUtEntry entry)
    {
        string[] row = _SplitRow(sLine);
        if (row == null)
        {
            return false;
        }

        try
        {
            entry.Serialize(row);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(string.Format("Table {0} line {1}: {2}", m_sFileName, iLine + 1, e));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fast load of a table whose key may have several rows: the key's first row is registered in
    /// the container, and dataEnd keeps the position of its last row so far, so the rows from the
    /// first to the last can be read back later (makeEntryListOne).
    /// </summary>
    protected bool fastParseRowKey<T>(int iKey, TableContainer<int, T> container, Dictionary<int, int[]> dataEnd)
    {
        container.RegLine(iKey, _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd);
        dataEnd[iKey] = new int[] { _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd };
        return true;
    }

    /// <summary>
    /// Builds one entry from the row registered at lineno = {line, start, end}.
    /// </summary>
    protected T makeEntryOne<T>(int iKey, int[] lineno) where T : GUtEntry, new()
    {
        T entry = new T();
        if (m_sText == null)
        {
            UnityEngine.Debug.LogError(string.Format("Table {0}: no text kept for key {1}", m_sFileName, iKey));
            return entry;
        }

        parseLine(lineno[0], _LineAt(lineno[1], lineno[2]), entry);
        return entry;
    }

    /// <summary>
    /// Builds the list of entries of a key from its first row (lineno) to its last (dataEnd[key]),
    /// in file order. Rows of other keys lying between them are skipped.
    /// </summary>
    protected List<T> makeEntryListOne<T>(int iKey, int[] lineno, TableContainer<int, List<T>> container, Dictionary<int, int[]> dataEnd) where T : GUtEntry, new()
    {
        List<T> list = new List<T>();
        if (m_sText == null)
        {
            UnityEngine.Debug.LogError(string.Format("Table {0}: no text kept for key {1}", m_sFileName, iKey));
            return list;
        }

        int[] last;
        if (!dataEnd.TryGetValue(iKey, out last))
        {
            last = lineno;
        }

        int iLine = lineno[0];
        int iPos = lineno[1];
        while (iPos < last[2])
        {
            int iNext = _NextLine(m_sText, iPos);
            string[] row = _SplitRow(_LineAt(iPos, iNext));
            int iRowKey;

            if (row != null && int.TryParse(row[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iRowKey) && iRowKey == iKey)
            {
                T entry = new T();
                try
                {
                    entry.Serialize(row);
                    list.Add(entry);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(string.Format("Table {0} line {1}: {2}", m_sFileName, iLine + 1, e));
                }
            }

            iPos = iNext;
            ++iLine;
        }

        return list;
    }

    private bool _Parse(string text)
    {
        m_iColumn = 0;
        m_sText = _fastLoad ? text : null;

        if (text == null)
        {
            return false;
        }

        bool bOK = true;
        int iPos = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
        int iLine = 0;

        while (iPos < text.Length)
        {
            int iNext = _NextLine(text, iPos);

            _iCurrentLine = iLine;
            _iCurrentLineStart = iPos;
            _iCurrentLineEnd = iNext;

            string[] row = _SplitRow(_LineOf(text, iPos, iNext));
            if (row != null)
            {
                m_iColumn = Math.Max(m_iColumn, row.Length);

                try
                {
                    if (OnEntryUpdate != null)
                    {
                        if (!OnEntryUpdate(row))
                        {
                            bOK = false;
                        }
                    }
                    else
                    {
                        GUtEntry entry = _MakeEntry(row[0]);
                        if (entry != null)
                        {
                            entry.Serialize(row);
                        }
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(string.Format("Table {0} line {1}: {2}", m_sFileName, iLine + 1, e));
                    bOK = false;
                }
            }

            iPos = iNext;
            ++iLine;
        }

        return bOK;
    }

    // 下一行的起点 (换行之后), 没有换行时为文本末尾
    private static int _NextLine(string text, int iPos)
    {
        int iNewLine = text.IndexOf('\n', iPos);
        return (iNewLine < 0) ? text.Length : iNewLine + 1;
    }

    // 一行的内容, 不含换行
    private static string _LineOf(string text, int iStart, int iNext)
    {
        int iEnd = Math.Min(iNext, text.Length);
        while (iEnd > iStart && (text[iEnd - 1] == '\n' || text[iEnd - 1] == '\r'))
        {
            --iEnd;
        }

        return text.Substring(iStart, iEnd - iStart);
    }

    private string _LineAt(int iStart, int iNext)
    {
        return _LineOf(m_sText, iStart, iNext);
    }

    // 空行 (或只有逗号的行) 返回null
    private static string[] _SplitRow(string sLine)
    {
        if (sLine.Trim().Trim(',').Length == 0)
        {
            return null;
        }

        string[] row = GLib.Utility.StringSplit(sLine, ',');
        for (int i = 0; i < row.Length; ++i)
        {
            if (row[i].IndexOf("\\n", StringComparison.Ordinal) >= 0)
            {
                row[i] = row[i].Replace("\\n", "\n");
            }
        }

        return row;
    }
}

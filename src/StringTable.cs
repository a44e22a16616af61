/*
 * Maps integer keys to display strings. The strings are stored at parse time, or, with
 * GameSettings.FastLoadTable, fetched from the source text on demand through registered line
 * offsets.
 */
using System;
using GLib;
using UnityEngine;

public class StringTable : GUtTable
{
    private bool _localResource;
    private TableContainer<int, string> m_Data = new TableContainer<int, string>();

    public StringTable(string fn, bool localResource = false) : base(fn)
    {
        if (GameSettings.FastLoadTable)
        {
            _fastLoad = true;
            _localResource = localResource;
            OnEntryUpdate = _FastParseRow;
            m_Data.MakeEntryFun = _queryEntry;
        }
        else
        {
            OnEntryUpdate = _ParseRow;
        }
    }

    public StringTable() : base(string.Empty)
    {
        OnEntryUpdate = _ParseRow;
    }

    public TableContainer<int, string> Data
    {
        get { return m_Data; }
    }

    /// <summary>
    /// Reloads the whole text, from Resources when local and from CommonData otherwise. It cuts the
    /// row from lineno[1] up to lineno[2] minus two characters, turns literal \n sequences into
    /// newlines and splits on commas. It returns the second field with escaped quotes restored.
    /// </summary>
    private string _queryEntry(int key, int[] lineno)
    {
        string data = string.Empty;
        if (_localResource)
        {
            data = (UnityEngine.Resources.Load(FileName) as UnityEngine.TextAsset).text;
        }
        else
        {
            data = CommonData.Instance.tabelAsset(FileName);
        }
        string kv = data.Substring(lineno[1], lineno[2] - lineno[1] - 2);
        string[] tokens = GLib.Utility.StringSplit(kv.Replace("\\n", "\n"), ',');
        return tokens[1].Replace("\\\"", "\"");
    }

    private bool _FastParseRow(string[] row)
    {
        m_Data.RegLine(int.Parse(row[0]), _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd);
        return true;
    }

    private bool _ParseRow(string[] row)
    {
        m_Data[int.Parse(row[0])] = row[1].Replace("\\\"", "\"");
        return true;
    }

    /// <summary>
    /// Missing keys return the key as text, e.g. 42 gives "42".
    /// </summary>
    public string GetString(int key)
    {
        return Data.ContainsKey(key) ? Data[key] : key.ToString();
    }
}

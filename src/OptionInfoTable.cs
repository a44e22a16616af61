/*
 * Builds a string-to-string map from column 0 to column 1 of each row, skipping rows whose key is
 * null or empty. A later row with the same key overwrites the earlier value.
 */
using System.Collections.Generic;

public class OptionInfoTable : GUtTable
{
    private Dictionary<string, string> m_Data = new Dictionary<string, string>();

    public OptionInfoTable(string fileName)
        : base(fileName)
    {
        OnEntryUpdate = _ParseInfo;
    }

    private bool _ParseInfo(string[] row)
    {
        if (!string.IsNullOrEmpty(row[0]))
        {
            this.m_Data[row[0]] = row[1];
        }
        return true;
    }

    public Dictionary<string, string> Data
    {
        get { return m_Data; }
    }
}

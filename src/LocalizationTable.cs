/*
 * Maps names to per-language strings. Each row's first cell is the key and its remaining cells are
 * the values. The first row keyed "Languges" instead sets the column order of language names,
 * which Mapping uses to choose a value.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationTable : GUtTable
{
    private Dictionary<string, string[]> allMappingData = new Dictionary<string, string[]>();
    public LocalizationTable(string fn)
        : base(fn)
    {
        OnEntryUpdate = _ParseRow;
    }

    public LocalizationTable()
        : base(string.Empty)
    {
        OnEntryUpdate = _ParseRow;
    }
    string[] languges;
    bool _ParseRow(string[] row)
    {
        // Only the first "Languges" row is taken as the header. Later rows with that key are
        // stored as ordinary mappings, and a row that repeats an earlier key replaces it.
        if (languges == null && row[0] == "Languges")
        {
            languges = new string[row.Length - 1];
            System.Array.Copy(row, 1, languges, 0, row.Length - 1);
        }
        else
        {
            var value = new string[row.Length - 1];
            System.Array.Copy(row, 1, value, 0, row.Length - 1);
            allMappingData[row[0]] = value;
        }
        return true;
    }
    public string Mapping(string languge, string name)
    {
        // The name is returned unchanged when the language is not in the header or the name has no
        // row. Example: with a header of [en, fr], Mapping("fr", key) returns the key's second
        // value.
        var index = FindIndex(languge);
        if (index == -1)
        {
            return name;
        }

        string[] value = null;
        if(allMappingData.TryGetValue(name, out value))
        {          
            return value[index];
        }
        return name;
        
    }

    public int FindIndex(string languge)
    {
        int index = -1;
        for (int i = 0; i < languges.Length; i++)
        {
            if (languges[i] == languge)
            {
                index = i;
                break;
            }
        }
        return index;
    }
}

/*
 * Loads hero tips by setting _ParseData as the base table's per-row callback. Each row becomes a
 * HeroTip stored in m_Data by general ID, and that ID is also appended to generalIDList in row
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroTipInfoTable : GUtTable
{
  private Dictionary<int, HeroTip> m_Data = new Dictionary<int, HeroTip>();
  private List<int> generalIDList = new List<int>();

  public HeroTipInfoTable(string fileName)
    : base(fileName)
  {
    this.OnEntryUpdate = new GUtTable.FnUpdateEntry(this._ParseData);
  }

  private bool _ParseData(string[] row)
  {
    try
    {
      // The tip is stored only after Serialize succeeds, so a failing row is logged and left out;
      // true is returned either way.
      HeroTip heroTip = new HeroTip();
      heroTip.Serialize(row);
      this.m_Data[heroTip.GeneralID] = heroTip;
      // A repeated ID replaces the earlier tip in m_Data but is appended to the list again.
      this.generalIDList.Add(heroTip.GeneralID);
    }
    catch
    {
      Debug.LogError("HeroTipTable Error " + string.Join(",", row), null);
    }
    return true;
  }

  public Dictionary<int, HeroTip> Data
  {
    get
    {
      return this.m_Data;
    }
    set
    {
      this.m_Data = value;
    }
  }

  public List<int> GeneralIDList
  {
    get
    {
      return this.generalIDList;
    }
  }
}

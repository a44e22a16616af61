/// <summary>
/// Holds one row that pairs a general ID with tip text. Serialize parses column 0 as the ID and
/// takes column 1 unchanged as the tip.
/// </summary>
public sealed class HeroTip : GUtEntry
{
  private int generalID;
  private string tip;

  public HeroTip()
  {
    this.generalID = 0;
    this.tip = string.Empty;
  }

  public int GeneralID
  {
    get
    {
      return this.generalID;
    }
    set
    {
      this.generalID = value;
    }
  }

  public string Tip
  {
    get
    {
      return this.tip;
    }
    set
    {
      this.tip = value;
    }
  }

  public override void Serialize(string[] row)
  {
    int column = -1;
    this.generalID = this._ToInt32(row, ++column, 0);
    this.tip = row[++column];
  }
}

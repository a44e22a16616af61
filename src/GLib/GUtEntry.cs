using System;
using System.Globalization;

/// <summary>
/// 数据表的一行
/// 
/// A row class of a GUtTable. The table splits each text line into cells and hands them to
/// Serialize, which reads them by column position with the _ToXxx helpers below.
/// </summary>
public abstract class GUtEntry
{
    public virtual void Serialize(string[] row)
    {
    }

    /// <summary>
    /// A missing column, an empty cell or text that is not a whole number gives defVal.
    /// </summary>
    protected int _ToInt32(string[] row, int col, int defVal = 0)
    {
        int value;
        string sCell = _Cell(row, col);
        if (sCell != null && int.TryParse(sCell, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }

        return defVal;
    }

    protected uint _ToUInt32(string[] row, int col, uint defVal = 0)
    {
        uint value;
        string sCell = _Cell(row, col);
        if (sCell != null && uint.TryParse(sCell, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }

        return defVal;
    }

    /// <summary>
    /// Cells are read with '.' as the decimal point whatever the machine's culture is.
    /// </summary>
    protected float _ToFloat(string[] row, int col, float defVal = 0.0f)
    {
        float value;
        string sCell = _Cell(row, col);
        if (sCell != null && float.TryParse(sCell, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }

        return defVal;
    }

    // 取出一格, 不存在或为空时返回null
    private static string _Cell(string[] row, int col)
    {
        if (row == null || col < 0 || col >= row.Length)
        {
            return null;
        }

        string sCell = row[col].Trim();
        return sCell.Length == 0 ? null : sCell;
    }
}

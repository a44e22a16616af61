/*
 * Holds one mastery row: grid row and column, level, set and skill links, point and silver costs,
 * a numeric name and an icon name, which Serialize reads in that column order. While each row is
 * read, it also updates the shared MasteriesTable in CommonData.Instance. It raises totalRow to
 * the largest row number seen and records each distinct ID / 100 in itemSeries, so those values
 * are complete only after the whole table has loaded.
 */
using System;
using UnityEngine;

public class Masteries : GUtEntry
{
    int m_ID;
    int m_Type;
    int m_Row;
    int m_Column;
    int m_LV;
    int m_SetType;
    int m_Set_01;
    int m_Set_02;
    int m_Set_03;
    int m_Skill_01;
    int m_Skill_LV;
    int m_PointCost;
    int m_SilverCost;
    int m_Name;
    string m_iconName;
    public Masteries()
    {
        m_ID=m_Type=m_Row=m_Column=m_LV=m_SetType=m_Set_01=m_Set_02=m_Set_03=m_Skill_01=m_Skill_LV=m_PointCost=m_SilverCost=m_Name= 0;
        m_iconName = string.Empty;
    }
    public int ID 
    {
        get { return m_ID; }
        set { m_ID = value; }
    }
    public int Type
    {
        get { return m_Type; }
        set { m_Type = value; }
    }
    public int Row
    {
        get { return m_Row; }
        set { m_Row = value; }
    }
    public int Column
    {
        get { return m_Column; }
        set { m_Column = value; }
    }
    public int LV
    {
        get { return m_LV; }
        set { m_LV = value; }
    }
    public int SetType
    {
        get { return m_SetType; }
        set { m_SetType = value; }
    }
    public int Set_01
    {
        get { return m_Set_01; }
        set { m_Set_01 = value; }
    }
    public int Set_02
    {
        get { return m_Set_02; }
        set { m_Set_02 = value; }
    }
    public int Set_03
    {
        get { return m_Set_03; }
        set { m_Set_03 = value; }
    }
    public int Skill_01
    {
        get { return m_Skill_01; }
        set { m_Skill_01 = value; }
    }
    public int Skill_LV
    {
        get { return m_Skill_LV; }
        set { m_Skill_LV = value; }
    }
    public int PointCost
    {
        get { return m_PointCost; }
        set { m_PointCost = value; }
    }
    public int SilverCost
    {
        get { return m_SilverCost; }
        set { m_SilverCost = value; }
    }
    public int Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }
    public string iconName
    {
        get { return m_iconName; }
        set { m_iconName = value; }
    }
    /// <summary>
    /// The fifteen columns are read by position: fourteen integers go through _ToInt32 with a
    /// default of 0, then the icon name is read as raw text from index 14, which throws on a
    /// shorter row.
    /// </summary>
    public override void Serialize(string[] row)
    {
        int i = -1;
        m_ID = _ToInt32(row, ++i, 0);
        m_Type = _ToInt32(row, ++i, 0);
        m_Row = _ToInt32(row, ++i, 0);
        m_Column = _ToInt32(row, ++i, 0);
        m_LV = _ToInt32(row, ++i, 0);
        m_SetType = _ToInt32(row, ++i, 0);
        m_Set_01 = _ToInt32(row, ++i, 0);
        m_Set_02 = _ToInt32(row, ++i, 0);
        m_Set_03 = _ToInt32(row, ++i, 0);
        m_Skill_01 = _ToInt32(row, ++i, 0);
        m_Skill_LV = _ToInt32(row, ++i, 0);
        m_PointCost = _ToInt32(row, ++i, 0);
        m_SilverCost = _ToInt32(row, ++i, 0);
        m_Name = _ToInt32(row, ++i, 0);
        m_iconName = row[++i];

        // Because this reaches CommonData.Instance.MasteriesTable, that table must already be
        // assigned before rows are serialized. Series numbers are IDs divided by 100 with integer
        // truncation: IDs 10101 and 10102 both give series 101, which is added only once.
        if(m_Row>CommonData.Instance.MasteriesTable.totalRow)
            CommonData.Instance.MasteriesTable.totalRow = m_Row;
        if (!CommonData.Instance.MasteriesTable.itemSeries.Contains(m_ID / 100))
            CommonData.Instance.MasteriesTable.itemSeries.Add(m_ID / 100);
    }
    int ReadInt32(string text, int defVal)
    {
        int value;
        return int.TryParse(text, out value) ? value : defVal;
    }
    public override string ToString()
    {
        // Produces debug text for the row; iconName is not included.
        return string.Format("[ Masteries: " +
                             "ID={0}, " +
                             "Type={1}, " +
                             "Row={2}, " +
                             "Column={3}, " +
                             "LV={4}, " +
                             "SetType ={5}, " +
                             "Set_01={6}, " +
                             "Set_02={7}, " +
                             "Set_03={8}, " +
                             "Skill_01={9}, " +
                             "Skill_LV={10}, " +
                             "PointCost={11}, " +
                             "SilverCost={12}, " +
                             "Name={13} ]",ID,Type,Row,Column,LV,SetType,Set_01,Set_02,Set_03,Skill_01,Skill_LV,PointCost,SilverCost,Name);
    }
}

/*
 * Turns a cell-by-cell path held in m_InfoList into world waypoints in m_ResultList. Wherever a
 * straight run between two path cells crosses no obstacle, the cells in between are dropped. Init
 * must supply the grid data and both lists first. AdjustPath then rebuilds the jump ranges and
 * writes cell centres for the shortened path into the caller's result list. Finally it moves the
 * first and last waypoints onto the cell edges that face their neighbours and puts the given start
 * position in front. The direction helpers read row and column changes between consecutive path
 * cells, and _GetRectPosition maps a direction to an edge midpoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindAdjuster
{
    /// <summary>
    /// A half-open range [m_StInfoIndex, m_EdInfoIndex) of m_InfoList positions. The path jumps
    /// from the cell at the start straight to the cell at the end, skipping those between.
    /// </summary>
    private class CombineInfo
    {
        public int m_StInfoIndex;
        public int m_EdInfoIndex;
    }

    /// <summary>
    /// A side of a cell's Rect in world space: Left is xMin, Right is xMax, Bottom is yMin and Top
    /// is yMin + height, as _GetRectPosition uses them.
    /// </summary>
    private enum Direction
    {
        None = 0,
        Left,
        Top,
        Right,
        Bottom
    }

    public Vector3 m_StPoint = Vector3.zero;
    public Vector3 m_EdPoint = Vector3.zero;

    private PathFindData m_Data;
    private List<PathFindFindInfo> m_InfoList;
    private List<Vector3> m_ResultList;
    /// <summary>
    /// Ranges rebuilt by each _CalCombine call, appended in ascending order of start.
    /// </summary>
    private List<CombineInfo> m_CombineInfoList = new List<CombineInfo>();

    /// <summary>
    /// Returns the first range whose half-open span contains findInfoIndex, or null. A range's end
    /// index itself does not count as inside it.
    /// </summary>
    private CombineInfo _FindCombineInfo(int findInfoIndex)
    {
        CombineInfo res = null;
        foreach (CombineInfo info in m_CombineInfoList)
        {
            if (findInfoIndex >= info.m_StInfoIndex && findInfoIndex < info.m_EdInfoIndex)
            {
                res = info;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// For each start position, scans backwards from the far end for the farthest cell whose block
    /// of cells with the start holds no obstacle, with at least one cell skipped. A new range that
    /// starts inside the last kept one and reaches further cuts the last one down to end at the new
    /// start. One starting after the last end is appended. Any other range is dropped, including
    /// one inside the last range or starting exactly at its end. Example: [0,3) then [1,4) become
    /// [0,1),[1,4); then [2,5) gives [0,1),[1,2),[2,5).
    /// </summary>
    private void _CalCombine()
    {
        m_CombineInfoList.Clear();
        // Stops two short of the end because a range must skip at least one cell (end > start +
        // 1).
        for (int start = 0; start < m_InfoList.Count - 2; ++start)
        {
            CombineInfo info = null;
            for (int end = m_InfoList.Count - 1; end > start + 1; --end)
            {
                int iIdxStart = m_InfoList[start].m_Node.m_iIndexInList;
                int iIdxEnd = m_InfoList[end].m_Node.m_iIndexInList;
                // HaveObstacle checks the whole axis-aligned block of cells between the two
                // corners, so a clear result means every cell in that rectangle is walkable.
                if (!m_Data.HaveObstacle(m_Data.GetRow(iIdxStart), m_Data.GetCol(iIdxStart), m_Data.GetRow(iIdxEnd), m_Data.GetCol(iIdxEnd)))
                {
                    info = new CombineInfo();
                    info.m_StInfoIndex = start;
                    info.m_EdInfoIndex = end;
                    break;
                }
            }
            if (info == null)
            {
                continue;
            }
            if (m_CombineInfoList.Count == 0)
            {
                m_CombineInfoList.Add(info);
            }
            else
            {
                if (info.m_StInfoIndex < m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex
                    && info.m_EdInfoIndex > m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex)
                {
                    m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex = info.m_StInfoIndex;
                    m_CombineInfoList.Add(info);
                }
                else if (info.m_StInfoIndex > m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex)
                {
                    m_CombineInfoList.Add(info);
                }
            }
        }
    }

    /// <summary>
    /// Writes the centre of the first cell, then walks the path. Inside a range it emits the range
    /// end's centre and moves i so the loop's increment lands on that end; otherwise it emits the
    /// next cell's centre. With ranges [0,1),[1,2),[2,5) on six cells, the output is the centres of
    /// cells 0, 1, 2 and 5.
    /// </summary>
    private void _CalCombinedLineToResult()
    {
        m_ResultList.Clear();
        Vector3 point = Vector3.zero;
        Rect rc = m_InfoList[0].m_Node.m_Rect;
        point.x = rc.xMin + rc.width / 2;
        // Rect y is the world z axis here, so z comes from yMin and height; the point's y stays 0.
        point.z = rc.yMin + rc.height / 2;
        m_ResultList.Add(point);
        for (int i = 0; i < m_InfoList.Count - 1; ++i)
        {
            CombineInfo info = _FindCombineInfo(i);
            // if combine info not null, find combine end point
            if (info != null)
            {
                rc = m_InfoList[info.m_EdInfoIndex].m_Node.m_Rect;
                point.x = rc.xMin + rc.width / 2;
                point.z = rc.yMin + rc.height / 2;
                m_ResultList.Add(point);
                // Set to end - 1 because the loop's ++i moves i onto the end cell next.
                i = info.m_EdInfoIndex - 1;
            }
            else        // cal next point
            {
                rc = m_InfoList[i + 1].m_Node.m_Rect;
                point.x = rc.xMin + rc.width / 2;
                point.z = rc.yMin + rc.height / 2;
                m_ResultList.Add(point);
            }
        }
    }

    //返回回来路过的方向，在InfoList中，中infoIndex的位置
    private Direction _GetReturnPreviousDirectionInInfoList(int infoIndex)
    {
        // Gives the side of the cell at infoIndex that faces the previous path cell. Rows grow as
        // world x shrinks, so a previous cell with a larger row lies toward xMin and yields Left.
        // Columns grow as z shrinks, so a larger previous column yields Bottom. Returns None at
        // index 0 or when data is missing.
        if (m_Data == null || m_InfoList == null || m_InfoList.Count < 2)
        {
            return Direction.None;
        }
        if (infoIndex == 0)
        {
            return Direction.None;
        }
        PathFindFindInfo prev = m_InfoList[infoIndex - 1];
        PathFindFindInfo curr = m_InfoList[infoIndex];
        int iPrevRow = m_Data.GetRow(prev.m_Node.m_iIndexInList);
        int iPrevCol = m_Data.GetCol(prev.m_Node.m_iIndexInList);
        int iCurrRow = m_Data.GetRow(curr.m_Node.m_iIndexInList);
        int iCurrCol = m_Data.GetCol(curr.m_Node.m_iIndexInList);
        if (iPrevRow != iCurrRow)
        {
            return iPrevRow > iCurrRow ? Direction.Left : Direction.Right;
        }
        else
        {
            return iPrevCol > iCurrCol ? Direction.Bottom : Direction.Top;
        }
    }

    /// <summary>
    /// Mirror of the previous helper: gives the side of the cell at infoIndex that faces the next
    /// path cell. For example, a next cell with a smaller row lies toward xMax and gives Right.
    /// Returns None for the last index.
    /// </summary>
    private Direction _GetGoNextDirectionInInfoList(int infoIndex)
    {
        if (m_Data == null || m_InfoList == null || m_InfoList.Count < 2)
        {
            return Direction.None;
        }
        if (infoIndex == m_InfoList.Count - 1)
        {
            return Direction.None;
        }
        PathFindFindInfo curr = m_InfoList[infoIndex];
        PathFindFindInfo next = m_InfoList[infoIndex + 1];
        int iCurrRow = m_Data.GetRow(curr.m_Node.m_iIndexInList);
        int iCurrCol = m_Data.GetCol(curr.m_Node.m_iIndexInList);
        int iNextRow = m_Data.GetRow(next.m_Node.m_iIndexInList);
        int iNextCol = m_Data.GetCol(next.m_Node.m_iIndexInList);
        if (iNextRow != iCurrRow)
        {
            return iCurrRow > iNextRow ? Direction.Right : Direction.Left;
        }
        else
        {
            return iCurrCol > iNextCol ? Direction.Top : Direction.Bottom;
        }
    }

    /// <summary>
    /// Returns the midpoint of the chosen edge of the cell's Rect, or its centre for None, with y
    /// left at 0.
    /// </summary>
    private Vector3 _GetRectPosition(PathFindFindInfo findInfo, Direction dir)
    {
        Vector3 res = Vector3.zero;
        Rect rc = findInfo.m_Node.m_Rect;
        switch (dir)
        {
            case Direction.Left:
                res.x = rc.xMin;
                res.z = rc.yMin + rc.height / 2;
                break;
            case Direction.Top:
                res.x = rc.xMin + rc.width / 2;
                res.z = rc.yMin + rc.height;
                break;
            case Direction.Right:
                res.x = rc.xMax;
                res.z = rc.yMin + rc.height / 2;
                break;
            case Direction.Bottom:
                res.x = rc.xMin + rc.width / 2;
                res.z = rc.yMin;
                break;
            default:
                res.x = rc.xMin + rc.width / 2;
                res.z = rc.yMin + rc.height / 2;
                break;
        }
        return res;
    }

    /// <summary>
    /// Needs Init first and overwrites the caller's result list. For paths of three or more cells,
    /// the first and last waypoints move from cell centres to the edge midpoints facing the path,
    /// and st is inserted before them, so the list grows by one. Shorter paths keep plain cell
    /// centres and do not get st.
    /// </summary>
    public void AdjustPath(Vector3 st)
    {
        _CalCombine();
        _CalCombinedLineToResult();
        // Adjust first position and last position
        if (m_InfoList.Count > 2)
        {
            Direction goDir = _GetGoNextDirectionInInfoList(0);
            Direction returnDir = _GetReturnPreviousDirectionInInfoList(m_InfoList.Count - 1);
            if (goDir != Direction.None && returnDir != Direction.None)
            {
                Vector3 newStart = _GetRectPosition(m_InfoList[0], goDir);
                Vector3 newEnd = _GetRectPosition(m_InfoList[m_InfoList.Count - 1], returnDir);
                m_ResultList[0] = newStart;
                m_ResultList[m_ResultList.Count - 1] = newEnd;
                m_ResultList.Insert(0, st);
            }
        }
    }

    /// <summary>
    /// Stores the references it is given: AdjustPath reads list and writes into resList in place.
    /// </summary>
    public void Init(PathFindData data, List<PathFindFindInfo> list, List<Vector3> resList)
    {
        m_Data = data;
        m_InfoList = list;
        m_ResultList = resList;
    }
}

/*
 * Searches the PathFindData grid from a start cell to an end cell. Open records sit in a binary
 * heap keyed only by Manhattan distance to the target, with no path-length term. Each reached cell
 * gets one PathFindFindInfo pointing back to the record it was reached from, and the node's
 * a_check flag marks it as seen. A call pauses after 171 heap pops with IsExpandTooMuch set and
 * keeps its heap and records, so the next call continues the same search. On reaching the target
 * it follows the back links into m_ResultList, start first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Search record for one cell: m_ReturnInfo links to the record that reached it, and m_iDistance is
/// the heap key exposed through fValue.
/// </summary>
public class PathFindFindInfo : IfValue
{
    public PathFindFindInfo m_ReturnInfo;
    public PathFindNode m_Node;
    public int m_iDistance = 999999;

    public int fValue
    {
        set
        {
            this.m_iDistance = value;
        }
        get
        {
            return this.m_iDistance;
        }
    }
}

public class PathFindFinder
{
    /// <summary>
    /// Path from the start cell to the end cell, filled only when the target is reached; it stays
    /// empty after a fresh call that pauses or finds no way.
    /// </summary>
    public List<PathFindFindInfo> m_ResultList = new List<PathFindFindInfo>();

    private PathFindData m_Data;
    BinaryHeap<PathFindFindInfo> heap = new BinaryHeap<PathFindFindInfo>();
    private List<PathFindFindInfo> m_InfoList = new List<PathFindFindInfo>();

    /// <summary>
    /// Set when a call stops at the pop limit. While it is set, the next call skips reinitialising
    /// and resumes.
    /// </summary>
    private bool m_IsExpandTooMuch;

    public bool IsExpandTooMuch
    {
        get { return m_IsExpandTooMuch; }
        set { m_IsExpandTooMuch = value; }
    }

    /// <summary>
    /// Manhattan distance: (2,3) to (5,1) gives 3 + 2 = 5.
    /// </summary>
    private int _CalDistance(int row1, int col1, int row2, int col2)
    {
        int iDisRow = row1 > row2 ? row1 - row2 : row2 - row1;
        int iDisCol = col1 > col2 ? col1 - col2 : col2 - col1;
        return iDisRow + iDisCol;
    }

    /// <summary>
    /// Outlines the node's rect at y 0 in the scene view for time seconds.
    /// </summary>
    public void drawNode(PathFindNode node, Color color, float time = 1)
    {
        Vector3 st;
        Vector3 ed;
        st = new Vector3(node.m_Rect.x, 0, node.m_Rect.y);
        ed = new Vector3(node.m_Rect.xMax, 0, node.m_Rect.y);
        Debug.DrawLine(st, ed, color, time);
        st = new Vector3(node.m_Rect.xMax, 0, node.m_Rect.yMax);
        Debug.DrawLine(ed, st, color, time);
        ed = new Vector3(node.m_Rect.x, 0, node.m_Rect.yMax);
        Debug.DrawLine(st, ed, color, time);
        st = new Vector3(node.m_Rect.x, 0, node.m_Rect.y);;
        Debug.DrawLine(ed, st, color, time);
    }

    /// <summary>
    /// Returns without changes if data is missing, or if either end is off the grid or blocked.
    /// Nodes already carrying a_check are never queued, so a fresh search needs
    /// PathFindData.resetACheck first.
    /// </summary>
    public void FindByRowCol(int stRow, int stCol, int edRow, int edCol)
    {
        if (m_Data == null)
        {
            return;
        }
        PathFindNode pStartNode = m_Data.RowCol(stRow, stCol);
        PathFindNode pEndNode = m_Data.RowCol(edRow, edCol);
        if (pStartNode == null || pEndNode == null)
        {
            return;
        }
        if (pStartNode.m_bIsObstacle || pEndNode.m_bIsObstacle)
        {
            return;
        }

        // Fresh search: clears the heap, the records and the result, then seeds the start cell.
        if (!m_IsExpandTooMuch)
        {
            heap.clear();
            m_InfoList.Clear();
            m_ResultList.Clear();

            PathFindFindInfo sNodeInfo = new PathFindFindInfo();
            sNodeInfo.m_Node = pStartNode;
            sNodeInfo.m_ReturnInfo = null;
            sNodeInfo.m_iDistance = this._CalDistance(stRow, stCol, edRow, edCol);

            sNodeInfo.m_Node.a_check = true;
            heap.addNode(sNodeInfo);
            m_InfoList.Add(sNodeInfo);
        }
        int iLoopCount = 0;
        while (true)
        {
            // Because of the post-increment, counts 0 to 170 pass, so at most 171 pops happen per
            // call before it pauses with its state kept.
            if ((iLoopCount++) > 170)
            {
                m_IsExpandTooMuch = true;
                return;
            }
            PathFindFindInfo infoTopest = heap.popRoot();
            if (infoTopest == null)
            {
                heap.clear();
                m_InfoList.Clear();
                break;
            }

            if (infoTopest.m_Node.m_iIndexInList == m_Data.GetIndexByRowCol(edRow, edCol))
                break;

            foreach (PathFindNode n in infoTopest.m_Node.m_arLinkNodeList)
            { 
                // Cells are marked when first queued, so each cell gets at most one record, and
                // its back link comes from its first discovery.
                if (n.a_check == true)
                    continue;
                if (n.m_bIsObstacle)
                    continue;
 
                PathFindFindInfo nodeInfo = new PathFindFindInfo();
                nodeInfo.m_Node = n;
                nodeInfo.m_ReturnInfo = infoTopest;
                nodeInfo.m_iDistance = this._CalDistance(m_Data.GetRow(n.m_iIndexInList),
                                                         m_Data.GetCol(n.m_iIndexInList),
                                                         edRow,
                                                         edCol);
                nodeInfo.m_Node.a_check = true;
                heap.addNode(nodeInfo);
                m_InfoList.Add(nodeInfo);
            }
        }
        m_IsExpandTooMuch = false;
        if (m_InfoList.Count == 0)
        {
            Debug.Log("No way to target...");
            return;
        }
        else
        {
            PathFindFindInfo resultNodeInfo = null;
            foreach (PathFindFindInfo info in m_InfoList)
            {
                // The target's record was added when it was queued, so it is found by node index
                // among all records.
                if (info.m_Node.m_iIndexInList == pEndNode.m_iIndexInList)
                {
                    resultNodeInfo = info;
                    break;
                }
            }
            if (resultNodeInfo != null)
            {
                for (PathFindFindInfo info = resultNodeInfo; info != null; info = info.m_ReturnInfo)
                {
                    m_ResultList.Add(info);
                }
                // The chain runs from the end back to the start, so reversing it puts the start
                // first.
                m_ResultList.Reverse();
            }
        }
    }

    public void Init(PathFindData data)
    {
        m_Data = data;
    }
}

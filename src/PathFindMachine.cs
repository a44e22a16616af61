/*
 * Turns two world positions into a walking path over a grid of cells. FindPath maps both points to
 * a row and column, moves an end point that sits in an obstacle to the nearest free cell, and
 * rejects points that lie in different zones. It returns a straight two-point path when both
 * points share a cell or no obstacle lies between them. Only otherwise does it run the finder's
 * grid search and let the adjuster turn the cells into world points, left in m_ResList for
 * callers.
 */
using UnityEngine;
using System.Collections.Generic;

public enum PathFindState
{
    OK,
    NotInBound,
    ExpandTooMuch,
    PathNotExist,
    NoInit,
}

public class PathFindMachine
{
    // inner class
    private class DijkstraNode
    {
        public int row = 0;
        public int col = 0;
        public DijkstraNode(int x, int y) { row = x; col = y; }
    }

    // inner data
    private PathFindData m_Data = null;
    // compute row/col
    private int stRow, stCol;
    private int edRow, edCol;
    // compute position
    private Vector3 st = new Vector3();
    private Vector3 ed = new Vector3();
    public PathFindFinder m_Finder = new PathFindFinder();
    private PathFindAdjuster m_Adjuster = new PathFindAdjuster();
    public List<Vector3> m_ResList = new List<Vector3>();
    // store exit obstacle node, since it will search in the surrounding nodes
    private Dictionary<int, DijkstraNode> m_mapStoreDijkNode = new Dictionary<int, DijkstraNode>();
    private Queue<DijkstraNode> m_qDijkNode = new Queue<DijkstraNode>();


    private void _ClearResultList()
    {
        m_Finder.m_ResultList.Clear();
        m_ResList.Clear();
    }

    public void Init(PathFindData data)
    {
        m_Data = data;
        m_Finder.Init(data);
        // Both lists are passed as references, so the adjuster reads the cells the finder writes
        // and fills the same list that FindPath callers read.
        m_Adjuster.Init(data, m_Finder.m_ResultList, m_ResList);
    }

    private void _DirectlyStToEd(Vector3 st, Vector3 ed)
    {
        m_ResList.Clear();
        m_ResList.Add(st);
        m_ResList.Add(ed);
    }

    private PathFindState AStar()
    {
        m_Finder.FindByRowCol(stRow, stCol, edRow, edCol);
        if( m_Finder.IsExpandTooMuch )
            return PathFindState.ExpandTooMuch;
        if( m_Finder.m_ResultList.Count == 0 )
            return PathFindState.PathNotExist;
        // A result of only two cells is replaced by a straight line between the stored world
        // points, and the adjuster is skipped.
        if ( m_Finder.m_ResultList.Count == 2 )
        {
            _DirectlyStToEd( st, ed );
            return PathFindState.OK;
        }
        m_Adjuster.AdjustPath(st);
        return PathFindState.OK;
    }

    public PathFindState FindPath(Vector3 _st, Vector3 _ed)
    {
        // While the finder reports that it expanded too much, the next call ignores its arguments
        // and reruns the search with the rows, columns and points kept from the earlier call.
        if (m_Finder.IsExpandTooMuch)
            return AStar();
        st = _st;
        ed = _ed;
        if(m_Data == null)
            return PathFindState.NoInit;
        // From here on, every outcome starts from empty lists; the straight-line cases refill
        // m_ResList with two points.
        _ClearResultList();

        // compute row col
        stRow = m_Data.GetRowByPositionX( st.x );
        stCol = m_Data.GetColByPositionZ( st.z );
        edRow = m_Data.GetRowByPositionX( ed.x );
        edCol = m_Data.GetColByPositionZ( ed.z );
        if (stRow < 0 || stCol < 0 || edRow < 0 || edCol < 0)
            return PathFindState.NotInBound;

        PathFindNode stNode = m_Data.RowCol( stRow, stCol );
        PathFindNode edNode = m_Data.RowCol( edRow, edCol );
        // 起點或終點在障礙物 找最接近的取代
        if (stNode.m_bIsObstacle)
        {
            PathFindNode newNode = _FindNearNode(stRow, stCol);
            if( newNode != null )
            {
                if (newNode.m_bIsObstacle == false)
                {
                    // Centre of the nearest free cell: a rect with xMin 10 and width 2 gives x =
                    // 11. That centre replaces ed, and the call returns a straight path from st to
                    // it.
                    ed.x = newNode.m_Rect.xMin + newNode.m_Rect.width*0.5f;
                    ed.z = newNode.m_Rect.yMin + newNode.m_Rect.height*0.5f;

                    _DirectlyStToEd(st, ed);
                    return PathFindState.OK;
                }
            }
        }
        // 終點如果在障礙物的話，就改成終點的index
        if (edNode.m_bIsObstacle)
        {
            PathFindNode newNode = _FindNearNode(edRow, edCol);
            if (newNode != null && newNode.m_bIsObstacle == false)
            {
                // The end cell, its row and column, and the world end point all move to the free
                // cell so the search and the final list agree. If no free cell is found, the
                // obstacle cell is kept.
                edNode = newNode;
                edRow = m_Data.GetRow(edNode.m_iIndexInList);
                edCol = m_Data.GetCol(edNode.m_iIndexInList);
                ed.x = edNode.m_Rect.xMin + edNode.m_Rect.width * 0.5f;
                ed.z = edNode.m_Rect.yMin + edNode.m_Rect.height * 0.5f;
            }
        }
        // 如果起點/終點在於不同zone 直接錯誤
        if (stNode.zone != edNode.zone)
        {
            return PathFindState.PathNotExist;
        }
        // 起點終點在同一Cell 
        if (stRow == edRow && stCol == edCol)
        {
            _DirectlyStToEd(st, ed);
            return PathFindState.OK;
        }
        // 如果起點至終點間沒有障礙物，則不做演算直接走過去
        if( m_Data.HaveObstacle(stRow, stCol, edRow, edCol) == false )
        {
            _DirectlyStToEd(st, ed);
            return PathFindState.OK;
        }
        m_Data.resetACheck();
        return AStar();
    }

    public void DrawFinderPath(
        CameraLineMaker lineMaker,
        Color color
        )
    {
        if (lineMaker == null)
            return;
        // Draws one segment between the centres of each consecutive pair of raw finder cells. With
        // fewer than two cells, nothing is drawn.
        for (int i = 0; i < m_Finder.m_ResultList.Count - 1; ++i)
        {
            Vector3 st = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 ed = new Vector3(0.0f, 0.0f, 0.0f);
            Rect rectSt = m_Finder.m_ResultList[i].m_Node.m_Rect;
            Rect rectEd = m_Finder.m_ResultList[i + 1].m_Node.m_Rect;
            st.x = rectSt.xMin + rectSt.width / 2.0f;
            st.z = rectSt.yMin + rectSt.height / 2.0f;

            ed.x = rectEd.xMin + rectEd.width / 2.0f;
            ed.z = rectEd.yMin + rectEd.height / 2.0f;

            lineMaker.AddLine(st, ed, color);
        }
    }


    public void DrawResultPath(
        CameraLineMaker lineMaker,
        float height,
        Color color
        )
    {
        if (lineMaker == null)
            return;
        // Each segment is drawn twice, both times flattened to the given height: once in the scene
        // view for one second and once through the line maker.
        for (int i = 0; i < m_ResList.Count - 1; ++i)
        {
            Vector3 st = m_ResList[i];
            Vector3 ed = m_ResList[i + 1];
            st.y = height;
            ed.y = height;
            Debug.DrawLine(st, ed, color, 1);
            lineMaker.AddLine(st, ed, color);
        }
    }

    private PathFindNode _FindNearNode(int x, int y)
    {
        int checkCount = 0;
        PathFindNode reqNode = null;

        // Breadth-first search outward from the given cell through obstacle or missing cells. It
        // checks neighbours in the order col-1, row+1, col+1, row-1 and stops at the first free
        // one.
        m_qDijkNode.Enqueue(new DijkstraNode(x, y));

        while(true)
        {
            DijkstraNode parent = m_qDijkNode.Dequeue();
            // x, y-1
            if( _CheckDijNode( parent.row, parent.col-1 ) ) {
                reqNode = m_Data.RowCol( parent.row, parent.col-1 ); break;
            }

            // x+1, y
            if( _CheckDijNode( parent.row+1, parent.col ) ) {
                reqNode = m_Data.RowCol( parent.row+1, parent.col ); break;
            }

            // x, y+1
            if( _CheckDijNode( parent.row, parent.col+1 ) ) {
                reqNode = m_Data.RowCol( parent.row, parent.col+1 ); break;
            }

            // x-1, y
            if( _CheckDijNode( parent.row-1, parent.col ) ) {
                reqNode = m_Data.RowCol( parent.row-1, parent.col ); break;
            }

            // After 2000 expanded cells the search gives up, and the method returns null.
            if( ++checkCount > 2000 )
            {
                break;
            }
        }

        m_mapStoreDijkNode.Clear();
        m_qDijkNode.Clear();

        return reqNode;
    }

    private bool _CheckDijNode( int x, int y )
    {
        PathFindNode pathNode = m_Data.RowCol(x, y);
        // A missing or blocked cell is queued once for further expansion and reported as unusable.
        // Only an existing free cell ends the search.
        if( pathNode == null || pathNode.m_bIsObstacle )
        {
            if( m_mapStoreDijkNode.ContainsKey( x*100000 + y ) == false )
            {
                DijkstraNode node = new DijkstraNode(x, y);
                m_qDijkNode.Enqueue( node );
                m_mapStoreDijkNode.Add( x * 100000 + y, node );
            }
            return false;
        }
        return true;
    }
}

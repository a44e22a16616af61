/*
 * Holds the walkable grid used by the path finder: a flat list of nodes indexed by row + col *
 * SizeX, each linked to its four neighbours. Init builds it from a scanner's cell rects and
 * derives the world extent and cell size. It then blocks cells covered by rectangle, circle and
 * index obstacles and labels connected walkable areas as zones. World x maps to rows and world z
 * to columns in reverse order. The node flag m_check is scratch space for resetZone and randomPos,
 * while a_check is the finder's visited mark and only resetACheck clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PathFindData
{
    /// <summary>
    /// One node per cell; a node's m_iIndexInList equals its position here.
    /// </summary>
    private List<PathFindNode> m_arNodeList = new List<PathFindNode>();
    /// <summary>
    /// World size of one cell along x and z, taken from cell (0,0) and applied to every cell when
    /// mapping positions.
    /// </summary>
    private float m_NodePreSizeX;
    private float m_NodePreSizeZ;
    /// <summary>
    /// World extent of the whole grid, with its y standing for the z axis; filled by Init.
    /// </summary>
    private Rect m_RECT = new Rect();
    /// <summary>
    /// -1 until Init copies the scanner's dimensions.
    /// </summary>
    private int m_iSizeX = -1;
    private int m_iSizeY = -1;

    public int SizeX
    {
        get { return m_iSizeX; }
    }

    public int SizeY
    {
        get { return m_iSizeY; }
    }

    public void resetCheck()
    {
        for (int i = 0; i < m_arNodeList.Count; i++)
            m_arNodeList[i].m_check = false;
    }

    /// <summary>
    /// PathFindFinder sets these marks but never clears them, so this has to run before a fresh
    /// search, or cells seen earlier stay excluded.
    /// </summary>
    public void resetACheck()
    {
        for (int i = 0; i < m_arNodeList.Count; i++)
            m_arNodeList[i].a_check = false;
    }


    public int Size
    {
        get
        {
            return m_arNodeList.Count;
        }
    }

    /// <summary>
    /// Returns null for indices at or past the end of the list.
    /// </summary>
    public PathFindNode Index(int index)
    {
        if (index >= m_arNodeList.Count)
        {
            return null;
        }
        return m_arNodeList[index];
    }

    /// <summary>
    /// Computed as index % SizeX. With SizeX 4, index 9 gives row 1, and GetCol gives column 2.
    /// Out-of-range indices give -1.
    /// </summary>
    public int GetRow(int index)
    {
        if (index < 0 || index >= m_arNodeList.Count)
        {
            return -1;
        }
        return index % this.SizeX;
    }

    public int GetCol(int index)
    {
        if (index < 0 || index >= m_arNodeList.Count)
        {
            return -1;
        }
        return index / this.SizeX;
    }

    /// <summary>
    /// Rejects any row or column outside the grid with -1, so RowCol returns null instead of
    /// reading another node.
    /// </summary>
    public int GetIndexByRowCol(int row, int col)
    {
        if (row >= m_iSizeX || col >= m_iSizeY || row < 0 || col < 0)
        {
            return -1;
        }
        return m_iSizeX * col + row;
    }

    public PathFindNode RowCol(int row, int col)
    {
        int iFindIdx = GetIndexByRowCol(row, col);
        if (iFindIdx < 0)
        {
            return null;
        }
        return m_arNodeList[iFindIdx];
    }

    /// <summary>
    /// Rows run against world x, so row 0 is the cell at xMax. With xMin 0, cell width 1 and SizeX
    /// 10, x = 2.5 gives 10 - 1 - 2 = 7. Positions outside m_RECT return -1.
    /// </summary>
    public int GetRowByPositionX(float posX)
    {
        if (posX < m_RECT.xMin || posX > m_RECT.xMax)
        {
            return -1;
        }
        return m_iSizeX - 1 - (int)((posX - m_RECT.xMin) / m_NodePreSizeX);
    }

    /// <summary>
    /// Applies the same mapping along world z, measured from m_RECT.yMin and reversed so column 0
    /// sits at yMax.
    /// </summary>
    public int GetColByPositionZ(float posZ)
    {
        if (posZ < m_RECT.yMin || posZ > m_RECT.yMax)
        {
            return -1;
        }
        return m_iSizeY - 1 - (int)((posZ - m_RECT.yMin) / m_NodePreSizeZ);
    }

    /// <summary>
    /// Positions that fall outside the grid count as blocked.
    /// </summary>
    public bool CheckObstacle(Vector3 pos)
    {
        int i32Row = GetRowByPositionX(pos.x);
        int i32Col = GetColByPositionZ(pos.z);
        PathFindNode pNode = RowCol(i32Row, i32Col);
        if (null != pNode)
        {
            return pNode.m_bIsObstacle;
        }
        return true;
    }

    public void EnableObstacle(int row, int col, bool enable)
    {
        PathFindNode pNode = RowCol(row, col);
        if (pNode == null)
        {
            return;
        }
        pNode.m_bIsObstacle = enable;
    }

    /// <summary>
    /// Sets every cell in the inclusive rectangle between the two corners, given in any order.
    /// Cells off the grid, including -1 corners, are skipped.
    /// </summary>
    public void EnableObstacle(int row1, int col1, int row2, int col2, bool enable)
    {
        int iMinRow = row1 > row2 ? row2 : row1;
        int iMinCol = col1 > col2 ? col2 : col1;
        int iMaxRow = row1 > row2 ? row1 : row2;
        int iMaxCol = col1 > col2 ? col1 : col2;

        for (int col = iMinCol; col <= iMaxCol; ++col)
        {
            for (int row = iMinRow; row <= iMaxRow; ++row)
            {
                PathFindNode pNode = RowCol(row, col);
                if (pNode != null)
                    pNode.m_bIsObstacle = enable;
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one cell in the inclusive block between the corners is blocked.
    /// Missing cells are logged and treated as walkable.
    /// </summary>
    public bool HaveObstacle(int row1, int col1, int row2, int col2)
    {
        int iMinRow = row1 > row2 ? row2 : row1;
        int iMinCol = col1 > col2 ? col2 : col1;
        int iMaxRow = row1 > row2 ? row1 : row2;
        int iMaxCol = col1 > col2 ? col1 : col2;
        bool ret = false;
        for (int c = iMinCol; c <= iMaxCol; ++c)
        {
            for (int r = iMinRow; r <= iMaxRow; ++r)
            {
                PathFindNode pNode = RowCol(r, c);
                if (pNode != null)
                {
                    if (pNode.m_bIsObstacle == true)
                    {
                        ret = true;
                        break;
                    }
                }
                else
                {
                    Debug.Log("ERROR:HaveObstacle()");
                }
            }
            if (ret == true)
                break;
        }
        return ret;
    }

    /// <summary>
    /// Nodes must be created and linked before m_RECT and the cell size are read from the corner
    /// nodes. Those must be set before any obstacle is mapped to rows and columns. resetZone runs
    /// last so the zones reflect all obstacles. The corner lookups need both sizes above zero, or
    /// RowCol returns null.
    /// </summary>
    public void Init(PathFindGridScanner scanner)
    {
        if (scanner.SizeX < 0 || scanner.SizeY < 0)
        {
            Debug.Log("ERROR PathFindData::Init() param invaild");
        }

        m_iSizeX = scanner.SizeX;
        m_iSizeY = scanner.SizeY;

        //Create all node
        for (int i = 0; i < scanner.Size; ++i)
        {
            PathFindNode pNode = new PathFindNode();
            Rect rc = scanner.Index(i);
            pNode.m_Rect.x = rc.x;
            pNode.m_Rect.y = rc.y;
            pNode.m_Rect.width = rc.width;
            pNode.m_Rect.height = rc.height;
            pNode.m_iIndexInList = i;
            pNode.m_arLinkNodeList = new List<PathFindNode>();
            pNode.m_bIsObstacle = false;
            m_arNodeList.Add(pNode);
        }

        //Link all node
        for (int i = 0; i < m_arNodeList.Count; ++i)
        {
            // Takes row and column from the flat index. Neighbours are added in the order row-1,
            // col+1, row+1, col-1, skipping any that are off the grid.
            int r = m_arNodeList[i].m_iIndexInList % m_iSizeX;
            int c = m_arNodeList[i].m_iIndexInList / m_iSizeX;
            int iFindIdx = -1;
            // left
            if ((iFindIdx = GetIndexByRowCol(r - 1, c)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iFindIdx]);
            }
            // top
            if ((iFindIdx = GetIndexByRowCol(r, c + 1)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iFindIdx]);
            }
            // right
            if ((iFindIdx = GetIndexByRowCol(r + 1, c)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iFindIdx]);
            }
            // bottom
            if ((iFindIdx = GetIndexByRowCol(r, c - 1)) >= 0)
            {
                m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iFindIdx]);
            }
        }

        // find 4 edge node
        PathFindNode leftBottom = RowCol(0, 0);
        PathFindNode rightBottom = RowCol(m_iSizeX - 1, 0);
        PathFindNode leftTop = RowCol(0, m_iSizeY - 1);
        // Row SizeX-1 has the smallest x and column SizeY-1 the smallest z. So xMin and yMin come
        // from those corner cells, and the maxima come from cell (0,0).
        m_RECT.xMin = rightBottom.m_Rect.xMin;
        m_RECT.xMax = leftBottom.m_Rect.xMax;
        m_RECT.yMin = leftTop.m_Rect.yMin;
        m_RECT.yMax = leftBottom.m_Rect.yMax;
        m_NodePreSizeX = leftBottom.m_Rect.width;
        m_NodePreSizeZ = leftBottom.m_Rect.height;

        // Rectangle obstacles are treated as spanning z from yMin - height up to yMin, and x from
        // xMin to xMax. The lower x and z bounds are clamped into the grid before conversion.
        // EnableObstacle sorts the corners, so the reversed row order does not matter.
        for (int i = 0; i < scanner.m_arObstacleList.Count; i++)
        {
            int i32MinRow = GetRowByPositionX(Mathf.Min(Mathf.Max(scanner.m_arObstacleList[i].xMin, m_RECT.xMin), scanner.m_arObstacleList[i].xMax));
            int i32MinCol = GetColByPositionZ(scanner.m_arObstacleList[i].yMin);
            int i32MaxRow = GetRowByPositionX(scanner.m_arObstacleList[i].xMax);
            int i32MaxCol = GetColByPositionZ(Mathf.Min(Mathf.Max(scanner.m_arObstacleList[i].yMin + scanner.m_arObstacleList[i].height * -1f, m_RECT.yMin), scanner.m_arObstacleList[i].yMin));
            this.EnableObstacle(i32MinRow, i32MinCol, i32MaxRow, i32MaxCol, true);
        }

        for (int i = 0; i < scanner.m_arSphereObstacleList.Count; i++)
        {
            // Circle obstacles are stored as Vector3 with the centre in x and z and the radius in
            // y. The loops cover the cells of the circle's bounding box, and each cell is tested
            // at one point against the radius.
            float fRadius = scanner.m_arSphereObstacleList[i].y;
            int i32MinRow = GetRowByPositionX(scanner.m_arSphereObstacleList[i].x + fRadius);
            int i32MinCol = GetColByPositionZ(scanner.m_arSphereObstacleList[i].z + fRadius);
            int i32MaxRow = GetRowByPositionX(Mathf.Min(Mathf.Max(scanner.m_arSphereObstacleList[i].x - fRadius, m_RECT.xMin), scanner.m_arSphereObstacleList[i].x + fRadius));
            int i32MaxCol = GetColByPositionZ(Mathf.Min(Mathf.Max(scanner.m_arSphereObstacleList[i].z - fRadius, m_RECT.yMin), scanner.m_arSphereObstacleList[i].z + fRadius));

            Vector3 pos = new Vector3(scanner.m_arSphereObstacleList[i].x, 0, scanner.m_arSphereObstacleList[i].z);
            float radius = scanner.m_arSphereObstacleList[i].y;
            for (int r = i32MinRow; r <= i32MaxRow; ++r)
            {
                for (int c = i32MinCol; c <= i32MaxCol; ++c)
                {
                    PathFindNode pNode = RowCol(r, c);
                    if (pNode == null) continue;

                    // The test point starts at the cell centre. For a cell whose centre lies below
                    // the circle centre in x (or at or below it in z), the point moves to that
                    // cell's xMax (or yMax) edge, nearer the circle. Example: circle at x 5, z 0,
                    // radius 1, and a cell spanning x 3..4 and z -1..0. The point moves from (3.5,
                    // -0.5) to (4, 0), distance 1, so the cell is blocked.
                    float node_dx = pNode.m_Rect.xMin + pNode.m_Rect.width * 0.5f;
                    float node_dz = pNode.m_Rect.yMin + pNode.m_Rect.height * 0.5f;
                    //这里修正，以目前寻路节点和障碍物战场环境的区域合成的规则，node_dx node_dz一定是需要修正的
                    if (node_dx < pos.x)
                    {
                        node_dx = pNode.m_Rect.xMin + pNode.m_Rect.width;
                    }
                    if (node_dz <= pos.z)
                    {
                        node_dz = pNode.m_Rect.yMin + pNode.m_Rect.height;
                    }

                    Vector3 posNode = new Vector3(node_dx, 0, node_dz);
                    float distance = (pos - posNode).magnitude;
                    if (distance <= radius)
                    {
                        this.EnableObstacle(r, c, true);
                    }
                }
            }
        }

        for (int i = 0; i != scanner.m_arObstacleIndex.Count; ++i)
        {
            // Raw flat indices from the scanner are blocked directly.
            int idx = scanner.m_arObstacleIndex[i];
            int r = idx % m_iSizeX;
            int c = idx / m_iSizeX;
            this.EnableObstacle(r, c, true);
        }

        resetZone();
    }

    /// <summary>
    /// Picks a random walkable cell centre whose squared distance from pos lies in (sqrMin,
    /// sqrMax], so both bounds are squared. The first breadth-first pass walks only walkable cells
    /// connected to pos's cell. If that cell is blocked or the pass finds nothing, a second pass
    /// also walks through blocked cells but still collects only walkable ones. The starting cell is
    /// never a candidate. When nothing qualifies it returns the clamped pos; y is always kept.
    /// </summary>
    public Vector3 randomPos(Vector3 pos, float sqrMin, float sqrMax)
    {
        // Keeps pos strictly inside m_RECT so the lookups land on a cell; exactly at xMax or yMax
        // the formulas would give -1.
        pos.x = Mathf.Clamp(pos.x, m_RECT.xMin + 0.001f, m_RECT.xMax - 0.001f);
        pos.z = Mathf.Clamp(pos.z, m_RECT.yMin + 0.001f, m_RECT.yMax - 0.001f);

        int row = this.GetRowByPositionX(pos.x);
        int col = this.GetColByPositionZ(pos.z);
        PathFindNode current = this.RowCol(row, col);

        List<PathFindNode> results = new List<PathFindNode>();

        Vector2 distance;
        Vector2 pos2 = new Vector2(pos.x, pos.z);
        PathFindNode top;
        PathFindNode next;
        if (!current.m_bIsObstacle)
        {
            this.resetCheck();
            top = current;
            top.m_check = true;
            // Uses the shared queue field, which each pass leaves empty when it finishes.
            queue.Enqueue(top);
            while (queue.Count != 0)
            {
                top = queue.Dequeue();
                for (int i = 0; i < top.m_arLinkNodeList.Count; ++i)
                {
                    next = top.m_arLinkNodeList[i];
                    if (next.m_bIsObstacle)
                        continue;
                    if (next.m_check)
                        continue;
                    // The Rect's center.y is the world z coordinate.
                    distance = pos2 - next.m_Rect.center;
                    if (distance.sqrMagnitude > sqrMax)
                        continue;
                    next.m_check = true;
                    queue.Enqueue(next);
                    // Cells within sqrMax still expand the search even when they are too close to
                    // be collected.
                    if (distance.sqrMagnitude > sqrMin)
                        results.Add(next);
                }
            }
        }
        if (results.Count == 0)
        {
            this.resetCheck();
            top = current;
            top.m_check = true;
            queue.Enqueue(top);
            while (queue.Count != 0)
            {
                top = queue.Dequeue();
                for (int i = 0; i < top.m_arLinkNodeList.Count; ++i)
                {
                    next = top.m_arLinkNodeList[i];
                    if (next.m_check)
                        continue;
                    distance = pos2 - next.m_Rect.center;
                    if (distance.sqrMagnitude > sqrMax)
                        continue;
                    next.m_check = true;
                    queue.Enqueue(next);
                    if (next.m_bIsObstacle == false && distance.sqrMagnitude > sqrMin)
                        results.Add(next);
                }
            }
        }

        Vector3 random = pos;
        if (results.Count != 0)
        {
            // Random.Range with int bounds excludes the upper bound, so every result index can be
            // chosen.
            int cur = UnityEngine.Random.Range(0, results.Count);
            random.x = results[cur].m_Rect.center.x;
            random.z = results[cur].m_Rect.center.y;
        }
        return random;
    }

    /// <summary>
    /// Scratch queue for randomPos; resetZone uses its own local queue.
    /// </summary>
    Queue<PathFindNode> queue = new Queue<PathFindNode>();

    /// <summary>
    /// Labels connected walkable areas. Obstacles are pre-marked as checked, so they are never
    /// visited and keep zone -1. Each node still unchecked seeds a breadth-first flood that stamps
    /// the next zone number, starting at 1. Overwrites m_check on every node, and the outer scan
    /// restarts from index 0 for every zone.
    /// </summary>
    private void resetZone()
    {
        for (int i = 0; i < m_arNodeList.Count; i++)
        {
            m_arNodeList[i].m_check = m_arNodeList[i].m_bIsObstacle == true ? true : false;
            m_arNodeList[i].zone = -1;
        }
        int cur_zone = 0;
        PathFindNode top = null;
        Queue<PathFindNode> queue = new Queue<PathFindNode>();
        while (true)
        {
            top = null;
            for (int i = 0; i < m_arNodeList.Count; i++)
                if (m_arNodeList[i].m_check == false)
                {
                    top = m_arNodeList[i];
                    break;
                }
            if (top != null)
                ++cur_zone;
            else
                break;
            top.m_check = true;
            queue.Enqueue(top);
            while (queue.Count > 0)
            {
                top = queue.Dequeue();
                top.zone = cur_zone;
                for (int j = 0; j < top.m_arLinkNodeList.Count; j++)
                {
                    if (top.m_arLinkNodeList[j].m_check == false)
                    {
                        top.m_arLinkNodeList[j].m_check = true;
                        queue.Enqueue(top.m_arLinkNodeList[j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the four edges of an axis-aligned rectangle at the given height, with top and bottom
    /// used as z values.
    /// </summary>
    private void _DrawRect(CameraLineMaker lineMaker, float left, float top, float right, float bottom, float height, Color color)
    {
        if (lineMaker == null)
            return;
        Vector3 st = Vector3.zero;
        Vector3 ed = Vector3.zero;

        //Top
        st.x = left;
        st.y = height;
        st.z = top;

        ed.x = right;
        ed.y = height;
        ed.z = top;

        lineMaker.AddLine(st, ed, color);

        //Right
        st.x = right;
        st.y = height;
        st.z = top;

        ed.x = right;
        ed.y = height;
        ed.z = bottom;

        lineMaker.AddLine(st, ed, color);

        //Bottom
        st.x = right;
        st.y = height;
        st.z = bottom;

        ed.x = left;
        ed.y = height;
        ed.z = bottom;

        lineMaker.AddLine(st, ed, color);

        //Left
        st.x = left;
        st.y = height;
        st.z = bottom;

        ed.x = left;
        ed.y = height;
        ed.z = top;

        lineMaker.AddLine(st, ed, color);
    }

    //绘制单个的遮罩
    public void DrawGrid(CameraLineMaker lineMaker, float height, Color color)
    {
        // Outlines every node's own Rect one by one.
        if (lineMaker == null)
            return;
        for (int i = 0; i < this.Size; ++i)
        {
            Rect rc = this.Index(i).m_Rect;
            _DrawRect(lineMaker, rc.xMin, rc.yMin, rc.xMax, rc.yMax, height, color);
        }
    }

    //绘制整个的遮罩
    public void DrawGrid(CameraLineMaker lineMaker, Rect rc, int rowSize, int colSize, float height, Color color)
    {
        // Splits rc evenly and draws rowSize + 1 lines along z and colSize + 1 lines along x. Each
        // line goes both to the scene view through Debug.DrawLine and to lineMaker.
        if (lineMaker == null)
            return;
        for (int i = 0; i <= rowSize; ++i)
        {
            Vector3 st = Vector3.zero;
            Vector3 ed = Vector3.zero;
            st.x = rc.xMin + (rc.width / rowSize) * i;
            st.y = height;
            st.z = rc.yMin;
            ed.x = st.x;
            ed.y = height;
            ed.z = rc.yMax;
            Debug.DrawLine(st, ed, color);
            lineMaker.AddLine(st, ed, color);
        }

        for (int i = 0; i <= colSize; ++i)
        {
            Vector3 st = Vector3.zero;
            Vector3 ed = Vector3.zero;
            st.x = rc.xMin;
            st.y = height;
            st.z = rc.yMin + (rc.height / colSize) * i;
            ed.x = rc.xMax;
            ed.y = height;
            ed.z = st.z;
            Debug.DrawLine(st, ed, color);
            lineMaker.AddLine(st, ed, color);
        }
    }

    /// <summary>
    /// Draws an X across every blocked cell.
    /// </summary>
    public void DrawObstacle(CameraLineMaker lineMaker, float height, Color color)
    {
        if (lineMaker == null)
            return;
        for (int i = 0; i < this.Size; ++i)
        {
            Rect rc = this.Index(i).m_Rect;
            // draw cross
            if (this.Index(i).m_bIsObstacle == true)
            {
                Vector3 st = Vector3.zero;
                Vector3 ed = Vector3.zero;
                st.x = rc.xMin;
                st.y = height;
                st.z = rc.yMin;
                ed.x = rc.xMax;
                ed.y = height;
                ed.z = rc.yMax;
                Debug.DrawLine(st, ed, color);
                lineMaker.AddLine(st, ed, color);
                st.x = rc.xMax;
                st.y = height;
                st.z = rc.yMin;
                ed.x = rc.xMin;
                ed.y = height;
                ed.z = rc.yMax;
                Debug.DrawLine(st, ed, color);
                lineMaker.AddLine(st, ed, color);
            }
        }
    }

    /// <summary>
    /// Frees the listed flat indices and recomputes zones only when the list is non-empty, since
    /// unblocking can join areas.
    /// </summary>
    public void RemoveObstacle(List<int> obstacle_grid)
    {
        foreach (int idx in obstacle_grid)
        {
            int r = idx % m_iSizeX;
            int c = idx / m_iSizeX;
            this.EnableObstacle(r, c, false);
        }
        if (obstacle_grid.Count != 0)
            resetZone();
    }

    /// <summary>
    /// Blocks the listed flat indices and recomputes zones, since a new obstacle can split an area.
    /// </summary>
    public void AddObstacle(List<int> obstacle_grid)
    {
        foreach (int idx in obstacle_grid)
        {
            int r = idx % m_iSizeX;
            int c = idx / m_iSizeX;
            this.EnableObstacle(r, c, true);
        }
        if (obstacle_grid.Count != 0)
            resetZone();
    }
}

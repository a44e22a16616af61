/*
 * Builds a grid of rectangles over the play area on the XZ plane and records which cells scene
 * colliders block. Init bounds the area with four named trigger cubes and fills the cell list at
 * ten cells per world unit. It then scans named and given objects: box colliders become cell
 * indices found by downward raycasts, and sphere and capsule colliders are stored as
 * centre-and-radius entries. Init must run before CalObstacleGrid, because the box scan reads
 * left, top and the first cell's size.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindGridScanner
{
    // 属性段
    // 横向Grid数目
    private int m_iGridSizeX = -1;       
    // 纵向Grid数目
    private int m_iGridSizeY = -1;      

    /// <summary>
    /// left and top are the grid's smallest x and z world coordinates, set by Init; cell positions
    /// and ray origins are offset from them.
    /// </summary>
    public float left = 0;
    public float top = 0;
    public float width = 0;
    public float height = 0;
	
	public int SizeX
	{
		get
        {
			return m_iGridSizeX;
		}
	}
	
	public int SizeY
	{
		get
        {
			return m_iGridSizeY;
		}
	}

    // Grid节点List
    private List<Rect> m_arRectList = new List<Rect>();
    // 障碍节点List

    public List<Rect> m_arObstacleList = new List<Rect>();

    /// <summary>
    /// Each entry packs a round obstacle as world x, scaled radius in y, and world z.
    /// </summary>
    public List<Vector3> m_arSphereObstacleList = new List<Vector3>();
    //障碍格子索引
    public List<int> m_arObstacleIndex = new List<int>();
     

	
	public int Size
    {
        get
        {
            return m_arRectList.Count;
        }
    }
    
    /// <summary>
    /// Cells are stored starting from the max-x, max-z corner, as laid out by _MakeBaseGrid.
    /// </summary>
    public Rect Index(int index)
    {
        return m_arRectList[index];
    }

    /// <summary>
    /// Derives cells from a grid mesh on the child named BaseGrid, and leaves everything unchanged
    /// when the child or its MeshFilter is missing.
    /// </summary>
    private void _ScanBaseGrid(GameObject gameObj)
    {
        // 获取坐标Mesh
        Transform childTrans = gameObj.transform.Find("BaseGrid");

        if (childTrans == null)
        {
            return;
        }

        MeshFilter kMeshFilter = childTrans.gameObject.GetComponent("MeshFilter") as MeshFilter;
        if (kMeshFilter == null)
        {
            return;
        }

        //清空
        m_iGridSizeX = -1;
        m_iGridSizeY = -1;

        m_arRectList.Clear();

        // 计算Grid大小
        m_iGridSizeX = kMeshFilter.mesh.vertexCount;
        // The first vertex after vertex 0 that shares its x starts the next row, so a row holds i
        // vertices and i-1 cells. For an 11-by-11 vertex mesh, vertex 11 matches, giving 10 cells
        // across and 121/11-1 = 10 rows.
        for (int i = 1; i < kMeshFilter.mesh.vertexCount; ++i)
        {
            if (kMeshFilter.mesh.vertices[0].x == kMeshFilter.mesh.vertices[i].x)
            {
                m_iGridSizeX = i-1;
                break;
            }
        }
        m_iGridSizeY = kMeshFilter.mesh.vertexCount/(m_iGridSizeX+1) - 1;
        
        // 获取
        float width_scale = childTrans.localScale.x;
        float height_scale = childTrans.localScale.z;
        // 扫描Grid Base, 从右上到左下
        for (int i = 0; i < m_iGridSizeY; ++i)
        {
            for (int j = 0; j < m_iGridSizeX; ++j)
            {
                // 根据检索到的坐标计算坐标
                int index = i * (m_iGridSizeX + 1) + j;		// 坐标索引从右下到左上分布
                
                // Cell size is the gap to the next vertex in the row and to the vertex one row on,
                // scaled by localScale and shifted by localPosition, with rotation ignored.
                float gap_width = kMeshFilter.mesh.vertices[index].x - kMeshFilter.mesh.vertices[index + 1].x;
                float gap_height = kMeshFilter.mesh.vertices[index].z - kMeshFilter.mesh.vertices[index + (m_iGridSizeX + 1)].z;
                
                m_arRectList.Add(new Rect(
                                    kMeshFilter.mesh.vertices[index + 1].x * width_scale + childTrans.localPosition.x,
                                    kMeshFilter.mesh.vertices[index + (m_iGridSizeX + 1)].z * height_scale + childTrans.localPosition.z,
                                    gap_width * width_scale, 
                                    gap_height * height_scale));
            }
        }
    }

    /// <summary>
    /// Fallback used when Init gets no names and no objects: it makes one rect per child of
    /// Obstacles from that child's BoxCollider size.
    /// </summary>
    private void _ScanObstacle(GameObject gameObj)
    {
        // 获取Obstacle父节点
        Transform parent = gameObj.transform.Find("Obstacles");
        
        if (parent == null)
        {
            return;
        }
        
        //清除节点
        m_arObstacleList.Clear();

        // width and height
        for (int index = 0; index < parent.childCount; ++index)
        { 
            // 获得当前logic节点对象
            Transform children = parent.GetChild(index);
            
            if (children == null)
            {
                continue;
            }
            
            // 扫描出当前子节点的box对象
            BoxCollider boxCollider = children.gameObject.GetComponent<BoxCollider>();
           
            // 获取矩形空间
            float width_scale = children.localScale.x;
            float height_scale = children.localScale.z;
			
			// The box is shrunk by 0.1 on every side, and y is taken from its higher-z edge. For
			// example, localPosition (2,0,5) with a size-1 box at scale 1 gives x 1.6, y 5.4,
			// width 0.8 and height 0.8.
			Rect rcObstacle = new Rect(children.localPosition.x - boxCollider.size.x * width_scale / 2.0f + 0.1f, 
			                           children.localPosition.z + boxCollider.size.z * height_scale / 2.0f - 0.1f, 
			                           boxCollider.size.x * width_scale - 0.2f, 
			                           boxCollider.size.z * height_scale - 0.2f);

            m_arObstacleList.Add(rcObstacle);
        }
    }

    /// <summary>
    /// Appends to list the index of each cell whose rays hit go's BoxCollider; a missing or
    /// zero-size box adds nothing, and indices are not deduplicated.
    /// </summary>
    private void scanBoxObstacle(GameObject go, List<int> list)
    {
         
        BoxCollider go_box = go.GetComponent<BoxCollider>();
        if (go_box != null && go_box.size != Vector3.zero)
        {

            Transform trans = go.transform;
            float width_scale = trans.localScale.x;
            float height_scale = trans.localScale.y;
            float length_scale = trans.localScale.z;

            float gridw = m_arRectList[0].width;
            float gridh = m_arRectList[0].height;

            // The radius is the largest full scaled dimension of the box, not half of it.
            float radius = go_box.size.x * width_scale;
            if (go_box.size.y * height_scale > radius)
                radius = go_box.size.y * height_scale;
            if (go_box.size.z * length_scale > radius)
                radius = go_box.size.z * length_scale;

            // The window is padded by three cells each way, and the loop clips it to the grid.
            // With left 0, cell width 0.5, x 3 and radius 1, columns run from (int)(2/0.5)-3 = 1
            // up to but not including (int)(4/0.5)+3 = 11.
            int topi = (int)((-left + trans.position.x - radius) / gridw) - 3;
            int topj = (int)((-top + trans.position.z - radius) / gridh) - 3;
            int botti = (int)((-left + trans.position.x + radius) / gridw) + 3;
            int bottj = (int)((-top + trans.position.z + radius) / gridh) + 3;

            for (int j = topj;j != bottj;j++)
            {
                for (int i = topi;i != botti;i++)
                {
                    if(i >= 0 && i < m_iGridSizeX && j >= 0 && j < m_iGridSizeY)
                    {
                        if (_ObstacleRayTest(go_box, i, j))
                        {
                            // Converts column i, counted from the smallest x, and row j, counted
                            // from the smallest z, into the list's reversed order. With 4 columns
                            // and 3 rows, i 0 and j 0 map to index 11, the last rect, which sits
                            // at the grid's smallest x and z.
                            int gridIndex = m_arRectList.Count - (j * m_iGridSizeX + i + 1);
                            list.Add(gridIndex);
                        }
                    }
                }
            }
        }
    }

    private void _ScanObstacleInGameObject(string gameObjName)
    {
        _ScanObstacleInGameObject(GameObject.Find(gameObjName));
    }

    private void _ScanObstacleInGameObject(GameObject gameObj)
    {
        if (gameObj == null)
        {
            return;
        }

        //清除节点
        m_arObstacleList.Clear();

        // Only the rect list is cleared; box cells and round obstacles keep accumulating across
        // every call Init makes.
        for (int index = 0; index < gameObj.transform.childCount; ++index)
        {
            // 获得当前logic节点对象
            Transform children = gameObj.transform.GetChild(index);

            if (children == null)
            {
                continue;
            }

            scanBoxObstacle(children.gameObject, m_arObstacleIndex);
            SphereCollider sphereCollider = children.gameObject.GetComponent<SphereCollider>();
            
            if (sphereCollider)
            {
                
                float scale = children.localScale.x;
                
                if (children.localScale.y > scale)
                    scale = children.localScale.y;
                if(children.localScale.z > scale)
                    scale = children.localScale.z;

                Vector3 sphere=new Vector3(children.position.x,
                                            sphereCollider.radius * scale, 
                                            children.position.z);  
                
                m_arSphereObstacleList.Add(sphere);
            }
            //支持胶囊体积碰撞
            CapsuleCollider capsuleCollider = children.gameObject.GetComponent<CapsuleCollider>();
            
            // Only the capsule's radius is stored; its height and axis are dropped.
            if (capsuleCollider)
            {
                
                float scale = children.localScale.x;
                
                if (children.localScale.y > scale)
                    scale = children.localScale.y;
                if(children.localScale.z > scale)
                    scale = children.localScale.z;
                
                Vector3 sphere=new Vector3(children.position.x,
                                           capsuleCollider.radius * scale, 
                                           children.position.z);    

                m_arSphereObstacleList.Add(sphere);
            }
        }
    }

    // 障碍物对象射线检测
    private bool _ObstacleRayTest(BoxCollider box, int grid_x, int grid_y)
    {
        if (box == null)
        {
            return false;
        }
        
        // 使用射线检测
        float width = m_arRectList[0].width;
        float height = m_arRectList[0].height;

        RaycastHit hit;
        for (int index = 0; index != 4; ++index)
        {
            // The origin starts at the cell's min-x, min-z corner. Index 0 moves it to the centre
            // and 1 to 3 move it to the other corners, so the min corner itself is never cast.
            Vector3 ray_orig = new Vector3(grid_x * width + left, 9.0f, grid_y * height + top);

            if (index == 1)
            {
                ray_orig.x += width;
            }
            else if (index == 2)
            {
                ray_orig.x += width;
                ray_orig.z += height;
            }
            else if (index == 3)
            {
                ray_orig.z += height;
            }
            else
            {
                ray_orig.x += width * 0.5f;
                ray_orig.z += height * 0.5f;
            }
            if (box.Raycast(new Ray(ray_orig, Vector3.down), out hit, 10.0f))
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Fills cells row by row from rc's max corner toward its min corner, at list index i*rowSize +
    /// j, appending without clearing.
    /// </summary>
    private void _MakeBaseGrid(Rect rc, int rowSize, int colSize)
    {
        // 创建RectList

        //计数
        for (int i = 0; i < colSize; ++i)
        {
            for (int j = 0; j < rowSize; ++j)
            {
                float width = rc.width / rowSize;
                float height = rc.height / colSize;

                Rect rcBaseRect =
                        new Rect(rc.xMax - width * (j + 1), rc.yMax - height * (i + 1), width, height);

                m_arRectList.Add(rcBaseRect);
            }
            
        }

        m_iGridSizeX = rowSize;
        m_iGridSizeY = colSize;
    }


    /// <summary>
    /// Needs all four trigger cubes to exist with BoxColliders. The object named Collider is always
    /// scanned; the Obstacles fallback runs only when both arrays are empty.
    /// </summary>
    public void Init(GameObject gameObj, string[] scanCameObjName, GameObject[] obstacles)
    {
        List<GameObject> triggerGOS = new List<GameObject>();
        triggerGOS.Add(GameObject.Find("Trigger Cube Right"));
        triggerGOS.Add(GameObject.Find("Trigger Cube Left"));
        triggerGOS.Add(GameObject.Find("Trigger Cube Top"));
        triggerGOS.Add(GameObject.Find("Trigger Cube Bottom"));
        // The first cube seeds the bounds. Across all four cubes, left and top become the smallest
        // max x and z, and right and bottom become the largest min x and z.
        left = triggerGOS[0].GetComponent<BoxCollider>().bounds.max.x;
        float right = triggerGOS[0].GetComponent<BoxCollider>().bounds.min.x;
        top = triggerGOS[0].GetComponent<BoxCollider>().bounds.max.z;
        float bottom = triggerGOS[0].GetComponent<BoxCollider>().bounds.min.z;
        for (int i = 0; i < 4; i++)
        {
            left = triggerGOS[i].GetComponent<BoxCollider>().bounds.max.x < left ? triggerGOS[i].GetComponent<BoxCollider>().bounds.max.x : left;
            right = triggerGOS[i].GetComponent<BoxCollider>().bounds.min.x > right ? triggerGOS[i].GetComponent<BoxCollider>().bounds.min.x : right;
            top = triggerGOS[i].GetComponent<BoxCollider>().bounds.max.z < top ? triggerGOS[i].GetComponent<BoxCollider>().bounds.max.z : top;
            bottom = triggerGOS[i].GetComponent<BoxCollider>().bounds.min.z > bottom ? triggerGOS[i].GetComponent<BoxCollider>().bounds.min.z : bottom;
            triggerGOS[i].collider.enabled = false;
        }
        width = right - left;
        height = bottom - top;
        // Ten cells per world unit, truncated: a width of 12.34 gives 123 columns of about 0.1003
        // each.
        int rowMaxSize = (int)(10 * width);
        int colMaxSize = (int)(10 * height);
        _MakeBaseGrid(new Rect(left, top, width, height), rowMaxSize, colMaxSize);

        // Scan All Obstacle under the GameObject nameed "Collider"

        // 扫描地图中的障碍物
        _ScanObstacleInGameObject("Collider");
        foreach (string s in scanCameObjName)
        {
            _ScanObstacleInGameObject(s);
        }
        foreach (GameObject go in obstacles)
        {
            _ScanObstacleInGameObject(go);
        }

        if (scanCameObjName.Length == 0 && obstacles.Length == 0)
        {
            _ScanObstacle(gameObj);
        }
    }


    /// <summary>
    /// Returns null for a missing or destroyed obj, and otherwise the cells its BoxCollider covers,
    /// which is an empty list if it has no box.
    /// </summary>
    public List<int> CalObstacleGrid(GameObject obj)
    {
        if (!obj)
            return null;

        List<int> list = new List<int>();
        scanBoxObstacle(obj, list);

        return list;
    }

}

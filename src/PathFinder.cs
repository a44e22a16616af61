/*
 * Unity component that builds a path-finding grid from the scene and serves it to the rest of the
 * game. Awake scans the configured objects into grid data and hands that data to the machine it
 * owns. The obstacle calls convert an object into grid cell indices and mark or unmark those
 * cells. Update draws optional debug lines and runs at most one queued path task per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class PathFinder : MonoBehaviour
{
    // assistance member value
    public bool m_bIsDrawGrid = false;
    public bool m_bIsDrawObstacle = false;
    public float m_DrawHeight;
    public Color m_GridColor = Color.red;
    public Color m_ObstacleColor = Color.black;
    
    // GridScanner input
    public string[] m_strScanObjName;
    public GameObject[] obstacles; // 不掃描的 障礙物 類型進來
    public string m_strCameraName;
    CameraLineMaker m_comCameraLineMaker = null;

    // inner data
    private PathFindGridScanner m_GridScanner = new PathFindGridScanner();
    private PathFindData m_PathFindData = new PathFindData();
    private PathFindMachine m_Machine = new PathFindMachine();

    // 如果一開始不是在掃瞄狀態，就忽略畫line的功能
    private void _GetCameraLineMaker()
    {
        if (m_comCameraLineMaker == null)
        {
            // 看一下有無child有中中有這個js object 有就拿 否則return
            GameObject obj = GameObject.Find(m_strCameraName);
            if (obj == null)
                return;
            // Finds the component by type name on the object with the configured name. If that
            // object is missing, the field stays null and the lookup is tried again on the next
            // rescan.
            m_comCameraLineMaker = obj.GetComponent("CameraLineMaker") as CameraLineMaker;
            if (m_comCameraLineMaker == null)
            {
                Debug.Log("_GetCameraLineMaker FAILED");
            }
        }
    }
    public PathFindMachine Machine{
        get{ return m_Machine; }
    }

    public virtual void InitPathFindMachine(PathFindMachine machine)
    {
        machine.Init(m_PathFindData);
    }

    private void Awake()
    {
        _GetCameraLineMaker();
        m_GridScanner.Init(gameObject, m_strScanObjName, obstacles);
        m_PathFindData.Init( m_GridScanner );
        m_Machine.Init(m_PathFindData);
    }

    public virtual void RescanPathFind()
    {
        _GetCameraLineMaker();
        m_GridScanner.Init( gameObject, m_strScanObjName, obstacles );
        // Rebuilds the grid in the same data object the machine already holds. The machine itself
        // is not re-initialised.
        m_PathFindData.Init( m_GridScanner );
    }
    // 判斷位置是不是障礙物
    public virtual bool CheckObstacle(Vector3 pos)
    {
        return m_PathFindData.CheckObstacle(pos);
    }

    public virtual void RemoveObstacle(GameObject obj)
    {
        List<int> vec = m_GridScanner.CalObstacleGrid(obj);
        m_PathFindData.RemoveObstacle( vec );
        vec.Clear();
    }

    public virtual void AddObstacle(GameObject obj)
    {
        List<int> vec = m_GridScanner.CalObstacleGrid(obj);
        m_PathFindData.AddObstacle( vec );
        vec.Clear();
    }
    
    // add Queue
    private Queue<CPathFindTask> qTask = new Queue<CPathFindTask>();
    public void AddFindPathTask(CPathFindTask task)
    {
        qTask.Enqueue(task);
    }

    public Vector3 randomPos(Vector3 pos, float sqrMin, float sqrMax)
    {
        return m_PathFindData.randomPos(pos, sqrMin, sqrMax);
    }

    private void Update()
    {
        if ( m_bIsDrawGrid )
        {
            m_PathFindData.DrawGrid( 
                m_comCameraLineMaker,
                new Rect( m_GridScanner.left, m_GridScanner.top, m_GridScanner.width, m_GridScanner.height),
                m_PathFindData.SizeX, m_PathFindData.SizeY,
                m_DrawHeight,
                m_GridColor);
        }
        if( m_bIsDrawObstacle )
            m_PathFindData.DrawObstacle(m_comCameraLineMaker, m_DrawHeight, m_ObstacleColor);

        // 如果有跳轉所需的path query，就先做treat
        if (qTask.Count > 0)
        {
            // The head task stays in the queue until DoTask returns true, so one task can span
            // several frames and holds back every later task until it finishes.
            CPathFindTask task = qTask.Peek();
            if (task.DoTask()) 
            {
                qTask.Dequeue();
            }
        }
    }
}

/// <summary>
/// Variant that does no grid work: obstacle checks always report a free position, and rescans,
/// machine setup and obstacle removal do nothing.
/// </summary>
public class PathFinderNull : PathFinder
{
    public override void InitPathFindMachine(PathFindMachine machine)  {}
    public override void RescanPathFind()  {}
    public override bool CheckObstacle(Vector3 pos)
    {
        return false;
    }
    public override void RemoveObstacle(GameObject obj) { }
}

/*
 * Holds one path-finding cell's data in public fields with no behaviour; zone starts at -1, the
 * link list starts null and every flag starts false.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindNode
{
    // 属性段
    // 通用区域
    public Rect m_Rect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
    // 在List中的次序
    public int m_iIndexInList;
    //存储可到达的其他阻塞点
    public List<PathFindNode> m_arLinkNodeList;
    
    public int zone = -1;

    // 属于障碍物节点, True表明是
    public bool m_bIsObstacle = false;

    //辅助检查
    public bool m_check = false;

    public bool a_check = false;
}

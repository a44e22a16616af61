/*
 * Spawns random treasure prefabs at this object while m_bEmit is set. It spawns one every
 * m_fInterval seconds, or m_iMaxNum at once when m_bOnce is set. Each spawned object gets a
 * TreasureObj aimed at the followed character's hips, plus an upward push and a spin, and lowers
 * m_iNum. Once m_iNum is zero or less, Reset turns emission off.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureManager : MonoBehaviour
{
    public List<GameObject> m_TreasureObj = new List<GameObject>();

    public bool m_bEmit;
    public bool m_bOnce;

    public int m_iMaxNum = 10;
    /// <summary>
    /// Starts at 30, but Reset and EmitTreasure set it to m_iMaxNum. With the defaults, the first
    /// run in one-at-a-time mode spawns 30 objects over about three seconds; after a Reset it
    /// spawns 10.
    /// </summary>
    private int m_iNum = 30;

    private float m_fCurTime;
    public float m_fInterval = 0.1f;

    public float m_fForce = 150f;
    public Vector3 m_Torque = new Vector3(100f, 10f, 10f);
    public float m_fRange = 0.15f;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (m_bEmit)
        {
            if (m_fCurTime <= 0f)
            {
                int iTime = 1;
                if (m_bOnce)
                {
                    iTime = m_iMaxNum;
                }
                for (int i = 0; i < iTime; i++)
                {
                    MakeTreasure();
                }

                if (m_iNum <= 0)
                {
                    Reset();
                }

                m_fCurTime = m_fInterval;
            }
            m_fCurTime -= Time.deltaTime;
        }
    }

    private void EmitTreasure()
    {
        m_iNum = m_iMaxNum;
        m_bEmit = true;
    }

    private void Reset()
    {
        m_iNum = m_iMaxNum;
        m_bEmit = false;
    }
    
    private void MakeTreasure()
    {
        //随机得到道具
        int iRandomTreasure = Random.Range(0, m_TreasureObj.Count);

        GameObject objTreasure = (GameObject)Instantiate(m_TreasureObj[iRandomTreasure]);

        //为道具添加追踪人物的脚本
        if (GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow>())
        {
            objTreasure.AddComponent<TreasureObj>().m_PlayerTrans = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow>().Target.parent.FindChild("Hips");
        }
        else
        {
            objTreasure.AddComponent<TreasureObj>().m_PlayerTrans = null;
        }

        // Spawns 0.2 above this object. The push adds horizontal parts within plus or minus
        // m_fRange to an upward unit, then scales by m_fForce, so the defaults give 150 upward and
        // at most 22.5 sideways per axis.
        Vector3 pos = transform.position;
        pos.y += 0.2f;
        objTreasure.transform.position = pos;

        //使道具有一个初始速度掉落在地上
        Rigidbody rigdbody = objTreasure.GetComponent<Rigidbody>();
        //模拟不同摔落
        rigdbody.AddForce((Vector3.right*Random.Range(-m_fRange,m_fRange) + Vector3.forward*Random.Range(-m_fRange,m_fRange) + Vector3.up) * m_fForce);
        //让道具在掉落的过程有转动感
        rigdbody.AddTorque(m_Torque);

        //让剩余道具数量减少

        m_iNum--;
    }
}

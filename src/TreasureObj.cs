/*
 * Makes a spawned treasure fly to the player and vanish on arrival. Tracing starts three seconds
 * after Start, or one second after each hit on "Plane collision", which also bounces the treasure
 * up. StartTrace then disables its collider. While tracing, Update checks the squared ground
 * distance to m_PlayerTrans each frame, destroying the object inside m_fGetRange and steering it
 * inside m_fTraceRange.
 */
using UnityEngine;

/// <summary>
/// 道具追寻人物
/// </summary>
public class TreasureObj : MonoBehaviour
{

    private Rigidbody m_Rigidbody;
    //人物
    public Transform m_PlayerTrans;
    //是否开始追寻人物
    public bool m_bTrace;
    //判断是否掉落到地上的相对速度
    public float m_fStaticVel = 0.01f;
    //追寻与获得的距离 
    public float m_fTraceRange = 1200f;
    /// <summary>
    /// Both ranges are compared with a squared distance: 0.01 means within 0.1 units, and 1200
    /// within about 34.6.
    /// </summary>
    public float m_fGetRange = 0.01f;
    //追寻速度
    public float m_fSpeed = 3f;
    public float m_fVerticalSpeed = 3f;



    // Use this for initialization
    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();

        Invoke("StartTrace", 3f);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_PlayerTrans == null)
        {
            return;
        }
        CheckPlayer();

        //开始算法，寻找人物，而后靠近，获得道具
        if (m_bTrace)
        {
            CheckDis();
        }
    }

    private void CheckPlayer()
    {
        // When the tracked object is inactive, the hips are looked up again through the main
        // camera's SmoothFollow target.
        if (!m_PlayerTrans.gameObject.activeInHierarchy)
        {
            m_PlayerTrans = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothFollow>().Target.parent.FindChild("Hips");
        }
    }

    private void CheckDis()
    {
        Vector3 direction = Direction();
        float dis = Distance(direction);

        if (dis < m_fGetRange)
        {
            GetTreasure();
        }
        else if (dis < m_fTraceRange)
        {
            TracePlayer(direction);
        }
    }

    //判断道具是否会追寻人物 
    private void CheckStatic()
    {
        // Squared speed is compared, so 0.01 means a speed below 0.1.
        if (m_Rigidbody.velocity.sqrMagnitude < m_fStaticVel)
        {
            m_bTrace = true;
        }
        else
        {
            m_bTrace = false;
        }
    }

    //使道具第一次落地时再弹一下
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name == "Plane collision")
        {
            Invoke("StartTrace", 1.0f);
            m_Rigidbody.AddForce(new Vector3(0f, 1f, 0f), ForceMode.Impulse);
        }
    }

    //由于reset再落地一次不够，控制什么时候开始追踪
    private void StartTrace()
    {
        m_bTrace = true;
        collider.enabled = false;
        m_fVerticalSpeed = 3f;
    }

    //到一定距离获得道具
    private void GetTreasure()
    {
        Destroy(gameObject);
    }

    //追寻人物实现，设置一个垂直速度并逐渐降为0,来实现跳跃追踪的效果
    private void TracePlayer(Vector3 direction)
    {
        m_Rigidbody.velocity = direction.normalized * m_fSpeed + (m_fVerticalSpeed) * Vector3.up;
        // Vertical speed drops by 5 per second and is clamped at 0, so from 3 it reaches zero
        // after 0.6 seconds; StartTrace restores it to 3.
        m_fVerticalSpeed = Mathf.Clamp(m_fVerticalSpeed-Time.deltaTime*5f,0f, m_fVerticalSpeed);
    }

    private Vector3 Direction()
    {
        CheckPlayer();

        return m_PlayerTrans.position - transform.position;
    }

    private float Distance(Vector3 direction)
    {
        // Height is ignored: only x and z count, and the result stays squared.
        return Vector2.SqrMagnitude(new Vector2(direction.x, direction.z));
    }
}

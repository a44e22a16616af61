/*
 * Moves a dropped food item toward the player and hands it over on reaching them. For 2.5 seconds
 * after spawning the item falls under physics and bounces off the ground plane. It then turns
 * kinematic and glides toward the player's transform each frame. When the player's transform goes
 * inactive, the target is re-found through the camera's follow target. Once close enough, the
 * player's root gets OnEatFood and the item is destroyed.
 */
using UnityEngine;
using Game;

public class FoodController : MonoBehaviour {
    Rigidbody m_Rigidbody;
    public Transform m_PlayerTrans;
    public bool m_bTrace = false;
    public float m_fTraceRange;
    public float m_fStaticVel = 0.01f;
    public float m_fGetRange = 0.1f;
    public float m_fSpeed = 3;
    public BattleItem m_BattleItem;
    public TELRIRELMainController m_MainController;
    public enum FOOD_TYPE
    {
        HP = 1,
        SP = 2,
    }
    // Use this for initialization
    void Start () {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Gives physics time to drop and bounce the item before it starts homing.
        Invoke("StartTrace", 2.5f);
	}
	
	// Update is called once per frame
	void Update () {
	    if(m_PlayerTrans == null)
            return;
        CheckPlayer();
        if(m_bTrace)
        {
            CheckDis();
        }
	}

    void CheckPlayer()
    {
        if (!m_PlayerTrans.gameObject.activeInHierarchy)
        {
            GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
            if (cameraObj != null)
            {
                SmoothFollow smoothFollow = cameraObj.GetComponent<SmoothFollow>();
                if (smoothFollow != null && smoothFollow.Target != null)
                {
                   // Falls back to the "Hips" child beside the camera's current follow target, so
                   // the item keeps homing after the player object changes.
                   m_PlayerTrans = smoothFollow.Target.parent.FindChild("Hips");
                }
            }
        }
    }

    void CheckDis()
    {
        Vector3 dir = Direction();
        float dis = Distance(dir);

        // Distance returns a squared horizontal distance, compared with the range unsquared. A
        // range of 0.1 therefore means about 0.316 units, and height difference is ignored.
        if (dis < m_fGetRange)
        {
            GetFood();
            return;
        }
        TracePlayer(dir);
    }

    void CheckStatic()
    {
        if(Vector3.SqrMagnitude(m_Rigidbody.velocity) < m_fStaticVel)
        {
            m_bTrace = true;
        }
        else
        {
            m_bTrace = false;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name == "Plane collision")
        {
            // Upward impulse so the item bounces off the ground plane during its physics phase.
            m_Rigidbody.AddForce(new Vector3(0, 1, 0), ForceMode.Impulse);
        }
    }

    void StartTrace()
    {
        m_bTrace = true;
        // The collider is disabled and the body made kinematic so that the transform moves in
        // TracePlayer aren't fought by physics.
        collider.enabled = false;
        m_Rigidbody.isKinematic = true;
    }

    #region interface
    void GetFood()
    {
        m_PlayerTrans.root.gameObject.SendMessage("OnEatFood", m_BattleItem, SendMessageOptions.DontRequireReceiver);
        Destroy(this.gameObject);
    }

    void TracePlayer(Vector3 direction)
    {
        // Moves m_fSpeed units per second along the full 3D direction, so the item also closes
        // height.
        this.transform.position += direction.normalized * m_fSpeed * Time.deltaTime;
    }

    Vector3 Direction()
    {
        CheckPlayer();
        return m_PlayerTrans.position - this.transform.position;
    }

    float Distance(Vector3 direction)
    {
        return Vector2.SqrMagnitude(new Vector2(direction.x, direction.z));
    }
    #endregion
}

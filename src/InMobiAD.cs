/*
 * Sets up the InMobi SDK from a lazily created singleton component: the first Instance access
 * finds or creates a persistent "InMobiAD" GameObject and attaches this component, whose Awake
 * then initializes the SDK with the Unity activity on Android.
 */
using UnityEngine;


public class InMobiAD : MonoBehaviour
{
    private static AndroidJavaClass _InMobi;
	static InMobiAD m_Instance;
	static GameObject m_ObjAttached;
    private static AndroidJavaObject currentActivity = null;

    /// <summary>
    /// If an object named "InMobiPrefab" already exists, another one with that name is created
    /// holding an InMobiADPlugin; if none exists, nothing is created here.
    /// </summary>
    public static InMobiAD Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject prefab = GameObject.Find("InMobiPrefab");
				if (prefab != null)
				{   //for Prefab
					GameObject myPrefab = new GameObject("InMobiPrefab");
					myPrefab.AddComponent<InMobiADPlugin>();
					DontDestroyOnLoad(myPrefab);
				}
				else
				{
				}

				if (m_ObjAttached == null)
				{
					GameObject parent = GameObject.Find("InMobiAD");
					if (parent != null)
					{
						m_ObjAttached = parent;
					}
					else
					{
						m_ObjAttached = new GameObject("InMobiAD");
						DontDestroyOnLoad(m_ObjAttached);
					}
				}

				Debug.Log("***** Create InMobiAD GameObject *****");
				m_Instance = m_ObjAttached.AddComponent<InMobiAD>();
			}

			return m_Instance;
		}
	}

    public static void Initialize()
    {
        if (Instance)
        {
           Debug.Log(" InMobi Initialize() ");
        }
    }

    /// <summary>
    /// Attaches the current thread to the JVM before any Java call, then passes the activity and
    /// account ID to InMobi's static initialize; other platforms do nothing.
    /// </summary>
    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // initialize interface with android app base
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJNI.AttachCurrentThread();
            }

            Debug.Log("Start UnityEngine.AndroidJNI.AttachCurrentThread(); InMobi");

            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            const string accountID = "YOUR_INMOBI_APP_ID";

            _InMobi = new AndroidJavaClass("com.inmobi.commons.InMobi");
            //initialize(Context context, String appId)
            _InMobi.CallStatic("initialize", currentActivity, accountID);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // nothing to do
        }
    }

	void Start()
	{}
}

internal class InMobiADPlugin : MonoBehaviour
{
}

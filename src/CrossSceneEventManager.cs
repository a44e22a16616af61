/*
 * Keeps one object alive across scene loads that schedules local notifications when the app pauses
 * or quits and cancels them when it resumes. In the editor it also schedules them at Start.
 */
using UnityEngine;

public class CrossSceneEventManager : MonoBehaviour
{
    public static bool isActive
    {
        // Tells whether an instance is registered, without creating one.
        get { return mInstance != null; }
    }

    private static CrossSceneEventManager mInstance = null;

    public static CrossSceneEventManager Instance
    {
        get
        {
            // Lazily finds an existing manager or creates a DontDestroyOnLoad object. AddComponent
            // runs Awake before mInstance is assigned, so Awake registers the new component
            // itself.
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(CrossSceneEventManager)) as CrossSceneEventManager;
                if (mInstance == null)
                {
                    GameObject eventManagerPrefab = new GameObject("__CrossSceneEventManager__");
                    DontDestroyOnLoad(eventManagerPrefab);
                    mInstance = eventManagerPrefab.AddComponent<CrossSceneEventManager>();
                }
            }
            return mInstance;
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later duplicate destroys its own GameObject, so the first registered instance is
            // kept.
            Destroy(gameObject);
        }
    }

    void Start() {
        if(Application.isEditor)
            this.PushLocalNotification();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
            this.PushLocalNotification();
        else
            this.CancelLocalNotification();
    }

    void OnApplicationQuit()
    {
        this.PushLocalNotification();
    }

    private void PushLocalNotification()
    {
        LocalNotificationManager.SetCurrentNotificationList();
    }

    private void CancelLocalNotification()
    {
        LocalNotificationManager.CancelCurrentNotificationList();
    }

}

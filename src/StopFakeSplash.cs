/*
 * On Awake, fetches the current Android activity through UnityPlayer and calls that activity's
 * RemoveFakeSplash method.
 */
using UnityEngine;


public class StopFakeSplash : MonoBehaviour
{
    private void Awake()
    {
        Debug.Log("try to finish view");

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("RemoveFakeSplash");
    }
}

using UnityEngine;

public class CameraTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
		// Logs a fixed label first, then the four Unity storage paths, so the output can be
		// checked for each platform.
		string a = string.Empty;
		a = "ANDROID";
		Debug.Log(a);

        Debug.Log("dataPath: " + Application.dataPath);
        Debug.Log("persistentDataPath: " + Application.persistentDataPath);
        Debug.Log("streamingAssetsPath: " + Application.streamingAssetsPath);
        Debug.Log("temporaryCachePath: " + Application.temporaryCachePath);
    }

    // Update is called once per frame
    void Update()
    {

    }
}

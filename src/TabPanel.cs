using UnityEngine;

public class TabPanel : MonoBehaviour {
    public GameObject parent;
    // Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Puts the owning AtlasPage2 tab back to faction 0 when this panel is destroyed.
    /// </summary>
    void OnDestroy() {
        Debug.Log("OnDestroy");

        if (parent != null) {
            parent.GetComponent<AtlasPage2>().m_iCamp = 0;
        }
        
    }
}

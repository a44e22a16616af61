using UnityEngine;

/// <summary>
/// Holds the label and icon of one VIP perk row. It has no behaviour of its own.
/// </summary>
public class VIPpower : MonoBehaviour {
    public GameObject Label;
    public GameObject Sprite;
	// Use this for initialization
	void Start () 
    {
	}
	
    // Update is called once per frame
    void Update() {
	}
}

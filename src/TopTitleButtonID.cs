using UnityEngine;

/// <summary>
/// Tags a top-title button with an ID that other scripts read.
/// </summary>
public class TopTitleButtonID : MonoBehaviour {

	public int ID;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

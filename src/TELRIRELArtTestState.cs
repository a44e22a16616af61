using UnityEngine;

/// <summary>
/// Empty behaviour with no logic of its own.
/// </summary>
public class TELRIRELArtTestState : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}

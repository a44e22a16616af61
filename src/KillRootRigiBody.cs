using UnityEngine;

public class KillRootRigiBody : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Removes the body once at start so the object no longer falls or collides.
		if (this.gameObject.GetComponent<Rigidbody>() != null)
		{Destroy (this.gameObject.GetComponent<Rigidbody>());} 	
	}
	
	// Update is called once per frame
	void Update () {	
	}
}

using UnityEngine;
public class NoPosionLabel : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Destroys the whole label object two seconds after it first becomes active.
		Invoke("SelfDestroy",2.0f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void SelfDestroy()
	{
		Destroy(this.gameObject);
	}
}

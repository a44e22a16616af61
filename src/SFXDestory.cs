using UnityEngine;

public class SFXDestory : MonoBehaviour {
	
	private Animation sfx;
	
	// Use this for initialization
	void Start () {
		
		sfx = gameObject.GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () {
		// Removes the parent as well, once this object's animation is no longer playing.
		if( !sfx.isPlaying )
        Destroy (gameObject.transform.parent.gameObject);
	}

}

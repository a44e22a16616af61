using UnityEngine;

public class JumpUpLabel : MonoBehaviour {
	public UILabel Label;
				// Use this for initialization
	void Start () {
		// The label lives 0.8 seconds; the method name is spelled to match this string.
		Invoke ("Destory" , 0.8f);	
	}
	
	// Update is called once per frame
	void Update () {	
	}

	void Destory()
	{
		Destroy(this.gameObject );
	}
}

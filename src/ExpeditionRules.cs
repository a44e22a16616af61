using UnityEngine;

public class ExpeditionRules : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnCloseBtnClicked(GameObject src)
    {
        // The scale tween and the Invoke delay share 0.2 s, so the object is destroyed only once
        // the shrink has finished; change both together.
        TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
        Invoke("Leave", 0.2f);
    }

    void Leave()
    {
        Destroy(this.gameObject);
    }
}

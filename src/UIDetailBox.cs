/*
 * Spawns a detail box under a parent. OnClose runs the callback from the latest Show, which is
 * kept in a static field shared by every box, then destroys the box.
 */
using UnityEngine;

public class UIDetailBox : MonoBehaviour {

	static System.Action Close;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public static UIDetailBox Show(GameObject parent, System.Action closeDelegate)
	{

		GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIDetailBox") as GameObject);
		Close = closeDelegate;
		return go.GetComponent<UIDetailBox>();
		
	}

	public void OnClose()
	{
		if(Close != null)
			Close();

		DestroyImmediate (this.gameObject);
	}
}

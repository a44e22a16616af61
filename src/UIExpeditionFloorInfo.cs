/*
 * Holds the floor info panel's widget references. On close it runs the static callback set by
 * SetCloseDelegate and destroys the panel immediately.
 */
using UnityEngine;

using Game;

public class UIExpeditionFloorInfo : MonoBehaviour {
	
	static System.Action Close;

	public UILabel FloorLabel;
	public UILabel Name;
	public UILabel Power;
	public GameObject CardButtonParent;
	public UIGrid CardButtonGrid;
	public UIButton StartButton;
	public GameObject[] HPBar;

	public void SetCloseDelegate(System.Action closeDelegate)
	{
		Close = closeDelegate;
	}
	
	public void OnCloseClick()
	{
		if(Close != null)
			Close();


		DestroyImmediate(gameObject);
	}
}

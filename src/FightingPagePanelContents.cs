/*
 * Holds inspector references to a scroll panel, grid and bar.
 */
using UnityEngine;

public class FightingPagePanelContents : MonoBehaviour {

	public GameObject 	ScrollPanelPbj;			//滚动面板对象
	public UIGrid 		ItemGrid;					//面板中的Grid对象
	public UIScrollBar 	ScrollBar;					//面板中的滚动条对象


}

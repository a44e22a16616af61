/*
 * Bottom page of the page stack: it has a fixed name and an externally assigned panel, and Show
 * activates every child.
 */
using UnityEngine;

public class RootPage : UIPageManager.UIPage{
	public UIPanel rootPanel;

	public override string Name{
		get{
			return "_ROOT_";
		}
	}
	
	public override UIPanel PagePanel{
		get{
			return rootPanel;
		}
	}
	
	public override void Initialize(UIPageManager manager){
		
	}
	
	public override void Show(UIPageManager.UIPage topPage){
		NGUITools.SetActiveChildren(gameObject, true);
	}
	
	public override void Hide(){
		
	}
}
